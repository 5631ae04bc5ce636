/*
 * Tracks the Animation components of entities that were told to animate or speak. When one has
 * stopped, it fires PlayAnimationIdle for that entity. The event handlers add each entity's
 * Animation to animatedObjects, and UpdateSystem scans that list every tick. triedLastFrame marks
 * animations that have already been sent an idle request. If such an animation is still stopped on
 * a later tick, it is dropped instead of asked again. Animations are also dropped when no entity
 * or idle Animation is found. The list is cleared on level load.
 */
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using UnityEngine;

class AnimationCheckingSystem : MynosSystem
{

	private List<Animation> animatedObjects = new List<Animation>();
	private List<Animation> triedLastFrame = new List<Animation>();


	public override void InitSystem(Zallelia.Mynos.IGame game)
	{
		base.InitSystem(game);

		Game.EventManager.RegisterListener(MynosActionType.PlayAnimation, OnPlayAnimation);
		Game.EventManager.RegisterListener(MynosActionType.PlayAnimationIdle, OnPlayAnimationIdle);
		Game.EventManager.RegisterListener(MynosActionType.PlayCameraAnimation, OnPlayAnimation);

		Game.EventManager.RegisterListener(MynosActionType.SpeakText, OnSpeakText);
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextAtPosition, OnSpeakText);

		//subtitles
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextById, OnSpeakText);
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextByIdAtPosition, OnSpeakText);
		
	}

	public override void UpdateSystem(float dt)
	{
		base.UpdateSystem(dt);
		
		// Removals are collected here and applied after the loop, because a List cannot be changed
		// during foreach.
		List<Animation> removeList = new List<Animation>();
		foreach (Animation anim in animatedObjects) {
			// Animations with no clips fall into the else branch and stay tracked.
			if (!anim.isPlaying && anim.GetClipCount() > 0) {
				EntityComponent entity = anim.GetComponentInChildren<EntityComponent>();
				if (anim.transform.parent != null) {
					// When a parent exists, the entity found from the parent replaces the one
					// found on the object itself.
					entity = anim.transform.parent.GetComponentInChildren<EntityComponent>();
				}
		
				// If the idle request from an earlier tick did not restart playback, this fails
				// and the animation is removed from tracking.
				if (entity != null && !triedLastFrame.Contains(anim)) {
					int id = entity.Id;


					Animation idleAnimation = entity.GetComponentInChildren<Animation>();

					
					if (idleAnimation != null) {
						Game.EventManager.FireImmediately(MynosActionType.PlayAnimationIdle, id, "AnimationCheckingSystem.Update");
						triedLastFrame.Add(anim);
					} else {
						removeList.Add(anim);
					}
				} else {
					removeList.Add(anim);
				}
			} else {
				// Playing again clears the mark, so a later stop sends a new idle request.
				if (triedLastFrame.Contains(anim)) {
					triedLastFrame.Remove(anim);
				}
				
			}
		}
		
		
		foreach (Animation remove in removeList) {
			animatedObjects.Remove(remove);
		}
		
		
	}

	void OnLevelWasLoaded(int level)
	{
		animatedObjects.Clear();
	}


	private void OnPlayAnimation(MynosEvent e)
	{
		// If the data is not AnimationData, 'as' yields null and the next line throws.
		AnimationData data = e.EventData as AnimationData;

		AddObject(data.EntityId);

	}

	private void OnPlayAnimationIdle(MynosEvent e)
	{
		int id = (int)e.EventData;
		AddObject(id);
	}
	
	
	private void OnSpeakText(MynosEvent e)
	{
		SpeechActionData data = e.EventData as SpeechActionData;

		AddObject(data.EntityId);
	}
	
	/// <summary>
	/// Adds an entity by id to the check list.
	/// </summary>
	/// <param name="id"></param>
	private void AddObject(int id)
	{
		// Ids with no entity or no Animation are ignored, and duplicates are added only once.
		GameObject obj = Game.EntitySystem.GetEntity(id);
		if (obj != null) {
			Animation anim = obj.GetComponentInChildren<Animation>();
			
			if (anim != null && !animatedObjects.Contains(anim)) {
				
				animatedObjects.Add(anim);
			}
		}
	}

}
