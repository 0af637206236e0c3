/*
 * Fetches the element at an index from a named list on a plyBlox object and stores it in the
 * inherited System.Object value. The name and index are evaluated on every run, and GetFromList
 * decides whether the lookup succeeded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "List", "Get from List", BlockType.Variable, Order=19, ShowName="Get value", ReturnValueString="Return - SystemObject", ReturnValueType=typeof(SystemObject_Value), CustomStyle="plyBlox_VarYellowDark",
						Description="Return value at specified index of named List. Return null and error message on console if index is invalid.")]
    public class List_GetVal_plyBlock : SystemObject_Value
	{
        [plyBlockField( "at index", ShowName=true, ShowValue=true, DefaultObject=typeof(Int_Value), SubName="Index - Integer", Description="Index into list to get value from. Indices starts at 0 and runs up to one less than length of list." )]
        public Int_Value idx;
        
        [plyBlockField( "of List", ShowName=true, ShowValue=true, DefaultObject=typeof(String_Value), SubName="Name - String", Description="Name of the List." )]
        public String_Value name;
        
        [plyBlockField( "in", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-", Description="The plyBlox Object from which to get the List." )]
        public plyBlox_Value target;
        
        
        
        public override void Created()
        {
            // Run passes both name and index to GetFromList without null checks, so both must be
            // set.
            blockIsValid = name != null && idx != null;

            if( !blockIsValid ) Log( LogType.Error, "Index and Name must be set." );
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
            // An empty target field means the list is looked up on the blox that owns this block.
            plyBlox blox = target == null ? owningBlox : target.RunAndGetplyBlox();

            if( blox == null )
            {
            	Log( LogType.Error, "The Target Blox is invalid." );
                return BlockReturn.Error;
            }
            
            // C# evaluates arguments left to right, so the name block runs before the index block.
            // A false return is logged without marking the block invalid, so a later run with a
            // valid index can still succeed.
            if( !blox.GetFromList( name.RunAndGetString(), idx.RunAndGetInt(), out value ) )
            {
                Log( LogType.Error, "Failed to get value from List." );
                return BlockReturn.Error;
            }

            return BlockReturn.OK;
        }
    }
}
