/*
 * Moves a CharacterController by a motion vector each time the block runs. The controller is found
 * on the target GameObject, or on the owning blox's object when no target is set, and the
 * reference is reused between runs only while cacheTarget is on. Created sets stopAllOnError to
 * false and requires the motion field.
 */
using UnityEngine;
using System;
using plyCommon;

namespace plyGame
{
    [plyBloxKit.plyBlockAttribute( "Character", "CharacterController", "Move", plyBloxKit.BlockType.Action, Order=30,
                        Description="A move function taking absolute movement deltas. "
                               +"Attempts to move the controller by motion, the motion will only be constrained by collisions. "
                               +"It will slide along colliders. "
                               +"This function does not apply any gravity." )]
    public class CharacterController_Move_plyBlock : plyBloxKit.plyBlock
    {
        [plyBloxKit.plyBlockField( "Move", ShowName=true, ShowValue=true, 
                                   EmptyValueName="-self-", SubName="Target - GameObject", 
                                   Description="Should be object that has a Unity CharacterController component on it." )]
        public plyBloxKit.GameObject_Value target;

        [plyBloxKit.plyBlockField( "with Motion", ShowName=true, ShowValue=true, DefaultObject=typeof(plyBloxKit.Vector3_Value), SubName="Motion - Vector3", Description="" )]
        public plyBloxKit.Vector3_Value motion;

        [plyBloxKit.plyBlockField( "Cache target", Description="Tell plyBlox if it can cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;



        /// <summary>
        /// Cached controller; null makes the next run look it up again.
        /// </summary>
        private CharacterController character;

        public override void Created()
        {
            stopAllOnError = false;
            blockIsValid = !(motion == null);

            // With no target the owning object is fixed, so caching is forced on and GetComponent
            // runs only once.
            if( target == null ) cacheTarget = true;
        
            if( !blockIsValid ) Log( LogType.Error, "The motion field must be set." );
        }

        public override plyBloxKit.BlockReturn Run( plyBloxKit.BlockReturn param )
        {
            if( character == null )
            {
                // An empty target field falls back to the GameObject of the blox that owns this
                // block.
                GameObject go = target == null ? owningBlox.gameObject : target.RunAndGetGameObject();
                // If the target resolves to no GameObject the lookup is skipped and character
                // stays null, which is reported as an invalid target below.
                if( go != null ) character = go.GetComponent<CharacterController>();
                if( character == null)
                {
                    // A missing GameObject or component marks the block invalid and returns
                    // Error before Move is reached.
                    blockIsValid = false;
                    Log( LogType.Error, "The Target is invalid. Could not find any Unity CharacterController on it." );
                    return plyBloxKit.BlockReturn.Error;
                }
            }

            // Motion is evaluated only after a controller is found, and its result is passed to
            // Move unchanged on every run.
            character.Move( motion.RunAndGetVector3() );

            // Without caching the reference is dropped, so the next run resolves the target again
            // and picks up a different object if the target block yields one.
            if( !cacheTarget ) character = null;

            return plyBloxKit.BlockReturn.OK;
        }
    }


}
