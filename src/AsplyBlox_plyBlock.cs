/*
 * Resolves the result of a child value block to a plyBlox object through plyBlox.GetBloxFrom and
 * stores it in value. Created requires the child to be attached, and Run evaluates it on each
 * call.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Conversion", "as plyBlox", BlockType.Variable,
		Order=6,
		ReturnValueString="Return - plyBlox Object",
		ReturnValueType=typeof(plyBlox_Value),
		CustomStyle="plyBlox_VarYellowDark",
		Description="Convert the value to a plyBlox Object or get the plyBlox Object from the GameObject or Component. Return null and print an error if conversion failed.")]
	public class AsplyBlox_plyBlock : plyBlox_Value
	{
		[plyBlockField("Value", ShowAfterField="as plyBlox", ShowValue=true, SubName="Value - Any Type", 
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
				plyBlox p = plyBlox.GetBloxFrom(v);
				// A null result is treated as a failed conversion. Like a thrown exception, it
				// ends with value null, an error logged and the block marked invalid.
				if (p!=null)
				{
					value = p;
					return BlockReturn.OK;
				}
				Log (LogType.Error, "Conversion failed.");
			}
			catch (Exception e)
			{
				Log (LogType.Error, "Conversion failed: " + e.Message);
			}
			
			value = null;
			blockIsValid = false;
			return BlockReturn.Error;
		}
	}
}
