using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// The vibration setting (kept in PlayerPrefs, on by default) and the haptic feedbacks.
  /// </summary>
  public static class Vibration
  {
    const string VIBRATION_ENABLED_KEY = "VibrationEnabled";

    public static bool isEnabled
    {
      get { return PlayerPrefs.GetInt(VIBRATION_ENABLED_KEY, 1) != 0; }
    }

    public static void Toggle()
    {
      PlayerPrefs.SetInt(VIBRATION_ENABLED_KEY, isEnabled ? 0 : 1);
    }

    /// <summary>
    /// Plays a haptic feedback if vibration is enabled. The feedback modes are those of a taptic engine, which this
    /// build has not got: a feedback asking for the device vibration (vibrate) vibrates the device.
    /// </summary>
    public static void Haptic(global::Haptic.FeedbackMode mode, bool vibrate)
    {
      if (isEnabled && vibrate)
      {
        Handheld.Vibrate();
      }
    }
  }
}
