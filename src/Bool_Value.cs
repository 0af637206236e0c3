using plyBloxKit;
using UnityEngine;

namespace plyBloxKit
{
	//define the class so plyBlox can find it
	[plyBlockAttribute( "Common", "Values", "Boolean", BlockType.Variable, Order = 5, ReturnValueType = typeof( Bool_Value ), 
	                   ReturnValueString = "Return - Boolean", Description = "A Boolean value. True or False value.")]
	public class Bool_Value : plyValue_Block
	{
		[plyBlockField( "Value", ShowValue = true )]
		public bool value;
		
		/// <summary>
		/// Used by other blocks to read this value; value blocks are not run by the chain itself,
		/// so the run happens here.
		/// </summary>
		public bool RunAndGetBool ()
		{
			//if the block is not valid it just returns
			if ( !blockIsValid )
				return value;
			
			//the block is run with the 'set value' as it will not be done by the execution of the block chain
			Run( BlockReturn.OK );
			
			return value;
		}
		
		public override object RunAndGetValue ()
		{
			// An invalid block keeps its last value and is not run again.
			if ( !blockIsValid )
				return value;
			
			Run( BlockReturn.OK );
			
			return value;
		}
		
		public override string ToString ()
		{
			return value.ToString();
		}
	}
}
