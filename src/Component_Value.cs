/*
 * Wraps a UnityEngine.Component in a value block and adds a block that fills that component from a
 * named metaData entry of a target object. Callers read the result through RunAndGetComponent or
 * RunAndGetValue, which call Run only when Created has marked the block valid. The subclass
 * overrides Run, so the same getters serve both blocks. Run writes into the shared value field and
 * reports OK or Error, but the getters discard that status and hand back whatever value holds.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Values", "Component", BlockType.Variable, Order = 5, ReturnValueType = typeof(Component_Value), ReturnValueString = "Return - Component", Description = "A Component (Behaviour) Object value.")]
	public class Component_Value : plyValue_Block
	{
		[plyBlockField( "Value", ShowValue = true )]
		public UnityEngine.Component value = null;
		
		/// <summary>
		/// Returns the stored value unchanged when the block is invalid. Otherwise it runs first,
		/// so a failed target or missing entry in the subclass yields null rather than an old
		/// component.
		/// </summary>
		public UnityEngine.Component RunAndGetComponent()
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
	
	[plyBlockAttribute("Variables", "metaData", "Get Component", BlockType.Variable, Order = 85, ShowIcon = "meta", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - Component", ReturnValueType = typeof(Component_Value), Description = "Return the value of a metaData entry as Component.")]
	public class GetMeta_asComponent_plyBlock : Component_Value
	{
		[plyBlockField( "in", ShowAfterField = "as Component", SubName = "Target", ShowName = true, EmptyValueName = "-self-", Description = "The Object from which to get the metaData." )]
		public SystemObject_Value target = null;
	
		[plyBlockField( "Get", SubName = "Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a metaData entry.")]
		public string varName = "var";
		
		/// <summary>
		/// Both fields are required because Run calls target and looks up varName without checking
		/// either of them.
		/// </summary>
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
				
				plyMetaDataInterface plyMetaDataInterface = (target.RunAndGetSystemObject() as plyMetaDataInterface);
				if( plyMetaDataInterface != null )
				{
					plyMetaData plyMetaData = plyMetaDataInterface.GetMetaData( varName );
					if( plyMetaData != null )
					{
						if( plyMetaData.TryGetComponent( out value ) )
						{
							return BlockReturn.OK;
						}
						else Log( LogType.Error, "The variable value can't be converted [" + varName + "] [" + plyMetaData.dataType + "]" );
					}
					else Log( LogType.Error, "The variable could not be found [" + varName + "]" );
				}
				else Log( LogType.Error, "The Target is invalid [" + varName + "]" );
			}
			catch( Exception ex ) { Log( LogType.Error, ex.Message ); }
			
			return BlockReturn.Error;
		}
	}
}
