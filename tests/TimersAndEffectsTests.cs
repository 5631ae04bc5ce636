/*
 * Each test registers its triggers before StartGame runs the given number of frames, then advances
 * with RunFrames or queues events. A queued event needs at least one more frame before it is
 * handled. Counts of log lines show how often something happened, and Labels collects the text of
 * drawn labels for the credits and overlay checks.
 */
using System.IO;
using System.Linq;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;

namespace Zallelia.Mynos.Tests
{
	/// <summary>
	/// Timers, decisions, objectives, positions, lights, shaking, credits, screenshots and the profiling overlay, each
	/// run from the game's start by trigger files or input, and read in the log, the variables, the scene or the screen.
	/// </summary>
	public class TimersAndEffectsTests : GameRunTestCase
	{
		private static string[] Labels()
		{
			return EngineHost.Drawn.Where(d => d.Kind == "Label").Select(d => d.Text).ToArray();
		}

		[UnitTest]
		public void TestTimers()
		{
			// Bell elapses at 0.5 and 1.0 s and is stopped at 1.2 s, so twice. Once elapses a
			// single time between 0.2 and 0.4 s. Held is paused at once; after being unpaused at
			// 1.2 s it elapses 0.1 s later, last of all, which is why TriggeringTimer holds held.
			AddTrigger("Timers.xml", MynosEventType.GameStarted,
				Action(MynosActionType.AddTimer, new TimerData { Name = "bell", DurationTime = 0.5f, Periodic = 1 }),
				Action(MynosActionType.AddTimer, new TimerData { Name = "once", RandomDuration = 1, MinTime = 0.2f, MaxTime = 0.4f, ElapseCountTotal = 1 }),
				Action(MynosActionType.AddTimer, new TimerData { Name = "held", DurationTime = 0.1f, ElapseCountTotal = 1 }),
				Action(MynosActionType.PauseTimer, new SetBoolActionData("held", true)),
				Action(MynosActionType.Wait, 1.2f),
				Action(MynosActionType.StopTimer, "bell"),
				Action(MynosActionType.PauseTimer, new SetBoolActionData("held", false)));

			StartGame(75);

			Assert.Equal(2, Count("Event TimerElapsed: Data=bell"));
			Assert.Equal(1, Count("Event TimerElapsed: Data=once"));
			Assert.Equal(1, Count("Event TimerElapsed: Data=held"));
			Assert.Equal("held", Game.VariableSystem.GetStringValue(ReservedVariable.TriggeringTimer.ToString()));
			// No timer is left: bell was stopped, and each of the other two used up its single
			// elapse.
			Assert.Equal(0, Game.GetComponent<TimerSystem>().TimersCount);
		}

		[UnitTest]
		public void TestTimersHeldBackPausedAndEndedByASceneChange()
		{
			// Later needs 0.5 s of running time but gets only 0.2 s before the one-second pause,
			// and the scene change right after the pause removes both timers.
			AddTrigger("Timers.xml", MynosEventType.GameStarted,
				Action(MynosActionType.AddTimer, new TimerData { Name = "zero", Periodic = 1 }),
				Action(MynosActionType.AddTimer, new TimerData { Name = "later", DurationTime = 0.5f, Periodic = 1 }),
				Action(MynosActionType.Wait, 0.2f),
				Action(MynosActionType.PauseEventQueuesAndTimers, true),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.PauseEventQueuesAndTimers, false),
				Action(MynosActionType.ChangeScene, "Hall"));

			StartGame(60);

			// a duration that is not positive elapses once and then waits 1 s instead of looping in one update
			Assert.Equal(1, Count("Event TimerElapsed: Data=zero"));
			Assert.Equal(0, Count("Event TimerElapsed: Data=later"));
			Assert.Equal(0, Game.GetComponent<TimerSystem>().TimersCount);
		}

