/*
 * Reads a public property from the object produced by the target block and stores the result in
 * the inherited System.Object value. The property path is held in propertyData, and the resolved
 * target is kept in cachedTarget across runs only while cacheTarget is on.
 */
using UnityEngine;
using System;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "Object", "Get Property Value", BlockType.Variable, Order=6, ReturnValueType=typeof(SystemObject_Value), ReturnValueString="System.Object",
						CustomStyle="plyBlox_VarYellowDark", Description="Get the value of a public property on the target object.")]
    public class GetObjPropertyValue : SystemObject_Value
    {
        [plyBlockField( "from", ShowName=true, ShowValue=true, SubName="Target - Object", Description="Object that has the property to get value from." )]
        public plyValue_Block target;
        
        [plyBlockField( "Get", ShowName=true, ShowValue=true, CustomValueStyle="plyBlox_BoldLabel", SubName="Property", Description="Property from which to get value. First insert an object in the second field, then you will see a list of properties you can select from, here. If you are not able to insert the target object in the 2nd field then simply enter the correct path to the property here. The path is in a dot-notation, for example, the position of a game object would be 'Transform.position'." )]
        public ObjectPropertyData propertyData = new ObjectPropertyData( true );

        [plyBlockField( "Cache target", Description="Tell plyBlox if it can cache a reference to the Target Object, if you know it will not change, improving performance a little." )]
        public bool cacheTarget;
        

		/// <summary>
		/// The resolved target object; null means the next run evaluates the target block again.
		/// </summary>
		object cachedTarget;
        
        
        
        public override void Created()
        {
            // Only target is checked here, because propertyData is always built by its field
            // initializer.
            blockIsValid = !(target == null);
           
            if( !blockIsValid ) Log( LogType.Error, "The target must be set." );
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
        	// The target is resolved only when nothing is cached. With caching off it is cleared
        	// after each read.
        	if( cachedTarget == null )
        	{
            	cachedTarget = target.RunAndGetValue();
            	if( cachedTarget == null )
				{
					// A null target returns Error without marking the block invalid, so the next
					// run tries to resolve it again.
					Log( LogType.Error, "The target is invalid." );
					return BlockReturn.Error;
				}
			}
			
			if( !propertyData.GetValue( ref value, cachedTarget, cacheTarget ) )
			{
				// On failure an uncached target is dropped just as on success, while a cached
				// target is kept for the next attempt.
				if( !cacheTarget ) cachedTarget = null;
            	Log( LogType.Error, "Error while trying to get value." );
            	return BlockReturn.Error;
			}
			
			if( !cacheTarget )
				cachedTarget = null;
			
			return BlockReturn.OK;
        }
    }
}
