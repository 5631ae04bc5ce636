/*
 * Builds the game's event manager, system manager and system loader, brings up core and dynamic
 * systems, and then runs both managers every frame. Start calls InitGame, which sets the order:
 * managers and loader, core systems, cached variable, log and entity systems, event listeners,
 * dynamic systems, GUI ids, language tables, and finally the start events. Language files in the
 * GameData Language folder are read into a per-language map from message id to text, which
 * LanguageMessage queries with the selected language. The event handlers change pause, input and
 * language state, copy it into reserved variables, and queue follow-up events.
 */
using System.Collections.Generic;
using UnityEngine;
using Zallelia.Mynos.Triggers;
using System;
using System.IO;
using Zallelia.Mynos;
using Zallelia.Mynos.Util;

public class MynosGame : MonoBehaviour, IGame
{
	#region fields
	[SerializeField]
	string selectedLanguage = "";

	[SerializeField]
	string voiceLanguage = "";
	[SerializeField]
	string scriptLanguage = "";
	/// <summary>
	/// Filled by SetLanguageDictionary: first the lowercased script language, then the lowercased
	/// name of each language file.
	/// </summary>
	List<string> availableLanguages = new List<string>();
	[SerializeField]
	bool debugMode = true;
	[SerializeField]
	bool showLocaTextIds = true;
	[SerializeField]
	bool activateConsole = true;
	[SerializeField]
	Texture2D loadingScreenTexture;
	[SerializeField]
	Texture2D fadingTexture;
	[SerializeField]
	List<Type> mynosSystemsToUse = new List<Type>();

	private SystemManager systemManager;
	[SerializeField]
	bool useTwoClickCursor;
	[SerializeField]
	bool clickWithCenterOfCursor;
	[SerializeField]
	bool checkHotspotsBehindObjects;
	[SerializeField]
	UnityEngine.Object cursorTexture;
	[SerializeField]
	UnityEngine.Object hotspotCursorTexture;
	[SerializeField]
	UnityEngine.Object secondaryCursorTexture;
	[SerializeField]
	UnityEngine.Object itemCursorTexture;

	[SerializeField]
	int menuID;
	[SerializeField]
	int inventoryID;
	[SerializeField]
	int versionMajor;
	[SerializeField]
	int versionMinor;
	[SerializeField]
	int versionBuild;

	[SerializeField]
	bool hotspotReached = false;

	/// <summary>
	/// Written only by OnPauseGame and passed to ProcessEvents on every Update.
	/// </summary>
	bool pause;

	[SerializeField]
	bool disableUsedDialogueOptions;

	Zallelia.Mynos.EventManager eventManager;

	[SerializeField]
	bool textSystemCastShadows;
	[SerializeField]
	bool textSystemOutlinedText;
	/// <summary>
	/// Written only by OnIgnoreAllInput and exposed read-only through IgnoreInputCompletely.
	/// </summary>
	bool ignoreInputCompletely;

	/// <summary>
	/// The outer key is a lowercased language file name without its extension; the inner map goes
	/// from message id to the text to show.
	/// </summary>
	Dictionary<string, Dictionary<int, string>> languageDictionary = new Dictionary<string, Dictionary<int, string>>();

	MynosGameSystemLoader systemLoader;
	#endregion

