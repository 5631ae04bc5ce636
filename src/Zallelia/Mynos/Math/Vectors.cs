using System;
using System.Globalization;

namespace Zallelia.Mynos.Math
{
	/// <summary>
	/// A position or direction in the event data, free of the engine's own vector types.
	/// </summary>
	[Serializable]
	public struct Vector3F
	{
		public Vector3F(float x, float y, float z) : this()
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}

		public float X { get; set; }

		public float Y { get; set; }

		public float Z { get; set; }

		public static Vector3F operator +(Vector3F a, Vector3F b)
		{
			return new Vector3F(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", this.X, this.Y, this.Z);
		}
	}

	[Serializable]
	public struct Vector2F
	{
		public Vector2F(float x, float y) : this()
		{
			this.X = x;
			this.Y = y;
		}

		public float X { get; set; }

		public float Y { get; set; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", this.X, this.Y);
		}
	}
}
