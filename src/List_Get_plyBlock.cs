/*
 * Returns a reference to a named list on a plyBlox object and stores it in the inherited
 * System.Object value. The owning blox is used when no target is set, and a null result from
 * GetList is reported as an error.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "List", "Get List", BlockType.Variable, Order=19, ReturnValueString="Return - SystemObject", ReturnValueType=typeof(SystemObject_Value),
											  CustomStyle="plyBlox_VarYellowDark", Description="Return reference to a named List. Return null and error message in console if List does not exist.")]
	public class List_Get_plyBlock : SystemObject_Value
	{
        [plyBlockField( "Get List", ShowName=true, ShowValue=true, DefaultObject=typeof(String_Value), SubName="Name - String", Description="Name of the List." )]
        public String_Value name;
        
        [plyBlockField( "from", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-", Description="The plyBlox Object from which to get the List." )]
        public plyBlox_Value target;
        
        public override void Created()
        {
            blockIsValid = !(name == null);

            if( !blockIsValid ) Log( LogType.Error, "Name must be set." );
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
            // An empty target falls back to the blox that owns this block.
            plyBlox blox = target == null ? owningBlox : target.RunAndGetplyBlox();

            if( blox == null )
            {
            	Log( LogType.Error, "The Target Blox is invalid." );
                return BlockReturn.Error;
            }
            
            // The name is evaluated on every run. When no list matches, value is left null and
            // Error is returned, but the block stays valid, so later runs look the list up again.
            value = blox.GetList( name.RunAndGetString() );
            
            if( value == null )
            {
                Log( LogType.Error, "The List could not be found." );
                return BlockReturn.Error;
            }

            return BlockReturn.OK;
        }
	}
}
