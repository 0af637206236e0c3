/*
 * Stores a free text note in a block field. Created always marks the block valid, and the class
 * adds no Run override of its own.
 */
using UnityEngine;
using System;
using plyBloxKit;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "Misc", "Comment", BlockType.Action, Order=0, CustomStyle="plyBlox_ActionGrey", Description="Can be used to add comments and notes to the blox." )]
    public class Comment2_plyBlock : plyBlock
	{
        [plyBlockField( "Text", ShowValue=true )]
        public string text = "Comment ...";
        
        
		
		public override void Created()
		{
			blockIsValid = true;
        }
	}
}
