/*
 * Action block that turns looping on or off for an AudioSource. The value comes from the val
 * block, which is evaluated again on every run through RunAndGetBool. Created marks the block
 * invalid when no value block is set. Run finds the AudioSource from target, or from the owning
 * object when target is empty, and keeps it in aud only while cacheTarget is set. A missing
 * AudioSource returns Error before loop is changed.
 */
using System;
using plyBloxKit;
using UnityEngine;

namespace plyBloxKit
{
	//define the class so plyBlox can find it
	[plyBlockAttribute( "Audio", "Audio", "Set Looping", BlockType.Action, Order = 7, ShowIcon = "audio",
	                   Description = "If you disable looping on a playing AudioSource the sound will stop after the end of the current loop.")]
	public class AudioSource_SetLoop_plyBlock : plyBlock
	{
		[plyBlockField( "Set AudioSource", ShowName = true, SubName = "Target - Component (AudioSource)", BasicTypeHint = typeof( AudioSource ),
		               ShowValue = true, EmptyValueName = "-self-AudioSource-", Description = "The AudioSource to use. You can leave this -self-AudioSource- for the AudioSource of the object this block is in.")]
		public Component_Value target;
		
		/// <summary>
		/// This field is required: Created marks the block invalid when it is null, and Run reads
		/// it without a null check.
		/// </summary>
		[plyBlockField( "Looping to", ShowName = true, SubName = "State - Boolean", ShowValue = true, DefaultObject = typeof( Bool_Value ),
		               Description = "True = looping, False = not looping.")]
		public Bool_Value val;

		[plyBlockField( "Cache target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-" )]
		public bool cacheTarget;

		
		//variables
		AudioSource aud;
		
		//code
		public override void Created ()
		{
			stopAllOnError = false;
			
			// The block's validity depends only on whether a value block is set; the target is
			// checked later, in Run.
			blockIsValid = val != null;
			if ( !blockIsValid )
				Log( LogType.Error, "Value must be set." );

			// No target means the owner's own AudioSource, so caching is forced on.
			if ( target == null )
				cacheTarget = true;
		}
		
		public override BlockReturn Run( BlockReturn param )
		{
			//check audiosource
			if ( aud == null )
			{
				// Only reached when aud is empty: the first run, a retry after a failed lookup, or
				// every run when caching is off.
				Component targetComponent = target == null ? owningBlox.gameObject.audio : target.RunAndGetComponent();
				aud = targetComponent as AudioSource;
				
				if ( aud == null )
				{
					blockIsValid = false;
					Log( LogType.Error, "Target is invalid." );
					return BlockReturn.Error;
				}
			}
			
			//set the looping
			aud.loop = val.RunAndGetBool();

			// Without caching, the next run asks the target block again, so a changing target is
			// followed.
			if ( !cacheTarget )
				aud = null;
			
			//we are OK
			return BlockReturn.OK;
		}
	}
}
