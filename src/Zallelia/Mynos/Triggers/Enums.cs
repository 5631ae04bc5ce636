/*
 * Enumerations shared by the trigger model: the statement and condition kinds that the Type
 * properties report, the sources a ConditionValue can name, the integer and string comparison
 * operators, and a list of reserved variable names.
 */
using System;

namespace Zallelia.Mynos.Triggers
{
        #region ReservedVariable
    /// <summary>
    /// XmlSerializer writes enum values by member name, so renaming a member here or in the enums
    /// below breaks loading of stored XML. Inserting or reordering members changes the integer of
    /// every later member for any code that relies on numeric values.
    /// </summary>
    public enum ReservedVariable
    {
        TriggeringEntity,
        CurrentScene,
        MouseClickX,
        MouseClickY,
        PressedKey,
        ReleasedKey,
        ShiftPressed,
        ControlPressed,
        AltPressed,
        ApplePressed,
        WindowsPressed,
        MouseWheelDelta,
        MainCharacter,
        TriggeringActionArea,
        CurrentDialogue,
        CurrentDialogueLayer,
        TriggeringDialogue,
        TriggeringDialogueOption,
        TriggeringHotspot,
        TriggeringFrame,
        TriggeringTimer,
        TriggeringDecision,
        TriggeringBool,
        TriggeringInt,
        TriggeringString,
        TriggeringAnimationEntityID,
        TriggeringAnimationName,
        ItemActive,
        LocalItemClicked,
        LocalItemPicked,
        LocalItemMatchingHotspot,
        LocalItemReached,
        LocalItemToBeUsed,
        ItemToCombine,
        InsideActionArea,
        InventoryOpen,
        MenuOpen,
        UserInteractionEnabled,
        GamePaused,
        GameLoaded,
        CharacterRooted,
        TriggeringMovieEntity,
        TriggeringMovieName,
        AskedVariableExists,
        CurrentLanguage,
        CurrentVoiceLanguage,
        CurrentEntity,
        CurrentItem,
        CurrentVoice,
        CutsceneActive,
        DialogueOpen,
        MainMenuSceneActive
    }
    #endregion
    #region StatementType
    /// <summary>
    /// One member per Statement subclass; each subclass's Type property returns its own member.
    /// </summary>
    [Serializable]
    public enum StatementType
    {
        NoOp,
        If,
        For,
        While,
        ActionBlock
    }
    #endregion
    #region ConditionType
    /// <summary>
    /// Matches the eight Condition subclasses one to one.
    /// </summary>
    [Serializable]
    public enum ConditionType
    {
        True,
        False,
        And,
        Bool,
        Int,
        Not,
        Or,
        String
    }
    #endregion
    #region ConditionValueType
    [Serializable]
    public enum ConditionValueType
    {
        Constant,
        ReservedVariable,
        UserVariable,
        DialogueVariable
    }
    #endregion
    #region ComparisonTypeInt
    /// <summary>
    /// Six operators for ConditionInt, against only two in ComparisonTypeString.
    /// </summary>
    [Serializable]
    public enum ComparisonTypeInt
    {
        Equal,
        NotEqual,
        LessThan,
        LessEqual,
        GreaterThan,
        GreaterEqual
    }
    #endregion
    #region ComparisonTypeString
    [Serializable]
    public enum ComparisonTypeString
    {
        Equal,
        NotEqual
    }
    #endregion
}
