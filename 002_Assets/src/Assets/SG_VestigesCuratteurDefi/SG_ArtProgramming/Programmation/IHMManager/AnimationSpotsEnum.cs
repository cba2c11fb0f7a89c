namespace TORDATRA.TelbetorStarterKit
{
    // The UI spots the flying items (coins, XP) go from and to.
    public enum AnimationSpotsEnum
    {
        None,
        Currency,
        Xp,
        RewardedVideoButton,
        ScoreShareButton
    }
}
