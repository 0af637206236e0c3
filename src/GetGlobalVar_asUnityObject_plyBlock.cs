/*
 * Reads a named global variable from the owning blox's BloxGlobal object and exposes it as a
 * UnityEngine.Object result. Created validates the configured name once. Run looks the variable up
 * and asks it to give its value as a Unity object. It returns OK on success; otherwise it logs the
 * cause and ends with a null result and Error.
 */
using System;
using UnityEngine;
using plyCommon;
using plyBloxKit;

namespace plyBloxKit
{
	#region Get Global Variable as UnityObject
	[plyBlock("Variables", "Global Variables", "Get Global UnityObject", BlockType.Variable, Order = 80, ShowIcon="global", CustomStyle = "plyBlox_VarYellowDark",
		ReturnValueString = "Return - UnityObject", ReturnValueType = typeof(UnityObject_Value),
		Description="Return the value of a global variable as UnityObject. Returns null if the variable was not found or "+
								"if value was in a type that could not be converted. UnityObject is normally used where a Texture, SoundClip, Material, "+
								"or other such resource type object is required but can also represent a GameObject or Component.")]
	public class GetGlobalVar_asUnityObject_plyBlock : UnityObject_Value {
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
						// TryGetUnityObject fills value through the out parameter. A true return
						// exits with OK, so the null reset below applies only to failures.
						if ( v.TryGetUnityObject( out value ) )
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
			// Reached by every failure path, including a caught exception and a failed conversion.
			// An Error return is therefore paired with a null result.
			value = null;
			return BlockReturn.Error;
		}

		[plyBlockField("Get", ShowAfterField="as UnityObject", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle ="plyBlox_BoldLabel",
             Description = "Name of a global variable.")]
		public string varName = "var";

	} // Block class
	#endregion
} // Namespace
