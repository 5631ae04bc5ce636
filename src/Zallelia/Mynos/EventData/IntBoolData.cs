namespace Zallelia.Mynos.EventData
{
	using System;
	
	using Zallelia.Mynos.Attributes;

	/// <summary>
	/// Shared by SetProcessable, SetCamera and SetPerspective; a change here reaches all three.
	/// </summary>
	[Serializable]
	[ActionDataType(MynosActionType.SetProcessable)]
	[ActionDataType(MynosActionType.SetCamera)]
	[ActionDataType(MynosActionType.SetPerspective)]
	public class IntBoolData
	{		
		/// <summary>
		/// Leaves Int at 0 and Bool false.
		/// </summary>
		public IntBoolData()
		{
		}

		/// <summary>Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntBoolData"/> class.</summary>
		/// <param name='integer'>
		/// Integer value.
		/// </param>
		/// <param name='boolean'>
		/// Boolean value.
		/// </param>
		public IntBoolData(int integer, bool boolean)
		{
			Int = integer;
			Bool = boolean;
		}

		///<summary>Gets or sets the integer value.</summary>
		public int Int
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
			// Bool prints as True or False.
			return string.Format("Int: {0}, Bool: {1}", Int, Bool);
		}
	}
}
