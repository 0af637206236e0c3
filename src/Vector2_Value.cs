/*
 * Holds a Vector2 that other blocks read through RunAndGetVector2 or the boxed RunAndGetValue.
 * Both getters call Run only while blockIsValid is true and otherwise return the stored vector,
 * which starts at zero.
 */
using UnityEngine;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
    [plyBlockAttribute( "Common", "Values", "Vector2", BlockType.Variable, Order=5, ReturnValueType=typeof(Vector2_Value), ReturnValueString="Return - Vector2",
                        Description="A Vector2 value. A Vector2 has X and Y Float values." )]
    public class Vector2_Value : plyValue_Block
	{
        [plyBlockField( "Value", ShowValue=true )]
        public Vector2 value = Vector2.zero;
        
        
        
        public Vector2 RunAndGetVector2()
		{
			if( !blockIsValid ) return value;
			
			Run( BlockReturn.OK );
			return value;
		}

        public override object RunAndGetValue () { if( !blockIsValid ) return value; Run( BlockReturn.OK ); return value; }

        public override string ToString() { return value.ToString(); }
	}
}
