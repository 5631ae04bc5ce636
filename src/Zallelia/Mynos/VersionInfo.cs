using System;

namespace Zallelia.Mynos
{
	/// <summary>
	/// A version number: of the Mynos framework (FrameworkVersion, stored in the files it writes) or of a game.
	/// </summary>
	[Serializable]
	public class VersionInfo
	{
		public int Major { get; set; }

		public int Minor { get; set; }

		public int Build { get; set; }

		public static VersionInfo FrameworkVersion
		{
			// A new instance on each read, so changing the returned one changes no other.
			get { return new VersionInfo { Major = 1, Minor = 0, Build = 0 }; }
		}

		/// <summary>
		/// Always gives the framework version, 1.0.0, whatever this instance holds.
		/// </summary>
		public string GetMynosVersion()
		{
			return FrameworkVersion.ToString();
		}

		public override string ToString()
		{
			return string.Format("{0}.{1}.{2}", this.Major, this.Minor, this.Build);
		}
	}
}
