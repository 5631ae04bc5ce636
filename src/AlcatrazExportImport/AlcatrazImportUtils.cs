using UnityEngine;
using System.Globalization;
using System.Xml;

/// <summary>
/// Utils (static) helping while import process.
/// </summary>
public class AlcatrazImportUtils {

	/// <summary>
	/// Reads the color from a xml node.
	/// </summary>
	/// <returns>
	/// The color.
	/// </returns>
	/// <param name='node'>
	/// xml node.
	/// </param>
	public static Color ReadColorFromNode(XmlNode node) {
		// Expects four comma-separated floats in invariant culture, e.g. "1,0.5,0,1". Fewer parts
		// throw IndexOutOfRangeException, and non-numbers throw FormatException.
		string rawRgba = node.InnerText;
		rawRgba.Replace(" ", string.Empty);
		string[] rgbaAsStringArray = rawRgba.Split(',');
		float r = float.Parse(rgbaAsStringArray[0], CultureInfo.InvariantCulture);
		float g = float.Parse(rgbaAsStringArray[1], CultureInfo.InvariantCulture);
		float b = float.Parse(rgbaAsStringArray[2], CultureInfo.InvariantCulture);
		float a = float.Parse(rgbaAsStringArray[3], CultureInfo.InvariantCulture);

		return new Color(r, g, b, a);
	}

	/// <summary>
	/// Reads the vec3 from a xml node.
	/// </summary>
	/// <returns>
	/// The vec3.
	/// </returns>
	/// <param name='node'>
	/// Node.
	/// </param>
	public static Vector3 ReadVec3FromNode(XmlNode node) {
		string vecAsString = node.InnerText;
		vecAsString.Replace(" ", string.Empty);
		// Expects x,y,z, e.g. "0,1.5,-2". Parts after the third are ignored.
		string[] vecAsStringArray = vecAsString.Split(',');
		return new Vector3() {
			x = float.Parse(vecAsStringArray[0], CultureInfo.InvariantCulture),
			y = float.Parse(vecAsStringArray[1], CultureInfo.InvariantCulture),
			z = float.Parse(vecAsStringArray[2], CultureInfo.InvariantCulture)
		};
	}
}
