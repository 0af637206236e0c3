/*
 * Looks up a GameObject by name with GameObject.Find and returns it as value. Created rejects an
 * empty name, and Run searches again on every call.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Object", "Object", "Find By Name", BlockType.Variable,
		Order=10,
		ShowIcon="object",
		ReturnValueString="Return - GameObject",
		ReturnValueType=typeof(GameObject_Value),
		CustomStyle="plyBlox_VarYellowDark",
		Description="Find and return the named GameObject. Return null if not found.")]
	public class FindObjectByName_plyBlock : GameObject_Value
	{
		[plyBlockField("Find by name", SubName="Name - String", ShowName=true, ShowValue=true, CustomValueStyle="plyBlox_BoldLabel",
			Description="Name of Object to find.")]
		public string name="ObjectName";
		
		public override void Created()
		{
			blockIsValid = !String.IsNullOrEmpty(name);
			
			if ( !blockIsValid )
			{
				Log( LogType.Error, "Name field should be set.");
			}
		}
		
		public override BlockReturn Run(BlockReturn param)
		{
			value = GameObject.Find(name);
			// A miss is only a warning. Value stays null and the block still returns OK, so
			// callers must handle a null GameObject. GameObject.Find only returns active objects,
			// as the warning notes.
			if (value == null) 
			{
				Log( LogType.Warning, "The object named [" + name + "] was not find. Keep in mind that this Block can't find disabled objects");
			}
			return BlockReturn.OK;
		}
		
	}
}
