/*
 * Manages objectives as prefab instances placed under one persistent root object named
 * "Objectives", either directly or under another objective's object. Each instance is registered
 * as an entity and kept across scene loads by a DontDestroyComponent. currentObjectives maps each
 * entity id to the parent id and prefab name needed to rebuild the object. Events add, remove,
 * mark done and show or hide objectives. After a savegame loads, the old root is destroyed and the
 * objects are re-instantiated from the stored entries, top-level ones before children.
 */
using UnityEngine;

using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.Util;

/// <summary>
/// This System triggers the behaviour of objectives and is
/// responsible for their lifetime management.
/// </summary>
public class ObjectiveSystem : MynosSystem
{
    private GameObject masterObjective = null;
    /// <summary>
    /// Keyed by entity id. A ParentID of -1 marks a top-level objective when a savegame is rebuilt.
    /// </summary>
    private SerializableDictionary<int, ObjectiveData> currentObjectives = new SerializableDictionary<int, ObjectiveData>();

    public ObjectiveSystem()
    {
    }

    /// <summary>
    /// The setter replaces the whole map; OnSavegameLoaded rebuilds objects from whatever entries
    /// it holds at that point.
    /// </summary>
    public SerializableDictionary<int, ObjectiveData> CurrentObjectives
    {
        get { return currentObjectives; }
        set { currentObjectives = value; }
    }

