/*
 * Turns a MynosEventType value into a fixed tooltip text through the extension method GetTooltip,
 * so a caller can write eventType.GetTooltip(). The method is one switch with no state and no side
 * effects. Each listed value returns its own string literal. Any value without a case, including
 * an integer cast to the enum that names no member, gets the default text. Longer texts are split
 * into paragraphs with \n\n, and many of them point to the named variables that carry the event's
 * data, such as Triggering Entity or Triggering Hotspot.
 */
namespace Zallelia.Mynos
{
    /// <summary>
    /// Static and non-generic because C# only allows extension methods in such a class; it holds no
    /// fields, so its results depend on nothing but the argument.
    /// </summary>
    public static class MynosEventTypeExtensions
    {
        /// <summary>
        /// Never returns null, since every branch, the default included, returns a literal.
        /// Literals are interned, so repeated calls for the same value return the same string
        /// instance and allocate nothing, which keeps calls per frame or per list row cheap.
        /// </summary>
        public static string GetTooltip(this MynosEventType e)
        {
            // A new MynosEventType member compiles fine without a case here and then shows the
            // default text, so each added event needs its own case to get a real tooltip. Case
            // labels on an enum must be distinct, so the order of the cases does not affect which
            // text is returned.
            switch (e)
            {
                // Names two variables, one for the area and one for the entity. The matching leave
                // case below names neither, so its tooltip gives the reader no pointer to the area
                // or the entity.
                case MynosEventType.ActionAreaEntered:
                    {
                        return "Entity has entered an action area.\n\nRefer to the Triggering Action Area variable to access the action area that has been entered.\n\nRefer to the Triggering Entity variable to access the entity that has entered the action area.";
                    }

                case MynosEventType.ActionAreaLeaved:
                    {
                        return "Entity has leaved an action area.";
                    }

                // Unlike most texts, the two variable lines here are separated by a single \n
                // rather than a blank line, and the string itself ends in a newline.
                case MynosEventType.AnimationDone:
                    {
                        return "A single animation was successfully played.\n\nRefer to the Triggering Animation Entity ID Variable to access the entity ID, which played the animation.\nRefer to the Triggering Animation Name Variable to access the name of the animation.\n";
                    }

                // First of three variable-change texts, with the int and string cases further
                // down; they differ only in the type word, and none names the variable that
                // changed.
                case MynosEventType.BoolVariableValueChanged:
                    {
                        return "Value of a Mynos bool variable has changed.";
                    }

                // Paired with the deactivated case next; neither text names a variable for the
                // entity or the component involved.
                case MynosEventType.ComponentActivated:
                    {
                        return "A component of an entity was activated.";
                    }

                case MynosEventType.ComponentDeactivated:
                    {
                        return "A component of an entity was deactivated.";
                    }

                case MynosEventType.CharacterMovementSpeedChanged:
                    {
                        return "The movement speed (running or walking) of characters has been changed.";
                    }

                // The text gives the event's purpose: after a scene change, whether the character
                // switched is otherwise unknown, and this event reports it.
                case MynosEventType.CharacterSwitched:
                    {
                        return "The characters switched. Currently only in use with Alcatraz. This event is used because after a scene changed, you never know if the character switched or not. You do with this event.";
                    }

                // Despite the name, the text says this one event covers both enabling and
                // disabling.
                case MynosEventType.CharacterSwitchEnabled:
                    {
                        return "The characterswitch feature was enabled or disabled";
                    }

                case MynosEventType.CreditsStarted:
                    {
                        return "The credits have been started and are now shown to the user.";
                    }

                case MynosEventType.CreditsStopped:
                    {
                        return "The credits have been stopped and are now invisible.";
                    }

                // Per this text, Triggering Decision holds the decision's name, not an index.
                case MynosEventType.DecisionMade:
                    {
                        return "Player has made a meaningful decision.\n\nRefer to the Triggering Decision variable to access the name of the decision made.";
                    }

                // Tells the reader that arriving at a hotspot raises HotspotReached as well as
                // this event, so a handler for both may see the same arrival twice.
                case MynosEventType.DestinationReached:
                    {
                        return "Entity has finished moving along the nav mesh and reached its destination. If the entity has been on its way to a hotspot, a Hotspot Reached event has been fired as well.\n\nRefer to the Triggering Entity variable to access the entity that has reached its destination.";
                    }

                // Ended refers to Triggering Dialogue, while DialogueStarted below refers to
                // Current Dialogue; both are said to hold the dialogue's name.
                case MynosEventType.DialogueEnded:
                    {
                        return "Current dialogue has ended.\n\nRefer to the Triggering Dialogue variable to access the name of the dialogue that has ended.";
                    }

                // This case and the option case below both report an index rather than a name,
                // unlike the dialogue start and end texts.
                case MynosEventType.DialogueLayerChanged:
                    {
                        return "Layer of the current dialogue has changed.\n\nRefer to the Current Dialogue Layer variable to access the index of the current dialogue layer.";
                    }

                case MynosEventType.DialogueOptionActivated:
                    {
                        return "Dialogue option has been activated.\n\nRefer to the Triggering Dialogue Option variable to access the index of the dialogue option that has been activated.";
                    }

                case MynosEventType.DialogueOptionDisabled:
                    {
                        return "A dialogue option has been disabled. The user may not choose it anymore.";
                    }

                case MynosEventType.DialogueOptionEnabled:
                    {
                        return "A dialogue option has been enabled. The user may now choose it.";
                    }

                // One event covers both showing and hiding the options, and the text names no
                // variable that tells which of the two happened.
                case MynosEventType.DialogueShowing:
                    {
                        return "The dialogue options are either shown or hidden.";
                    }

                case MynosEventType.DialogueStarted:
                    {
                        return "Dialogue has started.\n\nRefer to the Current Dialogue variable to access the name of the dialogue that has started.";
                    }

                case MynosEventType.DialogueVariableChanged:
                    {
                        return "A dialogue variable has changed its value.";
                    }

                // The 0.5 second window is only stated in the text. This method measures nothing,
                // so the string has to be kept in step with the interval the click detection
                // actually uses.
                case MynosEventType.DoubleLeftMouseClick:
                    {
                        return "Left mouse button has been pressed twice within 0.5 seconds.\n\nRefer to the Mouse Click X and Mouse Click Y variables to access the position on the screen the user clicked at.";
                    }

                // Per the text, this fires once per scene, and a later visit to the same scene
                // raises no second event.
                case MynosEventType.EnteredSceneFirstTime:
                    {
                        return "The scene was loaded and entered for the first time. If the scene is visited again, this event will not be thrown.";
                    }

                // This case and the deactivated case both point to Triggering Entity for the
                // entity concerned.
                case MynosEventType.EntityActivated:
                    {
                        return "Entity has been activated.\n\nRefer to the Triggering Entity variable to access the entity that been activated.";
                    }

                case MynosEventType.EntityDeactivated:
                    {
                        return "Entity has been deactivated.\n\nRefer to the Triggering Entity variable to access the entity that been deactivated.";
                    }

                // The wording places this event before removal, so the entity and its components
                // are still present while handlers read Triggering Entity.
                case MynosEventType.EntityDestroyed:
                    {
                        return "Entity is about to have all of its components removed and then be destroyed.\n\nRefer to the Triggering Entity variable to access the entity that is about to be destroyed.";
                    }

                case MynosEventType.FadeInEnd:
                    {
                        return "FadeIn has finished.";
                    }

                case MynosEventType.FadeOutEnd:
                    {
                        return "FadeOut has finished.";
                    }

                // Here Triggering Hotspot is described as holding the hotspot's id.
                case MynosEventType.FollowerHit:
                    {
                        return "Player has follower on his or her mouse cursor and has hovered a hotspot.\n\nRefer to the Triggering Hotspot variable to access the id of the hovered hotspot.";
                    }

                // States that only VariableSystem and TriggerSystem may be used during this phase
                // and that they send no events while it lasts.
                case MynosEventType.GameInitializing:
                    {
                        return "The game is currently initializing.\n\nOnly VariableSystem and TriggerSystem are usable and will send no events. during initialization.";
                    }

                // Paired with GameResumed. The pause text says processing is about to stop, and
                // the resume text says events that occurred during the pause are processed before
                // updates continue.
                case MynosEventType.GamePaused:
                    {
                        return "Game has been paused and is about to stop processing events and updating game systems.";
                    }

                case MynosEventType.GameResumed:
                    {
                        return "All events that occured during the pause have been processed and game has been resumed, continuing to process events and update game systems.";
                    }

                case MynosEventType.GameSaved:
                    {
                        return "The game was saved.";
                    }

                case MynosEventType.GameStarted:
                    {
                        return "Game has been started.";
                    }

                case MynosEventType.HasStopped:
                    {
                        return "Entity has stopped.";
                    }

                // First of three click variants: a primary click, a right click under the
                // two-click system, and a click with an active item. The three Reached cases below
                // mirror them, and the secondary click text and the item reach text point to the
                // reserved variable ItemActive for the item in hand.
                case MynosEventType.HotspotClicked:
                    {
                        return "Hotspot has been clicked by the player and the current main character has been sent to that hotspot.\n\nRefer to the Triggering Hotspot variable to access the hotspot that has been clicked.";
                    }

                case MynosEventType.HotspotClickedSecondary:
                    {
                        return "A hotspot has been clicked with the right mouse button while the two-click-system is active.\n\nRefer to the Triggering Hotspot variable to access the hotspot that has been clicked.\n\nRefer to the reserved variable 'ItemActive' to know which item was active.";
                    }

                case MynosEventType.HotspotClickedWithItem:
                    {
                        return "A hotspot has been clicked while an item was active. This means the item should be used with the hotspot.";
                    }

                case MynosEventType.HotspotHovered:
                    {
                        return "Player has hovered a hotspot with the mouse.";
                    }

                // The three Reached texts share the Triggering Entity and Triggering Hotspot
                // paragraphs and differ only in the kind of click that led to the walk.
                case MynosEventType.HotspotReached:
                    {
                        return "Entity has finished moving along the nav mesh and reached a hotspot.\n\nRefer to the Triggering Entity variable to access the entity that has reached the hotspot.\n\nRefer to the Triggering Hotspot variable to access the hotspot that has been reached.";
                    }

                case MynosEventType.HotspotReachedSecondary:
                    {
                        return "Entity has finished moving along the nav mesh and reached a hotspot after a secondary action click.\n\nRefer to the Triggering Entity variable to access the entity that has reached the hotspot.\n\nRefer to the Triggering Hotspot variable to access the hotspot that has been reached.";
                    }

                case MynosEventType.HotspotReachedWithItem:
                    {
                        return "Entity has finished moving along the nav mesh and reached a hotspot after a click with active item.\n\nRefer to the Triggering Entity variable to access the entity that has reached the hotspot.\n\nRefer to the Triggering Hotspot variable to access the hotspot that has been reached.Refer to the reserved variable 'ItemActive' to know which item was active.";
                    }

                case MynosEventType.IntVariableValueChanged:
                    {
                        return "Value of a Mynos int variable has changed.";
                    }

                // Forms a pair with HasStopped around an entity's movement; neither text names a
                // variable for the entity.
                case MynosEventType.IsMoving:
                    {
                        return "Entity has started moving.";
                    }

                // Uses two reserved variables: ItemActive for the item on the mouse, and
                // ItemToCombine for the item it is combined with.
                case MynosEventType.ItemCombined:
                    {
                        return "The player tried to combine two items.\n\nCheck the reserved variable 'ItemActive' to get the item currently combined with the mouse.\n\nCheck the reserved variable 'ItemToCombine' to get the item to combine the active item with.";
                    }

                // KeyDown fires once when a key goes down, KeyPressed every frame it stays down,
                // and KeyUp on release. All three share the modifier variables, but KeyUp reads
                // Released Key instead of Pressed Key.
                case MynosEventType.KeyDown:
                    {
                        return "Player has started pressing a keyboard key.\n\nRefer to the Pressed Key variable to access the key that has been pressed.\n\nRefer to the Shift Pressed, Control Pressed, Alt Pressed, Apple Pressed and Windows Pressed variables to check for key combinations.";
                    }

                case MynosEventType.KeyPressed:
                    {
                        return "Fired every frame the player is pressing a keyboard key.\n\nRefer to the Pressed Key variable to access the key that has been pressed.\n\nRefer to the Shift Pressed, Control Pressed, Alt Pressed, Apple Pressed and Windows Pressed variables to check for key combinations.";
                    }

                case MynosEventType.KeyUp:
                    {
                        return "Player has released a keyboard key.\n\nRefer to the Released Key variable to access the key that has been released.\n\nRefer to the Shift Pressed, Control Pressed, Alt Pressed, Apple Pressed and Windows Pressed variables to check for key combinations.";
                    }

                case MynosEventType.LanguageChanged:
                    {
                        return "The currently used language has changed.";
                    }

                // All mouse click texts share the Mouse Click X and Mouse Click Y variables for
                // the screen position, and only the left click text says the main character is
                // sent to the clicked spot.
                case MynosEventType.LeftMouseClick:
                    {
                        return "Left mouse button has been pressed and the current main character has been sent to the clicked position or hotspot.\n\nRefer to the Mouse Click X and Mouse Click Y variables to access the position on the screen the user clicked at.";
                    }

                case MynosEventType.MainCharacterChanged:
                    {
                        return "Character that is controlled by the player has been changed.\n\nRefer to the Main Character variable to access the new character controlled by the player.";
                    }

                case MynosEventType.MiddleMouseClick:
                    {
                        return "Middle mouse button has been pressed.\n\nRefer to the Mouse Click X and Mouse Click Y variables to access the position on the screen the user clicked at.";
                    }

                // The delta is stated to be always positive, so the direction comes only from
                // which of the two wheel events fired, not from the sign of Mouse Wheel Delta.
                case MynosEventType.MouseWheelDown:
                    {
                        return "Mouse wheel has been rolled down.\n\nRefer to the Mouse Wheel Delta variable to access the delta of the mouse wheel position compared to the last frame. Mouse Wheel Delta is always positive.";
                    }

                case MynosEventType.MouseWheelUp:
                    {
                        return "Mouse wheel has been rolled up.\n\nRefer to the Mouse Wheel Delta variable to access the delta of the mouse wheel position compared to the last frame. Mouse Wheel Delta is always positive.";
                    }

                case MynosEventType.MovieStarted:
                    {
                        return "Full-screen movie has started playing.";
                    }

                // One stop event covers both skipping and finishing, so the text gives no way to
                // tell them apart.
                case MynosEventType.MovieStopped:
                    {
                        return "Full-screen movie has been skipped or finished.";
                    }

                case MynosEventType.NewGameStarted:
                    {
                        return "A new game has just started.";
                    }

                case MynosEventType.ObstacleDetected:
                    {
                        return "An obstacle has been detected in front of a NavMeshAgent.";
                    }

                case MynosEventType.RightMouseClick:
                    {
                        return "Right mouse button has been pressed.\n\nRefer to the Mouse Click X and Mouse Click Y variables to access the position on the screen the user clicked at.";
                    }

                case MynosEventType.RotateToFinished:
                    {
                        return "Entity has rotateto finished.";
                    }

                case MynosEventType.SavegameDeleted:
                    {
                        return "A savegame was successfully deleted.";
                    }

                case MynosEventType.SavegameLoaded:
                    {
                        return "A savegame was loaded.";
                    }

                // Loaded refers to the next scene's assets, while the released case below refers
                // to the previous scene's assets.
                case MynosEventType.SceneAssetsLoaded:
                    {
                        return "The Assets for the next scene to come have been successfully loaded.";
                    }

                case MynosEventType.SceneAssetsReleased:
                    {
                        return "The assets used in the last loaded scene have been released to keep as much memory free as possible.";
                    }

                // Reports the new scene's name through Current Scene. SceneChangeApplied below is
                // described as a later event, raised after the systems and the triggers without
                // delay have applied their scene-change actions.
                case MynosEventType.SceneChanged:
                    {
                        return "New level has been loaded.\n\nRefer to the Current Scene variable to access the name of new level.";
                    }

                case MynosEventType.SceneChangeApplied:
                    {
                        return "The Scene change actions of the systems and triggers without delay has been applied. This is a kinf of late scene changed event.";
                    }

                case MynosEventType.SceneEnded:
                    {
                        return "Scene has finished.";
                    }

                case MynosEventType.SceneHistoryApplied:
                    {
                        return "The scene history has been applied.";
                    }

                case MynosEventType.ScreenshotDeleted:
                    {
                        return "A screenshot has been deleted successfully.";
                    }

                // This literal ends with two newlines after its only sentence, so the tooltip ends
                // with a blank line.
                case MynosEventType.ScreenshotTaken:
                    {
                        return "Screenshot has been written to disk.\n\n";
                    }

                case MynosEventType.SpeakTextStarted:
                    {
                        return "SpeakText has started playing.";
                    }

                case MynosEventType.SpeakTextStopped:
                    {
                        return "SpeakText has finished playing.";
                    }

                case MynosEventType.StringVariableValueChanged:
                    {
                        return "Value of a Mynos string variable has changed.";
                    }

                // Triggering Timer holds the timer's name.
                case MynosEventType.TimerElapsed:
                    {
                        return "Timer has elapsed.\n\nRefer to the Triggering Timer variable to access the name of the elapsed timer.";
                    }

                // Per this text, the event also waits for delays inside the trigger, not just for
                // the actions to start.
                case MynosEventType.TriggerFinished:
                    {
                        return "A trigger has finished it's execution. This means every action inside has finished (delays included).";
                    }

                case MynosEventType.VoiceLanguageChanged:
                    {
                        return "The language used with voice acting has been changed.";
                    }

                // Catches every value without a case, including integers cast to MynosEventType
                // that match no member, so the method never throws for an unknown value.
                default:
                    {
                        return "No tooltip available yet.";
                    }
            }
        }
    }
}
