// Stand-in for the Unity engine: AudioSource, AudioClip. Nothing is heard; a source
// remembers its settings and what it plays (and plays for the clip's length unless looping).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        AudioClip() { }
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

        /// <summary>Host: the clips given to PlayOneShot, in order; and how many times Play() started.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public int playCount { get; private set; }

        public void Play() { m_Playing = true; m_Paused = false; m_PlayStart = Time.realtimeSinceStartup; playCount++; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip); }
        public void Stop() { m_Playing = false; m_Paused = false; }

        internal override void EngineOnEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineOnDisable() { m_Playing = false; m_Paused = false; }
    }
}