	public MynosGame()
	{
	}
	#region properties
	public static string PathToGameData
	{
		get
		{
			return Application.dataPath + "/GameData/";
		}
	}
	public SystemManager SystemManager
	{
		get
		{
			return systemManager;
		}
	}
	public EventManager EventManager
	{
		get
		{
			return eventManager;
		}
	}
	public MynosGameSystemLoader SystemLoader
	{
		get
		{
			return systemLoader;
		}
	}
	public bool HotspotReached
	{
		set
		{
			hotspotReached = value;
		}
		get
		{
			return hotspotReached;
		}
	}
	public bool IgnoreInputCompletely
	{
		get
		{
			return ignoreInputCompletely;
		}
	}
	public EntitySystem EntitySystem { get; private set; }
	public LogSystem LogSystem { get; private set; }
	public VariableSystem VariableSystem { get; private set; }
	public Texture2D LoadingScreenTexture
	{
		set
		{
			loadingScreenTexture = value;
		}
		get
		{
			return loadingScreenTexture;
		}
	}
	public Texture2D FadingTexture
	{
		set
		{
			fadingTexture = value;
		}
		get
		{
			return fadingTexture;
		}
	}
	public bool UseTwoClickCursor
	{
		set
		{
			useTwoClickCursor = value;
		}
		get
		{
			return useTwoClickCursor;
		}
	}
	public bool ClickWithCenterOfCursor
	{
		set
		{
			clickWithCenterOfCursor = value;
		}
		get
		{
			return clickWithCenterOfCursor;
		}
	}
	public bool CheckHotspotsBehindObjects
	{
		set
		{
			checkHotspotsBehindObjects = value;
		}
		get
		{
			return checkHotspotsBehindObjects;
		}
	}
	public UnityEngine.Object CursorTexture
	{
		set
		{
			cursorTexture = value;
		}
		get
		{
			return cursorTexture;
		}
	}
	public UnityEngine.Object HotspotCursorTexture
	{
		set
		{
			hotspotCursorTexture = value;
		}
		get
		{
			return hotspotCursorTexture;
		}
	}
	public UnityEngine.Object SecondaryCursorTexture
	{
		set
		{
			secondaryCursorTexture = value;
		}
		get
		{
			return secondaryCursorTexture;
		}
	}
	public UnityEngine.Object ItemCursorTexture
	{
		set
		{
			itemCursorTexture = value;
		}
		get
		{
			return itemCursorTexture;
		}
	}

	public int MenuID
	{
		set
		{
			menuID = value;
		}
		get
		{
			return menuID;
		}
	}
	public int InventoryID
	{
		set
		{
			inventoryID = value;
		}
		get
		{
			return inventoryID;
		}
	}

	public string SelectedLanguage
	{
		set
		{
			selectedLanguage = value;
		}
		get
		{
			return selectedLanguage;
		}
	}
	public string VoiceLanguage
	{
		set
		{
			voiceLanguage = value;
		}
		get
		{
			return voiceLanguage;
		}
	}
	public string ScriptLanguage
	{
		set
		{
			scriptLanguage = value;
		}
		get
		{
			return scriptLanguage;
		}
	}
	public List<string> AvailableLanguages
	{
		private set
		{
			availableLanguages = value;
		}
		get
		{
			return availableLanguages;
		}
	}
	public List<Type> MynosSystemsToUse
	{
		set
		{
			mynosSystemsToUse = value;
		}
		get
		{
			return mynosSystemsToUse;
		}
	}

	/// <summary>
	/// The setter splits the value into three serialized ints, and the getter builds a new
	/// VersionInfo on each call, so editing the returned value does not change this game.
	/// </summary>
	public Zallelia.Mynos.VersionInfo Version
	{
		set
		{
			versionMajor = value.Major;
			versionMinor = value.Minor;
			versionBuild = value.Build;
		}
		get
		{
			return new VersionInfo { Major = this.versionMajor, Minor = this.versionMinor, Build = this.versionBuild };
		}
	}

