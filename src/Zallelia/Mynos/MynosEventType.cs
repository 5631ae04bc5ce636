/*
 * Lists the names of game events as an enum, grouped roughly by first letter with blank lines
 * between groups. Member values are implicit, so each name's integer follows its position in the
 * list. Inserting a member in the middle shifts the number of every later member, which matters
 * wherever these values are stored or compared as integers.
 */
namespace Zallelia.Mynos
{
	/// <summary>
	/// Names of the different events in the game.
	/// </summary>
	public enum MynosEventType
	{
		/// <summary>
		/// ActionAreaEntered is the first member and so has the value 0.
		/// </summary>
		ActionAreaEntered,
		ActionAreaLeaved,
		AnimatedSpriteEnded,
		AnimationDone,
		AnimationFrameReached,
		BoolVariableValueChanged,

		ComponentActivated,
		ComponentDeactivated,
		CharacterMovementSpeedChanged,
		CharacterSwitched,
		CharacterSwitchEnabled,

		CreditsStarted,
		CreditsStopped,

		DecisionMade,
		DestinationForEntityReached,
		DestinationReached,

		DialogueEnded,
		DialogueLayerChanged,
		DialogueOptionActivated,
		DialogueOptionDisabled,
		DialogueOptionEnabled,
		DialogueShowing,
		DialogueStarted,
		DialogueVariableChanged,
		DoubleLeftMouseClick,

		EnteredSceneFirstTime,
		EntityActivated,
		EntityDeactivated,
		EntityDestroyed,

		FadeInEnd,
		FadeOutEnd,
		FloatVariableValueChanged,
		FollowerHit,

		GameInitializing,
		GamePaused,
		GameResumed,
		GameSaved,
		GameStarted,

		HasStopped,
		HotspotClicked,
		HotspotClickedSecondary,
		HotspotClickedWithItem,
		HotspotClickedWithLocalItem,
		HotspotHovered,
		HotspotReached,
		HotspotReachedSecondary,
		HotspotReachedWithItem,
		HotspotReachedWithLocalItem,

		InteractionInfoUpdated,
		IntVariableValueChanged,
		InventoryShowing,
		IsMoving,
		ItemAdded,
		ItemCombined,

		KeyDown,
		KeyPressed,
		KeyUp,

		LanguageChanged,
		LeftMouseClick,
		LocalItemHovered,
		LocalItemClicked,
		LocalItemReached,
		LocalItemPickedUp,

		MainCharacterChanged,
		MenuShowing,
		MiddleMouseClick,
		MouseWheelDown,
		MouseWheelUp,
		MovieStarted,
		MovieStopped,

		NewGameStarted,
		ObstacleDetected,

		/// <summary>
		/// PuzzleCompleted through RotateToFinished share one group although they begin with
		/// different letters.
		/// </summary>
		PuzzleCompleted,
		QuestProgressChanged,
		RightMouseClick,
		RotateToFinished,

		SavegameDeleted,
		SavegameLoaded,
		SceneAssetsLoaded,
		SceneAssetsReleased,
		SceneChanged,
		SceneChangeApplied,
		SceneEnded,
		SceneHistoryApplied,
		ScreenshotDeleted,
		ScreenshotTaken,
		ScrollDialogueDown,
		ScrollDialogueUp,
		SpeakTextStarted,
		SpeakTextStopped,
		StringVariableValueChanged,
		TimerElapsed,
		TriggerFinished,

		/// <summary>
		/// VoiceLanguageChanged is last, so adding new events after it keeps all existing values
		/// unchanged.
		/// </summary>
		VoiceLanguageChanged
	}
}
