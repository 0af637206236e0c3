/*
 * Action block whose Run only returns BlockReturn.Break. It has no fields and is always valid, so
 * it never logs an error.
 */
using System;
using UnityEngine;

namespace plyBloxKit
{
[plyBlockAttribute("Flow", "Control", "Break", BlockType.Action,
	Order=3,
	ShowName="Break: Exit the loop",
	Description="Exit the current loop. Does nothing if not used inside a loop.")]
public class BreakLoop_plyBlock : plyBlock
{	
	public override void Created()
	{
		blockIsValid = true;
	}
	
	public override BlockReturn Run (BlockReturn param)
	{
		return BlockReturn.Break;
	}
}
}
