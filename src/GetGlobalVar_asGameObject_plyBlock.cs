/*
 * Reads a named variable from the owning plyBlox's BloxGlobal object and converts it to a
 * GameObject with the variable's TryGetGameObject. A missing global object, unknown name,
 * unconvertible type or exception each logs a distinct error and ends with null and
 * BlockReturn.Error.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Variables", "Global Variables", "Get Global GameObject", BlockType.Variable,
		Order=80,
		ShowIcon="global",
		CustomStyle="plyBlox_VarYellowDark",
		ReturnValueString="Return - GameObject",
		ReturnValueType=typeof(GameObject_Value),
		Description="Return the value of a global variable as GameObject. Returns null if the variable was not found or if value was in a type that could not be converted.")]
	public class GetGlobalVar_asGameObject_plyBlock : GameObject_Value
	{
		[plyBlockField("Get", ShowAfterField="as GameObject", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel", 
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
				// BloxGlobal is fetched through owningBlox on each run, so the variable is read at
				// call time, not cached.
				if (owningBlox.BloxGlobal!=null)
				{
					var v = owningBlox.BloxGlobal.GetVariable(varName);
					if (v!=null)
					{
						GameObject b;
						if (v.TryGetGameObject(out b))
						{
							value = b;
							return BlockReturn.OK;
						}
						// The message includes the variable's stored type, which shows why
						// TryGetGameObject refused it.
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
			// This failure path resets value to null but leaves blockIsValid unchanged.
			value = null;
			return BlockReturn.Error;
		}
	}
}
