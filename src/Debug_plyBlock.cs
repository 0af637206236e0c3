/*
 * Writes a value from an optional child block to the Unity console, optionally prefixed by a
 * label. The block is always valid, so a missing child simply logs as null.
 */
using System;
using UnityEngine;

namespace plyBloxKit
{
[plyBlockAttribute("Common", "Misc", "Debug", BlockType.Action,
	Order=0,
	ShowName="Debug:",
	CustomStyle="plyBlox_ActionGrey",
	Description="Write debug message(s) or values to the Unity console.")]
public class Debug_plyBlock : plyBlock
{
	[plyBlockField("Debug", ShowValue=true, SubName="Value - Any Type", 
		Description="The value to show on console.")]
	public plyValue_Block val;

	[plyBlockField("Label", ShowValue=true, EmptyValueName="", 
		Description="Optional label that can be shown before the value.")]
	public string label="";
		
	public override void Created()
	{
		blockIsValid = true;
	}
	
	public override BlockReturn Run (BlockReturn param)
	{
		// There are four outcomes: label plus value, value alone, label alone, or the literal
		// -null- when neither is present. For example, label "hp=" with value 5 logs hp=5.
		object value = (val==null?null:val.RunAndGetValue());
		if (value!=null)
		{
			if (!String.IsNullOrEmpty(label))
			{
				UnityEngine.Debug.Log(label + value);
			}
			else
			{
				UnityEngine.Debug.Log(value.ToString());
			}
		}
		else
		{
			if (!String.IsNullOrEmpty(label))
			{
				UnityEngine.Debug.Log(label);
			}
			else
			{
				UnityEngine.Debug.Log("-null-");
			}
		}
		return BlockReturn.OK;
	}
}
}
