namespace Zallelia.Mynos.EventData
{
	using System;

	[Serializable]
	public class EntityIntBoolBoolStringData
	{
		public EntityIntBoolBoolStringData()
		{
			// String starts empty rather than null.
			EntityID = 0;
			Integer = 0;
			FirstBool = false;
			SecondBool = false;
			String = "";
		}

		public int EntityID
		{
			get;
			set;
		}

		public int Integer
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

		public string String
		{
			get;
			set;
		}

		/// <summary>
		/// Serves as a hash function for a <see cref="Zallelia.Mynos.EventData.EntityIntBoolBoolStringData"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode()
		{
			// Only EntityID and Integer feed the hash, so objects differing only in the bools or
			// String collide; this stays consistent with Equals, which compares all five. Example:
			// 3 and 4 give 7, as do 5 and 2. In the default unchecked context a large sum wraps
			// rather than throwing.
			return EntityID + Integer;
		}
		
		/// <summary>
		/// Determines whether the specified object is equal to the current <see cref="Zallelia.Mynos.EventData.EntityIntBoolBoolStringData"/>.
		/// </summary>
		/// <param name="obj">The object to compare with the current <see cref="Zallelia.Mynos.EventData.EntityIntBoolBoolStringData"/>.</param>
		/// <returns><c>true</c> if the specified object is an equal
		/// <see cref="Zallelia.Mynos.EventData.EntityIntBoolBoolStringData"/>; otherwise, <c>false</c>.</returns>
		public override bool Equals(object obj)
		{
			// Null and other types fail this test and fall through to false.
			if (obj is EntityIntBoolBoolStringData)
			{
				EntityIntBoolBoolStringData compareObj = obj as EntityIntBoolBoolStringData;

				// String uses ordinal value equality, so two null strings count as equal.
				if (EntityID == compareObj.EntityID &&
					Integer == compareObj.Integer &&
					FirstBool == compareObj.FirstBool &&
					SecondBool == compareObj.SecondBool &&
					String == compareObj.String)
					return true;                
			}
			
			return false;
		}

		/// <summary>
		/// Overload of function that returns a string representation of this class in a form <c>EntityID: 15, Integer: 15, FirstBool: false, SecondBool: false, String: text</c>.
		/// </summary>
		public override string ToString()
		{
			return string.Format("EntityID: {0}, Integer: {1}, FirstBool: {2}, SecondBool: {3}, String: {4}",
			                     EntityID, Integer, FirstBool, SecondBool, String);
		}
	}
}
