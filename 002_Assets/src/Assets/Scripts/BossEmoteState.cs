/// <summary>
/// What a boss's emote reacts to.
/// </summary>
public enum BossEmoteState
{
    FIRST_HIT,
    HIT,
    WAITING,
    MISS,
    FIRST_SHOOT_MISS,
    SECOND_MISS_IN_A_ROW,
    FIRST_SHOOT_HIT,
    SECOND_HIT_IN_A_ROW,
}
