/*
 * Clones a GameObject or prefab into the scene with UnityEngine.Object.Instantiate, optionally at
 * a given position and rotation, and can store the clone in a variable. Created requires the
 * original block. The position, rotation and variable blocks are optional, and each runs only when
 * attached.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Object", "Object", "Create (Instantiate)", BlockType.Action,
		Order=10, 
		ShowIcon="object",
		Description="Creates a new object in the scene from the provided object/ prefab. Can save a reference to the created object to a local, temp or global variable.")]
	public class InstantiateObject_plyBlock : plyBlock
	{
		[plyBlockField("Create instance of", SubName="Original - Prefab/ GameObject", ShowName=true, ShowValue=true, 
			Description="The object that will be cloned in the scene.")]
		public GameObject_Value prefab;
		
		[plyBlockField("at position", SubName="Position - Vector3", ShowName=true, ShowValue=true,
			EmptyValueName="---",
			Description="[Optional] Position to place the created object in world space."
			)]
		public Vector3_Value pos;
		
		[plyBlockField("with rotation", SubName="Rotation - Vector3", ShowName=true, ShowValue=true,
			EmptyValueName="---",
			Description="[Optional] Optional rotation to set the created object to."
			)]
		public Vector3_Value rot;

		[plyBlockField("and set", SubName="Variable", ShowName=true, ShowValue=true,
			EmptyValueName="-nothing-",				       
			Description="[Optional] Variable to set with a reference to the created object.")]
		public plyVar_Value saveIn;
		
		public override void Created()
		{
			blockIsValid = (prefab!=null);
			
			if ( !blockIsValid )
			{
				Log( LogType.Error, "The Original should be set.");
			}
		}
		
		public override BlockReturn Run(BlockReturn param)
		{
			GameObject obj = prefab.RunAndGetGameObject();
			if (obj != null)
			{
				UnityEngine.Object res = null;
				// If either pos or rot is set, the positioned overload is used and the missing one
				// takes a default. Giving only rot places the clone at the world origin, not at
				// the original's position.
				if (pos!=null || rot!=null)
				{
					// The rot value is read as Euler angles in degrees. For example, (0, 90, 0)
					// turns the clone a quarter turn about Y.
					res = UnityEngine.Object.Instantiate(
						obj,
						pos==null?Vector3.zero:pos.RunAndGetVector3(),
						rot==null?Quaternion.identity:Quaternion.Euler(rot.RunAndGetVector3()));
				}
				else
				{
					res = UnityEngine.Object.Instantiate(obj);
				}
				// The clone is stored in whatever variable the plyVar block resolves to. With no
				// block attached, nothing is saved.
				plyVar v = (saveIn==null?null:saveIn.RunAndGetVariable());
				if (v!=null)
				{
					v.SetValue(res);
				}
				return BlockReturn.OK;
			}
			Log( LogType.Error, "The Original is invalid.");
			return BlockReturn.Error;
		}
	}
}
