// Part of a plain stand-in for the Unity engine: the samples of audio clips (the PCM data of a WAV file; a placeholder
// clip holds none and is silent) and the spectrum that AudioSource.GetSpectrumData reports of what a source is playing.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    internal static class AudioSamples
    {
        // Unity mixes at the output rate; the spectrum's bins span 0 to half of it.
        const int OutputRate = 48000;

        // Reads the 8 or 16 bit PCM data of a WAV file into the clip, as floats from -1 to 1, channels interleaved.
        internal static AudioClip ReadWav(AudioClip clip, string file)
        {
            var bytes = File.ReadAllBytes(file);
            if (bytes.Length < 44 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF") return clip;
            int bits = 16;
            for (int i = 12; i + 8 <= bytes.Length; i += 8 + BitConverter.ToInt32(bytes, i + 4))
            {
                string chunk = Encoding.ASCII.GetString(bytes, i, 4);
                int size = Math.Min(BitConverter.ToInt32(bytes, i + 4), bytes.Length - i - 8);
                if (chunk == "fmt ")
                {
                    clip.channels = BitConverter.ToInt16(bytes, i + 10);
                    clip.frequency = BitConverter.ToInt32(bytes, i + 12);
                    bits = BitConverter.ToInt16(bytes, i + 22);
                }
                else if (chunk == "data")
                {
                    clip.samples = new float[size / (bits / 8)];
                    for (int n = 0; n < clip.samples.Length; n++)
                        clip.samples[n] = bits == 8 ? (bytes[i + 8 + n] - 128) / 128f : BitConverter.ToInt16(bytes, i + 8 + 2 * n) / 32768f;
                }
            }
            return clip;
        }

        internal static void Copy(AudioClip clip, float[] data, int offsetSamples)
        {
            Array.Clear(data, 0, data.Length);
            int from = offsetSamples * clip.channels;
            if (from >= 0 && from < clip.samples.Length) Array.Copy(clip.samples, from, data, 0, Math.Min(data.Length, clip.samples.Length - from));
        }

        // The magnitudes of the last 2 x output.Length samples of the channel up to the playing time, windowed
        // (Blackman-Harris), output.Length bins from 0 to half the output rate; a full-scale sine peaks near 1.
        internal static void Spectrum(AudioClip clip, float time, float[] output, int channel)
        {
            Array.Clear(output, 0, output.Length);
            if (clip == null || time < 0 || clip.samples.Length == 0) return;
            int n = 2 * output.Length;
            var x = new double[n];
            double windowSum = 0;
            for (int i = 0; i < n; i++)
            {
                double w = 0.35875 - 0.48829 * Math.Cos(2 * Math.PI * i / (n - 1)) + 0.14128 * Math.Cos(4 * Math.PI * i / (n - 1)) - 0.01168 * Math.Cos(6 * Math.PI * i / (n - 1));
                int sample = (int)((time - (n - i) / (double)OutputRate) * clip.frequency) * clip.channels + Math.Min(channel, clip.channels - 1);
                x[i] = (sample >= 0 && sample < clip.samples.Length ? clip.samples[sample] : 0) * w;
                windowSum += w;
            }
            for (int k = 0; k < output.Length; k++)
            {
                double re = 0, im = 0;
                for (int i = 0; i < n; i++)
                {
                    re += x[i] * Math.Cos(2 * Math.PI * k * i / n);
                    im -= x[i] * Math.Sin(2 * Math.PI * k * i / n);
                }
                output[k] = (float)(2 * Math.Sqrt(re * re + im * im) / windowSum);
            }
        }
    }
}
