namespace Zallelia.Mynos
{
	/// <summary>
	/// Names of the different events in the game.
	/// </summary>
	public enum MynosEventType
	{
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

		IntVariableValueChanged,
		InventoryShowing,
		IsMoving,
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
		SpeakTextStarted,
		SpeakTextStopped,
		StringVariableValueChanged,
		TimerElapsed,
		TriggerFinished,

		VoiceLanguageChanged
	}
}
