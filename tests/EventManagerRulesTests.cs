using System.Collections.Generic;
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	/// <summary>The event core's rules that every system rests on: order, delays, pause, skipping.</summary>
	public class EventManagerRulesTests : TestCase
	{
		private EventManager events;
		private List<string> received;

		public override void SetUp()
		{
			events = new EventManager();
			received = new List<string>();
		}

		private void Listen(object type)
		{
			// Records the event type, with " skipped" appended when the event arrives marked as
			// skipped.
			events.RegisterListener(type, e => received.Add(e.EventType + (e.GetSkipped() ? " skipped" : string.Empty)));
		}

		private static MynosEvent Event(object type, string source, float runs = 0f)
		{
			// runs sets the event's own Delay, the time its action runs, not the delay it is fired
			// after.
			return new MynosEvent(type) { EventSource = source, Delay = runs };
		}

		[UnitTest]
		public void TestOrderDelaysAndPause()
		{
			Listen(MynosActionType.SetBool);
			Listen(MynosActionType.SetInt);
			Listen(MynosEventType.GameStarted);
			Listen(MynosActionType.SetString);
			events.FireDelayed(1f, Event(MynosActionType.SetInt, "a"));
			events.FireDelayed(1f, Event(MynosActionType.SetBool, "a"));
			events.QueueEvent(MynosEventType.GameStarted);
			// A zero delay delivers at once, ahead of the queued GameStarted, which waits for
			// ProcessEvents.
			events.FireDelayed(0f, Event(MynosActionType.SetString, "a"));
			Assert.Equal("SetString", string.Join(",", received));

			// With the flag true the queued event is delivered but delayed events do not advance.
			// Two half seconds unflagged reach the one-second delay. Equal delays arrive in firing
			// order, whatever the listener order.
			events.ProcessEvents(2f, true);
			Assert.Equal("SetString,GameStarted", string.Join(",", received));
			events.ProcessEvents(0.5f, false);
			Assert.Equal(2, received.Count);
			events.ProcessEvents(0.5f, false);
			Assert.Equal("SetString,GameStarted,SetInt,SetBool", string.Join(",", received));
		}

		[UnitTest]
		public void TestListenerForAllEventsAndRemovedListener()
		{
			var all = new List<object>();
			EventManager.EventDelegate listener = e => received.Add("removed");
			events.RegisterListener(e => all.Add(e.EventType));
			// A throwing listener does not stop the others on the same event. The removed listener
			// gets nothing, and the all-events listener sees both events.
			events.RegisterListener(MynosActionType.SetBool, e => { throw new System.InvalidOperationException("a failing listener"); });
			events.RegisterListener(MynosActionType.SetBool, listener);
			events.RemoveListener(MynosActionType.SetBool, listener);
			Listen(MynosActionType.SetBool);

			events.QueueEvent(MynosActionType.SetBool, null, "test");
			events.QueueEvent(MynosEventType.GameStarted);
			events.ProcessEvents();

			Assert.Equal("SetBool", string.Join(",", received));
			Assert.Equal(2, all.Count);
		}

		[UnitTest]
		public void TestSkipCurrentActionsOfASource()
		{
			var skipped = new List<MynosEvent>();
			events.RegisterSkippable(MynosActionType.Wait, skipped.Add);
			Listen(MynosActionType.SetBool);
			Listen(MynosActionType.SetInt);
			MynosEvent wait = Event(MynosActionType.Wait, "cutscene", 5f);
			events.FireDelayed(0f, wait);
			events.FireDelayed(5f, Event(MynosActionType.SetBool, "cutscene"));
			events.FireDelayed(5f, Event(MynosActionType.SetInt, "other"));
			events.ProcessEvents(1f);

			// The running Wait goes to its skippable handler and the pending SetBool of the same
			// source arrives at once, marked skipped. The "other" source keeps its remaining 4
			// seconds.
			events.SkipCurrentActions("cutscene", null);

			Assert.Equal(wait, skipped[0]);
			Assert.Equal("SetBool skipped", string.Join(",", received));
			events.ProcessEvents(4f);
			Assert.Equal("SetBool skipped,SetInt", string.Join(",", received));
		}

		[UnitTest]
		public void TestShortenDelaysAndSkipDialogueLine()
		{
			var skipped = new List<MynosEvent>();
			events.RegisterSkippable(MynosActionType.SpeakText, skipped.Add);
			Listen(MynosActionType.EndCurrentDialogue);
			events.FireDelayed(0f, Event(MynosActionType.SpeakText, "dialogue", 4f));
			events.FireDelayed(4f, Event(MynosActionType.EndCurrentDialogue, "dialogue"));
			events.ProcessEvents(1f);

			// A 4-second line after 1 second leaves 3 seconds, which is returned. The pending end
			// is cut to no delay but is delivered only by the next ProcessEvents.
			Assert.Equal(3f, events.OnSkipCurrentDialogue("dialogue"));
			Assert.Equal(1, skipped.Count);
			Assert.Equal(0, received.Count);
			Assert.Equal(0f, events.ShortenDelays(1f, "nobody"));
			events.ProcessEvents(0f);
			Assert.Equal("EndCurrentDialogue", string.Join(",", received));
		}
	}
}
