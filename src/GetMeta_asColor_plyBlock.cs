/*
 * Reads a Color from a named metaData entry on a target object. Run walks the target, the entry
 * and the conversion in turn, logging the step that fails. Only a successful TryGetColor returns
 * OK.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Variables", "metaData", "Get Color", BlockType.Variable, Order = 85, ShowIcon = "meta", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - Color", ReturnValueType = typeof(Color_Value), Description = "Return the value of a metaData entry as Color.")]
	public class GetMeta_asColor_plyBlock : Color_Value
	{
		[plyBlockField( "in", ShowAfterField = "as Color", SubName = "Target", ShowName = true, EmptyValueName = "-self-", Description = "The Object from which to get the metaData." )]
		public SystemObject_Value target = null;
	
		[plyBlockField( "Get", SubName = "Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a metaData entry.")]
		public string varName = "var";
		
		public override void Created()
		{
			// Run calls target without a null check, so validity requires it to be set.
			blockIsValid = !string.IsNullOrEmpty( varName ) && target != null;
			if( !blockIsValid ) Log( LogType.Error, "The name and target must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			try
			{
				// Value is not cleared before the lookup. The failure default is applied after the
				// try block instead.
				plyMetaDataInterface plyMetaDataInterface = (target.RunAndGetSystemObject() as plyMetaDataInterface);
				if( plyMetaDataInterface != null )
				{
					plyMetaData plyMetaData = plyMetaDataInterface.GetMetaData( varName );
					if( plyMetaData != null )
					{
						if( plyMetaData.TryGetColor( out value ) )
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
			
			// Overwrites anything a failed TryGetColor wrote into value, so every Error result
			// leaves value black.
			value = Color.black;
			return BlockReturn.Error;
		}
	}
}
