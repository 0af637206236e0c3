/*
 * Value block holding a Unity Space setting, Self or World. Both getters run the block only when
 * it is valid and then return the stored value, so an invalid block returns its value unchanged.
 */
using System;
using UnityEngine;

namespace plyBloxKit
{
[plyBlockAttribute("Common", "Values", "Space", BlockType.Variable, 
	Order=5,
	ReturnValueType=typeof(SpaceEnum_Value),
	ReturnValueString="Return - Self or World",
	Description="An Enum value. Self (Local Space) or World Space.")]
public class SpaceEnum_Value : plyValue_Block
{
	[plyBlockField("Value", ShowValue=true)]
	public Space value=Space.Self;
	
	public Space RunAndGetSpace()
	{
		if (!blockIsValid)
		{
			return value;
		}
		Run (BlockReturn.OK);
		return value;
	}
	public override object RunAndGetValue()
	{
		if (!blockIsValid)
		{
			return value;
		}
		Run (BlockReturn.OK);
		return value;
	}
	
	public override string ToString()
	{
		return value.ToString();
	}
}
}