    public override void InitSystem(Zallelia.Mynos.IGame game)
    {
        base.InitSystem(game);
        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.AddObjective, OnAddObjective);
        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.RemoveObjective, OnRemoveObjective);
        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.SetObjectiveDone, OnSetObjectiveDone);
        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.ShowObjectives, OnShowObjectives);
		Game.EventManager.RegisterListener(Zallelia.Mynos.MynosEventType.SavegameLoaded, OnSavegameLoaded);

        FindMasterObjective();
    }

    /// <summary>
    /// Called at init and after a savegame load. The root found or created here becomes the parent
    /// of every top-level objective.
    /// </summary>
    private void FindMasterObjective() {
        //Search the Master-Objective-Object to attach the Objectives
        masterObjective = GameObject.Find("Objectives");

        //If there is no MasterObject an new one is created.
        if (masterObjective == null)
        {
            masterObjective = new GameObject();
            masterObjective.name = "Objectives";
            masterObjective.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
            masterObjective.AddComponent<EntityComponent>();
            masterObjective.GetComponent<EntityComponent>().Id = 555555555;
        }

        //The Master-Objective ist attached als on DontDestroyOnLoad-Object
        if (masterObjective.GetComponent<DontDestroyComponent>() == null)
        {
            masterObjective.AddComponent<DontDestroyComponent>();
            masterObjective.GetComponent<DontDestroyComponent>().Id = 555555556;
        }
    }

    private void OnAddObjective(Zallelia.Mynos.MynosEvent e)
    {
        string prefabName = e.EventData as string;

        AddObjective(prefabName);
    }

    private void OnRemoveObjective(Zallelia.Mynos.MynosEvent e)
    {
        int objectiveID = (int)e.EventData;
        RemoveObjective(objectiveID);
    }

    private void OnSetObjectiveDone(Zallelia.Mynos.MynosEvent e)
    {
        IntBoolData data = e.EventData as IntBoolData;

        int objectiveID = data.Int;

        // Only tracked objectives with a non-null entry can be marked; the flag is set on the
        // object's ObjectiveComponent.
        if (currentObjectives.ContainsKey(objectiveID) && currentObjectives[objectiveID] != null)
        {
            GameObject objective = Game.EntitySystem.GetEntity(objectiveID);
            objective.GetComponent<ObjectiveComponent>().IsDone = data.Bool;
        }
        else
        {
            Debug.LogError("Not able to set objective status, objective not found: " + objectiveID);
        }
    }

    private void OnShowObjectives(Zallelia.Mynos.MynosEvent e)
    {
        // The event data is a bool; deactivating the root hides every objective object beneath it.
        masterObjective.SetActive((bool)e.EventData);
    }

	private void OnSavegameLoaded(Zallelia.Mynos.MynosEvent e)
	{
        //Unload the old objectives
        if (masterObjective != null)
        {
            masterObjective.name = "OldObjectives";
            // The old root and the objects beneath it are destroyed at once, and the entity system
            // rescans components before a new root is looked for.
            UnityEngine.GameObject.DestroyImmediate(masterObjective);
            masterObjective = null;
            Game.EntitySystem.FindComponents();
        }

        FindMasterObjective();
        
        //create new parents
        foreach (int ID in currentObjectives.Dictionary.Keys)
        {
            // Top-level entries are rebuilt first, so that parents exist when children are
            // attached in the second pass.
            if (currentObjectives[ID].ParentID == -1)
            {
                GameObject currentObjectivePrefab = Resources.Load(currentObjectives[ID].PrefabName) as GameObject;
                CreateObjectiveObject(currentObjectivePrefab, currentObjectives[ID].ParentID);
            }
        }
        //create new children
        foreach (int ID in currentObjectives.Dictionary.Keys)
        {
            // Children are attached under the entity currently registered under their stored
            // parent id. When that id is not tracked, CreateObjectiveObject returns null.
            if (currentObjectives[ID].ParentID != -1)
            {
                GameObject currentObjectivePrefab = Resources.Load(currentObjectives[ID].PrefabName) as GameObject;
                CreateObjectiveObject(currentObjectivePrefab, currentObjectives[ID].ParentID);
            }
        }
	}

    private void AddObjective(string prefabName)
    {
        GameObject objectivePrefab = Resources.Load(prefabName) as GameObject;

        if (objectivePrefab == null)
        {
            Debug.LogError("Not able to add objective, prefab does not exist: " + prefabName);
            return;
        }

        // The prefab's ObjectiveComponent decides where the new object is placed.
        int parentId = objectivePrefab.GetComponent<ObjectiveComponent>().ParentId;

        GameObject objective = CreateObjectiveObject(objectivePrefab, parentId);

        if (objective == null)
        {
            Debug.LogError("Not able to find parent for this objective: " + objectivePrefab.name + " and parent ID: " + parentId);
            return;
        }

        // The key is the entity id assigned when CreateObjectiveObject registered the object. An
        // entry already stored under that id is removed, destroying its object, before the new one
        // is stored.
        int objectiveId = objective.GetComponent<EntityComponent>().EntityId;
        if (currentObjectives.ContainsKey(objectiveId))
        {
            RemoveObjective(objectiveId);
        }
        currentObjectives.Add(objectiveId, new ObjectiveData(parentId, prefabName));
    }

    private GameObject CreateObjectiveObject(GameObject objectivePrefab, int parentID)
    {
        GameObject objective = Object.Instantiate(objectivePrefab) as GameObject;

        //Attach object to it's parent
        if (parentID >= 0)
        {
            if (currentObjectives.ContainsKey(parentID) && currentObjectives[parentID] != null)
            {
                objective.transform.parent = Game.EntitySystem.GetEntity(parentID).transform;
            }
            else
            {
                return null;
            }
        }
        else //If no parent is defined, there may be only one and the item is attached on top level
        {
            objective.transform.parent = masterObjective.transform;
        }

        //Interact with mynos data
        Game.EntitySystem.AddEntity(objective);
        objective.AddComponent<DontDestroyComponent>();
        // Each objective gets its own DontDestroyComponent with a fresh id from MynosIdManager.
        objective.GetComponent<DontDestroyComponent>().Id = MynosIdManager.RetrieveNextComponentId();

        return objective;
    }

    private void RemoveObjective(int objectiveID)
    {
        // Unknown or null entries are only logged; otherwise the entry is dropped and the object
        // is destroyed.
        if (currentObjectives.ContainsKey(objectiveID) && currentObjectives[objectiveID] != null)
        {
            GameObject objective = Game.EntitySystem.GetEntity(objectiveID);
            currentObjectives.Remove(objectiveID);
            Object.Destroy(objective);
        }
        else
        {
            Debug.LogError("Not able to remove objective, objective can not be found: " + objectiveID);
        }
    }
    
    /// <summary>
    /// Stored for each objective so it can be rebuilt after loading. The empty constructor lets
    /// serializers create instances.
    /// </summary>
    [System.Serializable]
    public class ObjectiveData
    {
        public int ParentID;
        public string PrefabName;

        public ObjectiveData()
        {
        }

        public ObjectiveData(int parentID, string prefabName)
        {
            this.ParentID = parentID;
            this.PrefabName = prefabName;
        }
    }
}
