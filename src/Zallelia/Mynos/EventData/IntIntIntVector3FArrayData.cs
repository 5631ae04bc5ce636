using System;
using Zallelia.Mynos.Attributes;
using Zallelia.Mynos.Math;

namespace Zallelia.Mynos.EventData
{
	/// <summary>
	/// Data class for the SimpleEvent containing three ints and an array of Vector3Fs.
	/// </summary>
	[Serializable]
	public class IntIntIntVector3FArrayData
	{
		/// <summary>
		/// Every constructor replaces this null with an array, so the getter and ToString always
		/// find one.
		/// </summary>
		private Vector3F[] vector3FArray = null;
		
		public IntIntIntVector3FArrayData()
		{
			// An empty array rather than null, so Length is 0 and ToString adds no vectors.
			vector3FArray = new Vector3F[0];
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntIntIntVector3FArrayData"/> class.
		/// </summary>
		/// <param name="firstInt">First int.</param>
		/// <param name="secondInt">Second int.</param>
		/// <param name="thirdInt">Third int.</param>
		public IntIntIntVector3FArrayData(int firstInt, int secondInt, int thirdInt) : this()
		{
			FirstInt = firstInt;
			SecondInt = secondInt;
			ThirdInt = thirdInt;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Zallelia.Mynos.EventData.IntIntIntVector3FArrayData"/> class.
		/// </summary>
		/// <param name="firstInt">First int.</param>
		/// <param name="secondInt">Second int.</param>
		/// <param name="thirdInt">Third int.</param>
		/// <param name="vector3FArray">Array of Vector3Fs.</param>
		public IntIntIntVector3FArrayData(int firstInt, int secondInt ,int thirdInt, Vector3F[] vector3FArray)
			: this(firstInt, secondInt, thirdInt)
		{
			// The chained constructor first stores an empty array, which this setter call then
			// replaces. A null argument throws at value.Length.
			Vector3FArray = vector3FArray;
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
		/// Gets and sets the third int.
		/// </summary>
		public int ThirdInt
		{
			get;
			set;
		}


		/// <summary>
		/// Gets and sets the array of vector3Fs.
		/// </summary>
		public Vector3F[] Vector3FArray
		{
			// Returns a fresh copy on every read. Writing into the returned array leaves the
			// stored one unchanged, and each read allocates.
			get 
			{
				Vector3F[] returnVector3Fs = new Vector3F[vector3FArray.Length];
				for(int i=0; i<vector3FArray.Length; i++)
				{
					returnVector3Fs[i] = vector3FArray[i];
				}
				return returnVector3Fs;
			}
			set 
			{
				// Copies the caller's array, so later changes to it do not reach this object.
				vector3FArray = new Vector3F[value.Length];
				for(int i=0; i<value.Length; i++)
				{
					vector3FArray[i] = value[i];					
				}
			}
		}

		public override string ToString()
		{
			string returnString = String.Format("FirstInt: {0}, SecondInt: {1}, ThirdInt: {2}, ", FirstInt, SecondInt, ThirdInt);
			// Vectors are appended with no separator after the trailing ", "; with an empty array
			// the string ends in ", ".
			foreach(Vector3F v in vector3FArray)
			{
				returnString += v.ToString();
			}

			return returnString;
		}
	}
}
