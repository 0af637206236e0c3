using System;
using System.Reflection;
using UnityEngine;

namespace plyBloxKit
{
    /// <summary>
    /// Attribute used to mark classes as ply Blocks.
    /// Only if a class that inherits from plyBlock has this attribute will it be displayed in the right-click menu.
    /// Otherwise, it will only be usable as a child/ sub-block.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class plyBlockAttribute : Attribute
    {
        /// <summary>
        /// The Main Group. Can be empty.
        /// </summary>
        public string MainGroup;
        /// <summary>
        /// The sub Group. Can be empty.
        /// </summary>
        public string SubGroup;
        /// <summary>
        /// The name of the block.
        /// </summary>
        public string Name;
        /// <summary>
        /// The Description. Can be empty.
        /// </summary>
        public string Description;
        /// <summary>
        /// The type of the block.
        /// </summary>
        public BlockType Type;
        /// <summary>
        /// The custom style. Applies to variables only, can be empty.
        /// </summary>
        public string CustomStyle;
        /// <summary>
        /// The order. The higher, the later it will appear in the context menu.
        /// </summary>
        public int Order;
        /// <summary>
        /// Which types of blocks this block may follow.
        /// </summary>
        public Type[] FollowOnly;
        /// <summary>
        /// Show name. Overwrite the block name in the editor, use blank not to show any.
        /// </summary>
        public string ShowName;
        /// <summary>
        /// Show the icon with the given name.
        /// </summary>
        public string ShowIcon;
        /// <summary>
        /// How should the return value be described. Leave empty to go with the default. Set to {null} to hide the return value.
        /// </summary>
        public string ReturnValueString;
        /// <summary>
        /// The type of the return value, to let plyBlox know whether this block may be used in place of another block for a target.
        /// </summary>
        public Type ReturnValueType;
        /// <summary>
        /// Whether blocks of this class should be shown in the context menu or hidden from view.
        /// </summary>
        public bool ShowInList = true;
        /// <summary>
        /// Initializes a new instance of the <see cref="plyBlockAttribute"/> class.
        /// </summary>
        /// <param name="mainGroup">The Main Group.</param>
        /// <param name="subGroup">The Sub-Group.</param>
        /// <param name="name">The name of the block.</param>
        /// <param name="blockType">The type of the block.</param>
        public plyBlockAttribute(string mainGroup, string subGroup, string name, BlockType blockType)
        {
            MainGroup = mainGroup;
            SubGroup = subGroup;
            Name = name;
            Type = blockType;
        }

        /// <summary>
        /// Determines whether the specified block type can follow other blocks.
        /// </summary>
        /// <param name="t">The System.Type to check against.</param>
        /// <returns>
        /// <c>true</c> if the specified block type can follow this block; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValidFollow(Type t)
        {
            // A null FollowOnly means there is no restriction, so any type may follow. An empty
            // array, by contrast, lets nothing follow.
            if (FollowOnly == null)
            {
                return true;
            }
            if (t == null)
            {
                return false;
            }

            // The match is exact type equality, so a subclass of a listed type is not accepted.
            for (int i = 0; i < FollowOnly.Length; i++)
            {
                if (FollowOnly[i] == t)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// An Attribute that is used to mark a field in a plyBlock that should be exported to and imported from the GUI.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class plyBlockFieldAttribute : Attribute
    {
        /// <summary>
        /// The "Name" of the Field for the gui. Should be a short name describing what the field stands for, if the type cannot be interpretted in any normal way.
        /// </summary>
        public string Name;
        /// <summary>
        /// THe sub-name that is used for the block when viewing the summary of a block, or inside some tooltips. If empty, it will use Name instead.
        /// </summary>
        public string SubName;
        /// <summary>
        /// Tooltip description.
        /// </summary>
        public string Description;
        /// <summary>
        /// Whether the Name should be put before the field value.
        /// Examples:
        /// - show the whole thing as one slider with a name + value read-out.
        /// - If false, you could have a slider and "print the value below it" or something...
        /// </summary>
        public bool ShowName;
        /// <summary>
        /// Whether the value should be displayed.
        /// Examples:
        /// - For a slider to be displayed, need to show the value, false would allow you to for instance print it in a text box or use it another way in the gui...
        /// - Material vs Color gui - Color would show the color before it, while Material would not.
        /// - If you need the field for code, but don't want it updated, hide it. This could apply to hidden/ more advanced fields/ options.
        /// </summary>
        public bool ShowValue;
        /// <summary>
        /// The name of a custom style to use in the block topbar with value text, before the ending ":".
        /// </summary>
        public string CustomValueStyle;
        /// <summary>
        /// Show the icon with the given name.
        /// </summary>
        public string ShowIcon;
        /// <summary>
        /// Show this value after the field with the given name.
        /// </summary>
        public string ShowAfterField;
        /// <summary>
        /// What to use for this object by default, if nothing is set. Make it like "typeof(bool_Val_Bool)" in stead of the name as a string.
        /// </summary>
        public Type DefaultObject;
        /// <summary>
        /// The hint to the basic type, used amongst others for Reference Blocks.
        /// </summary>
        public Type BasicTypeHint;
        /// <summary>
        /// Name of a field to use instead, if this one is considered invalid.
        /// </summary>
        public string ShowIfTargetFieldInvalid;
        /// <summary>
        /// The name that should be used to represent a null value with this field.
        /// </summary>
        public string EmptyValueName = "-null-";
        /// <summary>
        /// Initializes a new instance of the <see cref="plyBlockFieldAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the field for the user interface.</param>
        public plyBlockFieldAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Attribute used to mark classes that should behave like Events
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class plyEventAttribute : Attribute
    {
        /// <summary>
        /// The Main Group. Can be empty.
        /// </summary>
        public string Group;
        /// <summary>
        /// The name of the Event. Separate of the class this event is defined in. Can be empty.
        /// </summary>
        public string Name;
        /// <summary>
        /// The Description. Can be empty.
        /// </summary>
        public string Description;

        /// <summary>
        /// Initializes a new instance of the <see cref="plyEventAttribute"/> class.
        /// </summary>
        /// <param name="group">The Group name of the event. The Event does not have to be a member of a class with the same name, this allows you to link events across different scripts that are fx doing the same thing.</param>
        /// <param name="name">The name of the Event.</param>
        public plyEventAttribute(string group, string name)
        {
            Group = group;
            Name = name;
        }
    }

    /// <summary>
    /// A block is a node in a tree: next links siblings, child points to the first nested block,
    /// and prev and owner point back up. The owning Blox, State and Event are used for logging and
    /// for the default -self- target.
    /// </summary>
    public class plyBlock
    {
        /// <summary>
        /// Whether this block "did something". Set this to false to "disable" a block at runtime. Disabled blocks will not be run.
        /// </summary>
        public bool active = true;
        /// <summary>
        /// Whether this block is valid. Set to false if data is invalid. The block will only be run if this is true. Set internally on errors. If you need to set it, you SHOULD also call the Log function with appropriate details.
        /// </summary>
        public bool blockIsValid = true;
        /// <summary>
        /// Whether the execution of all blocks should be stopped if this block has an error. I.e if stopAllOnError is true and the result of running this block is BlockReturn.Error, no futher blocks will be executed.
        /// </summary>
        public bool stopAllOnError = true;

        /// <summary>
        /// The next block in a line in the tree.
        /// In this example A > B > D, A > C, Bs .next = C and Cs .next = D.
        /// </summary>
        public plyBlock next;

        /// <summary>
        /// The previous block. "Reverse reference" to next. Set by system from next so that it can be walked either way.
        /// </summary>
        public plyBlock prev;
        /// <summary>
        /// The owning block.
        /// </summary>
        public plyBlock owner;
        /// <summary>
        /// The child block of this block.
        /// </summary>
        public plyBlock child;
        /// <summary>
        /// The State this block is owned by. Used mostly for getting to the blox owner, quick ref to get gameObject the Blox Component is attached to.
        /// </summary>
        public plyState owningState;
        /// <summary>
        /// The event this block is owned by. Used mostly for getting to the blox owner, quick ref to get gameObject the Blox Component is attached to.
        /// </summary>
        public plyEvent owningEvent;
        /// <summary>
        /// The Blox Component that this is all owned by. Used mostly for getting to the blox owner, quick ref to get gameObject the Blox Component is attached to.
        /// </summary>
        public plyBlox owningBlox;

        /// <summary>
        /// Whether the block is currently collapsed (gui). Do not use.
        /// </summary>
        public bool _ed_collapsed = false;

        /// <summary>
        /// This holds the editor's field list for the block. Nothing here uses it at runtime.
        /// </summary>
        public FieldInfo[] _ed_fields;

        /// <summary>
        /// Called by plyBlox after the Block is created. Used for verification of data and other post-variable initialization setup.
        /// </summary>
        public virtual void Created() 
        {
            
        }

        /// <summary>
        /// Called at runtime start to initialise the block. Use this for caching of data and similar initialization. Do not prevent plyBlox from working by missing references here, since Created will ALWAYS be called before this, use that for verification.
        /// </summary>
        public virtual void Initialise()
        {
            
        }

        /// <summary>
        /// Do the work that the block should be doing.
        /// </summary>
        /// <param name="param">The parameter that this block was passed. Either OK, Error or Exit.</param>
        /// <returns></returns>
        public virtual BlockReturn Run(BlockReturn param)
        {
            return BlockReturn.OK;
        }

        /// <summary>
        /// Runs the and return child results.
        /// I.e if you want to run all child blocks, even block 2 is Error, this is for you.
        /// </summary>
        /// <returns></returns>
        public BlockReturn RunChildren()
        {
            BlockReturn res = BlockReturn.OK;

            // Children form a singly linked list through next. The loop visits them in order and
            // passes each child the result of the child before it, starting with OK.
            for (plyBlock cur = child; cur != null; cur = cur.next)
            {
                if (cur.active)
                {
                    if (cur.blockIsValid)
                    {
                        // If an earlier child returned Error and had stopAllOnError set to false,
                        // the next child receives Error as its param. Each block's Run decides
                        // what to do with that.
                        res = cur.Run(res);
                        // Break, Continue and Exit always end the loop and go up to the caller,
                        // whatever stopAllOnError says. The loop keeps no handling of its own for
                        // them.
                        if (res == BlockReturn.Break || res == BlockReturn.Continue || res == BlockReturn.Exit)
                        {
                            return res;
                        }
                        else if (res == BlockReturn.Error)
                        {
                            // When stopAllOnError is false, the loop keeps going after an Error.
                            // The Error is not remembered, so if later children succeed the method
                            // still returns OK.
                            if (cur.stopAllOnError)
                            {
                                return res;
                            }
                        }
                    }
                    else if(cur.stopAllOnError)
                    {
                        return BlockReturn.Error;
                    }
                }
            }
            // This is reached only when no child cut the loop short. It returns OK even if the
            // last child returned Error with stopAllOnError off.
            return BlockReturn.OK;
        }

        /// <summary>
        /// Write a message to the Unity Debugging console, from this block. The message will automatically describe in which State and Event the block is located.
        /// </summary>
        /// <param name="logType">Type of the log. I.e info or Error.</param>
        /// <param name="message">The message that will be shown to the user.</param>
        protected void Log(LogType logType, string message)
        {
            // The prefix names the block by its plyBlock attribute groups, falling back to the
            // class name. For example, a Stop block logs as "[Anim/Animation/Stop] in
            // [blox/state/event]: message".
            object[] obs = this.GetType().GetCustomAttributes(typeof(plyBlockAttribute), false);
            plyBlockAttribute attr;
            if (obs.Length > 0)
            {
                attr = obs[0] as plyBlockAttribute;
                // owningBlox, owningState and owningEvent are all dereferenced here. Log must only
                // be called once those owners have been assigned.
                message = string.Format("[{0}/{1}/{2}] in [{3}/{4}/{5}]: {6}", attr.MainGroup, attr.SubGroup, attr.Name, owningBlox.name, owningState.name, owningEvent.name, message);
            }
            else
            {
                message = string.Format("[{0}] in [{1}/{2}/{3}]: {4}", GetType().Name, owningBlox.name, owningState.name, owningEvent.name, message);
            }

            switch (logType)
            {
                case LogType.Exception:
                case LogType.Error:
                    {
                        // Logging an Error or an Exception also marks the block invalid. From then
                        // on RunChildren skips the block, or stops on it when stopAllOnError is
                        // set.
                        blockIsValid = false;
                        Debug.LogError(message, owningBlox.gameObject);
                        break;
                    }
                case LogType.Warning:
                    Debug.LogWarning(message, owningBlox.gameObject);
                    break;
                default:
                    Debug.Log(message, owningBlox.gameObject);
                    break;
            }
        }
    }

    #region Animation Blocks
    /// <summary>
    /// Animation block for stopping a certain animation
    /// </summary>
    [plyBlock("Anim", "Animation", "Stop", BlockType.Action, Order = 7, ShowIcon = "animation", Description = "Stop animation on target.")]
    public class Animation_Stop_plyBlock : plyBlock
    {
        [plyBlockField("Stop animation", ShowIfTargetFieldInvalid = "aniName", ShowName = true, ShowValue = true, Description = "Either add a String Block (containing the clip name) or enter the clip/ animation name directly in the properties.")]
        public String_Value aniNameStr;

        [plyBlockField("on", SubName = "Target - Component (Animation)", EmptyValueName = "-self-Animation-", BasicTypeHint = typeof(Animation), ShowName = true, ShowValue = true, Description = "The Animation component. You can leave this to -self- for the Animation of the object this block is in.")]
        public Component_Value aniTarget;

        [plyBlockField("Cache target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;

        //When aniName is fetched, save the reference for future use - we're kinda caching it...
        private Animation ani = null;

        private string clipName = null;

        /// <summary>
        /// Created always marks the block valid, even after an earlier error. Missing data is only
        /// found at Run time.
        /// </summary>
        public override void Created()
        {
            blockIsValid = true;
            if (aniTarget == null)
            {
                // With no target set, the block always uses the Blox's own Animation, which does
                // not change, so the reference is always cached.
                cacheTarget = true;
            }        
        }

        public override BlockReturn Run(BlockReturn param)
        {
            // Only on the first lookup, or after a reset when not caching, is the clip checked
            // against aniName.
            if (ani == null)
            {
                Component c = aniTarget == null ? owningBlox.gameObject.animation : aniTarget.RunAndGetComponent(); //The animation:
                ani = c as Animation;

                if (ani == null)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "Target is invalid."); //Or not found
                    return BlockReturn.Error;
                }
                //check anim exists; a name from the String block is checked below, once it is read
                bool chk = !aniName.IsValid();
                foreach (AnimationState anistate in ani)
                {
                    if (anistate.name.Equals(aniName.name))
                    {
                        chk = true;
                        break;
                    }
                }
                if (!chk)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "The named animation was not found."); //Or not found
                    return BlockReturn.Error;
                }
            }

            if (clipName == null)
            {
                //Check whether animation name exists
                bool chk = false;
                // A clip name set in the properties wins over the String block. The String block
                // is evaluated at runtime, which is why a name string is needed instead of the
                // stored clip data.
                clipName = aniName.IsValid() ? aniName.name : (aniNameStr == null ? null : aniNameStr.RunAndGetString()); //Because we need string to runtime resolve.
                // A null or empty name leaves chk false and is reported as a missing animation.
                if (!string.IsNullOrEmpty(clipName))
                {
                    foreach (AnimationState anistate in ani)
                    {
                        if (anistate.name.Equals(clipName))
                        {
                            chk = true;
                            break;
                        }
                    }
                }
                if (!chk)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "The named animation was not found."); //Or not found
                    return BlockReturn.Error;
                }
            }

            // Stop(string) acts only on the named clip; other playing clips are left alone.
            ani.Stop(clipName);

            // Without caching, both the component and the name are resolved again on the next run.
            if (!cacheTarget)
            {
                ani = null;
                clipName = null;
            }
            else if (!aniName.IsValid())// am caching the entire thing
            {
                clipName = null; //Reset this so if the runtime var changes...
            }

            return BlockReturn.OK;
        }

        [plyBlockField("Stop animation:", CustomValueStyle = "plyBlox_BoldLabel")]
        public AniClipNameData aniName = new AniClipNameData();
    }

