using System;
using Zallelia.Mynos.Attributes;
using Zallelia.Mynos.Math;

namespace Zallelia.Mynos.EventData
{
	/// <summary>
	/// Data class for the SimpleEvent containing two integers and a Vector3F.
	/// </summary>
	[Serializable]
	
	[ActionDataType(MynosActionType.CreateEntity)]
	[ActionDataType(MynosActionType.CreateTrigger)]
	public class IntIntVector3FData
	{		
		/// <summary>
		/// Used for CreateEntity and CreateTrigger. Leaves both ints at 0 and Vector3F at its
		/// default value.
		/// </summary>
		public IntIntVector3FData()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntIntVector3FData"/> class.
		/// </summary>
		/// <param name="firstInt">First int.</param>
		/// <param name="secondInt">Second int.</param>
		/// <param name="vector">Vector3F.</param>
		public IntIntVector3FData(int firstInt, int secondInt, Vector3F vector)
		{
			FirstInt = firstInt;
			SecondInt = secondInt;
			// The property has the same name as its type, so Vector3F inside this class can mean
			// either.
			Vector3F = vector;
		}
		
		/// <summary>
		/// Gets and sets the first int.
		/// </summary>
		public int FirstInt
		{
			get;
			set;
		}
		
		/// <summary>
		/// Gets and sets the second int.
		/// </summary>
		public int SecondInt
		{
			get;
			set;
		}

		/// <summary>
		/// Gets and sets the vector3F.
		/// </summary>
		public Vector3F Vector3F
		{
			get;
			set;
		}

		/// <summary>
		/// Returns a string that represents the current Zallelia.Mynos.IntIntVector3FData.
		/// </summary>
		public override string ToString()
		{
			// The label reads VectorThree, not the property name, and the vector prints through
			// its own ToString.
			return string.Format("FirstInt: {0}, SecondInt: {1}, VectorThree: {2}", FirstInt, SecondInt, Vector3F);
		}
	}
}
