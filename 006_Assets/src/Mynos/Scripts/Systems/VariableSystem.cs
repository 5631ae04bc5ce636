using System;
using System.Collections;
using Zallelia.Mynos;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;
using UnityEngine;

public partial class VariableSystem : MynosSystem, IVariableTable
{
	#region Attributes ========================================
	private VariableTable variableTable;
	#endregion

	#region Properties ========================================
	public int BoolVarCount
	{
		get
		{
			return variableTable == null ? 0 : variableTable.BoolVarCount;
		}
	}

	public int IntVarCount
	{
		get
		{
			return variableTable == null ? 0 : variableTable.IntVarCount;
		}
	}

	public int StringVarCount
	{
		get
		{
			return variableTable == null ? 0 : variableTable.StringVarCount;
		}
	}

	public VariableTable VariableTable
	{
		get
		{
			return this.variableTable;
		}
		set
		{
			this.variableTable = value;
		}
	}
	#endregion

	#region Public Methods ====================================
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);
		variableTable = new VariableTable();
		Game.EventManager.RegisterListener(MynosEventType._EntityClickedEvent, OnEntityEvent);
		Game.EventManager.RegisterListener(MynosEventType._EntityHoverEvent, OnEntityEvent);
		Game.EventManager.RegisterListener(MynosEventType._EntityUnHoverEvent, OnEntityEvent);
		Game.EventManager.RegisterListener(MynosEventType._ControlEntityReleaseActualEvent, OnMouseClick);
		Game.EventManager.RegisterListener(MynosEventType._ControlMousePressActualEvent, OnMouseClick);
		Game.EventManager.RegisterListener(MynosEventType._ControlClickActualEvent, OnMouseClick);
		Game.EventManager.RegisterListener(MynosEventType._ControlMousePressHoldActualEvent, OnMouseClick);
		Game.EventManager.RegisterListener(MynosEventType._ControlKeyPressEvent, OnKeyDown);
		Game.EventManager.RegisterListener(MynosEventType._ControlMousePressMoveActualEvent, OnKeyDown);
		Game.EventManager.RegisterListener(MynosEventType._ControlKeyReleaseEvent, OnKeyUp);
		Game.EventManager.RegisterListener(MynosEventType._ControlMouseWheelUpActualEvent, OnMouseWheel);
		Game.EventManager.RegisterListener(MynosEventType._ControlMouseWheelDownActualEvent, OnMouseWheel);
		Game.EventManager.RegisterListener(MynosActionType._SetMainCharacterAction, OnSetMainCharacter);
		Game.EventManager.RegisterListener(MynosEventType._DestinationReachedEvent, OnDestinationReached);
		Game.EventManager.RegisterListener(MynosEventType._ActionAreaEnteredEvent, OnActionAreaEntered);
		Game.EventManager.RegisterListener(MynosEventType._ActionAreaLeavedEvent, OnActionAreaLeaved);
		Game.EventManager.RegisterListener(MynosEventType._DialogueStartedEvent, OnDialogueStarted);
		Game.EventManager.RegisterListener(MynosEventType._DialogueEndedEvent, OnDialogueEnded);
		Game.EventManager.RegisterListener(MynosEventType._DialogueLayerChangedEvent, OnDialogueLayerChanged);
		Game.EventManager.RegisterListener(MynosEventType._DialogueOptionActivatedEvent, OnDialogueOptionActivated);
		Game.EventManager.RegisterListener(MynosEventType._HotspotClickedEvent, OnHotspotClicked);
		Game.EventManager.RegisterListener(MynosEventType._HotspotRightClickedEvent, OnHotspotClicked);
		Game.EventManager.RegisterListener(MynosEventType._HotspotDoubleClickedEvent, OnHotspotClicked);
		Game.EventManager.RegisterListener(MynosEventType._HotspotReachedEvent, OnHotspotReached);
		Game.EventManager.RegisterListener(MynosEventType._HotspotReachedRightClickedEvent, OnHotspotReached);
		Game.EventManager.RegisterListener(MynosEventType._HotspotReachedDoubleClickedEvent, OnHotspotReached);
		Game.EventManager.RegisterListener(MynosEventType._HotspotHoverEvent, OnHotspotHovered);
		Game.EventManager.RegisterListener(MynosEventType._LocalItemReachedEvent, OnLocalItemReached);
		Game.EventManager.RegisterListener(MynosEventType._TimerElapsedEvent, OnTimerElapsed);
		Game.EventManager.RegisterListener(MynosEventType._FollowerHitEvent, OnFollowerHit);
		Game.EventManager.RegisterListener(MynosEventType._DecisionMadeEvent, OnDecisionMade);
		Game.EventManager.RegisterListener(MynosEventType._AnimationDoneEvent, OnAnimationDone);
		Game.EventManager.RegisterListener(MynosEventType._AnimatedSpriteEndedEvent, OnAnimatedSpriteEnded);
		Game.EventManager.RegisterListener(MynosEventType._AnimationFrameReachedEvent, OnAnimationFrameReached);
		Game.EventManager.RegisterListener(MynosActionType._StartNewGameAction, OnStartNewGame);
		Game.EventManager.RegisterListener(MynosActionType._EnableUserInteractionAction, OnEnableUserInteraction);
		Game.EventManager.RegisterListener(MynosActionType._DisableUserInteractionAction, OnDisableUserInteraction);
		Game.EventManager.RegisterListener(MynosActionType._SetBoolAction, OnSetBool);
		Game.EventManager.RegisterListener(MynosActionType._SetBoolByVariableAction, OnSetBoolByVariable);
		Game.EventManager.RegisterListener(MynosActionType._SetIntAction, OnSetInt);
		Game.EventManager.RegisterListener(MynosActionType._SetIntByVariableAction, OnSetIntByVariable);
		Game.EventManager.RegisterListener(MynosActionType._SetStringAction, OnSetString);
		Game.EventManager.RegisterListener(MynosActionType._SetStringByVariableAction, OnSetStringByVariable);
		Game.EventManager.RegisterListener(MynosActionType._ToggleBoolAction, OnToggleBool);
		Game.EventManager.RegisterListener(MynosActionType._IncrementIntAction, OnIncrementInt);
		Game.EventManager.RegisterListener(MynosActionType._DecrementIntAction, OnDecrementInt);
		Game.EventManager.RegisterListener(MynosActionType._SetRandomIntAction, OnSetRandomInt);
		Game.EventManager.RegisterListener(MynosActionType._AskForVariableToExistAction, OnAskForVariableToExist);
		InitReservedVariables();
	}

	public bool GetBoolValue(string variableName)
	{
		return variableTable.GetBoolValue(variableName);
	}

	public int GetIntValue(string variableName)
	{
		return variableTable.GetIntValue(variableName);
	}

	public string GetStringValue(string variableName)
	{
		return variableTable.GetStringValue(variableName);
	}

	public void SetBoolValue(string variableName, bool value)
	{
		variableTable.SetBoolValue(variableName, value);
		variableTable.SetStringValue(ReservedVariable._LastChangedBoolVar.ToString(), variableName);
		Game.EventManager.QueueEvent(MynosEventType._BoolVariableChangedEvent, new SetBoolActionData() { VariableName = variableName, VariableValue = value });
	}

	public void SetBoolValueByVariable(string variableToSet, string variableToRead)
	{
		var boolVariables = variableTable.GetSerializedBoolVariables();
		if (boolVariables.ContainsKey(variableToRead))
		{
			SetBoolValue(variableToSet, boolVariables.GetValue(variableToRead));
			return;
		}

		var dialogueSystem = ((Component)Game).GetComponent<DialogueSystem>();
		if (dialogueSystem != null && dialogueSystem.CurrentDialogue != null)
		{
			boolVariables = dialogueSystem.CurrentDialogue.VariableTable.GetSerializedBoolVariables();
			if (boolVariables.ContainsKey(variableToRead))
			{
				SetBoolValue(variableToSet, boolVariables.GetValue(variableToRead));
				return;
			}
		}
#if UNITY_IPHONE
		Debug.LogWarning("Unknown variable: " + variableToRead);
#else
		throw new ArgumentException(string.Format("Unknown variable: {0}", variableToRead));
#endif
	}

	public void SetIntValue(string variableName, int value)
	{
		variableTable.SetIntValue(variableName, value);
		variableTable.SetStringValue(ReservedVariable._LastChangedIntVar.ToString(), variableName);
		Game.EventManager.QueueEvent(MynosEventType._IntegerVariableChangedEvent, new SetIntActionData() { VariableName = variableName, VariableValue = value });
	}

	public void SetIntValueByVariable(string variableToSet, string variableToRead)
	{
		var intVariables = variableTable.GetSerializedIntVariables();
		if (intVariables != null && intVariables.ContainsKey(variableToRead))
		{
			SetIntValue(variableToSet, intVariables.GetValue(variableToRead));
			return;
		}

		var dialogueSystem = ((Component)Game).GetComponent<DialogueSystem>();
		if (dialogueSystem != null && dialogueSystem.CurrentDialogue != null)
		{
			intVariables = dialogueSystem.CurrentDialogue.VariableTable.GetSerializedIntVariables();
			if (intVariables != null && intVariables.ContainsKey(variableToRead))
			{
				SetIntValue(variableToSet, intVariables.GetValue(variableToRead));
				return;
			}
		}
#if UNITY_IPHONE
		Debug.LogWarning("Unknown variable: " + variableToRead);
#else
		throw new ArgumentException(string.Format("Unknown variable: {0}", variableToRead));
#endif
	}

	public void SetStringValue(string variableName, string value)
	{
		variableTable.SetStringValue(variableName, value);
		variableTable.SetStringValue(ReservedVariable._LastChangedStringVar.ToString(), variableName);
		Game.EventManager.QueueEvent(MynosEventType._StringVariableChangedEvent, new SetStringActionData() { VariableName = variableName, VariableValue = value });
	}

	public void SetStringValueByVariable(string variableToSet, string variableToRead)
	{
		var stringVariables = variableTable.GetSerializedStringVariables();
		if (stringVariables.ContainsKey(variableToRead))
		{
			SetStringValue(variableToSet, stringVariables.GetValue(variableToRead));
			return;
		}

		var dialogueSystem = ((Component)Game).GetComponent<DialogueSystem>();
		if (dialogueSystem != null && dialogueSystem.CurrentDialogue != null)
		{
			stringVariables = dialogueSystem.CurrentDialogue.VariableTable.GetSerializedStringVariables();
			if (stringVariables.ContainsKey(variableToRead))
			{
				SetStringValue(variableToSet, stringVariables.GetValue(variableToRead));
				return;
			}
		}
#if UNITY_IPHONE
		Debug.LogWarning("Unknown variable: " + variableToRead);
#else
		throw new ArgumentException(string.Format("Unknown variable: {0}", variableToRead));
#endif
	}

	public IEnumerable BoolVariables()
	{
		return variableTable.BoolVariables();
	}

	public IEnumerable IntVariables()
	{
		return variableTable.IntVariables();
	}

	public IEnumerable StringVariables()
	{
		return variableTable.StringVariables();
	}
	#endregion

	#region Event Callbacks ===================================
	private void OnEntityEvent(MynosEvent e)
	{
		SetIntValue(ReservedVariable._EntityId.ToString(), (int)e.EventData);
	}

	private void OnMouseClick(MynosEvent e)
	{
		var mouseClickData = (MouseClickData)e.EventData;
		SetIntValue(ReservedVariable._MousePositionX.ToString(), (int)mouseClickData.ScreenPosition.X);
		SetIntValue(ReservedVariable._MousePositionY.ToString(), (int)mouseClickData.ScreenPosition.Y);
	}

	private void OnKeyDown(MynosEvent e)
	{
		var keyCode = (KeyCode)e.EventData;
		switch (keyCode)
		{
			// left shift
			case KeyCode.LeftShift:
			case KeyCode.RightShift:
				SetBoolValue(ReservedVariable._ShiftIsHeld.ToString(), true);
				break;
			// left control
			case KeyCode.LeftControl:
			case KeyCode.RightControl:
				SetBoolValue(ReservedVariable._ControlIsHeld.ToString(), true);
				break;
			// left alt
			case KeyCode.LeftAlt:
			case KeyCode.RightAlt:
				SetBoolValue(ReservedVariable._AltIsHeld.ToString(), true);
				break;
			// command key
			case KeyCode.LeftCommand:
			case KeyCode.RightCommand:
				SetBoolValue(ReservedVariable._CommandIsHeld.ToString(), true);
				break;
			// windows key
			case KeyCode.LeftWindows:
			case KeyCode.RightWindows:
				SetBoolValue(ReservedVariable._AppleIsHeld.ToString(), true);
				break;
			// general key
			default:
				SetStringValue(ReservedVariable._HotkeyPressed.ToString(), e.EventData.ToString());
				break;
		}
	}

	private void OnKeyUp(MynosEvent e)
	{
		var keyCode = (KeyCode)e.EventData;
		switch (keyCode)
		{
			// left shift
			case KeyCode.LeftShift:
			case KeyCode.RightShift:
				SetBoolValue(ReservedVariable._ShiftIsHeld.ToString(), false);
				break;
			// left control
			case KeyCode.LeftControl:
			case KeyCode.RightControl:
				SetBoolValue(ReservedVariable._ControlIsHeld.ToString(), false);
				break;
			// left alt
			case KeyCode.LeftAlt:
			case KeyCode.RightAlt:
				SetBoolValue(ReservedVariable._AltIsHeld.ToString(), false);
				break;
			// command key
			case KeyCode.LeftCommand:
			case KeyCode.RightCommand:
				SetBoolValue(ReservedVariable._CommandIsHeld.ToString(), false);
				break;
			// windows key
			case KeyCode.LeftWindows:
			case KeyCode.RightWindows:
				SetBoolValue(ReservedVariable._AppleIsHeld.ToString(), false);
				break;
			// general key
			default:
				SetStringValue(ReservedVariable._HotkeyPressed.ToString(), string.Empty);
				SetStringValue(ReservedVariable._HotkeyReleased.ToString(), e.EventData.ToString());
				break;
		}
	}

	private void OnMouseWheel(MynosEvent e)
	{
		SetIntValue(ReservedVariable._MouseWheelDirection.ToString(), (int)e.EventData);
	}

	private void OnSetMainCharacter(MynosEvent e)
	{
		SetIntValue(ReservedVariable._LastSetMainCharacterId.ToString(), (int)e.EventData);
		Game.EventManager.QueueEvent(MynosEventType._MainCharacterChangedEvent, (int)e.EventData, "VariableSystem.OnSetMainCharacter");
	}

	private void OnDestinationReached(MynosEvent e)
	{
		var intVector3FData = (IntVector3FData)e.EventData;
		SetIntValue(ReservedVariable._EntityId.ToString(), intVector3FData.Int);
	}

	private void OnActionAreaEntered(MynosEvent e)
	{
		var intIntData = (IntIntData)e.EventData;
		SetIntValue(ReservedVariable._ActionAreaType.ToString(), intIntData.FirstInt);
		SetIntValue(ReservedVariable._EntityId.ToString(), intIntData.SecondInt);
		SetBoolValue(ReservedVariable._HotspotIsHovered.ToString(), true);
	}

	private void OnActionAreaLeaved(MynosEvent e)
	{
		SetBoolValue(ReservedVariable._HotspotIsHovered.ToString(), false);
	}

	private void OnDialogueStarted(MynosEvent e)
	{
		var dialogueEventData = (DialogueEventData)e.EventData;
		SetStringValue(ReservedVariable._CurrentDialogue.ToString(), dialogueEventData.DialogueName);
		SetIntValue(ReservedVariable._CurrentDialogueLayer.ToString(), dialogueEventData.DialogueLayer);
	}

	private void OnDialogueEnded(MynosEvent e)
	{
		SetStringValue(ReservedVariable._CurrentDialogue.ToString(), string.Empty);
		SetStringValue(ReservedVariable._LastFinishedDialogue.ToString(), (string)e.EventData);
	}

	private void OnDialogueLayerChanged(MynosEvent e)
	{
		var dialogueEventData = (DialogueEventData)e.EventData;
		SetIntValue(ReservedVariable._CurrentDialogueLayer.ToString(), dialogueEventData.DialogueLayer);
	}

	private void OnDialogueOptionActivated(MynosEvent e)
	{
		var dialogueEventData = (DialogueEventData)e.EventData;
		SetIntValue(ReservedVariable._DialogueOption.ToString(), dialogueEventData.DialogueOption);
	}

	private void OnHotspotClicked(MynosEvent e)
	{
		SetIntValue(ReservedVariable._HotspotId.ToString(), (int)e.EventData);
	}

	private void OnHotspotReached(MynosEvent e)
	{
		var intIntData = (IntIntData)e.EventData;
		SetIntValue(ReservedVariable._EntityId.ToString(), intIntData.FirstInt);
		SetIntValue(ReservedVariable._HotspotId.ToString(), intIntData.SecondInt);
	}

	private void OnHotspotHovered(MynosEvent e)
	{
		SetIntValue(ReservedVariable._HotspotId.ToString(), (int)e.EventData);
	}

	private void OnLocalItemReached(MynosEvent e)
	{
		var intIntData = (IntIntData)e.EventData;
		var characterSystem = ((Component)Game).GetComponent<CharacterSystem>();
		var characterRootedInPlace = characterSystem.CharacterRootedInPlace;
		if (!characterRootedInPlace && Game.EntitySystem.GetEntity(intIntData.SecondInt).GetComponent<LocalItemComponent>().AutomaticRotateOnItemReached)
		{
			// rotate to local item
			var walkToPointActionData = new IntIntVector3FData();
			walkToPointActionData.FirstInt = intIntData.FirstInt;
			var localItemId = intIntData.SecondInt;
			var pointId = Game.EntitySystem.GetEntity(localItemId).GetComponent<LocalItemComponent>().WalkToPoint.EntityId;
			walkToPointActionData.SecondInt = pointId;
			Vector3F EngineVector3FZero = new Vector3F(0, 0, 0);
			walkToPointActionData.Vector3F = EngineVector3FZero;
			Game.EventManager.FireImmediately(MynosActionType._WalkToPointAction, walkToPointActionData);
		}
	}

	private void OnSetBool(MynosEvent e)
	{
		var setBoolActionData = (SetBoolActionData)e.EventData;
		SetBoolValue(setBoolActionData.VariableName, setBoolActionData.VariableValue);
	}

	private void OnSetBoolByVariable(MynosEvent e)
	{
		var setBoolVariableActionData = (SetStringActionData)e.EventData;
		SetBoolValueByVariable(setBoolVariableActionData.VariableName, setBoolVariableActionData.VariableValue);
	}

	private void OnSetInt(MynosEvent e)
	{
		var setIntActionData = (SetIntActionData)e.EventData;
		SetIntValue(setIntActionData.VariableName, setIntActionData.VariableValue);
	}

	private void OnSetIntByVariable(MynosEvent e)
	{
		var setIntActionData = (SetStringActionData)e.EventData;
		SetIntValueByVariable(setIntActionData.VariableName, setIntActionData.VariableValue);
	}

	private void OnSetString(MynosEvent e)
	{
		var setStringActionData = (SetStringActionData)e.EventData;
		SetStringValue(setStringActionData.VariableName, setStringActionData.VariableValue);
	}

	private void OnSetStringByVariable(MynosEvent e)
	{
		var setStringVariableActionData = (SetStringActionData)e.EventData;
		SetStringValueByVariable(setStringVariableActionData.VariableName, setStringVariableActionData.VariableValue);
	}

	private void OnToggleBool(MynosEvent e)
	{
		var variableName = (string)e.EventData;
		SetBoolValue(variableName, !GetBoolValue(variableName));
	}

	private void OnIncrementInt(MynosEvent e)
	{
		var variableName = (string)e.EventData;
		SetIntValue(variableName, GetIntValue(variableName) + 1);
	}

	private void OnDecrementInt(MynosEvent e)
	{
		var variableName = (string)e.EventData;
		SetIntValue(variableName, GetIntValue(variableName) - 1);
	}

	private void OnTimerElapsed(MynosEvent e)
	{
		var timerName = (string)e.EventData;
		SetStringValue(ReservedVariable._LastElapsedTimer.ToString(), timerName);
	}

	private void OnFollowerHit(MynosEvent e)
	{
		SetIntValue(ReservedVariable._HotspotId.ToString(), (int)e.EventData);
	}

	private void OnDecisionMade(MynosEvent e)
	{
		var setIntActionData = (SetIntActionData)e.EventData;
		SetStringValue(ReservedVariable._LastDecisionMade.ToString(), setIntActionData.VariableName);
	}

	private void OnAnimationDone(MynosEvent e)
	{
		var setIntActionData = (SetIntActionData)e.EventData;
		SetIntValue(ReservedVariable._LastFrameCount.ToString(), setIntActionData.VariableValue);
		SetStringValue(ReservedVariable._CurrentAnimation.ToString(), setIntActionData.VariableName);
	}

	private void OnAnimatedSpriteEnded(MynosEvent e)
	{
		SetIntValue(ReservedVariable._EntityId.ToString(), (int)e.EventData);
	}

	private void OnAnimationFrameReached(MynosEvent e)
	{
		var setRandomActionData = (SetRandomIntActionData)e.EventData;
		SetIntValue(ReservedVariable._LastFrameCount.ToString(), setRandomActionData.MaximumValue);
		SetIntValue(ReservedVariable._LastRandomNumber.ToString(), setRandomActionData.MinimumValue);
		SetStringValue(ReservedVariable._CurrentAnimation.ToString(), setRandomActionData.VariableName);
	}

	private void OnStartNewGame(MynosEvent e)
	{
		variableTable = new VariableTable();
		InitReservedVariables();
	}

	private void OnEnableUserInteraction(MynosEvent e)
	{
		SetBoolValue(ReservedVariable._UserInteractionIsEnabled.ToString(), true);
	}

	private void OnDisableUserInteraction(MynosEvent e)
	{
		SetBoolValue(ReservedVariable._UserInteractionIsEnabled.ToString(), false);
	}

	private void OnSetRandomInt(MynosEvent e)
	{
		var setRandomActionData = (SetRandomIntActionData)e.EventData;
		var random = new System.Random();
		if (setRandomActionData.MinimumValue > setRandomActionData.MaximumValue)
		{
			// swap values
			int valueTemp = setRandomActionData.MinimumValue;
			setRandomActionData.MinimumValue = setRandomActionData.MaximumValue;
			setRandomActionData.MaximumValue = valueTemp;
		}
		var randomValue = (int)Mathf.Round(random.Next(setRandomActionData.MinimumValue, setRandomActionData.MaximumValue));
		SetIntValue(setRandomActionData.VariableName, randomValue);
	}

	private void OnAskForVariableToExist(MynosEvent e)
	{
		var variableName = e.EventData as string;
		var variableExists = variableTable.BoolVariableDictionary.ContainsKey(variableName) ||
							 variableTable.IntVariableDictionary.ContainsKey(variableName) ||
							 variableTable.StringVariableDictionary.ContainsKey(variableName);
		Game.EventManager.FireImmediately(MynosActionType._SetBoolAction, new SetBoolActionData(
			ReservedVariable._DoesVariableExist.ToString(),
			variableExists
			), "VariableSystem.OnAskForVariableToExist");

	}
	#endregion
}
