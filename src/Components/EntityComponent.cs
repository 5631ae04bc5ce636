/// <summary>
/// Makes its game object an entity: the entity id is the component's own Id.
/// </summary>
public class EntityComponent : MynosComponent
{
	/// <summary>
	/// Id and EntityId are therefore the same value.
	/// </summary>
	public override int EntityId
	{
		get
		{
			return Id;
		}
	}
}
