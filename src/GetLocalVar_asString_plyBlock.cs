/*
 * Reads a named local variable from a plyBlox object and returns its text form as a string. The
 * optional target block chooses which blox is searched; otherwise the block's own owning blox is
 * used. No type conversion check is made, so any found variable succeeds. Error comes only from a
 * missing blox, an unknown name or an exception.
 */
using System;
using UnityEngine;
using plyCommon;
using plyBloxKit;

namespace plyBloxKit
{
	#region Get Local Variable as String
	[plyBlock("Variables", "Local Variables", "Get Local String", BlockType.Variable, Order = 81, CustomStyle = "plyBlox_VarYellowDark", ShowIcon = "local",
		ReturnValueString = "Return - String", ReturnValueType = typeof(String_Value),
		Description="Return the value of a local variable as String.")]
	public class GetLocalVar_asString_plyBlock : String_Value {
		/// <summary>
		/// Optional source block. Leaving it null makes Run read from the owning blox instead.
		/// </summary>
		[plyBlockField("in", ShowAfterField="as String", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-",
             Description = "The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox).")]
		public plyBlox_Value target;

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
				// With no target the owning blox is used. Otherwise the target block is run on
				// each call to supply the blox. A null result from it is logged as an invalid
				// target.
				plyBlox blox = target == null ? owningBlox : target.RunAndGetplyBlox();
				if ( blox != null ) {
					plyVar v = blox.GetLocalVariable( varName );
					if ( v != null )	{
						// Any found variable gives its ToString text and OK. That is why there is
						// no "can't be converted" branch here.
						value = v.ToString();
						return BlockReturn.OK;
					}
					else
						Log( LogType.Error, "The variable could not be found [" + varName + "]" );
				}
				else
					Log( LogType.Error, "The Target is invalid [" + varName + "]" );
			}
			catch (System.Exception e ) {
				Log( LogType.Error, e.Message );
			}
			// Every failure path, including exceptions thrown while running the target, ends here
			// with an empty string result.
			value = "";
			return BlockReturn.Error;
		}

		[plyBlockField("Get", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle ="plyBlox_BoldLabel",
             Description = "Name of a local variable.")]
		public string varName = "var";

	} // Block class
	#endregion
} // Namespace
