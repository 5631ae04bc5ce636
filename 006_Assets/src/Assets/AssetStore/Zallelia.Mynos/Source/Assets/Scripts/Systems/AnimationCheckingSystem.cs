using System;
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

		Game.EventManager.RegisterListener(MynosActionType.PLAY_CHARACTER_ANIMATION, OnPlayAnimation);
		Game.EventManager.RegisterListener(MynosActionType.PLAY_CHARACTERS_IDLE_ANIMATION, OnPlayAnimationIdle);
		Game.EventManager.RegisterListener(MynosActionType.SET_CAMERA_ANIMATION, OnPlayAnimation);

		Game.EventManager.RegisterListener(MynosActionType.SPEAK_TEXT, OnSpeakText);
		Game.EventManager.RegisterListener(MynosActionType.SET_TALKING_TO_MARK_TEXT, OnSpeakText);

		//subtitles
		Game.EventManager.RegisterListener(MynosActionType.SPEAK_SUBTITLE, OnSpeakText);
		Game.EventManager.RegisterListener(MynosActionType.SPEAK_SUBTITLE_AND_TRIGGER_AFTER_SPEAK, OnSpeakText);
		
	}

	public override void UpdateSystem(float dt)
	{
		base.UpdateSystem(dt);
		
		List<Animation> removeList = new List<Animation>();
		foreach (Animation anim in animatedObjects) {
			if (!anim.isPlaying && anim.GetClipCount() > 0) {
				EntityComponent entity = anim.GetComponentInChildren<EntityComponent>();
				if (anim.transform.parent != null) {
					entity = anim.transform.parent.GetComponentInChildren<EntityComponent>();
				}
		
				if (entity != null && !triedLastFrame.Contains(anim)) {
					int id = entity.Id;


					Animation idleAnimation = entity.GetComponentInChildren<Animation>();

					
					if (idleAnimation != null) {
						Game.EventManager.FireImmediately(MynosActionType.PLAY_CHARACTERS_IDLE_ANIMATION, id, "AnimationCheckingSystem.Update");
						triedLastFrame.Add(anim);
					} else {
						removeList.Add(anim);
					}
				} else {
					removeList.Add(anim);
				}
			} else {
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
		GameObject obj = Game.EntitySystem.GetEntity(id);
		if (obj != null) {
			Animation anim = obj.GetComponentInChildren<Animation>();
			
			if (anim != null && !animatedObjects.Contains(anim)) {
				
				animatedObjects.Add(anim);
			}
		}
	}

}
