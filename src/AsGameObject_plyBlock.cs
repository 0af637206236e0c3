/*
 * Turns the result of a child value block into a GameObject through plyBlox.GetGameObjectFrom,
 * which the block's description says also accepts a Component. Created requires the child, and Run
 * evaluates it on every call.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Conversion", "as GameObject", BlockType.Variable,
		Order=6,
		ReturnValueString="Return - GameObject",
		ReturnValueType=typeof(GameObject_Value),
		CustomStyle="plyBlox_VarYellowDark",
		Description="Convert the value to a GameObject or get the GameObject from the Component. Return null and print an error if conversion failed.")]
	public class AsGameObject_plyBlock : GameObject_Value
	{
		[plyBlockField("Value", ShowAfterField="as GameObject", ShowValue=true, SubName="Value - Any Type", 
			Description="The value to convert. Normally you will use a GameObject or Component as value here.")]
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
				GameObject o = plyBlox.GetGameObjectFrom(v);
				// A null from GetGameObjectFrom counts as a failed conversion. Like a thrown
				// exception, it ends with value reset to null, an error logged and the block
				// marked invalid.
				if (o!=null)
				{
					value = o;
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
