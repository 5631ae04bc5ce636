/*
 * Adds a timer through game events and then drives TimerSystem.UpdateSystem directly with chosen
 * time steps. It checks the timer count and how many TimerElapsed events arrive. SetUp prepares a
 * one-shot, fixed 10-second timer with a 1 to 2 second random range and a single elapse, and tests
 * adjust it before firing AddTimer.
 */
using Zallelia.Mynos.EventData;
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	public class TimerSystemTest : MynosTestCase
	{
		private TimerSystem timerSystem;
		private TimerData timerData;
		private int elapseCount;
		
		public TimerSystemTest()
		{
		}
		
		public override void SetUp()
		{
			base.SetUp();
			
			timerSystem = Game.SystemManager.GetSystem(typeof(TimerSystem)) as TimerSystem;
			timerData = new TimerData();
			
			timerData.Name = "harry";
            timerData.MaxTime = 2.0f;
            timerData.MinTime = 1.0f;
			timerData.SetPeriodic(false);
			timerData.SetUseRandomDuration(false);
			timerData.ElapseCountTotal = 1;
			timerData.DurationTime = 10.0f;
			
             elapseCount = 0;
		}
		
		[UnitTest]
		public void TestAddTimer()
		{		
			Assert.Equal(0, timerSystem.TimersCount);
            Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.AddTimer, timerData));
			Assert.Equal(1, timerSystem.TimersCount);
		}
		
		[UnitTest]
		public void TestStopTimer()
		{		
            Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.AddTimer, timerData));
			Assert.Equal(1, timerSystem.TimersCount);
            // Stopping addresses the timer by its Name alone.
            Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.StopTimer, timerData.Name));
			Assert.Equal(0, timerSystem.TimersCount);
		}

		[UnitTest]
		public void TestTimerDuration()
		{		
            Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.AddTimer, timerData));
			// Trace: a step of 5 out of a 10-second duration leaves the timer in place; a further
			// 5 reaches 10, and the test expects the timer to be removed at that point.
			timerSystem.UpdateSystem(5.0f);
			Assert.Equal(1, timerSystem.TimersCount);
			timerSystem.UpdateSystem(5.0f);
			Assert.Equal(0, timerSystem.TimersCount);
		}
		
		[UnitTest]
		public void TestRandomTimerDuration()
		{		
			timerData.SetUseRandomDuration(true);
			
            Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.AddTimer, timerData));
			timerSystem.UpdateSystem(0.5f);
			Assert.Equal(1, timerSystem.TimersCount);
			// The test assumes a random length between MinTime 1 and MaxTime 2: 0.5 is below
			// either bound, while 0.5 plus 2.0 gives 2.5, past the maximum, so removal is expected
			// whatever value was drawn.
			timerSystem.UpdateSystem(2.0f);
			Assert.Equal(0, timerSystem.TimersCount);
		}

		[UnitTest]
		public void TestTimerElapseCount()
		{		
			timerData.ElapseCountTotal = 7;
			Game.EventManager.RegisterListener(MynosEventType.TimerElapsed, OnTimerElapsed);
			
            Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.AddTimer, timerData));
			// Trace with a 10-second duration: one 30-second step is expected to yield 3 elapses,
			// and a further 100 seconds would give 10 more, but the total stops at
			// ElapseCountTotal 7. ProcessEvents is called before each check so that queued
			// TimerElapsed events reach the listener.
			timerSystem.UpdateSystem(30.0f);
			Game.EventManager.ProcessEvents();
			
			Assert.Equal(3, elapseCount);
			timerSystem.UpdateSystem(100.0f);
			Game.EventManager.ProcessEvents();
			Assert.Equal(7, elapseCount);
		}
		
		private void OnTimerElapsed(MynosEvent e)
		{
			elapseCount++;
		}
	}
}
