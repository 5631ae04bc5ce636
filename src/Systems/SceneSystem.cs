/*
 * Keeps the name of the loaded level, passes events to an ActionHistory under that name, and
 * replays a scene's stored events when a level it already knows is loaded again. A ChangeScene
 * action first records entity activation and the transforms of moved entities into the history,
 * then fires SceneEnded. SceneAssetsLoaded starts the asynchronous level load. Unity's
 * OnLevelWasLoaded then updates the scene variable, either registers an unvisited scene or replays
 * its history, and queues SceneChanged. Flags for savegame loading, new game and scene reset
 * suppress recording or that snapshot, and three frame countdowns lowered in UpdateSystem defer
 * clearing the statement filter, replaying history after a savegame load and queuing
 * SceneChangeApplied.
 */
using System;
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Systems.Scene;
using Zallelia.Mynos.Triggers;
using UnityEngine;

/// <summary>	
/// Handles scene and action history, scene changes and screenshots.
/// </summary>
public class SceneSystem : MynosSystem
{
    /// <summary>
    /// Key under which events are recorded and snapshots stored; it is set from
    /// Application.loadedLevelName at init and on every level load.
    /// </summary>
    private string currentScene;
    private GUITexture loadingScreenGUITexture;
    
    /// <summary>
    /// Set by a LoadGame action and cleared on the first update after the following level load.
    /// While it is set, OnEvent records nothing, OnChangeScene takes no snapshot and history replay
    /// is delayed.
    /// </summary>
    private bool isLoadingSavegame = false;
    /// <summary>
    /// Set by StartNewGame and cleared at the start of OnLevelWasLoaded, so recording resumes with
    /// the first scene loaded afterwards.
    /// </summary>
    private bool isStartingNewGame = false;
    /// <summary>
    /// Marks a ChangeScene that OnResetScene queued for the current scene, so OnChangeScene skips
    /// the snapshot and does not refill the history it just removed.
    /// </summary>
    private bool isResettingScene = false;
    
    /// <summary>
    /// Frame countdowns where zero means idle: UpdateSystem lowers each by one and acts when it
    /// reaches zero, so a value of 2 acts on the second update.
    /// </summary>
    private int counterToResetFilter = 0;
    private int counterToLoadSceneHistory = 0;
    private int counterToApplySceneChange = 0;

    public string CurrentScene { get { return currentScene; } private set { currentScene = value; } }
    
    public int VisitedScenes { get { return actionHistory.SceneCount; } }

    private ActionHistory actionHistory = new ActionHistory();
    /// <summary>
    /// Replacing the history discards everything recorded so far; OnStartNewGame does this with an
    /// empty one.
    /// </summary>
    public ActionHistory ActionHistory { get { return actionHistory; } set { actionHistory = value; } }

