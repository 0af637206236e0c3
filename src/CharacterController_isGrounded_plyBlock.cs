/*
 * Reads whether a CharacterController was grounded into the inherited boolean value. The
 * controller is taken from the target GameObject, or from the owning blox's object when no target
 * is set, and is kept between runs only while cacheTarget is on.
 */
using UnityEngine;
using System;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Character", "CharacterController", "is Grounded", BlockType.Condition, Order=30, ReturnValueString="Return - Boolean", ReturnValueType=typeof(Bool_Value),
                        Description="Was the CharacterController touching the ground during the last move?" )]
    public class CharacterController_isGrounded_plyBlock : Bool_Value
	{
        [plyBlockField( "Target", ShowAfterField="is Grounded", ShowValue=true, 
                                   EmptyValueName="-self-", SubName="Target - GameObject", 
                                   Description="Should be object that has a Unity CharacterController component on it." )]
        public GameObject_Value target;
		
        [plyBlockField( "Cache target", Description="Tell plyBlox if it can cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;
        
        /// <summary>
        /// Cached component; null makes the next Run resolve the target again.
        /// </summary>
        private CharacterController character;
        
        public override void Created()
        {
        	blockIsValid = true;
            // Without a target the owner's object is fixed, so caching is forced on.
            if( target == null ) cacheTarget = true;
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
        	if( character == null )
        	{
                GameObject go = target == null ? owningBlox.gameObject : target.RunAndGetGameObject();
                if( go != null ) character = go.GetComponent<CharacterController>();
                if( character == null)
                {
                    // On a failed lookup value keeps whatever it held before, and the block is
                    // marked invalid.
                    blockIsValid = false;
                    Log( LogType.Error, "The Target is invalid. Could not find any Unity CharacterController on it." );
                    return BlockReturn.Error;
                }
            }
            
            value= character.isGrounded;
            
            // Without caching, each run resolves the target block afresh.
            if( !cacheTarget ) character = null;
            
            return BlockReturn.OK;
        }
	}
}
