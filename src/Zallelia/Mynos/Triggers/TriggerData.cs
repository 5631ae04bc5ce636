/*
 * Holds one trigger as XML-serializable data: a name and comment, the event types it reacts to, a
 * list of scene names, and a top-level list of Statement trees. Identity is Name alone, used by
 * both Equals overloads and by GetHashCode. The copy constructor duplicates the lists but not the
 * statements inside them, and the two reorder methods pass straight through to list extension
 * methods.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Zallelia.Mynos.EventData;
using System;
using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Triggers
{
	/// <summary>
	/// Registers these event data types with XmlSerializer for TriggerData so their instances can
	/// be written and read where a base type is declared. The root element is named Trigger in the
	/// Mynos namespace and is never written as nil.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(SubtitleData))]
	[XmlInclude(typeof(IntBoolData))]
	[XmlInclude(typeof(IntBoolBoolData))]
	[XmlInclude(typeof(IntIntBoolBoolBoolData))]
	[XmlInclude(typeof(IntIntFloatData))]
	[XmlInclude(typeof(IntIntVector3FData))]
	[XmlInclude(typeof(IntVector3FData))]
	[XmlInclude(typeof(LightData))]
	[XmlInclude(typeof(MouseClickData))]
	[XmlInclude(typeof(ResolutionData))]
	[XmlInclude(typeof(IntIntIntVector3FArrayData))]
	[XmlInclude(typeof(SetDialogueVariableData))]
	[XmlInclude(typeof(SetIntActionData))]
	[XmlInclude(typeof(SetRandomIntActionData))]
	[XmlInclude(typeof(SetStringActionData))]
	[XmlInclude(typeof(ShakeData))]
	[XmlInclude(typeof(SoundActionData))]
	[XmlInclude(typeof(SpeechActionData))]
	[XmlInclude(typeof(AnimationData))]
	[XmlInclude(typeof(TextActionData))]
	[XmlInclude(typeof(TimerData))]
	[XmlInclude(typeof(DialogueEventData))]
	[XmlInclude(typeof(EntityIntBoolBoolStringData))]
	[XmlInclude(typeof(SetBoolActionData))]
	[XmlInclude(typeof(FloatBoolData))]
	[XmlInclude(typeof(FadeOutSoundData))]
	[XmlInclude(typeof(GestureData))]
	[XmlInclude(typeof(IntFloatData))]
	[XmlInclude(typeof(IntFloatVector3FData))]
	[XmlInclude(typeof(IntIntData))]
	[XmlInclude(typeof(IntIntStringData))]
	[XmlInclude(typeof(EmotionData))]
    [XmlRoot(ElementName = "Trigger", Namespace = XmlPersistence.MynosNamespaceString, IsNullable = false)]
	public class TriggerData : INameable, IEquatable<TriggerData>
	{
		public TriggerData()
		{
			this.Name = String.Empty;
			this.Comment = String.Empty;
			this.Events = new List<MynosEventType>();
			this.Statements = new List<Statement>();
            this.Scenes = new List<String>();
		}

		/// <summary>
		/// Builds new Events, Statements and Scenes lists, so adding or removing items on the copy
		/// leaves the source lists alone. AddRange copies references, though, so both triggers
		/// share the same Statement objects, and editing a statement through one changes it in
		/// both. FrameworkVersion is not copied. toCopy and its three lists must be non-null.
		/// </summary>
		public TriggerData(TriggerData toCopy)
		{
			this.Name = toCopy.Name;
			this.Comment = toCopy.Comment;
			this.Events = new List<MynosEventType>();
			this.Events.AddRange(toCopy.Events);
			this.Statements = new List<Statement>();
			this.Statements.AddRange(toCopy.Statements);
            this.Scenes = new List<String>();
            this.Scenes.AddRange(toCopy.Scenes);
		}

		public VersionInfo FrameworkVersion { get; set; }

		public string Name { get; set; }

		public string Comment { get; set; }

		/// <summary>
		/// Serialized as an Events element with one Event child per entry.
		/// </summary>
		[XmlArray("Events")]
		[XmlArrayItem("Event")]
		public List<MynosEventType> Events { get; set; }

        /// <summary>
        /// Serialized as a Scenes element with one SceneName child per name.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(ElementName="SceneName")]
        public List<String> Scenes { get; set; }

		/// <summary>
		/// Each XmlArrayItem maps one concrete statement type to an element named after that type;
		/// a Statement subclass missing here cannot be serialized in this list.
		/// </summary>
		[XmlArray]
		[XmlArrayItem(typeof(StatementIf), Namespace=XmlPersistence.MynosNamespaceString)]
		[XmlArrayItem(typeof(StatementFor), Namespace=XmlPersistence.MynosNamespaceString)]
		[XmlArrayItem(typeof(StatementWhile), Namespace=XmlPersistence.MynosNamespaceString)]
		[XmlArrayItem(typeof(StatementNoOp), Namespace=XmlPersistence.MynosNamespaceString)]
		[XmlArrayItem(typeof(StatementActionBlock), Namespace=XmlPersistence.MynosNamespaceString)]
		public List<Statement> Statements { get; set; }

		/// <summary>
		/// Acts on this trigger's top-level Statements list through an extension method, as
		/// SwitchWithSuccessor does below.
		/// </summary>
		public void SwitchWithPredecessor (Statement statement)
		{
			Statements.SwitchWithPredecessor(statement);
		}

		public void SwitchWithSuccessor (Statement statement)
		{
			Statements.SwitchWithSuccessor(statement);
		}

		/// <summary>
		/// Compares names ordinally and case-sensitively. Both other and this.Name must be
		/// non-null, because the call dereferences each of them.
		/// </summary>
		public bool Equals(TriggerData other)
		{
			return this.Name.Equals(other.Name);
		}

		public override bool Equals(object obj)
		{
			var other = obj as TriggerData;
			// Null and non-TriggerData arguments return false before any name comparison.
			return other != null && this.Equals(other);
		}

		public override int GetHashCode()
		{
			// The hash comes from Name alone, which keeps it consistent with Equals. Renaming a
			// trigger that sits in a hash-based collection leaves it under its old hash, so
			// lookups no longer find it.
			return this.Name.GetHashCode();
		}
    }
}
