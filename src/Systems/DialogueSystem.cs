using System;
using System.Collections.Generic;
using System.IO;
using Zallelia.Mynos;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.Dialogues;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;

/// <summary>
///     This System is responsible for
///     handling Dialogues and DialogueOptions
/// </summary>
public class DialogueSystem : MynosSystem
{
    /// <summary>
    ///     Dictionary storing all Dialogues by name
    /// </summary>
    private readonly Dictionary<string, Dialogue> dialogues = new Dictionary<string, Dialogue>();


    /// <summary>
    ///     Remembers the number of the last activated option
    /// </summary>
    private int lastusedOption;

    /// <summary>
    ///     Remembers the layer of the last activated option
    /// </summary>
    private int lastusedLayer;

    /// <summary>
    ///     Is set when a Dialogue starts and blocks it interaction until expired
    /// </summary>
    private float delay;


    /// <summary>
    ///     DialogueSystem-Constructor
    /// </summary>
    public DialogueSystem()
    {
    }

    /// <summary>
    ///     Remaining time until the current Dialogue start has finished.
    ///     Until then the Dialogue isn't interactable
    /// </summary>
    public float Delay
    {
        get { return delay; }
        set { delay = value; }
    }


    /// <summary>
    ///     Number of loaded Dialogues
    /// </summary>
    public int DialogueCount
    {
        get { return dialogues.Count; }
    }


    /// <summary>
    ///     The Dialogue currently active
    /// </summary>
    public Dialogue CurrentDialogue { get; private set; }

    /// <summary>
    ///     All VariableTables of all Dialogues
    /// </summary>
    public AlcatrazDictionary<string, VariableTable> DialogueVariables
    {
        get
        {
            // A new dictionary is built on every read, keyed by dialogue name. AddDialogue keys
            // dialogues by Name, so each name is added once.
            AlcatrazDictionary<string, VariableTable> variables = new AlcatrazDictionary<string, VariableTable>();
            foreach (Dialogue d in dialogues.Values)
            {
                variables.Add(d.Name, d.VariableTable);
            }
            return variables;
        }
        set
        {
            foreach (KeyValuePair<string, VariableTable> pair in value)
            {
                // Every key must name a loaded dialogue, or the Dictionary indexer throws
                // KeyNotFoundException. Entries applied before that key stay applied. Dialogues
                // without an entry keep their table.
                dialogues[pair.Key].VariableTable = pair.Value;
            }
        }
    }

    /// <summary>
    ///     All OptionStates (enabled/disabled) of all options of
    ///     all dialogues
    /// </summary>
    public AlcatrazDictionary<string, List<List<DialogueOptionState>>> OptionStates
    {
        get
        {
            AlcatrazDictionary<string, List<List<DialogueOptionState>>> optionStates =
                new AlcatrazDictionary<string, List<List<DialogueOptionState>>>();
            foreach (Dialogue d in dialogues.Values)
            {
                // The nested list is indexed [layer][option] in the order of Layers and Options.
                // The setter maps states back by these same indices.
                List<List<DialogueOptionState>> currentOptionStates = new List<List<DialogueOptionState>>();
                optionStates.Add(d.Name, currentOptionStates);
                for (int layerIndex = 0; layerIndex < d.Layers.Count; layerIndex++)
                {
                    List<DialogueOptionState> currentLayerOptionStates = new List<DialogueOptionState>();
                    currentOptionStates.Add(currentLayerOptionStates);

                    DialogueLayer l = d.Layers[layerIndex];
                    for (int optionIndex = 0; optionIndex < l.Options.Count; optionIndex++)
                    {
                        currentLayerOptionStates.Add(l.Options[optionIndex].State);
                    }
                }
            }
            return optionStates;
        }

        set
        {
            // The loop runs over the loaded dialogues, not over the saved data, so extra entries
            // in value are ignored. A dialogue with no entry is logged, and the others are still
            // restored.
            foreach (Dialogue d in dialogues.Values)
            {
                List<List<DialogueOptionState>> currentOptionStates;
                if (value.TryGetValue(d.Name, out currentOptionStates))
                {
                    for (int layerIndex = 0; layerIndex < d.Layers.Count; layerIndex++)
                    {
                        DialogueLayer l = d.Layers[layerIndex];
                        for (int optionIndex = 0; optionIndex < l.Options.Count; optionIndex++)
                        {
                            // A saved list shorter than the current dialogue makes the List
                            // indexer throw. That option is logged and keeps its state, and the
                            // loop goes on. Example: 3 saved states for a layer that now has 4
                            // options restores options 0 to 2 and logs option 3.
                            try
                            {
                                l.Options[optionIndex].State = currentOptionStates[layerIndex][optionIndex];
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                Game.LogSystem.Fatal(String.Format("Could not find dialogue option state for dialogue {0}, layer {1}, option {2}. States of all other options of that dialogue might be invalid!",
                                    d.Name, layerIndex, optionIndex));
                            }
                        }
                    }
                }
                else
                {
                    Game.LogSystem.Fatal(String.Format("Could not find dialogue option states for dialogue {0}!",
                        d.Name));
                }
            }
        }
    }

