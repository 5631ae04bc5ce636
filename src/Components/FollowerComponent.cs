/// <summary>
/// An entity that follows its persecutee on the nav mesh, keeping between the minimum and the maximum distance.
/// </summary>
public class FollowerComponent : MynosComponent
{
	/// <summary>
	/// Null means nobody to follow; HasPersecutee checks this.
	/// </summary>
	public EntityComponent Persecutee;
	public float MinimumDistance = 1f;
	public float MaximumDistance = 3f;
	public float RecentlyMeasuredDistance;
	public bool IsDodging;

	public bool HasPersecutee()
	{
		return Persecutee != null;
	}
}
