/*
 * Writes the starting value of each reserved variable straight into variableTable, in the type its
 * readers ask for. Flags start false except UserInteractionEnabled, ids start at -1, counters and
 * coordinates at 0, texts empty, and the two item slots at "None".
 */
using Zallelia.Mynos.Triggers;

/// <summary>
/// Gives each reserved variable its initial value, typed as its users read it.
/// </summary>
public partial class VariableSystem
{
	/// <summary>
	/// Uses set rather than add, so calling it again resets these variables to their start values
	/// instead of failing on names that already exist.
	/// </summary>
	private void InitReservedVariables()
	{
		foreach (ReservedVariable v in new[] { ReservedVariable.ShiftPressed, ReservedVariable.ControlPressed, ReservedVariable.AltPressed,
			ReservedVariable.ApplePressed, ReservedVariable.WindowsPressed, ReservedVariable.InsideActionArea, ReservedVariable.InventoryOpen,
			ReservedVariable.MenuOpen, ReservedVariable.GamePaused, ReservedVariable.GameLoaded, ReservedVariable.CharacterRooted,
			ReservedVariable.AskedVariableExists, ReservedVariable.CutsceneActive, ReservedVariable.DialogueOpen, ReservedVariable.MainMenuSceneActive })
		{
			variableTable.SetBoolValue(v.ToString(), false);
		}
		// User interaction is the only flag that starts true.
		variableTable.SetBoolValue(ReservedVariable.UserInteractionEnabled.ToString(), true);

		// ids of entities, hotspots, items and options: -1 is none
		foreach (ReservedVariable v in new[] { ReservedVariable.TriggeringEntity, ReservedVariable.MainCharacter, ReservedVariable.TriggeringActionArea,
			ReservedVariable.TriggeringDialogueOption, ReservedVariable.TriggeringHotspot, ReservedVariable.TriggeringAnimationEntityID,
			ReservedVariable.LocalItemClicked, ReservedVariable.LocalItemPicked, ReservedVariable.LocalItemMatchingHotspot,
			ReservedVariable.LocalItemReached, ReservedVariable.LocalItemToBeUsed, ReservedVariable.TriggeringMovieEntity,
			ReservedVariable.CurrentEntity, ReservedVariable.CurrentItem, ReservedVariable.CurrentVoice })
		{
			variableTable.SetIntValue(v.ToString(), -1);
		}
		foreach (ReservedVariable v in new[] { ReservedVariable.MouseClickX, ReservedVariable.MouseClickY, ReservedVariable.MouseWheelDelta,
			ReservedVariable.CurrentDialogueLayer, ReservedVariable.TriggeringFrame })
		{
			// Mouse coordinates, wheel delta, dialogue layer and frame start at 0 rather than -1.
			variableTable.SetIntValue(v.ToString(), 0);
		}

		foreach (ReservedVariable v in new[] { ReservedVariable.CurrentScene, ReservedVariable.PressedKey, ReservedVariable.ReleasedKey,
			ReservedVariable.CurrentDialogue, ReservedVariable.TriggeringDialogue, ReservedVariable.TriggeringTimer, ReservedVariable.TriggeringDecision,
			ReservedVariable.TriggeringBool, ReservedVariable.TriggeringInt, ReservedVariable.TriggeringString, ReservedVariable.TriggeringAnimationName,
			ReservedVariable.TriggeringMovieName, ReservedVariable.CurrentLanguage, ReservedVariable.CurrentVoiceLanguage })
		{
			// Texts start empty, which is also what VariableTable returns for a string name it
			// does not hold.
			variableTable.SetStringValue(v.ToString(), string.Empty);
		}
		// "None" rather than empty marks that no item is active and none is waiting to combine.
		// InventorySystem writes the same value when the active item is reset.
		variableTable.SetStringValue(ReservedVariable.ItemActive.ToString(), "None");
		variableTable.SetStringValue(ReservedVariable.ItemToCombine.ToString(), "None");
	}
}