    /// <summary>
    /// Animation block for stopping all animations
    /// </summary>
    [plyBlock("Anim", "Animation", "Stop All", BlockType.Action, Order = 7, ShowIcon = "animation", Description = "Stop playing animations on target.")]
    public class Animation_StopAll_plyBlock : plyBlock
    {
        [plyBlockField("Stop animations on", SubName = "Target - Component (Animation)", EmptyValueName = "-self-Animation-", BasicTypeHint = typeof(Animation), ShowName = true, ShowValue = true, Description = "The Animation component. You can leave this to -self- for the Animation of the object this block is in.")]
        public Component_Value aniTarget;

        [plyBlockField("Cache target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;

        //When aniName is fetched, save the reference for future use - we're kinda caching it...
        private Animation ani = null;
        public override void Created()
        {
            // A missing target must not halt sibling blocks. This is why Run returns OK below even
            // after logging the error.
            stopAllOnError=false; //We don't want to barf if there's an error in this.
            blockIsValid=true;
            if (aniTarget == null)
            {
                cacheTarget = true;
            }
        }

        public override BlockReturn Run(BlockReturn param)
        {
            if (ani == null)
            {
                Component c = aniTarget == null ? owningBlox.gameObject.animation : aniTarget.RunAndGetComponent(); //The animation:
                ani = c as Animation;

                if (ani == null)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "Target is invalid."); //Or not found
                    // OK is returned on purpose here, and blockIsValid is now false, so the block
                    // will be skipped on later runs.
                    return BlockReturn.OK;
                }
            }

            // Stop() with no argument stops every clip on the component.
            ani.Stop();

            if (!cacheTarget)
            {
                ani = null;
            }

            return BlockReturn.OK;
        }
    }

