/*
 * Action block that fires a trigger parameter on an Animator. Created requires a name block and
 * forces target caching when the target is the owner itself. When cacheParam is set, Initialise
 * hashes the name once and Run passes only that hash. Otherwise Run asks the name block for its
 * string on each call. Run finds the Animator on the target GameObject, or on the owner when
 * target is empty. If there is none, it returns Error and fires nothing.
 */
using System;
using plyBloxKit;
using UnityEngine;

namespace plyBloxKit
{
	//define the block so plyBlox can find it
	[plyBlockAttribute( "Anim", "Mecanim", "Set Trigger Param", BlockType.Action, Order = 8, ShowIcon = "animator",
	                    Description = "Triggers are parameters that act like Boolean Parameters, but get resets to inactive when they are used in a transition.")]
	public class Mecanim_SetTriggerParam_plyBlock : plyBlock
	{
		[plyBlockField( "Set Trigger Parameter", ShowName = true, ShowValue = true, DefaultObject = typeof( String_Value ), EmptyValueName = "-invalid-",
		               SubName = "Parameter Name - String", Description = "Name of the parameter to set.")]
		public String_Value paramName;
		
		[plyBlockField( "in", ShowName = true, ShowValue = true, EmptyValueName = "-self-",
		               SubName = "Target - GameObject", Description = "The GameObject that has an Animator component on it.")]
		public GameObject_Value target;

		[plyBlockField( "Cache Target", Description = "Tell plyBlox whether it may cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-" )]
		public bool cacheTarget;

		[plyBlockField( "Cache Param", Description = "Tell plyBlox whether it may cache the parameter name. Set this if you know the name will not change as it will improve performance a little." )]
		public bool cacheParam;


		//variables
		private Animator ani;
		/// <summary>
		/// Hash of the trigger name, set only by Initialise when cacheParam is on and used only
		/// then.
		/// </summary>
		private int paramId;
		
		public override void Created ()
		{
			stopAllOnError = false;

			if ( target == null )
				cacheTarget = true;

			// Only the trigger name is needed; there is no value field, because SetTrigger takes
			// just the name or hash.
			blockIsValid = paramName != null;
			if ( !blockIsValid )
				Log( LogType.Error, "The parameter name must be set." );
		}

		public override void Initialise ()
		{
			// With cacheParam on, the name is fixed here, so the same trigger fires even if the
			// name block later returns another string.
			if ( cacheParam && paramName != null )
				paramId = Animator.StringToHash( paramName.RunAndGetString() );
		}
		
		public override BlockReturn Run( BlockReturn param )
		{
			if ( ani == null )
			{
				// An empty target falls back to the owner's GameObject. A null GameObject from the
				// target block leaves ani null and ends in Error.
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

			//set the value
			if ( cacheParam )
				ani.SetTrigger( paramId );
			else
				ani.SetTrigger( paramName.RunAndGetString() );
			
			// When caching is off, ani is cleared so the next run resolves the target again.
			if ( !cacheTarget )
				ani = null;
			
			return BlockReturn.OK;
		}
	}
}
