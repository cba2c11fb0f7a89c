using System;

/// <summary>
/// A turn-around phase of a boss: it turns on itself at turnSpeed, clockwise or not.
/// </summary>
[Serializable]
public struct TurnAroundData
{
    public float turnSpeed;
    public bool turnClockwise;
}
