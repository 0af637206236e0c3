/*
 * Converts the result of a child value block into an int held in the inherited value field, using
 * plyReflectionUtil.TryGetInt. Created requires the child to be attached, and Run re-evaluates it
 * on each call.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Conversion", "as Integer", BlockType.Variable,
		Order=6,
		ReturnValueString="Return - Integer",
		ReturnValueType=typeof(Int_Value),
		CustomStyle="plyBlox_VarYellowDark",
		Description="Convert the value to an Integer. Return 0 and print an error if conversion failed.")]
	public class AsInt_plyBlock : Int_Value
	{
		[plyBlockField("Value", ShowAfterField="as Integer", ShowValue=true, SubName="Value - Any Type", 
			Description="The value to convert.")]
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
				int i;
				if (plyReflectionUtil.TryGetInt(v, out i))
				{
					value = i;
					return BlockReturn.OK;
				}
				Log (LogType.Error, "Conversion failed.");
			}
			catch (Exception e)
			{
				Log (LogType.Error, "Conversion failed: " + e.Message);
			}
			
			// This is the failure path for a rejected conversion or any exception, including one
			// raised by the child. Value becomes 0 and blockIsValid is cleared.
			value = 0;
			blockIsValid = false;
			return BlockReturn.Error;
		}
	}
}
