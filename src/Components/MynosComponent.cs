/*
 * Abstract base for Unity components that keep a serialized numeric id and read their entity id
 * from an EntityComponent on the same GameObject.
 */
using Zallelia.Mynos;
using UnityEngine;

public abstract class MynosComponent : MonoBehaviour, IComponent
{
	[SerializeField]
	int id;

	#region properties
	public int Id
	{
		set
		{
			id = value;
		}
		get
		{
			return id;
		}
	}
	public virtual int EntityId
	{
		get
		{
			EntityComponent thisEntityComponent = GetComponent<EntityComponent>();

			// EntityId throws InvalidOperationException, naming the GameObject, when no
			// EntityComponent is attached, rather than returning a default id.
			if (thisEntityComponent != null)
			{
				return thisEntityComponent.EntityId;
			}

			string message = string.Format("Object \"{0}\" has no entity component attached.", gameObject.name);

			throw new System.InvalidOperationException(message);
		}
	}
	#endregion
}
