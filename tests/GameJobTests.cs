/*
 * Runs the game's start-up jobs end to end: pausing, skipping, quitting, logging, variables,
 * trigger statements, entities, scenes with their history, and languages. Each test writes trigger
 * files through the base class, starts the game for a fixed number of frames, and then checks the
 * log file, the game's variables and the scene objects. The base class empties the trigger folder
 * before every test, so only the triggers a test writes here take part in its run.
 */
using System.IO;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;

namespace Zallelia.Mynos.Tests
{
	/// <summary>The jobs of the game's start, each run by trigger files and read in the log.</summary>
	public class GameJobTests : GameRunTestCase
	{
		/// <summary>
		/// Builds a condition operand that the condition reads from the user variable of this name
		/// at run time.
		/// </summary>
		private static ConditionValue Variable(string name)
		{
			return new ConditionValue { ValueType = ConditionValueType.UserVariable, Value = name };
		}

		/// <summary>
		/// Builds a condition operand holding a literal; numbers are given as text too, as "3"
		/// shows below.
		/// </summary>
		private static ConditionValue Constant(string value)
		{
			return new ConditionValue { ValueType = ConditionValueType.Constant, Value = value };
		}

		[UnitTest]
		public void TestStartPauseSkipAndQuit()
		{
			// Pausing and then resuming raises GameResumed, which starts Skip.xml below; the 30
			// second Wait here is what that trigger cuts short.
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.PauseGame, true),
				Action(MynosActionType.PauseGame, false),
				Action(MynosActionType.IgnoreAllInput, true),
				Action(MynosActionType.StopCurrentEvents),
				Action(MynosActionType.Wait, 30f),
				Action(MynosActionType.SetBool, new SetBoolActionData("afterWait", true)),
				Action(MynosActionType.QuitGame));
			// Waits half a second, then skips the running actions, so Start.xml goes on past its
			// long Wait to SetBool and QuitGame.
			AddTrigger("Skip.xml", MynosEventType.GameResumed,
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.SkipCurrentActions));

			// RunFrames stops as soon as a quit is requested, so 300 frames is only an upper
			// bound.
			StartGame(300);

			Assert.True(EngineHost.QuitRequested, "QuitGame ends the run");
			// Without the skip, the 30 second Wait would hold QuitGame back well past 60 frames.
			Assert.True(EngineHost.FrameCount < 60, "the skip brings the quit forward");
			Assert.NotNull(Game.GetComponent<SoundSystem>());
			Assert.NotNull(Game.GetComponent<TriggerSystem>());
			AssertLogged("Event GamePaused");
			AssertLogged("Event GameResumed");
			// Resuming sets the reserved GamePaused variable back to false, and the variable
			// system logs that change.
			AssertLogged("Variable name: GamePaused, value: False");
			Assert.True(Game.VariableSystem.GetBoolValue("afterWait"));
			Assert.True(Game.IgnoreInputCompletely);
			// StopCurrentEvents shows up in the log as a StopEntityMovement action.
			AssertLogged("Action StopEntityMovement");
		}

		[UnitTest]
		public void TestLogMessageAndEvents()
		{
			AddTrigger("Log.xml", MynosEventType.GameStarted, Action(MynosActionType.LogMessage, "Hello log"));
			// Captures console output so the test can check that LogMessage also writes to
			// standard output.
			var console = new StringWriter();
			TextWriter standard = System.Console.Out;
			System.Console.SetOut(console);
			try
			{
				StartGame(3);
			}
			finally
			{
				// Restores the console in finally, so a failing start can't leave later tests
				// writing into this writer.
				System.Console.SetOut(standard);
			}

			AssertLogged("INFO  Hello log");
			AssertLogged("DEBUG Event GameStarted");
			AssertLogged("DEBUG Action LogMessage: Data=Hello log, Source=Log");
			Assert.True(console.ToString().Contains("Hello log"));
			// The log is checked against GameInitializing to show that logging of events only
			// begins once the game has started.
			Assert.False(Log().Contains("GameInitializing"), "events before the start are not logged");
		}

		[UnitTest]
		public void TestVariables()
		{
			var rolls = new StatementFor { VariableName = "roll", End = 40 };
			rolls.Statements.Add(Block(Action(MynosActionType.SetRandomInt, new SetRandomIntActionData { VariableName = "coin", MinimumValue = 1, MaximumValue = 2 })));
			AddTrigger("Coin.xml", MynosEventType.GameStarted, rolls);
			AddTrigger("Variables.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetBool, new SetBoolActionData("open", false)),
				Action(MynosActionType.ToggleBool, "open"),
				Action(MynosActionType.SetInt, new SetIntActionData("count", 5)),
				Action(MynosActionType.IncrementInt, "count"),
				Action(MynosActionType.IncrementInt, "count"),
				Action(MynosActionType.DecrementInt, "count"),
				Action(MynosActionType.SetString, new SetStringActionData("name", "count")),
				Action(MynosActionType.SetIntByVariable, new SetStringActionData("copy", "count")),
				Action(MynosActionType.SetBoolByVariable, new SetStringActionData("openCopy", "open")),
				Action(MynosActionType.SetStringByVariable, new SetStringActionData("nameCopy", "name")),
				Action(MynosActionType.SetRandomInt, new SetRandomIntActionData { VariableName = "dice", MinimumValue = 6, MaximumValue = 1 }),
				Action(MynosActionType.AskForVariableToExist, "count"));

			// The count goes 5, 6, 7 and then back down to 6, so copy ends at 6, while the log
			// still holds the change event for 7. open goes from false to true, and openCopy
			// copies that true.
			StartGame(3);

			VariableSystem variables = Game.VariableSystem;
			Assert.True(variables.GetBoolValue("openCopy"));
			Assert.Equal(6, variables.GetIntValue("copy"));
			Assert.Equal("count", variables.GetStringValue("nameCopy"));
			// The bounds are given as minimum 6 and maximum 1, reversed on purpose; the result
			// must still lie between 1 and 6.
			int dice = variables.GetIntValue("dice");
			Assert.True(dice >= 1 && dice <= 6, "dice " + dice);
			AssertLogged("Variable name: coin, value: 2"); // the maximum is one of the values
			Assert.True(variables.GetBoolValue(ReservedVariable.AskedVariableExists.ToString()));
			AssertLogged("Event IntVariableValueChanged: Data=Variable name: count, value: 7");
			AssertLogged("Event BoolVariableValueChanged: Data=Variable name: open, value: True");
			AssertLogged("Event StringVariableValueChanged: Data=Variable name: name, value: count");
			// The reserved TriggeringInt holds the name of the last int variable set, which is
			// dice, not a value.
			Assert.Equal("dice", variables.GetStringValue(ReservedVariable.TriggeringInt.ToString()));
		}

		[UnitTest]
		public void TestTriggerFilesStatementsAndScenes()
		{
			// Reads i after the loop has finished; the loop leaves it above 3, and "a" always
			// equals "a", so FireTrigger runs.
			var condition = new ConditionAnd
			{
				First = new ConditionInt { Comparison = ComparisonTypeInt.GreaterThan, FirstValue = Variable("i"), SecondValue = Constant("3") },
				Second = new ConditionString { Comparison = ComparisonTypeString.Equal, FirstValue = Constant("a"), SecondValue = Constant("a") }
			};
			// Runs from 1 to 4 inclusive, so the four increments leave sum at 4.
			var loop = new StatementFor { VariableName = "i", Start = 1, End = 4 };
			loop.Statements.Add(Block(Action(MynosActionType.IncrementInt, "sum")));
			var statementIf = new StatementIf { Condition = condition };
			statementIf.StatementsThen.Add(Block(Action(MynosActionType.FireTrigger, "Fired")));
			// again is set to true just before the while loop, and the body sets it to false, so
			// the body runs exactly once.
			var statementWhile = new StatementWhile { Condition = new ConditionBool { Value = Variable("again") } };
			statementWhile.Statements.Add(Block(Action(MynosActionType.SetBool, new SetBoolActionData("again", false))));
			AddTrigger("Main.xml", MynosEventType.GameStarted, new StatementNoOp(), loop, statementIf,
				Block(Action(MynosActionType.SetBool, new SetBoolActionData("again", true))), statementWhile,
				Block(Action(MynosActionType.SetTriggerActive, new SetBoolActionData("Muted", false)),
					Action(MynosActionType.ChangeScene, "Hall")));
			// Listens to GameInitializing, which has already passed by the time Main.xml runs, so
			// fired can only become true through FireTrigger. The .myn extension makes AddTrigger
			// write this file encrypted.
			AddTrigger("Fired.myn", MynosEventType.GameInitializing, Action(MynosActionType.SetBool, new SetBoolActionData("fired", true)));
			AddTrigger("Muted.xml", MynosEventType.SceneChanged, Action(MynosActionType.SetBool, new SetBoolActionData("muted", true)));
			// Lives in the Hall trigger folder, and AddSceneList ties that folder to the Hall
			// scene, so this trigger runs on Hall's SceneChanged.
			AddTrigger("Hall/InHall.myn", MynosEventType.SceneChanged, Action(MynosActionType.SetString, new SetStringActionData("hall", "entered")));
			AddSceneList("Hall", "Hall");

			StartGame(10);

			VariableSystem variables = Game.VariableSystem;
			Assert.Equal(4, variables.GetIntValue("sum"));
			Assert.True(variables.GetBoolValue("fired"), "FireTrigger runs a trigger of another event");
			Assert.False(variables.GetBoolValue("again"));
			Assert.False(variables.GetBoolValue("muted"), "an inactive trigger does not run");
			Assert.Equal("entered", variables.GetStringValue("hall"));
			AssertLogged("Event TriggerFinished: Data=Main");
		}

		[UnitTest]
		public void TestEntities()
		{
			var door = new GameObject("Door");
			door.AddComponent<EntityComponent>().Id = 7;
			var box = new GameObject("Box");
			box.AddComponent<EntityComponent>().Id = 8;
			AddTrigger("Entities.xml", MynosEventType.GameStarted,
				Action(MynosActionType.DeactivateEntity, 7),
				Action(MynosActionType.DestroyEntity, 8),
				Action(MynosActionType.Wait, 0.1f),
				Action(MynosActionType.ActivateEntity, 7));

			// After two frames the 0.1 second Wait has not yet passed, so the door is still
			// inactive.
			StartGame(2);
			Assert.Equal(door, Game.EntitySystem.GetEntity(7));
			Assert.False(door.activeSelf);
			RunFrames(5);

			Assert.True(door.activeSelf);
			// Compares with == so that Unity's equality counts the destroyed object as null.
			Assert.True(box == null, "destroyed");
			AssertLogged("Event EntityDeactivated: Data=7");
			AssertLogged("Event EntityDestroyed: Data=8");
			AssertLogged("Event EntityActivated: Data=7");
		}

		[UnitTest]
		public void TestScenesAndTheirHistory()
		{
			var lamp = new GameObject("Lamp");
			lamp.AddComponent<EntityComponent>().Id = 5;
			// Start goes to Hall, Hall's first entry deactivates the lamp and goes to Garden, and
			// Garden waits one second and goes back to Hall.
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.ChangeScene, "Hall"));
			AddTrigger("Hall/Leave.xml", MynosEventType.EnteredSceneFirstTime,
				Action(MynosActionType.DeactivateEntity, 5),
				Action(MynosActionType.ChangeScene, "Garden"));
			AddSceneList("Hall", "Hall");
			AddTrigger("Garden/Back.xml", MynosEventType.EnteredSceneFirstTime,
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.ChangeScene, "Hall"));
			AddSceneList("Garden", "Garden");

			StartGame(10);
			Assert.Equal("Garden", Application.loadedLevelName);
			// the stand-in keeps objects across level loads: the hall's lamp is new when the hall is loaded again
			lamp.SetActive(true);
			RunFrames(40);

			Assert.Equal("Hall", Application.loadedLevelName);
			Assert.False(lamp.activeSelf, "the history of the hall is replayed on re-entry");
			AssertLogged("Event EnteredSceneFirstTime: Data=Hall");
			AssertLogged("Event EnteredSceneFirstTime: Data=Garden");
			AssertLogged("Event SceneChanged: Data=Hall");
			AssertLogged("Action DeactivateEntity: Data=5, Source=SceneSystem.LoadSceneHistory");
			Assert.False(Log().Contains("ERROR"));

			// Marks the log length here, so the later checks only read what the reset itself
			// writes.
			int reset = Log().Length;
			// Sends a ResetScene action; the test expects Hall to reload without replaying its
			// recorded actions.
			Game.EventManager.QueueEvent(MynosActionType.ResetScene, string.Empty);
			RunFrames(5);
			string afterReset = Log().Substring(reset);
			Assert.True(afterReset.Contains("Event SceneChanged: Data=Hall"), "the scene is loaded again");
			Assert.False(afterReset.Contains("DeactivateEntity"), "without its history");
		}

		[UnitTest]
		public void TestLanguages()
		{
			AddTrigger("Languages.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetLanguage, "english"),
				Action(MynosActionType.SetVoiceLanguage, "german"));

			StartGame(3);

			// Message 1 is read from the english language file, which SetLanguage selected.
			Assert.Equal("Welcome to Mynos.", Game.LanguageMessage(1));
			Assert.Equal("german", Game.VoiceLanguage);
			Assert.Equal("english", Game.VariableSystem.GetStringValue(ReservedVariable.CurrentLanguage.ToString()));
			AssertLogged("Event LanguageChanged: Data=english");
			AssertLogged("Event VoiceLanguageChanged: Data=german");
		}
	}
}
