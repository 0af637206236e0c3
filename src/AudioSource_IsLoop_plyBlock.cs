/*
 * Condition block that reports whether an AudioSource loops and stores the answer in the inherited
 * value field. Run finds the AudioSource from the target block, or from the owning object's own
 * AudioSource when target is empty, then reads its loop flag. The found source is kept in aud
 * between runs only while cacheTarget is set. If no AudioSource is found, Run marks the block
 * invalid and returns Error without touching value.
 */
using System;
using plyBloxKit;
using UnityEngine;

namespace plyBloxKit
{
	//define the class so plyBlox can find it
	[plyBlockAttribute( "Audio", "Audio", "Is Looping", BlockType.Condition, Order = 7, ShowIcon = "audio",
	                    ReturnValueType = typeof( Bool_Value ), ReturnValueString = "Return - Boolean",
	                    Description = "Return True if the Audio Source is Looping, else False.")]
	public class AudioSource_IsLoop_plyBlock : Bool_Value
	{
		//the fields
		[plyBlockField( "target", ShowAfterField = "is Looping", SubName = "Target - Component (AudioSource)", BasicTypeHint = typeof( AudioSource ),
		               ShowValue = true, EmptyValueName = "-self-AudioSource-", Description = "The AudioSource to use. You can leave this -self-AudioSource- for the AudioSource of the object this block is in.")]
		public Component_Value target;
		
		[plyBlockField( "Cache target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-" )]
		public bool cacheTarget;


		//variables
		AudioSource aud;
		
		//code
		public override void Created ()
		{
			blockIsValid = true;

			// An empty target always means the owner's own AudioSource, which cannot change, so
			// caching is switched on whatever the editor setting was.
			if ( target == null )
				cacheTarget = true;
		}
		
		public override BlockReturn Run( BlockReturn param )
		{
			//check audiosource
			if ( aud == null )
			{
				Component targetComponent = target == null ? owningBlox.gameObject.audio : target.RunAndGetComponent();
				aud = targetComponent as AudioSource;
				
				// This also catches a target block that returns some other kind of component,
				// because the as-cast above gives null for it.
				if ( aud == null )
				{
					// Once this is false, Bool_Value.RunAndGetBool stops calling Run and just
					// returns the last stored value.
					blockIsValid = false;
					Log( LogType.Error, "Target is invalid." );
					return BlockReturn.Error;
				}
			}
			
			//set the value
			value = aud.loop;

			// Clearing aud makes the next Run ask the target block again, so a target that changes
			// between runs is followed.
			if ( !cacheTarget )
				aud = null;

			//we are OK
			return BlockReturn.OK;
		}
	}
}
