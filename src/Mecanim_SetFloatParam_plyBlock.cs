/*
 * Action block that moves a float parameter on an Animator toward a target value, with optional
 * damping. Created requires a name block and a value block, and forces target caching when the
 * target is the owner. When cacheParam is set, Initialise hashes the name once and Run passes only
 * that hash. Otherwise Run passes the name string on each call. Run finds the Animator on the
 * target GameObject, or on the owner when target is empty. It then reads the value and damp time
 * and hands both to Animator.SetFloat with this frame's Time.deltaTime.
 */
using System;
using plyBloxKit;
using UnityEngine;

namespace plyBloxKit
{
	//define the block so plyBlox can find it
	[plyBlockAttribute( "Anim", "Mecanim", "Set Float Param", BlockType.Action, Order = 8, ShowIcon = "animator",
	                    Description = "Sets the Value of a Parameter in the Animator.")]
	public class Mecanim_SetFloatParam_plyBlock : plyBlock
	{
		[plyBlockField( "Set Parameter", ShowName = true, ShowValue = true, DefaultObject = typeof( String_Value ), EmptyValueName = "-invalid-",
		               SubName = "Parameter Name - String", Description = "Name of the parameter to set.")]
		public String_Value paramName;
		
		[plyBlockField( "to", ShowName = true, ShowValue = true, DefaultObject = typeof( Float_Value ), EmptyValueName = "-invalid-",
		               SubName = "Value - Float", Description = "Value to set the parameter to.")]
		public Float_Value paramVal;
		
		/// <summary>
		/// Optional: when left empty, Run uses a damp time of 0. This field is not checked in
		/// Created.
		/// </summary>
		[plyBlockField( "with dampTime", ShowName = true, ShowValue = true, EmptyValueName = "0",
		               SubName = "DampTime - Float", Description = "The time allowed to parameter to reach the value.")]
		public Float_Value dampTime;
		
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
		/// Hash of the name, written only by Initialise when cacheParam is on and used only in that
		/// case.
		/// </summary>
		private int paramId;
		
		public override void Created ()
		{
			stopAllOnError = false;

			if ( target == null )
				cacheTarget = true;

			// Only the name and value are required; a missing dampTime is allowed and handled in
			// Run.
			blockIsValid = paramName != null && paramVal != null;
			if ( !blockIsValid )
				Log( LogType.Error, "The parameter name and value must be set." );
		}

		public override void Initialise ()
		{
			// The name is read once here, so with cacheParam on, later changes to the name block
			// are ignored.
			if ( cacheParam && paramName != null )
				paramId = Animator.StringToHash( paramName.RunAndGetString() );
		}
		
		public override BlockReturn Run( BlockReturn param )
		{
			if ( ani == null )
			{
				// With no target the owner's GameObject is used. A null GameObject from the target
				// block leaves ani null and leads to Error.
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

			// The value and damp time are evaluated again on every run, so blocks that change are
			// followed.
			float val = paramVal.RunAndGetFloat();
			// For example, with val 1 and damp 0.5, each run passes Time.deltaTime to the
			// Animator's damper. The parameter therefore only moves part of the way toward 1 per
			// call, and it reaches 1 only as the block keeps running over frames.
			float damp = dampTime == null ? 0f : dampTime.RunAndGetFloat();

			//set the value
			if ( cacheParam )
				ani.SetFloat( paramId, val, damp, Time.deltaTime );
			else
				ani.SetFloat( paramName.RunAndGetString(), val, damp, Time.deltaTime );
			
			// Without caching, the next run resolves the Animator again through the target block.
			if ( !cacheTarget )
				ani = null;
			
			return BlockReturn.OK;
		}
	}
}
