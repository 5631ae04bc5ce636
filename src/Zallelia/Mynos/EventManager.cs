using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Zallelia.Mynos
{
	/// <summary>
	/// The only way the systems talk to each other: listeners per action or event type, a queue that
	/// ProcessEvents drains in order, delayed events, and skippable actions.
	/// </summary>
	public class EventManager
	{
		public delegate void EventDelegate(MynosEvent e);

		private class Scheduled
		{
			public MynosEvent Event;
			public float Delay;
			public float Duration;
		}

		private readonly Dictionary<object, List<EventDelegate>> listeners = new Dictionary<object, List<EventDelegate>>();
		private readonly List<EventDelegate> allEventListeners = new List<EventDelegate>();
		private readonly Dictionary<object, List<EventDelegate>> skippables = new Dictionary<object, List<EventDelegate>>();
		private readonly Queue<MynosEvent> queue = new Queue<MynosEvent>();
		private readonly List<Scheduled> delayed = new List<Scheduled>();
		private readonly List<Scheduled> running = new List<Scheduled>();
		private readonly Dictionary<object, double> eventTimes = new Dictionary<object, double>();
		private float shortenedInSkip;

		/// <summary>When set, the time spent in the listeners of each event type is summed in EventTimes.</summary>
		public bool Profiling { get; set; }

		public Dictionary<object, double> EventTimes
		{
			get { return this.eventTimes; }
		}

		public double TotalEventTime { get; private set; }

		#region listeners
		public void RegisterListener(object eventType, EventDelegate listener)
		{
			Add(this.listeners, eventType, listener);
		}

		/// <summary>Registers a listener for every event and action.</summary>
		public void RegisterListener(EventDelegate listener)
		{
			this.allEventListeners.Add(listener);
		}

		public void RemoveListener(object eventType, EventDelegate listener)
		{
			List<EventDelegate> list;
			if (this.listeners.TryGetValue(eventType, out list))
			{
				list.Remove(listener);
			}
		}

		/// <summary>Registers what to do when a running action of this type is skipped.</summary>
		public void RegisterSkippable(MynosActionType actionType, EventDelegate onSkip)
		{
			Add(this.skippables, actionType, onSkip);
		}

		private static void Add(Dictionary<object, List<EventDelegate>> table, object eventType, EventDelegate listener)
		{
			List<EventDelegate> list;
			if (!table.TryGetValue(eventType, out list))
			{
				list = new List<EventDelegate>();
				table.Add(eventType, list);
			}
			list.Add(listener);
		}
		#endregion

		#region sending
		public void QueueEvent(MynosEvent e)
		{
			this.queue.Enqueue(e);
		}

		public void QueueEvent(object eventType)
		{
			QueueEvent(new MynosEvent(eventType));
		}

		public void QueueEvent(object eventType, object eventData)
		{
			QueueEvent(new MynosEvent(eventType, eventData));
		}

		public void QueueEvent(object eventType, object eventData, string eventSource)
		{
			QueueEvent(new MynosEvent(eventType, eventData) { EventSource = eventSource });
		}

		/// <summary>Sends the event to its listeners now, before anything queued.</summary>
		public void FireImmediately(MynosEvent e)
		{
			Dispatch(e, e.Delay);
		}

		public void FireImmediately(object eventType, object eventData)
		{
			FireImmediately(new MynosEvent(eventType, eventData));
		}

		public void FireImmediately(object eventType, object eventData, string eventSource)
		{
			FireImmediately(new MynosEvent(eventType, eventData) { EventSource = eventSource });
		}

		/// <summary>
		/// Fires the event once its age reaches the delay, or now if there is none. The event's own Delay, at this call,
		/// is how long it runs.
		/// </summary>
		public void FireDelayed(float delay, MynosEvent e)
		{
			e.EventAge = 0f;
			e.SetSkipped(false);
			if (delay <= 0f)
			{
				Dispatch(e, e.Delay);
				return;
			}
			this.delayed.Add(new Scheduled { Event = e, Delay = delay, Duration = e.Delay });
		}

		public void FireDelayed(float delay, object eventType, object eventData, string eventSource)
		{
			FireDelayed(delay, new MynosEvent(eventType, eventData) { EventSource = eventSource });
		}
		#endregion

		#region processing
		public void ProcessEvents()
		{
			ProcessEvents(0f, false);
		}

		public void ProcessEvents(float dt)
		{
			ProcessEvents(dt, false);
		}

		/// <summary>
		/// Ages the delayed events and the running actions by dt, unless the game is paused, then sends every
		/// queued event and every delayed event that is due, in order, until none is left.
		/// </summary>
		public void ProcessEvents(float dt, bool paused)
		{
			if (!paused)
			{
				foreach (Scheduled s in this.delayed)
				{
					s.Event.EventAge += dt;
				}
				foreach (Scheduled s in this.running.ToArray())
				{
					s.Event.EventAge += dt;
					if (s.Event.EventAge >= s.Duration && !HasPending(s.Event.EventSource))
					{
						this.running.Remove(s);
					}
				}
			}

			while (true)
			{
				if (this.queue.Count > 0)
				{
					MynosEvent e = this.queue.Dequeue();
					Dispatch(e, e.Delay);
					continue;
				}

				Scheduled due = NextDue(paused);
				if (due == null)
				{
					break;
				}
				this.delayed.Remove(due);
				Dispatch(due.Event, due.Duration);
			}
		}

		private Scheduled NextDue(bool paused)
		{
			Scheduled due = null;
			foreach (Scheduled s in this.delayed)
			{
				if ((!paused || s.Delay <= 0f) && s.Event.EventAge >= s.Delay && (due == null || s.Delay - s.Event.EventAge < due.Delay - due.Event.EventAge))
				{
					due = s;
				}
			}
			return due;
		}

		private bool HasPending(string source)
		{
			return this.delayed.Exists(s => s.Event.EventSource == source);
		}

		private void Dispatch(MynosEvent e, float duration)
		{
			if (e.EventType != null && this.skippables.ContainsKey(e.EventType))
			{
				e.EventAge = 0f;
				this.running.Add(new Scheduled { Event = e, Duration = duration });
			}

			Stopwatch watch = this.Profiling ? Stopwatch.StartNew() : null;

			foreach (EventDelegate listener in this.allEventListeners.ToArray())
			{
				Call(listener, e);
			}

			List<EventDelegate> list;
			if (e.EventType != null && this.listeners.TryGetValue(e.EventType, out list))
			{
				foreach (EventDelegate listener in list.ToArray())
				{
					Call(listener, e);
				}
			}

			if (watch != null && e.EventType != null)
			{
				double seconds = watch.Elapsed.TotalSeconds;
				double sum;
				this.eventTimes.TryGetValue(e.EventType, out sum);
				this.eventTimes[e.EventType] = sum + seconds;
				this.TotalEventTime += seconds;
			}
		}

		private static void Call(EventDelegate listener, MynosEvent e)
		{
			try
			{
				listener(e);
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogError(string.Format("Error handling {0}: {1}", e, ex));
			}
		}
		#endregion

		#region skipping
		/// <summary>Skips the running actions and fires every pending action at once, marked as skipped.</summary>
		public void SkipCurrentActions()
		{
			SkipCurrentActions(null, null);
		}

		/// <summary>
		/// Skips the running actions of the source (null: of every source) and of the type (null: of every type),
		/// then fires their pending actions at once, marked as skipped, so that what they change still happens.
		/// </summary>
		public void SkipCurrentActions(string source, object eventType)
		{
			SkipRunning(source, eventType);

			List<Scheduled> pending = this.delayed.FindAll(s => Matches(s.Event, source, eventType));
			pending.Sort((a, b) => (a.Delay - a.Event.EventAge).CompareTo(b.Delay - b.Event.EventAge));
			foreach (Scheduled s in pending)
			{
				this.delayed.Remove(s);
				s.Event.SetSkipped(true);
				Dispatch(s.Event, 0f);
			}
		}

		/// <summary>
		/// Skips the running actions of the dialogue (the line that is being said) and brings its next actions forward.
		/// </summary>
		/// <returns>The time the dialogue's next actions were brought forward by.</returns>
		public float OnSkipCurrentDialogue(string dialogueName)
		{
			float timeLeft = 0f;
			foreach (Scheduled s in this.running)
			{
				if (Matches(s.Event, dialogueName, null))
				{
					timeLeft = System.Math.Max(timeLeft, s.Duration - s.Event.EventAge);
				}
			}

			this.shortenedInSkip = 0f;
			SkipRunning(dialogueName, null);
			if (timeLeft > this.shortenedInSkip)
			{
				ShortenDelays(timeLeft - this.shortenedInSkip, dialogueName);
			}
			return timeLeft;
		}

		/// <summary>Brings the pending events of the source forward by up to the given time.</summary>
		/// <returns>The time the nearest of them was brought forward by.</returns>
		public float ShortenDelays(float time, string source)
		{
			float shortened = 0f;
			foreach (Scheduled s in this.delayed)
			{
				if (s.Event.EventSource == source)
				{
					float cut = System.Math.Min(time, System.Math.Max(0f, s.Delay - s.Event.EventAge));
					s.Delay -= cut;
					shortened = System.Math.Max(shortened, cut);
				}
			}
			this.shortenedInSkip += shortened;
			return shortened;
		}

		private void SkipRunning(string source, object eventType)
		{
			foreach (Scheduled s in this.running.ToArray())
			{
				if (!Matches(s.Event, source, eventType))
				{
					continue;
				}
				this.running.Remove(s);
				s.Event.SetSkipped(true);
				foreach (EventDelegate onSkip in this.skippables[s.Event.EventType].ToArray())
				{
					Call(onSkip, s.Event);
				}
			}
		}

		private static bool Matches(MynosEvent e, string source, object eventType)
		{
			return (source == null || e.EventSource == source) && (eventType == null || object.Equals(e.EventType, eventType));
		}
		#endregion
	}
}
