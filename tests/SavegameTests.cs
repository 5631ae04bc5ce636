/*
 * Runs the game from trigger files built in each test and checks save games, loading, deletion,
 * auto-saves, new game, user settings and graphics options through the files on disk, the log and
 * the systems' state. Most tests add triggers, start the game for a number of frames, then queue
 * more actions and run further frames before asserting. SetUp clears the savegame folder and
 * TearDown removes the user settings file, so tests share neither saves nor settings. The
 * auto-save tests speed up game time with Time.timeScale, so the auto-save interval passes within
 * a few dozen frames.
 */
using System.IO;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.Dialogues;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Systems.Savegames;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Tests
{
	/// <summary>Save games (save, load, delete, auto-save), new game, settings and graphics options, from the start.</summary>
	public class SavegameTests : GameRunTestCase
	{
		/// <summary>
		/// Builds the path of the .myn file that a save named name is written to; an auto-save's
		/// screenshot sits beside it with the same name and .png.
		/// </summary>
		private static string SaveFile(string name)
		{
			return SavegameSystem.PathToSavegames + name + ".myn";
		}

		/// <summary>
		/// The file that holds a user's chosen settings, under the per-user folder.
		/// TestUserSettings writes it before the start, and SetUserSettings writes it again.
		/// </summary>
		private static string UserSettingsFile
		{
			get { return Application.persistentDataPath + "/Settings/UserSettings.myn"; }
		}

		/// <summary>
		/// Deletes the whole savegame folder with its contents after the base set-up, so each test
		/// starts with no saves. A missing folder is left as it is.
		/// </summary>
		public override void SetUp()
		{
			base.SetUp();
			if (Directory.Exists(SavegameSystem.PathToSavegames))
			{
				Directory.Delete(SavegameSystem.PathToSavegames, true);
			}
		}

		/// <summary>
		/// Removes the user settings file after the base tear-down, so settings that one test saved
		/// don't reach the next test's start.
		/// </summary>
		public override void TearDown()
		{
			base.TearDown();
			if (File.Exists(UserSettingsFile))
			{
				File.Delete(UserSettingsFile);
			}
		}

		[UnitTest]
		public void TestSaveLoadAndDelete()
		{
			// Entity 5 is the lamp that the Hall triggers move and hide. Its state after the load
			// shows whether the scene history was replayed.
			var lamp = new GameObject("Lamp");
			lamp.AddComponent<EntityComponent>().Id = 5;
			// Gives character 1 the key, sets 5 coins, disables option 0 of layer 0 in "welcome",
			// sets its variable "met", then changes to Hall.
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetMainCharacter, 1),
				Action(MynosActionType.AddItem, "key"),
				Action(MynosActionType.SetInt, new SetIntActionData("coins", 5)),
				Action(MynosActionType.DisableDialogueOption, new DialogueEventData { DialogueName = "welcome", DialogueLayer = 0, DialogueOption = 0 }),
				Action(MynosActionType.SetDialogueVariable, new SetDialogueVariableData { DialogueName = "welcome", VariableName = "met", Value = true }),
				Action(MynosActionType.ChangeScene, "Hall"));
			// Runs only on the first entry into Hall. It moves and hides entity 5, adds a
			// 100-second timer, then saves into "slot", so the save holds all of the state above.
			AddTrigger("Hall/Enter.xml", MynosEventType.EnteredSceneFirstTime,
				Action(MynosActionType.SetPosition, new IntVector3FData(5, new Vector3F(1f, 2f, 3f))),
				Action(MynosActionType.DeactivateEntity, 5),
				Action(MynosActionType.AddTimer, new TimerData { Name = "clock", DurationTime = 100f, TimeRemaining = 100f, MaxTime = -1f }),
				Action(MynosActionType.SaveGame, "slot"));
			// Runs on every scene change, including the one that follows a load; the checks below
			// expect its log message but not its movie.
			AddTrigger("Hall/Changed.xml", MynosEventType.SceneChanged,
				Action(MynosActionType.PlayMovie, "intro"),
				Action(MynosActionType.LogMessage, "in the hall"));
			AddSceneList("Hall", "Hall");

			StartGame(10);
			AssertLogged("Event GameSaved: Data=slot");
			// Reads the written file directly, so its contents are checked apart from the running
			// game.
			Savegame file = XmlPersistence.ReadXmlFromFile<Savegame>(SaveFile("slot"), true);
			Assert.Equal(5, file.VariableTable.GetIntValue("coins"));
			Assert.True(file.Timers.ContainsKey("clock"));
			Assert.Equal("key", file.Inventorys.GetValue(1)[0]);
			Assert.False(file.DialogueOptionStates.GetValue("welcome")[0][0].GetEnabled());
			Assert.True(file.DialogueVariables.GetValue("welcome").GetBoolValue("met"));
			Assert.Equal(VersionInfo.FrameworkVersion.ToString(), file.FrameworkVersion.ToString());

			// the game goes on: everything changes, then the save is loaded back
			Game.EventManager.QueueEvent(MynosActionType.SetInt, new SetIntActionData("coins", 9));
			Game.EventManager.QueueEvent(MynosActionType.RemoveItem, "key");
			Game.EventManager.QueueEvent(MynosActionType.EnableDialogueOption, new DialogueEventData { DialogueName = "welcome", DialogueLayer = 0, DialogueOption = 0 });
			Game.EventManager.QueueEvent(MynosActionType.StopTimer, "clock");
			Game.EventManager.QueueEvent(MynosActionType.ActivateEntity, 5);
			Game.EventManager.QueueEvent(MynosActionType.SetPosition, new IntVector3FData(5, new Vector3F(0f, 0f, 0f)));
			RunFrames(2);
			Assert.True(lamp.activeSelf);
			// Only the log written after this point is searched below, so lines from the first
			// entry into Hall can't satisfy the checks made after the load.
			int before = Log().Length;
			Game.EventManager.QueueEvent(MynosActionType.LoadGame, "slot");
			RunFrames(10);

			string afterLoad = Log().Substring(before);
			Assert.True(afterLoad.Contains("Event SavegameLoaded: Data=slot"));
			Assert.True(afterLoad.Contains("Action DeactivateEntity: Data=5, Source=SceneSystem.LoadSceneHistory"), "the hall's history is replayed");
			Assert.True(afterLoad.Contains("in the hall"), "the scene's triggers run");
			Assert.False(afterLoad.Contains("Action PlayMovie"), "without their videos");
			// The lamp was activated and moved to the origin, but the replayed history puts it
			// back, hidden, at (1, 2, 3).
			Assert.False(lamp.activeSelf);
			Assert.Equal(new Vector3(1f, 2f, 3f), lamp.transform.position);
			Assert.True(Game.VariableSystem.GetBoolValue(ReservedVariable.GameLoaded.ToString()));
			Assert.Equal(5, Game.VariableSystem.GetIntValue("coins"));
			// The removed key is back, so character 1 holds one item again.
			Assert.Equal(1, Game.GetComponent<InventorySystem>().GetCurrentItemCount(1));
			Assert.True(Game.GetComponent<TimerSystem>().Timers.ContainsKey("clock"));
			DialogueSystem dialogues = Game.GetComponent<DialogueSystem>();
			Assert.False(dialogues.OptionStates.GetValue("welcome")[0][0].GetEnabled());
			Assert.True(dialogues.DialogueVariables.GetValue("welcome").GetBoolValue("met"));

			// Deleting the save logs an event and removes the file.
			Game.EventManager.QueueEvent(MynosActionType.DeleteSavegame, "slot");
			RunFrames(2);
			AssertLogged("Event SavegameDeleted: Data=slot");
			Assert.False(File.Exists(SaveFile("slot")));
		}

		[UnitTest]
		public void TestLoadingAMissingSavegame()
		{
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetInt, new SetIntActionData("coins", 3)),
				Action(MynosActionType.LoadGame, "missing"));

			// Three frames are enough for the start trigger to run both of its actions.
			StartGame(3);

			AssertLogged("Unable to load savegame.");
			Assert.False(Log().Contains("Event SavegameLoaded"));
			// The failed load leaves the running state as it was: coins keep the value set before
			// the load.
			Assert.Equal(3, Game.VariableSystem.GetIntValue("coins"));
		}

		[UnitTest]
		public void TestStartNewGame()
		{
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetMainCharacter, 1),
				Action(MynosActionType.AddItem, "key"),
				Action(MynosActionType.SetInt, new SetIntActionData("coins", 5)),
				Action(MynosActionType.DisableDialogueOption, new DialogueEventData { DialogueName = "welcome", DialogueLayer = 0, DialogueOption = 0 }),
				Action(MynosActionType.ChangeScene, "Hall"));
			// Starts a new game on the first entry into Hall; the NewGame trigger then sends the
			// game to Cell.
			AddTrigger("Hall/Enter.xml", MynosEventType.EnteredSceneFirstTime, Action(MynosActionType.StartNewGame));
			AddSceneList("Hall", "Hall");
			AddTrigger("NewGame.xml", MynosEventType.NewGameStarted, Action(MynosActionType.ChangeScene, "Cell"));

			StartGame(10);

			AssertLogged("Event NewGameStarted");
			Assert.Equal("Cell", Application.loadedLevelName);
			// Everything Start set is reset: the coins, the items, the disabled option, and Hall's
			// visited flag.
			Assert.Equal(0, Game.VariableSystem.GetIntValue("coins"));
			Assert.Equal(0, Game.GetComponent<InventorySystem>().GetCurrentItemCount(1));
			Assert.True(Game.GetComponent<DialogueSystem>().OptionStates.GetValue("welcome")[0][0].GetEnabled());
			Assert.False(Game.GetComponent<SceneSystem>().SceneVisited("Hall"), "the scene histories start anew");
		}

		[UnitTest]
		public void TestAutoSave()
		{
			// the auto-save of an earlier session, with its screenshot
			Directory.CreateDirectory(SavegameSystem.PathToSavegames);
			// Empty files are enough, because the test only checks that they are deleted.
			File.WriteAllText(SaveFile("earlier"), "");
			File.WriteAllText(SavegameSystem.PathToSavegames + "earlier.png", "");
			// Marks "earlier" as the last auto-save, so the next auto-save is expected to delete
			// it together with its screenshot.
			PlayerPrefs.SetString("LastSavedAutoSaveName", "earlier");
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.StartNewGame),
				Action(MynosActionType.PauseGame, true));
			// Speeds game time 600-fold so the auto-save interval passes within the frames run
			// here.
			Time.timeScale = 600f;

			StartGame(40);
			// The game was paused right after starting, so the planted file is still the only
			// save.
			Assert.True(Directory.GetFiles(SavegameSystem.PathToSavegames, "*.myn").Length == 1, "no auto-save while paused");
			Game.EventManager.QueueEvent(MynosActionType.PauseGame, false);
			RunFrames(31);

			string name = PlayerPrefs.GetString("LastSavedAutoSaveName");
			// The new auto-save's name, which has 14 characters, replaces "earlier" in
			// PlayerPrefs.
			Assert.Equal(14, name.Length);
			AssertLogged("Action SaveGame: Data=" + name + ", Source=AutoSaveSystem.SaveGame");
			Assert.True(File.Exists(SaveFile(name)));
			Assert.True(File.Exists(SavegameSystem.PathToSavegames + name + ".png"), "with a screenshot");
			Assert.False(File.Exists(SaveFile("earlier")), "the earlier auto-save is deleted");
			Assert.False(File.Exists(SavegameSystem.PathToSavegames + "earlier.png"));
		}

		[UnitTest]
		public void TestAutoSaveOfAnEarlierRunIsDeletedByTheNext()
		{
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.StartNewGame));
			Time.timeScale = 600f;
			StartGame(40);
			// The first run's auto-save name, kept in PlayerPrefs across runs.
			string earlier = PlayerPrefs.GetString("LastSavedAutoSaveName");
			Assert.True(File.Exists(SaveFile(earlier)));
			Game.EventManager.QueueEvent(MynosActionType.QuitGame);
			RunFrames(1);

			// the next run: the host starts anew on the same per-user folder
			NewScene();
			Application.persistentDataPath = Application.persistentDataPath;
			Time.timeScale = 600f;
			StartGame(40);

			// The second run's own auto-save is expected to delete the first run's save, which it
			// finds through the name stored in PlayerPrefs.
			Assert.False(File.Exists(SaveFile(earlier)), "the earlier run's auto-save is deleted");
			Assert.False(File.Exists(SavegameSystem.PathToSavegames + earlier + ".png"));
		}

		[UnitTest]
		public void TestUserSettings()
		{
			// the settings a user saved in an earlier session
			var earlier = XmlPersistence.ReadXmlFromFile<MynosGameSettings>(Application.dataPath + "/Configs/DefaultSettings.myn", true);
			// Every changed value differs from the defaults, so the checks after the start show
			// that the user file was applied.
			earlier.XResolution = 1280;
			earlier.YResolution = 720;
			earlier.SetFullscreen(false);
			earlier.QualitySetting = 1;
			Directory.CreateDirectory(Path.GetDirectoryName(UserSettingsFile));
			XmlPersistence.WriteXmlToFile(UserSettingsFile, earlier, true);

			StartGame(3);

			Assert.Equal(1280, Screen.width);
			Assert.Equal(720, Screen.height);
			Assert.False(Screen.fullScreen);
			Assert.Equal(1, QualitySettings.GetQualityLevel());
			ISettingsSystem settings = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
			// The defaults stay as the config file has them: 1920 wide, not the user's 1280.
			Assert.Equal(1920, settings.GetDefaultSettings().XResolution);
			// Only "User" has settings; an unknown user name yields null.
			Assert.Null(settings.GetUserSettings<MynosGameSettings>("Guest"));
			MynosGameSettings user = settings.GetUserSettings<MynosGameSettings>("User");
			user.VolumeMusic = 0.25f;
			// SetUserSettings writes the file, which then reads back equal to the changed object.
			settings.SetUserSettings("User", user);
			Assert.True(user.Equals(XmlPersistence.ReadXmlFromFile<MynosGameSettings>(UserSettingsFile, true)));
		}

		[UnitTest]
		public void TestGraphicsOptions()
		{
			// Each setter runs once at start. The ints for filtering, projection and blend weights
			// are the numeric values of Unity's AnisotropicFiltering, ShadowProjection and
			// BlendWeights members checked below.
			AddTrigger("Graphics.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetQualityLevel, 5),
				Action(MynosActionType.SetResolution, new ResolutionData { Width = 1600, Height = 900, RefreshRate = 50 }),
				Action(MynosActionType.SetFullScreenMode, false),
				Action(MynosActionType.SetAntiAliasing, 4),
				Action(MynosActionType.SetAnisotropicFiltering, 2),
				Action(MynosActionType.SetShadowCascades, 4),
				Action(MynosActionType.SetShadowDistance, 80f),
				Action(MynosActionType.SetShadowProjection, 0),
				Action(MynosActionType.SetVsyncCount, 0),
				Action(MynosActionType.SetLodBias, 2f),
				Action(MynosActionType.SetMaximumLodLevel, 1),
				Action(MynosActionType.SetPixelLightCount, 4),
				Action(MynosActionType.SetBlendWeights, 4));

			StartGame(3);

			Assert.Equal(5, QualitySettings.GetQualityLevel());
			Assert.Equal(1600, Screen.width);
			Assert.Equal(900, Screen.height);
			Assert.False(Screen.fullScreen);
			Assert.Equal(4, QualitySettings.antiAliasing);
			Assert.Equal(AnisotropicFiltering.ForceEnable, QualitySettings.anisotropicFiltering);
			Assert.Equal(4, QualitySettings.shadowCascades);
			Assert.Equal(80f, QualitySettings.shadowDistance);
			Assert.Equal(ShadowProjection.CloseFit, QualitySettings.shadowProjection);
			Assert.Equal(0, QualitySettings.vSyncCount);
			Assert.Equal(2f, QualitySettings.lodBias);
			Assert.Equal(1, QualitySettings.maximumLODLevel);
			Assert.Equal(4, QualitySettings.pixelLightCount);
			Assert.Equal(BlendWeights.FourBones, QualitySettings.blendWeights);
			GraphicsSystem graphics = Game.GetComponent<GraphicsSystem>();
			// GraphicsSystem also keeps the refresh rate and the quality level it applied.
			Assert.Equal(50, graphics.ResolutionRefreshRate);
			Assert.Equal(5, graphics.QualityLevel);
		}
	}
}
