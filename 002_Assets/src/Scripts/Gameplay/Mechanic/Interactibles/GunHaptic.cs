using System;

/// <summary>
/// A haptic feedback played when the gun fires, after delay seconds.
/// </summary>
[Serializable]
public class GunHaptic
{
    public float delay;
    public Haptic.FeedbackMode feedbackMode;
}
