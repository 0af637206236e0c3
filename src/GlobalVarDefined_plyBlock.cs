/*
 * Answers, as a Boolean condition block, whether a global variable with the given name exists.
 */
using UnityEngine;

namespace plyBloxKit
{
	[plyBlockAttribute("Variables", "Global Variables", "Variable Defined", BlockType.Condition, Order = 80, ShowIcon = "global", ReturnValueString = "Return - Boolean", ReturnValueType = typeof(Bool_Value), Description = "Return True if the named variable exist, else False.")]
	public class GlobalVarDefined_plyBlock : Bool_Value
	{
		
		[plyBlockField("Name", ShowAfterField = "is Defined", SubName = "Variable Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a global variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty( varName );
			if( !blockIsValid ) Log( LogType.Error, "The Variable Name must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			// False is set first, so a missing plyBloxGlobal leaves the condition false as well as
			// returning Error.
			value = false;
			// There is no try block here, so an exception from owningBlox or VariableDefined
			// propagates to the caller.
			if( owningBlox.BloxGlobal != null )
			{
				value = owningBlox.BloxGlobal.VariableDefined( varName );
				return BlockReturn.OK;
			}
			else Log( LogType.Error, "The plyBloxGlobal object was not found [" + varName + "]" );
			
			return BlockReturn.Error;
		}
	}
}
