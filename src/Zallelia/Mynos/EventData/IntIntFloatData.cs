/*
 * Serializable holder of two integers and a float, kept as public fields rather than properties.
 */
namespace Zallelia.Mynos.EventData
{
	using System;

	[Serializable]
	public class IntIntFloatData
	{
		public int FirstInt;
		public int SecondInt;
		public float FloatValue;

		/// <summary>
		/// Chains to the full constructor with all zeros, so both constructors set every field in
		/// one place.
		/// </summary>
		public IntIntFloatData() : this(0, 0, 0)
		{
		}

		public IntIntFloatData(int firstInt, int secondInt, float floatValue)
		{
			FirstInt = firstInt;
			SecondInt = secondInt;
			FloatValue = floatValue;
		}

		public override string ToString()
		{
			return string.Format("First int: {0}, second int: {1}, float: {2}",
			                     FirstInt, SecondInt, FloatValue);
		}
	}
}
