/*
 * Holds a GameObject in a value block and adds a block that reads a GameObject out of a named
 * metaData entry on a target object. RunAndGetGameObject and RunAndGetValue call Run only while
 * blockIsValid holds, which Created sets from varName and target. They then return the value field
 * whatever status Run reported. The metaData block clears value before each lookup, so a bad
 * target or missing entry leaves null.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Values", "GameObject", BlockType.Variable, Order = 5, ReturnValueType = typeof(GameObject_Value), ReturnValueString = "Return - GameObject", Description = "A GameObject value.")]
	public class GameObject_Value : plyValue_Block
	{
		[plyBlockField( "Value", ShowValue = true )]
		public GameObject value = null;
		
		/// <summary>
		/// Run's BlockReturn is ignored here, so a caller sees an error only through the returned
		/// value.
		/// </summary>
		public GameObject RunAndGetGameObject()
		{
			if( !blockIsValid ) return value;
			Run( BlockReturn.OK );
			return value;
		}
		
		public override object RunAndGetValue()
		{
			if( !blockIsValid ) return value;
			Run( BlockReturn.OK );
			return value;
		}
		
		public override string ToString()
		{
			return value != null ? value.ToString() : "";
		}
	}
	
	[plyBlockAttribute("Variables", "metaData", "Get GameObject", BlockType.Variable, Order = 85, ShowIcon = "meta", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - GameObject", ReturnValueType = typeof(GameObject_Value), Description = "Return the value of a metaData entry as GameObject.")]
	public class GetMeta_asGameObject_plyBlock : GameObject_Value
	{
		[plyBlockField( "in", ShowAfterField = "as GameObject", SubName = "Target", ShowName = true, Description = "The Object from which to get the metaData." )]
		public SystemObject_Value target = null;
	
		[plyBlockField( "Get", SubName = "Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a metaData entry.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty( varName ) && target != null;
			if( !blockIsValid ) Log( LogType.Error, "The name and target must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			try
			{
				value = null;
				
				// Any object that does not implement plyMetaDataInterface, including a null result
				// from target, fails the as cast and takes the invalid-target log.
				plyMetaDataInterface plyMetaDataInterface = (target.RunAndGetSystemObject() as plyMetaDataInterface);
				if( plyMetaDataInterface != null )
				{
					plyMetaData plyMetaData = plyMetaDataInterface.GetMetaData( varName );
					if( plyMetaData != null )
					{
						if( plyMetaData.TryGetGameObject( out value ) )
						{
							return BlockReturn.OK;
						}
						else Log( LogType.Error, "The variable value can't be converted [" + varName + "] [" + plyMetaData.dataType + "]" );
					}
					else Log( LogType.Error, "The variable could not be found [" + varName + "]" );
				}
				else Log( LogType.Error, "The Target is invalid" );
			}
			catch( Exception ex ) { Log( LogType.Error, ex.Message ); }
			
			// Every failure path ends here after logging one error, including an exception thrown
			// by target or by the lookup.
			return BlockReturn.Error;
		}
	}
}
