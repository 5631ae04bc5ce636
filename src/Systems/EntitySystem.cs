using System;
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// This System handles Entities
/// </summary>
public class EntitySystem : MynosSystem
{
    /// <summary>
    /// Dictionary with key ComponentType and Value a ComponentManager of that type
    /// </summary>
    private readonly Dictionary<Type, ComponentManager> componentManagers = new Dictionary<Type, ComponentManager>();
    
    /// <summary>
    /// Dictionary to look up entities by entityId
    /// </summary>
    private readonly Dictionary<int, GameObject> entities = new Dictionary<int, GameObject>();

    /// <summary>
    /// EntitySystem-Constructor
    /// </summary>
    public EntitySystem()
    {
    }

    /// <summary>
    /// Number of present entities
    /// </summary>
    public int EntityCount
    {
        // Counts only entities in the lookup map: those found by FindComponents or added through
        // AddEntity.
        get { return entities.Count; }
    }

    /// <summary>
    /// All known entityIds
    /// </summary>
    public ICollection<int> EntityIds
    {
        // This is a live view of the dictionary keys, so removing an entity (for example through
        // DestroyEntity) while enumerating it throws.
        get { return entities.Keys; }
    }

    /// <summary>
    /// Initialises this system and registers for all needed events
    /// </summary>
    /// <param name="game"> Game to refer to</param>
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        // Must run after base.InitSystem, because FindComponents logs through Game. It also
        // discards any entities or managers known before.
        FindComponents();

        Game.EventManager.RegisterListener(MynosActionType.DestroyEntity, OnDestroyEntity);

        Game.EventManager.RegisterListener(MynosActionType.ActivateEntity, OnActivateEntity);

        Game.EventManager.RegisterListener(MynosActionType.DeactivateEntity, OnDeactivateEntity);

        Game.EventManager.RegisterListener(MynosActionType.ActivateComponent, OnActivateComponent);