    /// <summary>
    /// Animation block for blending an animation towards a target weight
    /// </summary>
    [plyBlock("Anim", "Animation", "Blend", BlockType.Action, Order = 7, ShowIcon = "animation", Description = "Blends the animation towards targetWeight over a number of seconds. Playback of other animations will not be affected.")]
    public class Animation_Blend_plyBlock : plyBlock
    {
        [plyBlockField("Blend animation", ShowIfTargetFieldInvalid = "aniName", ShowName = true, ShowValue = true, Description = "Either add a String Block (containing the clip name) or enter the clip/ animation name directly in the properties.")]
        public String_Value aniNameStr;

        [plyBlockField("on", SubName = "Target - Component (Animation)", EmptyValueName = "-self-Animation-", BasicTypeHint = typeof(Animation), ShowName = true, ShowValue = true, Description = "The Animation component. You can leave this to -self- for the Animation of the object this block is in.")]
        public Component_Value aniTarget;

        [plyBlockField("Reverse", SubName = "Reverse - Boolean", Description = "Should the animation be played in reverse?")]
        public bool reverse;

        [plyBlockField("WrapMode", SubName = "WrapMode", Description = "What should happen when the animation reaches it end.")]
        public WrapMode wrapMode;

        [plyBlockField("BlendMode")]
        public AnimationBlendMode blendMode;

