// Stand-in for the SmartPool plugin: a named pool of a prefab's instances; Spawn reuses an idle one (or makes one) under the pool, Despawn parks it.
using System.Collections.Generic;
using UnityEngine;

public class SmartPool : MonoBehaviour
{
    public string PoolName;
    public GameObject Prefab;

    private readonly List<GameObject> _items = new List<GameObject>();

    public static GameObject Spawn(string poolName)
    {
        foreach (SmartPool pool in FindObjectsOfType<SmartPool>())
        {
            if (pool.PoolName == poolName)
            {
                GameObject item = pool._items.Find(i => i != null && !i.activeSelf);
                if (item == null)
                {
                    item = Instantiate(pool.Prefab, pool.transform);
                    pool._items.Add(item);
                }
                item.SetActive(true);
                return item;
            }
        }
        Debug.LogError("SmartPool: no pool named " + poolName);
        return null;
    }

    public static T Spawn<T>(string poolName) where T : Component
    {
        GameObject item = Spawn(poolName);
        return item != null ? item.GetComponent<T>() : null;
    }

    /// <summary>Parks an item of a pool for reuse; an object of no pool is destroyed.</summary>
    public static void Despawn(GameObject item)
    {
        foreach (SmartPool pool in FindObjectsOfType<SmartPool>())
        {
            if (pool._items.Contains(item))
            {
                item.SetActive(false);
                return;
            }
        }
        Destroy(item);
    }
}