		[UnitTest]
		public void TestDecisions()
		{
			AddTrigger("Decide.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetInt, new SetIntActionData("coins", 3)),
				Action(MynosActionType.MakeDecision, new SetIntActionData("Door", 2)));

			StartGame(3);

			// MakeDecision stores the value under the given name with Decision put in front, and
			// TriggeringDecision holds that full name.
			Assert.Equal(2, Game.VariableSystem.GetIntValue("DecisionDoor"));
			Assert.Equal("DecisionDoor", Game.VariableSystem.GetStringValue(ReservedVariable.TriggeringDecision.ToString()));
			Assert.Equal(1, Count("Event DecisionMade"));
		}

		[UnitTest]
		public void TestDecisionOfATriggerRunTwice()
		{
			// Gate elapses at 0.2 and 0.4 s within the 15 frames, so the decision trigger runs
			// twice, and the name is still DecisionGate, not prefixed twice.
			AddTrigger("Timer.xml", MynosEventType.GameStarted,
				Action(MynosActionType.AddTimer, new TimerData { Name = "gate", DurationTime = 0.2f, Periodic = 1 }));
			AddTrigger("Decide.xml", MynosEventType.TimerElapsed, Action(MynosActionType.MakeDecision, new SetIntActionData("Gate", 7)));

			StartGame(15);

			Assert.Equal(2, Count("Action MakeDecision"));
			Assert.Equal("DecisionGate", Game.VariableSystem.GetStringValue(ReservedVariable.TriggeringDecision.ToString()));
		}

		[UnitTest]
		public void TestObjectives()
		{
			// Writes an objective with id 21 whose parent is 20, the id the FindKey objective is
			// looked up by below.
			File.WriteAllText(Path.Combine(Application.dataPath, "Resources/Objectives/OpenDoor.prefab"), "EntityComponent Id=21\nObjectiveComponent ParentId=20\n");
			AddTrigger("Objectives.xml", MynosEventType.GameStarted,
				Action(MynosActionType.AddObjective, "Objectives/FindKey"),
				Action(MynosActionType.AddObjective, "Objectives/OpenDoor"),
				Action(MynosActionType.SetObjectiveDone, new IntBoolData(20, true)),
				Action(MynosActionType.ShowObjectives, false));

			StartGame(3);

			GameObject findKey = Game.EntitySystem.GetEntity(20), openDoor = Game.EntitySystem.GetEntity(21);
			// Both objectives sit under one Objectives object, with OpenDoor nested under its
			// parent FindKey.
			GameObject master = findKey.transform.parent.gameObject;
			Assert.Equal("Objectives", master.name);
			Assert.Equal(findKey.transform, openDoor.transform.parent);
			Assert.True(findKey.GetComponent<ObjectiveComponent>().IsDone);
			Assert.False(master.activeSelf, "ShowObjectives false hides them");

			// Saving and loading rebuilds the objectives: the old objects are destroyed, which
			// Unity's null check shows, and the new OpenDoor again hangs under FindKey, which
			// hangs under Objectives.
			Game.EventManager.QueueEvent(MynosActionType.SaveGame, "objectives");
			RunFrames(2);
			Game.EventManager.QueueEvent(MynosActionType.LoadGame, "objectives");
			RunFrames(5);
			Assert.True(findKey == null && master == null, "the old objectives are gone");
			Assert.Equal(GameObject.Find("Objectives").transform, Game.EntitySystem.GetEntity(21).transform.parent.parent);

			// After 21 is removed, one objective is left and nothing has logged an error.
			Game.EventManager.QueueEvent(MynosActionType.RemoveObjective, 21);
			RunFrames(2);
			Assert.Equal(1, Game.GetComponent<ObjectiveSystem>().CurrentObjectives.Dictionary.Count);
			Assert.False(Log().Contains("ERROR"));
		}

