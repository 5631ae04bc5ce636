/*
 * Hides this object's MeshRenderer in Start when Visible is false, so a MeshRenderer must be
 * attached then.
 */
using UnityEngine;

public class WalkToPointComponent : MynosComponent
{
	#region fields
	[SerializeField]
	bool visible;
	#endregion
	#region properties
	public bool Visible
	{
		set
		{
			visible = value;
		}
		get
		{
			return visible;
		}
	}
	#endregion
	#region methods
	public void Start()
	{
		if (!visible)
		{
			GetComponent<MeshRenderer>().enabled = false;
		}
	}
	#endregion
}
