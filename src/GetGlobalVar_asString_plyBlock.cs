/*
 * Reads a named global variable from the owning blox's BloxGlobal object and exposes its text form
 * as a string result. Run makes no type conversion check. Any variable that is found yields its
 * ToString output and OK. Error is returned only when the global object is missing, the name is
 * unknown, or an exception is thrown.
 */
using System;
using UnityEngine;
using plyCommon;
using plyBloxKit;

namespace plyBloxKit
{
	#region Get Global Variable as String
	[plyBlock("Variables", "Global Variables", "Get Global String", BlockType.Variable, Order=80, ShowIcon="global", CustomStyle = "plyBlox_VarYellowDark", 
		ReturnValueString = "Return - String", ReturnValueType = typeof(String_Value),
		Description="Return the value of a global variable as String. Returns empty string if the variable was not found or if value was in a type that could not be converted.")]
	public class GetGlobalVar_asString_plyBlock : String_Value {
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
				// Starts from an empty string, so every error path that returns below leaves an
				// empty result.
				value = "";
				if ( owningBlox.BloxGlobal != null ) {
					plyVar v = owningBlox.BloxGlobal.GetVariable( varName );
					if ( v != null )	{
						// Whatever type the variable holds, its ToString text becomes the result.
						// That is why this block has no "can't be converted" branch.
						value = v.ToString();
						return BlockReturn.OK;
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
			return BlockReturn.Error;
		}

		[plyBlockField("Get", ShowAfterField="as String", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle ="plyBlox_BoldLabel",
             Description = "Name of a global variable.")]
		public string varName = "var";

	} // Block class
	#endregion
} // Namespace
