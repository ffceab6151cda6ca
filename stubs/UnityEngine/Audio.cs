// Stand-in for the Unity engine (not Unity): audio clips and sources that play in game time; no sound is made.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }

    public static class AudioSettings
    {
        /// <summary>
        /// Unlike Unity, where dspTime advances with the audio system on its own, this value only
        /// changes when code in this assembly sets it, so sources advance only as it is moved.
        /// </summary>
        public static double dspTime { get; internal set; }
    }

    public sealed class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return samples / (float)frequency; } }
        /// <summary>
        /// Always DecompressOnLoad in this stub, whereas Unity reports the load type chosen in the
        /// clip's import settings.
        /// </summary>
        public AudioClipLoadType loadType { get { return AudioClipLoadType.DecompressOnLoad; } }
        /// <summary>
        /// Loads nothing and always reports success, whereas Unity loads the clip's audio data
        /// here.
        /// </summary>
        public bool LoadAudioData() { return true; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }
        public bool GetData(float[] target, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, target, 0, Math.Min(target.Length, data.Length - offsetSamples * channels));
            return true;
        }
        public bool SetData(float[] source, int offsetSamples)
        {
            Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels));
            return true;
        }

        /// <summary>Reads a 16-bit PCM WAV file.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int channels = 1, frequency = 44100, pos = 12;
            while (pos + 8 <= wav.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, pos, 4);
                int size = BitConverter.ToInt32(wav, pos + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(wav, pos + 10);
                    frequency = BitConverter.ToInt32(wav, pos + 12);
                }
                else if (id == "data")
                {
                    var clip = Create(name, size / 2 / channels, channels, frequency, false);
                    for (int i = 0; i < clip.data.Length; i++) clip.data[i] = BitConverter.ToInt16(wav, pos + 8 + i * 2) / 32768f;
                    return clip;
                }
                pos += 8 + size;
            }
            throw new InvalidDataException(name + " has no data chunk");
        }
    }

    /// <summary>Plays its clip in game time: time follows pitch (negative plays backwards), it stops at the end
    /// unless it loops, Pause keeps the position, PlayScheduled plays at once and moves from its start time.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; private set; }
        public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } }
        bool paused;
        double startAt;

        public void Play()
        {
            if (clip == null) return;
            if (!paused) time = pitch < 0 ? clip.length : 0;
            paused = false;
            isPlaying = true;
            startAt = AudioSettings.dspTime;
        }
        public void PlayScheduled(double time)
        {
            Play();
            startAt = time;
        }
        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }
        public void Stop()
        {
            isPlaying = paused = false;
            time = 0;
        }

        internal void Advance(float delta)
        {
            double now = AudioSettings.dspTime;
            if (!isPlaying || clip == null || now <= startAt) return;
            time += (float)(Math.Min(delta, now - startAt) * pitch);
            if (time >= clip.length || time < 0)
            {
                if (loop) time = ((time % clip.length) + clip.length) % clip.length;
                else Stop();
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
