/// <summary>
/// The haptic feedbacks (see Vibration.Haptic).
/// </summary>
public static class Haptic
{
    public enum FeedbackMode
    {
        Peek,
        VERY_SIMPLE,
    }
}
