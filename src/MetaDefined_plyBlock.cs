/*
 * Tests, as a Boolean condition block, whether a target object holds a metaData entry with the
 * given name. Run checks for the key in the dictionary from AllMetaData rather than fetching the
 * entry itself.
 */
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Variables", "metaData", "Meta Defined", BlockType.Condition, Order = 85, ShowIcon = "meta", ReturnValueString = "Return - Boolean", ReturnValueType = typeof(Bool_Value), Description = "Return True if the named metaData exist, else False.")]
	public class MetaDefined_plyBlock : Bool_Value
	{
		[plyBlockField( "in", ShowAfterField = "is Defined", SubName = "Target", ShowName = true, EmptyValueName = "-self-", Description = "The Object from which to get the metaData." )]
		public SystemObject_Value target = null;
	
		[plyBlockField( "Name", SubName = "Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of the metaData.")]
		public string varName = "meta";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty( varName ) && target != null;
			if( !blockIsValid ) Log( LogType.Error, "The name and target must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			// False is the result on every Error path.
			value = false;
			
			plyMetaDataInterface plyMetaDataInterface = (target.RunAndGetSystemObject() as plyMetaDataInterface);
			if( plyMetaDataInterface != null )
			{
				var dictionary = plyMetaDataInterface.AllMetaData();
				// A null dictionary returns Error without logging. A target that is not a metaData
				// holder logs before returning Error.
				if( dictionary != null )
				{
					value = dictionary.ContainsKey( varName );
					return BlockReturn.OK;
				}
			}
			else Log( LogType.Error, "The Target is invalid" );
			
			return BlockReturn.Error;
		}
	}
}
