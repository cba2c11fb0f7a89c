using System;

/// <summary>
/// A teleport phase of a boss: it fades out (tpInTime), stays away (tpDuration), then fades in (tpOutTime)
/// on the opposite side or at a random place.
/// </summary>
[Serializable]
public struct TpData
{
    public enum TpType
    {
        OppositeTp,
        RandomTp,
    }

    public float tpInTime;
    public float tpDuration;
    public float tpOutTime;
    public TpType tpType;
}
