/*
 * Maps each action type to the help text shown as its tooltip. A single switch returns one literal
 * per case and falls back to a fixed placeholder for any value without a case. No state is kept,
 * and each call depends only on the enum value passed in. Most texts are verbatim literals, so the
 * line breaks and blank lines inside them are part of the returned string. Those breaks are what
 * split a tooltip into paragraphs.
 */
namespace Zallelia.Mynos {
	public static class MynosActionTypeExtensions {
		/// <summary>
		/// Written as an extension method, so callers use action.GetTooltip(). The argument is an
		/// enum value and cannot be null, so every call returns a non-null string.
		/// </summary>
		public static string GetTooltip(this MynosActionType action) {

			// No two labels share a body, and every case ends in its own return. Tooltips with the
			// same wording, such as the volume setters or the speak actions, are therefore
			// separate copies that must each be edited by hand.
			switch (action) {
				// Mirrors the DeactivateComponent text apart from the verb. Both state that a
				// missing component is an error.
				case MynosActionType.ActivateComponent:
					return @"Activate a component inside the GameObject with the given ID. If the component may not be found, an error is thrown.";
				
				// Inside a verbatim literal the empty line is returned as two line breaks, which
				// sets the event note apart as its own paragraph. The exact newline characters are
				// those of this source file.
				case MynosActionType.ActivateDialogueOption:
					return @"Activates the specified dialogue option of the current dialogue and dialogue layer.

Fires a Dialogue Option Activated event after.";
				
				// Counterpart of DeactivateEntity. Each text says its event fires only when the
				// active state actually changes.
				case MynosActionType.ActivateEntity:
					return @"Activates the entity with the specified id.

If the entity hasn't been already active, fires an Entity Activated event.";
				
				// Takes a boolean, unlike ShowSnoopKeys and HideSnoopKeys, which show or hide the
				// keys without a flag.
				case MynosActionType.ActivateSnoopKeys:
					return @"Activate (true) or deactivate (false) the snoop key feature.";
				
				// Paired with ClearAchievements, which empties what this one adds.
				case MynosActionType.AddAchievement:
					return @"The player achieved something, so we let him know. Needs teh name of the achievement as a string.";
				
				// AddItem and RemoveItem both say that with several inventories the current main
				// character's inventory is used. Keep the two texts in step.
				case MynosActionType.AddItem:
					return @"Adds an item to the inventory. If multiple inventories are activated, the item goes to the inventory of the currect main character.";
				
				case MynosActionType.AddObjective:
					return @"Add an object to the currently active objectives.";
				
				// Describes the full timer life cycle in one tooltip. StopTimer's text covers
				// removal by the same name.
				case MynosActionType.AddTimer:
					return @"Adds and starts a new timer with the specified name. Timers elapse after a fixed or random duration. The random duration is changed after each timer iteration. Non-periodic timers are removed after a fixed amount of iterations, whereas periodic timers infinitely repeat.

Fires a Timer Elapsed event whenever a timer expires.";
				
				// The reserved variable name AskedVariableExists is plain text here and has no
				// link to wherever that name is defined, so renaming it elsewhere leaves this
				// tooltip unchanged.
				case MynosActionType.AskForVariableToExist:
					return @"Ask if a variable exists, the answer is written into the reserved variable AskedVariableExists.";
				
				// The id rule here (a character's first attach point versus a direct attach point)
				// is repeated from the other side in the RemoveAttachedItems text.
				case MynosActionType.AttachItemToEntity:
					return @"Attaches an item (GameObject) to an ItemAttachPointComponent. You may choose a character or an AttachItemPointComponent directly.

If you choose a character, the first found ItemAttachPointComponent inside will be chosen.";
				
				// BeginCutscene, EndCutscene and SkipCutscene describe one mechanism.
				// SkipCutscene's text depends on the End Cutscene marker named here.
				case MynosActionType.BeginCutscene:
					return @"Marks the beginning of a skippable cutscene.";
				
				// Per this text, an index equal to or above the layer count ends the dialogue, and
				// the event fires only for a valid layer id.
				case MynosActionType.ChangeDialogueLayer:
					return @"Changes the layer of the current dialogue. If the specified layer index exceeds the layer count of the current dialogue, the dialogue ends.

Fires a Dialogue Layer Changed event if the layer id was valid.";
				
				case MynosActionType.ChangeScene:
					return @"Loads the specified scene.

Fires a Scene Changed event as soon as the scene has been loaded.";
				
				case MynosActionType.ClearAchievements:
					return @"Clear the achievements the player has achieved yet.";
				
				// One of three related texts: SetIdleAnimation sets a special idle,
				// PlayAnimationIdle picks between special and default, and this case reverts to
				// the default.
				case MynosActionType.ClearIdleAnimation:
					return @"If a special idle was set for a character, it will be undone and the default idle will be used again for this character..";
				
				case MynosActionType.ClearInventory:
					return @"Clear an inventory by removing every attached item.";

				// Counterpart of SetTalkAnimation, whose text refers back to this action by its
				// enum name.
				case MynosActionType.ClearTalkAnimation:
					return @"If a special talk animation was set for the given character, this will be set back to the default talk animation.";

				// The Clear/Set pairs for walk animation and walk sound follow the same pattern as
				// the idle and talk pairs.
				case MynosActionType.ClearWalkAnimation:
					return @"Clear any special walk-animation for the given character and set it back to the default-walk.";

				case MynosActionType.ClearWalkSound:
					return @"Clear any special walk-sound for the given character and set it back to the default-sound.";

				// Per the text, copying leaves the source inventory intact, in contrast to a move.
				case MynosActionType.CopyInventory:
					return @"Copy the items of one inventory to another. The items already stored stay in both inventories.";

				// Shares its looping and speed sentences word for word with PlayAnimation. For
				// example, a speed of 2.0 plays a 3 second clip in 1.5 seconds.
				case MynosActionType.CrossFadeAnimation:
					return @"Makes the entity with the specified id fade in the animation with the passed name over a period of time, fading other animations out. If the animation is not set to be looping it will be stopped and rewinded after playing. You may have the animation play with a different speed; a speed of 2.0 means the animation is played twice as fast.";
				
				case MynosActionType.DeactivateComponent:
					return @"Deactivate a component inside the GameObject with the given ID. If the component may not be found, an error is thrown.";
				
				case MynosActionType.DeactivateEntity:
					return @"Deactivates the entity with the specified id.

If the entity has been active, fires an Entity Deactivated event.";
				
				// Paired with IncrementInt. Both change an int variable by exactly one.
				case MynosActionType.DecrementInt:
					return @"Lowers the value of a given integer variable by one.";
				
				// The second paragraph says the event fires only when something was actually
				// deleted, not merely when the action ran.
				case MynosActionType.DeleteSavegame:
					return @"Deletes the files belonging to a savegame.

The savegame must be existant to be deleted. If somethingt was successfully deleted, an event of type SavegameDeleted is thrown.";
				
				// Three paragraphs separated by blank lines. The file extension note refers to the
				// same .png screenshots written by TakeScreenshot and TakeScreenshotByDate.
				case MynosActionType.DeleteScreenshot:
					return @"Deletes the screenshot at the given path.

If only a name is given, the screenshot will be deleted from the default folder.

Works with and without file extension (.png).";
				
				// Unlike most event tooltips, the event is named in the first paragraph because it
				// fires before destruction, not after.
				case MynosActionType.DestroyEntity:
					return @"Fires an Entity Destroyed event in order to allow all interested parties to react before the object is actually destroyed.

Removes all components and destroys the entity after.";
				
				case MynosActionType.DisableDialogueOption:
					return @"Disables the specified dialogue option, preventing the player from activating it.";
				
				// Paired with EnableUserInteraction. One hides the cursor and the other shows it
				// again.
				case MynosActionType.DisableUserInteraction:
					return @"Disables user mouse interaction and hides the mouse cursor.";
				
				case MynosActionType.DisplaySubtitles:
					return @"Dis- or enables the display of subtitles.";
				
				case MynosActionType.EnableCharacterSwitch:
					return @"Enable or disable the character switch feature.";
				
				case MynosActionType.EnableDialogueOption:
					return @"Enables the specified dialogue option, allowing the player to activate it.";
				
				// The only tooltip that gives a performance reason for turning an event off.
				case MynosActionType.EnableKeyPressedEvent:
					return @"The event KeyPressed is thrown very frequently, causing performance issues. To solve this, it may be deactivated.";
				
				case MynosActionType.EnableRunningMovement:
					return @"Enable or disable the running feature if the character has to walk over a longer distance.";
				
				case MynosActionType.EnableUserInteraction:
					return @"Enables user interaction again, showing the mouse cursor.";
				
				case MynosActionType.EndCurrentDialogue:
					return @"Ends the current dialogue.

Fires a Dialogue Ended event after.";
				
				case MynosActionType.EndCutscene:
					return @"Marks the end of a skippable cutscene.";
				
				// FadeIn and FadeOut both say a time of zero means the default time, which
				// SetFadeTime changes.
				case MynosActionType.FadeIn:
					return @"Fading texture out screen in given time or by zero sets default time.

Fires a Fade-In-Ending event after.";
				
				case MynosActionType.FadeOut:
					return @"Fading texture in screen in given time or by zero sets default time.

Fires a Fade-Out-Ending event after.";
				
				// Needs the sound to be in a Resource folder, the same requirement stated by every
				// sound-playing tooltip below.
				case MynosActionType.FadeOutSound:
					return @"Fades out a sound in given time.

The sound has to be placed in a Resource folder within the project.";
				
				// Same wording as Play2DSound except that a fade time replaces the volume.
				case MynosActionType.FadePlay2DSound:
					return @"Plays (or loops) the passed sound at the specified fade time. Sound volume is adjusted by the player prefs of the specified sound type.

The sound has to be placed in a Resource folder within the project and to have the 2D Sound flag set.";
				
				// FadePlaySoundAtEntity and FadePlaySoundAtPosition mirror PlaySoundAtEntity and
				// PlaySoundAtPosition, with fade time in place of volume.
				case MynosActionType.FadePlaySoundAtEntity:
					return @"Plays (or loops) the passed sound at the specified fade time. The sound will be played at the position of the passed entity - sound volume is adjusted by the distance to the camera and by the player prefs of the specified sound type.

The sound has to be placed in a Resource folder within the project.";
				
				case MynosActionType.FadePlaySoundAtPosition:
					return @"Plays (or loops) the passed sound at the specified fade time. The sound will be played at the passed position in world space - sound volume is adjusted by the distance to the camera and by the player prefs of the specified sound type.

The sound has to be placed in a Resource folder within the project.";
				
				case MynosActionType.FireTrigger:
					return @"Fires the trigger with the specified name immediately, executing all statements.";

				case MynosActionType.Follow:
					return @"Commands an entity to follow another entity.";
				
				// Joins a verbatim literal to a regular one with +. Both are constants, so the
				// result is still a single compile-time string. The blank line before the + ends
				// the first part with two line breaks. Escape sequences would be read only in the
				// second, non-verbatim part.
				case MynosActionType.ForceCursorTexture:
					return @"Forces the mouse cursor to be drawn with given texture until release.

First string (VariableName) is the path to the primary texture.

"+
	"Second string is used for secondary texture if TwoCLickCUrsor is activated, ignored otherwise.";

				// One of three snoop key actions: ShowSnoopKeys shows them, this one hides them,
				// and ActivateSnoopKeys switches the feature itself.
				case MynosActionType.HideSnoopKeys:
					return @"Hides all snoop keys.";

				// The text warns that this cannot be undone by input. Re-enabling has to come from
				// outside player input.
				case MynosActionType.IgnoreAllInput:
					return @"Ignores any possible input. Be careful because you won't be able to activate it again per key or mouse (since there is no input, naturally).";

				case MynosActionType.IncrementInt:
					return @"Increases the value of the specified int variable by one.";

				// LoadGame names a savegame, while QuickLoad takes the last one written by any
				// save.
				case MynosActionType.LoadGame:
					return @"Loads the game state from the specified savegame.";

				// The text gives the open inventory during special triggers as the reason for
				// locking.
				case MynosActionType.LockInventory:
					return @"Lock or unlock the inventory. Locking is needed in case of special triggers processed while the inventory is open.";

				case MynosActionType.LogMessage:
					return @"Writes a timestamp and the specified message to the log file at log level INFO.";
				
				// LookAt turns at once per its wording, whereas RotateToId does the same facing at
				// a given rotation speed.
				case MynosActionType.LookAt:
					return @"Makes the first entity face the second one.";
				
				// The event fires only when the value was set successfully.
				case MynosActionType.MakeDecision:
					return @"Set the value of the specified decision.

Fires a Decision Made event if the value has successfully been set.";

				// MoveTo, MoveTowardsEntity and MoveToWithoutNav share the same second paragraph.
				// MoveTowardsEntityWithoutNav uses a shorter text with no event.
				case MynosActionType.MoveTo:
					return @"Makes the specified entity move along the nav mesh to the passed destination, playing its walk animation.

Fades to the entity idle animation and fires a Destination Reached event as soon as the entity has finished moving.";
				
				case MynosActionType.MoveTowardsEntity:
					return @"Makes the specified entity move along the nav mesh towards the passed destination entity, playing its walk animation.

Fades to the entity idle animation and fires a Destination Reached event as soon as the entity has finished moving.";
				
				case MynosActionType.MoveTowardsEntityWithoutNav:
					return @"Move one entity towards another. Entity one will move towards entity two by given speed.";
				
				case MynosActionType.MoveToWithoutNav:
					return @"Makes the specified entity move without nav mesh to the passed destination, playing its walk animation.

Fades to the entity idle animation and fires a Destination Reached event as soon as the entity has finished moving.";
				
				// The text says processing stops from the next frame on, so the current frame
				// still completes.
				case MynosActionType.PauseGame:
					return @"Pauses the game, firing a Game Paused event and stopping to process events and update game systems from the next frame on.";
				
				// PauseMovie toggles the full-screen movie and PauseMovieAtEntity the movie
				// texture on an entity, matching the PlayMovie and PlayMovieAtEntity split.
				case MynosActionType.PauseMovie:
					return @"Pauses or resumes the current movie.";

				case MynosActionType.PauseMovieAtEntity:
					return @"Pauses or resumes the movie texture on the given entity.";

				case MynosActionType.PickUpLocalItem:
					return @"Sets the character to go to a local item and pick it up for use with a hotspot.";

				case MynosActionType.Play2DSound:
					return @"Plays (or loops) the passed sound at the specified volume. Sound volume is adjusted by the player prefs of the specified sound type.

The sound has to be placed in a Resource folder within the project and to have the 2D Sound flag set.";
				
				case MynosActionType.PlayAnimation:
					return @"Makes the entity with the specified id play the animation with the passed name over a period of time. If the animation is not set to be looping it will be stopped and rewinded after playing. You may have the animation play with a different speed; a speed of 2.0 means the animation is played twice as fast.";

				// Relies on the idle set by SetIdleAnimation or SetDefaultIdleAnimation.
				case MynosActionType.PlayAnimationIdle:
					return @"Plays the idle animation for a given character. This action automatically chooses the correct idle between the default idle animation and any given special idle animations set for characters.";

				// Two outcomes: the event when the movie is found and not yet playing, a logged
				// warning otherwise.
				case MynosActionType.PlayMovie:
					return @"Starts playing the full-screen specified movie.

If the movie is found and not already playing, a MovieStarted event is fired. Otherwise, a warning is logged.";
				
				case MynosActionType.PlayMovieAtEntity:
					return @"Play a movie texture at a given entity. This will set the texture of the object to the movie texture.";
				
				case MynosActionType.PlaySoundAtEntity:
					return @"Plays (or loops) the passed sound at the specified volume. The sound will be played at the position of the passed entity - sound volume is adjusted by the distance to the camera and by the player prefs of the specified sound type.

The sound has to be placed in a Resource folder within the project.";
				
				case MynosActionType.PlaySoundAtPosition:
					return @"Plays (or loops) the passed sound at the specified volume. The sound will be played at the passed position in world space - sound volume is adjusted by the distance to the camera and by the player prefs of the specified sound type.

The sound has to be placed in a Resource folder within the project.";
				
				// QuickLoad pairs with QuickSave.
				case MynosActionType.QuickLoad:
					return @"Loads the last savegame that has been written.";
				
				case MynosActionType.QuickSave:
					return @"Saves the game quick and (hopefully not so) dirty. Used as instant-save e.g. used with an F-button.";
				
				case MynosActionType.QuitGame:
					return @"Quits the game immediately.";
				
				case MynosActionType.ReleaseSmartCamera:
					return @"Makes the specified camera stop following its target.";

				// The id decides the scope: an attach point id removes one item, and a character
				// id removes every attached item.
				case MynosActionType.RemoveAttachedItems:
					return @"Removes the item attached to an ItemAttachPointComponent or every item attached to a character (depending on the ID you provide).";
				
				case MynosActionType.RemoveCursorText:
					return @"Removes the cursor text.";

				case MynosActionType.RemoveItem:
					return @"Removes an item from the inventory. If multiple inventories are activated, the item is removed from the inventory of the currect main character.";

				// Operates on the last activated option, so it needs no option argument.
				case MynosActionType.RemoveUsedDialogueOption:
					return @"Switch last activated option from dialogue to unused.";

				case MynosActionType.ResetActiveItem:
					return @"Resets the currently active item to none. After this call no item is active.";
				
				case MynosActionType.ResetScene:
					return @"Resets the state of the given scene as far as possible.";
				
				case MynosActionType.ReverseMouseButtons:
					return @"Reverses left and right mouse buttons.";
				
				// Paired with UnrootCharacter, which this text names as the way back.
				case MynosActionType.RootCharacterInPlace:
					return @"Roots the main character in place, rendering him or her unable to move. Use Unroot Character in order to enable him or her to move again.";
				
				// RotateTheSameAsId, RotateTo and RotateToId all turn at a given speed, while
				// SetRotation sets the value directly.
				case MynosActionType.RotateTheSameAsId:
					return @"Change the rotation of an entity the same as another entityid by given rotate speed.";
				
				case MynosActionType.RotateTo:
					return @"Sets the rotation of the specified entity to the passed value by given rotation speed.";
				
				case MynosActionType.RotateToId:
					return @"Makes the first entity face the second one by given rotation speed.";

				case MynosActionType.SaveGame:
					return @"Writes the current game state, including the values of all variables, to the specified savegame.";
				
				// SetAnisotropicFiltering, SetBlendWeights and SetShadowProjection quote enum
				// member names as plain text in single quotes. Renaming those members would not
				// update these tooltips.
				case MynosActionType.SetAnisotropicFiltering:
					return @"Sets the global anisotropic filtering mode. Valid values are 'AnisotropicFiltering.Disable', 'AnisotropicFiltering.Enable' and 'AnisotropicFiltering.ForceEnable'.";
				
				// Lists the allowed sample counts 0, 2, 4 and 8. For example, 4 means four samples
				// per pixel.
				case MynosActionType.SetAntiAliasing:
					return @"Sets the anti-aliasing filtering option. The anti-aliasing filter can be set to either 0, 2, 4 or 8. This corresponds to the number of multisamples used per pixel.";
				
				case MynosActionType.SetBlendWeights:
					return @"Sets the blend weights. The blend weights can be set to either one, two or four bones. Valid values are 'BlendWeights.OneBone', 'BlendWeights.TwoBones' and 'BlendWeights.FourBones'.";
				
				case MynosActionType.SetBool:
					return @"Sets the variable with the specified name to the passed boolean value.";
				
				// SetBoolByVariable, SetIntByVariable and SetStringByVariable share this text word
				// for word. The first name is the target and the second the source.
				case MynosActionType.SetBoolByVariable:
					return @"Set the value of the variable with the first given name to the value of the variable with the second given name.";
				
				// SetCharacterRunDistance sets the threshold used by EnableRunningMovement's
				// longer-distance running.
				case MynosActionType.SetCharacterRunDistance:
					return @"Set the distance the character starts to run instead of walk.";
				
				case MynosActionType.SetCharacterRunSpeed:
					return @"Sets the run speed for every character in the game.";
				
				case MynosActionType.SetCharacterWalkSpeed:
					return @"Sets the walk speed for every character in the game.";

				case MynosActionType.SetDefaultIdleAnimation:
					return @"Sets the default idle animation.";

				// SetDialogueVariable and ToggleDialogueVariable share the rule that an empty
				// dialogue name means the current dialogue.
				case MynosActionType.SetDialogueVariable:
					return @"Sets the internal variable of the specified dialogue with the passed index to the specified value.

Pass an empty dialogue name to change an internal variable of the current dialogue.";

				// All five volume setters repeat this second paragraph. For example, following the
				// text, a master volume of 0.5 and a music volume of 0.8 give music at 0.5 × 0.8 =
				// 0.4.
				case MynosActionType.SetEffectVolume:
					return @"Sets the effect volume to the specified value.

All sound volumes are values between 0.0 and 1.0. Sound volumes are multiplied with the factors of Master Volume and their corresponding sound type volume.";

				case MynosActionType.SetEmotion:
					return @"Switchs to a desired mimic/ emotion.";

				case MynosActionType.SetFadeTime:
					return @"Sets default time for fading.";

				case MynosActionType.SetFullScreenMode:
					return @"Switches between full screen and windowed mode.";

				case MynosActionType.SetHotspotActive:
					return @"Sets the hotspots to active or not.";

				case MynosActionType.SetHotspotReachable:
					return @"Sets the hotspot to reach able or not.";

				case MynosActionType.SetIdleAnimation:
					return @"Sets a special idle for a given character. When using PlayAnimationIdle the systems decides to play a special idle if given or uses the default idle instead.";

				case MynosActionType.SetInt:
					return @"Sets the variable with the specified name to the passed int value.";
				
				case MynosActionType.SetIntByVariable:
					return @"Set the value of the variable with the first given name to the value of the variable with the second given name.";

				case MynosActionType.SetLanguage:
					return @"Set the language used in menus and subtitles and other visible texts. Does not affect the language of spoken voice files.";

				// Gives two ranges: color channels 0 to 255 and brightness 0.0 to 8.0.
				case MynosActionType.SetLight:
					return @"Sets the color and brightness for lights.

All colors are values between 0 and 255. Brightness are values between 0.0 and 8.0.";
				
				case MynosActionType.SetLodBias:
					return @"Sets a global multiplier for the LOD's switching distance. A larger value leads to a longer view distance before a lower resolution LOD is picked.";
				
				case MynosActionType.SetMainCharacter:
					return @"Changes the character that is controlled by the player.

If the main character is changed, a Main Character Changed event is fired.";
				
				// SetMaximumDistance and SetMinimumDistance bound the follower distance used by
				// Follow. Stay ends following.
				case MynosActionType.SetMaximumDistance:
					return @"Sets the maximum distance for the follower to remain.";
				
				case MynosActionType.SetMaximumLodLevel:
					return @"Sets the highest LOD that will be used by the game.";

				case MynosActionType.SetMinimumDistance:
					return @"Sets the minimum distance for the follower to remain.";

				case MynosActionType.SetMusicVolume:
					return @"Sets the music volume to the specified value.

All sound volumes are values between 0.0 and 1.0. Sound volumes are multiplied with the factors of Master Volume and their corresponding sound type volume.";

				case MynosActionType.SetOverallVolume:
					return @"Sets the master volume to the specified value.

All sound volumes are values between 0.0 and 1.0. Sound volumes are multiplied with the factors of Master Volume and their corresponding sound type volume.";

				case MynosActionType.SetPixelLightCount:
					return @"Sets the maximum number of pixel lights that should affect any object. If there are more lights illuminating an object, the dimmest ones will be rendered as vertex lights.";

				case MynosActionType.SetPosition:
					return @"Sets the position of the specified entity to the passed location.";

				case MynosActionType.SetPositionByEntity:
					return @"Sets the position of the specified entity to the same position as another entity.";

				// This verbatim literal holds a single line break with no blank line, so the
				// second sentence starts on a new line without a paragraph gap.
				case MynosActionType.SetQualityLevel:
					return @"Set the quality level of the visuals in the game.
This is the Unity quality level as you can edit in the Quality Settings in the Unity editor.";

				// Minimum and maximum come from the action. The text does not say whether the
				// bounds are inclusive.
				case MynosActionType.SetRandomInt:
					return @"Creates a random number between the minimum and maximum value and assignes it to the given user variable";

				case MynosActionType.SetResolution:
					return @"Changes the current display resolution and refresh rate.";

				case MynosActionType.SetRotation:
					return @"Sets the rotation of the specified entity to the passed value.";

				case MynosActionType.SetScale:
					return @"Set the scaling of the specified entity to the passed value.";

				case MynosActionType.SetShadowCascades:
					return @"Sets the number of cascades to use for directional light shadows.";
				
				case MynosActionType.SetShadowDistance:
					return @"Sets the shadow drawing distance.";
				
				case MynosActionType.SetShadowProjection:
					return @"Sets directional light shadow projection. Valid values are 'ShadowProjection.CloseFit' and 'ShadowProjection.StableFit'.";

				// The first three paragraphs match StartShaking. Spaces at the ends of lines are
				// kept in the returned string. Per the text, a variety of 0.5 on a value of 10
				// gives a random value from 5 to 15.
				case MynosActionType.SetShakeTimer:
					return @"Does shake the entity with specified ID once. 

Shaking means the entity is changing its position really quickly - you can adjust to how many positions it should jump by changing the number of shake points and you can adjust how long to wait after a position has been reched by chaning the wait time value 

These two values can be randomized by changing the variety - a value of 0 will result in no randomization - a value of 0.5 will result in a random value between 50% more or 50% less than the original value 

The timer is defined by its minimum value and its maximum value, the StartShaking action is triggered somewhere between these values.

If the timer is disabled the entity will not be shaked automatically anymore - if you just want the automatic shaking to stop you just need to disable the timer and can ignore the rest of the values";

				case MynosActionType.SetSpeechVolume:
					return @"Sets the speech volume to the specified value.

All sound volumes are values between 0.0 and 1.0. Sound volumes are multiplied with the factors of Master Volume and their corresponding sound type volume.";
				
				case MynosActionType.SetString:
					return @"Sets the variable with the specified name to the passed string value.";
				
				case MynosActionType.SetStringByVariable:
					return @"Set the value of the variable with the first given name to the value of the variable with the second given name.";

				case MynosActionType.SetTalkAnimation:
					return @"Set a special talk animation for a given character. This will replace the default talk animation.The reset the talk animation, use ClearTalkAnimation.";

				case MynosActionType.SetVideoVolume:
					return @"Sets the video volume to the specified value.

All sound volumes are values between 0.0 and 1.0. Sound volumes are multiplied with the factors of Master Volume and their corresponding sound type volume.";

				case MynosActionType.SetVoiceLanguage:
					return @"Set the language for voice sound files. This will not affect subtitles or menu-texts.";

				case MynosActionType.SetVsyncCount:
					return @"Sets the VSync count. The number of VSyncs that should pass between each frame.";

				case MynosActionType.SetWalkAnimation:
					return @"Set a special walk-animation for a given character. When this character is walking, the animation of the given name will be used instead of the default walk-animation.";

				case MynosActionType.SetWalkSound:
					return @"Set a special walk-sound for a given character. When the character starts working, the given sound will start to play and continue until the character reaches his/her destination.";

				case MynosActionType.SetWalkToPoint:
					return @"Sets the walk-to point of the specified hotspot to the one with the passed id.";

				// ShowBuildVersion, ShowGameVersion, ShowText and ShowTextById share the
				// line-breaking, duration and default-style paragraphs. ShowText and ShowTextById
				// are identical.
				case MynosActionType.ShowBuildVersion:
					return @"Shows the build verion with the passed style at the specified position. Text is automatically broken at screen borders.

If no text duration is specified, the duration is automatically adjusted to the length of the text, in characters.

If no style has been specified, a default style is used.";

				case MynosActionType.ShowCredits:
					return @"Show the credits.";

				case MynosActionType.ShowCursorText:
					return @"Shows a specific text at the cursor position.";

				// In a verbatim literal a doubled quote produces one quote character, so the
				// tooltip shows "Play Animation" in quotes.
				case MynosActionType.ShowGesture:
					return @"Extends the standard ""Play Animation"" action

You can choose a body part to play the animation at and if you need a layer
An animation with a higher layer does overwrite an animation with a lower layer, so if your animation does not play the way you like, maybe you need to increase this value";

				// The text says it fails when the visualizing GameObject is missing from the
				// current scene.
				case MynosActionType.ShowInventory:
					return @"Opens the inventory by activating the GameObject doing the visualization or hides it. Fails if this GameObject is not existing in the current scene.";

				case MynosActionType.ShowGameVersion:
					return @"Shows the game version text with the passed style at the specified position. Text is automatically broken at screen borders.

If no text duration is specified, the duration is automatically adjusted to the length of the text, in characters.

If no style has been specified, a default style is used.";

				case MynosActionType.ShowMenu:
					return @"Activates the ingame menu or hides it.";

				case MynosActionType.ShowObjectives:
					return @"Shows the current objectives the player has or hides them.";

				case MynosActionType.ShowOptionLeaveDialogue:
					return @"Enables or disables the option 'Leave Dialogue' in every dialogue.";
				
				case MynosActionType.ShowSnoopKeys:
					return @"Shows all snoop keys until they're hidden again.";

				case MynosActionType.ShowText:
					return @"Shows the specified text with the passed style at the specified position. Text is automatically broken at screen borders.

If no text duration is specified, the duration is automatically adjusted to the length of the text, in characters.

If no style has been specified, a default style is used.";

				case MynosActionType.ShowTextById:
					return @"Shows the specified text with the passed style at the specified position. Text is automatically broken at screen borders.

If no text duration is specified, the duration is automatically adjusted to the length of the text, in characters.

If no style has been specified, a default style is used.";
				
				case MynosActionType.SkipCurrentActions:
					return @"Skips the currently skippable actions. Those are usually animations, sounds and wait commands.";
				
				// Relies on End Cutscene as the stop marker. Animations, sounds and texts are
				// dropped, while all other skipped actions still run.
				case MynosActionType.SkipCutscene:
					return @"Skips the current cutscene. Skips all actions of the current cutscene until an End Cutscene action is encountered in the event queue. All skipped actions are performed immediately, except for animations, sounds and texts which are ignored instead.

After that, instantly sets the position of all moving characters, cancels all non-looping played sounds and hides all displayed texts.";

				case MynosActionType.SnapSmartCamera:
					return @"Snaps the specified smart camera to the passed entity.";
				
				// SpeakText and SpeakTextById have identical texts, as do SpeakTextAtPosition and
				// SpeakTextByIdAtPosition. The duration falls back from the sound length to the
				// text length.
				case MynosActionType.SpeakText:
					return @"Plays (or loops) the passed speech sound file at the specified volume. The sound will be played at the position of the passed entity - sound volume is adjusted by the distance to the camera and by the player prefs of the specified sound type.

The speech sound file has to be placed in a Resource folder within the project.

Additionally, the specified text with the passed style is shown at the specified position. Text is automatically broken at screen borders.

If no text duration is specified, the duration is automatically adjusted to the length of the sound file, if it is valid, or the length of the text, in characters.

If no style has been passed, a default style is used.";

				case MynosActionType.SpeakTextAtPosition:
					return @"Plays (or loops) the passed speech sound file at the specified volume. The sound will be played at the given position - sound volume is adjusted by the distance to the camera and by the player prefs of the specified sound type.

The speech sound file has to be placed in a Resource folder within the project.

Additionally, the specified text with the passed style is shown at the specified position. Text is automatically broken at screen borders.

If no text duration is specified, the duration is automatically adjusted to the length of the sound file, if it is valid, or the length of the text, in characters.

If no style has been passed, a default style is used.";
				
				case MynosActionType.SpeakTextById:
					return @"Plays (or loops) the passed speech sound file at the specified volume. The sound will be played at the position of the passed entity - sound volume is adjusted by the distance to the camera and by the player prefs of the specified sound type.

The speech sound file has to be placed in a Resource folder within the project.

Additionally, the specified text with the passed style is shown at the specified position. Text is automatically broken at screen borders.

If no text duration is specified, the duration is automatically adjusted to the length of the sound file, if it is valid, or the length of the text, in characters.

If no style has been passed, a default style is used.";
				
				case MynosActionType.SpeakTextByIdAtPosition:
					return @"Plays (or loops) the passed speech sound file at the specified volume. The sound will be played at the given position - sound volume is adjusted by the distance to the camera and by the player prefs of the specified sound type.

The speech sound file has to be placed in a Resource folder within the project.

Additionally, the specified text with the passed style is shown at the specified position. Text is automatically broken at screen borders.

If no text duration is specified, the duration is automatically adjusted to the length of the sound file, if it is valid, or the length of the text, in characters.

If no style has been passed, a default style is used.";

				// Shorter than the other speak texts and, unlike them, mentions neither looping
				// nor duration.
				case MynosActionType.SpeakTextLipSynced:
					return @"Plays the passed speech sound file at the specified volume. The sound will be played at the entity with the given idThe speech sound file has to be placed in a Resource folder within the project.

Text is automatically broken at screen borders.

If no style has been passed, a default style is used.";

				// Paired with EndCurrentDialogue. Both mention the event they fire.
				case MynosActionType.StartDialogue:
					return @"Starts the dialogue with the specified name at the first layer.

Fires a Dialogue Started event after.";

				case MynosActionType.StartNewGame:
					return @"Prepares the start of a new game.";

				// The literal ends with two line breaks before the closing quote, so the returned
				// tooltip has trailing empty lines.
				case MynosActionType.StartShaking:
					return @"Does shake the entity with specified ID once. 

Shaking means the entity is changing its position really quickly - you can adjust to how many positions it should jump by changing the number of shake points and you can adjust how long to wait after a position has been reched by chaning the wait time value 

These two values can be randomized by changing the variety - a value of 0 will result in no randomization - a value of 0.5 will result in a random value between 50% more or 50% less than the original value 

";
				
				case MynosActionType.Stay:
					return @"Commands an entity to stop following another entity.";
				
				case MynosActionType.StopCredits:
					return @"Stop showing the credits.";

				// Combines three effects: main character movement, the clicked hotspot and the
				// event stack.
				case MynosActionType.StopCurrentEvents:
					return @"Stops main character movement, resets clicked hotspot and clears the event stack.";
				
				case MynosActionType.StopSound:
					return @"Stops the sound with the specified name.";
				
				case MynosActionType.StopMovie:
					return @"Stops the current movie and fires a MovieStopped event.";
				
				case MynosActionType.StopMovieAtEntity:
					return @"Stops the movie played at the given entity.";
				
				// Stops and removes timers by the name given to AddTimer.
				case MynosActionType.StopTimer:
					return @"Stops currently the timer and delete them by name.";
				
				// This text refers to particular characters by name rather than describing a
				// general mechanism.
				case MynosActionType.SwitchCharacter:
					return @"Switch the main character and scene. Used with Alcatraz only til now. This action is used to do what is necessary to switch between Joe and Christine, special systems are implemented to do this job which are called with this action.";
				
				// TakeScreenshot and TakeScreenshotByDate both fire Screenshot Taken. The second
				// also fixes the folder and file name.
				case MynosActionType.TakeScreenshot:
					return @"Writes a screenshot to disk.

Fires a Screenshot Taken event after.";

				case MynosActionType.TakeScreenshotByDate:
					return @"Writes a screenshot to disk to default folder and names it after current date.

Fires a Screenshot Taken event after.";

				case MynosActionType.ToggleBool:
					return @"Negates the boolean variable with the specified name.";

				case MynosActionType.ToggleDialogueVariable:
					return @"Negates the internal variable of the specified dialogue with the passed index.

Pass an empty dialogue name to negate an internal variable of the current dialogue.";

				case MynosActionType.ToggleMouseCursor:
					return @"Shows or hides the mouse cursor.";

				case MynosActionType.Translate:
					return @"Translates the specified entity by the passed vector.";
				
				case MynosActionType.UnloadSoundAssets:
					return @"Stops all looped sounds and unloads all sounds from memory.";
				
				case MynosActionType.UnrootCharacter:
					return @"Unroots the main character, enabling him or her to move again.";

				// Per the text, waits add up across loop iterations. For example, a while loop
				// running three times with a 2 second Wait delays the following actions by 6
				// seconds in total.
				case MynosActionType.Wait:
					return @"Waits the specified time, in seconds, before firing the following actions.

Wait time carries over between statements such as for or while: If a while-statement contains an action block with a Wait action, the delay is added up between loop iterations.

Wait time does not affect other triggers. If another trigger is fired at the same time, all of its actions will be fired immediately.";


			}

			// Reached only when no case matched, since every case returns. This covers any enum
			// member without a case and any integer cast to MynosActionType.
			return "No tooltip available yet.";
		}
	}
}
