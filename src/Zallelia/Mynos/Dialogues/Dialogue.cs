using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Dialogues
{
    /// <summary>
    ///     A dialogue as read from its XML file: intro statements, layers of options and its own variables
    /// </summary>
    [Serializable]
    [XmlType(Namespace = XmlPersistence.MynosNamespaceString)]
    [XmlRoot(Namespace = XmlPersistence.MynosNamespaceString)]
    public class Dialogue
    {
        /// <summary>
        /// These defaults keep every collection non-null and the name empty, so a new dialogue can
        /// be walked without null checks.
        /// </summary>
        public Dialogue()
        {
            this.Name = string.Empty;
            this.VariableTable = new VariableTable();
            this.Layers = new List<DialogueLayer>();
            this.DialogueIntro = new List<Statement>();
        }

        public string Name { get; set; }
        public VariableTable VariableTable { get; set; }
        public List<DialogueLayer> Layers { get; set; }
        /// <summary>
        /// An index into Layers, starting at 0. Nothing in this class checks it against
        /// Layers.Count.
        /// </summary>
        public int CurrentLayer { get; set; }
        public List<Statement> DialogueIntro { get; set; }
    }

    /// <summary>
    ///     One set of options of a dialogue shown at a time
    /// </summary>
    [Serializable]
    [XmlType(Namespace = XmlPersistence.MynosNamespaceString)]
    public class DialogueLayer
    {
        public DialogueLayer()
        {
            this.Options = new List<DialogueOption>();
        }

        public List<DialogueOption> Options { get; set; }
    }

    /// <summary>
    ///     An option the player can choose: its text, the condition to show it and the statements it runs
    /// </summary>
    [Serializable]
    [XmlType(Namespace = XmlPersistence.MynosNamespaceString)]
    public class DialogueOption
    {
        public DialogueOption()
        {
            this.Text = string.Empty;
            // An option that is given no Condition keeps this ConditionTrue instance.
            this.Condition = new ConditionTrue();
            this.State = new DialogueOptionState();
            this.Statements = new List<Statement>();
        }

        public string Text { get; set; }
        public int TextId { get; set; }
        public Condition Condition { get; set; }
        public DialogueOptionState State { get; set; }
        public List<Statement> Statements { get; set; }
    }

    /// <summary>
    ///     Whether an option has been used and whether it is enabled (kept in savegames)
    /// </summary>
    [Serializable]
    [XmlType(Namespace = XmlPersistence.MynosNamespaceString)]
    public class DialogueOptionState
    {
        public DialogueOptionState()
        {
            // Options start enabled and unused.
            this.Enabled = true;
        }

        public bool Used { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// These get and set pairs act directly on the Used and Enabled properties and add no
        /// logic.
        /// </summary>
        public bool GetUsed()
        {
            return this.Used;
        }

        public void SetUsed(bool used)
        {
            this.Used = used;
        }

        public bool GetEnabled()
        {
            return this.Enabled;
        }

        public void SetEnabled(bool enabled)
        {
            this.Enabled = enabled;
        }
    }
}
