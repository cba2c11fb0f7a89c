using System;

/// <summary>
/// A target slot of a stage quadrant: the kind (type and size, or a prefab) and where along the quadrant it spawns
/// (a random position between minSpawn and maxSpawn, 0 to 1).
/// </summary>
[Serializable]
public struct SpawnableTarget
{
    public Target.TargetType typeTarget;
    public Target.TargetSize sizeTarget;
    public Target oldPrefab;
    public float minSpawn;
    public float maxSpawn;
}
