/*
 * Loads trigger definitions from .xml and .myn files under the game's Triggers data folder, keeps
 * them in a dictionary keyed by trigger name, and runs or toggles them by name when the matching
 * actions arrive through the event manager. Initialisation first walks the folder tree once,
 * recording each folder's files and the scene list that applies to it, and then loads the folders
 * not bound to any scene. Each later level load parses the folders listing that level's name and
 * asks every trigger to recheck whether it belongs to the current scene, so the folder records
 * from the walk are the state both load passes share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;
using UnityEngine;

/// <summary>
/// System to manage triggers.
/// </summary>
public class TriggerSystem : MynosSystem
{
    #region debug_trigger
    public int TriggerCount
    {
        get
        {
            return triggers.Count;
        }
    }
    /// <summary>
    /// Returns a new TriggerData built from the stored trigger's data rather than the stored object
    /// itself; an unknown name throws KeyNotFoundException from the dictionary lookup.
    /// </summary>
    public TriggerData GetTrigger(string triggerName)
    {
        TriggerData data = new TriggerData(triggers[triggerName].TriggerData);
        return data;
    }
    #endregion
    private Dictionary<string, Trigger> triggers = new Dictionary<string, Trigger>();
    /// <summary>
    /// One entry per scanned folder, filled by the recursive scan in InitSystem and read again on
    /// every later scene load.
    /// </summary>
    private readonly List<TriggerFolderData> scannedPaths = new List<TriggerFolderData>();

    // Used to save scanned Folder and their Filenames 
    private class TriggerFolderData
    {
        public List<string> Scenes { get; set; }
        public string[] Files { get; set; }
    }

    /// <summary>
    /// Initializes the system.
    /// </summary>
    /// <param name="game">The parent game.</param>
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        Game.EventManager.RegisterListener(MynosActionType.FireTrigger, OnFireTrigger);
        Game.EventManager.RegisterListener(MynosActionType.SetTriggerActive, OnSetTriggerActive);

        triggers = new Dictionary<string, Trigger>();

        var triggersDirectory = MynosGame.PathToGameData + "Triggers";
        // The root starts with an empty scene list, so folders with no _Scenes file anywhere above
        // them count as scene-independent.
        ScanFolderForTriggers(triggersDirectory, new List<string>());
        // An empty scene name selects only folders whose scene list is empty, which are the
        // triggers meant for every scene.
        LoadTriggersAssignedToScene(string.Empty);

        if (triggers.Count == 0 && Game.LogSystem != null)
        {
            Game.LogSystem.Warn("Couldn't find any trigger data.");
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // Folders tagged with this level are read from disk again on each load; names already in
        // the dictionary are not replaced and only get this scene added to their list.
        LoadTriggersAssignedToScene(Application.loadedLevelName);
        foreach (var trigger in triggers.Values)
        {
            // Every trigger, including ones loaded earlier, re-evaluates its scene list against
            // the new level, which gates whether ExecuteTrigger does anything.
            trigger.DoSceneCheck();
        }
    }

    private void ScanFolderForTriggers(string path, List<string> triggerScenes)
    {
        var xmlFiles = Directory.GetFiles(path, "*.xml");
        var mynFiles = Directory.GetFiles(path, "*.myn");

        // The .xml paths come before the .myn paths, so when a folder holds both kinds of _Scenes
        // file, the .xml one is found first.
        var scannedFiles = new string[xmlFiles.Length + mynFiles.Length];
        Array.Copy(xmlFiles, 0, scannedFiles, 0, xmlFiles.Length);
        Array.Copy(mynFiles, 0, scannedFiles, xmlFiles.Length, mynFiles.Length);

        foreach (var currentFile in scannedFiles)
        {
            var file = new FileInfo(currentFile);
            // A file whose name starts with _Scenes replaces the inherited scene list for this
            // folder and, through the recursive call below, for its subfolders; without one, the
            // parent's list is kept.
            if (file.Name.StartsWith("_Scenes"))
            {
                var readMyn = currentFile.EndsWith(".myn");
                triggerScenes = XmlPersistence.ReadXmlFromFile<List<string>>(file.FullName, readMyn);
                break;
            }
        }

        var f = new TriggerFolderData();
        // The _Scenes file stays in Files; the loader skips it by name.
        f.Files = scannedFiles;
        f.Scenes = triggerScenes;
        scannedPaths.Add(f);

        string[] subdirs = Directory.GetDirectories(path);
        foreach (string directory in subdirs)
        {
            // Subfolders receive this folder's scene list, e.g. a _Scenes file in Triggers/Town
            // also binds Triggers/Town/Shops unless that subfolder has its own _Scenes file.
            ScanFolderForTriggers(directory, triggerScenes);
        }
    }

    private void LoadTriggersAssignedToScene(string scene)
    {
        var scanned = new List<string>();
        foreach (var folder in scannedPaths)
        {
            // A folder matches either the scene-independent pass when its list is empty, or a
            // scene pass when its list names that scene.
            if ((scene.Equals(string.Empty) && folder.Scenes.Count == 0) || folder.Scenes.Contains(scene))
            {
                scanned.AddRange(folder.Files);
            }
        }

        foreach (var currentFile in scanned)
        {
            var file = new FileInfo(currentFile);
            TriggerData d = null;
            try
            {
                // Skip scene configuration files for the trigger
                if (!file.Name.StartsWith("_Scenes"))
                {
                    if (file.Extension == ".xml")
                    {
                        d = XmlPersistence.ReadXmlFromFile<TriggerData>(file.FullName, false);
                    }
                    else if (file.Extension == ".myn")
                    {
                        d = XmlPersistence.ReadXmlFromFile<TriggerData>(file.FullName, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // A file that fails to parse is only reported; d stays null and the file is
                // skipped.
                if (Game.LogSystem != null)
                {
                    Game.LogSystem.Warn("XML-File '" + file.Name + "' is currently broken! " + ex);
                }
            }

            if (d != null)
            {
                string triggerName = d.Name;

                // The first file loaded under a name wins; a later file with the same Name only
                // contributes its scene.
                if (!triggers.ContainsKey(triggerName))
                {
                    var trigger = new Trigger();
                    trigger.TriggerData = d;
                    // Add trigger to dictionary
                    triggers.Add(triggerName, trigger);
                    // The trigger is added to the dictionary before InitTrigger, which subscribes
                    // it to its events and appends its finishing statement.
                    trigger.InitTrigger(Game);
                    List<string> scenes = new List<string>();
                    if (!scene.Equals(string.Empty))
                    {
                        scenes.Add(scene);
                    }
                    // The scene list starts with this load's scene, or stays empty on the initial
                    // pass so the trigger counts as scene-independent.
                    d.Scenes = scenes;
                }
                else if (!scene.Equals(string.Empty))
                {
                    var currentTrigger = triggers[triggerName];
                    currentTrigger.TriggerData.Scenes.Add(scene);
                }
            }
        }
    }

    /// <summary>
    /// Fires trigger with id.
    /// </summary>
    /// <param name="triggerName">The triggers name.</param>
    public void FireTrigger(string triggerName)
    {
        this.FireTrigger(triggerName, null);
    }

    /// <summary>
    /// Fires trigger with id.
    /// </summary>
    /// <param name="triggerName">The triggers name.</param>
    /// <param name="e">The event.</param>
    public void FireTrigger(string triggerName, MynosEvent e)
    {
        // Unknown names throw KeyNotFoundException; the trigger itself ignores the call when
        // inactive or outside the current scene.
        triggers[triggerName].ExecuteTrigger(e);
    }

    /// <summary>
    /// Action to fire a trigger.
    /// </summary>
    /// <param name="e">The event with trigger id.</param>
    private void OnFireTrigger(MynosEvent e)
    {
        // EventData must hold the trigger name as a string; the event itself is passed on to the
        // trigger's statements.
        string id = (string)e.EventData;
        this.FireTrigger(id, e);
    }

    /// <summary>
    /// Event to activate a trigger
    /// </summary>
    /// <param name="e">Event that activates a trigger</param>
    private void OnSetTriggerActive(MynosEvent e)
    {
        SetBoolActionData data = (SetBoolActionData)e.EventData;
        // VariableName carries the trigger name and VariableValue the new active state.
        triggers[data.VariableName].IsActive = data.VariableValue;
    }

}
