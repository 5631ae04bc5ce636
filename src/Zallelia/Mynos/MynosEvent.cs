using System;
using System.Xml.Serialization;

namespace Zallelia.Mynos
{
	/// <summary>
	/// An action (MynosActionType, a command) or an event (MynosEventType, a notification) with its data,
	/// as the systems send it through the EventManager and as trigger files, scene histories and savegames store it.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(MynosActionType))]
	[XmlInclude(typeof(MynosEventType))]
	public class MynosEvent : IEquatable<MynosEvent>
	{
		private bool skipped;

		public MynosEvent()
		{
			this.EventSource = string.Empty;
		}

		public MynosEvent(object eventType) : this(eventType, null)
		{
		}

		public MynosEvent(object eventType, object eventData)
		{
			this.EventType = eventType;
			this.EventData = eventData;
			this.EventSource = string.Empty;
		}

		/// <summary>A MynosActionType, a MynosEventType or any other key that listeners are registered with.</summary>
		public object EventType { get; set; }

		public object EventData { get; set; }

		public string EventSource { get; set; }

		/// <summary>Seconds since the event was scheduled, or, for a running skippable action, since it was fired.</summary>
		[XmlIgnore]
		public float EventAge { get; set; }

		/// <summary>How long the action runs before the next action of its block starts.</summary>
		public float Delay { get; set; }

		public bool IsActionOfType(MynosActionType actionType)
		{
			return this.EventType is MynosActionType && (MynosActionType)this.EventType == actionType;
		}

		public bool IsEventOfType(MynosEventType eventType)
		{
			return this.EventType is MynosEventType && (MynosEventType)this.EventType == eventType;
		}

		/// <summary>Whether the action was skipped: its listeners then leave out what only shows or plays.</summary>
		public bool GetSkipped()
		{
			return this.skipped;
		}

		internal void SetSkipped(bool value)
		{
			this.skipped = value;
		}

		public bool Equals(MynosEvent other)
		{
			return other != null && object.Equals(this.EventType, other.EventType) && object.Equals(this.EventData, other.EventData)
				&& this.Delay == other.Delay && (this.EventSource ?? string.Empty) == (other.EventSource ?? string.Empty);
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as MynosEvent);
		}

		public override int GetHashCode()
		{
			return this.EventType == null ? 0 : this.EventType.GetHashCode();
		}

		public override string ToString()
		{
			string kind = this.EventType is MynosActionType ? "Action" : "Event";
			return string.Format("{0} {1}: Data={2}, Source={3}", kind, this.EventType, this.EventData ?? "null", this.EventSource);
		}
	}
}
