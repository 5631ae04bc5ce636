using System;
using System.IO;

using UnityEngine;

using Zallelia.Mynos;
using Zallelia.Mynos.Systems.Savegames;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;

/// <summary>
/// Saves and loads the game. Every time your game needs to be saved or loaded, register these listeners!
/// </summary>
public class SavegameSystem : MynosSystem
{
    /// <summary>
    /// PlayerPrefs key to store the name of the last saved game.
    /// </summary>
    /// <value>The last savegame name.</value>
    private const string KeyLastSavegame = "LastSavegame";


    /// <summary>
    /// Gets the path to the save games.
    /// </summary>
    /// <value>The path to savegames.</value>
    public static string PathToSavegames
    {
        get
        {
            // The path ends with a slash so save names are appended directly, e.g. "slot1" becomes
            // persistentDataPath + "/Savegames/slot1.myn".
            return Application.persistentDataPath + "/Savegames/";
        }
    }

    /// <summary>
    /// Gets a value indicating whether we are saving encoded.
    /// </summary>
    /// <value><c>true</c> if save encoded; otherwise, <c>false</c>.</value>
    public static bool SaveEncoded
    {
        get
        {
            // Editor runs write plain ".xml" files and player builds write encoded ".myn" files.
            // This flag picks both the file extension and the encoding in SaveGame.
            return !Application.isEditor;
        }
    }

    /// <summary>
    /// Determines if a previously saved game exists.
    /// </summary>
    /// <returns><c>true</c> if a savegame exists; otherwise, <c>false</c>.</returns>
    public bool SavegameExists()
    {
        // Only the PlayerPrefs marker is checked, not the file. A missing key reads as the empty
        // string and counts as no savegame.
        return !PlayerPrefs.GetString(KeyLastSavegame).Equals(string.Empty);
    }

    /// <summary>
    /// Init the listeners and creates folder for storing savegames
    /// </summary>
    /// <param name="game">Mynos game instance.</param>
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        // SaveGame checks again before writing, so the folder is recreated if it is removed while
        // the game runs.
        if (!Directory.Exists(PathToSavegames))
        {
            Directory.CreateDirectory(PathToSavegames);
        }

