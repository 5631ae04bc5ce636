using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.Triggers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls sound resources received over an event queue.
/// </summary>
public class SoundSystem : MynosSystem
{
    #region fields

    private IAssetSystem assetSystem;

    /// <summary>
    /// Contains all loaded audio clips.
    /// </summary>
    private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Entries are keyed by entity id, so a second sound on the same entity reuses and overwrites
    /// the first entry.
    /// </summary>
    private Dictionary<int, SoundSourceData> playingSoundsData = new Dictionary<int, SoundSourceData>();

    /// <summary>
    /// This holds speech whose entity ended up with no playing entry, because there was no clip or
    /// no AudioSource. The stop notification is then timed from the scripted Duration.
    /// </summary>
    private List<DeadSpeaktextHolder> deadSpeakTexts = new List<DeadSpeaktextHolder>();

    private string audioSourceNamePrefix = "Audioclip: ";

    /// <summary>
    /// Saves the SpeechTriggerName that ends with
    /// a shift to idle.
    /// Is empty if no shift to idle should be started at the end of a SpeechAction
    /// </summary>
    private string speakTextActive = string.Empty;

    #endregion

    #region properties

    /// <summary>
    /// All five volumes start at 0 until their Set...Volume event is handled. InitSystem queues
    /// those events from the settings.
    /// </summary>
    public float EffectVolume { get; private set; }

    public float MusicVolume { get; private set; }

    public float OverallVolume { get; private set; }

    public float SpeechVolume { get; private set; }

    public float VideoVolume { get; private set; }

    /// <summary>
    /// Saves the SpeechTriggerName that ends with
    /// a shift to idle.
    /// Is empty if no shift to idle should be started at the end of a SpeechAction
    /// </summary>
    public string SpeakTextActive
    {
        get { return this.speakTextActive; }
        set { this.speakTextActive = value;}
    }

    #endregion

    #region overrides

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        assetSystem = Game.SystemManager.GetSystemDerivedFrom<IAssetSystem>();

        Game.EventManager.RegisterListener(MynosActionType.PlaySoundAtEntity, OnPlaySoundAtEntity);
        Game.EventManager.RegisterListener(MynosActionType.PlaySoundAtPosition, OnPlaySoundAtPosition);
        Game.EventManager.RegisterListener(MynosActionType.Play2DSound, OnPlay2DSound);

        Game.EventManager.RegisterListener(MynosActionType.FadePlaySoundAtEntity, OnFadePlaySoundAtEntity);
        Game.EventManager.RegisterListener(MynosActionType.FadePlaySoundAtPosition, OnFadePlaySoundAtPosition);
        Game.EventManager.RegisterListener(MynosActionType.FadePlay2DSound, OnFadePlay2DSound);

        Game.EventManager.RegisterListener(MynosActionType.FadeOutSound, OnFadeOutSound);

        Game.EventManager.RegisterListener(MynosActionType.StopSound, OnStopSound);
        Game.EventManager.RegisterListener(MynosActionType.UnloadSoundAssets, OnUnloadSoundAssets);

        Game.EventManager.RegisterListener(MynosActionType.StartShaking, OnShake);

        Game.EventManager.RegisterListener(MynosActionType.SpeakText, OnSpeakText);
        Game.EventManager.RegisterListener(MynosActionType.SpeakTextById, OnSpeakText);
        Game.EventManager.RegisterListener(MynosActionType.SpeakTextLipSynced, OnSpeakText);

        Game.EventManager.RegisterListener(MynosActionType.SpeakTextAtPosition, OnSpeakTextAtPosition);
        Game.EventManager.RegisterListener(MynosActionType.SpeakTextByIdAtPosition, OnSpeakTextAtPosition);

        // set audio volume
        Game.EventManager.RegisterListener(MynosActionType.SetEffectVolume, OnSetVolume);
        Game.EventManager.RegisterListener(MynosActionType.SetOverallVolume, OnSetVolume);
        Game.EventManager.RegisterListener(MynosActionType.SetSpeechVolume, OnSetVolume);
        Game.EventManager.RegisterListener(MynosActionType.SetMusicVolume, OnSetVolume);
        Game.EventManager.RegisterListener(MynosActionType.SetVideoVolume, OnSetVolume);

        Game.EventManager.RegisterListener(MynosActionType.SkipCutscene, OnSkipCutscene);

        Game.EventManager.RegisterListener(MynosActionType.ChangeScene, OnChangeScene);
        Game.EventManager.RegisterListener(MynosEventType.SceneChanged, OnSceneChanged);

