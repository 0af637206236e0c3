/*
 * Reads a named global variable from the owning blox's BloxGlobal object and exposes it as a
 * boolean result. Created checks the configured name once. Run looks the variable up, asks it to
 * convert itself to bool, and returns OK or Error. Every failure is written to the log with the
 * variable name in brackets.
 */
using System;
using UnityEngine;
using plyCommon;
using plyBloxKit;

namespace plyBloxKit
{
	#region Get Global Variable as Bool
	[plyBlock("Variables", "Global Variables", "Get Global Bool", BlockType.Variable, Order=80, ShowIcon="global", CustomStyle = "plyBlox_VarYellowDark", 
		ReturnValueString = "Return - Boolean", ReturnValueType = typeof(Bool_Value),
		Description="Return the value of a global variable as Boolean. Returns False if the variable was not found or "+
								"if value was in a type that could not be converted." )]
	public class GetGlobalVar_asBool_plyBlock : Bool_Value {
        /// <summary>
        /// Marks the block invalid and logs an error when varName is null or empty. A name such as
        /// "var" passes the check.
        /// </summary>
        public override void Created(){
            blockIsValid = !string.IsNullOrEmpty( varName );
            if ( !blockIsValid )
                Log( LogType.Error, "The Variable Name must be set." );
		}
		public override BlockReturn Run( BlockReturn param ) {
			try {
				// Resets the result before anything else. Paths that stop before the conversion
				// (no global object, unknown name, exception during lookup) therefore leave false
				// behind.
				value = false;
				if ( owningBlox.BloxGlobal != null ) {
					plyVar v = owningBlox.BloxGlobal.GetVariable( varName );
					if ( v != null )	{
						// TryGetBool writes value through the out parameter. Only a true return
						// gives OK; otherwise the variable's type is logged and control falls
						// through to Error.
						if ( v.TryGetBool( out value ) )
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
				// A caught exception only logs its message and then falls through to the shared
				// Error return below.
				Log( LogType.Error, e.Message );
			}
			return BlockReturn.Error;
		}

		[plyBlockField("Get", ShowAfterField="as Boolean", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle ="plyBlox_BoldLabel",
             Description = "Name of a global variable.")]
		public string varName = "var";

	} // Block class
	#endregion
} // Namespace
