/*
 * Reads a Boolean from a named metaData entry on a target object, for use wherever a Bool_Value is
 * expected. Run resolves the target, fetches the entry by varName and asks it to convert itself
 * with TryGetBool. Each failed step logs its own error, and the method then returns Error.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Variables", "metaData", "Get Bool", BlockType.Variable, Order = 85, ShowIcon = "meta", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - Boolean", ReturnValueType = typeof(Bool_Value), Description = "Return the value of a metaData entry as Boolean.")]
	public class GetMeta_asBool_plyBlock : Bool_Value
	{
		[plyBlockField( "in", ShowAfterField = "as Boolean", SubName = "Target", ShowName = true, EmptyValueName = "-self-", Description = "The Object from which to get the metaData." )]
		public SystemObject_Value target = null;
	
		[plyBlockField( "Get", SubName = "Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a metaData entry.")]
		public string varName = "var";
		
		public override void Created()
		{
			// Run calls target without a null check, so an unset target must mark the block
			// invalid here.
			blockIsValid = !string.IsNullOrEmpty( varName ) && target != null;
			if( !blockIsValid ) Log( LogType.Error, "The name and target must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			try
			{
				// Resetting to false first means a target that is not a metaData holder, or an
				// exception before the conversion, leaves the result false.
				value = false;
				
				plyMetaDataInterface plyMetaDataInterface = (target.RunAndGetSystemObject() as plyMetaDataInterface);
				if( plyMetaDataInterface != null )
				{
					plyMetaData plyMetaData = plyMetaDataInterface.GetMetaData( varName );
					if( plyMetaData != null )
					{
						if( plyMetaData.TryGetBool( out value ) )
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
			
			// Logged failures and caught exceptions both land here.
			return BlockReturn.Error;
		}
	}
}
