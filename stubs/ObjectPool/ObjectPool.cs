// Stand-in for the ObjectPool asset (pool manager plus the CreatePool/Spawn/Recycle GameObject extensions).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Keeps recycled instances, inactive, under one DontDestroyOnLoad root.</summary>
public class ObjectPool : MonoBehaviour
{
    private static readonly Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);
    private static readonly Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);
    private static ObjectPool root;

    static ObjectPool()
    {
        Engine.OnReset += () =>
        {
            pooledObjects.Clear();
            spawnedObjects.Clear();
            root = null;
        };
    }

    private static Transform Root
    {
        get
        {
            if (root == null)
            {
                GameObject go = new GameObject("ObjectPool");
                DontDestroyOnLoad(go);
                root = go.AddComponent<ObjectPool>();
            }
            return root.transform;
        }
    }

    internal static void CreatePool(GameObject prefab, int initialPoolSize)
    {
        if (prefab == null || pooledObjects.ContainsKey(prefab))
        {
            return;
        }
        List<GameObject> list = new List<GameObject>();
        pooledObjects.Add(prefab, list);
        for (int i = 0; i < initialPoolSize; i++)
        {
            GameObject obj = Instantiate(prefab);
            obj.transform.SetParent(Root, false);
            obj.SetActive(false);
            list.Add(obj);
        }
    }

    /// <summary>Takes a recycled instance (re-activated, so OnEnable runs) or makes a new one. Position and rotation are local when a parent is given.</summary>
    internal static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        List<GameObject> list;
        bool pooled = pooledObjects.TryGetValue(prefab, out list);
        GameObject obj = null;
        while (pooled && obj == null && list.Count > 0)
        {
            obj = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
        }
        bool recycled = obj != null;
        if (!recycled)
        {
            obj = parent != null ? Instantiate(prefab, parent) : Instantiate(prefab, position, rotation);
        }
        Place(obj.transform, parent, position, rotation);
        if (recycled)
        {
            obj.SetActive(true);
        }
        if (pooled)
        {
            spawnedObjects[obj] = prefab;
        }
        return obj;
    }

    private static void Place(Transform t, Transform parent, Vector3 position, Quaternion rotation)
    {
        t.SetParent(parent, false);
        t.localPosition = position;
        t.localRotation = rotation;
    }

    /// <summary>A spawned instance goes back to its pool, inactive (OnDisable runs); anything else is destroyed.</summary>
    internal static void Recycle(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject prefab;
        if (spawnedObjects.TryGetValue(obj, out prefab))
        {
            spawnedObjects.Remove(obj);
            pooledObjects[prefab].Add(obj);
            obj.transform.SetParent(Root, false);
            obj.SetActive(false);
        }
        else
        {
            Destroy(obj);
        }
    }

    /// <summary>Destroys every instance waiting in a pool; spawned (in use) instances stay.</summary>
    public static void DestroyAllPooled()
    {
        foreach (List<GameObject> list in pooledObjects.Values)
        {
            foreach (GameObject obj in list)
            {
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
            list.Clear();
        }
    }
}

public static class ObjectPoolExtensions
{
    public static void CreatePool(this GameObject prefab, int initialPoolSize = 0)
    {
        ObjectPool.CreatePool(prefab, initialPoolSize);
    }

    public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return ObjectPool.Spawn(prefab, null, position, rotation);
    }

    public static GameObject Spawn(this GameObject prefab, Vector3 position)
    {
        return ObjectPool.Spawn(prefab, null, position, Quaternion.identity);
    }

    public static GameObject Spawn(this GameObject prefab, Transform parent)
    {
        return ObjectPool.Spawn(prefab, parent, Vector3.zero, Quaternion.identity);
    }

    public static void Recycle(this GameObject obj)
    {
        ObjectPool.Recycle(obj);
    }
}
