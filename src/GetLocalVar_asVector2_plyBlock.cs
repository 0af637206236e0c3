/*
 * Reads a named local variable from a plyBlox object and exposes it as a Vector2 result. The
 * optional target block chooses which blox is searched; otherwise the block's own owning blox is
 * used. Run resolves that blox, looks the variable up and asks it to convert itself to Vector2. It
 * returns OK, or logs the cause and returns Error with zero.
 */
using System;
using UnityEngine;
using plyCommon;
using plyBloxKit;

namespace plyBloxKit
{
	#region Get Local Variable as Vector2
	[plyBlock("Variables", "Local Variables", "Get Local Vector2", BlockType.Variable, Order = 81, CustomStyle = "plyBlox_VarYellowDark", ShowIcon = "local",
		ReturnValueString = "Return - Vector2", ReturnValueType = typeof(Vector2_Value),
		Description="Return the value of a local variable as Vector2.")]
	public class GetLocalVar_asVector2_plyBlock : Vector2_Value {
		/// <summary>
		/// Optional source block. Leaving it null makes Run read from the owning blox instead.
		/// </summary>
		[plyBlockField("in", ShowAfterField="as Vector2", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-",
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
				// each call to supply the blox. A null result leads to the "Target is invalid"
				// log.
				plyBlox blox = target == null ? owningBlox : target.RunAndGetplyBlox();
				if ( blox != null ) {
					plyVar v = blox.GetLocalVariable( varName );
					if ( v != null )	{
						// TryGetVector2 fills value through the out parameter. Only a true return
						// exits with OK, skipping the reset below.
						if ( v.TryGetVector2( out value ) )
							return BlockReturn.OK;
						Log( LogType.Error, "The variable value can't be converted [" + varName + "] [" + v.type + "]" );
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
			// Every failure path, including a caught exception, ends here. Error is paired with
			// the vector (0, 0).
			value = Vector2.zero;
			return BlockReturn.Error;
		}

		[plyBlockField("Get", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle ="plyBlox_BoldLabel",
             Description = "Name of a local variable.")]
		public string varName = "var";

	} // Block class
	#endregion
} // Namespace
