/*
 * Writes a value to a public property on the object produced by the target block, using the
 * property path held in propertyData. The target is resolved first and kept in cachedTarget across
 * runs only while cacheTarget is on, while the value block is evaluated afresh on every run.
 */
using UnityEngine;
using System;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "Object", "Set Property Value", BlockType.Action, Order=6, Description="Set the value of a public property on the target object.")]
    public class SetObjPropertyValue : plyBlock
    {
        [plyBlockField( "on", ShowName=true, ShowValue=true, SubName="Target - Object", Description="Object that has the property to get value from." )]
        public plyValue_Block target;
        
        [plyBlockField( "Set", ShowName=true, ShowValue=true, CustomValueStyle="plyBlox_BoldLabel", SubName="Property", Description="Property of which to set value. First insert an object in the second field, then you will see a list of properties you can select from, here. If you are not able to insert the target object in the 2nd field then simply enter the correct path to the property here. The path is in a dot-notation, for example, the position of a game object would be 'Transform.position'." )]
        public ObjectPropertyData propertyData = new ObjectPropertyData( false );
        
        [plyBlockField( "to", ShowName=true, ShowValue=true, SubName="Value", Description="Value to set the property to." )]
        public plyValue_Block value;

        [plyBlockField( "Cache target", Description="Tell plyBlox if it can cache a reference to the Target Object, if you know it will not change, improving performance a little." )]
        public bool cacheTarget;
        

        /// <summary>
        /// Resolved target object; null tells Run to evaluate the target block again.
        /// </summary>
        object cachedTarget;
        
        
        
        public override void Created()
        {
            // Run evaluates both the target and the value without a null check.
            blockIsValid = !(target == null || value == null);
        
            if( !blockIsValid ) Log( LogType.Error, "The target and value must be set." );
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
            // The target is resolved only when nothing is cached. With caching off it is cleared
            // after each set, so each such run resolves it again.
            if( cachedTarget == null )
            {
            	cachedTarget = target.RunAndGetValue();
            	if( cachedTarget == null )
				{
					// Returning here means a target that fails to resolve never evaluates the
					// value block. The block stays valid, so the next run retries.
					Log( LogType.Error, "The target is invalid." );
					return BlockReturn.Error;
				}
			}
			
			// The value block runs only once a target is in hand. On failure an uncached target is
			// cleared just as on success, while a cached one is kept.
			if( !propertyData.SetValue( value.RunAndGetValue(), cachedTarget, cacheTarget ) )
			{
				if( !cacheTarget ) cachedTarget = null;
            	Log( LogType.Error, "Error while trying to set value." );
            	return BlockReturn.Error;
			}
			
			if( !cacheTarget )
				cachedTarget = null;
			
			return BlockReturn.OK;
        }
	}
}
