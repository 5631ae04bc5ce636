namespace Zallelia.Mynos
{
	/// <summary>
	/// A component of an entity, kept per entity id by a ComponentManager.
	/// </summary>
	public interface IComponent
	{
	}
}
