/*
 * Holds a Color that other blocks read through RunAndGetColor or through the boxed RunAndGetValue.
 * Subclasses fill value in Run, and both getters skip Run once blockIsValid is false, returning
 * the stored color, which starts as white.
 */
using UnityEngine;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
    [plyBlockAttribute( "Common", "Values", "Color", BlockType.Variable, Order=5, ReturnValueType=typeof(Color_Value), ReturnValueString="Return - Color",
                        Description="A Color value. A Color has Red, Green, Blue and Alpha Float values." )]
    public class Color_Value : plyValue_Block
	{
        [plyBlockField( "Value", ShowValue=true )]
        public Color value = Color.white;
        
        
        
        public Color RunAndGetColor()
		{
			if( !blockIsValid ) return value;
			
			Run( BlockReturn.OK );
			return value;
		}

        public override object RunAndGetValue () { if( !blockIsValid ) return value; Run( BlockReturn.OK ); return value; }

        public override string ToString() { return value.ToString(); }
	}
}
