/*
 * Exercises a standalone EventManager rather than one owned by a game. Handlers flip shared flags,
 * and the tests check those flags after queued or delayed events are processed. SetUp resets the
 * flag and the counter and makes a new event-type key for every test.
 */
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	public class EventManagerTest : TestCase
	{
		private bool done;
		private EventManager eventmanager;
		private object eventType;
		private int eventCount;
		
		public EventManagerTest()
		{
		}
		
		public override void SetUp()
		{
			base.SetUp();
			eventmanager = new EventManager();
			done = false;
			eventCount = 0;
			// A plain object serves as the event type, so the key matches only listeners
			// registered in the same test.
			eventType = new object();
		}
		
		[UnitTest]
		public void TestFireEventWithSingleListener()
		{		
			eventmanager.RegisterListener(eventType, OnEvent);
			
			var e = new MynosEvent(eventType);
			eventmanager.QueueEvent(e);
			eventmanager.ProcessEvents();
			
			Assert.Equal(true, done);
		}
		
		[UnitTest]
		public void TestFireEventWithMultipleListeners()
		{		
			// The same handler is registered twice, and done becomes true only on the second call,
			// so the test expects both registrations to be invoked.
			eventmanager.RegisterListener(eventType, OnMultipleListenerEvent);
			eventmanager.RegisterListener(eventType, OnMultipleListenerEvent);
			
			var e = new MynosEvent(eventType);
			eventmanager.QueueEvent(e);
			eventmanager.ProcessEvents();
			
			Assert.Equal(true, done);
		}
		
		[UnitTest]
		public void TestFireEventWithoutListener()
		{		
			// No assert: the test passes as long as processing an event that nobody listens to
			// does not throw.
			var e = new MynosEvent(eventType);
			eventmanager.QueueEvent(e);
			eventmanager.ProcessEvents();
		}
		
		[UnitTest]
		public void TestFireDelayedEvent()
		{		
			eventmanager.RegisterListener(eventType, OnEvent);
			
			var e = new MynosEvent(eventType);
			eventmanager.FireDelayed(1.0f, e);
			// Trace: with a delay of 1.0, nothing fires after 0.5 has elapsed; a second 0.5 brings
			// the total to exactly 1.0, and the test expects the event to fire at that point.
			eventmanager.ProcessEvents(0.5f);
			Assert.Equal(false, done);
			eventmanager.ProcessEvents(0.5f);
			Assert.Equal(true, done);
		}
		
		private void OnEvent(MynosEvent e)
		{
			done = true;
		}
		
		private void OnMultipleListenerEvent(MynosEvent e)
		{
			eventCount++;
			if (eventCount > 1)
			{
				done = true;
			}
		}
	}
}
