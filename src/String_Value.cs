using plyBloxKit;
using UnityEngine;

namespace plyBloxKit
{
	[plyBlockAttribute( "Common", "Values", "String", BlockType.Variable, Order = 5, ReturnValueType = typeof( String_Value ),
	                   ReturnValueString = "Return - String", Description = "A String/ Text value.")]
	public class String_Value : plyValue_Block
	{
		[plyBlockField( "Value", ShowValue = true )]
		public string value = "";
		
		/// <summary>
		/// Used by other blocks to read this value; an invalid block returns what it holds without
		/// running.
		/// </summary>
		public string RunAndGetString ()
		{
			if ( !blockIsValid )
				return value;
			
			Run( BlockReturn.OK );
			
			return value;
		}
		
		public override object RunAndGetValue ()
		{
			if ( !blockIsValid )
				return value;
			
			Run( BlockReturn.OK );
			
			return value;
		}
		
		public override string ToString ()
		{
			return value ?? "";
		}
	}
}
