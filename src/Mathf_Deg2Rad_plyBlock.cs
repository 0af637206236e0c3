/*
 * Converts degrees from a required child float block to radians by multiplying by Mathf.Deg2Rad.
 */
using System;
using UnityEngine;

namespace plyBloxKit
{
[plyBlockAttribute("Math", "MathF", "Deg2Rad", BlockType.Variable, 
	Order=10,
	ReturnValueString="Return - Float", 
	ReturnValueType=typeof(Float_Value),
	CustomStyle="plyBlox_VarYellowDark",
	Description="Returns the value converted from Degrees to Radians.")]
public class Mathf_Deg2Rad_plyBlock : Float_Value
{
	[plyBlockField("Deg2Rad", DefaultObject=typeof(Float_Value), ShowName=true, ShowValue=true, SubName="Value - Float", Description="")]
	public Float_Value a;
	
	public override void Created()
	{
		blockIsValid = (a!=null);
		
		if ( !blockIsValid )
		{
			Log( LogType.Error, "Degrees field should be set.");
		}
	}
	
	public override BlockReturn Run(BlockReturn param)
	{
		// The child is evaluated on every run. For example, 180 degrees gives 180 times
		// Mathf.Deg2Rad, about 3.14159 radians.
		value = Mathf.Deg2Rad*a.RunAndGetFloat();
		return BlockReturn.OK;
	}
}
}
