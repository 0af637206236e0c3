/*
 * Reads a named global variable from the owning blox's BloxGlobal object and exposes it as a
 * Vector2 result. Created validates the configured name once. Run looks the variable up and asks
 * it to convert itself to Vector2. It returns OK on success; otherwise it logs the cause and ends
 * with a zero vector and Error.
 */
using System;
using UnityEngine;
using plyCommon;
using plyBloxKit;

namespace plyBloxKit
{
	#region Get Global Variable as Vector2
	[plyBlock("Variables", "Global Variables", "Get Global Vector2", BlockType.Variable, Order=80, ShowIcon="global", CustomStyle = "plyBlox_VarYellowDark", 
		ReturnValueString = "Return - Vector2", ReturnValueType = typeof(Vector2_Value),
		Description="Return the value of a global variable as Vector2. Returns value initialised to 0 if the variable was not found or "+
								"if value was in a type that could not be converted." )]
	public class GetGlobalVar_asVector2_plyBlock : Vector2_Value {
        /// <summary>
        /// Marks the block invalid and logs an error when varName is null or empty.
        /// </summary>
        public override void Created(){
            blockIsValid = !string.IsNullOrEmpty( varName );
            if ( !blockIsValid )
                Log( LogType.Error, "The Variable Name must be set." );
		}
		public override BlockReturn Run( BlockReturn param ) {
			try {
				if ( owningBlox.BloxGlobal != null ) {
					plyVar v = owningBlox.BloxGlobal.GetVariable( varName );
					if ( v != null )	{
						// TryGetVector2 fills value through the out parameter. A true return
						// leaves at once with OK, bypassing the zero reset below.
						if ( v.TryGetVector2( out value ) )
							return BlockReturn.OK;
						Log( LogType.Error, "The variable value can't be converted [" + varName + "] [" + v.type + "]" );
					}
					else
						Log( LogType.Error, "The variable could not be found [" + varName + "]" );
				}
				else
					Log( LogType.Error, "The plyBloxGlobal object was not found [" + varName + "]" );
			}
			catch (System.Exception e ) {
				Log( LogType.Error, e.Message );
			}
			// Every failure path ends here, including a failed conversion and a caught exception.
			// Error is therefore paired with the result (0, 0).
			value = Vector2.zero;
			return BlockReturn.Error;
		}

		[plyBlockField("Get", ShowAfterField="as Vector2", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle ="plyBlox_BoldLabel",
             Description = "Name of a global variable.")]
		public string varName = "var";

	} // Block class
	#endregion
} // Namespace
