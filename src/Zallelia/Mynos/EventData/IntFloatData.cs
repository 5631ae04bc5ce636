namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	/// <summary>
	/// Registered as the data for AddOffsetToEntity actions.
	/// </summary>
	[Serializable]

	// Data class for the SimpleEvent containing an integer and a float.
	[ActionDataType(MynosActionType.AddOffsetToEntity)]	
	public class IntFloatData
	{		
		public IntFloatData()
		{
		}

		/// <summary>Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntFloatData"/> class.</summary>
		/// <param name='i'>Integer part.</param>
		/// <param name='f'>Float part.</param>
		public IntFloatData(int i, float f)
		{
			Int = i;
			Float = f;
		}

		///<summary>Integer part.</summary>
		public int Int
		{
			get;
			set;
		}

		///<summary>Float part.</summary>
		public float Float
		{
			get;
			set;
		}

		/// <summary>Overload of function that returns a string representation of this class in a form <c>Int: 15, Float: 1.5</c>.</summary>
		public override string ToString()
		{
			// Float uses the current culture, so 1.5 may print as 1,5.
			return string.Format("Int: {0}, Float: {1}", Int, Float);
		}
	}
}
