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
        public float volume { get; set; } = 1f;
        public float pitch { get; private set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get { return playing && !paused; } }

        public void Play() { if (clip == null) return; playing = true; paused = false; time = 0f; }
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
