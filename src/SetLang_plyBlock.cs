/*
 * Switches the active language by passing the name held in lang to
 * Languages.Instance.SetActiveLanguage. Created always marks the block valid, and Run returns OK
 * after the call without checking any result.
 */
using UnityEngine;
using System;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "Misc", "Set Language", BlockType.Action, Order=0, Description="Set the active language." )]
    public class SetLang_plyBlock : plyBlock
	{
        [plyBlockField( "Set Language to", ShowName=true, ShowValue=true, CustomValueStyle="plyBlox_BoldLabel" )]
        public LangNameData lang = new LangNameData();

		
		
        public override void Created() { blockIsValid = true; }
        
        public override BlockReturn Run( BlockReturn param )
		{
			Languages.Instance.SetActiveLanguage( lang.name );
			return BlockReturn.OK;
        }
	}
}