		[UnitTest]
		public void TestObjectivesOfTheSaveAreLoaded()
		{
			// Add, save, remove and load run in one action list, so the load has to bring
			// objective 20 back after its removal.
			AddTrigger("Objectives.xml", MynosEventType.GameStarted,
				Action(MynosActionType.AddObjective, "Objectives/FindKey"),
				Action(MynosActionType.SaveGame, "goal"),
				Action(MynosActionType.RemoveObjective, 20),
				Action(MynosActionType.LoadGame, "goal"));

			StartGame(8);

			Assert.True(Game.GetComponent<ObjectiveSystem>().CurrentObjectives.ContainsKey(20), "the saved objective is back");
			Assert.Equal("Objectives", Game.EntitySystem.GetEntity(20).transform.parent.name);
		}

		[UnitTest]
		public void TestPositionsAndLights()
		{
			GameObject lamp = Entity("Lamp", 41), table = Entity("Table", 42);
			lamp.AddComponent<Light>();
			table.transform.position = new Vector3(4, 0, 2);
			// The lamp takes the table's position, a scale of 2, and a light with green 0.5 and
			// intensity 2.
			AddTrigger("Place.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetPositionByEntity, new IntIntData { FirstInt = 41, SecondInt = 42 }),
				Action(MynosActionType.SetScale, new IntVector3FData { Int = 41, Vector3F = new Vector3F(2, 2, 2) }),
				Action(MynosActionType.SetLight, new LightData { EntityId = 41, ColorR = 1, ColorG = 0.5f, Intensity = 2 }));

			StartGame(3);

			Assert.Equal(new Vector3F(4, 0, 2), lamp.transform.position.ToMynosVector());
			Assert.Equal(new Vector3F(2, 2, 2), lamp.transform.localScale.ToMynosVector());
			Assert.Equal(0.5f, lamp.GetComponent<Light>().color.g);
			Assert.Equal(2f, lamp.GetComponent<Light>().intensity);
		}

		[UnitTest]
		public void TestShaking()
		{
			GameObject bell = Entity("Bell", 50);
			// With UseTimer off, only the StartShaking action below moves the bell.
			bell.AddComponent<ShakeComponent>().UseTimer = false;
			bell.transform.position = new Vector3(1, 1, 0);
			AddTrigger("Shake.xml", MynosEventType.GameStarted,
				Action(MynosActionType.StartShaking, new ShakeData { EntityId = 50, Intensity = 100, ShakePointsNumber = 4, WaitingTime = 100 }));

			StartGame(4);
			Assert.True(bell.transform.position != new Vector3(1, 1, 0), "shaken");
			// After 34 frames the shake is over and the bell is back where it started.
			RunFrames(30);
			Assert.Equal(new Vector3(1, 1, 0), bell.transform.position);

			// the system's first interval is 4 to 16 s; the ones after it come from the timer's own times
			Game.EventManager.QueueEvent(MynosActionType.SetShakeTimer, new ShakeData { EntityId = 50, UseTimer = true, MinTime = 0.5f, MaxTime = 1f });
			// Worked through: with the first interval at most 16 s and the later ones at most 1 s,
			// shakes come by 16, 17 and 18 s, inside the 20 s that 600 frames give at 30 frames a
			// second.
			RunFrames(600);
			Assert.True(Count("Action StartShaking") >= 3, "shaken at random intervals");
		}

		[UnitTest]
		public void TestShakeTimerAfterAComponentWithoutOne()
		{
			// The bell without a timer comes before the chime, and the chime's timer must still
			// run; 500 frames are about 16.7 s, past the 16 s upper bound of the first interval.
			Entity("Bell", 50).AddComponent<ShakeComponent>().UseTimer = false;
			Entity("Chime", 51).AddComponent<ShakeComponent>();

			// the system's first interval is 4 to 16 s
			StartGame(500);
			Assert.True(Count("Action StartShaking") >= 1, "the chime's timer shakes it");
		}

