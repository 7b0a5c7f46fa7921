using System.Collections.Generic;
using UnityEngine;

// The preloaded battle scenes, by name: a scene waits inactive in the pool until a level takes it.
public class SimpleObjectPool
{
    public static readonly SimpleObjectPool instance = new SimpleObjectPool();

    private Dictionary<string, GameObject> m_pool = new Dictionary<string, GameObject>();

    // A scene destroyed meanwhile (the battle scene closed) is gone from the pool.
    public bool IsExist(string name)
    {
        GameObject obj;
        return m_pool.TryGetValue(name, out obj) && obj != null;
    }

    public void AddToPool(GameObject obj)
    {
        obj.SetActive(false);
        m_pool[obj.name] = obj;
    }

    public GameObject AcquireFromPool(string name)
    {
        GameObject obj;
        if (!m_pool.TryGetValue(name, out obj) || obj == null)
        {
            return null;
        }
        obj.SetActive(true);
        return obj;
    }

    public void Destroy()
    {
        foreach (GameObject obj in m_pool.Values)
        {
            Object.Destroy(obj);
        }
        m_pool.Clear();
    }
}
