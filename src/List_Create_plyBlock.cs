/*
 * Asks a plyBlox object, which is the owning blox when no target is set, to create a named list.
 * It can also store the returned list in a variable, which is set only after CreateList returns a
 * non-null list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "List", "Create List", BlockType.Action, Order=19, Description="Creates a named List and optionally set a variable value to a reference of the List. Will silently fail if a list of same name already exist.")]
    public class List_Create_plyBlock : plyBlock
	{
		[plyBlockField( "Create List", ShowName=true, ShowValue=true, DefaultObject=typeof(String_Value), SubName="Name - String", Description="Name of the List." )]
		public String_Value name;
        
        [plyBlockField( "in", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-", Description="The plyBlox Object in which to create the List." )]
        public plyBlox_Value target;
        
        [plyBlockField( "and set", ShowName=true, ShowValue=true, EmptyValueName="-none-", SubName="Variable", Description="[Optional] Variable to set to a reference of the List." )]
		public plyVar_Value saveIn;
        
        
        
        public override void Created()
        {
            // Only the name is required; target and saveIn may both be empty.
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
            
            List<object> list = blox.CreateList( name.RunAndGetString() );
            
            // A null result ends the run with Error before the variable is touched.
            if( list == null )
            {
                Log( LogType.Error, "The List could not be created." );
                return BlockReturn.Error;
            }
            
            

            // An empty saveIn field, or a variable block that yields null, leaves the list
            // reference unsaved while the run still returns OK.
            plyVar valRef = saveIn == null ? null : saveIn.RunAndGetVariable();

            if( valRef != null )
            	valRef.SetValue( list );

            return BlockReturn.OK;
        }

	}
}
