using UnityEngine;
using Zallelia.Mynos;

/// <summary>
/// An item lying in the scene: where the character walks to, whether it can be reached, and its cursor.
/// </summary>
public class LocalItemComponent : MynosComponent
{
	public WalkToPointComponent WalkToPoint;
	public bool ReachAbleLocalItem = true;
	public bool AutomaticRotateOnItemReached;
	public LocalItemActionType Action;
	public Object OptionalHoverTexture;

	/// <summary>
	/// False while WalkToPoint is unassigned; the item then has no point to walk to.
	/// </summary>
	public bool HasWalkToPoint()
	{
		return WalkToPoint != null;
	}
}