		[UnitTest]
		public void TestCreditsOfTheCurrentLanguage()
		{
			// The German credits' first line begins with <b>, and the drawn label is Abspann
			// without it.
			File.WriteAllText(Path.Combine(Application.dataPath, "GameData/Credits/german.txt"), "<b>Abspann\nDank");
			AddTrigger("Credits.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetLanguage, "german"),
				Action(MynosActionType.ShowCredits),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.StopCredits));

			StartGame(10);
			float top = EngineHost.Drawn.First(d => d.Text == "Abspann").Rect.y;
			RunFrames(10);
			// A smaller y is higher on the screen, so a falling y means the credits move up.
			Assert.True(EngineHost.Drawn.First(d => d.Text == "Abspann").Rect.y < top, "the credits scroll up");
			// StopCredits at 1 s removes the credits, and the stop event names OnStopCredits as
			// its source.
			RunFrames(15);
			Assert.False(Labels().Contains("Abspann"));
			AssertLogged("Event CreditsStarted");
			AssertLogged("Event CreditsStopped: Data=null, Source=CreditsSystem.OnStopCredits");
		}

		[UnitTest]
		public void TestCreditsEndWhenScrolledOut()
		{
			StartGame(1);
			// A screen only 100 pixels high lets the default credits scroll out within 80 frames,
			// so UpdateSystem ends them with no StopCredits.
			Screen.SetResolution(1000, 100, false, 60);
			Game.EventManager.QueueEvent(MynosActionType.ShowCredits);
			RunFrames(3);
			Assert.True(Labels().Contains("Mynos"));
			RunFrames(80);

			Assert.False(Labels().Contains("Mynos"));
			AssertLogged("Event CreditsStopped: Data=null, Source=CreditSystem.UpdateSystem");
		}

		[UnitTest]
		public void TestScreenshots()
		{
			AddTrigger("Shots.xml", MynosEventType.GameStarted,
				Action(MynosActionType.TakeScreenshot, "first"),
				Action(MynosActionType.TakeScreenshotByDate),
				Action(MynosActionType.Wait, 0.2f),
				Action(MynosActionType.DeleteScreenshot, "first"),
				Action(MynosActionType.DeleteScreenshot, "first"));

			StartGame(3);
			string folder = Application.persistentDataPath + "/Screenshots/", first = folder + "first.png";
			byte[] image = File.ReadAllBytes(first);
			// A PNG has an 8-byte signature, then the IHDR chunk's length and type, before its
			// width and height, so bytes 16 to 19 and 20 to 23 are the big-endian width and
			// height.
			Assert.Equal(Screen.width, image[16] << 24 | image[17] << 16 | image[18] << 8 | image[19]);
			Assert.Equal(Screen.height, image[20] << 24 | image[21] << 16 | image[22] << 8 | image[23]);
			RunFrames(10);

			Assert.False(File.Exists(first));
			AssertLogged("Event ScreenshotTaken: Data=" + first);
			// The date-named screenshot is matched only by its prefix; the second delete of first
			// finds no file and logs no second deleted event.
			AssertLogged("Event ScreenshotTaken: Data=" + folder + "Screenshot--");
			Assert.Equal(1, Count("Event ScreenshotDeleted: Data=" + first));
		}

		[UnitTest]
		public void TestProfilingOverlay()
		{
			StartGame(40);
			Assert.False(Labels().Contains("FPS: 30"), "the overlay is off until its keys");
			// With F10, F11 and F12 held, the overlay draws the frame rate and a percentage label
			// for each event and each system.
			Input.SetKey(KeyCode.F10, true);
			Input.SetKey(KeyCode.F11, true);
			Input.SetKey(KeyCode.F12, true);
			RunFrames(3);

			string[] labels = Labels();
			Assert.True(labels.Contains("FPS: 30"));
			Assert.True(labels.Any(l => l.StartsWith("GameStarted: ") && l.EndsWith("% ")));
			Assert.True(labels.Any(l => l.StartsWith("TimerSystem: ") && l.EndsWith("% ")));
		}
	}
}
