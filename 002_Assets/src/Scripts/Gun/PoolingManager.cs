/*
 * A lazily created singleton for each type argument T, where T only picks which instance is used.
 * Each instance pools the copies of one prefab. InstantiateItem either reuses the first released
 * copy, resetting its transform, trails, layers and active state, or creates a new one. Asking for
 * a different prefab destroys the whole pool first. Every returned item is marked in use until
 * DestroyBullet hides it and marks it free again.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class PoolingManager<T>
{
    private static PoolingManager<T> _instance;

    private PoolableItem _usedPrefab;
    List<PoolableItem> _instantiatedItems = new List<PoolableItem>();

    public static PoolingManager<T> Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PoolingManager<T>();
            }
            return _instance;
        }
    }

    public PoolableItem InstantiateItem(PoolableItem itemPrefabToInstantiate, Vector3 position = new Vector3(),
        Quaternion rotation = new Quaternion())
    {
        PoolableItem result = null;

        // Requesting a new prefab throws away the pool. If bullets came from prefab A and prefab B
        // is now requested, all A copies are destroyed and the list is cleared before B is
        // recorded.
        if (_instantiatedItems.Count > 0 && _usedPrefab != null && _usedPrefab != itemPrefabToInstantiate)
        {
            foreach (var item in _instantiatedItems)
            {
                if (item != null)
                    Object.Destroy(item.gameObject);
            }

            _instantiatedItems.Clear();
        }

        _usedPrefab = itemPrefabToInstantiate;

        foreach (var foundLoadedItem in _instantiatedItems)
        {
            if (foundLoadedItem != null && foundLoadedItem.IsUsable())
            {
                result = foundLoadedItem;
                result.transform.position = position;
                // Clearing the trails stops a reused item from drawing a streak from where it was
                // released to its new position.
                var trails = foundLoadedItem.GetComponentsInChildren<TrailRenderer>();
                if (trails != null)
                {
                    foreach (var trail in trails)
                        trail.Clear();
                }

                result.transform.rotation = rotation;
                // The layers are copied back from the prefab, undoing the "GunUI" layer that
                // GunUI.LaunchBullet may have given this item earlier.
                result.gameObject.layer = itemPrefabToInstantiate.gameObject.layer;
                var transforms = result.GetComponentsInChildren<Transform>();
                foreach (var tr in transforms)
                {
                    tr.gameObject.layer = itemPrefabToInstantiate.gameObject.layer;
                }
                if (!result.gameObject.activeSelf)
                    result.gameObject.SetActive(true);


                // ReUse runs after the object is active again, so subclasses can restore
                // components such as trails on a live object.
                result.ReUse();
                break;
            }
        }

        if (result == null)
        {
            // A new item comes straight from the prefab, so it is neither reset nor given ReUse.
            result = PoolableItem.InstantiateNewPoolableItem(itemPrefabToInstantiate, position, rotation);
            _instantiatedItems.Add(result);
        }

        // Both reused and new items are marked in use here; only DestroyBullet frees them again.
        result.SetItemAsUsable(false);


        return result;
    }

    public void DestroyBullet(PoolableItem toDestroy)
    {
        // Resets the sorting layer that GunUI.LaunchBullet sets, so the item does not keep drawing
        // on "GunUI" when it is reused elsewhere.
        if(toDestroy.GetComponent<UnityEngine.Rendering.SortingGroup>() != null)
        {
            toDestroy.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Default";
        }
        if (toDestroy.gameObject.activeSelf)
            toDestroy.gameObject.SetActive(false);
        toDestroy.SetItemAsUsable(true);
    }
}
