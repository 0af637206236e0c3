/*
 * Converts the result of any value block into a Rect held in the inherited value field. When the
 * conversion throws or reports failure, it falls back to an all-zero rectangle.
 */
using UnityEngine;
using System;
using plyCommon;

namespace plyBloxKit
{
    [plyBlockAttribute( "Common", "Conversion", "as Rect", BlockType.Variable, Order=6, ReturnValueString="Return - Rect", ReturnValueType=typeof(Rect_Value),
                        CustomStyle="plyBlox_VarYellowDark", Description="Convert the value to a Rect. Return Rect.zero and print an error if conversion failed.")]
    public class AsRect_plyBlock : Rect_Value
    {
        [plyBlockField( "Target", ShowValue=true, ShowAfterField="as Rect", SubName="Value - Any Type", Description="" )]
        public plyValue_Block val;
        
        
        
        public override void Created()
        {
            // Run evaluates the source block without a null check, so this is the only required
            // field.
            blockIsValid = !(val == null);

            if( !blockIsValid ) Log( LogType.Error, "All fields must be set." );
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
            try
            {
                object o = val.RunAndGetValue();
                if( plyReflectionUtil.TryGetRect( o, out value ) ) return BlockReturn.OK;
                Log( LogType.Error, "Conversion failed." );
            }
            catch( Exception e )
            {
                Log( LogType.Error, "Conversion failed: " + e.Message );
            }
            
            // A default-constructed Rect has zero position and size. Once the block is marked
            // invalid, Rect_Value's getters return this rectangle without running the block again.
            value = new Rect();
            blockIsValid = false;
            return BlockReturn.Error;
        }
    }
}
