/*
 * Marks a Unity object to survive scene loads by calling UnityEngine.Object.DontDestroyOnLoad.
 * With no target block attached, the GameObject owning this plyBlox is marked.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Object", "Object", "Don't Destroy On Load", BlockType.Action,
		Order=10, 
		ShowIcon="object",
		Description="Makes the object not be destroyed automatically when loading a new scene. When loading a new level all objects in the scene are destroyed, then the objects in the new level are loaded. In order to preserve an object during level loading call DontDestroyOnLoad on it. If the object is a component or game object then its entire transform hierarchy will not be destroyed either.")]
	public class DontDestroyOnLoadObject_plyBlock :plyBlock
	{
		[plyBlockField("Set", ShowAfterField="to: Don't Destroy on Load", SubName="Target - UnityObject", EmptyValueName="-self-", ShowName=true, ShowValue=true, 
			Description="The object that will be marked. You normally want to specify a GameObject here.")]
		public UnityObject_Value target;
		
		public override void Created()
		{
			blockIsValid = true;
		}
		
		public override BlockReturn Run(BlockReturn param)
		{
			// The target block is run on every call. A null result, such as an already destroyed
			// object under Unity's null comparison, takes the error path below instead of reaching
			// DontDestroyOnLoad.
			UnityEngine.Object obj = (target==null?owningBlox.gameObject:target.RunAndGetUnityObject());
			if (obj != null)
			{
				UnityEngine.Object.DontDestroyOnLoad(obj);
				return BlockReturn.OK;
			}
			// Unlike the conversion blocks, a bad target here leaves blockIsValid unchanged.
			Log( LogType.Error, "The Target is invalid.");
			return BlockReturn.Error;
		}
	}
}
