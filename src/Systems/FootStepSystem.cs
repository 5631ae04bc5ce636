/*
 * Plays a looping footstep sound for a character while it moves and stops it when the character
 * reaches its destination or finishes rotating. Each character gets a child object named
 * FootstepSoundSource with an AudioSource, created on first movement and registered with the
 * entity system. Starting goes through a queued PlaySoundAtEntity event, while stopping calls the
 * AudioSource directly. SetWalkSound and ClearWalkSound events maintain a per-character clip
 * override; otherwise the default clip is used.
 */
using UnityEngine;
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

public class FootStepSystem : MynosSystem
{
    /// <summary>
    /// Clip name override per character ID; characters without an entry use defaultSoundName.
    /// </summary>
    private Dictionary<int, string> specialWalkSounds;

    private float footstepVolume = 1.0f;
    private string defaultSoundName = "generic_step_jane";

    public FootStepSystem()
    {
    }

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        specialWalkSounds = new Dictionary<int, string>();

        Game.EventManager.RegisterListener(MynosEventType.IsMoving, OnIsMoving);
        Game.EventManager.RegisterListener(MynosEventType.DestinationReached, OnDestinationReached);
        Game.EventManager.RegisterListener(MynosEventType.RotateToFinished, OnRotateToFinished);
        Game.EventManager.RegisterListener(MynosActionType.SetWalkSound, OnSetWalkSound);
        Game.EventManager.RegisterListener(MynosActionType.ClearWalkSound, OnClearWalkSound);
    }

    private void OnIsMoving(MynosEvent e)
    {
        int characterID = (int)(e.EventData);
        StartSound(characterID);
    }

    private void OnDestinationReached(MynosEvent e)
    {
        IntVector3FData data = (IntVector3FData)e.EventData;
        int characterID = data.Int;

        StopSound(characterID);
    }

    private void OnRotateToFinished(MynosEvent e)
    {
        int characterID = (int)(e.EventData);
        StopSound(characterID);
    }

    private void OnSetWalkSound(MynosEvent e)
    {
        // The SetIntActionData payload is reused: VariableValue carries the character ID and
        // VariableName carries the clip name. A repeated ID replaces the earlier clip.
        SetIntActionData data = e.EventData as SetIntActionData;
        int characterID = data.VariableValue;
        string soundName = data.VariableName;

        if (!specialWalkSounds.ContainsKey(characterID))
        {
            specialWalkSounds.Add(characterID, soundName);
        }
        else
        {
            specialWalkSounds[characterID] = soundName;
        }
    }

    private void OnClearWalkSound(MynosEvent e)
    {
        // Clearing an ID that has no override does nothing.
        int characterID = (int)e.EventData;
        
        if(specialWalkSounds.ContainsKey(characterID))
        {
            specialWalkSounds.Remove(characterID);
        }
    }

    private void StartSound(int characterID)
    {
        GameObject character = Game.EntitySystem.GetEntity(characterID);
       
        GameObject soundSource = null;
        
        // If several children share the name, the last one found is used.
        foreach (Transform child in character.transform)
        {
            if (child.gameObject.name.Equals("FootstepSoundSource"))
            {
                soundSource = child.gameObject;
            }
        }
        
        if (soundSource == null)
        {
            soundSource = new GameObject();
            soundSource.name = "FootstepSoundSource";
            soundSource.AddComponent<AudioSource>();
            soundSource.transform.parent = character.transform;
            soundSource.transform.localPosition = Vector3.zero;
            
            // Registered with the entity system; the sound event below addresses this object
            // through its EntityComponent's ID.
            Game.EntitySystem.AddEntity(soundSource);
        }

        SoundActionData soundData = new SoundActionData();
        soundData.EntityId = soundSource.GetComponent<EntityComponent>().EntityId;
	
		if (specialWalkSounds.ContainsKey(characterID))
		{
			soundData.ClipName = specialWalkSounds[characterID];
		}
		else
		{
        	soundData.ClipName = defaultSoundName;
		}

        // Looping keeps steps playing until StopSound runs on DestinationReached or
        // RotateToFinished.
        soundData.Loop = true;
        soundData.SoundType = MynosSoundType.Effect;
        soundData.Volume = footstepVolume;

        Game.EventManager.QueueEvent(MynosActionType.PlaySoundAtEntity, soundData);
    }

    private void StopSound(int characterID)
    {
        GameObject character = Game.EntitySystem.GetEntity(characterID);
        GameObject soundSource = null;
        
        foreach (Transform child in character.transform)
        {
            if (child.gameObject.name.Equals("FootstepSoundSource"))
            {
                soundSource = child.gameObject;
            }
        }
        
        // A character that never started walking has no source, so there is nothing to stop.
        if (soundSource != null)
        {
            soundSource.audio.Stop();
        }
    }
	
}