        [plyBlockField("Cache target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;

        //When aniName is fetched, save the reference for future use - we're kinda caching it...
        private Animation ani = null;

        private string clipName = null;
        /// <summary>
        /// Created leaves blockIsValid untouched and only turns on caching for the self target.
        /// </summary>
        public override void Created()
        {
            if (aniTarget == null)
            {
                cacheTarget = true;
            }
        }


        public override BlockReturn Run(BlockReturn param)
        {
            if (ani == null)
            {
                Component c = aniTarget == null ? owningBlox.gameObject.animation : aniTarget.RunAndGetComponent(); //The animation:
                ani = c as Animation;

                if (ani == null)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "Target is invalid."); //Or not found
                    return BlockReturn.Error;
                }
            }

            if (clipName == null)
            {
                //Check whether animation name exists
                bool chk = false;
                clipName = aniName.IsValid() ? aniName.name : (aniNameStr == null ? null : aniNameStr.RunAndGetString()); //Because we need string to runtime resolve.
                if (!string.IsNullOrEmpty(clipName))
                {
                    foreach (AnimationState anistate in ani)
                    {
                        if (anistate.name.Equals(clipName))
                        {
                            chk = true;
                            break;
                        }
                    }
                }
                if (!chk)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "The named animation was not found."); //Or not found
                    return BlockReturn.Error;
                }
            }

