namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	/// <summary>
	/// One data shape serves both PauseEntity and PauseAndHideEntity, so changing it affects both
	/// actions.
	/// </summary>
	[Serializable]

	// Data class for the SimpleEvent containing a float and a boolean.
	[ActionDataType(MynosActionType.PauseEntity)]
	[ActionDataType(MynosActionType.PauseAndHideEntity)]
	public class FloatBoolData
	{
		
		/// <summary>
		/// Leaves Float at 0 and Bool false.
		/// </summary>
		public FloatBoolData()
		{
		}

		/// <summary>Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.FloatBoolData"/> class.</summary>
		/// <param name='f'>
		/// Float value.
		/// </param>
		/// <param name='b'>
		/// Boolean value.
		/// </param>
		public FloatBoolData(float f, bool b)
		{
			Float = f;
			Bool = b;
		}

		///<summary>Gets or sets the float value.</summary>
		public float Float
		{
			get;
			set;
		}
		
		///<summary>Gets or sets the boolean value.</summary>
		public bool Bool
		{
			get;
			set;
		}

		/// <summary>Overload of function that returns a string representation of this class.</summary>
		public override string ToString()
		{
			// Float is formatted with the current culture, so the decimal separator can vary.
			return string.Format("Float: {0}, Bool: {1}", Float, Bool);
		}
	}
}
