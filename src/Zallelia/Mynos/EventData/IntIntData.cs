namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	
	/// <summary>
	/// Five action types share this two-int layout; reordering or retyping the fields changes all
	/// of them.
	/// </summary>
	[System.Serializable]

	// Data class for the SimpleEvent containing two integers.
	[ActionDataType(MynosActionType.SetRenderQueue)]
	[ActionDataType(MynosActionType.OpenWindow)]
	[ActionDataType(MynosActionType.SetDepth)]
	[ActionDataType(MynosActionType.AddItem)]
	[ActionDataType(MynosActionType.SetActive)]
	public class IntIntData
	{		
		/// <summary>
		/// Leaves both ints at 0.
		/// </summary>
		public IntIntData()
		{
		}

		///< @cond DOXYGEN_EXCLUDED
		public IntIntData(int firstInt, int secondInt)
		{
			FirstInt = firstInt;
			SecondInt = secondInt;
		}
		///< @endcond

		///<summary>First integer.</summary>
		public int FirstInt
		{
			get;
			set;
		}

		///<summary>Second integer.</summary>
		public int SecondInt
		{
			get;
			set;
		}

		/// <summary>Overload of function that returns a string representation of this class in a form <c>FirstInt: 15, SecondInt: 15</c>.</summary>
		public override string ToString()
		{
			return string.Format("FirstInt: {0}, SecondInt: {1}", FirstInt, SecondInt);
		}
	}
}
