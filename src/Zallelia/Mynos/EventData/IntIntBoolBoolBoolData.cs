/*
 * Serializable holder of two integers and three booleans, tagged for the AddText action type; the
 * names give no meaning, only the order of the values.
 */
namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]

	[ActionDataType(MynosActionType.AddText)]
	public class IntIntBoolBoolBoolData
	{
		/// <summary>
		/// Leaves every value at its type default: zero for both integers and false for all three
		/// booleans.
		/// </summary>
		public IntIntBoolBoolBoolData()
		{
		}

		public IntIntBoolBoolBoolData(int firstInt, int secondInt, bool firstBoolean,
			bool secondBoolean, bool thirdBoolean)
		{
			FirstInt = firstInt;
			SecondInt = secondInt;

			FirstBool = firstBoolean;
			SecondBool = secondBoolean;
			ThirdBool = thirdBoolean;
		}

		public int FirstInt
		{
			get;
			set;
		}

		public int SecondInt
		{
			get;
			set;
		}

		public bool FirstBool
		{
			get;
			set;
		}

		public bool SecondBool
		{
			get;
			set;
		}

		public bool ThirdBool
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Int: {0}, Int: {1}, Bool: {2}, Bool: {3}, Bool: {4}", FirstInt, SecondInt, FirstBool, SecondBool, ThirdBool);
		}
	}
}
