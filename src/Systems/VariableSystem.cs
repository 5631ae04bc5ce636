using System;
using System.Collections;
using Zallelia.Mynos;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;
using UnityEngine;

public partial class VariableSystem : MynosSystem, IVariableTable
{
	#region Attributes ========================================
	private VariableTable variableTable;
	private static readonly System.Random random = new System.Random();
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
		Game.EventManager.RegisterListener(MynosEventType.LocalItemClicked, OnEntityEvent);
		Game.EventManager.RegisterListener(MynosEventType.LocalItemHovered, OnEntityEvent);
		Game.EventManager.RegisterListener(MynosEventType.LocalItemHovered, OnEntityEvent);
		Game.EventManager.RegisterListener(MynosEventType.DoubleLeftMouseClick, OnMouseClick);
		Game.EventManager.RegisterListener(MynosEventType.RightMouseClick, OnMouseClick);
		Game.EventManager.RegisterListener(MynosEventType.LeftMouseClick, OnMouseClick);
		Game.EventManager.RegisterListener(MynosEventType.MiddleMouseClick, OnMouseClick);
		Game.EventManager.RegisterListener(MynosEventType.KeyDown, OnKeyDown);
		Game.EventManager.RegisterListener(MynosEventType.KeyPressed, OnKeyDown);
		Game.EventManager.RegisterListener(MynosEventType.KeyUp, OnKeyUp);
		Game.EventManager.RegisterListener(MynosEventType.MouseWheelUp, OnMouseWheel);
		Game.EventManager.RegisterListener(MynosEventType.MouseWheelDown, OnMouseWheel);
		Game.EventManager.RegisterListener(MynosActionType.SetMainCharacter, OnSetMainCharacter);
		Game.EventManager.RegisterListener(MynosEventType.DestinationReached, OnDestinationReached);
		Game.EventManager.RegisterListener(MynosEventType.ActionAreaEntered, OnActionAreaEntered);
		Game.EventManager.RegisterListener(MynosEventType.ActionAreaLeaved, OnActionAreaLeaved);
		Game.EventManager.RegisterListener(MynosEventType.DialogueStarted, OnDialogueStarted);
		Game.EventManager.RegisterListener(MynosEventType.DialogueEnded, OnDialogueEnded);
		Game.EventManager.RegisterListener(MynosEventType.DialogueLayerChanged, OnDialogueLayerChanged);
		Game.EventManager.RegisterListener(MynosEventType.DialogueOptionActivated, OnDialogueOptionActivated);
		Game.EventManager.RegisterListener(MynosEventType.HotspotClicked, OnHotspotClicked);
		Game.EventManager.RegisterListener(MynosEventType.HotspotClickedSecondary, OnHotspotClicked);
		Game.EventManager.RegisterListener(MynosEventType.HotspotClickedWithItem, OnHotspotClicked);
		Game.EventManager.RegisterListener(MynosEventType.HotspotReached, OnHotspotReached);
		Game.EventManager.RegisterListener(MynosEventType.HotspotReachedSecondary, OnHotspotReached);
		Game.EventManager.RegisterListener(MynosEventType.HotspotReachedWithItem, OnHotspotReached);
		Game.EventManager.RegisterListener(MynosEventType.HotspotHovered, OnHotspotHovered);
		Game.EventManager.RegisterListener(MynosEventType.LocalItemReached, OnLocalItemReached);
		Game.EventManager.RegisterListener(MynosEventType.TimerElapsed, OnTimerElapsed);
		Game.EventManager.RegisterListener(MynosEventType.FollowerHit, OnFollowerHit);
		Game.EventManager.RegisterListener(MynosEventType.DecisionMade, OnDecisionMade);
		Game.EventManager.RegisterListener(MynosEventType.AnimationDone, OnAnimationDone);
		Game.EventManager.RegisterListener(MynosEventType.AnimatedSpriteEnded, OnAnimatedSpriteEnded);
		Game.EventManager.RegisterListener(MynosEventType.AnimationFrameReached, OnAnimationFrameReached);
		Game.EventManager.RegisterListener(MynosActionType.StartNewGame, OnStartNewGame);
		Game.EventManager.RegisterListener(MynosActionType.EnableUserInteraction, OnEnableUserInteraction);
		Game.EventManager.RegisterListener(MynosActionType.DisableUserInteraction, OnDisableUserInteraction);
		Game.EventManager.RegisterListener(MynosActionType.SetBool, OnSetBool);
		Game.EventManager.RegisterListener(MynosActionType.SetBoolByVariable, OnSetBoolByVariable);
		Game.EventManager.RegisterListener(MynosActionType.SetInt, OnSetInt);
		Game.EventManager.RegisterListener(MynosActionType.SetIntByVariable, OnSetIntByVariable);
		Game.EventManager.RegisterListener(MynosActionType.SetString, OnSetString);
		Game.EventManager.RegisterListener(MynosActionType.SetStringByVariable, OnSetStringByVariable);
		Game.EventManager.RegisterListener(MynosActionType.ToggleBool, OnToggleBool);
		Game.EventManager.RegisterListener(MynosActionType.IncrementInt, OnIncrementInt);
		Game.EventManager.RegisterListener(MynosActionType.DecrementInt, OnDecrementInt);
		Game.EventManager.RegisterListener(MynosActionType.SetRandomInt, OnSetRandomInt);
		Game.EventManager.RegisterListener(MynosActionType.AskForVariableToExist, OnAskForVariableToExist);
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
		variableTable.SetStringValue(ReservedVariable.TriggeringBool.ToString(), variableName);
		Game.EventManager.QueueEvent(MynosEventType.BoolVariableValueChanged, new SetBoolActionData() { VariableName = variableName, VariableValue = value });
	}

	public void SetBoolValueByVariable(string variableToSet, string variableToRead)
	{
		var boolVariables = variableTable.GetSerializedBoolVariables();
		if (boolVariables.ContainsKey(variableToRead))
		{
			SetBoolValue(variableToSet, boolVariables.GetValue(variableToRead));
			return;
		}

		var dialogueSystem = Game.GetComponent<DialogueSystem>();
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
		variableTable.SetStringValue(ReservedVariable.TriggeringInt.ToString(), variableName);
		Game.EventManager.QueueEvent(MynosEventType.IntVariableValueChanged, new SetIntActionData() { VariableName = variableName, VariableValue = value });
	}

	public void SetIntValueByVariable(string variableToSet, string variableToRead)
	{
		var intVariables = variableTable.GetSerializedIntVariables();
		if (intVariables != null && intVariables.ContainsKey(variableToRead))
		{
			SetIntValue(variableToSet, intVariables.GetValue(variableToRead));
			return;
		}

		var dialogueSystem = Game.GetComponent<DialogueSystem>();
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
		variableTable.SetStringValue(ReservedVariable.TriggeringString.ToString(), variableName);
		Game.EventManager.QueueEvent(MynosEventType.StringVariableValueChanged, new SetStringActionData() { VariableName = variableName, VariableValue = value });
	}

	public void SetStringValueByVariable(string variableToSet, string variableToRead)
	{
		var stringVariables = variableTable.GetSerializedStringVariables();
		if (stringVariables.ContainsKey(variableToRead))
		{
			SetStringValue(variableToSet, stringVariables.GetValue(variableToRead));
			return;
		}

		var dialogueSystem = Game.GetComponent<DialogueSystem>();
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
		SetIntValue(ReservedVariable.TriggeringEntity.ToString(), (int)e.EventData);
	}

	private void OnMouseClick(MynosEvent e)
	{
		var mouseClickData = (MouseClickData)e.EventData;
		SetIntValue(ReservedVariable.MouseClickX.ToString(), (int)mouseClickData.ScreenPosition.X);
		SetIntValue(ReservedVariable.MouseClickY.ToString(), (int)mouseClickData.ScreenPosition.Y);
	}

	private void OnKeyDown(MynosEvent e)
	{
		var keyCode = (KeyCode)e.EventData;
		switch (keyCode)
		{
			// left shift
			case KeyCode.LeftShift:
			case KeyCode.RightShift:
				SetBoolValue(ReservedVariable.ShiftPressed.ToString(), true);
				break;
			// left control
			case KeyCode.LeftControl:
			case KeyCode.RightControl:
				SetBoolValue(ReservedVariable.ControlPressed.ToString(), true);
				break;
			// left alt
			case KeyCode.LeftAlt:
			case KeyCode.RightAlt:
				SetBoolValue(ReservedVariable.AltPressed.ToString(), true);
				break;
			// command key
			case KeyCode.LeftCommand:
			case KeyCode.RightCommand:
				SetBoolValue(ReservedVariable.ApplePressed.ToString(), true);
				break;
			// windows key
			case KeyCode.LeftWindows:
			case KeyCode.RightWindows:
				SetBoolValue(ReservedVariable.WindowsPressed.ToString(), true);
				break;
			// general key
			default:
				SetStringValue(ReservedVariable.PressedKey.ToString(), e.EventData.ToString());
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
				SetBoolValue(ReservedVariable.ShiftPressed.ToString(), false);
				break;
			// left control
			case KeyCode.LeftControl:
			case KeyCode.RightControl:
				SetBoolValue(ReservedVariable.ControlPressed.ToString(), false);
				break;
			// left alt
			case KeyCode.LeftAlt:
			case KeyCode.RightAlt:
				SetBoolValue(ReservedVariable.AltPressed.ToString(), false);
				break;
			// command key
			case KeyCode.LeftCommand:
			case KeyCode.RightCommand:
				SetBoolValue(ReservedVariable.ApplePressed.ToString(), false);
				break;
			// windows key
			case KeyCode.LeftWindows:
			case KeyCode.RightWindows:
				SetBoolValue(ReservedVariable.WindowsPressed.ToString(), false);
				break;
			// general key
			default:
				SetStringValue(ReservedVariable.PressedKey.ToString(), string.Empty);
				SetStringValue(ReservedVariable.ReleasedKey.ToString(), e.EventData.ToString());
				break;
		}
	}

	private void OnMouseWheel(MynosEvent e)
	{
		SetIntValue(ReservedVariable.MouseWheelDelta.ToString(), (int)e.EventData);
	}

	private void OnSetMainCharacter(MynosEvent e)
	{
		SetIntValue(ReservedVariable.MainCharacter.ToString(), (int)e.EventData);
		Game.EventManager.QueueEvent(MynosEventType.MainCharacterChanged, (int)e.EventData, "VariableSystem.OnSetMainCharacter");
	}

	private void OnDestinationReached(MynosEvent e)
	{
		var intVector3FData = (IntVector3FData)e.EventData;
		SetIntValue(ReservedVariable.TriggeringEntity.ToString(), intVector3FData.Int);
	}

	private void OnActionAreaEntered(MynosEvent e)
	{
		var intIntData = (IntIntData)e.EventData;
		SetIntValue(ReservedVariable.TriggeringActionArea.ToString(), intIntData.FirstInt);
		SetIntValue(ReservedVariable.TriggeringEntity.ToString(), intIntData.SecondInt);
		SetBoolValue(ReservedVariable.InsideActionArea.ToString(), true);
	}

	private void OnActionAreaLeaved(MynosEvent e)
	{
		SetBoolValue(ReservedVariable.InsideActionArea.ToString(), false);
	}

	private void OnDialogueStarted(MynosEvent e)
	{
		var dialogueEventData = (DialogueEventData)e.EventData;
		SetStringValue(ReservedVariable.CurrentDialogue.ToString(), dialogueEventData.DialogueName);
		SetIntValue(ReservedVariable.CurrentDialogueLayer.ToString(), dialogueEventData.DialogueLayer);
	}

	private void OnDialogueEnded(MynosEvent e)
	{
		SetStringValue(ReservedVariable.CurrentDialogue.ToString(), string.Empty);
		SetStringValue(ReservedVariable.TriggeringDialogue.ToString(), (string)e.EventData);
	}

	private void OnDialogueLayerChanged(MynosEvent e)
	{
		var dialogueEventData = (DialogueEventData)e.EventData;
		SetIntValue(ReservedVariable.CurrentDialogueLayer.ToString(), dialogueEventData.DialogueLayer);
	}

	private void OnDialogueOptionActivated(MynosEvent e)
	{
		var dialogueEventData = (DialogueEventData)e.EventData;
		SetIntValue(ReservedVariable.TriggeringDialogueOption.ToString(), dialogueEventData.DialogueOption);
	}

	private void OnHotspotClicked(MynosEvent e)
	{
		SetIntValue(ReservedVariable.TriggeringHotspot.ToString(), (int)e.EventData);
	}

	private void OnHotspotReached(MynosEvent e)
	{
		var intIntData = (IntIntData)e.EventData;
		SetIntValue(ReservedVariable.TriggeringEntity.ToString(), intIntData.FirstInt);
		SetIntValue(ReservedVariable.TriggeringHotspot.ToString(), intIntData.SecondInt);
	}

	private void OnHotspotHovered(MynosEvent e)
	{
		SetIntValue(ReservedVariable.TriggeringHotspot.ToString(), (int)e.EventData);
	}

	private void OnLocalItemReached(MynosEvent e)
	{
		var intIntData = (IntIntData)e.EventData;
		var characterSystem = Game.GetComponent<CharacterSystem>();
		var characterRootedInPlace = characterSystem.CharacterRootedInPlace;
		if (!characterRootedInPlace && Game.EntitySystem.GetEntity(intIntData.SecondInt).GetComponent<LocalItemComponent>().AutomaticRotateOnItemReached)
		{
			// rotate to local item
			var walkToPointActionData = new IntIntVector3FData();
			walkToPointActionData.FirstInt = intIntData.FirstInt;
			var localItemId = intIntData.SecondInt;
			var pointId = Game.EntitySystem.GetEntity(localItemId).GetComponent<LocalItemComponent>().WalkToPoint.EntityId;
			walkToPointActionData.SecondInt = pointId;
			walkToPointActionData.Vector3F = new Vector3F(0, 0, 0);
			Game.EventManager.FireImmediately(MynosActionType.RotateTheSameAsId, walkToPointActionData);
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
		var setIntVariableActionData = (SetStringActionData)e.EventData;
		SetIntValueByVariable(setIntVariableActionData.VariableName, setIntVariableActionData.VariableValue);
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
		SetStringValue(ReservedVariable.TriggeringTimer.ToString(), timerName);
	}

	private void OnFollowerHit(MynosEvent e)
	{
		SetIntValue(ReservedVariable.TriggeringHotspot.ToString(), (int)e.EventData);
	}

	private void OnDecisionMade(MynosEvent e)
	{
		var setIntActionData = (SetIntActionData)e.EventData;
		SetStringValue(ReservedVariable.TriggeringDecision.ToString(), setIntActionData.VariableName);
	}

	private void OnAnimationDone(MynosEvent e)
	{
		var setIntActionData = (SetIntActionData)e.EventData;
		SetIntValue(ReservedVariable.TriggeringAnimationEntityID.ToString(), setIntActionData.VariableValue);
		SetStringValue(ReservedVariable.TriggeringAnimationName.ToString(), setIntActionData.VariableName);
	}

	private void OnAnimatedSpriteEnded(MynosEvent e)
	{
		SetIntValue(ReservedVariable.TriggeringEntity.ToString(), (int)e.EventData);
	}

	private void OnAnimationFrameReached(MynosEvent e)
	{
		var setRandomActionData = (SetRandomIntActionData)e.EventData;
		SetIntValue(ReservedVariable.TriggeringAnimationEntityID.ToString(), setRandomActionData.MaximumValue);
		SetIntValue(ReservedVariable.TriggeringFrame.ToString(), setRandomActionData.MinimumValue);
		SetStringValue(ReservedVariable.TriggeringAnimationName.ToString(), setRandomActionData.VariableName);
	}

	private void OnStartNewGame(MynosEvent e)
	{
		variableTable = new VariableTable();
		InitReservedVariables();
	}

	private void OnEnableUserInteraction(MynosEvent e)
	{
		SetBoolValue(ReservedVariable.UserInteractionEnabled.ToString(), true);
	}

	private void OnDisableUserInteraction(MynosEvent e)
	{
		SetBoolValue(ReservedVariable.UserInteractionEnabled.ToString(), false);
	}

	private void OnSetRandomInt(MynosEvent e)
	{
		var setRandomActionData = (SetRandomIntActionData)e.EventData;
		if (setRandomActionData.MinimumValue > setRandomActionData.MaximumValue)
		{
			// swap values
			int valueTemp = setRandomActionData.MinimumValue;
			setRandomActionData.MinimumValue = setRandomActionData.MaximumValue;
			setRandomActionData.MaximumValue = valueTemp;
		}
		var randomValue = (int)Mathf.Round(random.Next(setRandomActionData.MinimumValue, setRandomActionData.MaximumValue + 1));
		SetIntValue(setRandomActionData.VariableName, randomValue);
	}

	private void OnAskForVariableToExist(MynosEvent e)
	{
		var variableName = e.EventData as string;
		var variableExists = variableTable.BoolVariableDictionary.ContainsKey(variableName) ||
							 variableTable.IntVariableDictionary.ContainsKey(variableName) ||
							 variableTable.StringVariableDictionary.ContainsKey(variableName);
		Game.EventManager.FireImmediately(MynosActionType.SetBool, new SetBoolActionData(
			ReservedVariable.AskedVariableExists.ToString(),
			variableExists
			), "VariableSystem.OnAskForVariableToExist");

	}
	#endregion
}
