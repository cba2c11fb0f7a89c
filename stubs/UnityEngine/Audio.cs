// Stand-in for the Unity engine: AudioSource, AudioClip, AudioListener. Nothing is heard; a source
// remembers its settings and what it plays (and plays for the clip's length unless looping).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool preloadAudioData => true;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name, samples = lengthSamples, channels = Math.Max(1, channels), frequency = Math.Max(1, frequency),
                length = (float)lengthSamples / Math.Max(1, frequency)
            };
        }
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public bool GetData(float[] data, int offsetSamples) => true;
        public bool SetData(float[] data, int offsetSamples) => true;
    }

    public sealed class AudioSource : Behaviour
    {
        float m_PlayStart;
        bool m_Playing, m_Paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Host: the clips given to PlayOneShot, in order; and how many times Play() started.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public int playCount { get; private set; }

        public bool isPlaying => m_Playing && !m_Paused && clip != null && (loop || pitch <= 0f || Time.realtimeSinceStartup - m_PlayStart < clip.length / Math.Abs(pitch));
        public float time { get => isPlaying && clip != null && clip.length > 0 ? (Time.realtimeSinceStartup - m_PlayStart) * pitch % clip.length : 0f; set => m_PlayStart = Time.realtimeSinceStartup - value / Math.Max(0.01f, Math.Abs(pitch)); }
        public int timeSamples { get => clip != null ? (int)(time * clip.frequency) : 0; set => time = clip != null ? (float)value / clip.frequency : 0f; }

        public void Play() { m_Playing = true; m_Paused = false; m_PlayStart = Time.realtimeSinceStartup; playCount++; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); m_PlayStart += delay; }
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip); }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

        internal override void EngineOnEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineOnDisable() { m_Playing = false; m_Paused = false; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Floats.TryGetValue(name, out value);
        public bool ClearFloat(string name) => m_Floats.Remove(name);
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new AudioMixerGroup[0];
    }
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
