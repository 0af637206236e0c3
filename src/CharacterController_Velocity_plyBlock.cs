/*
 * Reads the velocity of a CharacterController into the inherited Vector3 value. The controller is
 * found on the target GameObject, or on the owning blox's GameObject when no target is set. The
 * component reference is kept between runs only while cacheTarget is on.
 */
using UnityEngine;
using System;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Character", "CharacterController", "Velocity", BlockType.Variable, Order=30, ReturnValueString="Return - Vector3", ReturnValueType=typeof(Vector3_Value), CustomStyle="plyBlox_VarYellowDark",
                        Description="The current relative velocity of the Character. This allows you to track how fast the character is moving.\n\n"
                               +"Note: The velocity returned is simply the difference in distance for the current timestep before and after a call to CharacterController.Move or CharacterController.SimpleMove. The velocity is relative because it won't track movements to the transform that happen outside of the CharacterController (e.g. character parented under another moving Transform, such as a moving vehicle)." )]
    public class CharacterController_Velocity_plyBlock : Vector3_Value
	{
        [plyBlockField( "Velocity of", ShowName=true, ShowValue=true, 
                                   EmptyValueName="-self-", SubName="Target - GameObject", 
                                   Description="Should be object that has a Unity CharacterController component on it." )]
        public GameObject_Value target;
		
        [plyBlockField( "Cache target", Description="Tell plyBlox if it can cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;
        
        /// <summary>
        /// Component reference reused by later runs; null means the next Run must look it up again.
        /// </summary>
        private CharacterController character;
        
        public override void Created()
        {
        	blockIsValid = true;
            // With no target the owning object cannot change, so caching is forced on and
            // GetComponent runs only once.
            if( target == null ) cacheTarget = true;
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
        	if( character == null )
        	{
                // An empty target field falls back to the GameObject of the blox that owns this
                // block.
                GameObject go = target == null ? owningBlox.gameObject : target.RunAndGetGameObject();
                if( go != null ) character = go.GetComponent<CharacterController>();
                if( character == null)
                {
                    // A failed lookup marks the block invalid. Vector3_Value skips Run while the
                    // block is invalid, so later RunAndGetVector3 calls return the last stored
                    // velocity instead of retrying.
                    blockIsValid = false;
                    Log( LogType.Error, "The Target is invalid. Could not find any Unity CharacterController on it." );
                    return BlockReturn.Error;
                }
            }
            
            value= character.velocity;

            // Dropping the reference makes the next run evaluate the target again, so a target
            // block that yields a different object is picked up.
            if( !cacheTarget ) character = null;
            
            return BlockReturn.OK;
        }
	}
}
