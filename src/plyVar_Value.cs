using System;
using UnityEngine;

namespace plyBloxKit
{
[plyBlockAttribute("Common", "Values", "plyVar", BlockType.Variable, 
	Order=5,
	ShowInList=false, 
	ReturnValueType=typeof(plyVar_Value),
	ReturnValueString="Return - plyVar Object",
	Description="A plyVar value.")]
public class plyVar_Value : plyValue_Block
{
	[plyBlockField("Value", ShowValue=true)]
	public plyVar value;
	
	public plyVar RunAndGetVariable()
	{
		// An invalid block skips Run and returns whatever is stored.
		if (!blockIsValid)
		{
			return value;
		}
		Run (BlockReturn.OK);
		return value;
	}

	public override BlockReturn Run(BlockReturn param)
	{
		// Hand on the variable that the plyVar names: local, else temp, else global. Where none
		// is defined, the block keeps its own plyVar.
		if (value != null)
		{
			plyVar named = owningBlox.GetLocalVariable(value.name) ?? owningEvent.GetTempVariable(value.name) ?? owningBlox.GetGlobalVariable(value.name);
			if (named != null) value = named;
		}
		return BlockReturn.OK;
	}

	public override object RunAndGetValue()
	{
		if (!blockIsValid)
		{
			// An invalid block is not run; it returns the value its plyVar holds.
			return value == null ? null : value.GetValue();
		}
		Run (BlockReturn.OK);
		// This throws if value is null.
		return value.GetValue();
	}
	
	public override string ToString()
	{
		if (value!=null)
		{
			return value.ToString();
		}
		return "";
	}
}
}
