/*
 * Creates a fixed number of inactive copies of each configured prefab on wake and hands out the
 * first inactive one on request. Deactivating an object returns it to its pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class Flappy_Pooling : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public List<GameObject> pooledObjects;
        public GameObject objectToPool;
        public int amountToPool;
    }

    public static Flappy_Pooling instance;

    public List<Pool> pools;

    private void Awake()
    {
        instance = this;

        foreach (Pool pool in pools)
        {
            // Any list set in the inspector is replaced, and exactly amountToPool copies are
            // created.
            pool.pooledObjects = new List<GameObject>();
            for (int i = 0; i < pool.amountToPool; i++)
            {
                GameObject object1 = Instantiate(pool.objectToPool);
                object1.SetActive(false);
                pool.pooledObjects.Add(object1);
            }
        }
    }
    public void SetAllInactive()
    {
        foreach (Pool pool in pools)
        {
            foreach(GameObject obj in pool.pooledObjects)
            {
                if (obj.activeInHierarchy)
                {
                    obj.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// pool is an index into pools; the spawner passes its layout code minus one. Returns null when
    /// every copy is active, because the pool never grows.
    /// </summary>
    public GameObject GetPooledObject(int pool)
    {
        for (int i = 0; i < pools[pool].amountToPool; i++)
        {
            if (!pools[pool].pooledObjects[i].activeInHierarchy)
            {
                return pools[pool].pooledObjects[i];
            }
        }

        return null;
    }
}
