/*
 * Each block here reads a named temporary variable from the event that owns the block and returns
 * it as one typed value, such as Color, Rect, bool, Component, float, GameObject, int, string,
 * UnityObject or a vector. There is no target field, so every lookup goes through
 * owningEvent.GetTempVariable and only sees variables of the running event. Created validates the
 * name once. Run converts through the matching TryGet method, or ToString for strings, and logs a
 * specific error when the variable is missing or won't convert. The classes differ in when they
 * write a fallback: some reset value before the lookup, others assign a fixed default only after a
 * failure.
 */
using UnityEngine;

namespace plyBloxKit
{
	/// <summary>
	/// Color variant; value is not touched before the lookup and is given a fixed default only on
	/// failure.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp Color", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Color", ReturnValueType = typeof(Color_Value)
					, Description="Return the value of a Temp variable as Color.")]
	public class GetTempVar_asColor_plyBlock : Color_Value
	{
		/// <summary>
		/// Without a target field, the "as Color" suffix is attached to the name field itself. The
		/// name is passed unchanged to GetTempVariable.
		/// </summary>
		[plyBlockField("Get", ShowAfterField="as Color", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		/// <summary>
		/// Only null or empty names are rejected; the default "var" passes. Run never rechecks
		/// this.
		/// </summary>
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			// owningEvent is dereferenced directly; any exception thrown here is caught below,
			// logged, and turned into Error.
			try
			{	plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					// On success this returns at once, so the default below never overwrites a
					// converted color.
					if (var.TryGetColor(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			// Every failure reaches this line, whether the variable was missing, did not convert
			// or an exception was caught. A failed read therefore always yields black, replacing
			// anything TryGetColor wrote.
			value = Color.black;
			return BlockReturn.Error;
		}
	}

	/// <summary>
	/// Bool variant; it uses the reset-first pattern instead of a trailing default.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp Bool", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Boolean", ReturnValueType = typeof(Bool_Value)
					, Description="Return the value of a Temp variable as Boolean.")]
	public class GetTempVar_asBool_plyBlock : Bool_Value
	{
		[plyBlockField("Get", ShowAfterField="as Boolean", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	value = false;
				plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					if (var.TryGetBool(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			return BlockReturn.Error;
		}
	}
	
	/// <summary>
	/// Component variant; value is reset to null before the lookup.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp Component", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Component", ReturnValueType = typeof(Component_Value)
					, Description="Return the value of a Temp variable as Component.")]
	public class GetTempVar_asComponent_plyBlock : Component_Value
	{
		[plyBlockField("Get", ShowAfterField="as Component", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	value = null;
				plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					// Returns OK only for a successful conversion. The converted value may still
					// be null if TryGetComponent yields a null component.
					if (var.TryGetComponent(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			return BlockReturn.Error;
		}
	}
	
	/// <summary>
	/// Float variant; value is reset to 0 before the lookup.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp Float", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Float", ReturnValueType = typeof(Float_Value)
					, Description="Return the value of a Temp variable as Float.")]
	public class GetTempVar_asFloat_plyBlock : Float_Value
	{
		[plyBlockField("Get", ShowAfterField="as Float", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	value = 0;
				plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					// A found variable that fails to convert leaves value as written by
					// TryGetFloat, not necessarily the 0 above.
					if (var.TryGetFloat(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			return BlockReturn.Error;
		}
	}

	/// <summary>
	/// GameObject variant; value is reset to null before the lookup.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp GameObject", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - GameObject", ReturnValueType = typeof(GameObject_Value)
					, Description="Return the value of a Temp variable as GameObject.")]
	public class GetTempVar_asGameObject_plyBlock : GameObject_Value
	{
		[plyBlockField("Get", ShowAfterField="as GameObject", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	value = null;
				// For example, a name the event doesn't hold returns null here, so value stays
				// null and the not-found error is logged.
				plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					if (var.TryGetGameObject(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			return BlockReturn.Error;
		}
	}

	/// <summary>
	/// Int variant; value is reset to 0 before the lookup.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp Int", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Integer", ReturnValueType = typeof(Int_Value)
					, Description="Return the value of a Temp variable as Integer.")]
	public class GetTempVar_asInt_plyBlock : Int_Value
	{
		[plyBlockField("Get", ShowAfterField="as Integer", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	value = 0;
				plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					// The log includes var.type, so a failed read shows both the name and the
					// stored type.
					if (var.TryGetInt(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			return BlockReturn.Error;
		}
	}
	
	/// <summary>
	/// Rect variant; its default is assigned after failure, as with Color.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp Rect", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Rectangle", ReturnValueType = typeof(Rect_Value)
					, Description="Return the value of a Temp variable as Rectangle.")]
	public class GetTempVar_asRect_plyBlock : Rect_Value
	{
		[plyBlockField("Get", ShowAfterField="as Rect", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					if (var.TryGetRect(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			// new Rect() is the zero-position, zero-size rectangle, used for every failure path.
			value = new Rect();
			return BlockReturn.Error;
		}
	}
	
	/// <summary>
	/// String variant; there is no conversion step, so only a missing variable or an exception can
	/// fail.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp String", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - String", ReturnValueType = typeof(String_Value)
					, Description="Return the value of a Temp variable as String.")]
	public class GetTempVar_asString_plyBlock : String_Value
	{
		[plyBlockField("Get", ShowAfterField="as String", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					// ToString is used instead of a TryGet method, so a variable of any type
					// produces text and returns OK. The exact text depends on how plyVar formats
					// its stored type.
					value = var.ToString();
					return BlockReturn.OK;
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			// Only a missing variable or a caught exception reaches here, giving an empty string.
			value = "";
			return BlockReturn.Error;
		}
	}

	/// <summary>
	/// UnityObject variant; its default is assigned after failure.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp UnityObject", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - UnityObject", ReturnValueType = typeof(UnityObject_Value)
					, Description="Return the value of a Temp variable as UnityObject. Returns null if the variable was not found or if value was in a type that could not be converted. UnityObject is normally used where a Texture, SoundClip, Material, or other such resource type object is required but can also represent a GameObject or Component.")]
	public class GetTempVar_asUnityObject_plyBlock : UnityObject_Value
	{
		[plyBlockField("Get", ShowAfterField="as UnityObject", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					// Conversion goes through TryGetUnityObject. A failure at this point is logged
					// with the variable's type before the default below replaces the result.
					if (var.TryGetUnityObject(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			// Matches the block description: a missing or unconvertible variable yields null,
			// overwriting whatever the out parameter received.
			value = null;
			return BlockReturn.Error;
		}
	}

	/// <summary>
	/// Vector2 variant; its default is assigned after failure.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp Vector2", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Vector2", ReturnValueType = typeof(Vector2_Value)
					, Description="Return the value of a Temp variable as Vector2.")]
	public class GetTempVar_asVector2_plyBlock : Vector2_Value
	{
		[plyBlockField("Get", ShowAfterField="as Vector2", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					if (var.TryGetVector2(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			// Every failure, including a caught exception, returns Vector2.zero, that is (0, 0).
			value = Vector2.zero;
			return BlockReturn.Error;
		}
	}

	/// <summary>
	/// Vector3 variant; its default is assigned after failure.
	/// </summary>
	[plyBlock("Variables", "Temp Variables", "Get Temp Vector3", BlockType.Variable, Order=82
					, ShowIcon="temp", CustomStyle="plyBlox_VarYellowDark"
					, ReturnValueString="Return - Vector3", ReturnValueType = typeof(Vector3_Value)
					, Description="Return the value of a Temp variable as Vector3.")]
	public class GetTempVar_asVector3_plyBlock : Vector3_Value
	{
		[plyBlockField("Get", ShowAfterField="as Vector3", SubName="Variable Name - String", ShowValue=true, ShowName=false, CustomValueStyle="plyBlox_BoldLabel"
							, Description="Name of a Temp variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty(varName);
			if (!blockIsValid) Log(LogType.Error, "The Variable Name must be set.");
		}

		public override BlockReturn Run(BlockReturn param)
		{
			try
			{	plyVar var = owningEvent.GetTempVariable(varName);
				if (var != null)
				{
					// On success the converted vector is returned immediately. Every other path
					// continues to the zero default.
					if (var.TryGetVector3(out value)) return BlockReturn.OK;
					else Log(LogType.Error, "The variable value can't be converted ["+varName+"] ["+var.type+"]");
				}
				else Log(LogType.Error, "The variable could not be found ["+varName+"]");
			}
			catch(System.Exception e) { Log(LogType.Error, e.Message); }
			// Every failure, including a caught exception, returns Vector3.zero, that is (0, 0,
			// 0), so callers see a neutral position rather than stale data.
			value = Vector3.zero;
			return BlockReturn.Error;
		}
	}
}
