using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Tests
{
	/// <summary>On-screen texts, subtitles, cursor and version texts, fades and loading screens, read from the stand-in's screen.</summary>
	public class TextAndFadeTests : GameRunTestCase
	{
		private string userSettings;

		/// <summary>
		/// Only the subtitle test writes a user settings file; deleting it keeps the next game
		/// start on the default settings.
		/// </summary>
		public override void TearDown()
		{
			if (userSettings != null)
			{
				File.Delete(userSettings);
			}
			base.TearDown();
		}

		/// <summary>
		/// Null when no label with exactly this text was drawn, which the tests read as "not
		/// shown".
		/// </summary>
		private static DrawnItem Label(string text)
		{
			return EngineHost.Drawn.FirstOrDefault(d => d.Kind == "Label" && d.Text == text);
		}

		private static DrawnItem Drawn(Texture texture)
		{
			return EngineHost.Drawn.FirstOrDefault(d => d.Texture == texture);
		}

		/// <summary>Adds a row to the test's copy of the english language table.</summary>
		private static void AddLanguageRow(int id, string message)
		{
			// Rows are separated by semicolons, with the id in the first two columns and the
			// message in the fifth: (4, "A wooden sign.") appends "4;4;Test;;A wooden
			// sign.;;;;Narrator".
			File.AppendAllText(Path.Combine(Application.dataPath, "GameData/Language/english.csv"), string.Format("{0};{0};Test;;{1};;;;Narrator\n", id, message));
		}

		[UnitTest]
		public void TestShowTextAndShowTextById()
		{
			AddLanguageRow(4, "A wooden sign.");
			var sign = new GameObject("Sign");
			sign.AddComponent<EntityComponent>().Id = 20;
			sign.AddComponent<TextComponent>().Id = 4;
			// Text 1 reads "Welcome to Mynos."; ShowTextById takes text 4 from entity 20's
			// TextComponent. The unknown skin is only logged, and the text still shows.
			AddTrigger("Texts.xml", MynosEventType.GameStarted,
				Action(MynosActionType.ShowText, new TextActionData { TextId = 1, Position = new Vector2F(960, 100), Duration = 1f, GuiSkin = "NoSuchSkin" }),
				Action(MynosActionType.ShowTextById, new TextActionData { EntityId = 20, Position = new Vector2F(960, 500), Duration = 3f }));

			StartGame(3);
			Assert.Equal(100f, Label("Welcome to Mynos.").Rect.y);
			Assert.Equal(500f, Label("A wooden sign.").Rect.y);
			AssertLogged("The desired GUISkin \"NoSuchSkin\" could not be found.");
			// These frames pass the 1 s text's end but not the 3 s one's.
			RunFrames(40);
			Assert.True(Label("Welcome to Mynos.") == null, "shown for its time");
			Assert.NotNull(Label("A wooden sign."));
			RunFrames(60);
			Assert.Null(Label("A wooden sign."));
		}

		[UnitTest]
		public void TestSpeechSubtitlesFollowTheUserSetting()
		{
			// Subtitles are turned off in a user settings file written before the start, so the
			// game begins with them off.
			MynosGameSettings settings = XmlPersistence.ReadXmlFromFile<MynosGameSettings>(Path.Combine(Application.dataPath, "Configs/DefaultSettings.myn"), true);
			settings.SetShowSubtitles(false);
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Settings"));
			userSettings = Path.Combine(Application.persistentDataPath, "Settings/UserSettings.myn");
			XmlPersistence.WriteXmlToFile(userSettings, settings, true);
			AddLanguageRow(4, "Over Joe.");
			AddLanguageRow(3, "Not shown.");
			var joe = new GameObject("Joe");
			joe.AddComponent<EntityComponent>().Id = 3;
			joe.AddComponent<CapsuleCollider>();
			joe.AddComponent<GUISkinComponent>().GuiSkin = new GUISkin();
			joe.GetComponent<GUISkinComponent>().GuiSkin.label.fontSize = 20;
			joe.transform.position = new Vector3(0, 0, 10);
			// The first speech comes while subtitles are off and stays hidden; DisplaySubtitles
			// turns them on for the two after it.
			AddTrigger("Speech.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 3, TextId = 3, Duration = 1f }),
				Action(MynosActionType.DisplaySubtitles, true),
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 3, TextId = 1, Duration = 1f }),
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 3, TextId = 4, Duration = 5f, ShowAtEntityPosition = true }));
			// At 4 s the cutscene is skipped while the 5 s speech over Joe is still showing.
			AddTrigger("Skip.xml", MynosEventType.GameStarted, Action(MynosActionType.Wait, 4f), Action(MynosActionType.SkipCutscene));

			StartGame(10);
			Assert.True(Label("Not shown.") == null, "subtitles are off in the user's settings");
			RunFrames(40);
			// Without ShowAtEntityPosition the subtitle sits at 90% of the screen height: 972 on a
			// screen 1080 high.
			Assert.Equal(Screen.height * 0.9f, Label("Welcome to Mynos.").Rect.y); // at the bottom
			RunFrames(50);
			// The head point is 2 units above Joe. GUI y runs down from the top, so the label's
			// bottom edge sits at the height minus the point's y.
			Vector3 head = Camera.main.WorldToScreenPoint(new Vector3(0, 2, 10));
			DrawnItem overJoe = Label("Over Joe.");
			Assert.Equal(Screen.height - head.y - overJoe.Rect.height, overJoe.Rect.y); // above the speaker's head
			// Label height is 1.2 times the skin's font size: 20 gives 24.
			Assert.Equal(20 * 1.2f, overJoe.Rect.height); // in the speaker's GUI skin
			RunFrames(40);
			Assert.True(Label("Over Joe.") == null, "skipping removes it");
			AssertLogged("Event SpeakTextStopped: Data=Int: 3, Bool: True, Source=TextSystem.OnGUI");

			// Moved right, the label would run past the screen; it has to be pushed back inside
			// the right edge.
			joe.transform.position = new Vector3(8, 0, 10);
			Game.EventManager.QueueEvent(MynosActionType.SpeakText, new SpeechActionData { EntityId = 3, TextId = 4, Duration = 5f, ShowAtEntityPosition = true });
			RunFrames(2);
			overJoe = Label("Over Joe.");
			Assert.True(overJoe.Rect.x + overJoe.Rect.width <= Screen.width, "within the view at its right edge: " + overJoe.Rect);
		}

		[UnitTest]
		public void TestSkippedSpeechLeavesTheScreen()
		{
			new GameObject("Joe").AddComponent<EntityComponent>().Id = 3;
			AddTrigger("Speech.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 3, TextId = 1, Duration = 5f }),
				Action(MynosActionType.SetBool, new SetBoolActionData("said", true)));
			// Skipping at 0.5 s ends the 5 s speech, and the SetBool after it still runs, as
			// "said" shows.
			AddTrigger("Skip.xml", MynosEventType.GameStarted, Action(MynosActionType.Wait, 0.5f), Action(MynosActionType.SkipCurrentActions));

			StartGame(10);
			Assert.NotNull(Label("Welcome to Mynos."));
			RunFrames(10);

			Assert.True(Label("Welcome to Mynos.") == null, "skipped");
			Assert.True(Game.VariableSystem.GetBoolValue("said"));
		}

		[UnitTest]
		public void TestCursorAndVersionTexts()
		{
			// Mouse y counts up from the bottom, so the cursor label's GUI y is at least the
			// height minus 600.
			Input.SetMousePosition(new Vector3(500, 600, 0));
			AddTrigger("Texts.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Wait, 0.1f),
				Action(MynosActionType.ShowCursorText, "Door{12}"),
				Action(MynosActionType.ShowBuildVersion, new TextActionData { Position = new Vector2F(960, 100), Duration = 1f }),
				Action(MynosActionType.ShowGameVersion, new TextActionData { Position = new Vector2F(960, 200), Duration = 1f }),
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.RemoveCursorText));

			StartGame(1);
			// the game's inspector values
			Game.ShowLocaTextIds = false;
			// Only the game version follows this value; the build version still reads 1.0.0.
			Game.Version = new VersionInfo { Major = 2, Minor = 3, Build = 4 };
			RunFrames(5);

			DrawnItem cursorText = Label("Door");
			Assert.True(cursorText.Rect.x >= 500 && cursorText.Rect.y >= Screen.height - 600, "beside the cursor: " + cursorText.Rect);
			Assert.NotNull(Label("1.0.0"));
			Assert.NotNull(Label("2.3.4"));
			RunFrames(20);
			Assert.Null(Label("Door"));
		}

		[UnitTest]
		public void TestFrozenHiddenAndClearedTexts()
		{
			AddLanguageRow(4, "Cleared.");
			var cleared = new TextActionData { TextId = 4, Position = new Vector2F(960, 300), Duration = 5f };
			// FreezeTextMessages toggles: the first call holds the texts past their time, and the
			// second lets the time run again. While CutsceneActive is true the texts are hidden. A
			// scene change or a showing dialogue clears them.
			AddTrigger("Texts.xml", MynosEventType.GameStarted,
				Action(MynosActionType.ShowText, new TextActionData { TextId = 1, Position = new Vector2F(960, 100), Duration = 1f }),
				Action(MynosActionType.FreezeTextMessages),
				Action(MynosActionType.Wait, 2f),
				Action(MynosActionType.SetBool, new SetBoolActionData(ReservedVariable.CutsceneActive.ToString(), true)),
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.SetBool, new SetBoolActionData(ReservedVariable.CutsceneActive.ToString(), false)),
				Action(MynosActionType.FreezeTextMessages),
				Action(MynosActionType.Wait, 1.5f),
				Action(MynosActionType.ShowText, cleared),
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.ChangeScene, "Hall"),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.ShowText, cleared),
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.StartDialogue, "welcome"));

			StartGame(45);
			Assert.NotNull(Label("Welcome to Mynos.")); // frozen beyond its time
			RunFrames(25);
			Assert.True(Label("Welcome to Mynos.") == null, "hidden during a cutscene");
			RunFrames(20);
			Assert.NotNull(Label("Welcome to Mynos."));
			RunFrames(25);
			Assert.True(Label("Welcome to Mynos.") == null, "its time runs again");
			RunFrames(15);
			Assert.NotNull(Label("Cleared."));
			RunFrames(20);
			Assert.True(Label("Cleared.") == null, "cleared on a scene change");
			RunFrames(25);
			Assert.NotNull(Label("Cleared."));
			RunFrames(20);
			Assert.True(Label("Cleared.") == null, "cleared when the dialogue shows");
			AssertLogged("Event DialogueShowing: Data=True");
		}

		[UnitTest]
		public void TestTextSystemOldInsteadOfTextSystem()
		{
			// TextSystem is swapped for TextSystemOld in the systems file. The finally writes the
			// saved list back even if the start throws.
			List<System.Type> systems = MynosGameSystemLoader.LoadSystemsFromXML();
			var listed = new List<System.Type>(systems);
			// TextSystem must be in the list, or IndexOf gives -1 and the indexer throws.
			listed[listed.IndexOf(typeof(TextSystem))] = typeof(TextSystemOld);
			MynosGameSystemLoader.WriteSystemToXML(listed);
			AddLanguageRow(4, "Not shown.");
			AddLanguageRow(3, "Said here.");
			Input.SetMousePosition(new Vector3(500, 600, 0));
			AddTrigger("Texts.xml", MynosEventType.GameStarted,
				Action(MynosActionType.ShowText, new TextActionData { TextId = 1, Position = new Vector2F(100, 100), Duration = 1f }),
				Action(MynosActionType.ShowCursorText, "Door"),
				Action(MynosActionType.SpeakTextAtPosition, new SpeechActionData { TextId = 4, Position = new Vector2F(300, 200), Duration = 0.5f }),
				Action(MynosActionType.DisplaySubtitles, true),
				Action(MynosActionType.SpeakTextAtPosition, new SpeechActionData { TextId = 3, Position = new Vector2F(300, 200), Duration = 1f }));

			try
			{
				StartGame(3);
			}
			finally
			{
				MynosGameSystemLoader.WriteSystemToXML(systems);
			}
			Assert.Null(Game.GetComponent<TextSystem>());
			// The old system places the text at Position x as given.
			Assert.Equal(100f, Label("Welcome to Mynos.").Rect.x);
			Assert.Equal(Screen.height - 600f, Label("Door").Rect.y);
			Assert.True(Label("Not shown.") == null, "subtitles are off until DisplaySubtitles");
			RunFrames(20);
			Assert.Equal(200f, Label("Said here.").Rect.y);
			// The old system keeps the subtitle setting in PlayerPrefs, as 1 after
			// DisplaySubtitles true.
			Assert.Equal(1, PlayerPrefs.GetInt("Subtitles"));
		}

		[UnitTest]
		public void TestFadesAndLoadingScreens()
		{
			var screens = new GameObject("Loading screens").AddComponent<LoadingScreenSelection>();
			screens.loadingScreens = new List<GameObject> { new GameObject("Harbour"), new GameObject("Island"), new GameObject("Cell") };
			AddTrigger("Fade.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetFadeTime, 0.5f),
				Action(MynosActionType.FadeOut, new FloatBoolData(0f, true)),
				Action(MynosActionType.Wait, 0.1f),
				Action(MynosActionType.FadeIn, new FloatBoolData(1f, true)),
				Action(MynosActionType.ChangeScene, "Hall"));

			StartGame(1);
			// Exactly one of the three screens is activated.
			Assert.Equal(1, screens.loadingScreens.Count(s => s.activeSelf)); // one loading screen chosen
			// the game's inspector values
			Game.FadingTexture = new Texture2D(4, 4, TextureFormat.RGB24, false);
			Game.LoadingScreenTexture = new Texture2D(4, 4, TextureFormat.RGB24, false);
			RunFrames(7);
			DrawnItem fading = Drawn(Game.FadingTexture);
			// The fade covers one pixel past each edge: on 1920 by 1080 the rect is (-1, -1, 1922,
			// 1082).
			Assert.Equal(new Rect(-1, -1, Screen.width + 2, Screen.height + 2), fading.Rect);
			Assert.True(fading.Color.a > 0f && fading.Color.a < 1f, "fading out: " + fading.Color.a);
			RunFrames(20);
			AssertLogged("Event FadeOutEnd");
			Assert.False(Log().Contains("Event FadeInEnd"));
			bool loadingScreenShown = false;
			// Runs at most 40 frames and stops once Hall is loaded. On some frame the loading
			// texture must be drawn together with the fade.
			for (int i = 0; i < 40 && Application.loadedLevelName != "Hall"; i++)
			{
				RunFrames(1);
				loadingScreenShown |= Drawn(Game.LoadingScreenTexture) != null && Drawn(Game.FadingTexture) != null;
			}
			AssertLogged("Event FadeInEnd");
			Assert.True(loadingScreenShown, "the loading screen shows during the scene change");
			RunFrames(2);
			Assert.True(Drawn(Game.LoadingScreenTexture) == null, "and goes with it");
		}

		[UnitTest]
		public void TestSkippedFadeEndsAtOnce()
		{
			AddTrigger("Fade.xml", MynosEventType.GameStarted,
				Action(MynosActionType.FadeOut, new FloatBoolData(5f, true)),
				Action(MynosActionType.SetBool, new SetBoolActionData("faded", true)));
			AddTrigger("Skip.xml", MynosEventType.GameStarted, Action(MynosActionType.Wait, 0.5f), Action(MynosActionType.SkipCurrentActions));

			StartGame(1);
			Game.FadingTexture = new Texture2D(4, 4, TextureFormat.RGB24, false);
			// Skipping at 0.5 s ends the 5 s fade-out at once, at full alpha, and the SetBool
			// after it still runs.
			RunFrames(20);

			AssertLogged("Event FadeOutEnd");
			Assert.True(Game.VariableSystem.GetBoolValue("faded"));
			Assert.Equal(1f, Drawn(Game.FadingTexture).Color.a); // faded out fully
		}

		[UnitTest]
		public void TestGuiTextComponents()
		{
			StartGame(1);
			Game.Version = new VersionInfo { Major = 2, Minor = 3, Build = 4 };
			// the scene's GUI texts, as AlcatrazCreator makes them
			var title = new GameObject("GUI Text");
			title.AddComponent<GUIText>().text = "Hi there!";
			title.AddComponent<EntityComponent>().Id = 30;
			title.AddComponent<TextComponent>().Id = 1;
			// With baseXPosition 0.5 the text is drawn at half the screen width, not at the
			// transform's 0.2.
			title.AddComponent<GuiTextCorrection>().baseXPosition = 0.5f;
			title.transform.position = new Vector3(0.2f, 0.9f, 0);
			var version = new GameObject("Version");
			version.AddComponent<GUIText>();
			// The helper fills this GUIText with Game.Version, here 2.3.4.
			version.AddComponent<TextToVersionHelper>();
			RunFrames(2);

			// TextComponent 1 replaces the GUIText's own text with the language text.
			Assert.Equal("Welcome to Mynos.", title.guiText.text);
			// Font size scales from 12 at 800 pixels high: 1080 gives 16.2, rounded to 16.
			Assert.Equal(Mathf.RoundToInt(12 * Screen.height / 800f), title.guiText.fontSize);
			Assert.Equal(Screen.width / 2f, EngineHost.Drawn.First(d => d.Text == "Welcome to Mynos.").Rect.x);
			Assert.NotNull(EngineHost.Drawn.FirstOrDefault(d => d.Kind == "GUIText" && d.Text == "2.3.4"));
		}
	}
}
