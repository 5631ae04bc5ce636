/*
 * Builds a menu entity out of plain GUI objects whose names MenuMediator looks up, starts the
 * game, and opens the menu through queued menu actions. Mouse positions come from the records in
 * EngineHost.Drawn: a texture or text is found by name, and its rectangle, measured from the top,
 * is turned into a point measured from the bottom before ClickAt. Results are read from the event
 * log, from what is drawn wholly on screen, and from save files, settings and variables. SetUp and
 * TearDown both delete the save and settings folders, so no test sees files left by another. The
 * widget tests at the end build single widgets directly after StartGame.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;

namespace Zallelia.Mynos.Tests
{
	/// <summary>
	/// The menus: the menu entity built on the stand-in as the game's scene holds it (its pages are GUI panels that
	/// slide in and out, with the buttons, check boxes and sliders that MenuMediator finds by name), opened through
	/// MenuSystem and clicked with the mouse; the widgets on their own.
	/// </summary>
	public class MenuTests : GameRunTestCase
	{
		/// <summary>
		/// Used both as the menu object's entity id and as Game.MenuID. Closing the menu logs
		/// DeactivateEntity with Data=40.
		/// </summary>
		private const int MenuId = 40;

		private static Texture Art(string name)
		{
			// Every texture is 1x1. Only its name matters, because Drawn and Shown look textures
			// up by name.
			return new Texture2D(1, 1, TextureFormat.RGB24, false) { name = name };
		}

		/// <summary>A page of the menu: a screen-wide panel that slides in from above.</summary>
		private static Transform Page(Transform menu, string name, float depth)
		{
			// The page's texture is named after the page, so Shown of a page name tests whether
			// the page itself is on screen. Walls are given depth 1 and iron bars depth 2.
			GameObject page = AlcatrazGuiCreator.CreateTexture(0, 0, depth, false, false, false, 16, 9, 100, Art(name));
			page.name = name;
			page.transform.parent = menu;
			MoveInOutHelper mover = page.AddComponent<MoveInOutHelper>();
			// The page starts at its fade position, one unit up with its own depth kept. Shown
			// demands the whole rectangle on screen, so a page that has not slid in counts as not
			// shown.
			mover.fadePosition = new Vector3(0, 1, depth);
			mover.startsAtFadePosition = true;
			mover.staticStartPosition = true;
			return page.transform;
		}

		private static GameObject Put(GameObject widget, Transform parent, string name)
		{
			// MenuMediator finds its widgets by these names, so each name must match exactly.
			widget.name = name;
			widget.transform.parent = parent;
			return widget;
		}

		private static void Buttons(Transform page, float x, params string[] names)
		{
			for (int i = 0; i < names.Length; i++)
			{
				Texture art = Art(names[i]);
				// Buttons stack downward from 85 in steps of 8: eight buttons sit at 85, 77, down
				// to 29. One texture named after the button serves all three states, so Click by
				// name works whether the button is idle, hovered or pressed.
				Put(AlcatrazGuiCreator.CreateButton(x, 85 - 8 * i, 10, false, false, false, 4, 1, 6, 24, 1200, 0, 0, names[i], art, art, art), page, names[i]);
			}
		}

		/// <summary>The menu entity as the game's scene holds it.</summary>
		private static void BuildMenu()
		{
			var menu = new GameObject("Menu");
			// The entity id ties this object to Game.MenuID, which StartWithMenu sets once the
			// object exists.
			menu.AddComponent<EntityComponent>().Id = MenuId;
			menu.AddComponent<MenuMediator>();
			Transform root = menu.transform;
			Buttons(Page(root, "Wall Main", 1), 5, "01 Continue", "02 New Game", "03 LoadSave", "04 Options", "06 Credits", "07 Exit", "Facebook", "More Games");
			Page(root, "Iron Bars Main", 2);
			Buttons(Page(root, "Wall Options", 1), 80, "08 Save Settings", "09 Cancel");
			Transform options = Page(root, "Iron Bars Options", 2);
			string[] boxes = { "101 SubtitleCheckBox", "102 ReverseMouseCheckBox", "103 VSynchCheckBox", "104 FullscreenCheckBox", "105 ActivateSnoopKeysBox", "106 VideoHDBox", "107 1954Mode" };
			for (int i = 0; i < boxes.Length; i++)
			{
				GameObject box = Put(new GameObject(), options, boxes[i]);
				GuiCheckBox check = box.AddComponent<GuiCheckBox>();
				// Each box has an on and an off texture named after the box, so a test reads the
				// box's state from which of the two is shown.
				check.inactiveOnTexture = check.hoverOnTexture = Art(boxes[i] + " on");
				check.inactiveOffTexture = check.hoverOffTexture = Art(boxes[i] + " off");
				check.clickRectCorrection = new Rect(0, 0, 1, 1);
				// The box's own texture is a child named CheckBoxTexture. It is placed in a column
				// at x 2, stepping down by 8 like the buttons.
				Put(AlcatrazGuiCreator.CreateTexture(2, 85 - 8 * i, 10, false, false, false, 1, 1, 5, Art(boxes[i])), box.transform, "CheckBoxTexture");
			}
			string[] sliders = { "105 MainVolumeSlider", "106 SpeechVolumeSlider", "107 EffectVolumeSlider", "108 MusicVolumeSlider" };
			for (int i = 0; i < sliders.Length; i++)
			{
				GuiSlider slider = Put(new GameObject(), options, sliders[i]).AddComponent<GuiSlider>();
				slider.xPosAbsolute = slider.xPosConstantToHeight = true;
				slider.xPosInScreenPercent = 15;
				slider.yPosInScreenPercent = 85 - 8 * i;
				slider.widthInScreenPercent = 40;
				slider.heightInScreenPercent = 2;
				slider.borderWidth = 1;
				slider.depth = 10;
				slider.leftBorderTexture = slider.rightBorderTexture = slider.centerTexture = Art("bar");
				// The knob texture is named after its slider, so TestOptions can find a single
				// slider's knob and drag it.
				slider.sliderPointTexture = slider.sliderPointHoverTexture = Art(sliders[i]);
			}
			Transform loadSave = Page(root, "Wall LoadSave", 1);
			Buttons(loadSave, 85, "10 Back", "11 Save", "12 Load", "13 Delete");
			foreach (string stone in new[] { "Stone 3", "Stone 4", "Stone 5", "SaveDone" })
			{
				// All four stones share one spot at depth 12, above the buttons at depth 10.
				// TestSaveWithAThumbnail expects Stone 3 shown when the page opens with no save
				// chosen.
				Put(AlcatrazGuiCreator.CreateTexture(85, 50, 12, false, false, false, 4, 1, 6, Art(stone)), loadSave, stone);
			}
			Page(root, "Iron Bars LoadSave", 2);
			Page(root, "Wall Credits", 1);
			Page(root, "Iron Bars Credits", 2);
			foreach (string text in new[] { "DiaTextDelete", "DiaTextLoad", "DiaTextOverride", "DiaTextApplyOptions", "DiaTextCancelOptions", "DiaTextNewGameMenu", "DiaTextExitMenu", "NewSavestateText" })
			{
				// The dialog texts hang directly under the menu root rather than under a page. The
				// tests detect an open dialog by finding these names among the drawn texts.
				Put(AlcatrazGuiCreator.CreateText(50, 60, 60, false, false, false, 24, 1200, text), root, text);
			}
		}

		/// <summary>No save games and no user settings of other tests.</summary>
		public override void SetUp()
		{
			base.SetUp();
			// The folders are cleared after the base set-up, before the game starts, so each test
			// begins with no saves and no user settings.
			ForgetSavesAndSettings();
		}

		public override void TearDown()
		{
			base.TearDown();
			// The folders are cleared again after the base tear-down, so a test's files do not
			// reach the next test class.
			ForgetSavesAndSettings();
		}

		private static void ForgetSavesAndSettings()
		{
			foreach (string folder in new[] { SavegameSystem.PathToSavegames, Application.persistentDataPath + "/Settings" })
			{
				// The check is needed because Directory.Delete throws when the folder is missing.
				// The true argument deletes the folder together with its contents.
				if (Directory.Exists(folder))
				{
					Directory.Delete(folder, true);
				}
			}
		}

		/// <summary>The game's object first (its Start makes the event manager that the widgets' Start use), then the menu
		/// entity, whose id the game's inspector names.</summary>
		private void StartWithMenu(int frames)
		{
			StartGame(0);
			BuildMenu();
			// The id is assigned only after BuildMenu, once an entity with that id exists. The
			// frames then let the widgets' Start methods run.
			Game.MenuID = MenuId;
			RunFrames(frames);
		}

		/// <summary>The game started in the given scene, where the menu is then opened.</summary>
		private void StartWithMenu(string scene, MynosActionType show, object data)
		{
			// The game first changes to the given scene, and the menu is opened there. Some tests
			// pass MAI and others Hall, and the menu behaves differently between them.
			AddTrigger("Scene.xml", MynosEventType.GameStarted, Action(MynosActionType.ChangeScene, scene));
			StartWithMenu(10);
			// Ten frames let the scene change happen first. The 40 that follow give the opened
			// page time to slide fully on screen.
			Game.EventManager.QueueEvent(show, data);
			RunFrames(40);
		}

		private static DrawnItem Drawn(string texture)
		{
			// Takes the last record of a GUI texture with that name, so where several match, the
			// latest drawn one counts. Returns null when none was drawn.
			return EngineHost.Drawn.LastOrDefault(d => d.Kind == "GUITexture" && d.Texture.name == texture);
		}

		/// <summary>Drawn and wholly on the screen.</summary>
		private static bool Shown(string texture)
		{
			DrawnItem item = Drawn(texture);
			// The rectangle's y runs down from the top of the screen. A page only partly slid in
			// fails here, though only the vertical extent is checked.
			return item != null && item.Rect.y >= 0 && item.Rect.y + item.Rect.height <= Screen.height;
		}

		/// <summary>The middle of a drawn item, as a mouse position (from the bottom left).</summary>
		private static Vector3 Middle(DrawnItem item)
		{
			// Flips y into mouse space. For example, a rectangle at y 876 with height 108 on a
			// 1200-high screen gives a mouse y of 1200 - 876 - 54 = 270.
			return new Vector3(item.Rect.x + item.Rect.width / 2, Screen.height - item.Rect.y - item.Rect.height / 2, 0);
		}

		private void MouseTo(DrawnItem item)
		{
			Input.SetMousePosition(Middle(item));
			// One frame lets the widgets see the new mouse position and switch to their hover
			// state.
			RunFrames(1);
		}

		/// <summary>A click with the left button on the middle of the drawn texture, then the given frames.</summary>
		private void Click(string texture, int frames = 2)
		{
			// If no texture with that name was drawn, Drawn returns null and Middle throws, which
			// fails the test.
			Click(Drawn(texture), frames);
		}

		/// <summary>Clicks the smallest texture under the top left corner of the highest text on screen that reads so.</summary>
		private void ClickText(string text, int frames = 2)
		{
			// Only texts at or below the top edge count. Of those, the one highest on screen is
			// taken, and First throws when none matches.
			DrawnItem label = EngineHost.Drawn.Where(d => d.Kind == "GUIText" && d.Text == text && d.Rect.y >= 0).OrderBy(d => d.Rect.y).First();
			var corner = new Vector3(label.Rect.x + 1, label.Rect.y + 1, 0);
			// The point is one pixel inside the label's top-left corner. Rect.Contains uses the
			// same top-origin space, so no flip is needed. Choosing the smallest texture picks the
			// list entry over a page or panel behind it.
			Click(EngineHost.Drawn.Where(d => d.Kind == "GUITexture" && d.Rect.Contains(corner)).OrderBy(d => d.Rect.width * d.Rect.height).First(), frames);
		}

		private void Click(DrawnItem item, int frames)
		{
			// Button 0 is the left mouse button.
			ClickAt(Middle(item), 0, frames);
		}

		/// <summary>A click with the left button at the given screen point (from the bottom left).</summary>
		private bool MenuOpen
		{
			// True while the bool game variable named by ReservedVariable.MenuOpen is true.
			get { return Game.VariableSystem.GetBoolValue(ReservedVariable.MenuOpen.ToString()); }
		}

		[UnitTest]
		public void TestMenuSystemShowsThePagesOfTheMenuEntity()
		{
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.ShowMenu, true));
			StartWithMenu(40);
			Assert.True(MenuOpen);
			// Showing the menu first turns off user interaction, and the log names
			// MenuSystem.ShowMenu as the source.
			AssertLogged("Action DisableUserInteraction: Data=null, Source=MenuSystem.ShowMenu");
			AssertLogged("Event MenuShowing: Data=True");
			Assert.True(Shown("01 Continue"));
			Assert.False(Shown("08 Save Settings"));

			// Closing runs through MenuMediator.ExitMenu, which turns user interaction back on and
			// deactivates entity 40. GameObject.Find returns only active objects, so it then finds
			// no Menu.
			Game.EventManager.QueueEvent(MynosActionType.ShowMenu, false);
			RunFrames(40);
			Assert.False(MenuOpen);
			AssertLogged("Event MenuShowing: Data=False");
			AssertLogged("Action EnableUserInteraction: Data=null, Source=MenuMediator.ExitMenu");
			AssertLogged("Action DeactivateEntity: Data=40, Source=MenuMediator.ExitMenu");
			Assert.Null(GameObject.Find("Menu"));

			// The options action opens the deactivated menu again, straight on the options page.
			// BuildMenu makes no combo box, so the combo box texture checked below comes from the
			// code under test.
			Game.EventManager.QueueEvent(MynosActionType.ShowMenuOptions);
			RunFrames(40);
			Assert.True(MenuOpen);
			Assert.True(Shown("08 Save Settings"));
			Assert.True(Shown("Options_Combobox_Button_Inactive"), "with the options' combo boxes");
			Assert.False(Shown("01 Continue"));

			Game.EventManager.QueueEvent(MynosActionType.ShowMenu, false);
			// Closing and opening the load/save page are queued together. The 60 frames cover both
			// slides, and the new-save slot is likewise not built by BuildMenu.
			Game.EventManager.QueueEvent(MynosActionType.ShowMenuLoadSave);
			RunFrames(60);
			Assert.True(Shown("10 Back"));
			Assert.True(Shown("new"), "the slot for a new save");
		}

		[UnitTest]
		public void TestMainMenu()
		{
			StartWithMenu("MAI", MynosActionType.ShowMenu, true);
			Click("01 Continue");
			// With no saves, Continue starts no quick load.
			Assert.False(Log().Contains("Action QuickLoad"), "nothing to continue");
			Click("Facebook");
			Click("More Games");
			// Each button opens its own address, and the two are checked in order.
			Assert.Equal("https://www.facebook.com/examplestudio|http://www.studio.example", string.Join("|", Application.OpenedUrls));
			Click("02 New Game");
			AssertLogged("Action StartNewGame: Data=null");
			// In the MAI scene, New Game and Exit act at once. Compare the Hall scene in
			// TestInGameMenuAsksBeforeNewGameAndExit, where both ask first.
			Click("07 Exit");
			Assert.True(EngineHost.QuitRequested);
		}

		[UnitTest]
		public void TestContinueLoadsTheLatestSave()
		{
			Directory.CreateDirectory(SavegameSystem.PathToSavegames);
			// Two thumbnails with 14-digit names. The trigger saves under the later name, so the
			// name quick load picks is also the one just saved.
			File.WriteAllText(SavegameSystem.PathToSavegames + "20240102030405.png", "");
			File.WriteAllText(SavegameSystem.PathToSavegames + "20230101000000.png", "");
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.SaveGame, "20240102030405"));
			StartWithMenu("MAI", MynosActionType.ShowMenu, true);
			Click("01 Continue", 40);
			AssertLogged("Action EnableUserInteraction: Data=null, Source=MenuMediator.ExitMenu");
			// Continue leaves the menu through ExitMenuAndQuickload. The quick-save system then
			// turns the QuickLoad into a LoadGame of that save.
			AssertLogged("Action QuickLoad: Data=null, Source=MenuMediator.ExitMenuAndQuickload");
			AssertLogged("Action LoadGame: Data=20240102030405, Source=QuickSaveSystem.OnQuickLoad");
			AssertLogged("Event SavegameLoaded: Data=20240102030405");
		}

		[UnitTest]
		public void TestSaveWithAThumbnail()
		{
			StartWithMenu("Hall", MynosActionType.ShowMenuLoadSave, null);
			Assert.True(Shown("Stone 3"), "the stones cover save, load and delete");
			Click("new");
			Assert.True(Shown("11 Save"));
			// A new slot offers Save but hides Load.
			Assert.False(Shown("12 Load"), "a new save can only be saved");
			// 110 frames give time for the save and its thumbnail to be written and drawn.
			Click("11 Save", 110);
			// Single fails unless exactly one .myn file was written. Its 14-character name is the
			// one the SaveGame action carried.
			string name = Directory.GetFiles(SavegameSystem.PathToSavegames, "*.myn").Select(Path.GetFileNameWithoutExtension).Single();
			Assert.Equal(14, name.Length);
			AssertLogged("Action SaveGame: Data=" + name);
			// The thumbnail texture is named after the save, and the test expects it 576 pixels
			// wide.
			Texture2D thumbnail = (Texture2D)Drawn(name).Texture;
			Assert.Equal(576, thumbnail.width);
			Assert.True(Shown(name));
		}
	
		[UnitTest]
		public void TestLoadAndDeleteASave()
		{
			Directory.CreateDirectory(SavegameSystem.PathToSavegames);
			File.WriteAllText(SavegameSystem.PathToSavegames + "20240102030405.png", "");
			AddTrigger("Hall/Enter.xml", MynosEventType.EnteredSceneFirstTime,
				Action(MynosActionType.SetInt, new SetIntActionData("coins", 5)), Action(MynosActionType.SaveGame, "20240102030405"), Action(MynosActionType.SetInt, new SetIntActionData("coins", 9)));
			AddSceneList("Hall", "Hall");
			StartWithMenu("Hall", MynosActionType.ShowMenuLoadSave, null);
			Assert.True(Shown("20240102030405"), "the save's thumbnail");
			Click("20240102030405", 5);
			Assert.True(Shown("12 Load") && Shown("13 Delete"));
			Click("12 Load", 3);
			// Cancelling the confirmation dialog leaves the load undone. The two dialog textures
			// are named exactly as the code under test draws them.
			Click("Save_Load_Dialog_Cancel_Inactive");
			Assert.False(Log().Contains("Action LoadGame"), "the player thought better of it");
			Click("12 Load", 3);
			Click("Save_Load_Dialog_Ok_Inaktive", 40);
			AssertLogged("Action LoadGame: Data=20240102030405, Source=MenuMediator.LoadGamesave");
			// A confirmed load also closes the menu through a ShowMenu with false.
			AssertLogged("Action ShowMenu: Data=False, Source=MenuMediator.LoadGamesave");
			Assert.Equal(5, Game.VariableSystem.GetIntValue("coins"));
			Assert.False(MenuOpen);

			Game.EventManager.QueueEvent(MynosActionType.ShowMenuLoadSave);
			RunFrames(40);
			Click("20240102030405", 5);
			Click("13 Delete", 3);
			// The delete waits for confirmation as well. The 70 frames let the page redraw without
			// the thumbnail.
			Click("Save_Load_Dialog_Ok_Inaktive", 70);
			AssertLogged("Action DeleteSavegame: Data=20240102030405");
			Assert.False(File.Exists(SavegameSystem.PathToSavegames + "20240102030405.myn"));
			Assert.False(Shown("20240102030405"), "its thumbnail is gone");
		}
	
		[UnitTest]
		public void TestOptions()
		{
			string languages = Path.Combine(Application.dataPath, "GameData/Language/");
			// A german.csv copied from english.csv makes a second language appear in the language
			// combo box.
			File.Copy(languages + "english.csv", languages + "german.csv");
			StartWithMenu("Hall", MynosActionType.ShowMenuOptions, null);
			Click("101 SubtitleCheckBox on");
			Assert.True(Shown("101 SubtitleCheckBox off"));
			// The first ClickText opens the language list on the current entry, and the second
			// picks german from it.
			ClickText("english");
			ClickText("german");
			DrawnItem knob = Drawn("108 MusicVolumeSlider");
			MouseTo(knob);
			Input.SetMouseButton(0, true);
			RunFrames(1);
			// The knob is dragged 216 pixels left while the button is held. After release, a
			// Play2DSound is logged, and the saved music volume is 0.5.
			Input.SetMousePosition(Input.mousePosition - new Vector3(216, 0, 0));
			RunFrames(1);
			Input.SetMouseButton(0, false);
			RunFrames(2);
			AssertLogged("Action Play2DSound: Data=");
			Click("08 Save Settings", 70);

			AssertLogged("Action SetLanguage: Data=german, Source=MenuMediator.SaveOptions");
			AssertLogged("Action DisplaySubtitles: Data=False, Source=MenuMediator.SaveOptions");
			AssertLogged("Action SetMusicVolume: Data=0.5, Source=MenuMediator.SaveOptions");
			AssertLogged("Action SetResolution: Data=");
			Assert.Equal("german", Game.SelectedLanguage);
			// The settings are read back from the user settings named User, which proves they were
			// stored and not only applied.
			MynosGameSettings saved = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>().GetUserSettings<MynosGameSettings>("User");
			Assert.Equal("german", saved.Language);
			Assert.Equal(0.5f, saved.VolumeMusic);
			Assert.False(saved.GetShowSubtitles());
			Assert.True(Shown("01 Continue"), "back on the main page");
			// Changing language, subtitles and volume does not quit the game. Compare the
			// resolution change in the next test.
			Assert.False(EngineHost.QuitRequested);
		}
	
		[UnitTest]
		public void TestOptionsAskBeforeTheyAreDroppedOrTheGameRestarts()
		{
			StartWithMenu("Hall", MynosActionType.ShowMenu, true);
			Click("04 Options", 70);
			Click("103 VSynchCheckBox on");
			Click("09 Cancel");
			// Cancel with a changed check box asks first. Cancelling that question keeps the
			// change on screen.
			Assert.True(Texts().Contains("DiaTextCancelOptions"));
			Click("Save_Load_Dialog_Cancel_Inactive");
			Assert.True(Shown("103 VSynchCheckBox off"), "the change stays");
			Click("09 Cancel");
			Click("Save_Load_Dialog_Ok_Inaktive", 70);
			Assert.True(Shown("01 Continue"));
			// Confirming the cancel drops the changes without running SaveOptions.
			Assert.False(Log().Contains("Source=MenuMediator.SaveOptions"), "nothing is changed");

			Click("04 Options", 70);
			// Reopening reads the options again, so the vsync box is back on.
			Assert.True(Shown("103 VSynchCheckBox on"), "the options read anew");
			// Texts are matched exactly, spacing included: the shown current resolution and the
			// list entry are written differently.
			ClickText("1920x1080x60");
			ClickText("1600 x 900 x 60");
			Click("08 Save Settings");
			Assert.True(Texts().Contains("DiaTextApplyOptions"));
			Click("Save_Load_Dialog_Ok_Inaktive");
			AssertLogged("Action SetResolution: Data=Width: 1600, height: 900, refresh rate: 60");
			// Applying a new resolution opens the game's executable and requests quit, so the game
			// restarts with it.
			Assert.Equal("MynosGameData.exe", Application.OpenedUrls.Single());
			Assert.True(EngineHost.QuitRequested);
		}
	
		[UnitTest]
		public void TestCredits()
		{
			StartWithMenu("MAI", MynosActionType.ShowMenu, true);
			Click("06 Credits", 70);
			AssertLogged("Action ShowCredits: Data=null, Source=MenuMediator.SwitchToCredits");
			Assert.True(Shown("Wall Credits"));
			Input.SetKey(KeyCode.Escape, true);
			// Escape leaves the credits through SwitchToMainMenuFromCredits and brings the main
			// page back.
			RunFrames(70);
			AssertLogged("Action EnableUserInteraction: Data=null, Source=MenuMediator.SwitchToMainMenuFromCredits");
			Assert.True(Shown("01 Continue"));

			Click("06 Credits", 70);
			Game.EventManager.QueueEvent(MynosActionType.StopCredits);
			// Stopping the credits with StopCredits leads back to the main page as well.
			RunFrames(70);
			AssertLogged("Event CreditsStopped");
			Assert.True(Shown("01 Continue"), "the credits' end leads back");
		}

		[UnitTest]
		public void TestInGameMenuAsksBeforeNewGameAndExit()
		{
			StartWithMenu("Hall", MynosActionType.ShowMenu, true);
			Click("02 New Game");
			// In the Hall scene, New Game shows a dialog, and only its OK starts the new game.
			Assert.True(Texts().Contains("DiaTextNewGameMenu"));
			Click("Save_Load_Dialog_Cancel_Inactive");
			Assert.False(Log().Contains("Action StartNewGame"));
			Click("02 New Game");
			Click("Save_Load_Dialog_Ok_Inaktive");
			AssertLogged("Action StartNewGame");
			Click("01 Continue", 40);
			// Continue closes the menu through ActionContinue.
			AssertLogged("Action ShowMenu: Data=False, Source=MenuMediator.ActionContinue");
			Assert.False(MenuOpen);

			Game.EventManager.QueueEvent(MynosActionType.ShowMenu, true);
			RunFrames(40);
			Click("07 Exit");
			// Exit alone does not quit here. Quitting waits for the dialog's OK.
			Assert.False(EngineHost.QuitRequested);
			Click("Save_Load_Dialog_Ok_Inaktive");
			Assert.True(EngineHost.QuitRequested);
		}
	
		[UnitTest]
		public void TestSavesArePagedNewestFirst()
		{
			Directory.CreateDirectory(SavegameSystem.PathToSavegames);
			for (int i = 1; i <= 9; i++)
			{
				// Nine thumbnails whose names end in 1 to 9.
				File.WriteAllText(SavegameSystem.PathToSavegames + "2024010203040" + i + ".png", "");
			}
			StartWithMenu("Hall", MynosActionType.ShowMenuLoadSave, null);
			Assert.True(Shown("new") && Shown("20240102030409") && Shown("20240102030402"));
			// The first page holds the new slot and the eight newest saves, 9 down to 2. Save 1
			// moves to page two, which has no new slot.
			Assert.False(Shown("20240102030401"), "eight saves a page beside the new one");
			Click("Save Load_Arrow_Right_Inactive", 70);
			Assert.True(Shown("20240102030401"));
			Assert.False(Shown("new"));
			Click("Save Load_Arrow_Left_Inactive", 70);
			Assert.True(Shown("new"));

			Click("Save Load_Arrow_Right_Inactive", 70);
			Click("10 Back", 70);
			Click("03 LoadSave", 70);
			// Leaving with Back and reopening starts again from the first page.
			Assert.True(Shown("new") && Shown("20240102030409"), "reopened on its first page");
		}
	
		private static GuiButton Button(string name, float x, float y, float depth, int[] clicks)
		{
			GameObject button = AlcatrazGuiCreator.CreateButton(x, y, depth, false, false, false, 4, 1, 10, 24, 1200, 0, 0, name,
				Art(name), Art(name + " hover"), Art(name + " active"));
			// The counter is an array element, so the lambda changes the caller's count rather
			// than a copy.
			button.GetComponent<GuiButton>().SetOnClickAction(() => clicks[0]++);
			return button.GetComponent<GuiButton>();
		}

		[UnitTest]
		public void TestButtonStatesAndTheirObservers()
		{
			StartGame(1);
			int[] clicks = { 0 }, rightClicks = { 0 };
			GuiButton button = Button("Go", 10, 10, 5, clicks);
			button.lockedTexture = Art("Go locked");
			button.reactsToRightClick = true;
			button.SetOnRightClickAction(() => rightClicks[0]++);
			// The button's label child is looked up under the name ButttonText.
			GameObject label = button.transform.Find("ButttonText").gameObject;
			Font plain = label.guiText.font = new Font(), hover = new Font(), active = new Font(), locked = new Font();
			ChangeTextColorOnHover fonts = label.AddComponent<ChangeTextColorOnHover>();
			fonts.hoverFont = hover;
			fonts.activeFont = active;
			// ChangeTextColorOnLock is fetched by name from MenuMediator's assembly, and its
			// LockFont field is set through reflection.
			Component lockFont = label.AddComponent(typeof(MenuMediator).Assembly.GetType("ChangeTextColorOnLock"));
			lockFont.GetType().GetField("LockFont").SetValue(lockFont, locked);
			label.AddComponent<MoveGuiHelperOnHover>();
			MoveGameObjectOnHover mover = new GameObject("Arrow").AddComponent<MoveGameObjectOnHover>();
			mover.buttonBeloningTo = button;
			RunFrames(2);
			Assert.True(Shown("Go"));

			MouseTo(Drawn("Go"));
			Assert.True(Shown("Go hover"));
			Assert.Equal(hover, label.guiText.font);
			// Hovering swaps in the hover texture and font and moves the label to 20. It also
			// moves the object pointing at the button to x 10.
			Assert.Equal(20f, label.GetComponent<GuiTextHelper>().xPosInScreenPercent);
			Assert.Equal(10f, mover.transform.localPosition.x);
			Input.SetMouseButton(0, true);
			RunFrames(1);
			Assert.True(Shown("Go active"));
			Assert.Equal(active, label.guiText.font);
			// While pressed, the label moves to 15, and no click has counted yet.
			Assert.Equal(15f, label.GetComponent<GuiTextHelper>().xPosInScreenPercent);
			Assert.Equal(0, clicks[0]);
			Input.SetMouseButton(0, false);
			RunFrames(1);
			// A left click counts on release.
			Assert.Equal(1, clicks[0]);
			Input.SetMouseButton(1, true);
			RunFrames(1);
			// A right click has counted after the press alone, with the button still down.
			Assert.Equal(1, rightClicks[0]);

			button.IsLocked = true;
			// The mouse is still over the button, so it is drawn with its hover texture. Locked,
			// the button ignores the click and shows its locked texture and font.
			Click("Go hover");
			Assert.True(Shown("Go locked"));
			Assert.Equal(locked, label.guiText.font);
			Assert.Equal(1, clicks[0]);
			button.IsLocked = false;
			RunFrames(1);
			// Unlocking brings back the label's first font.
			Assert.Equal(plain, label.guiText.font);
		}

		[UnitTest]
		public void TestAClickReachesTheTopmostOfOverlappingButtons()
		{
			StartGame(1);
			int[] low = { 0 }, high = { 0 };
			Button("Low", 10, 10, 5, low).depthSensitive = true;
			Button("High", 4, 2, 6, high).depthSensitive = true;
			RunFrames(2);
			// The point lies inside both buttons. With depthSensitive set, only High, at depth 6,
			// counts the click.
			ClickAt(new Vector3(300, 120, 0), 0, 2);
			Assert.Equal("0 1", low[0] + " " + high[0]);
			Click("Low");
			// Clicking the middle of Low counts for Low alone.
			Assert.Equal("1 1", low[0] + " " + high[0]);
		}
	
		[UnitTest]
		public void TestComboBoxPagesItsList()
		{
			StartGame(1);
			string[] options = { "a1", "a2", "a3", "a4", "a5", "a6", "a7", "a8" };
			Texture item = Art("item");
			GuiComboBox combo = AlcatrazGuiCreator.CreateComboBox(10, 80, 5, false, false, false, 4, 1, 6, null, 1, 6, 1, null,
				item, item, item, null, options, 24, Art("open"), Art("open"), Art("open")).GetComponent<GuiComboBox>();
			combo.nextButtonTexture = combo.nextButtonTextureHover = combo.nextButtonTextureActive = Art("next");
			combo.previousButtonTexture = combo.previousButtonTextureHover = combo.previousButtonTextureActive = Art("previous");
			int[] chosen = { 0 };
			combo.SetItemClickAction(() => chosen[0]++);
			RunFrames(2);
			Click("open");
			// Opening shows four entries at once.
			Assert.Equal("a1 a2 a3 a4", string.Join(" ", Texts()));
			Click("next");
			// Paged with next, the list shows three entries, with both the previous and the next
			// button drawn.
			Assert.Equal("a3 a4 a5", string.Join(" ", Texts()));
			Assert.True(Shown("previous") && Shown("next"));
			Input.SetAxis("Mouse ScrollWheel", -1);
			RunFrames(1);
			Input.SetAxis("Mouse ScrollWheel", 0);
			// One notch of the wheel moves the list down by one entry.
			Assert.Equal("a4 a5 a6", string.Join(" ", Texts()));
			ClickText("a5");
			Assert.Equal("a5", combo.GetOption());
			// Picking a5 selects index 4, counting from zero. The item action runs once, and the
			// closed box shows only a5.
			Assert.Equal(4, combo.ChosenOptionIndex);
			Assert.Equal(1, chosen[0]);
			Assert.Equal("a5", string.Join(" ", Texts()));
			Click("open");
			ClickAt(new Vector3(1800, 1000, 0), 0, 2);
			// A click far outside the open list closes it and leaves the choice unchanged.
			Assert.Equal("a5", string.Join(" ", Texts()));

			combo = AlcatrazGuiCreator.CreateComboBox(10, 40, 5, false, false, false, 4, 1, 6, null, 1, 6, 1, null,
				item, item, item, null, options, 24, Art("open"), Art("open"), Art("open")).GetComponent<GuiComboBox>();
			// SetOption is called before any frame runs, and its choice, index 6, still holds
			// after Start.
			combo.SetOption("a7");
			RunFrames(2);
			Assert.Equal("a7", combo.GetOption());
			Assert.Equal(6, combo.ChosenOptionIndex);
		}

		[UnitTest]
		public void TestSliderClicksAndItsValueText()
		{
			StartGame(1);
			GuiSlider slider = new GameObject("Volume").AddComponent<GuiSlider>();
			slider.xPosAbsolute = slider.xPosConstantToHeight = true;
			slider.xPosInScreenPercent = slider.yPosInScreenPercent = slider.widthInScreenPercent = 50;
			slider.heightInScreenPercent = 4;
			slider.borderWidth = 5;
			slider.leftBorderTexture = Art("left");
			slider.rightBorderTexture = Art("right");
			slider.centerTexture = Art("bar");
			slider.sliderPointTexture = slider.sliderPointHoverTexture = Art("knob");
			new GameObject("Value").AddComponent<SliderValueText>().sliderToGetValueFrom = slider;
			int[] released = { 0 };
			slider.SetOnReleaseAction(() => released[0]++);
			RunFrames(2);
			// The value text is right-aligned in three characters, so 50 is drawn as "  50" and
			// 100 fills all three.
			Assert.True(Texts().Contains("  50"));
			DrawnItem bar = Drawn("bar");
			// A click a quarter of the way along the bar sets 25.
			ClickAt(new Vector3(bar.Rect.x + bar.Rect.width / 4, Middle(bar).y, 0), 0, 1);
			Assert.True(Texts().Contains("  25"));
			Click("right");
			Assert.True(Texts().Contains("100"));
			// Both clicks count as releases.
			Assert.Equal(2, released[0]);
		}

		[UnitTest]
		public void TestTextIsPlacedLocalisedWrappedAndFollowsTheLanguage()
		{
			File.WriteAllText(Path.Combine(Application.dataPath, "GameData/Language/german.csv"),
				"Number;Id;Sources;SpecialChars;Message;SoundFile;SoundFilePath;Translation;Character\n1;1;Welcome;;Welcome to Mynos.;;;Willkommen bei Mynos, dem Spiel der Spiele.;\n");
			StartGame(1);
			// The expected size and rectangle below are for this 1920x1200 screen.
			Screen.SetResolution(1920, 1200, true, 60);
			GameObject text = AlcatrazGuiCreator.CreateText(10, 50, 5, false, false, false, 24, 1200, "");
			text.AddComponent<TextComponent>().Id = 1;
			text.GetComponent<GuiTextHelper>().maxAreaWidth = 10;
			AlcatrazGuiCreator.CreateTexture(10, 20, 5, false, false, true, 2, 1, 10, Art("Picture"));
			RunFrames(2);
			// Text id 1 resolves to its English message, drawn at size 21.
			Assert.Equal("Welcome to Mynos.", text.guiText.text);
			Assert.Equal(21, text.guiText.fontSize);
			// The expected rectangle is in pixels, measured from the top of the screen.
			Assert.Equal("(x:108.00, y:876.00, width:216.00, height:108.00)", Drawn("Picture").Rect.ToString());
			Game.EventManager.QueueEvent(MynosActionType.SetLanguage, "german");
			RunFrames(2);
			// Switching to german shows the translation, wrapped at maxAreaWidth 10. Each line
			// break follows the space that ends the line.
			Assert.Equal("Willkommen bei \nMynos, dem Spiel \nder Spiele.", text.guiText.text);
		}

		[UnitTest]
		public void TestInfoBoxSlidesWithItsVariable()
		{
			StartGame(1);
			GameObject box = AlcatrazGuiCreator.CreateTexture(30, 70, 5, false, false, false, 4, 1, 20, Art("Info"));
			box.AddComponent<GuiInfoBox>().FadeInFromEdgeY = GuiElementAlignmentY.top;
			box.AddComponent<MoveInOutHelper>().startsAtFadePosition = true;
			Button("Hide", 32, 72, 6, new int[1]).transform.parent = box.transform;
			RunFrames(2);
			// The box starts at its fade position at the top, so it is not shown.
			Assert.False(Shown("Info"));
			Game.EventManager.QueueEvent(MynosActionType.SetBool, new SetBoolActionData("InfoBoxActive", true));
			// Setting InfoBoxActive slides the box in, and the Hide button child with it.
			RunFrames(35);
			Assert.True(Shown("Info") && Shown("Hide"));
			int before = Log().Length;
			Click("Hide", 35);
			Assert.False(Shown("Info"), "the switch slides it out");
			// Only log entries written after the click are searched, so no LeftMouseClick reaches
			// the game from the box's own button.
			Assert.False(Log().Substring(before).Contains("LeftMouseClick"), "a click on the switch is not the game's");
			Game.EventManager.QueueEvent(MynosActionType.SetBool, new SetBoolActionData("InfoBoxActive", false));
			RunFrames(2);
			// With InfoBoxActive false, the Hide button is no longer drawn at all.
			Assert.Null(Drawn("Hide"));
		}
	}
}
