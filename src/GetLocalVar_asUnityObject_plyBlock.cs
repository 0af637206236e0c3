/*
 * Reads a named local variable from a plyBlox object and exposes it as a UnityEngine.Object
 * result. The optional target block chooses which blox is searched; otherwise the block's own
 * owning blox is used. Run resolves that blox, looks the variable up and asks it to give a Unity
 * object. It returns OK, or logs the cause and returns Error with null.
 */
using System;
using UnityEngine;
using plyCommon;
using plyBloxKit;

namespace plyBloxKit
{
	#region Get Local Variable as UnityObject
	[plyBlock("Variables", "Local Variables", "Get Local UnityObject", BlockType.Variable, Order = 81, ShowIcon="local", CustomStyle = "plyBlox_VarYellowDark",
		ReturnValueString = "Return - UnityObject", ReturnValueType = typeof(UnityObject_Value),
		Description="Return the value of a local variable as UnityObject. Returns null if the variable was not found or if value was in a type that could not be converted. UnityObject is normally used where a Texture, SoundClip, Material, or other such resource type object is required but can also represent a GameObject or Component.")]
	public class GetLocalVar_asUnityObject_plyBlock : UnityObject_Value {
		/// <summary>
		/// Optional source block. Leaving it null makes Run read from the owning blox instead.
		/// </summary>
		[plyBlockField("in", ShowAfterField="as UnityObject", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-",
             Description="The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox).")]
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
				// every call to produce the blox. A null result from it is reported as an invalid
				// target rather than thrown.
				plyBlox blox = target == null ? owningBlox : target.RunAndGetplyBlox();
				if ( blox != null ) {
					plyVar v = blox.GetLocalVariable( varName );
					if ( v != null )	{
						// TryGetUnityObject fills value through the out parameter. Only a true
						// return exits with OK; a false one logs the variable's stored type.
						if ( v.TryGetUnityObject( out value ) )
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
			// Reached by every failure path, including a caught exception. An Error return is
			// therefore paired with a null result.
			value = null;
			return BlockReturn.Error;
		}

		[plyBlockField("Get", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle ="plyBlox_BoldLabel",
             Description="Name of a local variable.")]
		public string varName = "var";

	} // Block class
	#endregion
} // Namespace
