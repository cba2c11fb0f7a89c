/*
 * Base class for pooled objects. It holds a usability flag that the pool sets, an abstract ReUse
 * hook that subclasses use to restore their state, and a static helper that instantiates a prefab
 * at a position and rotation.
 */
using UnityEngine;

public abstract class PoolableItem : MonoBehaviour
{
    bool _isUsable;

    public abstract void ReUse();

    public void SetItemAsUsable(bool usable)
    {
        _isUsable = usable;
    }

    public bool IsUsable()
    {
        return _isUsable;
    }

    public static PoolableItem InstantiateNewPoolableItem(PoolableItem itemToInstantiate,
        Vector3 position = new Vector3(), Quaternion rotation = new Quaternion())
    {
        return Instantiate(itemToInstantiate, position, rotation);
    }
}
