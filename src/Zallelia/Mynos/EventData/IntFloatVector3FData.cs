namespace Zallelia.Mynos.EventData
{
	using System;
	using System.Xml.Serialization;

	using Zallelia.Mynos.Math;

	/// <summary>
	/// Data class for the SimpleEvent containing an integer, a float and a Vector3F.
	/// </summary>
	[Serializable]
	public class IntFloatVector3FData : IEntityData
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntFloatVector3FData"/> class.
		/// </summary>
		public IntFloatVector3FData()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntFloatVector3FData"/> class.
		/// </summary>
		/// <param name="i">The integer value.</param>
		public IntFloatVector3FData(int i) : this()
		{
			// Each constructor calls the shorter one, so (i, f, vector) sets Int, then Float, then
			// Vector3F.
			Int = i;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntFloatVector3FData"/> class.
		/// </summary>
		/// <param name="i">The integer value.</param>
		/// <param name="f">The float value.</param>
		public IntFloatVector3FData(int i, float f) : this(i)
		{
			Float = f;
		}

		/// <summary>
		/// Sets all three values.
		/// </summary>
		public IntFloatVector3FData(int i, float f, Vector3F vector) : this(i, f)
		{
			Vector3F = vector;
		}
		
		/// <summary>
		/// Gets and sets an integer.
		/// </summary>
		public int Int
		{
			get;
			set;
		}

		/// <summary>
		/// Gets and sets a Float.
		/// </summary>
		public float Float
		{
			get;
			set;
		}

		/// <summary>
		/// Gets and sets a Vector3F.
		/// </summary>
		public Vector3F Vector3F
		{
			get;
			set;
		}

		/// <summary>
		/// Gets and sets an integer. The same as "Int".
		/// </summary>
		[XmlIgnore]
		public int EntityId
		{
			// EntityId is an alias for Int. XmlIgnore keeps the same number from being written to
			// XML twice.
			get { return Int; }
			set { Int = value; }
		}

		/// <summary>
		/// Returns a string that represents the current Zallelia.Mynos.IntFloatVector3FData.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Int: {0}, Float: {1}m VectorThree: {2}", Int, Float, Vector3F);
		}
	}
}
