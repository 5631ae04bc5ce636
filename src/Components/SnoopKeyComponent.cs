/*
 * Stores one serialized Unity object reference, exposed through the SnoopKeyImage property.
 */
using UnityEngine;

public class SnoopKeyComponent : MynosComponent
{
	#region fields
	[SerializeField]
	Object snoopKeyImage;
	#endregion
	#region properties
	public Object SnoopKeyImage
	{
		set
		{
			snoopKeyImage = value;
		}
		get
		{
			return snoopKeyImage;
		}
	}
	#endregion
}
