using System.Collections.Generic;
using System.Xml.Serialization;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.Dialogues;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Systems.Scene;

namespace Zallelia.Mynos.Systems.Savegames
{
    /// <summary>
    /// The Savegame class holds all required information to store and restore Mynos games.
    /// Every persistent game object should be added to this class.
    /// </summary>
    [System.Serializable]
    [XmlRoot(Namespace = "http://www.studio.example/mynos/v2")]
    [XmlInclude(typeof(SetIntActionData))]
    [XmlInclude(typeof(SetBoolActionData))]
    [XmlInclude(typeof(SpeechActionData))]
    [XmlInclude(typeof(SubtitleData))]
    [XmlInclude(typeof(TextActionData))]
    [XmlInclude(typeof(IntVector3FData))]
    [XmlInclude(typeof(IntIntVector3FData))]
    [XmlInclude(typeof(IntIntIntVector3FArrayData))]
    [XmlInclude(typeof(IntIntData))]
    [XmlInclude(typeof(IntFloatData))]
    [XmlInclude(typeof(SetStringActionData))]
    [XmlInclude(typeof(LightData))]
    [XmlInclude(typeof(DialogueEventData))]
    [XmlInclude(typeof(TimerData))]
    [XmlInclude(typeof(AnimationData))]
    [XmlInclude(typeof(MouseClickData))]
    [XmlInclude(typeof(ResolutionData))]
    [XmlInclude(typeof(ObjectiveSystem.ObjectiveData))]
    [XmlInclude(typeof(SoundActionData))]
    [XmlInclude(typeof(SetDialogueVariableData))]
    public class Savegame
    {
        /// <summary>
        /// Gets or sets the version of the Mynos framework.
        /// </summary>
        /// <value>Version number of the Mynos framework.</value>
        public VersionInfo FrameworkVersion { get; set; }

        /// <summary>
        /// Gets or sets the variable table.
        /// </summary>
        /// <value>Table of written variables</value>
        public VariableTable VariableTable { get; set; }

        /// <summary>
        /// Gets or sets the dialogue variables.
        /// </summary>
        /// <value>A table of dialogue variables for each character.</value>
        public AlcatrazDictionary<string, VariableTable> DialogueVariables { get; set; }

        /// <summary>
        /// Gets or sets the dialogue option states.
        /// </summary>
        /// <value>A table of dialogue options for each character.</value>
        public AlcatrazDictionary<string, List<List<DialogueOptionState>>> DialogueOptionStates { get; set; }

        /// <summary>
        /// Gets or sets the action history.
        /// </summary>
        /// <value>The action history.</value>
        public ActionHistory ActionHistory { get; set; }

        /// <summary>
        /// Gets or sets the timers.
        /// </summary>
        /// <value>A collection of all timers that are active.</value>
        public AlcatrazDictionary<string, TimerData> Timers { get; set; }

        /// <summary>
        /// Gets or sets the paused timers collection.
        /// </summary>
        /// <value>A collection of all timers that are paused.</value>
        public AlcatrazDictionary<string, TimerData> PausedTimers { get; set; }

        /// <summary>
        /// Gets or sets the inventorys.
        /// </summary>
        /// <value>Filled inventorys</value>
        public AlcatrazDictionary<int, List<string>> Inventorys { get; set; }

        /// <summary>
        /// Gets or sets the objectives.
        /// </summary>
        /// <value>The objectives that are active.</value>
        public SerializableDictionary<int, ObjectiveSystem.ObjectiveData> CurrentObjectives { get; set; }
    }
}
