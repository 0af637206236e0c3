/*
 * Fetches a component, whose type is named by a string, from a target GameObject, or from the
 * owning plyBlox's GameObject when no target is attached. Created resolves the name to a Type once
 * with plyReflectionUtil.FindType and caches it in t, so Run relies on Created having succeeded.
 * Run picks one of three lookups: by index among same-type components, on the object or its
 * children, or on the object alone.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Object", "Component", "Get Component", BlockType.Variable,
		Order=11,
		ReturnValueString="Return - Component",
		ReturnValueType=typeof(Component_Value),
		CustomStyle="plyBlox_VarYellowDark",
		Description="Convert the value to a Unity Object (Component) or get the Object from the GameObject or Component. Return null and print an error if conversion failed.")]
	public class GetComponent_plyBlock : Component_Value
	{
		[plyBlockField("Get", SubName="Component - String", ShowName=true, ShowValue=true, CustomValueStyle="plyBlox_BoldLabel", 
			Description="Type of component to find. This is typically exactly the same name as the one seen in the Inspector (for the component) but remember that there should be no spaces included and that the same case should be used for the characters.")]
		public string componentName="ComponentType";
		
		[plyBlockField("from", SubName="Target - GameObject", EmptyValueName="-self-", ShowName=true, ShowValue=true,
			Description="Object to get component from.")]
		public GameObject_Value target;
		
		[plyBlockField("or Children", Description="Set to True if the component should also be looked for in child objects of the target object, if not found on the target. The first found will be returned.")]
		public bool orChildren;
		
		[plyBlockField("appearing at", SubName="Index - Integer", ShowName=true, ShowValue=true,
			EmptyValueName="0", Description="Sometimes you may have the same type of component appear more than once on the same GameObject. Here you can specify which one to get in the order they appear on the GameObject starting at 0 for the first/ top one and going through 1, 2, 3, etc for lower components of the same type.")]
		public Int_Value idx;
		
		[plyBlockField("Silent Fail", Description="Set True if this Block can fail silently and not cause error messages or stop further Blocks execution in this Event. It will ignore this option for more serious errors in the Block setting.")]
		public bool silent=false;

		/// <summary>
		/// This is cached in Created. It stays null when the name is empty or unresolved, and in
		/// that case blockIsValid is false.
		/// </summary>
		private Type t = null;
		public override void Created()
		{
			blockIsValid = !(String.IsNullOrEmpty(componentName));
			
			if ( !blockIsValid )
			{
				Log( LogType.Error, "The Component name should be set.");
				// Returning here skips FindType, since an empty name cannot name a type.
				return;
			}
			t = plyReflectionUtil.FindType(componentName);
			if (t==null)
			{
				blockIsValid = false;
				Log (LogType.Error, String.Format("The Component name in invalid [{0}]", componentName));
			}
		}
		
		public override BlockReturn Run (BlockReturn param)
		{
			// Value is cleared first so that every failing path below leaves it null.
			value = null;
			GameObject obj = (target==null?owningBlox.gameObject:target.RunAndGetGameObject());
			if (obj != null)
			{
				// Index 0 and any negative index both fall through to the single-component
				// lookups, so -1 behaves like 0.
				int i = (idx==null?0:idx.RunAndGetInt());
				if (i>0)
				{
					if (orChildren)
					{
						// Indexed lookup only searches the target itself. Combining it with
						// orChildren is treated as a setup error, and the block disables itself.
						Log(LogType.Error, "Finding an indexed component is not supported when looking for components in child objects too.");
						blockIsValid = false;
						return BlockReturn.Error;
					}
					Component[] comps = obj.GetComponents(t);
					if (comps.Length>0)
					{
						// An index past the end is logged but clamped to the last component
						// instead of failing. For example, asking for index 5 when there are 3
						// components returns comps[2].
						if (i>=comps.Length)
						{
							Log( LogType.Error, string.Format(
								"You wanted the component of type [{0}] at position [{1}] on object [{2}] but there are only [{3}] components of this type.",
								(object)t, (object)i, (object)obj.name, (object)comps.Length));
							i = comps.Length-1;
						}
						value = comps[i];
						return BlockReturn.OK;
					}		
					else
					if (!silent)
					{
						Log( LogType.Error, string.Format("Failed to get any component of type [{0}] on object [{1}].", t, obj.name));
					}
					else
					{
						// With silent set, a missing component is reported as success with a null
						// value, so the Event keeps running.
						value = null;
						return BlockReturn.OK;
					}
				}
				else
				if (orChildren)
				{
					// GetComponentInChildren checks the target itself first, then its children,
					// and returns the first match.
					Component comp = obj.GetComponentInChildren(t);
					if (comp != null)
					{
						value = comp;
						return BlockReturn.OK;
					}		
					else
					if (!silent)
					{
						Log( LogType.Error, string.Format("Failed to get component of type [{0}] on object [{1}] or its child objects.", t, obj.name));
					}
					else
					{
						value = null;
						return BlockReturn.OK;
					}
				}
				else
				{
					Component comp = obj.GetComponent(t);
					if (comp != null)
					{
						value = comp;
						return BlockReturn.OK;
					}		
					else
					if (!silent)
					{
						Log( LogType.Error, string.Format("Failed to get component of type [{0}] on object [{1}].", t, obj.name));
					}
					else
					{
						value = null;
						return BlockReturn.OK;
					}
				}
			}
			else
			{
				// A null target is always an error, even when silent is set.
				Log (LogType.Error, "Failed to get the target object.");
			}
			// Every non-silent failure ends here, with value left null.
			return BlockReturn.Error;
		}
	}
}
