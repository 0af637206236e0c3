/*
 * Holds a plyBlox object in a value block and adds blocks that read global or local variables,
 * either as a plyBlox or as an untyped object, plus a condition that tests whether a local
 * variable exists. Global lookups go through owningBlox.BloxGlobal. Local lookups go to a target
 * plyBlox_Value, or to owningBlox itself when no target is set. Each Run stores its result in the
 * inherited value field and returns OK or Error, logging the failing step. The getters return
 * value whatever Run reported, and they skip Run when Created left the block invalid.
 */
using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
	[plyBlockAttribute("Common", "Values", "plyBlox", BlockType.Variable, Order = 5, ReturnValueType = typeof(plyBlox_Value), ReturnValueString = "Return - plyBlox Object", Description = "A plyBlox Object value.")]
	public class plyBlox_Value : plyValue_Block
	{
		[plyBlockField( "Value", ShowValue = true )]
		public plyBlox value = null;
		
		/// <summary>
		/// Other blocks in this file call this on their target to resolve which plyBlox to search,
		/// so an invalid target hands back its stored value without running.
		/// </summary>
		public plyBlox RunAndGetplyBlox()
		{
			if( !blockIsValid ) return value;
			Run( BlockReturn.OK );
			return value;
		}
		
		public override object RunAndGetValue()
		{
			if( !blockIsValid ) return value;
			Run( BlockReturn.OK );
			return value;
		}
		
		public override string ToString()
		{
			return value != null ? value.ToString() : "";
		}
	}
	
	[plyBlockAttribute("Variables", "Global Variables", "Get Global plyBlox", BlockType.Variable, Order = 80, ShowIcon = "global", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - plyBlox", ReturnValueType = typeof(plyBlox_Value), Description = "Return the value of a global variable as plyBlox. Returns null if the variable was not found or if value was in a type that could not be converted.")]
	public class GetGlobalVar_asBlox_plyBlock : plyBlox_Value
	{
		[plyBlockField( "Get", ShowAfterField = "as Blox", SubName = "Variable Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a global variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			// Only the name is checked here; the BloxGlobal lookup is checked at run time instead.
			blockIsValid = !string.IsNullOrEmpty( varName );
			if( !blockIsValid ) Log( LogType.Error, "The Variable Name must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			try
			{
				// A missing global store logs and falls through to the null result below rather
				// than throwing.
				if( owningBlox.BloxGlobal != null )
				{
					plyVar var = owningBlox.BloxGlobal.GetVariable( varName );
					if( var != null )
					{
						// TryGetBlox both tests and converts. When it returns false, the
						// variable's type is logged so the mismatch can be read from the log.
						if( var.TryGetBlox( out value ) )
						{
							return BlockReturn.OK;
						}
						else Log( LogType.Error, "The variable value can't be converted [" + varName + "] [" + var.type + "]" );
					}
					else Log( LogType.Error, "The variable could not be found [" + varName + "]" );
				}
				else Log( LogType.Error, "The plyBloxGlobal object was not found [" + varName + "]" );
			}
			catch( Exception ex ) { Log( LogType.Error, ex.Message ); }
			
			// Every failure path, including caught exceptions, ends with a null result.
			value = null;
			return BlockReturn.Error;
		}
	}
	
	[plyBlockAttribute("Variables", "Global Variables", "Get Global SystemObject", BlockType.Variable, Order = 80, ShowIcon = "global", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - SystemObject", ReturnValueType = typeof(SystemObject_Value), Description = "Return the value of a global variable as SystemObject. Returns null if the variable was not found or if value was in a type that could not be converted.")]
	public class GetGlobalVar_asSystemObject_plyBlock : SystemObject_Value
	{
		[plyBlockField( "Get", ShowAfterField = "as SystemObject", SubName = "Variable Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a global variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			// As with the plyBlox global getter, only an empty name invalidates the block.
			blockIsValid = !string.IsNullOrEmpty( varName );
			if( !blockIsValid ) Log( LogType.Error, "The Variable Name must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			try
			{
				// owningBlox is dereferenced inside the try, so a null owner is caught and logged
				// by its exception message rather than by the missing-store message.
				if( owningBlox.BloxGlobal != null )
				{
					plyVar var = owningBlox.BloxGlobal.GetVariable( varName );
					if( var != null )
					{
						// GetValue is taken as is with no type conversion, so this block fails
						// only when the global store or the variable is missing, or when a call
						// throws.
						value = var.GetValue();
						return BlockReturn.OK;
					}
					else Log( LogType.Error, "The variable could not be found [" + varName + "]" );
				}
				else Log( LogType.Error, "The plyBloxGlobal object was not found [" + varName + "]" );
			}
			catch( Exception ex ) { Log( LogType.Error, ex.Message ); }
			
			value = null;
			return BlockReturn.Error;
		}
	}
	
	[plyBlockAttribute("Variables", "Local Variables", "Variable Defined", BlockType.Condition, Order = 81, ShowIcon = "local", ReturnValueString = "Return - Boolean", ReturnValueType = typeof(Bool_Value), Description = "Return True if the named variable exist, else False.")]
	public class LocalVarDefined_plyBlock : Bool_Value
	{
		
		[plyBlockField( "in", ShowAfterField = "is Defined", SubName = "Target - plyBlox Object", ShowName = true, EmptyValueName = "-self-", Description = "The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox)." )]
		public plyBlox_Value target = null;
		
		[plyBlockField( "Name", SubName = "Variable Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a local variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			// Target is optional here. Created checks only the name, and Run falls back to
			// owningBlox when target is unset.
			blockIsValid = !string.IsNullOrEmpty( varName );
			if( !blockIsValid ) Log( LogType.Error, "The Variable Name must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			value = false;
			
			// With a target set, its own Run decides the plyBlox. If that yields null, the
			// invalid-target branch logs and returns Error with value false.
			plyBlox blox = target == null ? owningBlox : target.RunAndGetplyBlox();
			
			if( blox != null )
			{
				// No try block surrounds this, so an exception from the target or from
				// LocalVariableDefined propagates to the caller.
				value = blox.LocalVariableDefined( varName );
				return BlockReturn.OK;
			}
			else Log( LogType.Error, "The Target is invalid [" + varName + "]" );
			
			return BlockReturn.Error;
		}
	}
	
	[plyBlockAttribute("Variables", "Local Variables", "Get Local plyBlox", BlockType.Variable, Order = 81, ShowIcon = "local", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - plyBlox", ReturnValueType = typeof(plyBlox_Value), Description = "Return the value of a local variable as plyBlox.")]
	public class GetLocalVar_asBlox_plyBlock : plyBlox_Value
	{
		[plyBlockField( "in", ShowAfterField = "as Blox", SubName = "Target - plyBlox Object", ShowName = true, EmptyValueName = "-self-", Description = "The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox)." )]
		public plyBlox_Value target = null;
	
		[plyBlockField( "Get", SubName = "Variable Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a local variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			// Created checks only varName; an unset target means owningBlox, which Run resolves.
			blockIsValid = !string.IsNullOrEmpty( varName );
			if( !blockIsValid ) Log( LogType.Error, "The Variable Name must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			try
			{
				// Cleared up front so the invalid-target and missing-variable paths leave null.
				value = null;
				
				// Example: with target unset, blox is owningBlox and varName is looked up among
				// its own local variables. With target set to a Get Global plyBlox block, that
				// block's Run fetches the global first, and its result is searched instead.
				plyBlox blox = target == null ? owningBlox : target.RunAndGetplyBlox();
				
				if( blox != null )
				{
					plyVar var = blox.GetLocalVariable( varName );
					if( var != null )
					{
						if( var.TryGetBlox( out value ) )
						{
							return BlockReturn.OK;
						}
						else Log( LogType.Error, "The variable value can't be converted [" + varName + "] [" + var.type + "]" );
					}
					else Log( LogType.Error, "The variable could not be found [" + varName + "]" );
				}
				else Log( LogType.Error, "The Target is invalid [" + varName + "]" );
			}
			catch( Exception ex ) { Log( LogType.Error, ex.Message ); }
			
			return BlockReturn.Error;
		}
	}
	
	[plyBlockAttribute("Variables", "Local Variables", "Get Local SystemObject", BlockType.Variable, Order = 81, ShowIcon = "local", CustomStyle = "plyBlox_VarYellowDark", ReturnValueString = "Return - SystemObject", ReturnValueType = typeof(SystemObject_Value), Description = "Return the value of a local variable as SystemObject.")]
	public class GetLocalVar_asSystemObject_plyBlock : SystemObject_Value
	{
		[plyBlockField( "in", ShowAfterField = "as SystemObject", SubName = "Target - plyBlox Object", ShowName = true, EmptyValueName = "-self-", Description = "The plyBlox Object in which to get the variable. You may leave this unset to get the value of a local variable of the current Blox object (Self plyBlox)." )]
		public plyBlox_Value target = null;
	
		[plyBlockField( "Get", SubName = "Variable Name - String", ShowValue = true, ShowName = false, CustomValueStyle = "plyBlox_BoldLabel", Description = "Name of a local variable.")]
		public string varName = "var";
		
		public override void Created()
		{
			blockIsValid = !string.IsNullOrEmpty( varName );
			if( !blockIsValid ) Log( LogType.Error, "The Variable Name must be set." );
		}

		public override BlockReturn Run( BlockReturn param )
		{
			try
			{
				// Value is not cleared first here; the reset at the end covers every failure.
				plyBlox blox = target == null ? owningBlox : target.RunAndGetplyBlox();
				
				if( blox != null )
				{
					plyVar var = blox.GetLocalVariable( varName );
					if( var != null )
					{
						// The variable's value is returned untyped, whatever its stored type.
						value = var.GetValue();
						return BlockReturn.OK;
					}
					else Log( LogType.Error, "The variable could not be found [" + varName + "]" );
				}
				else Log( LogType.Error, "The Target is invalid [" + varName + "]" );
			}
			catch( Exception ex ) { Log( LogType.Error, ex.Message ); }
			
			value = null;
			return BlockReturn.Error;
		}
	}
}
