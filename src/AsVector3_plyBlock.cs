/*
 * Converts the result of any value block into a Vector3 stored in the inherited value field. On an
 * exception or a failed conversion it stores Vector3.zero instead.
 */
using UnityEngine;
using System;
using plyBloxKit;
using plyCommon;

namespace plyBloxKit
{
    [plyBlockAttribute( "Common", "Conversion", "as Vector3", BlockType.Variable, Order=6, ReturnValueString="Return - Vector3", ReturnValueType=typeof(Vector3_Value),
                        CustomStyle="plyBlox_VarYellowDark", Description="Convert the value to a Vector3. Return Vector.zero and print an error if conversion failed.")]
    public class AsVector3_plyBlock : Vector3_Value
    {
        [plyBlockField( "Target", ShowValue=true, ShowAfterField="as Vector3", SubName="Value - Any Type", Description="" )]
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
                if( plyReflectionUtil.TryGetVector3( o, out value ) ) return BlockReturn.OK;
                Log( LogType.Error, "Conversion failed." );
            }
            catch( Exception e )
            {
                Log( LogType.Error, "Conversion failed: " + e.Message );
            }
            
            // Either failure path replaces anything TryGetVector3 wrote through its out parameter.
            // The block is then marked invalid, so Vector3_Value's getters keep returning zero
            // without running it again.
            value = Vector3.zero;
            blockIsValid = false;
            return BlockReturn.Error;
        }
    }
}
