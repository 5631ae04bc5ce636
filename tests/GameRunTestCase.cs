using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Tests
{
	/// <summary>
	/// Starts the game as the example does, on a data folder of the test's own: the example's data with the test's
	/// trigger files in place of the example's trigger, then reads what the run wrote to the log file.
	/// </summary>
	public class GameRunTestCase : TestCase
	{
		private string gameData;
		private string dataFolder;

		protected MynosGame Game { get; private set; }

		public override void SetUp()
		{
			// Clears the engine host first, so nothing from an earlier test remains.
			NewScene();
			gameData = Application.dataPath;
			// A fixed temp folder, wiped first so that appended language rows and written files
			// from an earlier run do not carry over.
			dataFolder = Path.Combine(Path.GetTempPath(), "MynosGameData");
			if (Directory.Exists(dataFolder))
			{
				Directory.Delete(dataFolder, true);
			}
			foreach (string file in Directory.GetFiles(gameData, "*", SearchOption.AllDirectories))
			{
				// Kept relative to the data path, so the copy mirrors the original tree.
				string copy = Path.Combine(dataFolder, Path.GetRelativePath(gameData, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			// The example's triggers are removed, so only the test's trigger files run.
			Directory.Delete(Path.Combine(dataFolder, "GameData/Triggers"), true);
			Directory.CreateDirectory(Path.Combine(dataFolder, "GameData/Triggers"));
			// From here on, every path built from Application.dataPath, including dialogue writes,
			// goes to the copy.
			Application.dataPath = dataFolder;
		}

		public override void TearDown()
		{
			// Restored before the next SetUp copies from it.
			Application.dataPath = gameData;
			NewScene();
		}

		/// <summary>A scene starts at time 0, with its own camera.</summary>
		protected static void NewScene()
		{
			EngineHost.Reset();
			// Tagged MainCamera so that Camera.main finds it.
			new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
		}

		/// <summary>A scene object that is an entity of the game.</summary>
		protected static GameObject Entity(string name, int id)
		{
			var entity = new GameObject(name);
			entity.AddComponent<EntityComponent>().Id = id;
			return entity;
		}

		/// <summary>A left (0), right (1) or middle (2) click at a screen point, then the frames that follow it.</summary>
		protected void ClickAt(Vector3 point, int button, int frames)
		{
			// Move, press and release fall on separate frames, so the GUI sees each one.
			Input.SetMousePosition(point);
			RunFrames(1);
			Input.SetMouseButton(button, true);
			RunFrames(1);
			Input.SetMouseButton(button, false);
			RunFrames(frames);
		}

		/// <summary>The GUI texts on the stand-in's screen.</summary>
		protected static List<string> Texts()
		{
			return EngineHost.Drawn.Where(d => d.Kind == "GUIText").Select(d => d.Text).ToList();
		}

		/// <summary>How often the text stands in the log.</summary>
		protected static int Count(string text)
		{
			string log = Log();
			int count = 0;
			// The search resumes one character after each match, so overlapping matches count:
			// "aa" in "aaa" counts 2.
			for (int at = log.IndexOf(text); at >= 0; at = log.IndexOf(text, at + 1))
			{
				count++;
			}
			return count;
		}

		protected static void Near(float expected, float actual, float tolerance = 0.001f)
		{
			Assert.True(Mathf.Abs(expected - actual) <= tolerance, string.Format("expected {0}, got {1}", expected, actual));
		}

		protected static MynosEvent Action(MynosActionType type, object data = null)
		{
			return new MynosEvent(type, data);
		}

		protected static StatementActionBlock Block(params MynosEvent[] actions)
		{
			var block = new StatementActionBlock();
			block.ActionBlock.Actions.AddRange(actions);
			return block;
		}

		/// <summary>Writes a trigger file: .myn files encrypted, into the given folder of GameData/Triggers.</summary>
		protected void AddTrigger(string file, MynosEventType on, params Statement[] statements)
		{
			var trigger = new TriggerData { Name = Path.GetFileNameWithoutExtension(file) };
			trigger.Events.Add(on);
			trigger.Statements.AddRange(statements);
			// Encrypted only for .myn files.
			XmlPersistence.WriteXmlToFile(Path.Combine(dataFolder, "GameData/Triggers", file), trigger, file.EndsWith(".myn"));
		}

		protected void AddTrigger(string file, MynosEventType on, params MynosEvent[] actions)
		{
			AddTrigger(file, on, Block(actions));
		}

		protected void AddSceneList(string folder, params string[] scenes)
		{
			TriggerSceneFileTools.CreateTriggerSceneFile(Path.Combine(dataFolder, "GameData/Triggers", folder), new List<string>(scenes));
		}

		/// <summary>The start scene (its camera is the test run's) and the game, run for the given frames or until it quits.</summary>
		protected void StartGame(int frames)
		{
			// A new game on every call, with both languages set before its first frame.
			Game = new GameObject("GamePrefab").AddComponent<MynosGame>();
			Game.SelectedLanguage = "english";
			Game.VoiceLanguage = "english";
			RunFrames(frames);
		}

		protected void RunFrames(int frames)
		{
			// Stops early once quitting is requested, so the frame count is an upper bound.
			for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
			{
				EngineHost.RunFrame();
			}
		}

		protected static string Log()
		{
			// ReadWrite sharing lets the log be read while the game may still have it open for
			// writing.
			using (var stream = new FileStream(Path.Combine(Application.persistentDataPath, "mynosengine.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				return new StreamReader(stream).ReadToEnd();
			}
		}

		protected static void AssertLogged(string text)
		{
			Assert.True(Log().Contains(text), "not in the log: " + text);
		}
	}
}
