/*
 * Converts whatever a child value block yields into a Boolean and stores it in the inherited value
 * field. Created only checks that the child is attached. Run evaluates the child on each call and
 * passes the result to plyReflectionUtil.TryGetBool.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Conversion", "as Boolean", BlockType.Variable,
		Order=6,
		ReturnValueString="Return - Boolean",
		ReturnValueType=typeof(Bool_Value),
		CustomStyle="plyBlox_VarYellowDark",
		Description="Convert the value to a Boolean. Return False and print an error if conversion failed.")]
	public class AsBool_plyBlock : Bool_Value
	{
		[plyBlockField("Value", ShowAfterField="as Boolean", ShowValue=true, SubName="Value - Any Type", 
			Description="The value to convert")]
		public plyValue_Block val;
		
		public override void Created()
		{
			blockIsValid = (val!=null);
			
			if ( !blockIsValid )
			{
				Log( LogType.Error, "All fields must be set.");
			}
		}
		
		public override BlockReturn Run(BlockReturn param)
		{
			try
			{
				object v = val.RunAndGetValue();
				bool b;
				if (plyReflectionUtil.TryGetBool(v, out b))
				{
					value = b;
					return BlockReturn.OK;
				}
				Log (LogType.Error, "Conversion failed.");
			}
			catch (Exception e)
			{
				Log (LogType.Error, "Conversion failed: " + e.Message);
			}
			
			// This is reached after a rejected conversion or an exception, including one thrown by
			// the child block itself. Value falls back to false and the block flags itself
			// invalid.
			value = false;
			blockIsValid = false;
			return BlockReturn.Error;
		}
	}
}
