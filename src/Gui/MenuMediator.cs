/*
 * Drives both the main menu and the in-game menu as a set of panels. Each panel is a pair of
 * MoveInOutHelper movers, a wall and iron bars, that fade in and out; the pair now showing is kept
 * in currentWallMover and currentIronBarsMover so Close knows what to fade out. Start wires named
 * child buttons, check boxes, sliders and texts to handlers once, and the Open methods then run a
 * coroutine that fades a panel in. The options panel fills its controls from the game's systems,
 * compares them with the live settings to enable saving, and sends changes back as events. The
 * load/save panel shows the timestamp-named PNG pictures in the savegame folder as clickable tiles
 * and queues save, load and delete events for the one picked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

/// <summary>
/// Handlers that switch panels almost always call StopAllCoroutines before starting their own
/// coroutine, so a new click cancels any fade or dialog coroutine still running.
/// </summary>
public class MenuMediator : MenuComponent
{
	private MenuMediator()
	{}
	
	/// <summary>
	/// Key of the "new save" tile in savestatePics and the value of lastClickedSavestate when that
	/// tile is picked; save keys are all digits, so they can never equal it.
	/// </summary>
	private const string newStateIdentifier = "new";
	/// <summary>
	/// Base name of the screenshot written each time a panel opens; UpdateSavestateList skips files
	/// starting with it, and saving copies it as the new save's picture.
	/// </summary>
	private const string tempScreenshotName = "temp";
	/// <summary>
	/// Format of the date label drawn on each save tile, with the day first and the time to the
	/// second, always read with the invariant culture.
	/// </summary>
	public const string dateTimeFormat = "dd/MM/yyyy HH:mm:ss";
	/// <summary>
	/// Save name and picture file name format: fourteen digits from year down to second, so sorting
	/// names as plain strings also sorts them by time; RebuildLoadSaveScreen parses file names back
	/// with it.
	/// </summary>
	public const string dateTimeString = "yyyyMMddHHmmss";
	public AudioClip FadeInSound;
	public AudioClip FadeOutSound;
	public AudioClip MainMenuButtonHoverSound;
	public AudioClip CheckBoxSound;
	public AudioClip ComboBoxSound;
	public AudioClip DialogPositivButtonSound;
	public AudioClip DialogNegativeButtonSound;
	public AudioClip SavestateButtonSound;
	/// <summary>
	/// Picks the tile grid: 3 tiles per row when true, 2 otherwise, always 3 rows; nothing in this
	/// class sets it to false.
	/// </summary>
	private bool screen16_9 = true;
	/// <summary>
	/// Default volume for menu sounds; fade-in sounds are played at half of it.
	/// </summary>
	public float menuVolume=1.0f;
	/// <summary>
	/// Scene names in which IsMainMenu is true; filled in Start, so IsMainMenu must not run
	/// earlier.
	/// </summary>
	private List<string> mainMenuScenes;
	
	private static MenuMediator instance;
		
	private MynosGame game;
	/// <summary>
	/// Save pictures keyed by tile key (newStateIdentifier or a timestamp string);
	/// UpdateSavestatePics destroys and reloads them, so it only holds the pictures near the
	/// current page.
	/// </summary>
	private Dictionary<string, Texture2D> savestatePics;
	/// <summary>
	/// Savegame PNGs found on disk, in ascending name order, so oldest first and newest last.
	/// </summary>
	private List<FileInfo> savestateFiles;
	/// <summary>
	/// Grid row of the first visible tile; the arrow buttons move it by itemsPerColum, so with 3
	/// rows it takes the values 0, 3, 6 and so on.
	/// </summary>
	private int currentSavestateRow;
	/// <summary>
	/// Key of the picked tile, with '/' and ':' turned back into '-' and '.'; set to empty whenever
	/// the page changes or the panel is rebuilt.
	/// </summary>
	private string lastClickedSavestate;
	/// <summary>
	/// Face buttons of the tiles now drawn, so clicks can reset every highlight and dialogs can
	/// lock them all.
	/// </summary>
	private List<GuiButton> savestateBorderList;
	
	/// <summary>
	/// Movers of the panel that is showing or fading in; ExitMenu fades these out, so every switch
	/// sets them to its target panel.
	/// </summary>
	private MoveInOutHelper currentWallMover;
	private MoveInOutHelper currentIronBarsMover;
	
	private MoveInOutHelper wallMainMover;
	private MoveInOutHelper ironBarsMainMover;
	
	private MoveInOutHelper wallOptionsMover;
	private MoveInOutHelper ironBarsOptionsMover;
	
	private MoveInOutHelper wallLoadSaveMover;
	private MoveInOutHelper ironBarsLoadSaveMover;

	
	private MoveInOutHelper ironBarsCreditsMover;
	private MoveInOutHelper wallCreditsMover;
	
	/// <summary>
	/// Last settings snapshot: from the systems in ResetOptions, from the controls when saving.
	/// </summary>
	private MynosGameSettings optionData;
	
	private GuiCheckBox subtitleCheckBox;
	private GuiCheckBox snoopKeyBox;
	private GuiCheckBox reverseMouseCheckBox;
	private GuiCheckBox vSyncCheckBox;
	private GuiCheckBox fullscreenCheckBox;
	private GuiCheckBox videoHDCheckBox;
	private GuiCheckBox alcatrazModeCheckBox;
	
	private GuiSlider mainVolumeSlider;
	private GuiSlider speechVolumeSlider;
	private GuiSlider effectVolumeSlider;
	private GuiSlider musicVolumeSlider;
	
	private GuiButton buttonOptionsSave;
	
	private GameObject resolutionComboBox;
	private GameObject qualityComboBox;
	private GameObject languageComboBox;
	private GameObject voiceLanguageComboBox;
	private GameObject antiAliasingComboBox;
	
	private GameObject saveGO;
	private GameObject loadGO;
	private GameObject deleteGO;
	private GameObject backGO;
	
	private GuiButton buttonMainContinue;
	private GuiButton buttonMainNewGame;
	
	private GameObject buttonTexture3GO;
	private GameObject buttonTexture4GO;
	private GameObject buttonTexture5GO;
	
	private GameObject dialogGO;
	
	private GameObject  newSavegameTextGO;
	
	private GameObject diaTextOverride;
	private GameObject diaTextLoad;
	private GameObject diaTextDelete;
	private GameObject diaTextApplyOptions;
	private GameObject diaTextCancelOptions;
	private GameObject diaTextNewGameMain;
	private GameObject diaTextExitMain;
	
	private GameObject saveDone;
	
	private GameObject upButton;
	private GameObject downButton;
	
	/// <summary>
	/// True only while the credits panel is up in the main menu; Update lets Escape leave it.
	/// </summary>
	private bool creditsOpen = false;
	
	/// <summary>
	/// Set by ActionSaveOptions when fullscreen or resolution changes, which sends the user through
	/// the apply dialog and a restart.
	/// </summary>
	private bool restartRequired;
	
	private Texture loadSavePanelTex;
	private Texture loadSaveHoverTex;
	private Texture loadSaveBackgroundTex;
	
	/// <summary>
	/// Test clips used by the slider handlers by index: 0 effects, 1 speech, 2 music, in the order
	/// Start adds them.
	/// </summary>
	private List<AudioClip> volumeTestSounds;
	private IAssetSystem assetSystem;
	
	
	
	/// <summary>
	/// Seven textures in the order CreateDialogueBox reads them: background, OK inactive, hover and
	/// active, then cancel inactive, hover and active.
	/// </summary>
	private List<Texture2D> dialogueBoxTextures;
	
		
	/// <summary>
	/// Returns null until Initialize has run; Start does not set the instance.
	/// </summary>
	public static MenuMediator getInstance()
	{
		return instance;
	}
	
	/// <summary>
	/// Does nothing while the menu object is inactive, because Unity cannot start coroutines on an
	/// inactive GameObject. Stopping first keeps two fades from driving the movers at once.
	/// </summary>
	public override void Open()
	{
		if(gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			StartCoroutine(OpenMenu());
			CheckStuffWhenOpening();
		}
	}
	
	public override void OpenLoadSave()
	{
		if(gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			StartCoroutine(OpenMenuLoadSave());
			CheckStuffWhenOpening();
		}
	}
	
	public override void OpenOptions()
	{
		if(gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			StartCoroutine(OpenMenuOptions());
			CheckStuffWhenOpening();
		}
	}
	
	/// <summary>
	/// In the main menu, rescans the savegame folder and locks Continue when there are no saves.
	/// New Game is unlocked and the credits flag cleared each time, since every opening starts on a
	/// fresh panel.
	/// </summary>
	private void CheckStuffWhenOpening()
	{
		if(IsMainMenu())
		{	
			UpdateSavestateList();
			buttonMainContinue.IsLocked = !(savestateFiles.Count > 0);
		}
		
		buttonMainNewGame.IsLocked = false;
		creditsOpen = false;	
	}
	
	/// <summary>
	/// Fades out whichever panel currentWallMover and currentIronBarsMover point at, then
	/// deactivates the menu entity (see ExitMenu).
	/// </summary>
	public override void Close()
	{
		if(gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			StartCoroutine(ExitMenu());
		}
	}
	
	/// <summary>
	/// Must run before anything calls getInstance.
	/// </summary>
	public void Initialize()
	{
 		instance = this;
	}

	
	// Use this for initialization
	private void Start ()
	{
		// Deactivating the 4:3 layout first means the GetComponentsInChildren calls below, which
		// skip inactive objects by default, only find the wide layout's controls.
		Transform layout4To3 = transform.Find("4_3");
		if(layout4To3 != null)
		{
			layout4To3.gameObject.SetActive(false);
		}
		
		// Found by its fixed object name; every texture and clip below is loaded through the asset
		// system, so Start stops with an exception when there is none.
		game = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
		currentSavestateRow = 0;
		lastClickedSavestate = string.Empty;
		
		
		assetSystem = game.SystemManager.GetSystemDerivedFrom<IAssetSystem>();
		if(assetSystem == null)
		{
			throw new System.Exception("No IAssetSystem initialized. Not able to load resources.");
		}
		
		mainMenuScenes = new List<string>();
		mainMenuScenes.Add("MAI");
		mainMenuScenes.Add("INT");
		
		
		// Movers are matched by GameObject name; each listed name must exist, since later code
		// calls FadeIn, FadeOut and IsMoving on these fields without null checks.
		MoveInOutHelper[] allMovers = GetComponentsInChildren<MoveInOutHelper>();
		
		
		foreach(MoveInOutHelper mover in allMovers)
		{	
			switch(mover.gameObject.name)
			{
			case "Wall Main":			wallMainMover = mover;
				break;
					
			case "Iron Bars Main":		ironBarsMainMover = mover;
				break;
				
			case "Wall Options":		wallOptionsMover = mover;
				break;
				
			case "Iron Bars Options":	ironBarsOptionsMover = mover;
				break;
				
			case "Wall LoadSave":		wallLoadSaveMover = mover;
				break;
				
			case "Wall Credits": 		wallCreditsMover = mover;
				break;
				
			case "Iron Bars LoadSave":	ironBarsLoadSaveMover = mover;
				break;
				
			case "Iron Bars Credits":	ironBarsCreditsMover = mover;
				break;
			}
		}
		
		// Every button gets the hover sound, but only the named ones get a click action here.
		// Save, Load and Delete start hidden; ShowLoadSaveButtons shows them and sets their click
		// actions once a tile is picked. Their text helpers are updated once before the objects
		// are hidden.
		GuiButton[] allButtons = GetComponentsInChildren<GuiButton>();
		
			
		foreach(GuiButton button in allButtons)
		{
			
			button.SetOnHoverAction(
				()=>{ 
					PlaySound(MainMenuButtonHoverSound);
				});
			
			switch(button.gameObject.name)
			{
			case "01 Continue":		button.SetOnClickAction(ActionContinue);
									buttonMainContinue = button;	
									
				break;
					
			case "02 New Game":		button.SetOnClickAction(ActionNewGame);
									buttonMainNewGame = button;
				break;
				
			case "03 LoadSave":		button.SetOnClickAction(ActionLoadSave);
				break;
				
			case "04 Options":		button.SetOnClickAction(ActionOptions);
				break;
				
			case "05 Extras":		button.gameObject.SetActive(false);
				break;
				
			case "06 Credits":		button.SetOnClickAction(ActionCredits);
				break;
				
			case "07 Exit":			button.SetOnClickAction(ActionExit);
				break;
				
			case "08 Save Settings":
									buttonOptionsSave = button;
									buttonOptionsSave.SetOnClickAction(ActionSaveOptions);
				break;
				
			case "09 Cancel":		button.SetOnClickAction(ActionCancelOptions);
				break;
				
			case "10 Back":			button.SetOnClickAction(ActionLeaveLoadSave);
									backGO = button.gameObject;
				break;
				
			case "11 Save":			saveGO = button.gameObject;
									saveGO.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									saveGO.SetActive(false);
				break;
				
			case "12 Load":			loadGO = button.gameObject;
									loadGO.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									loadGO.SetActive(false);
				break;
				
			case "13 Delete":		deleteGO = button.gameObject;
									deleteGO.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									deleteGO.SetActive(false);
				break;
				
			case "14 Back":			button.IsLocked = true;
				break;
			
			case "Facebook":		button.SetOnClickAction(ActionFacebook);
				break;
				
			case "More Games":		button.SetOnClickAction(ActionMoreGames);
				break;
				
			default:
				break;
			}
		}
		
		// The three stone textures show while no tile is picked; ShowLoadSaveButtons hides them
		// once Save, Load or Delete is up, and BuildLoadSaveScreen and the arrows bring them back.
		GUITexture[] allTextures = GetComponentsInChildren<GUITexture>();
		
		foreach(GUITexture texture in allTextures)
		{
			switch(texture.gameObject.name)
			{
			case "Stone 3":	buttonTexture3GO = texture.gameObject;
				break;
				
			case "Stone 4":	buttonTexture4GO = texture.gameObject;
				break;
				
			case "Stone 5":	buttonTexture5GO = texture.gameObject;
				break;
				
			// Shown only during SaveGamesaveCoroutine, while the iron bars are faded out.
			case "SaveDone":
							saveDone = texture.gameObject;
							saveDone.SetActive(false);
				break;
	
			}
		}
		
		
		// Every dialog text starts hidden; each dialog coroutine creates the box and turns its own
		// text on 0.01 s later, and the OK and cancel handlers turn it off again.
		GUIText[] allText = GetComponentsInChildren<GUIText>();
		
		foreach(GUIText text in allText)
		{
			switch(text.gameObject.name)
			{
			case "DiaTextDelete":
									diaTextDelete = text.gameObject;
									diaTextDelete.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									diaTextDelete.SetActive(false);
				break;
				
			case "DiaTextLoad":		diaTextLoad = text.gameObject;
									diaTextLoad.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									diaTextLoad.SetActive(false);
				break;
				
			case "DiaTextOverride":	diaTextOverride = text.gameObject;
									diaTextOverride.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									diaTextOverride.SetActive(false);
				break;
				
			case "DiaTextApplyOptions":
									diaTextApplyOptions = text.gameObject;
									diaTextApplyOptions.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									diaTextApplyOptions.SetActive(false);
				break;

			case "DiaTextCancelOptions":
									diaTextCancelOptions = text.gameObject;
									diaTextCancelOptions.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									diaTextCancelOptions.SetActive(false);
				break;
				
			case "DiaTextNewGameMenu":
									diaTextNewGameMain = text.gameObject;
									diaTextNewGameMain.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									diaTextNewGameMain.SetActive(false);
				break;
				
			case "DiaTextExitMenu":	diaTextExitMain = text.gameObject;
									diaTextExitMain.GetComponentInChildren<GuiTextHelper>().DoUpdate();
									diaTextExitMain.SetActive(false);
				break;
				
			// Never shown itself; drawLoadSavePanel copies its text onto the "new save" tile.
			case "NewSavestateText":
									newSavegameTextGO = text.gameObject;
									newSavegameTextGO.SetActive(false);
				break;
			}
		}
		
		
		// Options controls are found scene-wide by name, so these names must be unique. Every
		// check box shares CheckBoxAction, which rechecks whether Save Settings should be enabled.
		subtitleCheckBox = GameObject.Find("101 SubtitleCheckBox").GetComponent<GuiCheckBox>();
		snoopKeyBox = GameObject.Find("105 ActivateSnoopKeysBox").GetComponent<GuiCheckBox>();
		reverseMouseCheckBox = GameObject.Find("102 ReverseMouseCheckBox").GetComponent<GuiCheckBox>();
		vSyncCheckBox = GameObject.Find("103 VSynchCheckBox").GetComponent<GuiCheckBox>();
		fullscreenCheckBox = GameObject.Find("104 FullscreenCheckBox").GetComponent<GuiCheckBox>();
		videoHDCheckBox = GameObject.Find("106 VideoHDBox").GetComponent<GuiCheckBox>();
		alcatrazModeCheckBox = GameObject.Find("107 1954Mode").GetComponent<GuiCheckBox>();
		
		subtitleCheckBox.SetOnClickAction(CheckBoxAction);
		snoopKeyBox.SetOnClickAction(CheckBoxAction);
		reverseMouseCheckBox.SetOnClickAction(CheckBoxAction);
		vSyncCheckBox.SetOnClickAction(CheckBoxAction);
		fullscreenCheckBox.SetOnClickAction(CheckBoxAction);
		videoHDCheckBox.SetOnClickAction(CheckBoxAction);	
		alcatrazModeCheckBox.SetOnClickAction(CheckBoxAction);		
		
		// Both can be seen but not toggled; ResetOptions still sets their state from the live
		// settings.
		videoHDCheckBox.IsLocked = true;
		reverseMouseCheckBox.IsLocked = true;
		
		
		// Each slider acts only on release: it plays a test clip at the new level and rechecks for
		// unsaved changes.
		mainVolumeSlider = GameObject.Find("105 MainVolumeSlider").GetComponent<GuiSlider>();
		speechVolumeSlider = GameObject.Find("106 SpeechVolumeSlider").GetComponent<GuiSlider>();
		effectVolumeSlider = GameObject.Find("107 EffectVolumeSlider").GetComponent<GuiSlider>();
		musicVolumeSlider = GameObject.Find("108 MusicVolumeSlider").GetComponent<GuiSlider>();

		mainVolumeSlider.SetOnReleaseAction(SliderOverallReleaseAction);
		speechVolumeSlider.SetOnReleaseAction(SliderSpeechReleaseAction);
		effectVolumeSlider.SetOnReleaseAction(SliderEffectReleaseAction);
		musicVolumeSlider.SetOnReleaseAction(SliderMusicReleaseAction);

		
		// The add order fixes the indices the release handlers use. A clip that fails to load or
		// is not an AudioClip becomes null, and PlaySound then only logs a warning.
		IAssetSystem assets = game.SystemManager.GetSystemDerivedFrom<IAssetSystem>();
		volumeTestSounds = new List<AudioClip>();
		
		volumeTestSounds.Add(assets.LoadAssetByName("genereic_grab_cloth") as AudioClip);
		volumeTestSounds.Add(assets.LoadAssetByName("VINVJAN336") as AudioClip);
		volumeTestSounds.Add(assets.LoadAssetByName("menu_music_foggynight_short") as AudioClip);
		
		// Adds 0.5 (50 divided by 100) to the vertical position of every child text helper, once,
		// when the menu starts.
		GuiTextHelper[] guiTextHelpers = this.gameObject.GetComponentsInChildren<GuiTextHelper>();
		foreach(GuiTextHelper guiTextHelper in guiTextHelpers)
		{
			float yOffset = 50;
			guiTextHelper.yPosInScreenPercent += yOffset / 100.00f;
		}
	}
	
	/// <summary>
	/// Escape leaves the credits only in the main menu and only while creditsOpen is true.
	/// </summary>
	void Update()
	{
		if(IsMainMenu() && creditsOpen && Input.GetKeyDown(KeyCode.Escape))
		{
			ActionLeaveCredits();
		}
	}
	
	private void CheckBoxAction()
	{
		PlaySound(CheckBoxSound);
		CheckForLocalChanges();
	}
	
	private void ComboBoxAction()
	{
		PlaySound(ComboBoxSound);
		CheckForLocalChanges();
	}
	
	/// <summary>
	/// Uses the slider's own value, not multiplied by the main volume slider;
	/// SliderOverallReleaseAction is the only handler that multiplies.
	/// </summary>
	private void SliderEffectReleaseAction()
	{
		PlaySound(volumeTestSounds[0], effectVolumeSlider.sliderValue);
		CheckForLocalChanges();
	}
	
	private void SliderSpeechReleaseAction()
	{
		PlaySound(volumeTestSounds[1], speechVolumeSlider.sliderValue);
		CheckForLocalChanges();
	}
	
	private void SliderMusicReleaseAction()
	{
		PlaySound(volumeTestSounds[2], musicVolumeSlider.sliderValue);
		CheckForLocalChanges();
	}
	
	/// <summary>
	/// Plays all three test clips at once, each at its own slider times the main slider; effects at
	/// 0.8 with main at 0.5 plays at 0.4.
	/// </summary>
	private void SliderOverallReleaseAction()
	{
		PlaySound(volumeTestSounds[0], effectVolumeSlider.sliderValue * mainVolumeSlider.sliderValue);
		PlaySound(volumeTestSounds[1], speechVolumeSlider.sliderValue * mainVolumeSlider.sliderValue);
		PlaySound(volumeTestSounds[2], musicVolumeSlider.sliderValue * mainVolumeSlider.sliderValue);
		CheckForLocalChanges();
	}
	
	/// <summary>
	/// Builds one settings object from the controls and one from the live systems and compares them
	/// with Equals, so Save Settings is unlocked only when they differ. Returns true when there are
	/// unsaved changes, which ActionCancelOptions uses to decide whether to ask first.
	/// BuildOptionScreen must have created the combo boxes before this runs, because
	/// ReadCurrentMenuSettings reads them.
	/// </summary>
	private bool CheckForLocalChanges()
	{
		bool noChanges = ReadCurrentMenuSettings().Equals(ReadSystemSettings());
		
		if(noChanges)
		{
			buttonOptionsSave.IsLocked = true;	
		}
		else
		{
			buttonOptionsSave.IsLocked = false;
		}
		
		return !noChanges;
	}
	
	private void OnDestroy()
	{
	}
	
	private IEnumerator OpenMenu()
	{
		return OpenMenu(wallMainMover, ironBarsMainMover);
	}
	
	/// <summary>
	/// Not an iterator: BuildLoadSaveScreen runs as soon as this is called, before StartCoroutine
	/// gets the OpenMenu iterator, and it starts its own rebuild coroutine, which also fades the
	/// wall and bars in.
	/// </summary>
	private IEnumerator OpenMenuLoadSave()
	{
		BuildLoadSaveScreen();
		return OpenMenu(wallLoadSaveMover, ironBarsLoadSaveMover);	
	}
	
	/// <summary>
	/// Also not an iterator, so the options controls are reset and built at the moment of the call,
	/// before the fade coroutine starts.
	/// </summary>
	private IEnumerator OpenMenuOptions()
	{
		//makes overriding uncommited changes
		ResetOptions();
		BuildOptionScreen();
		
		return OpenMenu(wallOptionsMover, ironBarsOptionsMover);
	}
	/// <summary>
	/// Starts capturing the screen into the temp picture at 30 % of width and height;
	/// SaveGamesaveCoroutine later copies that file as a new save's picture. The movers are stored
	/// as current so Close fades out this panel, and the fade-in sound plays only once both have
	/// stopped.
	/// </summary>
	private IEnumerator OpenMenu(MoveInOutHelper wallMover, MoveInOutHelper ironBarsMover)
	{
		string picturePath = SavegameSystem.PathToSavegames + tempScreenshotName + ".png";
		StartCoroutine(saveScreenshot(0.3f, 0.3f, picturePath));
		// fade in
		wallMover.FadeIn();
		ironBarsMover.FadeIn();
		
		currentWallMover = wallMover;
		currentIronBarsMover = ironBarsMover;
		
		while(currentWallMover.IsMoving() || currentIronBarsMover.IsMoving())
		{
			yield return null;
		}
		
		PlaySound(FadeInSound,menuVolume*0.5f);
	}
	
	/// <summary>
	/// User interaction is re-enabled as the fade-out starts, but the menu entity is deactivated
	/// only after both movers stop, so the fade ends before the object is switched off. This object
	/// needs an EntityComponent.
	/// </summary>
	private IEnumerator ExitMenu()
	{
		PlaySound(FadeOutSound);
		currentWallMover.FadeOut();
		currentIronBarsMover.FadeOut();
		game.EventManager.QueueEvent(MynosActionType.EnableUserInteraction, null, "MenuMediator.ExitMenu");

		while(currentWallMover.IsMoving() || currentIronBarsMover.IsMoving())
		{
			yield return null;
		}

		game.EventManager.QueueEvent(MynosActionType.DeactivateEntity, gameObject.GetComponent<EntityComponent>().EntityId, "MenuMediator.ExitMenu");
	}
	
	/// <summary>
	/// Quick load is queued only after ExitMenu has finished, so the menu is already deactivated.
	/// </summary>
	private IEnumerator ExitMenuAndQuickload()
	{
		yield return StartCoroutine(ExitMenu());
		game.EventManager.QueueEvent(MynosActionType.QuickLoad, null, "MenuMediator.ExitMenuAndQuickload");
	}
	
	#region MainActions
	/// <summary>
	/// In the main menu, Continue closes the menu and quick-loads; UpdateSavestateList sets the
	/// quick-load name to the newest save. In game it only queues hiding the menu.
	/// </summary>
	private void ActionContinue()
	{	
		if(IsMainMenu())
		{	
			StopAllCoroutines();
			StartCoroutine(ExitMenuAndQuickload());
		}
		else
		{
			game.EventManager.QueueEvent(MynosActionType.ShowMenu, false, "MenuMediator.ActionContinue");
		}
	}
	
	/// <summary>
	/// In the main menu a new game starts at once; in game a confirmation dialog comes first.
	/// </summary>
	private void ActionNewGame()
	{
		if(IsMainMenu())
		{
			ActionMainNewGameOk();
		}
		else
		{
			StopAllCoroutines();
			StartCoroutine(ActionShowMainNewGameDialog());
		}
	}
	
	private void ActionLoadSave()
	{
		StopAllCoroutines();
		StartCoroutine(SwitchToLoadSave());
	}
	
	/// <summary>
	/// The load/save movers become current before the main ones fade out, so a Close during the
	/// switch fades the target panel. This coroutine never fades the load/save panel in itself: the
	/// coroutine that BuildLoadSaveScreen starts calls FadeIn on both once the tiles are drawn, and
	/// the second loop waits while they move.
	/// </summary>
	private IEnumerator SwitchToLoadSave()
	{
		currentWallMover = wallLoadSaveMover;
		currentIronBarsMover = ironBarsLoadSaveMover;
		
		PlaySound(FadeOutSound);
		
		wallMainMover.FadeOut();
		ironBarsMainMover.FadeOut();
		
		while(wallMainMover.IsMoving() || ironBarsMainMover.IsMoving())
		{
			yield return null;
		}
		
		BuildLoadSaveScreen();
		
		while(wallLoadSaveMover.IsMoving() || ironBarsLoadSaveMover.IsMoving())
		{
			yield return null;
		}
		PlaySound(FadeInSound,menuVolume*0.5f);
	}
	
	/// <summary>
	/// Resets to the first page with nothing picked: stones shown, action buttons hidden. The
	/// rebuild gets row 0, no bars fade-out, fade-in for bars and wall, and no second rescan,
	/// because UpdateSavestateList has just run.
	/// </summary>
	private void BuildLoadSaveScreen()
	{
		buttonTexture3GO.SetActive(true);
		buttonTexture4GO.SetActive(true);
		buttonTexture5GO.SetActive(true);
		saveGO.SetActive(false);
		loadGO.SetActive(false);
		deleteGO.SetActive(false);

		UpdateSavestateList();
		currentSavestateRow = 0;
		UpdateSavestatePics();
		RebuildLoadSaveScreen(0, false, true, true, false);
		lastClickedSavestate = string.Empty;
	}
	
	private void ActionOptions()
	{
		StopAllCoroutines();
		StartCoroutine(SwitchToOptions());
	}
	
	/// <summary>
	/// ResetOptions runs while the options panel is hidden, dropping any edits left from an earlier
	/// visit before the panel is shown again.
	/// </summary>
	private IEnumerator SwitchToOptions()
	{
		currentWallMover = wallOptionsMover;
		currentIronBarsMover = ironBarsOptionsMover;
		
		PlaySound(FadeOutSound);
		
		wallMainMover.FadeOut();
		ironBarsMainMover.FadeOut();
		
		while(wallMainMover.IsMoving() || ironBarsMainMover.IsMoving())
		{
			yield return null;
		}
		
		ResetOptions();
		
		BuildOptionScreen();
		
		wallOptionsMover.FadeIn();
		ironBarsOptionsMover.FadeIn();
		
		while(wallOptionsMover.IsMoving() || ironBarsOptionsMover.IsMoving())
		{
			yield return null;
		}
		PlaySound(FadeInSound,menuVolume*0.5f);
		
	}
	
	/// <summary>
	/// Combo boxes are created only on the first call and parented to the options iron bars so they
	/// move with that panel; later calls only set their selection, textures and handlers again.
	/// Selections come from the live systems. Save Settings starts locked until some control
	/// differs.
	/// </summary>
	private void BuildOptionScreen()
	{
		buttonOptionsSave.IsLocked = true;
		
		vSyncCheckBox.depthSensitive = true;
		fullscreenCheckBox.depthSensitive = true;
		alcatrazModeCheckBox.depthSensitive = true;
		subtitleCheckBox.depthSensitive = true;
		snoopKeyBox.depthSensitive = true;
		reverseMouseCheckBox.depthSensitive = true;
		videoHDCheckBox.depthSensitive = true;
		
		//unity docu for Resolution: http://docs.unity3d.com/Documentation/ScriptReference/Resolution.html
		Resolution[] all = Screen.resolutions; 
		// Each entry reads as "width x height x refresh", e.g. "1280 x 720 x 60";
		// ReadCurrentMenuSettings splits the chosen text on 'x' and removes spaces.
		string[] options = new string[all.Length];
		
		int pos = 0;
		foreach(Resolution res in all)
		{
			options[pos] = res.width + " x " + res.height + " x " + res.refreshRate;
			pos++;
		}
		
		float resolutionY = 63f;
		float resolutionX = 97;
		float qualityY = 70;
		float minorY = 55;
		float playMinorY = 40;
		float dialogB = 25;
		float dialogT = 23;
		float dialogP = 21;
		
		Texture combobox_inaktiv = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Button_Inactive") as Texture;
		Texture combobox_hover = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Button_Hover") as Texture;
		Texture combobox_active = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Button_Active") as Texture;
		
		Texture combobox_list = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Dropdown_standard") as Texture;
		Texture combobox_list_hover = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Dropdown_Hover") as Texture;
		Texture combobox_list_active = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Dropdown_click") as Texture;
		
		Texture combobox_next = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Dropdown_arrowdown_standard") as Texture;
		Texture combobox_next_hover = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Dropdown_arrowdown_hover") as Texture;
		Texture combobox_next_active = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Dropdown_arrowdown_click") as Texture;
		
		Texture combobox_previous = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Dropdown_arrowup_standard") as Texture;
		Texture combobox_previous_hover = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Dropdown_arrowup_hover") as Texture;
		Texture combobox_previous_active = assetSystem.LoadAssetByName("Menu/Options/Options_Combobox_Dropdown_arrowup_click") as Texture;
		
		if(resolutionComboBox == null)
		{
			resolutionComboBox = AlcatrazGuiCreator.CreateComboBox(resolutionX, qualityY, dialogB, true, false, true, 337f, 78f, 6.94f, null, 0f, 6.94f, 0f, null, combobox_list, combobox_list_hover, combobox_list_active, null, options, 30f, combobox_inaktiv, combobox_hover, combobox_active);
			resolutionComboBox.transform.parent = ironBarsOptionsMover.gameObject.transform;
		}
		
		GraphicsSystem graphicsSystem = this.game.GetComponent<GraphicsSystem>();
		
		GuiComboBox comboBox = resolutionComboBox.GetComponent<GuiComboBox>();
		comboBox.SetOption(graphicsSystem.ResolutionWidth + "x" + graphicsSystem.ResolutionHeight + "x" + graphicsSystem.ResolutionRefreshRate);
		comboBox.maxOptionsToShow = 8;
		comboBox.SetMainClickAction(ComboBoxAction);
		comboBox.SetItemClickAction(ComboBoxAction);
		comboBox.nextButtonTexture = combobox_next;
		comboBox.nextButtonTextureHover = combobox_next_hover;
		comboBox.nextButtonTextureActive = combobox_next_active;
		comboBox.previousButtonTexture = combobox_previous;
		comboBox.previousButtonTextureHover = combobox_previous_hover;
		comboBox.previousButtonTextureActive = combobox_previous_active;
		
		if(qualityComboBox == null)
		{
			// The options are Unity's quality names, so a name's position in the array equals its
			// quality level; GetQualityLevel picks the selection by index and
			// ReadCurrentMenuSettings maps the choice back with Array.IndexOf.
			string[] qualityComboBoxOptions = QualitySettings.names;
			qualityComboBox = AlcatrazGuiCreator.CreateComboBox(resolutionX, minorY, dialogT, true, false, true, 337f, 78f, 6.94f, null, 0f, 6.94f, 0f, null, combobox_list, combobox_list_hover, combobox_list_active, null, qualityComboBoxOptions, 30f, combobox_inaktiv, combobox_hover, combobox_active);
			qualityComboBox.transform.parent = ironBarsOptionsMover.gameObject.transform;
		}
		
		GuiComboBox qualityBox = qualityComboBox.GetComponent<GuiComboBox>();
		qualityBox.SetOption(qualityBox.options[QualitySettings.GetQualityLevel()]);
		qualityBox.GetComponentInChildren<GuiButton>().depthSensitive = true;
		qualityBox.maxOptionsToShow = 7;
		qualityBox.SetMainClickAction(ComboBoxAction);
		qualityBox.SetItemClickAction(ComboBoxAction);
		qualityBox.nextButtonTexture = combobox_next;
		qualityBox.nextButtonTextureHover = combobox_next_hover;
		qualityBox.nextButtonTextureActive = combobox_next_active;
		qualityBox.previousButtonTexture = combobox_previous;
		qualityBox.previousButtonTextureHover = combobox_previous_hover;
		qualityBox.previousButtonTextureActive = combobox_previous_active;
		
		List<string> languageOptions = new List<string>();
		languageOptions.AddRange(game.AvailableLanguages);
		
		if(languageComboBox == null)
		{
			languageComboBox = AlcatrazGuiCreator.CreateComboBox(resolutionY, minorY, dialogT, true, false, true, 337f, 78f, 6.94f, null, 0f, 6.94f, 0f, null, combobox_list, combobox_list_hover, combobox_list_active, null, languageOptions.ToArray(), 30f, combobox_inaktiv, combobox_hover, combobox_active);
			languageComboBox.transform.parent = ironBarsOptionsMover.gameObject.transform;
		}
		
		GuiComboBox languageBox = languageComboBox.GetComponent<GuiComboBox>();
		// Lower-cased, as ReadSystemSettings also lower-cases the language before the two are
		// compared.
		languageBox.SetOption(this.game.SelectedLanguage.ToLower());
		languageBox.maxOptionsToShow = 8;
		languageBox.SetMainClickAction(ComboBoxAction);
		languageBox.SetItemClickAction(ComboBoxAction);
		
		// Voice languages offered are the keys of the default settings' voice level table, so each
		// language with an entry there appears once.
		string[] voiceLanguageOptions = this.game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>().GetDefaultSettings().MasterVoiceAudioLevel.Keys.ToArray();
		
		if(voiceLanguageComboBox == null)
		{
			voiceLanguageComboBox = AlcatrazGuiCreator.CreateComboBox(resolutionY, playMinorY, dialogP, true, false, true, 337f, 78f, 6.94f, null, 0f, 6.94f, 0f, null, combobox_list, combobox_list_hover, combobox_list_active, null, voiceLanguageOptions, 30f, combobox_inaktiv, combobox_hover, combobox_active);
			voiceLanguageComboBox.transform.parent = ironBarsOptionsMover.gameObject.transform;
		}
		
		GuiComboBox voiceLanguageBox = voiceLanguageComboBox.GetComponent<GuiComboBox>();
		voiceLanguageBox.SetOption(this.game.VoiceLanguage.ToLower());
		voiceLanguageBox.maxOptionsToShow = 7;
		voiceLanguageBox.SetMainClickAction(ComboBoxAction);
		voiceLanguageBox.SetItemClickAction(ComboBoxAction);
		
		if(antiAliasingComboBox == null)
		{
			// Sample counts as text; ReadCurrentMenuSettings reads the choice with int.Parse, so
			// every option must be a plain integer.
			string[] aaOptions = {"0", "2", "4", "8"};
			antiAliasingComboBox = AlcatrazGuiCreator.CreateComboBox(resolutionX, playMinorY, dialogP, true, false, true, 337f, 78f, 6.94f, null, 0f, 6.94f, 0f, null, combobox_list, combobox_list_hover, combobox_list_active, null, aaOptions, 30f, combobox_inaktiv, combobox_hover, combobox_active);
			antiAliasingComboBox.transform.parent = ironBarsOptionsMover.gameObject.transform;
		}
		
		GuiComboBox antiAliasingBox = antiAliasingComboBox.GetComponent<GuiComboBox>();
		antiAliasingBox.SetOption(graphicsSystem.AntiAliasing.ToString());
		antiAliasingBox.maxOptionsToShow = 5;
		antiAliasingBox.SetMainClickAction(ComboBoxAction);
		antiAliasingBox.SetItemClickAction(ComboBoxAction);
		antiAliasingBox.nextButtonTexture = combobox_next;
		antiAliasingBox.nextButtonTextureHover = combobox_next_hover;
		antiAliasingBox.nextButtonTextureActive = combobox_next_active;
		antiAliasingBox.previousButtonTexture = combobox_previous;
		antiAliasingBox.previousButtonTextureHover = combobox_previous_hover;
		antiAliasingBox.previousButtonTextureActive = combobox_previous_active;
	}
	
	private void ActionCredits()
	{
		StopAllCoroutines();
		StartCoroutine(SwitchToCredits());
	}
	
	/// <summary>
	/// Once the credits panel is in, asks the game to show the credits and listens for
	/// CreditsStopped, which leads back through ActionLeaveCredits. SwitchToMainMenuFromCredits
	/// removes the listener, so each visit registers it once.
	/// </summary>
	private IEnumerator SwitchToCredits()
	{
		currentWallMover = wallCreditsMover;
		currentIronBarsMover = ironBarsCreditsMover;
		
		PlaySound(FadeOutSound);
		wallMainMover.FadeOut();
		ironBarsMainMover.FadeOut();
		
		while(wallMainMover.IsMoving() || ironBarsMainMover.IsMoving())
		{
			yield return null;
		}
		
		wallCreditsMover.FadeIn();
		ironBarsCreditsMover.FadeIn();
		
		while(wallCreditsMover.IsMoving() || ironBarsCreditsMover.IsMoving())
		{
			yield return null;
		}	
		PlaySound(FadeInSound,menuVolume*0.5f);
		creditsOpen = true;
		
		game.EventManager.QueueEvent(MynosActionType.ShowCredits, null, "MenuMediator.SwitchToCredits");
		game.EventManager.RegisterListener(MynosEventType.CreditsStopped, OnCreditsStopped);
	}
	
	private void OnCreditsStopped(MynosEvent e)
	{
		ActionLeaveCredits();
	}
	
	private void ActionLeaveCredits()
	{
		StopAllCoroutines();
		StartCoroutine(SwitchToMainMenuFromCredits());
	}
	
	/// <summary>
	/// creditsOpen is cleared first so Escape during the way back does not start this coroutine
	/// over.
	/// </summary>
	private IEnumerator SwitchToMainMenuFromCredits()
	{
		creditsOpen = false;
		
		game.EventManager.QueueEvent(MynosActionType.EnableUserInteraction, null, "MenuMediator.SwitchToMainMenuFromCredits");
		game.EventManager.RemoveListener(MynosEventType.CreditsStopped, OnCreditsStopped);
		
		currentWallMover = wallMainMover;
		currentIronBarsMover = ironBarsMainMover;
		
		PlaySound(FadeOutSound);
		wallCreditsMover.FadeOut();
		ironBarsCreditsMover.FadeOut();
		
		while(wallCreditsMover.IsMoving() || ironBarsCreditsMover.IsMoving())
		{
			yield return null;
		}
		
		wallMainMover.FadeIn();
		ironBarsMainMover.FadeIn();
		
		while(wallMainMover.IsMoving() || ironBarsMainMover.IsMoving())
		{
			yield return null;
		}
		PlaySound(FadeInSound,menuVolume*0.5f);
	}
	
	/// <summary>
	/// In the main menu the application quits at once; in game a confirmation dialog comes first.
	/// </summary>
	private void ActionExit()
	{
		if(IsMainMenu())
		{
			Application.Quit();
		}
		else
		{
			StopAllCoroutines();
			StartCoroutine(ActionShowMainExitDialog());
		}
	}
	
	private void ActionFacebook()
	{
		Application.OpenURL("https://www.facebook.com/examplestudio");
	}
	
	/// <summary>
	/// The page opened depends on the game's "isSteamBuild" variable.
	/// </summary>
	private void ActionMoreGames()
	{
		bool isSteam = this.game.VariableSystem.GetBoolValue("isSteamBuild");
		if(isSteam)
		{
			Application.OpenURL("http://store.steampowered.com/search/?developer=Example%20Studio");
		}
		else
		{
			Application.OpenURL("http://www.studio.example");
		}
	}
	
	/// <summary>
	/// A restart is needed when fullscreen or any part of the resolution differs from the graphics
	/// system; then the apply dialog decides and nothing is saved before its OK. Going from
	/// 1920x1080x60 to 1920x1080x50 changes only the refresh rate and still asks. Any other change
	/// is applied at once and the panel closes.
	/// </summary>
	private void ActionSaveOptions()
	{
		this.optionData = ReadCurrentMenuSettings();
		GraphicsSystem graphicsSystem = this.game.GetComponent<GraphicsSystem>();
		this.restartRequired = false;
		this.restartRequired |= graphicsSystem.FullScreenMode != this.optionData.GetFullscreen();
		this.restartRequired |= graphicsSystem.ResolutionWidth != this.optionData.XResolution;
		this.restartRequired |= graphicsSystem.ResolutionHeight != this.optionData.YResolution;
		this.restartRequired |= graphicsSystem.ResolutionRefreshRate != this.optionData.Refreshrate;
		if(this.restartRequired)
		{
			StopAllCoroutines();
			StartCoroutine(ActionShowOptionsApplyDialog());
			return;
		}
		SaveOptions();
		LeaveOptions();
	}
	
	/// <summary>
	/// Asks before leaving only when the controls differ from the live settings; otherwise leaves
	/// at once.
	/// </summary>
	private void ActionCancelOptions()
	{
		if(CheckForLocalChanges())
		{
			StopAllCoroutines();
			StartCoroutine(ActionShowOptionsCancelDialog());
		}
		else
		{
			LeaveOptions();
		}
	}
	
	private void LeaveOptions()
	{
		StopAllCoroutines();
		StartCoroutine(SwitchToMainMenuFromOptions());
	}
	
	private IEnumerator SwitchToMainMenuFromOptions()
	{
		currentWallMover = wallMainMover;
		currentIronBarsMover = ironBarsMainMover;
		
		PlaySound(FadeOutSound);
		wallOptionsMover.FadeOut();
		ironBarsOptionsMover.FadeOut();
		
		while(wallOptionsMover.IsMoving() || ironBarsOptionsMover.IsMoving())
		{
			yield return null;
		}
		
		wallMainMover.FadeIn();
		ironBarsMainMover.FadeIn();
		
		while(wallMainMover.IsMoving() || ironBarsMainMover.IsMoving())
		{
			yield return null;
		}
		PlaySound(FadeInSound,menuVolume*0.5f);
	}
	
	/// <summary>
	/// Rescans the saves first so Continue's lock reflects saves made or deleted on this panel.
	/// </summary>
	private void ActionLeaveLoadSave()
	{
		CheckStuffWhenOpening();
		StopAllCoroutines();
		StartCoroutine(SwitchToMainMenuFromLoadSave());
	}
	
	private IEnumerator SwitchToMainMenuFromLoadSave()
	{
		currentWallMover = wallMainMover;
		currentIronBarsMover = ironBarsMainMover;
		
		PlaySound(FadeOutSound);
		wallLoadSaveMover.FadeOut();
		ironBarsLoadSaveMover.FadeOut();
		
		while(wallLoadSaveMover.IsMoving() || ironBarsLoadSaveMover.IsMoving())
		{
			yield return null;
		}
		
		wallMainMover.FadeIn();
		ironBarsMainMover.FadeIn();
		
		while(wallMainMover.IsMoving() || ironBarsMainMover.IsMoving())
		{
			yield return null;
		}
		PlaySound(FadeInSound,menuVolume*0.5f);
	}
	#endregion
	
	#region LoadSaveActions
	
	
	private void SaveGamesave()
	{
		StopAllCoroutines();
		StartCoroutine(SaveGamesaveCoroutine());
	}
	
	/// <summary>
	/// Only the iron bars fade out, so the SaveDone texture beneath can be seen;
	/// RebuildLoadSaveScreen later resets both current movers to the load/save ones. The save name
	/// is the current time in dateTimeString format, so overwriting a tile deletes the old save
	/// (without a redraw) and writes a new one under a new name.
	/// </summary>
	private IEnumerator SaveGamesaveCoroutine()
	{
		if(lastClickedSavestate != null)
		{
			//make ironbars invisible to see 'saved' GUITexture				
			currentIronBarsMover = ironBarsMainMover;
			ironBarsLoadSaveMover.FadeOut();
			
			while(wallLoadSaveMover.IsMoving() || ironBarsLoadSaveMover.IsMoving())
			{
				yield return null;
			}
			
			saveDone.SetActive(true);
			
			yield return new WaitForSeconds(0.1f);
			string savegamePath = DateTime.Now.ToString(dateTimeString, DateTimeFormatInfo.InvariantInfo);
			
			if(!lastClickedSavestate.Equals(newStateIdentifier))
			{
				DeleteGamesave(false);
			}
			
			// The save is queued, but the picture is copied here from the temp screenshot taken
			// when the menu last opened.
			game.EventManager.QueueEvent(MynosActionType.SaveGame, savegamePath);
			
			string tempPath = SavegameSystem.PathToSavegames + tempScreenshotName + ".png";
			string picturePath = SavegameSystem.PathToSavegames + savegamePath + ".png";
			
			File.Copy(tempPath, picturePath);
			
			// Since our SavegameSystem is not synchronous, yield
			// a while to make sure the file's been written and saved.
			yield return new WaitForSeconds(1.0f);
			
			saveDone.SetActive(false);
		    
			currentSavestateRow = 0;
			// Rebuilds from the first page with a rescan, so the new save shows as the newest
			// tile; the wall stays and only the bars fade back in.
			RebuildLoadSaveScreen(0, false, true, false, true);
			
		}
	}
	
	private void LoadGamesave()
	{
		if(lastClickedSavestate != null)
		{
			game.EventManager.QueueEvent(MynosActionType.LoadGame, lastClickedSavestate, "MenuMediator.LoadGamesave");
			game.EventManager.QueueEvent(MynosActionType.ShowMenu, false, "MenuMediator.LoadGamesave");
		}
	}
	
	/// <summary>
	/// The delete is only queued. With rebuildWhenFinished, the screen stays on the current row,
	/// the bars fade out and in, and the file list is rescanned after the bars stop moving.
	/// </summary>
	private void DeleteGamesave(bool rebuildWhenFinished)
	{
		if(lastClickedSavestate != null)
		{
			game.EventManager.QueueEvent(MynosActionType.DeleteSavegame, lastClickedSavestate);
			if(rebuildWhenFinished)
			{
				RebuildLoadSaveScreen(currentSavestateRow, true, true, false, true);
			}
		}
	}
	#endregion
	
	#region Mechanics

	private void PlaySound(AudioClip clip)
	{
		PlaySound(clip, menuVolume);
	}
	
	/// <summary>
	/// Sends the clip's name, not the clip, so the sound system must find a clip under that name. A
	/// missing clip only logs a warning so menu actions still go on. Queued, so the sound starts
	/// when the event manager handles its queue.
	/// </summary>
	private void PlaySound(AudioClip clip, float volume)
	{	
		if(clip == null)
		{
			Debug.LogWarning("Main menu is missing an audio clip. Please add audioclips to the menu.");
			return;
		}

		SoundActionData sound = new SoundActionData();
		sound.ClipName = clip.name;
		sound.Volume = volume;
		sound.Loop = false;
		//Named this event as it is not fired immediately
		game.EventManager.QueueEvent(MynosActionType.Play2DSound, sound, "MenuMediator.PlaySound");
	}
	
	/// <summary>
	/// Copies the live settings into the check boxes and sliders and keeps the snapshot in
	/// optionData; the combo boxes are set separately by BuildOptionScreen.
	/// </summary>
	private void ResetOptions()
	{
		optionData = ReadSystemSettings();
		
		subtitleCheckBox.toggle = optionData.GetShowSubtitles();
		snoopKeyBox.toggle = optionData.GetActivateSnoopKeys();
		reverseMouseCheckBox.toggle = optionData.GetInvertMouseButtons();
		vSyncCheckBox.toggle = optionData.GetVSyncEnabled();
		fullscreenCheckBox.toggle = optionData.GetFullscreen();
		
		videoHDCheckBox.toggle = optionData.GetVideoHD();
		alcatrazModeCheckBox.toggle = optionData.GetAlcatrazMode();
		
		mainVolumeSlider.sliderValue = optionData.VolumeOverall;
		speechVolumeSlider.sliderValue = optionData.VolumeVoice;
		effectVolumeSlider.sliderValue = optionData.VolumeEffect;
		musicVolumeSlider.sliderValue = optionData.VolumeMusic;
	}

	/// <summary>
	/// Reads the controls again instead of trusting optionData. Language events fire only on a
	/// change; every other setting is sent each time, each handled before the next line. The
	/// settings are then stored under "User" when a settings system exists. Alcatraz mode is sent
	/// as no event and is only stored.
	/// </summary>
	private void SaveOptions()
	{
	    this.optionData = ReadCurrentMenuSettings();
		if(!this.optionData.Language.Equals(this.game.SelectedLanguage))
		{
			this.game.EventManager.FireImmediately(MynosActionType.SetLanguage, this.optionData.Language, "MenuMediator.SaveOptions");
		}
		if(!this.optionData.VoiceLanguage.Equals(this.game.VoiceLanguage))
		{
			this.game.EventManager.FireImmediately(MynosActionType.SetVoiceLanguage, this.optionData.VoiceLanguage, "MenuMediator.SaveOptions");
		}
		this.game.EventManager.FireImmediately(MynosActionType.SetSpeechVolume, this.optionData.VolumeVoice, "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.SetEffectVolume, this.optionData.VolumeEffect, "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.SetMusicVolume, this.optionData.VolumeMusic, "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.SetOverallVolume, this.optionData.VolumeOverall, "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.SetVsyncCount, this.optionData.GetVSyncEnabled() ? 1 : 0, "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.SetFullScreenMode, this.optionData.GetFullscreen(), "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.SetQualityLevel, this.optionData.QualitySetting, "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.SetAntiAliasing, this.optionData.AntiAliasing, "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.SetBool, new SetBoolActionData("VideoHD", this.optionData.GetVideoHD()), "MenuMediator.SaveOptions");
		ResolutionData options = new ResolutionData();
		options.Width = this.optionData.XResolution;
		options.Height = this.optionData.YResolution;
		options.RefreshRate = this.optionData.Refreshrate;
		this.game.EventManager.FireImmediately(MynosActionType.SetResolution, options);
		this.game.EventManager.FireImmediately(MynosActionType.ReverseMouseButtons, this.optionData.GetInvertMouseButtons(), "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.DisplaySubtitles, this.optionData.GetShowSubtitles(), "MenuMediator.SaveOptions");
		this.game.EventManager.FireImmediately(MynosActionType.ActivateSnoopKeys, this.optionData.GetActivateSnoopKeys(), "MenuMediator.SaveOptions");
		
		ISettingsSystem settingsSystem = this.game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
		if(settingsSystem != null)
		{
			settingsSystem.SetUserSettings<MynosGameSettings>("User", this.optionData);
		}
	}
	
	/// <summary>
	/// Collects the live values from the sound, input, graphics, text and snoop key systems into
	/// one settings object for comparison with the controls. Alcatraz mode is read from the stored
	/// user settings, or from the defaults when none are stored.
	/// </summary>
	private MynosGameSettings ReadSystemSettings()
	{
		MynosGameSettings result = new MynosGameSettings();
		
		SoundSystem soundSystem = game.GetComponent<SoundSystem>();
		
		result.VolumeVoice = soundSystem.SpeechVolume;
		result.VolumeEffect = soundSystem.EffectVolume;
		result.VolumeMusic = soundSystem.MusicVolume;
		result.VolumeOverall = soundSystem.OverallVolume;
		result.VolumeVideo = soundSystem.VideoVolume;
		
		InputSystem inputSystem = game.GetComponent<InputSystem>();
		result.SetInvertMouseButtons(inputSystem.ReverseMouseButtons);
		
		GraphicsSystem graphicSystem = game.GetComponent<GraphicsSystem>();
		result.SetVSyncEnabled(graphicSystem.VsyncCount > 0);
		result.SetFullscreen(graphicSystem.FullScreenMode);
		result.XResolution = graphicSystem.ResolutionWidth;
		result.YResolution = graphicSystem.ResolutionHeight;
		result.Refreshrate = graphicSystem.ResolutionRefreshRate;
		result.QualitySetting = graphicSystem.QualityLevel;
		result.AntiAliasing = graphicSystem.AntiAliasing;
		
		TextSystem textSystem = game.GetComponent<TextSystem>();
		result.SetShowSubtitles(textSystem.Subtitles);
		
		SnoopKeySystem snoopKeySystem = game.GetComponent<SnoopKeySystem>();
		result.SetActivateSnoopKeys(snoopKeySystem.IsActive);
		
		result.Language = game.SelectedLanguage.ToLower();
		result.VoiceLanguage = game.VoiceLanguage.ToLower();
		
		ISettingsSystem settingsSystem = game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
		if(settingsSystem != null)
		{
			MynosGameSettings userSettings = settingsSystem.GetUserSettings<MynosGameSettings>("User");
			if(userSettings == null)
			{
				userSettings = settingsSystem.GetDefaultSettings();
			}
			result.AlcatrazMode = userSettings.AlcatrazMode;
		}
		
		return result;
	}
	
	/// <summary>
	/// Counterpart of ReadSystemSettings built from the controls, so CheckForLocalChanges can
	/// compare them. "1280 x 720 x 60" splits on 'x' into "1280 ", " 720 ", " 60", and removing
	/// spaces gives 1280, 720 and 60. int.Parse throws on non-numeric text, so options must keep
	/// this shape. A quality name not in the list gives -1.
	/// </summary>
	private MynosGameSettings ReadCurrentMenuSettings()
	{
		MynosGameSettings result = new MynosGameSettings();
		GuiComboBox cbLanguage = languageComboBox.GetComponent<GuiComboBox>();
		result.Language = cbLanguage.GetOption();
		
		GuiComboBox cbVoiceLanguage = voiceLanguageComboBox.GetComponent<GuiComboBox>();
		result.VoiceLanguage = cbVoiceLanguage.GetOption();
		
		result.SetShowSubtitles(subtitleCheckBox.toggle);
		result.SetActivateSnoopKeys(snoopKeyBox.toggle);
		result.SetInvertMouseButtons(reverseMouseCheckBox.toggle);
		result.SetVSyncEnabled(vSyncCheckBox.toggle);
		result.SetFullscreen(fullscreenCheckBox.toggle);
		result.SetVideoHD(videoHDCheckBox.toggle);
		
		result.QualitySetting = Array.IndexOf(QualitySettings.names, qualityComboBox.GetComponent<GuiComboBox>().GetOption());
		
		result.AntiAliasing = int.Parse(antiAliasingComboBox.GetComponent<GuiComboBox>().GetOption());
		
		result.SetAlcatrazMode(alcatrazModeCheckBox.toggle);


		Resolution currentResolution;
		
		currentResolution = new Resolution();
		
		string resolution = resolutionComboBox.GetComponent<GuiComboBox>().GetOption();		
		string[] resolutionParts = resolution.Split('x');
		
		currentResolution.width = int.Parse(resolutionParts[0].Replace(" ", string.Empty));
		currentResolution.height = int.Parse(resolutionParts[1].Replace(" ", string.Empty));
		currentResolution.refreshRate = int.Parse(resolutionParts[2].Replace(" ", string.Empty));	
		
		result.XResolution = currentResolution.width;
		result.YResolution = currentResolution.height;
		result.Refreshrate = currentResolution.refreshRate;
		result.VolumeOverall = mainVolumeSlider.sliderValue;
		result.VolumeVoice = speechVolumeSlider.sliderValue;
		result.VolumeEffect = effectVolumeSlider.sliderValue;
		result.VolumeMusic = musicVolumeSlider.sliderValue;
		
		ISettingsSystem settingsSystem = game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
		//Necessary because changing it is not yet implemented
		result.VolumeVideo = settingsSystem.GetDefaultSettings().VolumeVideo;
		
		return result;
	}
	#endregion
	
	#region LoadSaveMenu
	/// <summary>
	/// Does not stop other coroutines, so a rebuild may run while a dialog or save coroutine is
	/// still going.
	/// </summary>
	private void RebuildLoadSaveScreen(int startRow, bool ironBarsFadeOut, bool ironBarsFadeIn, bool wallFadeIn, bool reloadSavestatePics)
	{
		StartCoroutine(RebuildLoadSaveScreenCoroutine(startRow, ironBarsFadeOut, ironBarsFadeIn, wallFadeIn, reloadSavestatePics));
	}
	
	/// <summary>
	/// Waits for both load/save movers to stop so tiles are never replaced while the panel moves,
	/// then destroys every child of the bars and draws the page again. Both current movers are
	/// reset to the load/save pair, undoing the switch SaveGamesaveCoroutine makes.
	/// </summary>
	private IEnumerator RebuildLoadSaveScreenCoroutine(int startRow, bool ironBarsFadeOut, bool ironBarsFadeIn, bool wallFadeIn, bool reloadSavestatePics)
	{
		currentWallMover = wallLoadSaveMover;
		currentIronBarsMover = ironBarsLoadSaveMover;
		if(ironBarsFadeOut)
		{
			currentIronBarsMover.FadeOut();
		}

		while(wallLoadSaveMover.IsMoving() || ironBarsLoadSaveMover.IsMoving())
		{
			yield return null;
		}
		
		// Unity destroys these at the end of the frame, so the old tiles still exist while the new
		// ones are created below.
		foreach(Transform child in ironBarsLoadSaveMover.gameObject.transform)
		{
			Destroy(child.gameObject);
		}
		
		// UpdateSavestatePics always runs, because it loads only the pictures around
		// currentSavestateRow and must reload them when the page changes.
		if(reloadSavestatePics)
		{
			UpdateSavestateList();
		}
		UpdateSavestatePics();
		
		int itemsPerRow = 3;
		int itemsPerColum = 3;
		
		if(!screen16_9)
		{
			itemsPerRow = 2;
			itemsPerColum = 3;
		}
		
		int counter =0;
		
		// Index of the first save shown, newest first. On row 0 the new-save tile takes a slot, so
		// saves 0 to 7 fit. Row 3 gives 3 * 3 - 1 = 8, so the second page starts right after the
		// first and shows saves 8 to 16; row 6 gives 17.
		float startIndex = startRow * itemsPerRow;
		if(startRow >= itemsPerColum)
		{
			startIndex -= 1;
		}	
		
		float indicesPerPage = itemsPerColum * itemsPerRow;
		int index = 0;
		
		if(loadSavePanelTex == null)
		{
			loadSavePanelTex = assetSystem.LoadAssetByName("Menu/LoadSave_Note_01") as Texture;
		}
		
		if(loadSaveHoverTex == null)
		{
			loadSaveHoverTex = assetSystem.LoadAssetByName("Menu/LoadSave_Hover_01") as Texture;
		}
		
		if(loadSaveBackgroundTex == null)
		{
			loadSaveBackgroundTex = assetSystem.LoadAssetByName("Menu/SaveLoad_Metal_Background") as Texture;
		}
		
		savestateBorderList = new List<GuiButton>();
		
		if(screen16_9)
		{			
		    GameObject backgroundPic = AlcatrazGuiCreator.CreateTexture(32.4f, 0f, 2, true, false, true, 2150f, 1200f, 92f, loadSaveBackgroundTex);
		    backgroundPic.transform.parent = ironBarsLoadSaveMover.gameObject.transform;
		    backgroundPic.name = "bg";
		}
		else
		{
			GameObject backgroundPic = AlcatrazGuiCreator.CreateTexture(332f, 0f, 2, true, false, false, 1400f, 1200f, 92f, loadSaveBackgroundTex);
			
		    backgroundPic.transform.parent = ironBarsLoadSaveMover.gameObject.transform;
		    backgroundPic.name = "bg";
		}
		// The new-save tile appears only on the first page and uses one of its nine slots.
		if(startRow == 0)
		{
			drawLoadSavePanel(index, itemsPerRow, itemsPerColum, startRow, newStateIdentifier, DateTime.Now, savestateBorderList, loadSavePanelTex, loadSaveHoverTex);
			
			index++;
			indicesPerPage--;
		}
		
		List<DateTime> saveGameNamesDesc = new List<DateTime>();
		
		// File names are turned back into times to sort newest first. Fourteen-digit names are not
		// changed by the '.' and '-' replaces, and ParseExact throws on any PNG whose name is not
		// in dateTimeString format.
		foreach(FileInfo info in this.savestateFiles)
		{
			string name = info.Name.Replace(".png", string.Empty).Replace(".", ":").Replace("-", "/");
			saveGameNamesDesc.Add(DateTime.ParseExact(name, dateTimeString, DateTimeFormatInfo.InvariantInfo));
		}
		SortDescending(saveGameNamesDesc);

		foreach(DateTime date in saveGameNamesDesc)
		{
			// Draws only saves with startIndex <= counter < startIndex + indicesPerPage; index
			// carries on after the new tile, so slots fill in order.
			if(counter >= startIndex && counter < saveGameNamesDesc.Count && counter < startIndex + indicesPerPage)
			{
				Debug.Log("Loading savepic: " + date.ToString(dateTimeString, DateTimeFormatInfo.InvariantInfo));
				drawLoadSavePanel(index, itemsPerRow, itemsPerColum, startRow, date.ToString(dateTimeString, DateTimeFormatInfo.InvariantInfo), date, savestateBorderList, loadSavePanelTex, loadSaveHoverTex);
				index++;
			}
			counter++;
		}
			
	    // Rows move in steps of 3, so startRow > 1 means any page after the first; the left arrow
	    // then goes back one page.
	    if(startRow > 1)
		{
			Texture upInactive = assetSystem.LoadAssetByName("Menu/Save Load_Arrow_Left_Inactive") as Texture;
			Texture upHover = assetSystem.LoadAssetByName("Menu/Save Load_Arrow_Left_Hover") as Texture;
			Texture upActive = assetSystem.LoadAssetByName("Menu/Save Load_Arrow_Left_Active") as Texture;
				
			upButton = AlcatrazGuiCreator.CreateButton(55f, 0f, 3f, true, false, true, 1f, 1f, 7.2f, 1f, 1200f, 0f, 0f, string.Empty, upInactive, upHover, upActive);
			
		    upButton.name = "Left Button";
		    upButton.transform.parent = ironBarsLoadSaveMover.gameObject.transform;
			
			upButton.GetComponent<GuiButton>().SetOnClickAction(()=>{ 
		    	lastClickedSavestate = string.Empty;
		    	buttonTexture4GO.SetActive(true);
		    	buttonTexture5GO.SetActive(true);
		    	buttonTexture3GO.SetActive(true);
		    	loadGO.SetActive(false);
		    	deleteGO.SetActive(false);
		    	saveGO.SetActive(false);
		    	currentSavestateRow -= itemsPerColum;
		    	RebuildLoadSaveScreen(currentSavestateRow, true, true, false, false);
		    });
		}
		
		// The right arrow appears when saves remain past this page; with 10 saves the first page
		// shows 8, and 10 > 0 + 8 adds the arrow.
		if(saveGameNamesDesc.Count > startIndex + indicesPerPage)
		{
			Texture downInactive = assetSystem.LoadAssetByName("Menu/Save Load_Arrow_Right_Inactive") as Texture;
			Texture downHover = assetSystem.LoadAssetByName("Menu/Save Load_Arrow_Right_Hover") as Texture;
			Texture downActive = assetSystem.LoadAssetByName("Menu/Save Load_Arrow_Right_Active") as Texture;
			
			float xPos = 0f;
			if(screen16_9)
			{
				xPos = 165.2f;
			}
			else
			{
				xPos = 121.5f;
			}
			
			downButton = AlcatrazGuiCreator.CreateButton(xPos, 0f, 3f, true, false, true, 1f, 1f, 7.2f, 1f, 1200f, 0f, 0f, string.Empty, downInactive, downHover, downActive);
		    downButton.name = "Right Button";
		    downButton.transform.parent = ironBarsLoadSaveMover.gameObject.transform;
			
			downButton.GetComponent<GuiButton>().SetOnClickAction(()=>{ 
		    	lastClickedSavestate = string.Empty;
		    	buttonTexture4GO.SetActive(true);
		    	buttonTexture5GO.SetActive(true);
		    	buttonTexture3GO.SetActive(true);
		    	loadGO.SetActive(false);
		    	deleteGO.SetActive(false);
		    	saveGO.SetActive(false);
		    	currentSavestateRow += itemsPerColum;
		    	RebuildLoadSaveScreen(currentSavestateRow, true, true, false, false);
		    });
		}
	
		if(ironBarsFadeIn)
		{
			ironBarsLoadSaveMover.FadeIn();
		}
		if(wallFadeIn)
		{
			wallLoadSaveMover.FadeIn();
		}
		
	}
	
	/// <summary>
	/// Places tile number index in the grid: column = index % itemsPerRow, row = index %
	/// displaysPerPage / itemsPerRow cut to an integer. With 3 per row, index 4 gives column 1, row
	/// 1, so the picture sits at x 55.8 + 40 and y 70.7 - 28. Each tile has a picture, a frame and
	/// a clear face button with the date label on top that takes the clicks. savestatePics must
	/// already hold key, or the lookup throws.
	/// </summary>
	private void drawLoadSavePanel(int index, int itemsPerRow, int itemsPerColum, int startRow, string key, DateTime date, List<GuiButton> savestateBorderList, Texture panelTex, Texture hoverTex)
	{
		Texture nothingTex = assetSystem.LoadAssetByName("Menu/nothing") as Texture;
		
		float xDis = 40;
		float yDis = 28;
		float picX = 55.8f;
		float picY = 70.7f;
		float panelX = 54.8f ;
		float panelY = 63.6f;
		float panelB = 25.5f;
		float displaysPerPage = itemsPerColum * itemsPerRow;
		
		GameObject savestatePic = AlcatrazGuiCreator.CreateTexture(picX + index % itemsPerRow * xDis, picY - (int)(index % displaysPerPage / itemsPerRow) * yDis, 3, true, false, true, 560.1f, 310f, 17.5f, savestatePics[key]);
		savestatePic.transform.parent = ironBarsLoadSaveMover.gameObject.transform;
		savestatePic.name = key;
		
		GameObject savestateBorder = AlcatrazGuiCreator.CreateTexture(panelX + index % itemsPerRow * xDis, panelY - (int)(index % displaysPerPage / itemsPerRow) * yDis, 4, true, false, true, 421f, 310f, panelB, panelTex);
		savestateBorder.transform.parent = ironBarsLoadSaveMover.gameObject.transform;
		savestateBorder.name = key + "_panel";
		
		GameObject savestateFace = null;
		
		savestateFace = AlcatrazGuiCreator.CreateButton(panelX + index % itemsPerRow * xDis, panelY - (int)(index % displaysPerPage / itemsPerRow) * yDis, 6, true, false, true, 421f, 310f, panelB, 24f, 1200f, panelB -2.5f, 7f, date.ToString(dateTimeFormat, DateTimeFormatInfo.InvariantInfo), nothingTex, hoverTex, hoverTex);
		
		if(key.Equals(newStateIdentifier))
		{
			savestateFace.GetComponentInChildren<GUIText>().text = newSavegameTextGO.GetComponent<GUIText>().text;
		}
		
		savestateFace.transform.parent = ironBarsLoadSaveMover.gameObject.transform;
		savestateFace.name = key + "_face_Button";
		savestateBorderList.Add(savestateFace.GetComponent<GuiButton>());
		
		// Shows only Save for the new tile and Save, Load and Delete for any other. Keys are
		// converted back with '/' to '-' and ':' to '.', which leaves digit-only keys as the file
		// name. Every face loses its highlight and this one keeps the hover texture as its resting
		// look.
		savestateFace.GetComponent<GuiButton>().SetOnClickAction(()=>{
			PlaySound(SavestateButtonSound);
			StopAllCoroutines();

			StartCoroutine(ShowLoadSaveButtons(savestatePic.name.Equals(newStateIdentifier)));
			lastClickedSavestate = savestatePic.name.Replace("/", "-").Replace(":", ".");

            foreach(GuiButton guiButton in savestateBorderList)
            {
                guiButton.inactiveTexture = nothingTex;
            }
            savestateFace.GetComponent<GuiButton>().inactiveTexture = hoverTex;
		});
		
		GuiTextHelper textHelper = savestateFace.GetComponentInChildren<GuiTextHelper>();
		textHelper.maxAreaWidth = 5f;
		textHelper.automaticWordWrap = true;
		
		if(key.Equals(newStateIdentifier))
		{
			textHelper.xPosInScreenPercent -= 2.6f;
		}
	}
	#endregion
	
	#region LockMethods
	/// <summary>
	/// Locks or unlocks all that can be clicked on the load/save panel around a dialog; Save stays
	/// locked in the main menu even when the rest is unlocked.
	/// </summary>
	private void SetLockForLoadSave(bool locked)
	{
		foreach(GuiButton button in savestateBorderList)
		{
			button.IsLocked = locked;
		}
		
		saveGO.GetComponent<GuiButton>().IsLocked = locked || IsMainMenu();
		loadGO.GetComponent<GuiButton>().IsLocked = locked;
		deleteGO.GetComponent<GuiButton>().IsLocked = locked;
		backGO.GetComponent<GuiButton>().IsLocked = locked;
		
		if(downButton != null)
		{
			downButton.GetComponent<GuiButton>().IsLocked = locked;
		}
		
		if(upButton != null)
		{
			upButton.GetComponent<GuiButton>().IsLocked = locked;
		}
	}
	
	/// <summary>
	/// Buttons are taken from the options wall, the combo boxes, check boxes and sliders from the
	/// options bars, where BuildOptionScreen and the scene put them.
	/// </summary>
	private void SetLockForOptions(bool locked)
	{
		GuiButton[] buttonArray = wallOptionsMover.gameObject.GetComponentsInChildren<GuiButton>();
		GuiComboBox[] comboArray = ironBarsOptionsMover.gameObject.GetComponentsInChildren<GuiComboBox>();
		GuiCheckBox[] checkArray = ironBarsOptionsMover.gameObject.GetComponentsInChildren<GuiCheckBox>();
		GuiSlider[] sliderArray = ironBarsOptionsMover.gameObject.GetComponentsInChildren<GuiSlider>();
		
		foreach(GuiButton button in buttonArray)
		{
			button.IsLocked = locked;
		}
		
		foreach(GuiComboBox combo in comboArray)
		{
			combo.IsLocked = locked;
		}
		
		foreach(GuiCheckBox check in checkArray)
		{
			check.IsLocked = locked;
		}
		
		foreach(GuiSlider slider in sliderArray)
		{
			slider.IsLocked = locked;
		}
	}
	
	/// <summary>
	/// Locks or unlocks every button on the main panel's wall around its dialogs.
	/// </summary>
	private void SetLockForMain(bool locked)
	{
		GuiButton[] buttons = wallMainMover.gameObject.GetComponentsInChildren<GuiButton>();
		
		foreach(GuiButton button in buttons)
		{
			button.IsLocked = locked;
		}
	}
	#endregion
	
	#region DialogMethods
	/// <summary>
	/// Shared cancel for the overwrite, load and delete dialogs, so it hides all three texts.
	/// </summary>
	private void ActionCancelSaveDialog()
	{
		PlaySound(DialogNegativeButtonSound);
		diaTextLoad.SetActive(false);
		diaTextOverride.SetActive(false);
		diaTextDelete.SetActive(false);
		
		SetLockForLoadSave(false);
		Destroy(dialogGO);
	}
	
	/// <summary>
	/// The new-save tile saves without asking; any other tile asks to overwrite first.
	/// </summary>
	private IEnumerator ActionShowOverrideDialog()
	{
		if(lastClickedSavestate.Equals(newStateIdentifier))
		{
			ActionOverrideOk();
			yield break;
		}
		
		SetLockForLoadSave(true);
		
		dialogGO = CreateDialogueBox(new GuiButton.clickAction(ActionOverrideOk), new GuiButton.clickAction(ActionCancelSaveDialog));
		
		yield return new WaitForSeconds(0.01f);
		diaTextOverride.SetActive(true);
	}
	
	/// <summary>
	/// Closes the dialog before saving; SaveGamesave then stops all coroutines and starts the save.
	/// </summary>
	private void ActionOverrideOk()
	{
		PlaySound(DialogPositivButtonSound);
		diaTextOverride.SetActive(false);
		
		SetLockForLoadSave(false);
		Destroy(dialogGO);
		
		SaveGamesave();
	}
	
	/// <summary>
	/// Locks the load/save panel and asks before deleting; the text appears 0.01 s after the box.
	/// </summary>
	private IEnumerator ActionShowDeleteDialog()
	{
		SetLockForLoadSave(true);
		
		dialogGO = CreateDialogueBox(new GuiButton.clickAction(ActionDeleteOk), new GuiButton.clickAction(ActionCancelSaveDialog));
		
		yield return new WaitForSeconds(0.01f);
		diaTextDelete.SetActive(true);
	}
	
	private void ActionDeleteOk()
	{
		PlaySound(DialogPositivButtonSound);
		diaTextDelete.SetActive(false);
		
		SetLockForLoadSave(false);
		Destroy(dialogGO);
		
		DeleteGamesave(true);
	}
	
	/// <summary>
	/// Used only in game; in the main menu the Load button calls ActionLoadOk directly.
	/// </summary>
	private IEnumerator ActionShowLoadDialog()
	{
		SetLockForLoadSave(true);
		
		dialogGO = CreateDialogueBox(new GuiButton.clickAction(ActionLoadOk), new GuiButton.clickAction(ActionCancelSaveDialog));
		
		yield return new WaitForSeconds(0.01f);
		diaTextLoad.SetActive(true);
	}
	
	private void ActionLoadOk()
	{
		PlaySound(DialogPositivButtonSound);
		diaTextLoad.SetActive(false);
		
		SetLockForLoadSave(false);
		Destroy(dialogGO);
		
		LoadGamesave();
	}
	
	/// <summary>
	/// Shown when fullscreen or resolution changed; OK saves and restarts, cancel returns to the
	/// options with the edits kept.
	/// </summary>
	private IEnumerator ActionShowOptionsApplyDialog()
	{
		SetLockForOptions(true);
		
		dialogGO = CreateDialogueBox(new GuiButton.clickAction(ActionOptionsApplyOk), new GuiButton.clickAction(ActionOptionsCancel));
		
		yield return new WaitForSeconds(0.01f);
		diaTextApplyOptions.SetActive(true);
	}
	
	/// <summary>
	/// Shown when leaving the options with unsaved changes; OK drops them and returns to the main
	/// panel.
	/// </summary>
	private IEnumerator ActionShowOptionsCancelDialog()
	{
		SetLockForOptions(true);
		
		dialogGO = CreateDialogueBox(new GuiButton.clickAction(ActionOptionsCancelOk), new GuiButton.clickAction(ActionOptionsCancel));
		
		yield return new WaitForSeconds(0.01f);
		diaTextCancelOptions.SetActive(true);
	}
	
	/// <summary>
	/// Shared cancel for both options dialogs, so it hides both texts and the options stay open.
	/// </summary>
	private void ActionOptionsCancel()
	{
		PlaySound(DialogNegativeButtonSound);
		diaTextCancelOptions.SetActive(false);
		diaTextApplyOptions.SetActive(false);
		
		SetLockForOptions(false);
		
		Destroy(dialogGO);
	}
	
	/// <summary>
	/// Saves, then asks the system to open an executable named after the data folder with "_Data"
	/// removed and ".exe" added, and quits, so the new display settings start in a new process. A
	/// data folder "Game_Data" gives "Game.exe".
	/// </summary>
	private void ActionOptionsApplyOk()
	{
		PlaySound(DialogPositivButtonSound);
		diaTextApplyOptions.SetActive(false);
		
		SetLockForOptions(false);
		
		Destroy(dialogGO);

		SaveOptions();
		DirectoryInfo dirInfo = new DirectoryInfo(Application.dataPath);
		Application.OpenURL(dirInfo.Name.Replace("_Data", string.Empty) + ".exe");
		
		Application.Quit();
	}
	
	/// <summary>
	/// Drops the edits only by leaving; ResetOptions reloads the live values on the next visit.
	/// </summary>
	private void ActionOptionsCancelOk()
	{
		PlaySound(DialogPositivButtonSound);
		diaTextCancelOptions.SetActive(false);
		
		SetLockForOptions(false);
		
		Destroy(dialogGO);
		
		StopAllCoroutines();
		StartCoroutine(SwitchToMainMenuFromOptions());
	}
	
	/// <summary>
	/// Locks the main panel and asks before starting a new game from a running game.
	/// </summary>
	private IEnumerator ActionShowMainNewGameDialog()
	{
		SetLockForMain(true);
		dialogGO = CreateDialogueBox(new GuiButton.clickAction(ActionMainNewGameOk), new GuiButton.clickAction(ActionMainCancel));
		yield return new WaitForSeconds(0.01f);
		diaTextNewGameMain.SetActive(true);
	}
	
	private IEnumerator ActionShowMainExitDialog()
	{
		SetLockForMain(true);
		dialogGO = CreateDialogueBox(new GuiButton.clickAction(ActionMainExitOk), new GuiButton.clickAction(ActionMainCancel));
		yield return new WaitForSeconds(0.01f);
		diaTextExitMain.SetActive(true);
	} 
	
	private void ActionMainCancel()
	{
		PlaySound(DialogNegativeButtonSound);
		diaTextNewGameMain.SetActive(false);
		diaTextExitMain.SetActive(false);
		
		SetLockForMain(false);
		
		Destroy(dialogGO);
	}
	
	/// <summary>
	/// Also called by ActionNewGame in the main menu, where no dialog is open.
	/// </summary>
	private void ActionMainNewGameOk()
	{
		PlaySound(DialogPositivButtonSound);
		diaTextNewGameMain.SetActive(false);
		
		SetLockForMain(false);
		
		Destroy(dialogGO);
		game.EventManager.QueueEvent(MynosActionType.StartNewGame, null);
	}
	
	private void ActionMainExitOk()
	{
		PlaySound(DialogPositivButtonSound);
		diaTextExitMain.SetActive(false);
		
		SetLockForMain(false);
		
		Destroy(dialogGO);
		
		Application.Quit();
	}
	#endregion
	
	#region HelperMethods
	
	/// <summary>
	/// Replaces only the first occurrence and returns text unchanged when search is absent;
	/// ("a-b-c", "-", "/") gives "a/b-c".
	/// </summary>
	private string ReplaceFirst(string text, string search, string replace) 
	{
	    int pos = text.IndexOf(search);
	    if (pos < 0) 
		{
	        return text;
	    }
	    return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
	}
		
		
	/// <summary>
	/// Shows Save always and Load and Delete only for a saved tile, setting their click actions
	/// each time. Save stays locked in the main menu. After 0.1 s the stone textures that would
	/// cover the shown buttons are hidden.
	/// </summary>
	private IEnumerator ShowLoadSaveButtons(bool showOnlySaveButton)
	{
		saveGO.SetActive(true);
		saveGO.GetComponent<GuiButton>().IsLocked = IsMainMenu();
		saveGO.GetComponent<GuiButton>().SetOnClickAction(()=>{
			StopAllCoroutines();	
			StartCoroutine(ActionShowOverrideDialog());
		});
		
		if(!showOnlySaveButton)
		{	
			loadGO.SetActive(true);
			deleteGO.SetActive(true);
			deleteGO.GetComponent<GuiButton>().SetOnClickAction(()=>{
				StopAllCoroutines();	
				StartCoroutine(ActionShowDeleteDialog());
			});
		
			loadGO.GetComponent<GuiButton>().SetOnClickAction(()=>{ 
				if(IsMainMenu())
				{
					ActionLoadOk();
				}
				else
				{
					StopAllCoroutines();
					StartCoroutine(ActionShowLoadDialog());
				}
			});
	
			yield return new WaitForSeconds(0.1f);
			
			buttonTexture4GO.SetActive(false);
			buttonTexture5GO.SetActive(false);
			buttonTexture3GO.SetActive(false);	
		}
		else
		{	
			// Moving from a saved tile to the new tile: stones 4 and 5 come back before Load and
			// Delete are hidden 0.1 s later, and stone 3 stays hidden behind Save.
			if(loadGO.activeSelf)
			{
				buttonTexture4GO.SetActive(true);
				buttonTexture5GO.SetActive(true);
				
				yield return new WaitForSeconds(0.1f);
				
				loadGO.SetActive(false);
				deleteGO.SetActive(false);
				buttonTexture3GO.SetActive(false);	
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
				
				buttonTexture3GO.SetActive(false);	
			}
		}
	}
	
	/// <summary>
	/// Rebuilds savestateFiles from every PNG in the savegame folder and its subfolders, minus the
	/// temp screenshot. After sorting, the last entry is the newest save, and its name, converted
	/// the same way as the picture keys, becomes the quick-load name. Any exception, such as a
	/// missing folder, is logged and leaves the list empty or partial.
	/// </summary>
	private void UpdateSavestateList()
	{
		if(savestateFiles == null)
		{
			savestateFiles = new List<FileInfo>();
		}
		
		savestateFiles.Clear();
		
		try
		{
			string[] files = Directory.GetFiles(SavegameSystem.PathToSavegames, "*.png", SearchOption.AllDirectories);
			// oldest first, as Windows lists them (the newest is quick-loaded and shown first)
			Array.Sort(files);
			
			foreach(string file in files)
			{
				FileInfo info = new FileInfo(file);
				if(info.Name.StartsWith(tempScreenshotName))
				{
					continue;
				}
				
				savestateFiles.Add(info);
			}
			 		
			QuickSaveSystem quickSaveSystem = game.GetComponent<QuickSaveSystem>();
			if(quickSaveSystem != null && savestateFiles.Count > 0)
			{
				FileInfo lastFile = savestateFiles[savestateFiles.Count - 1];
				string key = lastFile.Name.Replace(lastFile.Extension, string.Empty).Replace(".", ":").Replace("-", "/");
				quickSaveSystem.SetQuickLoadStateName(key);
			}
		}
		catch(Exception e)
		{
			Debug.LogError("Error in updating savestate files!\n"+e.Message+"\n"+e.StackTrace);
		}
	}
	
	/// <summary>
	/// Releases the old pictures, then loads the new-save picture and up to nine save pictures for
	/// the current page. savestateFiles is oldest first, so offset 0 is the newest. Row 0 loads
	/// offsets 0 to 8. Row 3 gives pictureRow 2 and offsets 2 * 3 + 2 = 8 to 16, the same saves
	/// RebuildLoadSaveScreen draws on that page.
	/// </summary>
	private void UpdateSavestatePics()
	{
	    if(savestatePics == null)
	    {
	        savestatePics = new Dictionary<string, Texture2D>();
	    }
	    else
		{
	        foreach(Texture2D pic in savestatePics.Values)
			{
	            Destroy(pic);
	        }
	        savestatePics.Clear();
	        Resources.UnloadUnusedAssets();
	    }	
	    savestatePics.Add(newStateIdentifier, assetSystem.LoadAssetByName("Menu/new") as Texture2D);
	    
	    int pictureRow = currentSavestateRow;
	    if(pictureRow>0)
		{
	        pictureRow--;
	    }
	    List<string> picturePathCollection = new List<string>();
	    for(int counter=0; counter<9; counter++)
		{
	        int offset = pictureRow *3 +counter;
	        if(pictureRow>0)
			{
	            offset+=2;
	        }
			
	        if(offset >= 0 && offset < savestateFiles.Count)
			{
	            picturePathCollection.Add(savestateFiles[savestateFiles.Count -offset -1].FullName);
	        }
	    }
	    LoadSavestatePicsFromUrl(picturePathCollection.ToArray());
	}
	
	/// <summary>
	/// Waits on each request in a busy loop until it is done, holding up the main thread, so every
	/// texture is ready on return; errors are logged while it waits. Keys are built like the ones
	/// RebuildLoadSaveScreen draws, so drawLoadSavePanel finds them. Adding the same key twice
	/// throws.
	/// </summary>
	private void LoadSavestatePicsFromUrl(string[] pathesToTextures)
	{
		if (pathesToTextures != null)
		{
			foreach (string texturePath in pathesToTextures)
			{
				string path =  "file://./" + texturePath.Replace('\\', '/');
				WWW www = new WWW(path);
	            while (!www.isDone)
			    {
	                if(!string.IsNullOrEmpty(www.error))
	                {
	                    Debug.LogError(www.error);
	                }
	            }
				
				FileInfo info = new FileInfo(texturePath);
				string key = info.Name.Replace(".png", string.Empty).Replace(".", ":").Replace("-", "/");
				savestatePics.Add(key, www.texture);
			}
		}		
	}
	
	/// <summary>
	/// Sorts the list in place, latest first, and returns the same list.
	/// </summary>
	private List<DateTime> SortDescending(List<DateTime> list)
	{
		list.Sort(delegate(DateTime a, DateTime b) 
		{  
			return b.CompareTo(a);
		});

		return list;
	}
	
	/// <summary>
	/// Waits for the end of the frame, when the frame is drawn, because ReadPixels copies from what
	/// is rendered. Then scales by bilinear sampling: 30 % of 1920x1080 gives 576x324, and pixel px
	/// samples u = (px % 576) / 576 and v = floor(px / 576) / 324. GetPixels on the new texture
	/// only supplies an array of the right size. Any file at path is overwritten.
	/// </summary>
	private IEnumerator saveScreenshot(float scaleWidth, float scaleHeight, string path)
	{
		Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
		
		yield return new WaitForEndOfFrame();
		
		screenshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		screenshot.Apply();
		
		int targetWidth = (int)(screenshot.width * scaleWidth);
		int targetHeight = (int)(screenshot.height * scaleHeight);
		
		Texture2D result = new Texture2D(targetWidth, targetHeight, screenshot.format, true);
		Color[] resultPixels = result.GetPixels(0);
		float incX = 1f / screenshot.width * ((float)screenshot.width / targetWidth);
		float incY = 1f / screenshot.height * ((float)screenshot.height / targetHeight);
		
		for(int px = 0; px < resultPixels.Length; px++)
		{
			resultPixels[px] = screenshot.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
		}
		
		result.SetPixels(resultPixels, 0);
		result.Apply();
		
		byte[] bytes = result.EncodeToPNG();
		File.WriteAllBytes(path, bytes);
	}
	
	/// <summary>
	/// Builds an OK/cancel box with fixed positions and the seven loaded textures; the caller keeps
	/// it in dialogGO and the handlers destroy it.
	/// </summary>
	private GameObject CreateDialogueBox(GuiButton.clickAction okAction, GuiButton.clickAction cancelAction)
	{
		LoadDialogueBoxTextures();
		
		GameObject dialogueBox = AlcatrazGuiCreator.CreateDialogBox(49.2f, 31.2f, 35f, dialogueBoxTextures[0], 98.1f, 37.3f, 8f, dialogueBoxTextures[1], dialogueBoxTextures[2], dialogueBoxTextures[3], okAction, 124f, 37.3f, 8f, dialogueBoxTextures[4], dialogueBoxTextures[5], dialogueBoxTextures[6], cancelAction);
		
		return dialogueBox;
	}
	
	/// <summary>
	/// Loads the textures on the first call only; later calls reuse the list.
	/// </summary>
	private void LoadDialogueBoxTextures()
	{	
		if(dialogueBoxTextures == null)
		{
			dialogueBoxTextures = new List<Texture2D>();
		}
		
		if(dialogueBoxTextures.Count == 0)
		{
			dialogueBoxTextures.Add(assetSystem.LoadAssetByName("Menu/SaveLoad_Dialog_Background") as Texture2D);
			dialogueBoxTextures.Add(assetSystem.LoadAssetByName("Menu/Save_Load_Dialog_Ok_Inaktive") as Texture2D);
			dialogueBoxTextures.Add(assetSystem.LoadAssetByName("Menu/Save_Load_Dialog_Ok_Hover") as Texture2D);
			dialogueBoxTextures.Add(assetSystem.LoadAssetByName("Menu/Save_Load_Dialog_Ok_Aktive") as Texture2D);
			
			dialogueBoxTextures.Add(assetSystem.LoadAssetByName("Menu/Save_Load_Dialog_Cancel_Inactive") as Texture2D);
			dialogueBoxTextures.Add(assetSystem.LoadAssetByName("Menu/Save_Load_Dialog_Cancel_Hover") as Texture2D);
			dialogueBoxTextures.Add(assetSystem.LoadAssetByName("Menu/Save_Load_Dialog_Cancel_Active") as Texture2D);
		}
	}
	
	/// <summary>
	/// True when the loaded scene's name exactly matches one in mainMenuScenes, case included.
	/// </summary>
	private bool IsMainMenu()
	{			
		foreach(string scene in mainMenuScenes)
		{
			if(Application.loadedLevelName.Equals(scene))
			{
				return true;
			}
		}
		
		return false;
	}
	#endregion
}
