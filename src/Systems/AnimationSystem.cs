/*
 * Drives Unity's Animation components on game entities in response to actions and events from the
 * event manager. InitSystem creates the lookup tables and registers every handler, so it must run
 * before anything else. The handlers look up an entity's Animation and either play or cross-fade a
 * clip. They can also schedule a return to idle, and for non-looping clips they start a coroutine
 * that fires AnimationDone. Per-entity idle, talk and walk overrides replace the default clip
 * names when idle, speech or movement starts an animation. Each UpdateSystem call compares the
 * previous and current clip time of every registered frame listener to fire AnimationFrameReached,
 * while pausing stores and zeroes every scene animation's speed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

public class AnimationSystem : MynosSystem
{
	public const string AnimationNameIdle = @"idle";
	public const string AnimationNameWalk = @"walk";
	public const string AnimationNameRun = @"run";
	public const string AnimationNameTalk = @"talk";
	public const string AnimationRotateLeft = @"walk";
	public const string AnimationRotateRight = @"walk";
	
	/// <summary>
	/// Default idle clip name, used when an entity has no non-null idle override.
	/// SetDefaultIdleAnimation replaces it and OnLevelWasLoaded resets it to "idle".
	/// </summary>
	private string currentAnimationNameIdle = AnimationNameIdle;
	/// <summary>
	/// Per-entity overrides keyed by entity id. They hold the clip name to use instead of the idle,
	/// talk or walk default, and all three are emptied on scene change.
	/// </summary>
	private Dictionary<int, string> specialEntityIdles;
	private Dictionary<int, string> specialEntityTalks;
	private Dictionary<int, string> specialEntityWalks;
	/// <summary>
	/// Registered frame listeners, each mapped to the clip time sampled on the previous update. A
	/// listener's target frame is tested against the range between that time and the current time.
	/// </summary>
	private Dictionary<EntityIntBoolBoolStringData, float> animationFrameListeners;
	/// <summary>
	/// Animation component cached per entity id for the frame listeners; only the first
	/// registration for an entity stores one.
	/// </summary>
	private Dictionary<int, Animation> currentlyListeningAnimations;
	/// <summary>
	/// Saved speeds while the game is paused. Null means not paused, which lets OnPauseGame tell a
	/// first pause from a repeated one.
	/// </summary>
	private List<PausedAnimationData> pausedAnimationData;
	
	public AnimationSystem()
	{
	}
	
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);

		// The tables are created here rather than at declaration, so no handler or UpdateSystem
		// call can run before InitSystem.
		this.specialEntityIdles = new Dictionary<int, string>();
		this.specialEntityTalks = new Dictionary<int, string>();
		this.specialEntityWalks = new Dictionary<int, string>();
		this.currentlyListeningAnimations = new Dictionary<int, Animation>();
		this.animationFrameListeners = new Dictionary<EntityIntBoolBoolStringData, float>();
		
		Game.EventManager.RegisterListener(MynosActionType.PlayAnimation, this.OnPlayAnimation);
		Game.EventManager.RegisterListener(MynosActionType.PlayAnimationIdle, this.OnPlayAnimationIdle);
		Game.EventManager.RegisterListener(MynosActionType.CrossFadeAnimation, this.OnCrossFadeAnimation);
		Game.EventManager.RegisterListener(MynosActionType.ShowGesture, this.OnShowGesture);
		// Skipping a PlayAnimation or CrossFadeAnimation is routed to OnSkipAnimation, while the
		// normal handlers return early for skipped events.
		Game.EventManager.RegisterSkippable(MynosActionType.PlayAnimation, this.OnSkipAnimation);
		Game.EventManager.RegisterSkippable(MynosActionType.CrossFadeAnimation, this.OnSkipAnimation);
		
		Game.EventManager.RegisterListener(MynosActionType.SetIdleAnimation, this.OnSetIdleAnimation);
		Game.EventManager.RegisterListener(MynosActionType.ClearIdleAnimation, this.OnClearIdleAnimation);
		
		Game.EventManager.RegisterListener(MynosActionType.SetTalkAnimation, this.OnSetTalkAnimation);
		Game.EventManager.RegisterListener(MynosActionType.ClearTalkAnimation, this.OnClearTalkAnimation);
		
		Game.EventManager.RegisterListener(MynosActionType.SetWalkAnimation, this.OnSetWalkAnimation);
		Game.EventManager.RegisterListener(MynosActionType.ClearWalkAnimation, this.OnClearWalkAnimation);
		
		Game.EventManager.RegisterListener(MynosActionType.SpeakText, this.OnSpeakText);
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextAtPosition, this.OnSpeakText);
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextById, this.OnSpeakText);
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextByIdAtPosition, this.OnSpeakText);
		Game.EventManager.RegisterListener(MynosEventType.SpeakTextStopped, this.OnSpeakTextStopped);
		
		Game.EventManager.RegisterListener(MynosEventType.IsMoving, this.OnIsMoving);
		
		Game.EventManager.RegisterListener(MynosActionType.SetDefaultIdleAnimation, this.OnSetDefaultIdleAnimation);
		Game.EventManager.RegisterListener(MynosActionType.SetAnimationFrameReachedListener, this.OnSetAnimationReachedListener);
		Game.EventManager.RegisterListener(MynosEventType.SceneChanged, this.OnSceneChanged);
		Game.EventManager.RegisterListener(MynosActionType.PauseGame, this.OnPauseGame);
	}
	
	public override void UpdateSystem (float dt)
	{
		base.UpdateSystem (dt);
		
		// Iterates over a copy because a one-shot hit removes its key from animationFrameListeners
		// inside the loop, which the live dictionary's enumerator would not allow.
		var checkingAnimations = new Dictionary<EntityIntBoolBoolStringData, float>(this.animationFrameListeners);
		foreach (KeyValuePair<EntityIntBoolBoolStringData, float> keyValue in checkingAnimations)
		{
			if (keyValue.Key == null)
			{
				continue;
			}
			
			if (this.currentlyListeningAnimations.ContainsKey(keyValue.Key.EntityID))
			{
				Animation animation = this.currentlyListeningAnimations[keyValue.Key.EntityID];
				// A stored reference that reads as null, such as a destroyed component, is looked
				// up again from the entity for this update only; the cache itself is not
				// refreshed.
				if (animation == null)
				{
					GameObject animEntity = Game.EntitySystem.GetEntity(keyValue.Key.EntityID);
					if (animEntity != null)
					{
						animation = animEntity.gameObject.GetComponentInChildren<Animation>();
					}
				}
				
				if(animation != null)
				{
					if(animation[keyValue.Key.String] == null)
					{
						Debug.LogWarning("The animation " + keyValue.Key.String + " in the current listening animations"
							+ " of " + keyValue.Key.EntityID + " is null!");
						continue;
					}
					
					// The time is read before the hit test so it becomes the new baseline even
					// when the state is disabled or the listener fires.
					var animationNow = animation[keyValue.Key.String].time;
					if(animation[keyValue.Key.String].enabled == true)
					{
						// Both times are wrapped into one clip length and converted to frame
						// indices. Example: a 2 s clip at 30 fps with previous time 1.9 and
						// current time 2.1 gives lastFrame 57 and currentFrame 3.
						int lastFrame = (int) ((keyValue.Value % animation[keyValue.Key.String].clip.length) * animation[keyValue.Key.String].clip.frameRate);
						int currentFrame = (int) ((animation[keyValue.Key.String].time % animation[keyValue.Key.String].clip.length) * animation[keyValue.Key.String].clip.frameRate);
						bool hit = false;
						
						// A smaller current frame means the clip looped since the last sample, so
						// the passed range wraps: with 57 and 3, targets of 58 and above or 3 and
						// below hit. Otherwise the target must lie in (lastFrame, currentFrame],
						// so the previous frame is never reported twice.
						if (currentFrame < lastFrame)
						{
							if ((keyValue.Key.Integer > lastFrame) || (keyValue.Key.Integer <= currentFrame))
							{
								hit = true;
							}
						}
						else if ((keyValue.Key.Integer > lastFrame) && (keyValue.Key.Integer <= currentFrame))
						{
							hit = true;
						}
						
						if(hit)
						{
							// The AnimationFrameReached payload reuses SetRandomIntActionData:
							// MaximumValue carries the entity id, MinimumValue the frame and
							// VariableName the clip name.
							SetRandomIntActionData data = new SetRandomIntActionData();
							data.MaximumValue = keyValue.Key.EntityID;
							data.MinimumValue = keyValue.Key.Integer;
							data.VariableName = keyValue.Key.String;
							
							Game.EventManager.QueueEvent(MynosEventType.AnimationFrameReached, data, "AnimationSystem.UpdateSystem");
							
							// FirstBool keeps the listener for later loops; when it is false the
							// listener is one-shot and is removed after its first hit.
							if(!keyValue.Key.FirstBool)
							{
								this.animationFrameListeners.Remove(keyValue.Key);
							}
						}
					}
					// Only listeners still registered get the new baseline, so a removed one-shot
					// listener is not re-added by this write.
					if (this.animationFrameListeners.ContainsKey(keyValue.Key))
					{
						this.animationFrameListeners[keyValue.Key] = animationNow;
					}
				}
			}
		}
	}
	
	#region OnPlayAnimation
	protected virtual void OnPlayAnimation(MynosEvent e)
	{
		if (e.GetSkipped())
		{
			return;
		}
		
		AnimationData data = (AnimationData) e.EventData;
		PlayAnimation(data.EntityId, data.AnimationName, data.Loop, data.Speed);
		
		// Idle is scheduled before the clip ends so its cross-fade overlaps the tail. The delay is
		// Duration minus half the fade minus 5% of Duration; for example, 2 s with a 0.4 s fade
		// gives 2 − 0.2 − 0.1 = 1.7 s. Looping clips never schedule idle.
		if (data.IdleAfterAnimation && !data.Loop)
		{
			Game.EventManager.FireDelayed(data.Duration - (data.FadeLength / 2) - (data.Duration * 0.05f), MynosActionType.PlayAnimationIdle, data.EntityId, "AnimationSystem.OnPlayAnimation (idle after " + data.AnimationName + ")");
		}
	}

	#endregion
	
	private void OnShowGesture(MynosEvent e)
	{
		GestureData data = (e.EventData as GestureData);
		// Looks on the entity itself first, then among its children.
		AdvancedAnimationComponent animComponent = Game.EntitySystem.GetEntity(data.EntityId).GetComponent<AdvancedAnimationComponent>();
		if (animComponent == null)
		{
			animComponent = Game.EntitySystem.GetEntity(data.EntityId).GetComponentInChildren<AdvancedAnimationComponent>();
		}
		
		if (animComponent != null)
		{
			ShowGesture(animComponent, data.AnimationName, data.SelectedMask);
		} else {
			Game.LogSystem.Warn("Can not show gesture because entity " + data.EntityId + " has no Advanced Gesture Component attached");
		}
	}

	
	private void ShowGesture(AdvancedAnimationComponent component, string animationName, GestureData.GestureMask mask = GestureData.GestureMask.FullBody)
	{
		Transform maskBone = MapMaskToBone(component, mask);
		
		// Falls back to a child Animation when the component's own animation property is null.
		Animation anim = component.animation;
		if (anim == null)
		{
			anim = component.GetComponentInChildren<Animation>();
		}
		if (anim == null)
		{
			Debug.LogWarning("No \"Animation\" component found");
			return;
		}
		if (anim.animation[animationName] == null)
		{
			Game.LogSystem.Warn("Animation " + animationName + " not found for character " + component.gameObject.name);
			return;
		}
		
		// The mixing transform limits the clip to the mask bone and the bones below it. The high
		// layer lets the clip override lower-layer clips such as idle or walk on those bones,
		// while the rest of the body keeps playing.
		anim.animation[animationName].AddMixingTransform(maskBone);
		anim.animation[animationName].layer = 999; // this is an arbitrary high number
		anim.animation.CrossFade(animationName);
	}
	
	private Transform MapMaskToBone(AdvancedAnimationComponent component, GestureData.GestureMask mask)
	{
		// Head and arm masks fall back to the upper-body bone when their own bone is unassigned.
		// Any mask value not listed resolves to the root bone.
		switch(mask)
		{
		case GestureData.GestureMask.FullBody:
			return component.RootBone;
		
		case GestureData.GestureMask.UpperBody:
			return component.UpperBodyBone;
		
		case GestureData.GestureMask.Head:

			if (component.HeadBone == null)
			{
				Debug.LogWarning("No head bone attached - used upper body insted");
				return component.UpperBodyBone;
			}
			return component.HeadBone;
		
		case GestureData.GestureMask.LeftArm:
			if (component.LeftShoulderBone == null)
			{
				Debug.LogWarning("No left arm bone attached - used upper body insted");
				return component.UpperBodyBone;
			}
			return component.LeftShoulderBone;
		
		case GestureData.GestureMask.RightArm:
			if (component.RightShoulderBone == null)
			{
				Debug.LogWarning("No right arm bone attached - used upper body insted");
				return component.UpperBodyBone;
			}
			return component.RightShoulderBone;
		}
		
		return component.RootBone;
	}

	
	private void OnPlayAnimationIdle (MynosEvent e)
	{
		// The event data is the bare entity id, and a non-null idle override takes precedence over
		// the default name.
		int entityId = (int) e.EventData;
		string animationName = currentAnimationNameIdle;
		if (specialEntityIdles.ContainsKey(entityId) && specialEntityIdles[entityId] != null)
		{
			animationName = specialEntityIdles[entityId];
		}
		// Requests from AnimationCheckingSystem.Update only fill gaps: while any clip on the
		// entity is playing, it is left untouched.
		if (e.EventSource != null && e.EventSource.Equals("AnimationCheckingSystem.Update"))
		{
			Animation anim = Game.EntitySystem.GetEntity(entityId).GetComponentInChildren<Animation>();
			if (anim != null && anim.isPlaying)
			{
				return;
			}
		}
		
		// Idle always loops at normal speed with a 0.6 s fade, longer than the 0.3 s default.
		CrossFadeAnimation(entityId, animationName, true, 1f, 0.6f);
	}

	private void OnCrossFadeAnimation(MynosEvent e)
	{
		if (e.GetSkipped())
		{
			return;
		}
		
		AnimationData data = (AnimationData) e.EventData;
		CrossFadeAnimation(data.EntityId, data.AnimationName, data.Loop, data.Speed, data.FadeLength);
		
		// Uses the same idle delay rule as OnPlayAnimation.
		if (data.IdleAfterAnimation && !data.Loop)
		{
			Game.EventManager.FireDelayed(data.Duration - (data.FadeLength / 2) - (data.Duration * 0.05f), MynosActionType.PlayAnimationIdle, data.EntityId, "AnimationSystem.OnCrossfadeAnimation (idle after " + data.AnimationName + ")");
		}
	}

	private void OnSetIdleAnimation(MynosEvent e)
	{
		var data = (SetIntActionData) e.EventData;
		
		// VariableValue carries the entity id and VariableName the clip name; the talk and walk
		// setters below use the same layout.
		SetSpecialAnimation(this.specialEntityIdles, data.VariableValue, data.VariableName);
	}
	
	private void OnClearIdleAnimation(MynosEvent e)
	{
		int entityID = (int) e.EventData;
		
		ClearSpecialAnimation(this.specialEntityIdles, entityID);
	}
	
	private void OnSetTalkAnimation(MynosEvent e)
	{
		var data = (SetIntActionData) e.EventData;
		
		SetSpecialAnimation(this.specialEntityTalks, data.VariableValue, data.VariableName);
	}
	
	private void OnClearTalkAnimation(MynosEvent e)
	{
		int entityID = (int) e.EventData;
		
		ClearSpecialAnimation(this.specialEntityTalks, entityID);
	}
	
	private void OnSetWalkAnimation(MynosEvent e)
	{
		var data = (SetIntActionData) e.EventData;
		
		SetSpecialAnimation(this.specialEntityWalks, data.VariableValue, data.VariableName);
	}
	
	private void OnClearWalkAnimation(MynosEvent e)
	{
		int entityID = (int) e.EventData;
		
		ClearSpecialAnimation(this.specialEntityWalks, entityID);
	}
	
	/// <summary>
	/// Adds or overwrites, so setting an override twice keeps the last name.
	/// </summary>
	private void SetSpecialAnimation(Dictionary<int, string> specialAnimDictionary, int entityID, string animName)
	{
		if(!specialAnimDictionary.ContainsKey(entityID))
		{
			specialAnimDictionary.Add(entityID, animName);
		}
		else
		{
			specialAnimDictionary[entityID] = animName;
		}
	}
	
	private void ClearSpecialAnimation(Dictionary<int, string> specialAnimDictionary, int entityID)
	{
		// An entry whose value is null is left in place; OnPlayAnimationIdle treats such an entry
		// as absent.
		if(specialAnimDictionary.ContainsKey(entityID) && specialAnimDictionary[entityID] != null)
		{
			specialAnimDictionary.Remove(entityID);
		}
	}

	
	private void OnSetDefaultIdleAnimation(MynosEvent e)
	{
		string animName = (string) e.EventData;
		
		this.currentAnimationNameIdle = animName;
	}
	
	private void OnSetAnimationReachedListener(MynosEvent e)
	{
		var data = (EntityIntBoolBoolStringData) e.EventData;
		
		GameObject entity = this.Game.EntitySystem.GetEntity(data.EntityID);
		
		if(entity != null)
		{
			Animation animation = entity.gameObject.GetComponentInChildren<Animation>();
		
			// Registers only when the entity exists and has a clip with the listener's name;
			// otherwise the request is dropped without a message.
			if(animation != null && animation.GetClip(data.String) != null)
			{			
				// Seeding the baseline with the current time means frames already passed at
				// registration do not fire. A repeated registration keeps its existing baseline.
				if(!this.animationFrameListeners.ContainsKey(data))
				{
					this.animationFrameListeners.Add(data, animation[data.String].time);
				}
				if(!this.currentlyListeningAnimations.ContainsKey(data.EntityID))
				{
					this.currentlyListeningAnimations.Add(data.EntityID, animation);
				}
			}
		}
	}
	
	private void OnSceneChanged(MynosEvent e)
	{
		// Cached components belong to the old scene. The loop keeps listeners with SecondBool set
		// and caches the new scene's Animation for them, and collects the rest for removal.
		this.currentlyListeningAnimations.Clear();
		var currentListeners = new List<EntityIntBoolBoolStringData>();
		
		// Listeners whose entity or clip can't be found in the new scene are neither removed nor
		// re-cached. UpdateSystem skips them until a new registration for that entity caches an
		// Animation.
		foreach (KeyValuePair<EntityIntBoolBoolStringData, float> keyValue in this.animationFrameListeners)
		{
			GameObject entity = this.Game.EntitySystem.GetEntity(keyValue.Key.EntityID);
			if(entity != null)
			{
				Animation animation = entity.gameObject.GetComponentInChildren<Animation>();
				if(animation != null && animation.GetClip(keyValue.Key.String) != null)
				{
					if(keyValue.Key.SecondBool)
					{
						if(!this.currentlyListeningAnimations.ContainsKey(keyValue.Key.EntityID))
						{
							this.currentlyListeningAnimations.Add(keyValue.Key.EntityID, animation);
						}
					}
					else
					{
						currentListeners.Add(keyValue.Key);
					}
				}
			}
		}
		
		// Removal waits until after the loop because the dictionary can't change while it is being
		// enumerated.
		foreach(var currentListener in currentListeners)
		{
			this.animationFrameListeners.Remove(currentListener);
		}
		
		// Overrides are dropped here, but the default idle name set by SetDefaultIdleAnimation is
		// kept.
		this.specialEntityWalks.Clear();
		this.specialEntityTalks.Clear();
		this.specialEntityIdles.Clear();
	}
	
	private void OnLevelWasLoaded(int level)
	{		
		// Empties the idle and talk overrides and restores the built-in default idle name.
		this.specialEntityIdles.Clear();
		this.specialEntityTalks.Clear();
		
		this.currentAnimationNameIdle = AnimationSystem.AnimationNameIdle;
	}
	
	/// <summary>
	/// These overloads default to a non-looping clip at speed 1.
	/// </summary>
	private void PlayAnimation(int entityId, string animationName)
	{
		PlayAnimation(entityId, animationName, false);
	}
	
	private void PlayAnimation(int entityId, string animationName, bool loop)
	{
		PlayAnimation(entityId, animationName, loop, 1f);
	}
	
	private void PlayAnimation(int entityId, string animationName, bool loop, float speed)
	{
		GameObject obj = Game.EntitySystem.GetEntity(entityId);
		if (obj == null)
		{
			return;
		}
		Animation animation = obj.GetComponentInChildren<Animation>();
		
		if (animation != null)
		{
			AnimationState animState = animation[animationName];
			if (animState != null)
			{
				// The state's enabled flag is read before Play. The done watcher starts only for a
				// non-looping clip that wasn't already running, so restarting a running clip
				// doesn't add a second watcher.
				bool enabled = animState.enabled;
				animState.speed = speed;
				animState.wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
				animation.Play(animationName);
				if (!loop && !enabled)
				{
					StartCoroutine(this.AnimationDoneListener(entityId, animState));
				}
			}
			else
			{
				// An unknown clip name throws here, while CrossFadeAnimation only logs a warning.
				throw new ArgumentException(string.Format("Entity {0} has no animation named {1}.", entityId, animationName));
			}
		}
		else
		{
			this.Game.LogSystem.Warn(string.Format("Entity {0} has no Animation behavior attached.", entityId));
		}
	}
	
	private IEnumerator AnimationDoneListener(int entityId, AnimationState animationState)
	{
		// Yields once before the first check because the Play or CrossFade call just made has
		// enabled the state; after that it polls once per frame.
		do
		{
			yield return null;
		}
		while(animationState.enabled);
		
		/**
		 * ...then the animation has finished playing.
		 */
		SetIntActionData data = new SetIntActionData();
		// AnimationDone carries the state's clip name in VariableName and the entity id in
		// VariableValue. It is fired immediately rather than queued.
		data.VariableName = animationState.name;
		data.VariableValue = entityId;
		Game.EventManager.FireImmediately(MynosEventType.AnimationDone, data, "AnimationSystem.ListenAnimationStopped");
	}
	
	/// <summary>
	/// These overloads default to a non-looping clip, speed 1 and a 0.3 s fade.
	/// </summary>
	private void CrossFadeAnimation(int entityId, string animationName)
	{
		CrossFadeAnimation(entityId, animationName, false);
	}
	
	private void CrossFadeAnimation(int entityId, string animationName, bool loop)
	{
		CrossFadeAnimation(entityId, animationName, loop, 1f);
	}
	
	private void CrossFadeAnimation(int entityId, string animationName, bool loop, float speed)
	{
		CrossFadeAnimation(entityId, animationName, loop, speed, 0.3f);
	}
	
	private void CrossFadeAnimation(int entityId, string animationName, bool loop, float speed, float fadeLength)
	{
		GameObject obj = Game.EntitySystem.GetEntity(entityId);
		if (obj == null)
		{
			return;
		}
		Animation animation = obj.GetComponentInChildren<Animation>();
		
		if (animation != null)
		{
			AnimationState animState = animation[animationName];
			if (animState != null)
			{
				bool enabled = animState.enabled;
				animState.speed = speed;
				animState.wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
				animation.CrossFade(animationName, fadeLength);
				if (!loop && !enabled)
				{
					StartCoroutine(this.AnimationDoneListener(entityId, animState));
				}
			}
			else
			{
				this.Game.LogSystem.Warn(string.Format("Entity {0} has no animation named {1}.", entityId, animationName));
			}
		}
		else
		{
			this.Game.LogSystem.Warn(string.Format("Entity {0} has no Animation behavior attached.", entityId));
		}
	}
	
	/// <summary>
	/// Plays the talk animation of the speaking entity unless it is moving.
	/// </summary>
	/// <param name="e">
	/// The original event
	/// </param>
	private void OnSpeakText(MynosEvent e)
	{
		// Works on a copy so that filling in the animation name doesn't alter the event's own
		// data.
		SpeechActionData data = CloneSpeechData((SpeechActionData) e.EventData);
		
		// An empty name selects the entity's talk override, or "talk" when it has none.
		if(data.AnimationName.Equals(string.Empty))
		{
			data.AnimationName = AnimationNameTalk;
			
			if(this.specialEntityTalks.ContainsKey(data.EntityId))
			{
				data.AnimationName = this.specialEntityTalks[data.EntityId];
			}
		}
		
		IMovementSystem movementSystem = Game.SystemManager.GetSystemDerivedFrom<IMovementSystem> ();
		// A moving entity keeps its walk animation and no talk animation is started.
		if (movementSystem != null && movementSystem.IsMoving(data.EntityId))
		{
			return;
		}
		
		// Uses speed 1 and the default 0.3 s fade.
		CrossFadeAnimation(data.EntityId, data.AnimationName, data.LoopAnimation);
	}
	
	/// <summary>
	/// Callback invoked when text display finishes.
	/// </summary>
	/// <param name="e">
	/// The original event.
	/// </param>
	private void OnSpeakTextStopped(MynosEvent e)
	{
		IntBoolData data = (IntBoolData) e.EventData;

		IMovementSystem movementSystem = Game.SystemManager.GetSystemDerivedFrom<IMovementSystem> ();
		// Int is the entity id. Idle is likewise skipped while the entity moves, and otherwise
		// starts only when Bool is set.
		if (movementSystem != null && movementSystem.IsMoving(data.Int))
		{
			return;
		}
		
		if (data.Bool)
		{
			Game.EventManager.FireImmediately(MynosActionType.PlayAnimationIdle, data.Int, "AnimationSystem.OnSpeakTextStopped");
		}
	}
	
	private void OnIsMoving(MynosEvent e)
	{
		int entityId = (int) e.EventData;
		// The walk override or "walk" is cross-faded as a loop with the default fade.
		string animationName = AnimationNameWalk;
		if(this.specialEntityWalks.ContainsKey(entityId))
		{
			animationName = this.specialEntityWalks[entityId];
		}
		
		CrossFadeAnimation(entityId, animationName, true);
	}
	
	private void OnSkipAnimation(MynosEvent e)
	{
		var data = (AnimationData)e.EventData;
		
		// A non-positive duration falls back to the clip's length. If no clip is found, the
		// duration stays non-positive and nothing below the time check runs.
		float animationDuration = data.Duration;
		if (animationDuration <= 0f)
		{
			GameObject animEntity = Game.EntitySystem.GetEntity(data.EntityId);
			Animation comp = animEntity.GetComponentInChildren<Animation>();
			if (comp != null)
			{
				AnimationClip clip = comp.GetClip(data.AnimationName);
				if (clip != null)
				{
					animationDuration = clip.length;
				}
			}
		}
		
		// EventAge is the time elapsed since the animation event. For example, a duration of 3 and
		// an age of 1.2 leave 1.8 s, so idle is queued at once and, with WaitToFinish, pending
		// delays from the same source are cut by up to 1.8 s.
		float timeLeft = animationDuration - e.EventAge;
		if (timeLeft > 0)
		{
			Game.EventManager.QueueEvent(MynosActionType.PlayAnimationIdle, data.EntityId, "AnimationSystem.OnSkipAnimation");
			if (data.WaitToFinish)
			{
				float timeLost = Game.EventManager.ShortenDelays(timeLeft, e.EventSource);
				// The time actually removed from the delays is also taken off the running
				// dialogue's Delay, but only when that dialogue's name equals the event source.
				DialogueSystem ds = ((MonoBehaviour)this.Game).GetComponent<DialogueSystem>();
				if (ds != null && ds.CurrentDialogue != null && ds.CurrentDialogue.Name == e.EventSource)
				{
					ds.Delay -= timeLost;
				}
			}
		}
		
		e.EventAge = 0f;
	}
	
	private void OnPauseGame(MynosEvent e)
	{
		var state = (bool)e.EventData;
		if (state)
		{
			// A second pause while already paused does nothing, so the saved speeds are not
			// overwritten with the zeros set by the first pause.
			if (this.pausedAnimationData == null)
			{
				// Freeze animations by default depending on the animation speed
				this.pausedAnimationData = new List<PausedAnimationData>();
				UnityEngine.Object[] anims = GameObject.FindSceneObjectsOfType(typeof(Animation));
				foreach(object obj in anims)
				{
					PausedAnimationData animFrozenData = new PausedAnimationData();
					animFrozenData.Anim = (Animation)obj;
					animFrozenData.AnimSpeeds = new Dictionary<string, float>();
					// Only the first speed per state name is stored, but every state is set to 0.
					foreach(AnimationState animState in animFrozenData.Anim)
					{
						if(!animFrozenData.AnimSpeeds.ContainsKey(animState.name))
						{
							animFrozenData.AnimSpeeds.Add(animState.name, animState.speed);
						}
						animState.speed = 0f;
					}
					this.pausedAnimationData.Add(animFrozenData);
				}
			}
		}
		else
		{
			if (this.pausedAnimationData != null)
			{
				// Unfreeze paused animations
				foreach(PausedAnimationData animFrozenData in this.pausedAnimationData)
				{
					// Animations destroyed while paused are skipped.
					if (animFrozenData.Anim == null)
					{
						continue;
					}
					foreach(string animName in animFrozenData.AnimSpeeds.Keys)
					{
						animFrozenData.Anim[animName].speed = animFrozenData.AnimSpeeds[animName];
					}
				}
				this.pausedAnimationData.Clear();
				// Resetting to null lets the next pause take a fresh snapshot.
				this.pausedAnimationData = null;
			}
		}
	}

	/// <summary>
	/// Copies each listed property into a new instance.
	/// </summary>
	private SpeechActionData CloneSpeechData(SpeechActionData toClone)
	{
		return new SpeechActionData
		{
			AnimationName = toClone.AnimationName,
			Delay = toClone.Delay,
			Duration = toClone.Duration,
			EntityId = toClone.EntityId,
			GuiSkin = toClone.GuiSkin,
			IdleAfterSpeech = toClone.IdleAfterSpeech,
			Intensity = toClone.Intensity,
			LoopAnimation = toClone.LoopAnimation,
			Position = toClone.Position,
			ShowAtEntityPosition = toClone.ShowAtEntityPosition,
			SoundName = toClone.SoundName,
			TextEntityId = toClone.TextEntityId,
			TextId = toClone.TextId,
			TextMsg = toClone.TextMsg,
			Volume = toClone.Volume,
			WaitBeforeNextAction = toClone.WaitBeforeNextAction
		};
	}
	
	/// <summary>
	/// Holds one Animation and its states' speeds by state name, captured at pause time.
	/// </summary>
	private class PausedAnimationData
	{
		public PausedAnimationData()
		{
		}
		
		public Animation Anim
		{
			get;
			set;
		}
		
		public Dictionary<string, float> AnimSpeeds
		{
			get;
			set;
		}
	}
}
