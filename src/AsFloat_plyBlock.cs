/*
 * Converts the result of a child value block into a float held in the inherited value field, using
 * plyReflectionUtil.TryGetFloat. Created requires the child to be attached, and Run re-evaluates
 * it on each call.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Conversion", "as Float", BlockType.Variable,
		Order=6,
		ReturnValueString="Return - Float",
		ReturnValueType=typeof(Float_Value),
		CustomStyle="plyBlox_VarYellowDark",
		Description="Convert the value to a Float. Return 0 and print an error if conversion failed.")]
	public class AsFloat_plyBlock : Float_Value
	{
		[plyBlockField("Value", ShowAfterField="as Float", ShowValue=true, SubName="Value - Any Type", 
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
				float f;
				if (plyReflectionUtil.TryGetFloat(v, out f))
				{
					value = f;
					return BlockReturn.OK;
				}
				Log (LogType.Error, "Conversion failed.");
			}
			catch (Exception e)
			{
				Log (LogType.Error, "Conversion failed: " + e.Message);
			}
			
			// This is the shared failure path for a rejected conversion or any exception,
			// including one from the child. Value becomes 0 and blockIsValid is cleared.
			value = 0;
			blockIsValid = false;
			return BlockReturn.Error;
		}
	}
}