        Game.EventManager.RegisterListener(MynosActionType.PauseGame, OnPauseGame);

        // after a SkipCutscene all play audio events have to be skipped.
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextAtPosition, OnSkipSpeakText);
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextByIdAtPosition, OnSkipSpeakText);
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakText, OnSkipSpeakText);
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextLipSynced, OnSkipSpeakText);
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextById, OnSkipSpeakText);

        // play game settings
        var settingsSystem = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
        if (settingsSystem != null)
        {
            var userSettings = settingsSystem.GetUserSettings<MynosGameSettings>("User");
            if (userSettings == null)
            {
                userSettings = settingsSystem.GetDefaultSettings();
            }
            Game.EventManager.QueueEvent(MynosActionType.SetOverallVolume, userSettings.VolumeOverall);
            Game.EventManager.QueueEvent(MynosActionType.SetEffectVolume, userSettings.VolumeEffect);
            Game.EventManager.QueueEvent(MynosActionType.SetSpeechVolume, userSettings.VolumeVoice);
            Game.EventManager.QueueEvent(MynosActionType.SetMusicVolume, userSettings.VolumeMusic);
            Game.EventManager.QueueEvent(MynosActionType.SetVideoVolume, userSettings.VolumeVideo);
        }

    }

    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);

        // Keys are collected first because DestroySound removes entries, and removing from the
        // dictionary during the foreach would throw.
        List<int> sourceDataToClean = new List<int>();

        foreach (KeyValuePair<int, SoundSourceData> soundSourceData in this.playingSoundsData)
        {
            // Paused AudioSources report isPlaying false, so nothing is cleaned up while
            // Game.Pause is set.
            if (soundSourceData.Value.AudioSource != null && !soundSourceData.Value.AudioSource.isPlaying && !Game.Pause)
            {
                // A looping source counts as finished only when it has stopped with its volume
                // faded or set to about zero. A non-looping source is finished as soon as it
                // stops.
                if (!soundSourceData.Value.AudioSource.loop
                    || soundSourceData.Value.CurrentVolume <= 1e-06f)
                {
                    sourceDataToClean.Add(soundSourceData.Key);
                }
            }
        }

        foreach (int objectID in sourceDataToClean)
        {
            SoundSourceData sourceData = this.playingSoundsData[objectID];
            // A finished speech publishes its entity as CurrentVoice, then SpeakTextStopped with
            // the entity id and IdleAfterSpeech. Both are queued, not fired.
            if (sourceData.SoundType == MynosSoundType.Speech)
            {
                IntBoolData deadSpeakTextData = new IntBoolData();
                deadSpeakTextData.Int = objectID;
                deadSpeakTextData.Bool = sourceData.IdleAfterSpeech;

                Game.EventManager.QueueEvent(
                    MynosActionType.SetInt, new SetIntActionData(ReservedVariable.CurrentVoice.ToString(), objectID),
                    "SoundSystem.UpdateSystem");

                Game.EventManager.QueueEvent(
                    MynosEventType.SpeakTextStopped,
                    deadSpeakTextData, "SoundSystem.UpdateSystem");

                this.speakTextActive = string.Empty;
            }
            // This comes after reading sourceData, because DestroySound removes the entry.
            DestroySound(objectID);
        }

        // if a talking entity has been destroyed
        // and its sound has been played through (and been destroyed)
        // the game has to be notified that the entity is no longer talking
        List<DeadSpeaktextHolder> finishedDeadSpeakTexts = new List<DeadSpeaktextHolder>();
        foreach (DeadSpeaktextHolder holder in this.deadSpeakTexts)
        {
            // This counts down with dt whether or not Game.Pause is set.
            holder.TimeRemaining -= dt;
            if (holder.TimeRemaining <= 0.0f)
            {
                Game.EventManager.QueueEvent(
                    MynosActionType.SetInt, new SetIntActionData(ReservedVariable.CurrentVoice.ToString(), holder.CharacterID),
                    "SoundSystem.UpdateSystem");

                Game.EventManager.QueueEvent(MynosEventType.SpeakTextStopped,
                                             new IntBoolData(holder.CharacterID, holder.IdleAfterSpeech),
                                             "SoundSystem.UpdateSystem");

                finishedDeadSpeakTexts.Add(holder);
            }
        }

        // Removal is deferred for the same reason as sourceDataToClean above.
        foreach (DeadSpeaktextHolder holder in finishedDeadSpeakTexts)
        {
            this.deadSpeakTexts.Remove(holder);
        }
    }

    /// <summary>
    /// Fade out all music.
    /// </summary>
    /// <param name="e">Mynos Event.</param>
    private void OnChangeScene(MynosEvent e)
    {
        // Music is kept alive through the load and marked so that OnSceneChanged keeps its entry.
        // It is then faded out over 3 seconds and stopped. Sources already carrying
        // DontDestroyComponent are left as they are.
        foreach (SoundSourceData soundData in this.playingSoundsData.Values)
        {
            if (soundData.SoundType == MynosSoundType.Music)
            {
                if (soundData.AudioSource.gameObject.GetComponent<DontDestroyComponent>() == null)
                {
                    UnityEngine.Object.DontDestroyOnLoad(soundData.AudioSource.gameObject);
                    soundData.DontStopOnSceneChange = true;
                }
                StartCoroutine(FadeSound(soundData, 3.0f, true));
            }
        }
    }

    /// <summary>
    /// As all entities are deleted due to changing scene, the respective sounds need to be stopped.
    /// </summary>
    /// <param name="e">Mynos Event.</param>
    private void OnSceneChanged(MynosEvent e)
    {
        // Only the bookkeeping is dropped here. Nothing is stopped or destroyed, and music flagged
        // in OnChangeScene keeps its entry.
        List<int> entityIdsToRemove = new List<int>();
        foreach (KeyValuePair<int, SoundSourceData> audioData in this.playingSoundsData)
        {
            if (!audioData.Value.DontStopOnSceneChange)
            {
                entityIdsToRemove.Add(audioData.Key);
            }
        }
        foreach (int entityId in entityIdsToRemove)
        {
            this.playingSoundsData.Remove(entityId);
        }

        // The clip cache is emptied, so the next play loads clips again through the asset system.
        this.audioClips.Clear();

        this.deadSpeakTexts.Clear();
    }

    /// <summary>
    /// Pause/unpause playing sounds.
    /// </summary>
    /// <param name="e">Mynos Event.</param>
    private void OnPauseGame(MynosEvent e)
    {
        bool pause = (bool)e.EventData;
        foreach (SoundSourceData sourceData in this.playingSoundsData.Values)
        {
            if (pause)
            {
                sourceData.AudioSource.Pause();
            }
            else if (!sourceData.AudioSource.isPlaying)
            {
                sourceData.AudioSource.Play();
            }
        }
    }

    #endregion

    #region public methods

    /// <summary>
    /// A missing asset returns null and is not cached, so every call retries the load. An asset
    /// that is not an AudioClip makes the cast throw.
    /// </summary>
    public AudioClip LoadSound(string clipName)
    {
        AudioClip resource;

        if (!audioClips.TryGetValue(clipName, out resource))
        {
            var obj = assetSystem.LoadAssetByName(clipName);

            if (obj == null)
            {
                Game.LogSystem.Warn(string.Format("Resource \"{0}\" cannot be found.", clipName));

                return null;
            }

            resource = (AudioClip)obj;
            audioClips.Add(clipName, resource);
        }

        return resource;
    }

    #endregion

    #region Event handling functions

    /// <summary>
    /// Starts playback of the requested music with the given volume.
    /// </summary>
    /// <param name="e">Event containing the clipname, type and volume of the sound.</param>
    private void OnPlaySoundAtEntity(MynosEvent e)
    {
        if (!e.GetSkipped())
        {
            SoundActionData soundData = (SoundActionData)e.EventData;
            this.PlaySound(soundData.ClipName, soundData.SoundType, soundData.Volume, soundData.Loop, soundData.EntityId, soundData.Alive, 0.0f, false);
        }
    }

    private void OnPlaySoundAtPosition(MynosEvent e)
    {
        if (!e.GetSkipped())
        {
            SoundActionData soundData = (SoundActionData)e.EventData;
            this.PlaySound(soundData.ClipName, soundData.SoundType, soundData.Volume, soundData.Loop, soundData.Position.ToUnityVector(), soundData.Alive, 0.0f);
        }
    }

    private void OnFadeOutSound(MynosEvent e)
    {
        FadeOutSoundData data = (FadeOutSoundData)e.EventData;
        if (!string.IsNullOrEmpty(data.ClipName))
        {
            this.StopSound(data.ClipName, data.FadeOutTime);
        }
    }

    private void OnShake(MynosEvent e)
    {
        ShakeData data = (ShakeData)e.EventData;
        if (!string.IsNullOrEmpty(data.SoundFileName))
        {
            this.PlaySound(data.SoundFileName, MynosSoundType.Effect, data.SoundVolume, false, data.EntityId, false, 0.0f, false);
        }
    }

    private void OnSpeakText(MynosEvent e)
    {
        // The trigger name stays here until the speech is cleaned up in UpdateSystem.
        this.speakTextActive = e.EventSource;
        SpeechActionData data = (SpeechActionData)e.EventData;

        // These fire synchronously, so listeners see CurrentVoice before SpeakTextStarted, and
        // both before playback begins.
        Game.EventManager.FireImmediately(MynosActionType.SetInt, new SetIntActionData(ReservedVariable.CurrentVoice.ToString(), data.EntityId), "SoundSystem.OnSpeakText");
        Game.EventManager.FireImmediately(MynosEventType.SpeakTextStarted, null, "SoundSystem.OnSpeakText");

        this.PlaySound(data.SoundName, MynosSoundType.Speech, data.Volume, false, data.EntityId, false, 0.0f, false);

        // If PlaySound dropped the entry, a holder emulates the speech end. With Duration 2.5,
        // SpeakTextStopped follows about 2.5 s later.
        if (this.playingSoundsData.ContainsKey(data.EntityId))
        {
            this.playingSoundsData[data.EntityId].IdleAfterSpeech = data.IdleAfterSpeech;
        }
        else
        {
            DeadSpeaktextHolder deadSpeaktextHolder = new DeadSpeaktextHolder();
            deadSpeaktextHolder.CharacterID = data.EntityId;
            deadSpeaktextHolder.IdleAfterSpeech = data.IdleAfterSpeech;
            deadSpeaktextHolder.TimeRemaining = data.Duration;
            this.deadSpeakTexts.Add(deadSpeaktextHolder);
        }
    }

    private void OnSpeakTextAtPosition(MynosEvent e)
    {
        SpeechActionData data = (SpeechActionData)e.EventData;

        // This goes through the 2D overload at the origin, so the speech gets its own GameObject,
        // which is destroyed when finished. IdleAfterSpeech is always true here.
        int soundId = this.PlaySound(data.SoundName, MynosSoundType.Speech, data.Volume, false, false, 0.0f);

        if (this.playingSoundsData.ContainsKey(soundId))
        {
            this.playingSoundsData[soundId].IdleAfterSpeech = true;
        }
    }

    /// <summary>
    /// Starts playback of the requested music with the given volume.
    /// </summary>
    /// <param name="e">Event containing the clipname, type and volume of the sound.</param>
    private void OnPlay2DSound(MynosEvent e)
    {
        if (!e.GetSkipped())
        {
            SoundActionData soundData = (SoundActionData)e.EventData;
            this.PlaySound(soundData.ClipName, soundData.SoundType, soundData.Volume, soundData.Loop, soundData.Alive, 0.0f);
        }
    }

    private void OnFadePlay2DSound(MynosEvent e)
    {
        if (!e.GetSkipped())
        {
            SoundActionData soundData = (SoundActionData)e.EventData;
            this.PlaySound(soundData.ClipName, soundData.SoundType, soundData.Volume, soundData.Loop, soundData.Alive, soundData.FadeTime);
        }
    }

    private void OnFadePlaySoundAtEntity(MynosEvent e)
    {
        if (!e.GetSkipped())
        {
            SoundActionData soundData = (SoundActionData)e.EventData;
            this.PlaySound(soundData.ClipName, soundData.SoundType, soundData.Volume, soundData.Loop, soundData.EntityId, soundData.Alive, soundData.FadeTime, false);
        }
    }

    private void OnFadePlaySoundAtPosition(MynosEvent e)
    {
        if (!e.GetSkipped())
        {
            SoundActionData soundData = (SoundActionData)e.EventData;
            this.PlaySound(soundData.ClipName, soundData.SoundType, soundData.Volume, soundData.Loop, soundData.Position.ToUnityVector(), soundData.Alive, soundData.FadeTime);
        }
    }

    /// <summary>
    /// Stops the sound with the clipName and removes it from the list of played sounds.
    /// </summary>
    /// <param name="e">Event containing clipName (string) of the sound.</param>
    private void OnStopSound(MynosEvent e)
    {
        StopSound((string)e.EventData);
    }

    /// <summary>
    /// Unloads the audio clips file
    /// </summary>
    /// <param name="e"></param>
    private void OnUnloadSoundAssets(MynosEvent e)
    {
        UnloadSoundAssets();
    }

    private void OnSkipCutscene(MynosEvent e)
    {
        // destroy all AudioSource components in the game that are not part of the game entities (&c.)
        AudioSource[] audioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        foreach (AudioSource audioSource in audioSources)
        {
            audioSource.Stop();
        }
    }

    #endregion

    #region private methods

    private int PlaySound(string clipName, MynosSoundType soundType, float volume, bool loop, bool alive, float fadeTime)
    {
        // Sounds that don't belong to an entity or a position (music) get a 2d position
        return this.PlaySound(clipName, soundType, volume, loop, new Vector3(0, 0, 0), alive, fadeTime);
    }

    /// <summary>
    /// Every call creates its own GameObject and registers it as an entity. Its entity id becomes
    /// the playingSoundsData key. destroyWhenFinished is true, so DestroySound removes the object
    /// as well.
    /// </summary>
    private int PlaySound(string clipName, MynosSoundType soundType, float volume, bool loop, Vector3 position, bool alive, float fadeTime)
    {
        // every sound gets its own entity.
        GameObject soundGo = new GameObject();
        soundGo.name = this.audioSourceNamePrefix + clipName;
        soundGo.transform.position = position;
        soundGo.AddComponent<AudioSource>();
        Game.EntitySystem.AddEntity(soundGo);

        int soundId = soundGo.GetComponent<EntityComponent>().Id;
        this.PlaySound(clipName, soundType, volume, loop, soundId, alive, fadeTime, true);
        return soundId;
    }

    private void PlaySound(string clipName, MynosSoundType soundType, float volume, bool loop, int entityId, bool alive, float fadeTime, bool destroyWhenFinished)
    {
        // Speech clips are looked up under the voice language folder, and the prefixed name is
        // also the stored ClipName.
        if (soundType == MynosSoundType.Speech)
        {
            clipName = Game.VoiceLanguage + "/" + clipName;
        }
        if (clipName == null)
        {
            throw new ArgumentNullException("clipName");
        }

        AudioClip clip;

        if (!audioClips.TryGetValue(clipName, out clip))
        { 
            clip = this.LoadSound(clipName); 
        }

        SoundSourceData soundSourceData = null;

        // A sound on an entity that already has an entry replaces the clip on the same
        // AudioSource.
        if (!this.playingSoundsData.ContainsKey(entityId))
        {
            soundSourceData = new SoundSourceData();
            this.playingSoundsData.Add(entityId, soundSourceData);

            GameObject entityObject = Game.EntitySystem.GetEntity(entityId);
            if (entityObject != null)
            {
                if (entityObject.audio == null)
                {
                    entityObject.AddComponent<AudioSource>();
                }
                soundSourceData.AudioSource = entityObject.audio;
            }
        }
        else
        {
            soundSourceData = this.playingSoundsData[entityId];
        }

        soundSourceData.ScriptedVolume = volume;
        soundSourceData.ClipName = clipName;
        soundSourceData.SoundType = soundType;
        soundSourceData.DestroySourceWhenFinished = destroyWhenFinished;

        // The fields are set before this check so that DestroySound knows whether to destroy a
        // created GameObject.
        if (clip == null || soundSourceData.AudioSource == null)
        {
            this.DestroySound(entityId);
            return; // if no audioClip or no entity to play it at is found, nothing to do here 
        }

        soundSourceData.AudioSource.clip = clip;
        soundSourceData.AudioSource.loop = loop;
        soundSourceData.AudioSource.volume = this.calculateVolume(soundSourceData.SoundType, soundSourceData.ScriptedVolume);

        // A fade-in restarts from volume 0. A non-looping sound also gets a fade-out that ends
        // with the clip. For a 10 s clip and a 2 s fade, it starts at 8 s.
        if (fadeTime > 0.0f)
        {
            StartCoroutine(FadeSound(soundSourceData, fadeTime, false));
            if (!loop)
            {
                StartCoroutine(FadeSoundDelayed(soundSourceData, clip.length, fadeTime));
            }
        }

        // alive adds DontDestroyComponent, which OnChangeScene checks to skip music that already
        // persists.
        soundSourceData.DontStopOnSceneChange = alive;
        if (alive)
        { // Sound that shall be played through the scene change
            soundSourceData.AudioSource.gameObject.AddComponent<DontDestroyComponent>();
        }

        soundSourceData.AudioSource.Play();
    }

    private void StopSound(string clipName)
    {
        this.StopSound(clipName, 0.0f);
    }

    private void StopSound(string clipName, float fadeTime)
    {
        bool foundSound = false;

        if (clipName == null)
        {
            throw new ArgumentNullException("clipName");
        }

        // Every entry with this clip name is stopped, not just the first.
        foreach (SoundSourceData sourceData in this.playingSoundsData.Values)
        {
            if (sourceData.ClipName.Equals(clipName))
            {
                if (fadeTime > 0.0f)
                {
                    StartCoroutine(FadeSound(sourceData, fadeTime, true));
                }
                else
                {
                    // The volume is set to 0 so that UpdateSystem also cleans up looping sources.
                    sourceData.CurrentVolume = 0.0f;
                    sourceData.AudioSource.Stop();
                }
                foundSound = true;
            }
        }

        // retry in case the voice language is missing from clipName
        if (!foundSound && !clipName.StartsWith(Game.VoiceLanguage))
        {
            StopSound(Game.VoiceLanguage + "/" + clipName, fadeTime);
        }
        else if (!foundSound)
        {
            Debug.LogError(string.Format("{0} is no played sound.", clipName));
        }
    }

    private IEnumerator FadeSoundDelayed(SoundSourceData sourceData, float sourceLength, float fadeTime)
    {
        // The wait covers the clip length minus the fade, and it counts only unpaused time.
        sourceLength -= fadeTime;
        while (sourceLength > 0.0f)
        {
            if (!Game.Pause)
            {
                sourceLength -= Time.deltaTime;
            }
            yield return 0;
        }
        StartCoroutine(FadeSound(sourceData, fadeTime, true));
    }

    private IEnumerator FadeSound(SoundSourceData sourceData, float fadeTime, bool fadingOut)
    {
        // fadeSteps is volume per second, taken from the current volume. Callers pass fadeTime >
        // 0. A fade-in computed from 0.6 over 3 s rises at 0.2/s back to 0.6.
        float fadeSteps = sourceData.CurrentVolume / fadeTime;
        if (fadingOut)
        {
            // The AudioSource check guards against DestroySound clearing it mid-fade.
            while (sourceData.AudioSource != null && sourceData.CurrentVolume > 0.0)
            {
                if (!Game.Pause)
                {
                    sourceData.CurrentVolume -= fadeSteps * Time.deltaTime;
                }
                yield return null;
            }
            if (sourceData.AudioSource != null)
            {
                sourceData.AudioSource.Stop();
            }
        }
        else
        {
            sourceData.CurrentVolume = 0.0f;
            while (sourceData.AudioSource != null && sourceData.CurrentVolume < (fadeSteps * fadeTime))
            {
                if (!Game.Pause)
                {
                    sourceData.CurrentVolume += fadeSteps * Time.deltaTime;
                }

                // The fade-in also stops early once it reaches the volume the current settings
                // give.
                if (sourceData.CurrentVolume >= this.calculateVolume(sourceData.SoundType, sourceData.ScriptedVolume))
                {
                    break;
                }
                yield return null;
            }
        }
    }

    private void UnloadSoundAssets()
    {
        // stop all playings sounds / end audioHelpers
        foreach (SoundSourceData soundData in this.playingSoundsData.Values)
        {
            if (soundData.AudioSource != null)
            {
                soundData.AudioSource.Stop();
            }
        }
        // This iterates over a copy, because DestroySound removes keys.
        foreach (int soundDataID in new List<int>(this.playingSoundsData.Keys))
        {
            this.DestroySound(soundDataID);
        }

        // free the sound assets
        foreach (AudioClip sound in audioClips.Values)
        {
            this.assetSystem.FreeAsset(sound);
        }

        // clear all playing sounds data
        this.playingSoundsData.Clear();

        // clear all loaded audioclips
        this.audioClips.Clear();
    }

    /// <summary>
    /// Destroys a sound object manually.
    /// </summary>
    /// <param name="soundObjectID">soundObjectID of the sound to stop (= entityID)</param>
    private void DestroySound(int soundObjectID)
    {
        if (this.playingSoundsData.ContainsKey(soundObjectID))
        {
            SoundSourceData sourceData = this.playingSoundsData[soundObjectID];
            // Only sounds with their own GameObject are destroyed. AudioSources on existing
            // entities stay on their entity.
            if (sourceData.DestroySourceWhenFinished)
            {
                // destroy entity with audio source as its own entity (sound not played at any entity position)
                UnityEngine.Object.Destroy(sourceData.AudioSource.gameObject);
                sourceData.AudioSource = null;
            }
            this.playingSoundsData.Remove(soundObjectID);
        }
    }

    /// <summary>
    /// Calculates the volume of the sound (mix of soundType-specific, overall, and scripted volume).
    /// </summary>
    /// <param name="soundType">MynosSoundType of the sound to play.</param>
    /// <param name="volume">Scripted volume of the sound to play.</param>
    /// <returns>The calculated volume of a sound given its soundType and scripted volume.</returns>
    private float calculateVolume(MynosSoundType soundType, float volume)
    {
        // Sound types not listed below play at 1.0, whatever the scripted volume.
        float calculatedVolume = 1.0f;

        switch (soundType)
        {
        case MynosSoundType.Effect:
            // The volumes multiply: scripted 0.8, overall 0.5 and effect 0.5 give 0.2.
            calculatedVolume = volume * OverallVolume * EffectVolume;
            break;
        case MynosSoundType.Music:
            calculatedVolume = volume * OverallVolume * MusicVolume;
            break;
        case MynosSoundType.Overall:
            calculatedVolume = volume * OverallVolume;
            break;
        case MynosSoundType.Speech:
            ISettingsSystem settingsSystem = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
            // Speech is also scaled by a per-language level from the default settings, keyed by
            // the lowercased voice language.
            float masterVoiceAudioLevel = settingsSystem.GetDefaultSettings().MasterVoiceAudioLevel.GetValue(Game.VoiceLanguage.ToLower());
            calculatedVolume = volume * OverallVolume * SpeechVolume * masterVoiceAudioLevel;
            break;
        case MynosSoundType.Video:
            calculatedVolume = volume * OverallVolume * VideoVolume;
            break;
        }

        return calculatedVolume;
    }

    /// <summary>
    /// Gets a value [0.0,1.0] representing volume of effects,
    /// multiplies value if different volume types are affected and sets volume accordingly
    /// :effects: Considered soundType.
    /// </summary>
    /// <param name="e">MynosAction EventData (float) Value to set volume to [0.0,1.0].</param>
    private void OnSetVolume(MynosEvent e)
    {
        float value = (float)e.EventData;
        // Values are clamped to [0,1], for example 1.4 becomes 1.0.
        if (value < 0.0f)
        {
            value = 0.0f;
        }
        else if (value > 1.0f)
        {
            value = 1.0f;
        }

        switch ((MynosActionType)e.EventType)
        {
        case MynosActionType.SetEffectVolume:
            EffectVolume = value;
            foreach (KeyValuePair<int, SoundSourceData> sourceData in this.playingSoundsData)
            {
                if (sourceData.Value.SoundType == MynosSoundType.Effect)
                {
                    this.SetVolumeHelper(sourceData.Value, MynosSoundType.Effect);
                }
            }
            break;
        case MynosActionType.SetMusicVolume:
            MusicVolume = value;
            foreach (KeyValuePair<int, SoundSourceData> sourceData in this.playingSoundsData)
            {
                if (sourceData.Value.SoundType == MynosSoundType.Music)
                {
                    this.SetVolumeHelper(sourceData.Value, MynosSoundType.Music);
                }
            }
            break;
        // The overall volume recomputes every source; the other types update only their own
        // sources.
        case MynosActionType.SetOverallVolume:
            OverallVolume = value;
            foreach (KeyValuePair<int, SoundSourceData> sourceData in this.playingSoundsData)
            {
                this.SetVolumeHelper(sourceData.Value, sourceData.Value.SoundType);
            }
            break;
        case MynosActionType.SetSpeechVolume:
            SpeechVolume = value;
            foreach (KeyValuePair<int, SoundSourceData> sourceData in this.playingSoundsData)
            {
                if (sourceData.Value.SoundType == MynosSoundType.Speech)
                {
                    this.SetVolumeHelper(sourceData.Value, MynosSoundType.Speech);
                }
            }
            break;
        case MynosActionType.SetVideoVolume:
            VideoVolume = value;
            foreach (KeyValuePair<int, SoundSourceData> sourceData in this.playingSoundsData)
            {
                if (sourceData.Value.SoundType == MynosSoundType.Video)
                {
                    this.SetVolumeHelper(sourceData.Value, MynosSoundType.Video);
                }
            }
            break;
        default:
            break;
        }
    }

    private void SetVolumeHelper(SoundSourceData sourceData, MynosSoundType soundType)
    {
        if (sourceData.AudioSource != null)
        {
            // Writing CurrentVolume here overrides any fade in progress on that source.
            sourceData.CurrentVolume = this.calculateVolume(soundType, sourceData.ScriptedVolume);
        }
        else
        {
            Debug.LogWarning("Trying to change volume of deleted audio source: \n" + sourceData.ToString());
        }
    }



    /**
     * Skip the playing sound.
     * :effects: Considered soundType.
     *
     * @param e (MynosActionType.Play2DSound)
     */
    private void OnSkipSound(MynosEvent e)
    {
        // For music: Ignore this, if Loop is set
        SoundActionData data = (SoundActionData)e.EventData;
        if (!data.Loop)
        {
            this.StopSound(data.ClipName);
        }

        // Skip all other events with the same type
        e.EventAge = 0.0f;
    }

    private void OnSkipSpeakText(MynosEvent e)
    {
        // Skip the speech audio
        SpeechActionData data = (SpeechActionData)e.EventData;

        // Load real duration of the speech.
        // Needed for delay calculation in a dialogue with a speaking character
        if (data.Duration <= 0.0f && this.audioClips.ContainsKey(Game.VoiceLanguage + "/" + data.SoundName))
        {
            AudioClip clip = this.audioClips[Game.VoiceLanguage + "/" + data.SoundName];
            data.Duration = clip.length;
        }

        // A 4 s clip whose event is 1.5 s old leaves 2.5 s to cut from the pending delays.
        float delayingTimeLeft = data.Duration - e.EventAge;
        if (delayingTimeLeft > 0.0f)
        {
            // The unprefixed name is passed on, and StopSound's language retry finds the clip.
            this.StopSound(data.SoundName);
            if (data.WaitBeforeNextAction)
            {
                this.RecalculateDelaysAfterSkip(delayingTimeLeft, data.SoundName, e.EventSource);
            }
        }

        // in case the entity is blocked (by another InSpeechAnimation action or the DeadSpeaktextHolder)
        for (int i = 0; i < this.deadSpeakTexts.Count; i++)
        {
            DeadSpeaktextHolder holder = this.deadSpeakTexts[i];
            if (holder.CharacterID == data.EntityId)
            {
                this.deadSpeakTexts.RemoveAt(i);
                // This steps back because RemoveAt shifts the next holder into index i.
                i--;

                Game.EventManager.FireImmediately(MynosActionType.SetInt, new SetIntActionData(ReservedVariable.CurrentVoice.ToString(), holder.CharacterID), "SoundSystem.OnSkipSpeakText");
                Game.EventManager.FireImmediately(MynosEventType.SpeakTextStopped,
                    new IntBoolData(holder.CharacterID, holder.IdleAfterSpeech),
                    "SoundSystem.OnSkipSpeakText");
            }
        }

        // Skip all other events with the same type
        e.EventAge = 0.0f;
    }

    /// <summary>
    /// As the time of a speak text action may differ from the playing of the speech,
    /// the remaining delay of a dialogue needs to be shortened as well.
    /// </summary>
    /// <param name="delayingTimeLeft">the remaining time before ending the speaking action (triggering the remaining delay. see: delayed actions).</param>
    /// <param name="clipName">name of the playing voice clip.</param>
    /// <param name="triggerName">name of the speaking trigger.</param>
    private void RecalculateDelaysAfterSkip(float delayingTimeLeft, string clipName, string triggerName)
    {
        // The dialogue delay is shortened by the amount ShortenDelays reports, and only when the
        // current dialogue is the trigger that spoke.
        float timeToDelete = Game.EventManager.ShortenDelays(delayingTimeLeft, triggerName);

        DialogueSystem dialogueSystem = this.Game.GetComponent<DialogueSystem>();
        if (dialogueSystem != null && dialogueSystem.CurrentDialogue != null && dialogueSystem.CurrentDialogue.Name == triggerName)
        {
            dialogueSystem.Delay -= timeToDelete;
        }
    }

    #endregion

    private class SoundSourceData
    {
        public AudioSource AudioSource { get; set; }

        public string ClipName { get; set; }

        public MynosSoundType SoundType { get; set; }

        /// <summary>
        /// This reads and writes AudioSource.volume directly and throws when AudioSource is null.
        /// </summary>
        public float CurrentVolume
        {
            get { return this.AudioSource.volume; }
            set { this.AudioSource.volume = value; }
        }

        public float ScriptedVolume { get; set; }

        public bool IdleAfterSpeech { get; set; }

        public bool DestroySourceWhenFinished { get; set; }

        public bool DontStopOnSceneChange { get; set; }

        public override string ToString()
        {
            return "Clip name: " + this.ClipName +
                    "\nSound type. " + this.SoundType +
                    "\nScripted Volume. " + this.ScriptedVolume +
                    "\nIdle after speech: " + this.IdleAfterSpeech +
                    "\nDestroy when finished: " + this.DestroySourceWhenFinished +
                    "\nDo not destroy on scene change: " + this.DontStopOnSceneChange;
        }
    }

    /// <summary>
    /// This stands in for a speech that could not be played, so SpeakTextStopped is still sent
    /// after TimeRemaining.
    /// </summary>
    private class DeadSpeaktextHolder
    {
        public float TimeRemaining { get; set; }

        public int CharacterID { get; set; }

        public bool IdleAfterSpeech { get; set; }
    }
}
