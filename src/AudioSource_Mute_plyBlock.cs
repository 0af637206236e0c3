/*
 * Action block that sets or clears the mute flag of an AudioSource, depending on the chosen Do
 * option. Run finds the AudioSource from the target block, or from the owning object when target
 * is empty. It keeps the source in aud across runs only while cacheTarget is set. A missing
 * AudioSource logs an error, marks the block invalid and returns Error before any change is made.
 */
using System;
using plyBloxKit;
using UnityEngine;

namespace plyBloxKit
{
	//define the class so plyBlox can find it
	[plyBlockAttribute( "Audio", "Audio", "(un)Mute", BlockType.Action, Order = 7, ShowIcon = "audio",
	                   Description = "Un- / Mutes the AudioSource. Mute sets the volume=0, Un-Mute restore the original volume.")]
	public class AudioSource_Mute_plyBlock : plyBlock
	{
		//action definition
		//available actions
		public enum Do
		{
			Mute,
			UnMute
		}
		
		/// <summary>
		/// Mute sets aud.mute to true; any other choice, which here can only be UnMute, sets it to
		/// false.
		/// </summary>
		[plyBlockField( "do", ShowValue = true )]
		public Do doWhat;
		[plyBlockField( "AudioSource", SubName = "Target - Component (AudioSource)", BasicTypeHint = typeof( AudioSource ),
		               ShowValue = true, EmptyValueName = "-self-AudioSource-", Description = "The AudioSource to use. You can leave this -self-AudioSource- for the AudioSource of the object this block is in.")]
		public Component_Value target;

		[plyBlockField( "Cache target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-" )]
		public bool cacheTarget;


		AudioSource aud;
		
		//code
		public override void Created ()
		{
			stopAllOnError = false;
			blockIsValid = true;

			// An empty target means the owner's AudioSource, which is fixed, so it is always
			// cached.
			if ( target == null )
				cacheTarget = true;
		}
		
		public override BlockReturn Run( BlockReturn param )
		{
			//check audiosource
			if ( aud == null )
			{
				// The lookup only happens when nothing is cached: on the first run, after a failed
				// lookup, or on every run when caching is off.
				Component targetComponent = target == null ? owningBlox.gameObject.audio : target.RunAndGetComponent();
				aud = targetComponent as AudioSource;
				
				if ( aud == null )
				{
					blockIsValid = false;
					Log( LogType.Error, "Target is invalid." );
					return BlockReturn.Error;
				}
			}
			
			//bool need
			bool muteIt = doWhat == Do.Mute;

			//set the mute state
			aud.mute = muteIt;
			
			// Dropping the reference here forces a fresh lookup through the target block on the
			// next run.
			if ( !cacheTarget )
				aud = null;

			//we are OK
			return BlockReturn.OK;
		}
	}
}
