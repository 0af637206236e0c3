/*
 * Converts the result of any value block into a Vector2 stored in the inherited value field. On an
 * exception or a failed conversion it stores Vector2.zero instead.
 */
using UnityEngine;
using System;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
    [plyBlockAttribute( "Common", "Conversion", "as Vector2", BlockType.Variable, Order=6, ReturnValueString="Return - Vector2", ReturnValueType=typeof(Vector2_Value),
                        CustomStyle="plyBlox_VarYellowDark", Description="Convert the value to a Vector2. Return Vector.zero and print an error if conversion failed.")]
    public class AsVector2_plyBlock : Vector2_Value
    {
        [plyBlockField( "Target", ShowValue=true, ShowAfterField="as Vector2", SubName="Value - Any Type", Description="" )]
        public plyValue_Block val;
        
        
        
        public override void Created()
        {
            // The source block is required because Run calls it without checking for null.
            blockIsValid = !(val == null);

            if( !blockIsValid ) Log( LogType.Error, "All fields must be set." );
        }
        
        public override BlockReturn Run( BlockReturn param )
        {
            try
            {
                object o = val.RunAndGetValue();
                if( plyReflectionUtil.TryGetVector2( o, out value ) ) return BlockReturn.OK;
                Log( LogType.Error, "Conversion failed." );
            }
            catch( Exception e )
            {
                Log( LogType.Error, "Conversion failed: " + e.Message );
            }
            
            // Both the exception path and the failed-conversion path end here, replacing anything
            // TryGetVector2 wrote through its out parameter. The block is marked invalid, so
            // Vector2_Value's getters return zero from then on without running it.
            value = Vector2.zero;
            blockIsValid = false;
            return BlockReturn.Error;
        }
    }
}