            // Playing in reverse starts from the clip's end. With length 2s, time is set to 2 and
            // a speed of -1 moves it back toward 0.
            if (reverse)
            {
                ani[clipName].time = ani[clipName].length;
            }

            // The sign of speed carries the direction. For example, speed 1.5 with reverse becomes
            // -1.5.
            ani[clipName].speed = reverse ? -speed : speed;
            ani[clipName].wrapMode = wrapMode;
            ani[clipName].blendMode = blendMode;
            // The clip's speed, wrap mode, blend mode and layer are written before Blend, so the
            // blend uses them. They persist on the AnimationState after this block.
            ani[clipName].layer = layer;
            // Blend moves only this clip's weight toward targetWeight over fadeLength seconds.
            // Other clips keep playing unchanged.
            ani.Blend(clipName, targetWeight, fadeLength);

            if (!cacheTarget)
            {
                ani = null;
                clipName = null;
            }
            else if (!aniName.IsValid()) // am caching the entire thing
            {
                clipName = null; //Reset this so if the runtime var changes...
            }

            return BlockReturn.OK;
        }

        [plyBlockField("Blend animation:", CustomValueStyle = "plyBlox_BoldLabel")]
        public AniClipNameData aniName = new AniClipNameData();

        [plyBlockField("Speed", SubName = "Speed - Boolean", Description = "Playback speed. 1 is default speed that the animation was imported at.")]
        public float speed = 1.0f;

        [plyBlockField("Layer", SubName = "Layer - Integer", Description = "Animations in higher layers will have their weight distributed first, before lower layers.")]
        public int layer = 1;

        [plyBlockField("Target Weight", SubName = "Target Weight - Float", Description = "Weight to reach over time.")]
        public float targetWeight = 1.0f;

        [plyBlockField("Fade Length", SubName = "Fade Length - Float", Description = "Fade occur over a period of time in seconds.")]
        public float fadeLength = 0.3f;
    }

    /// <summary>
    /// Animation block for adding a mixing transform to an animation.
    /// </summary>
    [plyBlock("Anim", "Animation", "Mixing Transform Add", BlockType.Action, Order = 7, ShowName = "Add Mixing", ShowIcon = "animation", Description = "Adds a transform which should be animated.")]
    public class Animation_AddMixingTransform_plyBlock : plyBlock
    {
        [plyBlockField("Transform", ShowName = true, ShowValue = true, SubName = "Transform", BasicTypeHint = typeof(Transform), Description = "Transform to mix.")]
        public Component_Value trVal;

        [plyBlockField("on", ShowIfTargetFieldInvalid = "aniName", ShowName = true, ShowValue = true, Description = "Either add a String Block (containing the clip name) or enter the clip/ animation name directly in the properties.")]
        public String_Value aniNameStr;

        [plyBlockField("of", SubName = "Target - Component (Animation)", EmptyValueName = "-self-Animation-", BasicTypeHint = typeof(Animation), ShowName = true, ShowValue = true, Description = "The Animation component. You can leave this to -self- for the Animation of the object this block is in.")]
        public Component_Value aniTarget;

        [plyBlockField("Cache target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;

        //When aniName is fetched, save the reference for future use - we're kinda caching it...
        private Animation ani = null;

        private string clipName = null;
        public override void Created()
        {
            // trVal is required; without it the block is invalid from creation on. The animation
            // target may still default to self.
            blockIsValid = (trVal != null);
            if (!blockIsValid)
            {
                Log(LogType.Error, "The transform must be set.");
            }

            if (aniTarget == null)
            {
                cacheTarget = true;
            }
        }

        public override BlockReturn Run(BlockReturn param)
        {
            if (ani == null)
            {
                Component c = aniTarget == null ? owningBlox.gameObject.animation : aniTarget.RunAndGetComponent(); //The animation:
                ani = c as Animation;

                if (ani == null)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "Target is invalid."); //Or not found
                    return BlockReturn.Error;
                }
            }

            // A cached name is trusted without checking that the clip still exists.
            if (clipName == null) //We don't continue if we've cached the thing. Assume it's good ATM.
            {
                bool chk = false;
                //Check whether animation name exists
                clipName = aniName.IsValid() ? aniName.name : (aniNameStr == null ? null : aniNameStr.RunAndGetString()); //Because we need string to runtime resolve.
                if (!string.IsNullOrEmpty(clipName))
                {
                    foreach (AnimationState anistate in ani)
                    {
                        if (anistate.name.Equals(clipName))
                        {
                            chk = true;
                            break;
                        }
                    }
                }
                if (!chk)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "The named animation was not found."); //Or not found
                    return BlockReturn.Error;
                }
            }

            // The Transform is resolved on every run and never cached, whatever cacheTarget is set
            // to.
            Transform tr = trVal.RunAndGetComponent() as Transform;

            // A bad Transform fails this run only. blockIsValid is left set, so the block runs
            // again next time. The Log call above does mark it invalid.
            if (tr == null)
            {
                Log(LogType.Error, "The Transform value is invalid.");
                return BlockReturn.Error;
            }

            // The indexer looks up the state by name. The clip was confirmed to exist when
            // clipName was set.
            ani[clipName].AddMixingTransform(tr);

            if (!cacheTarget)
            {
                ani = null;
                clipName = null;
            }
            else if (!aniName.IsValid()) // am caching the entire thing
            {
                clipName = null; //Reset this so if the runtime var changes...
            }

            return BlockReturn.OK;
        }

        [plyBlockField("on:", CustomValueStyle = "plyBlox_BoldLabel")]
        public AniClipNameData aniName = new AniClipNameData();


    }
    /// <summary>
    /// Animation block for removing a mixing transform from an animation.
    /// </summary>
    [plyBlock("Anim", "Animation", "Mixing Transform Remove", BlockType.Action, Order = 7, ShowName = "Remove Mixing", ShowIcon = "animation", Description = "Removes a transform which should be animated. You can only pass transforms that have been added through AddMixingTransform.")]
    public class Animation_RemMixingTransform_plyBlock : plyBlock
    {
        [plyBlockField("Transform", ShowName = true, ShowValue = true, SubName = "Transform", BasicTypeHint = typeof(Transform), Description = "Transform to mix.")]
        public Component_Value trVal;

        [plyBlockField("from", ShowIfTargetFieldInvalid = "aniName", ShowName = true, ShowValue = true, Description = "Either add a String Block (containing the clip name) or enter the clip/ animation name directly in the properties.")]
        public String_Value aniNameStr;

        [plyBlockField("of", SubName = "Target - Component (Animation)", EmptyValueName = "-self-Animation-", BasicTypeHint = typeof(Animation), ShowName = true, ShowValue = true, Description = "The Animation component. You can leave this to -self- for the Animation of the object this block is in.")]
        public Component_Value aniTarget;

        [plyBlockField("Cache target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;

        //When aniName is fetched, save the reference for future use - we're kinda caching it...
        private Animation ani = null;
        private string clipName = null;
        public override void Created()
        {
            blockIsValid = (trVal != null);
            if (!blockIsValid)
            {
                Log(LogType.Error, "The transform must be set.");
            }
            if (aniTarget == null)
            {
                cacheTarget = true;
            }
        }

        public override BlockReturn Run(BlockReturn param)
        {
            if (ani == null)
            {
                Component c = aniTarget == null ? owningBlox.gameObject.animation : aniTarget.RunAndGetComponent(); //The animation:
                ani = c as Animation;

                if (ani == null)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "Target is invalid."); //Or not found
                    return BlockReturn.Error;
                }
            }

            if (clipName == null)
            {
                bool chk = false;
                //Check whether animation name exists
                clipName = aniName.IsValid() ? aniName.name : (aniNameStr == null ? null : aniNameStr.RunAndGetString()); //Because we need string to runtime resolve.
                if (!string.IsNullOrEmpty(clipName))
                {
                    foreach (AnimationState anistate in ani)
                    {
                        if (anistate.name.Equals(clipName))
                        {
                            chk = true;
                            break;
                        }
                    }
                }
                if (!chk)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "The named animation was not found."); //Or not found
                    return BlockReturn.Error;
                }
            }

            Transform tr = trVal.RunAndGetComponent() as Transform;

            if (tr == null)
            {
                Log(LogType.Error, "The Transform value is invalid.");
                return BlockReturn.Error;
            }

            // Only transforms that were earlier added to this clip through AddMixingTransform can
            // be removed.
            ani[clipName].RemoveMixingTransform(tr);

            if (!cacheTarget)
            {
                ani = null;
                clipName = null;
            }
            else if (!aniName.IsValid()) // am caching the entire thing
            {
                clipName = null; //Reset this so if the runtime var changes...
            }

            return BlockReturn.OK;
        }

        [plyBlockField("from:", CustomValueStyle = "plyBlox_BoldLabel")]
        public AniClipNameData aniName = new AniClipNameData();


    }
    #endregion

    #region Mecanim Blocks
    /// <summary>
    /// Animator block to make transition with blending 
    /// </summary>
    [plyBlock("Anim", "Mecanim", "Crossfade", BlockType.Action, Order = 8, ShowIcon = "animator", Description = "Create a dynamic transition between the current state and the destination state. Both state as to be on the same layer. You cannot change the current state on a synchronized layer, you need to change it on the referenced layer.")]
    public class Mecanim_Crossfade_plyBlock : plyBlock
    {
        [plyBlockField("Crossfade to", ShowName = true, ShowValue = true, DefaultObject = typeof(String_Value), EmptyValueName = "-invalid-", SubName = "Value - String", Description = "The name of the state.")]
        public String_Value stateName;

        [plyBlockField("in", ShowName = true, ShowValue = true, EmptyValueName = "-self-", SubName = "Target - GameObject", Description = "The GameObject that has an Animator component on it.")]
        public GameObject_Value target;

        [plyBlockField("on layer", ShowName = true, ShowValue = true, EmptyValueName = "-1", SubName = "Layer - Integer", Description = "The layer where the state is.")]
        public Int_Value layer;

        [plyBlockField("with transitionDuration", ShowName = true, ShowValue = true, DefaultObject = typeof(Float_Value), EmptyValueName = "-invalid-", SubName = "transitionDuration - Float", Description = "The duration of the transition. Value is in source state normalized time.")]
        public Float_Value transitionDuration;

        [plyBlockField("and normalizedTime", ShowName = true, ShowValue = true, EmptyValueName = "NegativeInfinity", SubName = "normalizedTime - Float", Description = "Start time of the current destination state. Value is in source state normalized time, should be between 0 and 1.")]
        public Float_Value normalizedTime;

        [plyBlockField("Cache Target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;

        [plyBlockField("Cache State", Description = "Tell plyBlox whether it may cache the State name, improving performance a little. Set this is you know the state name will not be changed.")]
        public bool cacheState;

        //When aniName is fetched, save the reference for future use - we're kinda caching it...
        private Animator ani = null;

        private int stateId = 0;

        public override void Created()
        {
            // An invalid Crossfade reports Error but does not stop the blocks after it.
            stopAllOnError = false; //Don't barf if invalid.
            if (target == null)
            {
                cacheTarget = true;
            }

            // A state name and a duration are required. Layer and normalizedTime fall back to -1
            // and NegativeInfinity when unset.
            blockIsValid = (stateName != null && transitionDuration != null);
            if (!blockIsValid)
            {
                Log(LogType.Error, "The state name and transition duration must be set.");
            }
        }

        public override void Initialise()
        {
            if (cacheState && stateName != null)
            {
                // Initialise runs after Created, so with cacheState the String block is evaluated
                // once and hashed here. Later changes to the name are ignored. With no state name
                // the block is already invalid, as Created logged.
                stateId = Animator.StringToHash(stateName.RunAndGetString());
            }
        }

        public override BlockReturn Run(BlockReturn param)
        {
            if (ani == null)
            {
                // A null target means self. A GameObject without an Animator also ends up as an
                // invalid target.
                GameObject again = target == null ? owningBlox.gameObject : target.RunAndGetGameObject(); //The animation:
                if (again != null)
                {
                    ani = again.GetComponent<Animator>();
                }

                if (ani == null)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "The target is invalid."); //Or not found
                    return BlockReturn.Error;
                }
            }

            if (cacheState)
            {
                // The duration, layer and normalizedTime are evaluated on every run, even when the
                // state hash and the target are cached.
                ani.CrossFade(stateId, transitionDuration.RunAndGetFloat(), (layer != null ? layer.RunAndGetInt() : -1), (normalizedTime != null ? normalizedTime.RunAndGetFloat() : float.NegativeInfinity));
            }
            else
            {
                // Without cacheState, the name is read on every run, so a changing String value
                // selects a different state each time.
                ani.CrossFade(stateName.RunAndGetString(), transitionDuration.RunAndGetFloat(), (layer != null ? layer.RunAndGetInt() : -1), (normalizedTime != null ? normalizedTime.RunAndGetFloat() : float.NegativeInfinity));
            }
            if (!cacheTarget)
            {
                ani = null;
            }

            return BlockReturn.OK;
        }
    }
    /// <summary>
    /// Animator block to play a state.
    /// </summary>
    [plyBlock("Anim", "Mecanim", "Play", BlockType.Action, Order = 8, ShowIcon = "animator", Description = "Plays a state.")]
    public class Mecanim_Play_plyBlock : plyBlock
    {
        [plyBlockField("Play", ShowName = true, ShowValue = true, DefaultObject = typeof(String_Value), EmptyValueName = "-invalid-", SubName = "Value - String", Description = "The name of the state.")]
        public String_Value stateName;

        [plyBlockField("in", ShowName = true, ShowValue = true, EmptyValueName = "-self-", SubName = "Target - GameObject", Description = "The GameObject that has an Animator component on it.")]
        public GameObject_Value target;

        [plyBlockField("on layer", ShowName = true, ShowValue = true, EmptyValueName = "-1", SubName = "Layer - Integer", Description = "The layer where the state is.")]
        public Int_Value layer;

        [plyBlockField("with normalizedTime", ShowName = true, ShowValue = true, EmptyValueName = "NegativeInfinity", SubName = "normalizedTime - Float", Description = "The normalized time at which the state will play.")]
        public Float_Value normalizedTime;

        [plyBlockField("Cache Target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;

        [plyBlockField("Cache State", Description = "Tell plyBlox whether it may cache the State name, improving performance a little. Set this is you know the state name will not be changed.")]
        public bool cacheState;

        //When aniName is fetched, save the reference for future use - we're kinda caching it...
        private Animator ani = null;

        private int stateId = 0;
        public override void Created()
        {
            stopAllOnError = false; //Don't barf if invalid.
            if (target == null)
            {
                cacheTarget = true;
            }

            // Only the state name is required. Layer and normalizedTime fall back to -1 and
            // NegativeInfinity in Run.
            blockIsValid = (stateName != null);
            if (!blockIsValid)
            {
                Log(LogType.Error, "The state name must be set.");
            }
        }

        public override void Initialise()
        {
            if (cacheState && stateName != null)
            {
                // The hash is computed once at startup, so the state name must already hold its
                // final value when Initialise runs.
                stateId = Animator.StringToHash(stateName.RunAndGetString());
            }
        }

        public override BlockReturn Run(BlockReturn param)
        {
            if (ani == null)
            {
                GameObject again = target == null ? owningBlox.gameObject : target.RunAndGetGameObject(); //The animation:
                if (again != null)
                {
                    ani = again.GetComponent<Animator>();
                }

                if (ani == null)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "The target is invalid."); //Or not found
                    return BlockReturn.Error;
                }
            }

            if (cacheState)
            {
                // Layer -1 and normalizedTime NegativeInfinity are what gets passed when those
                // fields are empty.
                ani.Play(stateId, (layer != null ? layer.RunAndGetInt() : -1), (normalizedTime != null ? normalizedTime.RunAndGetFloat() : float.NegativeInfinity));
            }
            else
            {
                ani.Play(stateName.RunAndGetString(), (layer != null ? layer.RunAndGetInt() : -1), (normalizedTime != null ? normalizedTime.RunAndGetFloat() : float.NegativeInfinity));
            }
            if (!cacheTarget)
            {
                ani = null;
            }

            return BlockReturn.OK;
        }
    }
    #endregion
    /// <summary>
    /// This is the base for value blocks, which expose a result through RunAndGetValue instead of
    /// the BlockReturn. Subclasses override it to return their stored value.
    /// </summary>
    public class plyValue_Block : plyBlock
    {
        public override void Created()
        {
            blockIsValid = true;
        }

        /// <summary>
        /// Handy used to get value without the BlockReturn unused return. Use to get the underlying system type equivilant.
        /// </summary>
        /// <returns>Whatever the block returns.</returns>
        virtual public object RunAndGetValue()
        {
            // An invalid block is not run. The base class has no value, so it always returns null.
            if (!blockIsValid)
            {
                return null;
            }
            Run(BlockReturn.OK);
            return null;
        }
    }
    #region Math Numbers
    [plyBlock("Common", "Values", "Float", BlockType.Variable, Order = 5, ReturnValueType=typeof(Float_Value), ReturnValueString="Return - Float", Description = "A Float/ Decimal number value.")]
    public class Float_Value : plyValue_Block
    {
        [plyBlockField("Value", ShowValue = true)] //Value to handle...
        public float value;

        /// <summary>
        /// Run may refresh value first, as a subclass such as Get Speed does. The field is then
        /// returned.
        /// </summary>
        public float RunAndGetFloat()
        {
            // An invalid block still returns its last stored value instead of a default, so a
            // caller reading it never gets a missing value.
            if (!blockIsValid)
            {
                return value; //Don't run it, be nice to the user and give them what they have ATM...
            }
            Run(BlockReturn.OK);
            return value;
        }

        /// <summary>
        /// This is the boxed form of RunAndGetFloat and follows the same rules on invalid blocks.
        /// </summary>
        public override object RunAndGetValue()
        {
            if (!blockIsValid)
            {
                return value; 
            }
            Run(BlockReturn.OK);
            return value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    /// <summary>
    /// Animator block to get the Speed value.
    /// </summary>
    [plyBlock("Anim", "Mecanim", "Get Speed", BlockType.Variable, Order = 8, ShowIcon = "animator", ShowName = "Get Speed", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - Float", ReturnValueType = typeof(Float_Value), Description = "Gets the Speed of the Animator.")]
    public class Mecanim_GetSpeed_plyBlock : Float_Value
    {
        [plyBlockField("from", ShowName = true, ShowValue = true, EmptyValueName = "-self-", SubName = "Target - GameObject", Description = "The GameObject that has an Animator component on it.")]
        public GameObject_Value target = null;

        [plyBlockField("Cache Target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;

        //When aniName is fetched, save the reference for future use - we're kinda caching it...
        private Animator ani = null;

        public override void Created()
        {
            // A missing Animator here stops the chain it runs in, unlike Crossfade and Play.
            stopAllOnError = true;
            if (target == null)
            {
                cacheTarget = true;
            }
            blockIsValid = true;
        }

        public override BlockReturn Run(BlockReturn param)
        {
            if (ani == null)
            {
                GameObject again = target == null ? owningBlox.gameObject : target.RunAndGetGameObject(); //The animation:
                if (again != null)
                {
                    ani = again.GetComponent<Animator>();
                }

                if (ani == null)
                {
                    blockIsValid = false;
                    Log(LogType.Error, "The target is invalid."); //Or not found
                    return BlockReturn.Error;
                }
            }

            // The speed is stored in the inherited value field so that RunAndGetFloat returns it.
            value = ani.speed;

            if (!cacheTarget)
            {
                ani = null;
            }

            return BlockReturn.OK;
        }
    }


    [plyBlock("Common", "Values", "Integer", BlockType.Variable, Order = 5, ReturnValueType = typeof(Int_Value), ReturnValueString = "Return - Integer", Description = "An Integer Number/ Numeric value.")]
    public class Int_Value : plyValue_Block
    {
        [plyBlockField("Value", ShowValue = true)] //Value to handle...
        public int value;

        /// <summary>
        /// This behaves like Float_Value.RunAndGetFloat: Run may update value, and an invalid block
        /// returns its last value without running.
        /// </summary>
        public int RunAndGetInt()
        {
            if (!blockIsValid)
            {
                return value; //Don't run it, be nice to the user and give them what they have ATM...
            }
            Run(BlockReturn.OK);
            return value;
        }

        /// <summary>
        /// This is the boxed form of RunAndGetInt and follows the same rules on invalid blocks.
        /// </summary>
        public override object RunAndGetValue()
        {
            if (!blockIsValid)
            {
                return value;
            }
            Run(BlockReturn.OK);
            return value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
    #endregion
}