    #region Init

    /// <summary>
    ///     Initialises this system by laoding dialogues from file and registering for events
    /// </summary>
    /// <param name="game">Game to refer to</param>
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        // Dialogues are loaded before any listener is registered.
        LoadDialoguesFromFiles();

        Game.EventManager.RegisterListener(MynosActionType.StartDialogue, OnStartDialogue);

        Game.EventManager.RegisterListener(MynosActionType.EndCurrentDialogue, OnEndCurrentDialogue);

        Game.EventManager.RegisterListener(MynosActionType.ChangeDialogueLayer, OnChangeDialogueLayer);

        Game.EventManager.RegisterListener(MynosActionType.ActivateDialogueOption, OnActivateDialogueOption);

        Game.EventManager.RegisterListener(MynosActionType.SetDialogueVariable, OnSetDialogueVariable);

        Game.EventManager.RegisterListener(MynosActionType.ToggleDialogueVariable, OnToggleDialogueVariable);

        Game.EventManager.RegisterListener(MynosActionType.EnableDialogueOption, OnEnableDialogueOption);

        Game.EventManager.RegisterListener(MynosActionType.DisableDialogueOption, OnDisableDialogueOption);

        Game.EventManager.RegisterListener(MynosActionType.RemoveUsedDialogueOption, OnRemoveUsedDialogueOption);

