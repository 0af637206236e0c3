/*
 * Holds a Vector3 that other blocks read through RunAndGetVector3 or the boxed RunAndGetValue.
 * Both getters call Run only while blockIsValid is true and otherwise return the stored vector,
 * which starts at zero.
 */
using UnityEngine;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "Values", "Vector3", BlockType.Variable, Order=5, ReturnValueType=typeof(Vector3_Value), ReturnValueString="Return - Vector3",
                        Description="A Vector3 value. A Vector3 has X, Y and Z Float values." )]
    public class Vector3_Value : plyValue_Block
	{
        [plyBlockField( "Value", ShowValue=true )]
        public Vector3 value = Vector3.zero;



        public Vector3 RunAndGetVector3()
		{
			if( !blockIsValid ) return value;
			
			Run( BlockReturn.OK );
			return value;
		}

        public override object RunAndGetValue () { if( !blockIsValid ) return value; Run( BlockReturn.OK ); return value; }

        public override string ToString() { return value.ToString(); }
	}
}
