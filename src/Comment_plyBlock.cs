/*
 * Container block that runs its child blocks and always reports OK. Run never reads the text
 * field.
 */
using UnityEngine;

namespace plyBloxKit
{
[plyBlockAttribute("Common", "Misc", "Comment []", BlockType.Container,
	Order=0,
	CustomStyle="plyBlox_ContainerGrey",
	Description="Can be used to group blocks with comments or notes.")]
public class Comment_plyBlock : plyBlock
{
	[plyBlockField("Text", ShowValue=true)]
	public string text="Comment ...";

	public override void Created()
	{
		blockIsValid = true;
	}
	
	public override BlockReturn Run (BlockReturn param)
	{
		RunChildren();
		return BlockReturn.OK;
	}
}
}
