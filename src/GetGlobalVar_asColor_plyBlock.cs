/*
 * Reads a named variable from the owning plyBlox's BloxGlobal object and converts it to a Color
 * with the variable's TryGetColor. Each failure logs its own error and ends with black and
 * BlockReturn.Error: no global object, unknown name, unconvertible type, or an exception.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Variables", "Global Variables", "Get Global Color", BlockType.Variable,
		Order=80,
		ShowIcon="global",
		CustomStyle="plyBlox_VarYellowDark",
		ReturnValueString="Return - Color",
		ReturnValueType=typeof(Color_Value),
		Description="Return the value of a global variable as Color. Returns value initialised to black if the variable was not found or if value was in a type that could not be converted.")]
	public class GetGlobalVar_asColor_plyBlock : Color_Value
	{
		[plyBlockField("Get", ShowAfterField="as Color", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel", 
			Description = "Name of a global variable.")]
		public string varName="var";
		
		public override void Created()
		{
			blockIsValid = !String.IsNullOrEmpty(varName);
			
			if ( !blockIsValid )
			{
				Log( LogType.Error, "The Variable Name must be set.");
			}
		}
		
		public override BlockReturn Run(BlockReturn param)
		{
			try
			{
				// The global object is looked up through owningBlox on every run, so the variable
				// is read fresh each time rather than cached.
				if (owningBlox.BloxGlobal!=null)
				{
					var v = owningBlox.BloxGlobal.GetVariable(varName);
					if (v!=null)
					{
						Color b;
						if (v.TryGetColor(out b))
						{
							value = b;
							return BlockReturn.OK;
						}
						// The message includes the variable's stored type, which shows why
						// TryGetColor refused it.
						Log (LogType.Error, "The variable value can't be converted [" + varName + "] [" + v.type + "]");
					}
					else
					{
						Log (LogType.Error, "The variable could not be found [" + varName + "]");
					}
				}
				else
				{
					Log (LogType.Error, "The plyBloxGlobal object was not found [" + varName + "]");
				}
			}
			catch (Exception e)
			{
				Log (LogType.Error, e.Message);
			}
			// Unlike the conversion blocks, this failure path leaves blockIsValid unchanged.
			value = Color.black;
			return BlockReturn.Error;
		}
	}
}
