/*
 * Reads a float from a named metaData entry on a target object through plyMetaDataInterface. Run
 * clears value to 0, then resolves the target, finds the entry by varName and converts it with
 * TryGetFloat. Any step that fails logs an error, and exceptions from those calls are caught and
 * logged by their message.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Variables", "metaData", "Get Float", BlockType.Variable, Order = 85, ShowIcon = "meta", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - Float", ReturnValueType = typeof(Float_Value), Description = "Return the value of a metaData entry as Float.")]
	public class GetMeta_asFloat_plyBlock : Float_Value
	{
		[plyBlockField( "in", ShowAfterField = "as Float", SubName = "Target", ShowName = true, EmptyValueName = "-self-", Description = "The Object from which to get the metaData." )]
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
				// Zero is the value callers see when the target is not a metaData holder or an
				// exception occurs before the conversion.
				value = 0;
				
				plyMetaDataInterface plyMetaDataInterface = (target.RunAndGetSystemObject() as plyMetaDataInterface);
				if( plyMetaDataInterface != null )
				{
					plyMetaData plyMetaData = plyMetaDataInterface.GetMetaData( varName );
					if( plyMetaData != null )
					{
						// TryGetFloat writes value directly through the out parameter, so a
						// successful conversion needs no further assignment.
						if( plyMetaData.TryGetFloat( out value ) )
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
			
			return BlockReturn.Error;
		}
	}
}
