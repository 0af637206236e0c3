/*
 * Holds a UnityEngine.Object in a value block and adds a block that reads such an object from a
 * named metaData entry on a target. The getters RunAndGetUnityObject and RunAndGetValue run the
 * block only when blockIsValid, set by the subclass's Created, is true, and they return the value
 * field either way. The metaData block resets value to null, then resolves the target, the entry
 * and the conversion through TryGetUnityObject, logging whichever step fails.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Values", "UnityObject", BlockType.Variable, Order = 5, ShowInList = false, ReturnValueType = typeof(UnityObject_Value), ReturnValueString = "Return - Unity.Object", Description = "A Unity Object value. Like Component, Texture2D, GameObject, etc.")]
	public class UnityObject_Value : plyValue_Block
	{
		[plyBlockField( "Value", ShowValue = true )]
		public UnityEngine.Object value = null;

		
		public UnityEngine.Object RunAndGetUnityObject()
		{
			if( !blockIsValid ) return value;
			Run( BlockReturn.OK );
			return value;
		}
		
		/// <summary>
		/// Returns the same field typed as object. A caller that needs the Unity type can use
		/// RunAndGetUnityObject and skip the cast.
		/// </summary>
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
	
	[plyBlockAttribute("Variables", "metaData", "Get UnityObject", BlockType.Variable, Order = 85, ShowIcon = "meta", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - UnityObject", ReturnValueType = typeof(UnityObject_Value), Description = "Return the value of a MetaData entry as Unity.Object. Returns null if the variable was not found or if value was in a type that could not be converted. UnityObject is normally used where a Texture, SoundClip, Material, or other such resource type object is required but can also represent a GameObject or Component.")]
	public class GetMeta_asUnityObject_plyBlock : UnityObject_Value
	{
		[plyBlockField( "in", ShowAfterField = "as UnityObject", SubName = "Target", ShowName = true, Description = "The Object from which to get the metaData." )]
		public SystemObject_Value target = null;
	
		[plyBlockField( "Get", SubName = "Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a metaData entry.")]
		public string varName = "var";
		
		public override void Created()
		{
			// Validity needs both fields because Run calls target and passes varName to the lookup
			// without checking either.
			blockIsValid = !string.IsNullOrEmpty( varName ) && target != null;
			if( !blockIsValid ) Log( LogType.Error, "The name and target must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			try
			{
				// Null is what callers receive when the target is invalid or an exception is
				// thrown before the conversion.
				value = null;
				
				plyMetaDataInterface plyMetaDataInterface = (target.RunAndGetSystemObject() as plyMetaDataInterface);
				if( plyMetaDataInterface != null )
				{
					plyMetaData plyMetaData = plyMetaDataInterface.GetMetaData( varName );
					if( plyMetaData != null )
					{
						if( plyMetaData.TryGetUnityObject( out value ) )
						{
							return BlockReturn.OK;
						}
						else Log( LogType.Error, "The data value can't be converted [" + varName + "] [" + plyMetaData.dataType + "]" );
					}
					else Log( LogType.Error, "The data could not be found [" + varName + "]" );
				}
				else Log( LogType.Error, "The Target is invalid" );
			}
			catch( Exception ex ) { Log( LogType.Error, ex.Message ); }
			
			return BlockReturn.Error;
		}
	}
}
