/*
 * Holds a Rect that other blocks read through RunAndGetRect or the boxed RunAndGetValue. Both
 * getters call Run only while blockIsValid is true and otherwise return the stored rectangle,
 * which starts as the all-zero new Rect().
 */
using UnityEngine;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
    [plyBlockAttribute( "Common", "Values", "Rect", BlockType.Variable, Order=5, ReturnValueType=typeof(Rect_Value), ReturnValueString="Return - Rect",
                        Description="A Rectangle value. A Rect has X, Y, Width and Height Float values." )]
    public class Rect_Value : plyValue_Block
	{
        [plyBlockField( "Value", ShowValue=true )]
        public Rect value = new Rect();
        
        
        
        public Rect RunAndGetRect()
		{
			if( !blockIsValid ) return value;
			
			Run( BlockReturn.OK );
			return value;
		}

        public override object RunAndGetValue () { if( !blockIsValid ) return value; Run( BlockReturn.OK ); return value; }

        public override string ToString() { return value.ToString(); }
	}
}
