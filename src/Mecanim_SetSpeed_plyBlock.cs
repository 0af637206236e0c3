/*
 * Action block that sets an Animator's playback speed from a float value block. Created requires
 * the value block and forces target caching when the target is the owner. Run finds the Animator
 * on the target GameObject, or on the owner when target is empty. It evaluates the value block
 * again each time and assigns the result to speed. Without an Animator it returns Error and leaves
 * the speed unchanged.
 */
using System;
using plyBloxKit;
using UnityEngine;

namespace plyBloxKit
{
	//define the block so plyBlox can find it
	[plyBlockAttribute( "Anim", "Mecanim", "Set Speed", BlockType.Action, Order = 8, ShowIcon = "animator",
	                   ShowName = "Set Speed", Description = "Sets the Speed of the Animator.")]
	public class Mecanim_SetSpeed_plyBlock : plyBlock
	{
		[plyBlockField( "to", ShowName = true, ShowValue = true, DefaultObject = typeof( Float_Value ), EmptyValueName = "-invalid-",
		               SubName = "Value - Float", Description = "Value to set it to.")]
		public Float_Value paramVal;
		
		[plyBlockField( "in", ShowName = true, ShowValue = true, EmptyValueName = "-self-",
		               SubName = "Target - GameObject", Description = "The GameObject that has an Animator component on it.")]
		public GameObject_Value target;

		[plyBlockField( "Cache Target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-" )]
		public bool cacheTarget;

		
		//variables
		private Animator ani;
		
		public override void Created ()
		{
			stopAllOnError = false;

			if ( target == null )
				cacheTarget = true;

			// The value is the only required field; Run checks the Animator on its own.
			blockIsValid = paramVal != null;
			if ( !blockIsValid )
				Log( LogType.Error, "The value must be set." );
		}
		
		public override BlockReturn Run( BlockReturn param )
		{
			if ( ani == null )
			{
				// An empty target uses the owner's GameObject. A null GameObject from the target
				// block skips GetComponent and ends in Error.
				GameObject targetGameObject = target == null ? owningBlox.gameObject : target.RunAndGetGameObject();

				if ( targetGameObject != null )
					ani = targetGameObject.GetComponent<Animator>();

				//if no animator: error
				if ( ani == null )
				{
					blockIsValid = false;
					Log( LogType.Error, "The target is invalid." );

					return BlockReturn.Error;
				}
			}

			// The value block is evaluated on every run, so the speed follows it each time this
			// block executes.
			ani.speed = paramVal.RunAndGetFloat();

			// Without caching, the next run finds the Animator again through the target block.
			if ( !cacheTarget )
				ani = null;
			
			return BlockReturn.OK;
		}
	}
}
