using UnityEngine;

/// <summary>
/// The cursor action a hotspot offers; CursorSystem loads one cursor texture per member name.
/// Use and View are also the actions of local items, whose cursors are looked up by the same names.
/// </summary>
public enum HotspotActionType
{
	/// <summary>
	/// Member names double as cursor texture names, so renaming a member breaks its cursor lookup.
	/// </summary>
	Select,
	Use,
	View
}

/// <summary>
/// A clickable spot of the scene: where the character walks to, whether it can be reached, and its cursor.
/// </summary>
public class HotspotComponent : MynosComponent
{
	public WalkToPointComponent WalkToPoint;
	public bool ReachAbleHotspot = true;
	public bool AutomaticRotateOnHotspotReached;
	public HotspotActionType Action;
	public Object OptionalHoverTexture;
	public Object OptionalSecondaryHoverTexture;
	public bool AlwaysDrawSingleClickCuror;

	public bool HasWalkToPoint()
	{
		return WalkToPoint != null;
	}
}
