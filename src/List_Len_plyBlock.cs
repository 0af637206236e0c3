/*
 * Stores the length of a named list on a plyBlox object in the inherited integer value. Any
 * negative result from ListLength is treated as a list that could not be found.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "List", "List Length", BlockType.Variable, Order=19, ReturnValueString="Return - Integer", ReturnValueType=typeof(Int_Value), CustomStyle="plyBlox_VarYellowDark",
						Description="Return the length of List. Return -1 and message on console when error occurs.")]
    public class List_Len_plyBlock : Int_Value
	{
        [plyBlockField( "Length of", ShowName=true, ShowValue=true, DefaultObject=typeof(String_Value), SubName="Name - String", Description="Name of the List." )]
        public String_Value name;
        
        [plyBlockField( "in", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-", Description="The plyBlox Object from which to get the List." )]
        public plyBlox_Value target;
        
        
        
        public override void Created()
        {
            // Only the name is required; an empty target falls back to the owning blox.
            blockIsValid = !(name == null);

            if( !blockIsValid ) Log( LogType.Error, "Name must be set." );
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
            plyBlox blox = target == null ? owningBlox : target.RunAndGetplyBlox();

            if( blox == null )
            {
            	Log( LogType.Error, "The Target Blox is invalid." );
                return BlockReturn.Error;
            }
            
            // A zero length, as for an empty list, passes the check below and returns OK. A
            // negative result such as -1 stays in value while Error is returned, so callers
            // reading value afterwards see the negative number.
            value = blox.ListLength( name.RunAndGetString() );
            
            if( value < 0 )
            {
                Log( LogType.Error, "The List could not be found." );
                return BlockReturn.Error;
            }

            return BlockReturn.OK;
        }
    }
}
