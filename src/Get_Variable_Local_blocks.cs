/*
 * Each block here reads a named local variable from a plyBlox object and hands it to the consuming
 * block as one typed value: GameObject, Component, float, bool or int. All five classes follow the
 * same path. Created checks once that a name was entered. Run picks the object to read from,
 * falling back to the block's own owningBlox when no target is attached, then looks the variable
 * up by name and converts it with the matching TryGet method. Every failure is logged with the
 * variable name and returned as BlockReturn.Error instead of being thrown.
 */
using UnityEngine;

namespace plyBloxKit
{
	/// <summary>
	/// Reads a local variable as a GameObject into the inherited value field, which holds the
	/// result after Run returns OK.
	/// </summary>
	[plyBlock("Variables", "Local Variables", "Get Local GameObject", BlockType.Variable, Order=81
					, ShowIcon="local", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - GameObject", ReturnValueType = typeof(GameObject_Value)
					, Description="Return the value of a local variable as GameObject.")]
	public class GetLocalVar_asGameObject_plyBlock : GameObject_Value
	{
		/// <summary>
		/// Passed as-is to GetLocalVariable. The default "var" means a newly placed block passes
		/// Created, which rejects only null or empty names.
		/// </summary>
		[plyBlockField("Get", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a local variable.")]
		public string varName = "var";
		
		/// <summary>
		/// This is a block, not a plyBlox. Null means the lookup uses owningBlox, shown in the
		/// editor as -self-. Otherwise the block is evaluated on every Run to produce the object.
		/// </summary>
		[plyBlockField("in", ShowAfterField="as GameObject", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-"
							, Description="The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox).")]
		public plyBlox_Value target;
		
		/// <summary>
		/// The name is checked only here, not in Run, so clearing it marks the block invalid and
		/// logs the error once.
		/// </summary>
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			// value is reset before any lookup, so a missing target or variable leaves null rather
			// than a previous run's object. A failed conversion instead leaves whatever
			// TryGetGameObject wrote to its out parameter.
			try
			{	value = null;
				// The target block runs again on each call, so one attached target expression can
				// resolve to a different plyBlox every time. An unset target skips that call
				// entirely.
				plyBlox ply = ((target == null) ? owningBlox : target.RunAndGetplyBlox());
				if (ply != null)
				{
					plyVar var = ply.GetLocalVariable(varName);
					if (var != null)
					{
						// OK is returned only when the variable exists and converts. Each other
						// branch logs its own message and falls through to the Error return.
						if (var.TryGetGameObject(out value)) return BlockReturn.OK;
						else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
					}
					else Log(LogType.Error, "The variable could not be found ["+varName+"]");
				}
				else Log(LogType.Error, "The Target is invalid ["+varName+"]");
				
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			// Every failure path ends here, including exceptions raised by the target block or the
			// lookup, which are logged by message only.
			return BlockReturn.Error;
		}
	}
	
	/// <summary>
	/// Same flow as the GameObject block, converting with TryGetComponent.
	/// </summary>
	[plyBlock("Variables", "Local Variables", "Get Local Component", BlockType.Variable, Order=81
					, ShowIcon="local", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Component", ReturnValueType = typeof(Component_Value)
					, Description="Return the value of a local variable as Component.")]
	public class GetLocalVar_asComponent_plyBlock : Component_Value
	{
		[plyBlockField("Get", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a local variable.")]
		public string varName = "var";
		
		[plyBlockField("in", ShowAfterField="as Component", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-"
							, Description="The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox).")]
		public plyBlox_Value target;
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	value = null;
				// For example, with target unset and varName "var", the lookup runs against
				// owningBlox; a null result from RunAndGetplyBlox is reported as an invalid
				// target.
				plyBlox ply = ((target == null) ? owningBlox : target.RunAndGetplyBlox());
				if (ply != null)
				{
					plyVar var = ply.GetLocalVariable(varName);
					if (var != null)
					{
						if (var.TryGetComponent(out value)) return BlockReturn.OK;
						else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
					}
					else Log(LogType.Error, "The variable could not be found ["+varName+"]");
				}
				else Log(LogType.Error, "The Target is invalid ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			return BlockReturn.Error;
		}
	}
	
	
	/// <summary>
	/// Float variant; its value is reset to 0 rather than null, since float is a value type.
	/// </summary>
	[plyBlock("Variables", "Local Variables", "Get Local Float", BlockType.Variable, Order=81
					, ShowIcon="local", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Float", ReturnValueType = typeof(Float_Value)
					, Description="Return the value of a local variable as Float.")]
	public class GetLocalVar_asFloat_plyBlock : Float_Value
	{
		[plyBlockField("Get", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a local variable.")]
		public string varName = "var";
		
		[plyBlockField("in", ShowAfterField="as Float", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-"
							, Description="The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox).")]
		public plyBlox_Value target;
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	value = 0;
				plyBlox ply = ((target == null) ? owningBlox : target.RunAndGetplyBlox());
				if (ply != null)
				{
					plyVar var = ply.GetLocalVariable(varName);
					if (var != null)
					{
						// When the variable is found but TryGetFloat fails, value holds whatever
						// the out parameter received, not necessarily the 0 set above.
						if (var.TryGetFloat(out value)) return BlockReturn.OK;
						else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
					}
					else Log(LogType.Error, "The variable could not be found ["+varName+"]");
				}
				else Log(LogType.Error, "The Target is invalid ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			return BlockReturn.Error;
		}
	}
	
	/// <summary>
	/// Bool variant; a missing target or variable leaves value at false.
	/// </summary>
	[plyBlock("Variables", "Local Variables", "Get Local Bool", BlockType.Variable, Order=81
					, ShowIcon="local", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Boolean", ReturnValueType = typeof(Bool_Value)
					, Description="Return the value of a local variable as Boolean.")]
	public class GetLocalVar_asBool_plyBlock : Bool_Value
	{
		[plyBlockField("Get", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a local variable.")]
		public string varName = "var";
		
		[plyBlockField("in", ShowAfterField="as Boolean", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-"
							, Description="The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox).")]
		public plyBlox_Value target;
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	value = false;
				plyBlox ply = ((target == null) ? owningBlox : target.RunAndGetplyBlox());
				if (ply != null)
				{
					plyVar var = ply.GetLocalVariable(varName);
					if (var != null)
					{
						if (var.TryGetBool(out value)) return BlockReturn.OK;
						else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
					}
					else Log(LogType.Error, "The variable could not be found ["+varName+"]");
				}
				else Log(LogType.Error, "The Target is invalid ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			return BlockReturn.Error;
		}
	}
	
	/// <summary>
	/// Int variant; a missing target or variable leaves value at 0.
	/// </summary>
	[plyBlock("Variables", "Local Variables", "Get Local Int", BlockType.Variable, Order=81
					, ShowIcon="local", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Integer", ReturnValueType = typeof(Int_Value)
					, Description="Return the value of a local variable as Integer.")]
	public class GetLocalVar_asInt_plyBlock : Int_Value
	{
		[plyBlockField("Get", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a local variable.")]
		public string varName = "var";
		
		[plyBlockField("in", ShowAfterField="as Integer", SubName="Target - plyBlox Object", ShowName=true, EmptyValueName="-self-"
							, Description="The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox).")]
		public plyBlox_Value target;
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	value = 0;
				plyBlox ply = ((target == null) ? owningBlox : target.RunAndGetplyBlox());
				if (ply != null)
				{
					plyVar var = ply.GetLocalVariable(varName);
					if (var != null)
					{
						if (var.TryGetInt(out value)) return BlockReturn.OK;
						else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
					}
					else Log(LogType.Error, "The variable could not be found ["+varName+"]");
				}
				else Log(LogType.Error, "The Target is invalid ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			// Also returned when the variable name is empty at run time, because Run never checks
			// blockIsValid itself.
			return BlockReturn.Error;
		}
	}
}
