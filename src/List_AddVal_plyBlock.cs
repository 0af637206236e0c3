/*
 * Appends one value to a named list held by a plyBlox object, which is the owning blox when no
 * target is set. The list name is required, while an empty value field adds null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "List", "Add to List", BlockType.Action, Order=19, Description="Add a value to the List. Auto-create list if it does not exist." )]
    public class List_AddVal_plyBlock : plyBlock
	{
		[plyBlockField( "Add", ShowName=true, ShowValue=true, SubName="Value - Any", Description="The value to add to the List." )]
		public plyValue_Block val;

        [plyBlockField( "to List", ShowName=true, ShowValue=true, DefaultObject=typeof(String_Value), SubName="Name - String", Description="Name of the List." )]
        public String_Value name;
        
        [plyBlockField( "in", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-", Description="The plyBlox Object in which to create the List." )]
        public plyBlox_Value target;
        
        
        
        public override void Created()
        {
            // Only the name is required; val and target may both be empty.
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
            
            // An empty value field still adds an entry, with null as its content.
            object o = val == null ? null : val.RunAndGetValue();

            // The name is evaluated on every run, so a name block whose result changes writes to
            // different lists. A false return is logged as an error, but the block stays valid and
            // later runs try again.
            if( !blox.AddToList( name.RunAndGetString(), o ) )
            {
                Log( LogType.Error, "Could not add value to List." );
                return BlockReturn.Error;
            }
            
            return BlockReturn.OK;
        }
    }
}
