/*
 * PlaySfx by name scans _sfxClips for the first clip with that name and hands it to the clip
 * overload, which checks the effects mute, applies the skip window from _lastPlayTimes, then plays
 * on the loop source or as a one-shot. The mute flags are read from PlayerPrefs at each access
 * rather than cached. The music mute is applied straight to the music source (at Awake and on each
 * change), while the effects mute is checked at each PlaySfx call and stops the loop source when
 * set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// Plays the sound effects (by clip, or by the name of one of its clips) and mutes the effects, the music or both;
  /// the mutes are kept in PlayerPrefs. A skippable effect is dropped when the same clip started just before.
  /// </summary>
  public class SoundManager : SingletonMB<SoundManager>
  {
    public enum Sounds
    {
      SFX,
      Music,
      Both,
    }

    /// <summary>
    /// Stored as 1 or 0; a missing key reads as 0, so sound starts unmuted.
    /// </summary>
    const string SFX_MUTED_KEY = "SfxMuted";
    const string MUSIC_MUTED_KEY = "MusicMuted";

    [SerializeField]
    AudioClip[] _sfxClips;
    [SerializeField]
    AudioSource _sfxSource;
    [SerializeField]
    [Tooltip("Plays the looping effects (StopSfx stops it).")]
    AudioSource _loopSfxSource;
    [SerializeField]
    AudioSource _musicSource;
    [SerializeField]
    [Tooltip("A skippable effect is dropped if the same clip started less than this many seconds ago.")]
    float _skipInterval = 0.05f;

    /// <summary>
    /// Start time of each clip's last play, in unscaled seconds; an entry is added per clip played
    /// and never removed.
    /// </summary>
    readonly Dictionary<AudioClip, float> _lastPlayTimes = new Dictionary<AudioClip, float>();

    public bool isSfxMuted
    {
      get { return PlayerPrefs.GetInt(SFX_MUTED_KEY, 0) != 0; }
    }

    public bool isMusicMuted
    {
      get { return PlayerPrefs.GetInt(MUSIC_MUTED_KEY, 0) != 0; }
    }

    /// <summary>
    /// True only when both are muted, which is what ToggleSound flips on.
    /// </summary>
    public bool isMuted
    {
      get { return isSfxMuted && isMusicMuted; }
    }

    protected override void OnAwake()
    {
      _musicSource.mute = isMusicMuted;
    }

    public void ToggleSfx()
    {
      SetSfxMuted(!isSfxMuted);
    }

    public void ToggleMusic()
    {
      SetMusicMuted(!isMusicMuted);
    }

    public void ToggleSound()
    {
      // Example: effects muted, music on gives isMuted false, so mute is true and both become
      // muted; the next call unmutes both.
      bool mute = !isMuted;
      SetSfxMuted(mute);
      SetMusicMuted(mute);
    }

    public void PlaySfx(string name, bool randomPitch = false, float volume = 1f, bool loop = false, bool notSkippable = false)
    {
      foreach (AudioClip clip in _sfxClips)
      {
        if (clip.name == name)
        {
          PlaySfx(clip, randomPitch, volume, loop, notSkippable);
          return;
        }
      }
    }

    public void PlaySfx(AudioClip clip, bool randomPitch = false, float volume = 1f, bool loop = false, bool notSkippable = false)
    {
      if (isSfxMuted)
      {
        return;
      }

      float lastPlayTime;
      // Example with 0.05: a clip started at 10.00 and asked again at 10.03 is dropped (0.03 <
      // 0.05); a drop leaves the stored time as it was.
      if (!notSkippable && _lastPlayTimes.TryGetValue(clip, out lastPlayTime) && Time.unscaledTime - lastPlayTime < _skipInterval)
      {
        return;
      }
      // Recorded for non-skippable and looping plays too, so they also open a skip window for
      // later skippable calls.
      _lastPlayTimes[clip] = Time.unscaledTime;

      float pitch = randomPitch ? Random.Range(0.9f, 1.1f) : 1f;
      if (loop)
      {
        // There is one loop source, so a new looping effect replaces the one playing.
        _loopSfxSource.clip = clip;
        _loopSfxSource.volume = volume;
        _loopSfxSource.pitch = pitch;
        _loopSfxSource.loop = true;
        _loopSfxSource.Play();
      }
      else
      {
        _sfxSource.pitch = pitch;
        _sfxSource.PlayOneShot(clip, volume);
      }
    }

    public void StopSfx()
    {
      _loopSfxSource.Stop();
    }

    void SetSfxMuted(bool muted)
    {
      PlayerPrefs.SetInt(SFX_MUTED_KEY, muted ? 1 : 0);
      // Already started one-shots finish; unmuting does not restart the stopped loop.
      if (muted)
      {
        _loopSfxSource.Stop();
      }
    }

    void SetMusicMuted(bool muted)
    {
      PlayerPrefs.SetInt(MUSIC_MUTED_KEY, muted ? 1 : 0);
      _musicSource.mute = muted;
    }
  }
}
