/*
 * Converts the result of any value block into a Color and keeps it in the inherited value field.
 * When the conversion throws or reports failure, it falls back to Color.black.
 */
using UnityEngine;
using System;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
    [plyBlockAttribute( "Common", "Conversion", "as Color", BlockType.Variable, Order=6, ReturnValueString="Return - Color", ReturnValueType=typeof(Color_Value),
                        CustomStyle="plyBlox_VarYellowDark", Description="Convert the value to a Color. Return Color.black and print an error if conversion failed.")]
    public class AsColor_plyBlock : Color_Value
    {
        [plyBlockField( "Target", ShowValue=true, ShowAfterField="as Color", SubName="Value - Any Type", Description="" )]
        public plyValue_Block val;
        
        
        
        public override void Created()
        {
            // The source block is the only required input, and Run evaluates it without a null
            // check.
            blockIsValid = !(val == null);

            if( !blockIsValid ) Log( LogType.Error, "All fields must be set." );
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
            try
            {
                object o = val.RunAndGetValue();
                if( plyReflectionUtil.TryGetColor( o, out value ) ) return BlockReturn.OK;
                Log( LogType.Error, "Conversion failed." );
            }
            catch( Exception e )
            {
                Log( LogType.Error, "Conversion failed: " + e.Message );
            }
            
            // Both failure paths land here and overwrite whatever TryGetColor wrote through its
            // out parameter. The block is then marked invalid, so Color_Value's getters return
            // this black value without calling Run again.
            value = Color.black;
            blockIsValid = false;
            return BlockReturn.Error;
        }
    }
}
