/*
 * Turns the result of a child value block into a string held in value. This conversion never
 * rejects a value: null becomes the empty string, and anything else goes through its ToString.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Conversion", "as String", BlockType.Variable,
		Order=6,
		ReturnValueString="Return - String",
		ReturnValueType=typeof(String_Value),
		CustomStyle="plyBlox_VarYellowDark",
		Description="Convert the value to a String. Return an empty string and print an error if conversion failed.")]
	public class AsString_plyBlock : String_Value
	{
		[plyBlockField("Value", ShowAfterField="as String", ShowValue=true, SubName="Value - Any Type", 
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
				// For example, a child yielding the int 42 gives "42", and a null gives "" instead
				// of a NullReferenceException.
				string s = (v==null?"":v.ToString());
				value = s;
				return BlockReturn.OK;
			}
			catch (Exception e)
			{
				Log (LogType.Error, "Conversion failed: " + e.Message);
			}
			
			// Only an exception from the child or from ToString reaches this point.
			value = "";
			blockIsValid = false;
			return BlockReturn.Error;
		}
	}
}
