/*
 * Calls SimpleMove on a CharacterController with a speed vector each time the block runs. The
 * controller comes from the target GameObject, or from the owning blox's object when no target is
 * set, and is reused between runs only while cacheTarget is on. Created sets stopAllOnError to
 * false and requires the speed field.
 */
using UnityEngine;
using System;
using plyCommon;

namespace plyGame
{
	[plyBloxKit.plyBlockAttribute( "Character", "CharacterController", "Simple Move", plyBloxKit.BlockType.Action, Order=30,
                        Description="Moves the character with speed. "
                               +"Velocity along the y-axis is ignored. Speed is in meters/s. Gravity is automatically applied. "
                               +"It is recommended that you make only one call to Move or SimpleMove per frame." )]
    public class CharacterController_SimpleMove_plyBlock : plyBloxKit.plyBlock
	{
        [plyBloxKit.plyBlockField( "Simple Move", ShowName=true, ShowValue=true, 
                                   EmptyValueName="-self-", SubName="Target - GameObject", 
                                   Description="Should be object that has a Unity CharacterController component on it." )]
        public plyBloxKit.GameObject_Value target;
        
        [plyBloxKit.plyBlockField( "with Speed", ShowName=true, ShowValue=true, DefaultObject=typeof(plyBloxKit.Vector3_Value), SubName="Speed - Vector3", Description="" )]
        public plyBloxKit.Vector3_Value speed;
        
        [plyBloxKit.plyBlockField( "Cache target", Description="Tell plyBlox if it can cache a reference to the Target Object, if you know it will not change, improving performance a little. This is done either way when the target is -self-")]
        public bool cacheTarget;
        

        
        /// <summary>
        /// Cached controller; null makes the next run look it up again.
        /// </summary>
        private CharacterController character;
        
        public override void Created()
        {
            stopAllOnError = false;
            blockIsValid = !(speed == null);
            
            // With no target the owner's object cannot change, so caching is forced on and the
            // lookup runs once.
            if( target == null ) cacheTarget = true;
            
            if( !blockIsValid ) Log( LogType.Error, "The speed field must be set." );
        }
        
        public override plyBloxKit.BlockReturn Run( plyBloxKit.BlockReturn param )
        {
            if( character == null )
            {
                GameObject go = target == null ? owningBlox.gameObject : target.RunAndGetGameObject();
                // A null GameObject skips the lookup and leaves character null, which is reported
                // as an invalid target below.
                if( go != null ) character = go.GetComponent<CharacterController>();
                if( character == null)
                {
                    // A missing controller marks the block invalid and returns Error before
                    // SimpleMove is called and before the speed block is evaluated.
                    blockIsValid = false;
                    Log( LogType.Error, "The Target is invalid. Could not find any Unity CharacterController on it." );
                    return plyBloxKit.BlockReturn.Error;
                }
            }
            
            // The speed block is evaluated afresh on every run, and its result is handed to
            // SimpleMove as is.
            character.SimpleMove( speed.RunAndGetVector3() );

            // Without caching the reference is cleared, so each run evaluates the target block
            // again and follows it if it yields another object.
            if( !cacheTarget ) character = null;
                        
            return plyBloxKit.BlockReturn.OK;
        }
	}
}
