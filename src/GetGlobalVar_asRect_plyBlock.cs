/*
 * Reads a named global variable from the owning blox's BloxGlobal object and exposes it as a Rect
 * result. Created validates the configured name once. Run looks the variable up, asks it to
 * convert itself to Rect, and returns OK on success. Otherwise it logs why and ends with a zeroed
 * Rect and Error.
 */
using System;
using UnityEngine;
using plyCommon;
using plyBloxKit;

namespace plyBloxKit
{
	#region Get Global Variable as Rectangle
	[plyBlock("Variables", "Global Variables", "Get Global Rect", BlockType.Variable, Order=80, ShowIcon="global", CustomStyle = "plyBlox_VarYellowDark", 
		ReturnValueString = "Return - Rectangle", ReturnValueType = typeof(Rect_Value),
		Description="Return the value of a global variable as Rectangle. Returns value initialised to 0 if the variable was not found or "+
								"if value was in a type that could not be converted." )]
	public class GetGlobalVar_asRect_plyBlock : Rect_Value {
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
						// TryGetRect fills value through the out parameter. A true return leaves
						// at once with OK, so the reset below is skipped on success.
						if ( v.TryGetRect( out value ) )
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
			// Every failure path reaches this line: no global object, unknown name, failed
			// conversion or a caught exception. Error therefore always comes with a Rect whose x,
			// y, width and height are all 0.
			value = new Rect();
			return BlockReturn.Error;
		}

		[plyBlockField("Get", ShowAfterField="as Rect", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle ="plyBlox_BoldLabel",
             Description = "Name of a global variable.")]
		public string varName = "var";

	} // Block class
	#endregion
} // Namespace