        Game.EventManager.RegisterListener(MynosEventType.NewGameStarted, OnNewGameStarted);
    }

    /// <summary>
    ///     Reads all DialogueDefinition files from the File-System
    /// </summary>
    private void LoadDialoguesFromFiles()
    {
        if (dialogues != null)
        {
            // Clearing lets this method also reload on NewGameStarted. A reload drops all variable
            // tables and option states held so far.
            dialogues.Clear();
        }

        string[] filenames = Directory.GetFiles(MynosGame.PathToGameData + "Dialogues");
        foreach (string filename in filenames)
        {
            FileInfo info = new FileInfo(filename);
            // The key is the file name without extension, lower-cased: "Intro.xml" gives "intro".
            // AddDialogue instead keys by the dialogue's own Name. This check only skips a file
            // when that Name equals the lower-cased file name.
            string name = info.Name.Substring(0, info.Name.Length - info.Extension.Length).ToLower();
            if (!dialogues.ContainsKey(name))
            {
                Dialogue d = null;
                try
                {
                    // Only .xml and .myn files are read, with a different flag for each. Any other
                    // extension leaves d null and the file is skipped without a log.
                    if (info.Extension == ".xml")
                    {
                        d = XmlPersistence.ReadXmlFromFile<Dialogue>(MynosGame.PathToGameData + "Dialogues/" + info.Name,
                            false);
                    }
                    else if (info.Extension == ".myn")
                    {
                        d = XmlPersistence.ReadXmlFromFile<Dialogue>(MynosGame.PathToGameData + "Dialogues/" + info.Name,
                            true);
                    }
                }
                catch (Exception e)
                {
                    // A file that fails to parse is logged and skipped, and loading continues with
                    // the rest.
                    Game.LogSystem.Warn("XML-File '" + info.Name + "' is currently breaken! " + e);
                }

                if (d != null)
                {
                    // This call is outside the try. A duplicate Name throws out of the whole load.
                    AddDialogue(d);
                }
            }
        }

        // With no dialogues loaded, every StartDialogue call throws KeyNotFoundException.
        if (dialogues.Count == 0)
            Game.LogSystem.Warn("Couldn't find any dialogue data.");

    }
    #endregion

    #region Public

    /// <summary>
    ///     Update this System per Tick
    /// </summary>
    /// <param name="dt">Time that has passed since last update in s</param>
    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);
        // wait for the dialogue-start to finish
        delay -= dt;
        // The clamp makes Delay reach exactly 0, which the view's Delay == 0 checks need. Example:
        // 1.5 s with dt 0.4 gives 1.1, 0.7, 0.3, then 0.
        if (delay < 0.0f)
        {
            delay = 0.0f;
        }
    }

    /// <summary>
    ///     Adds a Dialogue to the System
    /// </summary>
    /// <param name="dialogue">Dialogue to add</param>
    public void AddDialogue(Dialogue dialogue)
    {
        // Dictionary.Add throws ArgumentException if a dialogue with the same Name is already
        // present.
        dialogues.Add(dialogue.Name, dialogue);
    }

    /// <summary>
    ///     Activates the given option executing its statements
    /// </summary>
    /// <param name="option">DialogueOption to activate</param>
    public void ActivateDialogueOption(DialogueOption option)
    {
        // Needs an active CurrentDialogue. Each statement gets the running delay and its result
        // replaces the field, so the delay grows across the statements.
        foreach (IStatement statement in option.Statements)
        {
            statement.SourceName = CurrentDialogue.Name;
            delay = StatementExecutor.ExecuteStatement(Game, null, delay, statement);
        }
        // Marked used only after all statements ran. The view shows used options in a different
        // font.
        option.State.SetUsed(true);
    }

    /// <summary>
    ///     Finds a DialogueOption by the given name and layer and option indices
    /// </summary>
    /// <param name="dialogueName">name of the DialogueDefintion to use</param>
    /// <param name="layerIndex">index of the layer to use</param>
    /// <param name="optionIndex">index of the option to use</param>
    /// <returns>the requested DialogueOption</returns>
    public DialogueOption GetDialogueOption(String dialogueName, int layerIndex, int optionIndex)
    {
        Dialogue dialogue;
        // The lookup is exact here: names are not lower-cased. Unknown dialogues and out-of-range
        // or negative indices throw ArgumentException.
        if (dialogues.TryGetValue(dialogueName, out dialogue))
        {
            if (layerIndex >= 0 && layerIndex < dialogue.Layers.Count)
            {
                DialogueLayer layer = dialogue.Layers[layerIndex];
                if (optionIndex >= 0 && optionIndex < layer.Options.Count)
                {
                    return layer.Options[optionIndex];
                }
                throw new ArgumentException(String.Format("Dialogue {0} has no option {1} on layer {2}.", dialogueName,
                    optionIndex, layerIndex));
            }
            throw new ArgumentException(String.Format("Dialogue {0} has no layer {1}.", dialogueName, layerIndex));
        }
        throw new ArgumentException(String.Format("Unknown dialogue: {0}.", dialogueName));
    }

    /// <summary>
    ///     Checks if a certain DialogueOption of the current dialogue is enabled.
    /// </summary>
    /// <param name="optionIndex">dialogue option index</param>
    /// <returns>true or false</returns>
    public bool OptionIsEnabled(int optionIndex)
    {
        // The overloads without a dialogue name use CurrentDialogue and throw
        // NullReferenceException when none is active.
        return OptionIsEnabled(CurrentDialogue.CurrentLayer, optionIndex);
    }

    /// <summary>
    ///     Checks if a certain DialogueOption of the current dialogue is enabled.
    /// </summary>
    /// <param name="layerIndex">index of the layer where the option is placed</param>
    /// <param name="optionIndex">dialogue option index</param>
    /// <returns>true or false</returns>
    public bool OptionIsEnabled(int layerIndex, int optionIndex)
    {
        return OptionIsEnabled(CurrentDialogue.Name, layerIndex, optionIndex);
    }

    /// <summary>
    ///     Checks if a certain DialogueOption of a given dialogue is enabled.
    /// </summary>
    /// <param name="dialogueName">name of the dialogue</param>
    /// <param name="layerIndex">index of the layer where the option is placed</param>
    /// <param name="optionIndex">dialogue option index</param>
    /// <returns>true or false</returns>
    public bool OptionIsEnabled(String dialogueName, int layerIndex, int optionIndex)
    {
        DialogueOption option = GetDialogueOption(dialogueName, layerIndex, optionIndex);
        return option.State.GetEnabled();
    }

    /// <summary>
    ///     Activates/deactivates a certain DialogueOption of the current dialogue
    /// </summary>
    /// <param name="optionIndex">index of the option to change</param>
    /// <param name="enabled">true or false</param>
    public void SetOptionEnabled(int optionIndex, bool enabled)
    {
        SetOptionEnabled(CurrentDialogue.CurrentLayer, optionIndex, enabled);
    }

    /// <summary>
    ///     Activates/deactivates a certain DialogueOption of the current dialogue
    /// </summary>
    /// <param name="layerIndex">index of the layer where the option is placed</param>
    /// <param name="optionIndex">index of the option to change</param>
    /// <param name="enabled">true or false</param>
    public void SetOptionEnabled(int layerIndex, int optionIndex, bool enabled)
    {
        SetOptionEnabled(CurrentDialogue.Name, layerIndex, optionIndex, enabled);
    }

    /// <summary>
    ///     Activates/deactivates a certain DialogueOption of a given dialogue
    /// </summary>
    /// <param name="dialogueName">name of the dialogue</param>
    /// <param name="layerIndex">index of the layer where the option is placed</param>
    /// <param name="optionIndex">index of the option to change</param>
    /// <param name="enabled">true or false</param>
    public void SetOptionEnabled(String dialogueName, int layerIndex, int optionIndex, bool enabled)
    {
        DialogueOption option = GetDialogueOption(dialogueName, layerIndex, optionIndex);
        // The state changes before the event is queued. The event carries dialogueName exactly as
        // passed.
        option.State.SetEnabled(enabled);

        DialogueEventData data = new DialogueEventData();
        data.DialogueLayer = layerIndex;
        data.DialogueOption = optionIndex;
        data.DialogueName = dialogueName;

        if (enabled)
        {
            Game.EventManager.QueueEvent(MynosEventType.DialogueOptionEnabled, data);
        }
        else
        {
            Game.EventManager.QueueEvent(MynosEventType.DialogueOptionDisabled, data);
        }
    }

    #endregion

    #region eventhandling

    /// <summary>
    ///     Starts a Dialogue
    /// </summary>
    /// <param name="e">Event containing the Dialoguename</param>
    private void OnStartDialogue(MynosEvent e)
    {
        StartDialogue((string)e.EventData);
    }

    /// <summary>
    ///     Removes last used DialogueOption setting it again enabled
    /// </summary>
    /// <param name="e">useless Event</param>
    private void OnRemoveUsedDialogueOption(MynosEvent e)
    {
        // Re-enables the option ChooseDialogueOption last recorded, on whatever dialogue is now
        // current. Both indices stay 0 until an option has been recorded.
        SetOptionEnabled(lastusedLayer, lastusedOption, true);
    }

    /// <summary>
    ///     Ends current Dialogue
    /// </summary>
    /// <param name="e">useless Event</param>
    private void OnEndCurrentDialogue(MynosEvent e)
    {
        EndCurrentDialogue();
    }

    /// <summary>
    ///     Changes the current DialogueLayer
    /// </summary>
    /// <param name="e">Event containing the number of the layer</param>
    private void OnChangeDialogueLayer(MynosEvent e)
    {
        // EventData must be a boxed int, or the cast throws InvalidCastException.
        ChangeDialogueLayer((int)e.EventData);
    }

    /// <summary>
    ///     Activates the given DialogueOption
    /// </summary>
    /// <param name="e">Event containing the index of the option</param>
    private void OnActivateDialogueOption(MynosEvent e)
    {
        ChooseDialogueOption((int)e.EventData);
    }

    /// <summary>
    ///     Sets a Dialogue variable
    /// </summary>
    /// <param name="e">Event containing all necessary data</param>
    private void OnSetDialogueVariable(MynosEvent e)
    {
        SetDialogueVariableData variableData = (SetDialogueVariableData)e.EventData;
        SetDialogueVariable(variableData.DialogueName, variableData.VariableName, variableData.Value);
    }

    /// <summary>
    ///     Toggles a Dialogue variable
    /// </summary>
    /// <param name="e">Event containing all necessary data</param>
    private void OnToggleDialogueVariable(MynosEvent e)
    {
        SetDialogueVariableData variableData = (SetDialogueVariableData)e.EventData;
        // A null or empty dialogue name means the current dialogue. An unknown dialogue makes the
        // read throw, whereas SetDialogueVariable alone ignores it.
        bool value = GetDialogueVariableValue(variableData.DialogueName, variableData.VariableName);
        SetDialogueVariable(variableData.DialogueName, variableData.VariableName, !value);
    }

    /// <summary>
    ///     Enables a Dialogue option
    /// </summary>
    /// <param name="e">Event containing the necessary data</param>
    private void OnEnableDialogueOption(MynosEvent e)
    {
        DialogueEventData data = (DialogueEventData)e.EventData;

        // An empty name means the current dialogue. The resolved name is written back into the
        // event data object itself.
        if (data.DialogueName.Length == 0)
        {
            data.DialogueName = CurrentDialogue.Name;
        }
        SetOptionEnabled(data.DialogueName, data.DialogueLayer, data.DialogueOption, true);
    }

    /// <summary>
    ///     Disables a Dialogue option
    /// </summary>
    /// <param name="e">Event containing the necessary data</param>
    private void OnDisableDialogueOption(MynosEvent e)
    {
        DialogueEventData data = (DialogueEventData)e.EventData;

        if (data.DialogueName.Length == 0)
        {
            data.DialogueName = CurrentDialogue.Name;
        }
        SetOptionEnabled(data.DialogueName, data.DialogueLayer, data.DialogueOption, false);
    }

    /// <summary>
    /// Reloads dialogues after a new game was started
    /// </summary>
    /// <param name="e">useless Event</param>
    private void OnNewGameStarted(MynosEvent e)
    {
        // Reloading replaces every Dialogue object and drops all state of the previous game.
        LoadDialoguesFromFiles();
    }

    #endregion

    #region privates

    /// <summary>
    ///     Starts a Dialogue setting all necessary information and executing all the dialogue-start commands
    /// </summary>
    /// <param name="dialogueName">name of the dialogue to start</param>
    private void StartDialogue(String dialogueName)
    {
        // Unknown names throw KeyNotFoundException. Each start resets the dialogue to layer 0,
        // wherever it was left.
        CurrentDialogue = dialogues[dialogueName];

        CurrentDialogue.CurrentLayer = 0;

        DialogueEventData data = new DialogueEventData{
            DialogueName = dialogueName,
            DialogueLayer = CurrentDialogue.CurrentLayer
        };

        // The intro delay counts from 0, not from any leftover delay. DialogueStarted fires after
        // that delay, and the view stays hidden until Delay is back to 0.
        float delay = 0.0f;

        foreach (IStatement statement in CurrentDialogue.DialogueIntro)
        {
            statement.SourceName = dialogueName;
            delay = StatementExecutor.ExecuteStatement(Game, null, delay, statement);
        }

        this.delay = delay;
        Game.EventManager.FireDelayed(delay, MynosEventType.DialogueStarted, data, "DialogueSystem.StartDialogue");
    }

    /// <summary>
    ///     Ends the Dialogue currently active. Stops respond to activated DialogueOption.
    /// </summary>
    private void EndCurrentDialogue()
    {
        // With no active dialogue this does nothing and fires no event. The name is taken before
        // clearing so DialogueEnded still carries it.
        if (CurrentDialogue == null) return;
        String name = CurrentDialogue.Name;
        CurrentDialogue = null;
        Game.EventManager.QueueEvent(MynosEventType.DialogueEnded, name, "DialogueSystem.EndCurrentDialogue");
    }

    /// <summary>
    ///     Activates another DialogueLayer of the current Dialogue
    /// </summary>
    /// <param name="layer">Layernumber to activate</param>
    private void ChangeDialogueLayer(int layer)
    {
        if (CurrentDialogue != null)
        {
            // A layer beyond the last one ends the dialogue rather than switching. Example: with 3
            // layers, layer 3 logs a warning and queues EndCurrentDialogue.
            if (layer < CurrentDialogue.Layers.Count)
            {
                CurrentDialogue.CurrentLayer = layer;
                DialogueEventData data = new DialogueEventData
                {
                    DialogueName = CurrentDialogue.Name,
                    DialogueLayer = layer
                };
                Game.EventManager.QueueEvent(MynosEventType.DialogueLayerChanged, data,"DialogueSystem.ChangeDialogueLayer");
            }
            else
            {
                Game.LogSystem.Warn(
                    String.Format(
                        "Tried to change layer of dialogue {0} to {1}, but that dialogue hasn't got that many layers. Ending dialogue.",
                        CurrentDialogue.Name, layer));
                Game.EventManager.QueueEvent(MynosActionType.EndCurrentDialogue, null, "DialogueSystem.ChangeDialogueLayer");
            }
        }
        else
        {
            Game.LogSystem.Warn(
                String.Format("Tried to change the layer of the current dialogue to {0}, but no dialogue is currently active.", layer));
        }
    }

    /// <summary>
    ///     Activates the given option of the current dialogue
    /// </summary>
    /// <param name="option">The index of the option to activate</param>
    private void ChooseDialogueOption(int option)
    {
        if (option < 0)
        {
            // the dialogue view's "Leave Dialogue" option
            Game.EventManager.QueueEvent(MynosActionType.EndCurrentDialogue, null, "DialogueSystem.ChooseDialogueOption");
            return;
        }
        // the option's statements may change the layer or end the dialogue at once
        Dialogue dialogue = CurrentDialogue;
        // The layer is read before activation. Recording, disabling and the event then use the
        // layer the option was chosen on.
        int layer = dialogue.CurrentLayer;
        ActivateDialogueOption(dialogue.Layers[layer].Options[option]);
        // Only the most recently chosen option is remembered for RemoveUsedDialogueOption.
        if (Game.DisableUsedDialogueOptions)
        {
            lastusedOption = option;
            lastusedLayer = layer;
            SetOptionEnabled(dialogue.Name, layer, option, false);
        }
        DialogueEventData data = new DialogueEventData{
            DialogueName = dialogue.Name,
            DialogueLayer = layer,
            DialogueOption = option
        };
        // Queued after the statements ran and after any disabling.
        Game.EventManager.QueueEvent(MynosEventType.DialogueOptionActivated, data,"DialogueSystem.ChooseDialogueOption");
    }

    /// <summary>
    ///     Gets the current 'true' or 'false' value of a given variable of a given dialogue
    /// </summary>
    /// <param name="dialogueName">The name of the dialogue to use</param>
    /// <param name="variableName">The variable to check</param>
    /// <returns>True or false</returns>
    private bool GetDialogueVariableValue(String dialogueName, String variableName)
    {
        Dialogue dialogue;
        // With no active dialogue this reaches the ArgumentException as well.
        if(dialogueName == null || dialogueName.Equals(String.Empty))
        {
            dialogue = CurrentDialogue;
        }
        else
        {
            dialogues.TryGetValue(dialogueName, out dialogue);
        }
        
        if (dialogue != null)
        {
            return dialogue.VariableTable.GetBoolValue(variableName);
        }
        throw new ArgumentException(String.Format(
            "Trying to access variable {0} of dialogue {1}, but that dialogue and/or variable does not exist.",
            variableName, dialogueName));
    }

    /// <summary>
    ///     Sets a 'true' or 'false' value for a given variable of a given dialogue
    /// </summary>
    /// <param name="dialogueName">The name of the dialogue to use</param>
    /// <param name="variableName">The variable to set</param>
    /// <param name="value">true or false</param>
    private void SetDialogueVariable(String dialogueName, String variableName, bool value)
    {
        Dialogue dialogue;
        if (dialogueName == null || dialogueName.Equals(String.Empty))
        {
            dialogue = CurrentDialogue;
        }
        else
        {
            dialogues.TryGetValue(dialogueName, out dialogue);
        }
        
        // An unknown dialogue, or none active, changes nothing and queues no event. The event data
        // holds only the variable name and value, not the dialogue.
        if (dialogue != null)
        {
            dialogue.VariableTable.SetBoolValue(variableName,value);

            Game.EventManager.QueueEvent(MynosEventType.DialogueVariableChanged, new SetBoolActionData(variableName, value),"DialogueSystem.SetDialogueVariable");
        }
    }
    #endregion
}
