// Part of a plain stand-in for the Unity engine: AudioSource (plays a clip for the clip's length), AudioClip, AudioListener.
namespace UnityEngine
{
    public enum FFTWindow { BlackmanHarris = 5 }

    // length: from the asset (see Resources) or set by the host; 1 s by default.
    public sealed class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int frequency { get; internal set; } = 44100;
        internal int channels = 1;
        internal float[] samples = new float[0];   // see AudioSamples
        public bool GetData(float[] data, int offsetSamples) { AudioSamples.Copy(this, data, offsetSamples); return true; }
    }

    public sealed class AudioListener : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;
        public AudioClip clip { get; set; }
        float volumeValue = 1f;
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get { return playing && !paused; } }

        // Play on a paused source goes on where it was paused, as UnPause does; a disabled source does not play.
        public void Play()
        {
            if (!isEnabledInScene) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null) return;
            if (!paused) time = 0f;
            playing = true; paused = false;
        }
        public void Stop() { playing = paused = false; time = 0f; }
        public void Pause() { paused = playing; }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { AudioSamples.Spectrum(clip, isPlaying ? time : -1f, samples, channel); }

        internal override void EngineUpdate(float dt)
        {
            if (!isPlaying) return;
            if (clip == null) { Stop(); return; }
            time += dt * pitch;
            if (time < clip.length) return;
            if (loop && clip.length > 0) time %= clip.length; else Stop();
        }
    }
}
