// Part of a plain stand-in for the Unity engine: AudioSource (plays a clip for the clip's length), AudioClip, AudioListener.
namespace UnityEngine
{
    public enum FFTWindow { BlackmanHarris = 5 }

    // length: from the asset (see Resources) or set by the host; 1 s by default.
    public sealed class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int frequency { get { return 44100; } }
        public bool GetData(float[] data, int offsetSamples) { System.Array.Clear(data, 0, data.Length); return true; }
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
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { System.Array.Clear(samples, 0, samples.Length); }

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