	public bool DebugMode
	{
		set
		{
			debugMode = value;
		}
		get
		{
			return debugMode;
		}
	}
	public bool ShowLocaTextIds
	{
		set
		{
			showLocaTextIds = value;
		}
		get
		{
			return showLocaTextIds;
		}
	}
	public bool ActivateConsole
	{
		set
		{
			activateConsole = value;
		}
		get
		{
			return activateConsole;
		}
	}
	public bool Pause
	{
		get
		{
			return pause;
		}
	}
	public bool DisableUsedDialogueOptions
	{
		set
		{
			disableUsedDialogueOptions = value;
		}
		get
		{
			return disableUsedDialogueOptions;
		}
	}
	public bool TextSystemCastShadows
	{
		set
		{
			textSystemCastShadows = value;
		}
		get
		{
			return textSystemCastShadows;
		}
	}
	public bool TextSystemOutlinedText
	{
		set
		{
			textSystemOutlinedText = value;
		}
		get
		{
			return textSystemOutlinedText;
		}
	}
	#endregion
	#region methods
	public void Start()
	{
		// Only outside the editor is the user settings folder pointed at a Configs folder under
		// the data path; in the editor this line leaves it unchanged.
		if (Application.isEditor == false)
		{
			MynosIdManager.UserSettingsPath = Application.dataPath + "/Configs/";
		}

		InitGame();

		// Keeps this GameObject, with every system component on it, alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Inits the game.
	/// </summary>
	public void InitGame()
	{
		// The event manager is created first because the listener registration below and all the
		// handlers use it.
		this.eventManager = new EventManager();
		this.systemManager = new SystemManager(this);
		this.systemLoader = new MynosGameSystemLoader();
		this.systemLoader.InitializeLoader(this);
		this.systemLoader.InitCoreSystems();

		// These are fetched after InitCoreSystems. OnPauseGame and the language handlers call
		// VariableSystem, and LanguageMessage calls LogSystem, so those components must exist on
		// this GameObject.
		this.VariableSystem = GetComponent<VariableSystem>();
		this.LogSystem = GetComponent<LogSystem>();
		this.EntitySystem = GetComponent<EntitySystem>();

		// Handlers are registered before InitDynamicSystems runs and before the start events are
		// queued.
		eventManager.RegisterListener(MynosActionType.PauseGame, OnPauseGame);
		eventManager.RegisterListener(MynosActionType.QuitGame, OnQuitGame);
		eventManager.RegisterListener(MynosActionType.StopCurrentEvents, OnStopCurrentActions);
		eventManager.RegisterListener(MynosActionType.SkipCurrentActions, OnSkipCurrentActions);
		eventManager.RegisterListener(MynosActionType.SkipCurrentDialogue, OnSkipCurrentDialogue);
		this.EventManager.RegisterListener(MynosActionType.IgnoreAllInput, OnIgnoreAllInput);
		eventManager.RegisterListener(MynosActionType.SetLanguage, OnSetLanguage);
		eventManager.RegisterListener(MynosActionType.SetVoiceLanguage, OnSetVoiceLanguage);

		// Wait uses RegisterSkippable with OnSkipWait as its handler, unlike the plain listeners
		// above.
		eventManager.RegisterSkippable(MynosActionType.Wait, OnSkipWait);

		this.SystemLoader.InitDynamicSystems();

		// GUI ids from the inspector reach the menu and inventory systems only when those
		// components exist on this GameObject.
		if (GetComponent<MenuSystem>() != null)
		{
			GetComponent<MenuSystem>().GuiId = MenuID;
		}

		if (GetComponent<InventorySystem>() != null)
		{
			GetComponent<InventorySystem>().GuiId = InventoryID;
		}

		// Until this point languageDictionary is empty, so a LanguageMessage call made earlier
		// takes its error branch.
		this.SetLanguageDictionary();

		// GameInitializing is queued before GameStarted.
		this.EventManager.QueueEvent(new MynosEvent(MynosEventType.GameInitializing));
		eventManager.QueueEvent(new MynosEvent(MynosEventType.GameStarted));
	}
	
	/// <summary>
	/// Reuses a T component already on this GameObject or adds one, then registers it with the
	/// system manager. A registration exception is caught and logged through LogSystem; the finally
	/// block also writes it to the Unity console, even when LogSystem is null or throws. In that
	/// second case the new exception then leaves this method. Otherwise the component is returned,
	/// whether or not registration succeeded.
	/// </summary>
	public T AddMynosSystem<T>() where T : MynosSystem
	{
		T system = gameObject.GetComponent<T>();
		
		if (system == null)
		{
			system = gameObject.AddComponent<T>();
		}
		
		try
		{
			this.systemManager.AddSystem(system);
		}
		catch (Exception e)
		{
			string errorMessage = string.Format("Error initializing {0}: {1}", typeof(T).Name, e.ToString());
			
			try
			{
				this.LogSystem.Error(errorMessage);
			}
			finally
			{
				Debug.LogError(errorMessage);
			}
		}

		return system;
	}
	/// <summary>
	/// Updates the MynosGame
	/// </summary>
	public void Update()
	{
		// Events are processed before the systems update, and only ProcessEvents receives the
		// pause flag.
		this.eventManager.ProcessEvents(Time.deltaTime, this.Pause);

		this.SystemManager.UpdateSystems(Time.deltaTime);
	}

	/// <summary>
	/// Compares the selected and script languages case-insensitively by lowercasing both; a null
	/// value in either one throws.
	/// </summary>
	public bool EqualLanguage()
	{
		return (SelectedLanguage.ToLower().Equals(ScriptLanguage.ToLower()));
	}

	/// <summary>
	/// Looks up the lowercased selected language, then the id. An unknown language logs an error
	/// and returns an empty string. A known language without that id returns null, because a failed
	/// TryGetValue sets its out value to default. The script language is in AvailableLanguages but
	/// has no map here, so selecting it takes the error branch.
	/// </summary>
	public string LanguageMessage(int id)
	{
		Dictionary<int, string> currentLanguageDictionary;
		string currentMessage = string.Empty;
		
		if (languageDictionary.TryGetValue(SelectedLanguage.ToLower(), out currentLanguageDictionary))
		{
			currentLanguageDictionary.TryGetValue(id, out currentMessage);
		}
		else
		{
			this.LogSystem.Error(string.Format("The selected language \"{0}\" could not be found.", SelectedLanguage));
		}
		
		return currentMessage;
	}

	void SetLanguageDictionary()
	{
		// Creating a missing folder lets GetFiles return an empty array instead of throwing.
		string path = PathToGameData + "/Language";

		if (System.IO.Directory.Exists(path) == false)
		{
			System.IO.Directory.CreateDirectory(path);
		}

		Dictionary<int, string> messages;
		string[] filePaths = System.IO.Directory.GetFiles(path);

		// The script language is listed first but gets no map; only language files add entries to
		// languageDictionary.
		this.AvailableLanguages.Add(this.ScriptLanguage.ToLower());

		foreach (string s in filePaths)
		{
			FileInfo fileInfo = new FileInfo(s);


			// Extension keeps its leading dot and its case, and == is case-sensitive, so a file
			// named "german.CSV" is skipped.
			if (fileInfo.Extension == ".csv" || fileInfo.Extension == ".myn")
			{
				var loca = LocalizationBase.ReadLocaDataFromFile(fileInfo.FullName);

				messages = new Dictionary<int, string>();

				foreach (var keyValuePair in loca)
				{
					var message = keyValuePair.Value.TranslatedMessage;

					// An empty translation falls back to the source message.
					if (message.Equals(string.Empty))
					{
						message = keyValuePair.Value.Message;
					}

					messages.Add(keyValuePair.Key, message);
				}

				// The key is the file name without its extension, lowercased, so "German.csv"
				// gives "german". If German.csv and German.myn both exist they give the same key,
				// and the second Add throws ArgumentException.
				string key = fileInfo.Name.Replace(fileInfo.Extension, string.Empty).ToLower();

				this.languageDictionary.Add(key, messages);
				this.AvailableLanguages.Add(key);
			}
		}
	}
	void OnPauseGame(MynosEvent e)
	{
		// EventData must be a boxed bool, or the cast throws. The flag goes into the GamePaused
		// reserved variable before GamePaused or GameResumed is queued.
		pause = (bool)e.EventData;

		VariableSystem.SetBoolValue(ReservedVariable.GamePaused.ToString(), pause);

		if (pause)
		{
			eventManager.QueueEvent(new MynosEvent(MynosEventType.GamePaused));
		}
		else
		{
			eventManager.QueueEvent(new MynosEvent(MynosEventType.GameResumed));
		}
	}

	/// <summary>
	///  Quits the game.
	/// </summary>
	void OnQuitGame(MynosEvent e)
	{
		Application.Quit();
	}

	void OnStopCurrentActions(MynosEvent e)
	{
		// Needs a CharacterSystem on this GameObject. It clears the clicked hotspot and queues a
		// stop-movement action for the main character.
		GetComponent<CharacterSystem>().ResetClickedHotspot();
		EventManager.QueueEvent(MynosActionType.StopEntityMovement, GetComponent<CharacterSystem>().MainCharacterId, "MynosGame.OnStopCurrentActions");
	}

	void OnSkipCurrentActions(MynosEvent e)
	{
		DialogueSystem dialogueSystem = GetComponent<DialogueSystem>();
		SoundSystem soundSystem = GetComponent<SoundSystem>();

		// Skipping targets the running dialogue by name first, then the text being spoken, and
		// otherwise everything current.
		if (dialogueSystem != null && dialogueSystem.CurrentDialogue != null)
		{
			EventManager.SkipCurrentActions(dialogueSystem.CurrentDialogue.Name, null);
		}
		else if (soundSystem != null && soundSystem.SpeakTextActive != string.Empty)
		{
			EventManager.SkipCurrentActions(soundSystem.SpeakTextActive, null);
		}
		else
		{
			EventManager.SkipCurrentActions();
		}
	}

	void OnSkipCurrentDialogue(MynosEvent e)
	{
		DialogueSystem dialogueSystem = GetComponent<DialogueSystem>();

		if (dialogueSystem != null && dialogueSystem.CurrentDialogue != null && dialogueSystem.CurrentDialogue.Name != string.Empty)
		{
			// The returned delay is subtracted from Delay with no clamping, so a Delay of 3 with 2
			// passed leaves 1, while a Delay of 1 with 2 passed gives -1.
			float maxDelayToBePassed = EventManager.OnSkipCurrentDialogue(dialogueSystem.CurrentDialogue.Name);

			// preemptively reduce dialogue delay
			dialogueSystem.Delay -= maxDelayToBePassed;
		}
	}

	void OnSkipWait(MynosEvent e)
	{
		// EventData holds the wait length. If the event is younger than that, the remaining time
		// is cut from delays from the same source. For example, a delay of 2 at age 0.5 shortens
		// by 1.5, and an age of 2 or more does nothing.
		float delay = (float)e.EventData;
		if (e.EventAge < delay)
		{
			eventManager.ShortenDelays(delay - e.EventAge, e.EventSource);
		}
	}

	void OnSetLanguage(MynosEvent e)
	{
		// EventData must be a string. A null is accepted here, but it makes the later ToLower
		// calls in LanguageMessage and EqualLanguage throw. The value is stored, copied into the
		// CurrentLanguage variable, then announced.
		SelectedLanguage = (string)e.EventData;
		VariableSystem.SetStringValue(ReservedVariable.CurrentLanguage.ToString(), SelectedLanguage);
		eventManager.QueueEvent(new MynosEvent(MynosEventType.LanguageChanged, SelectedLanguage));
	}

	void OnSetVoiceLanguage(MynosEvent e)
	{
		// Follows the same pattern as OnSetLanguage for the voice language and its reserved
		// variable.
		VoiceLanguage = (string)e.EventData;
		VariableSystem.SetStringValue(ReservedVariable.CurrentVoiceLanguage.ToString(), VoiceLanguage);
		eventManager.QueueEvent(new MynosEvent(MynosEventType.VoiceLanguageChanged, VoiceLanguage));
	}

	void OnIgnoreAllInput( MynosEvent e )
	{
		// EventData must be a boxed bool, or the unboxing cast throws.
		bool ignoreInput = (bool)e.EventData;
		this.ignoreInputCompletely = ignoreInput;
	}
	#endregion
}