    // *** SYSTEMS FUNCTIONS ***
    public override void InitSystem(Zallelia.Mynos.IGame game)
    {
        base.InitSystem(game);

        game.EventManager.RegisterListener(MynosActionType.ChangeScene, OnChangeScene);
        game.EventManager.RegisterListener(MynosEventType.SceneAssetsLoaded, OnSceneAssetsLoaded);
        
        game.EventManager.RegisterListener(MynosActionType.LoadGame, OnLoadGame);
        game.EventManager.RegisterListener(MynosActionType.StartNewGame, OnStartNewGame);
        
        game.EventManager.RegisterListener(MynosActionType.ResetScene, OnResetScene);
        // Registered without a type, this handler is the one that passes events into the history.
        game.EventManager.RegisterListener(OnEvent);

        // The scene active at start-up gets a history entry right away, as OnLevelWasLoaded does
        // for a new scene.
        CurrentScene = Application.loadedLevelName;
        actionHistory.AddScene(CurrentScene);
        // VariableSystem may not exist yet at init; the scene variable is then first set by the
        // SetString action that OnLevelWasLoaded queues.
        if (Game.VariableSystem != null)
        {
            Game.VariableSystem.SetStringValue(ReservedVariable.CurrentScene.ToString(), CurrentScene);
        }
    }

    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);
        
        if (counterToResetFilter > 0)
        {
            counterToResetFilter--;
            // OnLevelWasLoaded sets this counter to 1, so the filter installed for a savegame load
            // stays for exactly one update. When the counter runs out without a savegame load,
            // nothing is cleared.
            if (isLoadingSavegame && counterToResetFilter == 0)
            {
                StatementExecutor.SetFilter(null);
                isLoadingSavegame = false;
            }
        }

        if (counterToLoadSceneHistory > 0)
        {
            counterToLoadSceneHistory--;
            if (counterToLoadSceneHistory == 0)
            {
                // The scene name is read again at this point rather than taken from
                // OnLevelWasLoaded.
                LoadSceneHistory(Application.loadedLevelName);
            }
        }
        
        // Break inventory/scene change deadlock, probably cause by frame update clash
        if (counterToApplySceneChange > 0)
        {
            counterToApplySceneChange--;
            if (counterToApplySceneChange == 0)
            {
                // Queued two updates after the level load, carrying the scene name current at that
                // moment.
                Game.EventManager.QueueEvent(MynosEventType.SceneChangeApplied, currentScene, "SceneSystem.UpdateSystem");
            }
        }
    }

    /// <summary>
    /// Checks if the given scene was visited previously.
    /// </summary>
    /// <param name="scene">scene name</param>
    /// <returns>true if scene was visited else false</returns>
    /// <exception cref="ArgumentNullException">if param scene is null</exception>
    public bool SceneVisited(string scene)
    {
        if ( scene == null ) { throw new ArgumentNullException("scene", "Passed scene name must not be null."); }

        return actionHistory.HasScene(scene);
    }

    /// <summary>
    /// Creates history for moved characters when leaving scene. 
    /// </summary>
    public void SaveMovedCharacterPositions()
    {
        // First pass: record each entity's active state as ActivateEntity or DeactivateEntity,
        // skipping missing entities and those holding a MenuMediator or InventoryMediator
        // component.
        foreach (int entityId in Game.EntitySystem.EntityIds)
        {
            GameObject entity = Game.EntitySystem.GetEntity(entityId);
            if (entity == null)
            {
                continue;
            }
            if (entity.GetComponent<MenuMediator>() != null)
            {
                continue;
            }
            if (entity.GetComponent<InventoryMediator>() != null)
            {
                continue;
            }

            MynosActionType type = MynosActionType.ActivateEntity;
            if (!entity.activeSelf)
            {
                type = MynosActionType.DeactivateEntity;
            }
            MynosEvent appearDisappearHistory = new MynosEvent(type, entityId);
            appearDisappearHistory.EventSource = "SceneSystem.SaveMovedCharacterPositions";
            ActionHistory.AddAction(CurrentScene, appearDisappearHistory);
            Debug.Log(appearDisappearHistory.ToString());
        }

        // Second pass: only the entities the movement system reports as moved get position and
        // rotation entries.
        List<int> movedEntities = Game.SystemManager.GetSystemDerivedFrom<IMovementSystem>().MovedEntities();
        Debug.Log("Moced entity count: " + movedEntities.Count);
        foreach (int entityId in movedEntities)
        {
            Debug.LogWarning("Moved entity: " + entityId);
            GameObject entity = Game.EntitySystem.GetEntity(entityId);
            if (entity == null)
            {
                continue;
            }
            // The stored events carry the id from the entity's EntityComponent, not the id from
            // the movement system's list.
            int realEntityId = entity.GetComponent<EntityComponent>().EntityId;
            
            Vector3 pos = entity.transform.position;
            Vector3 euler = entity.transform.rotation.eulerAngles;

            InScene3DPropCorrection inScene3DPropCorrection = entity.GetComponent<InScene3DPropCorrection>();
            // An enabled InScene3DPropCorrection supplies its base position in place of the
            // transform position; the rotation still comes from the transform.
            if (inScene3DPropCorrection != null && inScene3DPropCorrection.enabled)
            {
                pos = new Vector3(inScene3DPropCorrection.GetBasePosition().x, inScene3DPropCorrection.GetBasePosition().y, inScene3DPropCorrection.GetBasePosition().z);
            }

            IntVector3FData posHistoryEventData = new IntVector3FData();
            posHistoryEventData.Int = realEntityId;
            posHistoryEventData.Vector3F = new Zallelia.Mynos.Math.Vector3F(pos.x, pos.y, pos.z);
            MynosEvent posHistory = new MynosEvent(MynosActionType.SetPosition, posHistoryEventData);
            posHistory.EventSource = "SceneSystem.SaveMovedCharacterPositions";
            ActionHistory.AddAction(CurrentScene, posHistory);
            Debug.Log(posHistory.ToString());

            IntVector3FData rotHistoryEventData = new IntVector3FData();
            rotHistoryEventData.Int = realEntityId;
            // Unity reports Euler angles in degrees, each from 0 to 360.
            rotHistoryEventData.Vector3F = new Zallelia.Mynos.Math.Vector3F(euler.x, euler.y, euler.z);
            MynosEvent rotHistory = new MynosEvent(MynosActionType.SetRotation, rotHistoryEventData);
            rotHistory.EventSource = "SceneSystem.SaveMovedCharacterPositions";
            ActionHistory.AddAction(CurrentScene, rotHistory);
            Debug.Log(rotHistory.ToString());
        }
    }
    
    public void OnLevelWasLoaded(int level)
    {
        isStartingNewGame = false;
        string scene = Application.loadedLevelName;
        // Visited status is taken before the scene is added further down, so it reflects earlier
        // visits only.
        bool sceneVisited = SceneVisited(scene);
        
        CurrentScene = scene;  // is used by OnChangeScene handler to save history for moved characters

        // Reset variable for camera
        if (Game != null)
        {
            // Any running dialogue is ended synchronously before the new scene's events are
            // queued.
            Game.EventManager.FireImmediately(MynosActionType.EndCurrentDialogue, null, "SceneSystem.OnLevelWasLoaded");
            SetStringActionData eventData = new SetStringActionData();
            eventData.VariableName = ReservedVariable.CurrentScene.ToString(); 
            eventData.VariableValue = CurrentScene;
            Game.EventManager.QueueEvent(MynosActionType.SetString, eventData, "SceneSystem.OnLevelWasLoaded");
                    
            // GameLoaded becomes true after a savegame load and is set back to false on the next
            // ordinary load. Example: load a save (true), change scene (was true, now false),
            // change again (already false, skipped).
            if (isLoadingSavegame || Game.VariableSystem.GetBoolValue(ReservedVariable.GameLoaded.ToString()))
            {
                SetBoolActionData eventSetCameraPosition = new SetBoolActionData();
                eventSetCameraPosition.VariableName = ReservedVariable.GameLoaded.ToString();
                eventSetCameraPosition.VariableValue = isLoadingSavegame;
                Game.EventManager.QueueEvent(MynosActionType.SetBool, eventSetCameraPosition, "SceneSystem.OnLevelWasLoaded");
            }
        }

        // Replay happens a few frames after. Players can not save in those frames.
        if (isLoadingSavegame)
        {
            StatementExecutor.SetFilter(new AlcatrazTriggerOnLoadFilter());
            counterToResetFilter = 1;

            // Each load queues exactly one SceneChanged: this one during a savegame load, and the
            // one further down otherwise.
            MynosEvent sceneLoadLoad = new MynosEvent(MynosEventType.SceneChanged, scene);
            sceneLoadLoad.EventSource = "SceneSystem.OnLevelWasLoaded (loading)";
            Game.EventManager.QueueEvent(sceneLoadLoad);
        }

        Game.EntitySystem.FindComponents();
        
        // A new scene only gets an empty history entry; nothing is replayed and no
        // SceneHistoryApplied is queued.
        if (sceneVisited == false)
        {
            Game.LogSystem.Info(string.Format("Setting up new scene history for {0}.", scene));
            actionHistory.AddScene(scene);
        }
        else
        {
            // During a savegame load the filter counter is 1 and this counter 2, so the filter is
            // cleared on the first update and the history is replayed on the second.
            if (isLoadingSavegame)
            {
                // HACK: Replay scene history a couple of frames too late because filter needs to stay to prevent history from saving in current scene
                counterToLoadSceneHistory = 2;
            }
            else
            {
                // Outside a savegame load, the stored events are queued right away.
                LoadSceneHistory(scene);
            }
        }

        if (!isLoadingSavegame && Game != null)
        {
            // Fires Alcatraz events
            MynosEvent load = new MynosEvent(MynosEventType.SceneChanged, scene);
            load.EventSource = "SceneSystem.OnLevelWasLoaded (normal)";
            Game.EventManager.QueueEvent(load);
            
            // EnteredSceneFirstTime follows SceneChanged only for scenes with no earlier visit,
            // and never during a savegame load.
            if (!sceneVisited)
            {
                Game.EventManager.QueueEvent(new MynosEvent(MynosEventType.EnteredSceneFirstTime, scene));
            }
        }
        
        // Break inventory/scene change deadlock, probably cause by frame update clash
        counterToApplySceneChange = 2;
    }

    /// <summary>
    /// Processes action history for given scene.
    /// </summary>
    /// <param name="scene">scene name whose history should be replayed</param>
    private void LoadSceneHistory(string scene)
    {
        Game.LogSystem.Info(string.Format("Processing scene history for {0}.", scene));

        // SceneHistoryApplied is queued after the replayed events, even when the scene has no
        // history.
        if (actionHistory.HasScene(scene))
        {
            foreach (MynosEvent e in actionHistory.SceneActions(scene))
            {
                // The stored event objects themselves get the new EventSource before being queued
                // again.
                e.EventSource = "SceneSystem.LoadSceneHistory";
                Game.EventManager.QueueEvent(e);
            }
        }
        
        Game.EventManager.QueueEvent(MynosEventType.SceneHistoryApplied, null, "SceneSystem.LoadSceneHistory");
    }

    // *** EVENT HANDLING ***
    private void OnChangeScene(MynosEvent e)
    {
        // Only an ordinary scene change snapshots the scene being left; in every other case the
        // reset flag is consumed here.
        if (!isResettingScene&& !isLoadingSavegame && !isStartingNewGame)
        {
            SaveMovedCharacterPositions();
        }
        else
        {
            isResettingScene = false;
        }
        // SceneEnded is fired immediately, after any snapshot has been written.
        Game.EventManager.FireImmediately(MynosEventType.SceneEnded, null, "SceneSystem.ChangeScene");
    }

    private void OnSceneAssetsLoaded(MynosEvent e)
    {
        // EventData must be the scene name as a string; a null name makes ChangeScene throw.
        ChangeScene((string)e.EventData);
    }

    private void OnLoadGame(MynosEvent e)
    {
        isLoadingSavegame = true;
    }

    private void OnStartNewGame(MynosEvent e)
    {
        isStartingNewGame = true;
        // Replacing the history drops every scene's recorded events, and recording stays off until
        // the next level load clears isStartingNewGame.
        ActionHistory = new ActionHistory();
        Game.EventManager.QueueEvent(MynosEventType.NewGameStarted, null);
    }

    private void OnResetScene(MynosEvent e)
    {
        string sceneName = (string) e.EventData;
        // EventData must be a non-null string; an empty string means the current scene.
        if (sceneName.Equals(string.Empty))
        {
            sceneName = currentScene;
        }

        // Delete action history of the scene
        if (ActionHistory.SerializedActionHistory.ContainsKey(sceneName))
        {
            ActionHistory.SerializedActionHistory.Remove(sceneName);
        }
        
        // Only a reset of the current scene reloads it, through a queued ChangeScene; any other
        // scene just loses its stored entry.
        if (sceneName.Equals(currentScene))
        {
            isResettingScene = true;
            Game.EventManager.QueueEvent(MynosActionType.ChangeScene, currentScene);
        }
    }
    
    private void OnEvent(MynosEvent e)
    {
        // Recording pauses during savegame loads and new-game starts.
        if (!isLoadingSavegame && !isStartingNewGame)
        {
            actionHistory.AddAction(currentScene, e);
        }
    }

    // *** LOCAL FUNCTIONS ***
    private void ChangeScene(string scene)
    {
        if ( scene == null )
        {
            throw new ArgumentNullException("scene", "Passed scene name must not be null.");
        }

        // The load is asynchronous; OnLevelWasLoaded runs once Unity has finished it.
        Application.LoadLevelAsync(scene);
    }

    private void ShowLoadingScreen()
    {
        // The GUITexture is created once and reused; without a loading-screen texture, nothing is
        // shown.
        if (loadingScreenGUITexture == null)
        {
            if (Game.LoadingScreenTexture == null)
            {
                return;
            }

            loadingScreenGUITexture = gameObject.AddComponent<GUITexture>();
            loadingScreenGUITexture.texture = Game.LoadingScreenTexture;
            // A GUITexture is placed by its transform position in viewport space, so (0.5, 0.5)
            // centres it; this moves the object that hosts the system.
            this.transform.position = new Vector3(0.5f, 0.5f, 0.0f);
        }

        loadingScreenGUITexture.enabled = true;
    }

    private void HideLoadingScreen()
    {
        // Hiding only disables the component, so a later ShowLoadingScreen reuses it.
        if (loadingScreenGUITexture != null)
        {
            loadingScreenGUITexture.enabled = false;
        }
    }
}
