/*
 * Stores one serialized string, exposed through the Text property.
 */
using UnityEngine;

public class TextComponent : MynosComponent
{
	#region fields
	[SerializeField]
	string text;
	#endregion
	#region properties
	public string Text
	{
		set
		{
			text = value;
		}
		get
		{
			return text;
		}
	}
	#endregion
}
