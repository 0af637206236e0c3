/*
 * Holds an arbitrary object, null by default, that other blocks read through RunAndGetSystemObject
 * or RunAndGetValue. Both getters call Run only while blockIsValid is true, and ShowInList=false
 * keeps the block out of the list.
 */
using UnityEngine;
using System;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "Values", "Object", BlockType.Variable, Order=5, ShowInList=false, ReturnValueType=typeof(SystemObject_Value), ReturnValueString="Return - System.Object",
                        Description="A System Object value." )]
    public class SystemObject_Value : plyValue_Block
	{
        [plyBlockField( "Value", ShowValue=true )]
        public object value;
        
        
        
        public object RunAndGetSystemObject()
		{
			if( !blockIsValid ) return value;
			
			Run( BlockReturn.OK );
			return value;
		}

        public override object RunAndGetValue () { if( !blockIsValid ) return value; Run( BlockReturn.OK ); return value; }

        /// <summary>
        /// A null value prints as an empty string.
        /// </summary>
        public override string ToString() { if( value != null ) return value.ToString(); return ""; }
	}
}