        Game.EventManager.RegisterListener(MynosActionType.DeactivateComponent, OnDeactivateComponent);
    }

    /// <summary>
    /// Returns the entity with the given id in the Worldpanel-Hierarchy
    /// </summary>
    /// <param name="id">The id of the entity</param>
    /// <returns>the GameObject</returns>
    public GameObject GetEntity(int id)
    {
        GameObject result;
        if (entities.TryGetValue(id, out result))
        {
            return result;
        }

        // The list is read only to put a readable name into the error message. An unknown id still
        // returns null, with "?" as the name if no entry matches.
        Zallelia.Mynos.Util.MynosIdManager.EntityList list = new Zallelia.Mynos.Util.MynosIdManager.EntityList();
        string name = "?";
        foreach (Zallelia.Mynos.Util.MynosIdManager.EntityData entity in list.Entities)
        {
            if (entity.Id == id)
            {
                name = entity.Name;
                break;
            }
        }

        Game.LogSystem.Error(string.Format("Entity id not found: {0} {1}", id, name));
        return null;
    }

    /// <summary>
    /// Adds the given GameObject as a new entity
    /// </summary>
    /// <param name="entity">The new entity</param>
    public void AddEntity(GameObject entity)
    {
        // The default range gives ids 0 to 9999.
        AddEntity(entity, 0, 10000);
    }

    /// <summary>
    /// Adds the given GameObject as a new entity with the given interval
    /// </summary>
    /// <param name="entity">The new entity</param>
    /// <param name="intervalStart">The start of the interval</param>
    /// <param name="intervalSize">The size of the interval</param>
    public void AddEntity(GameObject entity, int intervalStart, int intervalSize)
    {
        if (entity == null)
        {
            Debug.LogError("Trying to add empty GameObject as entity. (NullReference)");
            return;
        }
        if (entity.GetComponent<EntityComponent>() == null)
        {
            entity.AddComponent<EntityComponent>();
        }

        // Only an Id of zero or below is replaced, so ids set beforehand are kept even if they lie
        // outside the interval.
        if (entity.GetComponent<EntityComponent>().Id <= 0)
            entity.GetComponent<EntityComponent>().Id = GenerateRuntimeID(intervalStart, intervalSize);

        int id = entity.GetComponent<EntityComponent>().EntityId;
        // On a duplicate id the existing entity stays registered and the new GameObject keeps its
        // EntityComponent, but is not tracked.
        if (entities.ContainsKey(id))
        {
            Debug.LogError("Adding the same ID twice: " + id + " " + entity.name);
            return;
        }

        // Only the entity map is updated. Component managers are filled by FindComponents alone.
        entities.Add(id, entity);
    }

    /// <summary>
    /// Generate an entityId
    /// </summary>
    /// <param name="intervallStart">Start of the interval</param>
    /// <param name="intervallSize">Size of the interval</param>
    /// <returns>The new entity Id</returns>
    private int GenerateRuntimeID(int intervallStart, int intervallSize)
    {
        // Returns the lowest free id in [start, start + size). For example, with ids 0 and 1
        // taken, start 0 gives 2. If every id in the range is used, it throws.
        for (int t = intervallStart; t < intervallStart + intervallSize; t++)
        {
            if (!entities.ContainsKey(t))
            {
                return t;
            }
        }
        throw new Exception("Unable to generate entity-id in interval from " + intervallStart + " to " + (intervallStart + intervallSize));
    }

    /// <summary>
    /// Finds all Mynos-Components in Worldpanel and adds each to the Componentmanager of its type, after clearing all previously known components and entities
    /// </summary>
    public void FindComponents()
    {
        // Entities added at runtime that are not found again by the scan are dropped here.
        componentManagers.Clear();
        entities.Clear();

        // FindObjectsOfType does not return inactive objects, so components on disabled
        // GameObjects get no manager entry.
        MynosComponent[] components = FindObjectsOfType(typeof(MynosComponent)) as MynosComponent[];
        foreach (MynosComponent component in components)
        {
            ComponentManager manager;
            // create a manager for this type of component, if none exists
            if (!componentManagers.TryGetValue(component.GetType(), out manager))
            {
                manager = new ComponentManager();
                componentManagers.Add(component.GetType(), manager);
            }

            // A duplicate id is logged and skipped instead of aborting the scan. If the manager
            // accepted the component but the entity map rejects it, the component stays in the
            // manager.
            try
            {
                manager.AddComponent(component.EntityId, component);
                if (component is EntityComponent)
                {
                    entities.Add(component.EntityId, component.gameObject);
                }
            }
            catch (ArgumentException e)
            {
                string error = string.Format("Error adding {0} to {1}: {2}", component.GetType(),
                    component.gameObject.name, e.Message);
                // Falls back to the Unity console while no LogSystem is available.
                if (Game.LogSystem != null)
                {
                    Game.LogSystem.Error(error);
                }
                else
                {
                    Debug.LogError(error);
                }
            }
        }
    }

    /// <summary>
    /// Returns the MynosComponent of the given Type of the given Entity-Id
    /// </summary>
    /// <param name="entityId">The corresponding entity id</param>
    /// <param name="componentType">Componentclass of the wanted component (e.g. TriggerComponent of the WalkingComponent)</param>
    /// <returns>The component</returns>
    public IComponent GetMynosComponent(int entityId, Type componentType)
    {
        if (componentType == null)
        {
            throw new ArgumentNullException("componentType");
        }

        ComponentManager manager;
        // An unknown type returns null; a null type throws.
        if (componentManagers.TryGetValue(componentType, out manager))
        {
            return manager.GetComponent(entityId);
        }
        return null;
    }

    /// <summary>
    /// Returns the MynosComponent related to the given id entityId with the generic type T
    /// </summary>
    /// <typeparam name="T">Any MynosComponent</typeparam>
    /// <param name="entityId">The corresponding entity id</param>
    /// <returns>The component</returns>
    public T GetMynosComponent<T>(int entityId) where T : IComponent
    {
        // Gives null (for reference types) when no manager exists for exactly T.
        return (T)GetMynosComponent(entityId, typeof(T));
    }

    /// <summary>
    /// Returns a list of all entities that are actually loaded in the scene.
    /// </summary>
    /// <returns>The entities</returns>
    public List<GameObject> GetCurrentSceneEntities()
    {
        List<GameObject> objectsInScene = new List<GameObject>();

        Object[] allObjects = FindSceneObjectsOfType(typeof(GameObject));
        foreach (Object o in allObjects)
        {
            // Unity's null check also skips objects that were already destroyed.
            if (o != null)
            {
                GameObject go = o as GameObject;
                if (go.GetComponent<EntityComponent>() != null)
                {
                    objectsInScene.Add(o as GameObject);
                }
            }
        }
        return objectsInScene;
    }
    
    #region EventHandling

    /// <summary>
    /// Destorys an entity
    /// </summary>
    /// <param name="e">The Event with the entity id</param>
    private void OnDestroyEntity(MynosEvent e)
    {
        // EventData must be a boxed int entity id, otherwise the cast throws.
        DestroyEntity((int)e.EventData);
    }

    /// <summary>
    /// Activates an entity
    /// </summary>
    /// <param name="e">The Event with the entity id</param>
    private void OnActivateEntity(MynosEvent e)
    {
        SetEntityActive((int)e.EventData, true);
    }

    /// <summary>
    /// Deactivates an entity
    /// </summary>
    /// <param name="e">The Event with the entity id</param>
    private void OnDeactivateEntity(MynosEvent e)
    {
        SetEntityActive((int)e.EventData, false);
    }

    /// <summary>
    /// Activates a component
    /// </summary>
    /// <param name="e">The Event with the classname and entity id</param>
    private void OnActivateComponent(MynosEvent e)
    {
        // VariableName holds the component type name and VariableValue the entity id.
        SetIntActionData data = (SetIntActionData)e.EventData;
        ActivateComponent(data, true);
    }

    /// <summary>
    /// Deactivates a component
    /// </summary>
    /// <param name="e">The Event with the classname and entity id</param>
    private void OnDeactivateComponent(MynosEvent e)
    {
        SetIntActionData data = (SetIntActionData)e.EventData;
        ActivateComponent(data, false);
    }
    #endregion

    #region Privates

    /// <summary>
    /// Activates/deactivates a component
    /// </summary>
    /// <param name="data">The data of the component to handle</param>
    /// <param name="activate">True or false</param>
    private void ActivateComponent(SetIntActionData data, bool activate)
    {
        bool componentChanged = false;
        GameObject entity = GetEntity(data.VariableValue);
        if (entity == null)
        {
            return;
        }
        var behaviour = entity.GetComponent(data.VariableName) as Behaviour;
        if (behaviour == null)
        {
            // Colliders are not Behaviours, so they need their own lookup to reach their enabled
            // flag.
            Collider collider = entity.GetComponent(data.VariableName) as Collider;
            if (collider == null)
            {
                Debug.LogError("The given component may not be found: " + data.VariableName + " at " + data.VariableValue);
                    return;
                }
                collider.enabled = activate;
                componentChanged = true;
            }
            else
            {
                behaviour.enabled = activate;
                componentChanged = true;
            }
        
        
            // The event is queued even if the component was already in the requested state.
            if (componentChanged)
            {
                if (activate)
                {
                    Game.EventManager.QueueEvent(new MynosEvent(MynosEventType.ComponentActivated, data));
                }
                else
                {
                    Game.EventManager.QueueEvent(new MynosEvent(MynosEventType.ComponentDeactivated, data));
                }
            }
    }

    /// <summary>
    /// Destroys an entity
    /// </summary>
    /// <param name="entityId">The corresponding entity id</param>
    private void DestroyEntity(int entityId)
    {
        GameObject entity = GetEntity(entityId);

        // Fired before any removal so that listeners can still look up the entity and its
        // components.
        Game.EventManager.FireImmediately(new MynosEvent(MynosEventType.EntityDestroyed, entityId));

        // Every manager is asked, because which component types an entity has is not tracked.
        foreach (ComponentManager manager in componentManagers.Values)
        {
            manager.RemoveComponent(entityId);
        }
        entities.Remove(entityId);
        // Unity's Destroy takes effect at the end of the frame, not immediately.
        Destroy(entity);
    }

    /// <summary>
    /// Activates/deactivates an entity
    /// </summary>
    /// <param name="id">The correspoinding entity id</param>
    /// <param name="active">True or false</param>
    private void SetEntityActive(int id, bool active)
    {
        GameObject entity = GetEntity(id);

        if (entity == null)
        {
            Debug.LogError("Trying to (de)activate unavailable entity: " + id);
            return;
        }

        // Judged by activeInHierarchy. When nothing changes, no event is queued.
        if (active == entity.activeInHierarchy)
            return;

        entity.SetActive(active);

        if (active)
        {
            Game.EventManager.QueueEvent(new MynosEvent(MynosEventType.EntityActivated, id));
        }
        else
        {
            Game.EventManager.QueueEvent(new MynosEvent(MynosEventType.EntityDeactivated, id));
        }
    }
    #endregion
}
