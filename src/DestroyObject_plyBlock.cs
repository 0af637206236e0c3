/*
 * Destroys a Unity object through UnityEngine.Object.Destroy, either at once or after a delay.
 * With no target block attached, it destroys the GameObject that owns this plyBlox.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Object", "Object", "Destroy", BlockType.Action,
		Order=10, 
		ShowIcon="object",
		Description="Destroy the target Unity Object. This can be a GameObject, Component or other Unity object. This can only be objects in the hierarchy, not prefabs or other objects in the project folders.")]
	public class DestroyObject_plyBlock : plyBlock
	{
		[plyBlockField("Destroy", SubName="Target - UnityObject", EmptyValueName="-self-", ShowName=true, ShowValue=true, 
			Description="The object that will be destroyed. It accepts any Unity Object like a GameObject or Component of a GameObject.")]
		public UnityObject_Value target;
		
		[plyBlockField("after", ShowAfterField="seconds", SubName="Delay - Float", ShowName=true, ShowValue=true, 
			Description="Time to wait, in seconds, before destroying the object.")]
		public float delay=0;
		
		public override void Created()
		{
			blockIsValid = true;
		}
		
		public override BlockReturn Run(BlockReturn param)
		{
			// The target block is evaluated on every run, so a dynamic target is resolved fresh
			// each time.
			UnityEngine.Object obj = (target==null?owningBlox.gameObject:target.RunAndGetUnityObject());
			if (obj != null)
			{
				// A delay of 0 or less calls Destroy without a delay argument. For example, a
				// delay of 2.5 passes 2.5 seconds to Destroy.
				if (delay>0)
				{
					UnityEngine.Object.Destroy(obj, delay);
				}
				else
				{
					UnityEngine.Object.Destroy(obj);
				}
				return BlockReturn.OK;
			}
			Log( LogType.Error, "The Target is invalid.");
			return BlockReturn.Error;
		}
	}
}
