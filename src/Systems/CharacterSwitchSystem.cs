/*
 * Swaps between two main characters, each with a remembered scene kept in string game variables.
 * When switching is enabled, the active character's current scene is saved, SetMainCharacter and
 * ChangeScene fire immediately for the other character and its stored scene, and CharacterSwitched
 * is queued. The enabled flag is kept in a field and mirrored into a bool game variable. A loaded
 * savegame reads the flag back from that variable. A new game resets it to true and seeds both
 * scene variables with the start scenes.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.EventData;


public class CharacterSwitchSystem : MynosSystem
{
	/// <summary>
	/// Set at the end of every switch and cleared by the next ChangeScene action.
	/// </summary>
	private bool justSwitched = false;
	private bool switchEnabled = true;
	
	/// <summary>
	/// Name of the game variable that mirrors switchEnabled.
	/// </summary>
	private string switchEnabledVariableName = "CharacterSwitchEnabled";
	
	/// <summary>
	/// Compared with CharacterSystem.MainCharacterId; any other id counts as the second character.
	/// </summary>
	public int JoeId = 1000136;
	public int ChristineId = 2000005;
	
	public string StartSceneJoe = "CED";
	public string StartSceneChristine = "PID";
	
	public CharacterSwitchSystem()
	{}

	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);

		InitVariables();

		Game.EventManager.RegisterListener(MynosActionType.ChangeScene, new Zallelia.Mynos.EventManager.EventDelegate(this.OnChangeScene));
		Game.EventManager.RegisterListener(MynosActionType.SwitchCharacter, new Zallelia.Mynos.EventManager.EventDelegate(this.OnSwitchCharacters));
		Game.EventManager.RegisterListener(MynosActionType.EnableCharacterSwitch, new Zallelia.Mynos.EventManager.EventDelegate(this.OnEnableCharacterSwitch));
		
		Game.EventManager.RegisterListener(MynosEventType.NewGameStarted, new EventManager.EventDelegate(OnNewGameStarted));
		Game.EventManager.RegisterListener(MynosEventType.SavegameLoaded, new EventManager.EventDelegate(OnSavegameLoaded));
	}
	
	/// <summary>
	/// Values are queued rather than set directly, so they take effect when the event queue is
	/// processed.
	/// </summary>
	private void InitVariables()
	{
		justSwitched = false;

		// Initialize variables to a valid value.
		SetStringActionData currentSceneJoe = new SetStringActionData();
		currentSceneJoe.VariableName = "CurrentSceneJoe";
		currentSceneJoe.VariableValue = StartSceneJoe;

		SetStringActionData currentSceneChristine = new SetStringActionData();
		currentSceneChristine.VariableName = "CurrentSceneChristine";
		currentSceneChristine.VariableValue = StartSceneChristine;

		SetBoolActionData switchValue = new SetBoolActionData();
		switchValue.VariableName = this.switchEnabledVariableName;
		switchValue.VariableValue = this.switchEnabled;

		Game.EventManager.QueueEvent(MynosActionType.SetString, currentSceneJoe, "CharacterSwitchSystem.InitVariables");
		Game.EventManager.QueueEvent(MynosActionType.SetString, currentSceneChristine, "CharacterSwitchSystem.InitVariables");
		Game.EventManager.QueueEvent(MynosActionType.SetBool, switchValue, "CharacterSwitchSystem.InitVariables");
	}

	private void OnChangeScene(MynosEvent e)
	{
		if(this.justSwitched)
		{
			this.justSwitched = false;
		}
		else
		{
		}
	}
	
	private void OnSwitchCharacters(MynosEvent e)
	{
		// When switching is disabled, the request is ignored and no event is sent.
		if(this.switchEnabled)
		{
			SwitchCharacter();
			
			Game.EventManager.QueueEvent(MynosEventType.CharacterSwitched, null, "CharacterSwitchSystem.OnSwitchCharacters");
		}
	}

	private void OnEnableCharacterSwitch(MynosEvent e)
	{
		// EventData must be a bool. The new value goes both to the game variable and to listeners
		// of CharacterSwitchEnabled.
		this.switchEnabled = (bool)e.EventData;
		
		SetBoolActionData switchValue = new SetBoolActionData();
		switchValue.VariableName = this.switchEnabledVariableName;
		switchValue.VariableValue = this.switchEnabled;
		
		Game.EventManager.QueueEvent(MynosActionType.SetBool, switchValue, "CharacterSwitchSystem.OnEnableCharacterSwitch");
		Game.EventManager.QueueEvent(MynosEventType.CharacterSwitchEnabled, this.switchEnabled, "CharacterSwitchSystem.OnEnableCharacterSwitch");
	}
	
	private void SwitchCharacter()
	{
		string currentSceneName = Game.VariableSystem.GetStringValue(ReservedVariable.CurrentScene.ToString());
		
		// Any main character other than JoeId leads to a switch to Joe.
		if(Game.GetComponent<CharacterSystem>().MainCharacterId == JoeId)
		{
			Game.VariableSystem.SetStringValue("CurrentSceneJoe", Game.SystemManager.GetSystem<SceneSystem>().CurrentScene);
							
			// The main character is set before the scene change fires, and both fire immediately
			// rather than being queued.
			Game.EventManager.FireImmediately(MynosActionType.SetMainCharacter, ChristineId, "CharacterSwitchSystem.SwitchCharacter");
			Game.EventManager.FireImmediately(MynosActionType.ChangeScene, Game.VariableSystem.GetStringValue("CurrentSceneChristine"), "CharacterSwitchSystem.SwitchCharacter");
		}
		else
		{
			Game.VariableSystem.SetStringValue("CurrentSceneChristine", Game.SystemManager.GetSystem<SceneSystem>().CurrentScene);
			
			Game.EventManager.FireImmediately(MynosActionType.SetMainCharacter, JoeId, "CharacterSwitchSystem.SwitchCharacter");
			Game.EventManager.FireImmediately(MynosActionType.ChangeScene, Game.VariableSystem.GetStringValue("CurrentSceneJoe"), "CharacterSwitchSystem.SwitchCharacter");
		}
		
		this.justSwitched = true;
	}
	
	
	private void OnSavegameLoaded(MynosEvent e)
	{
		// Restores the flag from the variable written by InitVariables or OnEnableCharacterSwitch.
		switchEnabled = Game.VariableSystem.GetBoolValue(switchEnabledVariableName);
	}

	private void OnNewGameStarted(MynosEvent e)
	{
		switchEnabled = true;
		InitVariables();
	}

}
