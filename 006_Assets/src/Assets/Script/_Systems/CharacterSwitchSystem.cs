using UnityEngine;


using Zallelia.Mynos;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.EventData;

using Zallelia.Mynos.Util.Json;

public class CharacterSwitchSystem : MynosSystem
{
	private bool justSwitched = false;
	private bool switchEnabled = true;
	
	private string switchEnabledVariableName = "CharacterSwitchEnabled";
	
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

		Game.EventManager.RegisterListener(MynosActionType.EVENT_ACTION_CHANGE_SCENE, new Zallelia.Mynos.EventManager.EventDelegate(this.OnChangeScene));
		Game.EventManager.RegisterListener(MynosActionType.EVENT_SWITCH_CHARACTERS, new Zallelia.Mynos.EventManager.EventDelegate(this.OnSwitchCharacters));
		Game.EventManager.RegisterListener(MynosActionType.EVENT_ACTION_ENABLE_CHARACTER_SWITCH, new Zallelia.Mynos.EventManager.EventDelegate(this.OnEnableCharacterSwitch));
		
		Game.EventManager.RegisterListener(MynosEventType.EVENT_NEW_GAME, new EventManager.EventDelegate(OnNewGameStarted));
		Game.EventManager.RegisterListener(MynosEventType.EVENT_SAVEGAME_LOADED, new EventManager.EventDelegate(OnSavegameLoaded));
	}
	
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

		Game.EventManager.QueueEvent(MynosActionType.EVENT_ACTION_SET_STRING_VALUE, currentSceneJoe, "CharacterSwitchSystem.InitVariables");
		Game.EventManager.QueueEvent(MynosActionType.EVENT_ACTION_SET_STRING_VALUE, currentSceneChristine, "CharacterSwitchSystem.InitVariables");
		Game.EventManager.QueueEvent(MynosActionType.EVENT_ACTION_SET_BOOL_VALUE, switchValue, "CharacterSwitchSystem.InitVariables");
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
		if(this.switchEnabled)
		{
			SwitchCharacter();
			
			Game.EventManager.QueueEvent(MynosEventType.EVENT_CHARACTERS_SWITCHED, null, "CharacterSwitchSystem.OnSwitchCharacters");
		}
	}

	private void OnEnableCharacterSwitch(MynosEvent e)
	{
		this.switchEnabled = (bool)e.EventData;
		
		SetBoolActionData sbad = new SetBoolActionData();
		sbad.VariableName = this.switchEnabledVariableName;
		sbad.VariableValue = this.switchEnabled;
		
		Game.EventManager.QueueEvent(MynosActionType.EVENT_ACTION_SET_BOOL_VALUE, sbad, "CharacterSwitchSystem.OnEnableCharacterSwitch");
		Game.EventManager.QueueEvent(MynosEventType.EVENT_CHARACTER_SWITCH_ENABLED, this.switchEnabled, "CharacterSwitchSystem.OnEnableCharacterSwitch");
	}
	
	private void SwitchCharacter()
	{
		string currentSceneName = Game.VariableSystem.GetStringValue(ReservedVariable.MAIN_SCENE.ToString());
		
		if(((Component)Game).GetComponent<CharacterSystem>().MainCharacterId == JoeId)
		{
			Game.VariableSystem.SetStringValue("CurrentSceneJoe", Game.SystemManager.GetSystem<SceneSystem>().CurrentScene);
							
			Game.EventManager.FireImmediately(MynosActionType.EVENT_ACTION_SET_ID, ChristineId, "CharacterSwitchSystem.SwitchCharacter");
			Game.EventManager.FireImmediately(MynosActionType.EVENT_ACTION_CHANGE_SCENE, Game.VariableSystem.GetStringValue("CurrentSceneChristine"), "CharacterSwitchSystem.SwitchCharacter");
		}
		else
		{
			Game.VariableSystem.SetStringValue("CurrentSceneChristine", Game.SystemManager.GetSystem<SceneSystem>().CurrentScene);
			
			Game.EventManager.FireImmediately(MynosActionType.EVENT_ACTION_SET_ID, JoeId, "CharacterSwitchSystem.SwitchCharacter");
			Game.EventManager.FireImmediately(MynosActionType.EVENT_ACTION_CHANGE_SCENE, Game.VariableSystem.GetStringValue("CurrentSceneJoe"), "CharacterSwitchSystem.SwitchCharacter");
		}
		
		this.justSwitched = true;
	}
	
	
	private void OnSavegameLoaded(MynosEvent e)
	{
		switchEnabled = Game.VariableSystem.GetBoolValue(switchEnabledVariableName);
	}

	private void OnNewGameStarted(MynosEvent e)
	{
		InitVariables();
	}

}