        game.EventManager.RegisterListener(MynosActionType.SaveGame, OnSaveGame);
        game.EventManager.RegisterListener(MynosActionType.LoadGame, OnLoadGame);
        game.EventManager.RegisterListener(MynosActionType.QuickLoad, OnQuickLoad);
        game.EventManager.RegisterListener(MynosActionType.DeleteSavegame, OnDeleteSavegame);
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.SaveGame is fired.
    /// </summary>
    /// <param name='e'>Event with string, which is the name of the savegame.</param>
    private void OnSaveGame(MynosEvent e)
    {
        // EventData must be a string; any other payload makes the cast throw inside the handler.
        SaveGame((string)e.EventData);
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.LoadGame is fired.
    /// </summary>
    /// <param name='e'>Event with string, which is the name of the savegame.</param>
    private void OnLoadGame(MynosEvent e)
    {
        LoadGame((string)e.EventData);
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.QuickLoad is fired.
    /// </summary>
    /// <param name='e'>Event without data.</param>
    private void OnQuickLoad(MynosEvent e)
    {
    }

    /// <summary>
    /// Called when the action listener for MynosActionType.DeleteSavegame is fired.
    /// </summary>
    /// <param name='e'>Event with string, which is the name of the savegame.</param>
    private void OnDeleteSavegame(MynosEvent e)
    {
        string savegameName = (string)e.EventData;
        string path = PathToSavegames + savegameName + ".xml";
        string encodedPath = PathToSavegames + savegameName + ".myn";
        // Both variants are deleted because the save may have been written in either mode.
        // Deleting a file that is not there does not throw.
        File.Delete(path);
        File.Delete(encodedPath);

        // The save is reported deleted only when neither variant remains on disk.
        if (!File.Exists(path) && !File.Exists(encodedPath))
        {
            // The last-save marker is cleared only if it named this save, so SavegameExists turns
            // false only when the newest save is removed.
            if (savegameName.Equals(PlayerPrefs.GetString(KeyLastSavegame)))
            {
                PlayerPrefs.SetString(KeyLastSavegame, string.Empty);
            }
            Game.EventManager.QueueEvent(MynosEventType.SavegameDeleted, savegameName, "SavegameSystem.OnDeleteSavegame");
        }
        else
        {
            Debug.LogWarning("Not able to delete savegame: " + savegameName);
        }
    }

    /// <summary>
    /// Saves the game.
    /// </summary>
    /// <param name="savegameName">Savegame name.</param>
    private void SaveGame(string savegameName)
    {
        // Every required system is checked before anything is written, so a missing one aborts
        // without producing a partial file.
        DialogueSystem dialogueSystem = Game.SystemManager.GetSystem<DialogueSystem>();
        SceneSystem sceneSystem = Game.SystemManager.GetSystem<SceneSystem>();
        TimerSystem timerSystem = Game.SystemManager.GetSystem<TimerSystem>();
        InventorySystem inventorySystem = Game.SystemManager.GetSystem<InventorySystem>();

        if (Game.VariableSystem == null)
        {
            Game.LogSystem.Fatal("Unable to write savegame. Variable system is unavailable.");
            return;
        }

        if (dialogueSystem == null)
        {
            Game.LogSystem.Fatal("Unable to write savegame. Dialogue system is unavailable.");
            return;
        }

        if (sceneSystem == null)
        {
            Game.LogSystem.Fatal("Unable to write savegame. Scene system is unavailable.");
            return;
        }

        if (timerSystem == null)
        {
            Game.LogSystem.Fatal("Unable to write savegame. Timer system is unavailable.");
            return;
        }

        if (inventorySystem == null)
        {
            Game.LogSystem.Fatal("Unable to write savegame. Inventory system is unavailable.");
            return;
        }

        try
        {
            // This must run before the Savegame is built. It appends active-state, position and
            // rotation actions for the current scene to the ActionHistory that gets stored.
            sceneSystem.SaveMovedCharacterPositions();

            // save current scene to game state
            Game.VariableSystem.VariableTable.SetStringValue(ReservedVariable.CurrentScene.ToString(), sceneSystem.CurrentScene);

            // CurrentScene was just written into VariableTable; LoadGame reads it back from there
            // to pick the scene to open.
            Savegame savegame = new Savegame
            {
                FrameworkVersion        = VersionInfo.FrameworkVersion,
                ActionHistory           = sceneSystem.ActionHistory,
                DialogueVariables       = dialogueSystem.DialogueVariables,
                DialogueOptionStates    = dialogueSystem.OptionStates,
                VariableTable           = Game.VariableSystem.VariableTable,
                Timers                  = timerSystem.Timers,
                PausedTimers            = timerSystem.PausedTimers,
                Inventorys              = inventorySystem.Inventorys,
                CurrentObjectives       = Game.SystemManager.GetSystem<ObjectiveSystem>().CurrentObjectives
            };

            // check if savegame dir exists (and create it if not)
            if (!Directory.Exists(PathToSavegames))
            {
                Directory.CreateDirectory(PathToSavegames);
            }

            // serialize object and write it to savegame file
            XmlPersistence.WriteXmlToFile(PathToSavegames + savegameName + (SaveEncoded ? ".myn" : ".xml"), savegame, SaveEncoded);

            // set last saved game
            PlayerPrefs.SetString(KeyLastSavegame, savegameName);

            // Queued only after the write and the PlayerPrefs update succeed. On an exception the
            // catch runs instead and no GameSaved is sent.
            Game.EventManager.QueueEvent(MynosEventType.GameSaved, savegameName, "SavegameSystem.SaveGame");
        }
        catch (Exception ex)
        {
            // Errors are logged, not rethrown. If the write failed, the last-save marker still
            // names the previous save.
            Game.LogSystem.Fatal("Unable to write savegame. " + ex.ToString());
        }
    }

    /// <summary>
    /// Loads the game.
    /// </summary>
    /// <param name="savegameName">Savegame name.</param>
    private void LoadGame(string savegameName)
    {
        DialogueSystem dialogueSystem = Game.SystemManager.GetSystem<DialogueSystem>();
        SceneSystem sceneSystem = Game.SystemManager.GetSystem<SceneSystem>();
        TimerSystem timerSystem = Game.SystemManager.GetSystem<TimerSystem>();
        InventorySystem inventorySystem = Game.SystemManager.GetSystem<InventorySystem>();

        if (Game.VariableSystem == null)
        {
            Game.LogSystem.Fatal("Unable to load savegame. Variable system is unavailable.");
            return;
        }

        if (dialogueSystem == null)
        {
            Game.LogSystem.Fatal("Unable to load savegame. Dialogue system is unavailable.");
            return;
        }

        if (sceneSystem == null)
        {
            Game.LogSystem.Fatal("Unable to load savegame. Scene system is unavailable.");
            return;
        }

        if (timerSystem == null)
        {
            Game.LogSystem.Fatal("Unable to load savegame. Timer system is unavailable.");
            return;
        }

        if (inventorySystem == null)
        {
            Game.LogSystem.Fatal("Unable to load savegame. Inventory system is unavailable.");
            return;
        }

        try
        {
            // read object from file
            string savegamePath = PathToSavegames + savegameName + ".myn";
            // The encoded file wins when both variants exist; otherwise the ".xml" path is tried.
            if (!File.Exists(savegamePath))
            {
                savegamePath = savegamePath.Replace(".myn", ".xml");
            }
            // Decoding follows the extension actually found, not SaveEncoded, so editor and player
            // builds can read each other's saves.
            Savegame savegame = XmlPersistence.ReadXmlFromFile<Savegame>(savegamePath, savegamePath.EndsWith(".myn"));

            try
            {
                // load current scene
                string currentScene = savegame.VariableTable.GetStringValue(ReservedVariable.CurrentScene.ToString());
                // Fired immediately, so SceneEnded handlers run against the old state before the
                // tables below are replaced.
                Game.EventManager.FireImmediately(MynosActionType.ChangeScene, currentScene, "SavegameSystem.LoadGame");
            }
            catch (ArgumentException)
            {
                // A missing scene entry is only logged; the rest of the state is still restored.
                Game.LogSystem.Fatal("Savegame does not contain the scene to load!");
            }

            try
            {
                //restore the current main characer
                int currentMainCharacterID = savegame.VariableTable.GetIntValue(ReservedVariable.MainCharacter.ToString());
                // Queued rather than fired, so it runs after the VariableTable is swapped below.
                Game.EventManager.QueueEvent(MynosActionType.SetMainCharacter, currentMainCharacterID, "SavegameSystem.LoadGame");
            }
            catch (ArgumentException)
            {
                Game.LogSystem.Fatal("Savegame does not contain the id of the current main character!");
            }

            // restore state
            Game.VariableSystem.VariableTable = savegame.VariableTable;
            // SceneSystem replays this history for each scene when its level finishes loading.
            sceneSystem.ActionHistory = savegame.ActionHistory;
            dialogueSystem.DialogueVariables = savegame.DialogueVariables;
            dialogueSystem.OptionStates = savegame.DialogueOptionStates;
            timerSystem.Timers = savegame.Timers;
            timerSystem.PausedTimers = savegame.PausedTimers;
            inventorySystem.Inventorys = savegame.Inventorys;
            Game.SystemManager.GetSystem<ObjectiveSystem>().CurrentObjectives = savegame.CurrentObjectives;

            // Sent only after every table has been replaced; failures before this point end in the
            // catch without the event.
            Game.EventManager.QueueEvent(MynosEventType.SavegameLoaded, savegameName, "SavegameSystem.LoadGame");

        }
        catch (Exception ex)
        {
            Game.LogSystem.Fatal("Unable to load savegame. " + ex.ToString());
        }
    }
}
