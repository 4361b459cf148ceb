/*
 * Keeps inactive copies of terrain blocks per prefab and hands them out again.
 */
using System.Collections.Generic;
using UnityEngine;
using Zentabex;

public class ObjectPool : MonoBehaviour
{
    private static ObjectPool instance;
    public List<StartupPool> startupPools = new List<StartupPool>();
    private Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
    private Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();

    public void InitStartupPools(StageModel stageData)
    {
        // Sets the shared instance used by the static Spawn and Recycle, so this must run before
        // either is called.
        instance = this;
        startupPools.Clear();
        foreach (GameObject block in RepositoryManager.Instance.themeBlockDictionary[stageData.theme.ToString().ToLower()].Values)
        {
            // Each of the theme's blocks gets one copy per padded column. For example, mapWidth 7
            // gives 7 + 5*2 = 17 copies.
            startupPools.Add(new StartupPool(block, stageData.mapWidth + Map.padding * 2));
        }

        foreach (StartupPool pool in startupPools)
        {
            for (int i = 0; i < pool.size; i++)
            {
                GameObject obj = Instantiate(pool.prefab);
                // The copy is recorded as spawned, so the Recycle on the next line files it into
                // its prefab's pool rather than destroying it.
                spawnedObjects[obj] = pool.prefab;
                Recycle(obj);
            }
        }
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        List<GameObject> list;
        GameObject obj;
        if (instance.pooledObjects.TryGetValue(prefab, out list) && list.Count > 0)
        {
            // The most recently recycled copy is taken from the end of the list, which keeps
            // removal cheap.
            obj = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
        }
        else
        {
            // When the pool for that prefab is empty or missing, a new copy is made. It is still
            // tracked, so it can be recycled later.
            obj = Instantiate(prefab, position, rotation);
        }

        instance.spawnedObjects[obj] = prefab;
        return obj;
    }

    public static void Recycle(GameObject obj)
    {
        GameObject prefab;
        if (!instance.spawnedObjects.TryGetValue(obj, out prefab))
        {
            // Objects the pool never handed out are destroyed rather than kept.
            Destroy(obj);
            return;
        }

        instance.spawnedObjects.Remove(obj);
        if (!instance.pooledObjects.ContainsKey(prefab))
        {
            instance.pooledObjects.Add(prefab, new List<GameObject>());
        }
        instance.pooledObjects[prefab].Add(obj);
        // Stored copies sit inactive under the pool's own object until Spawn reactivates them.
        obj.transform.SetParent(instance.transform);
        obj.SetActive(false);
    }
}
