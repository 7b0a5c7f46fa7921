/*
 * Keeps one prefab child per root, swapping instances through a pool instead of destroying them. A
 * displaced child is added to the pool and parked under the pool's parent. The requested name is
 * taken from the pool when present; otherwise it is loaded through ResMgr, added to the pool in
 * the callback, and immediately taken back out onto the root. InitPrefabRoot must run first.
 */
using UnityEngine;
using LuaInterface;
using System;

public class LYSvrMapUtil
{
    private static LYItemPool s_prefab_pool = new LYItemPool();

    public static void InitPrefabRoot(Transform root)
    {
        s_prefab_pool.Init(root);
    }

    /// <summary>
    /// path is prefixed directly to prefab_name, so it must end with its own separator. A child 0
    /// with a matching name is kept as is.
    /// </summary>
    public static void SetPrefab(Transform root_trans, string path, string prefab_name)
    {
        bool need_load = true;
        if (root_trans.childCount > 0)
        {
            Transform trans = root_trans.GetChild(0);
            if (trans.name == prefab_name)
            {
                need_load = false;
            }
            else
            {
                s_prefab_pool.AddItem(trans, true, 100000);                
                trans.parent = s_prefab_pool.GetParent();
                trans.localPosition = Vector3.zero;
            }
        }
        if (!string.IsNullOrEmpty(prefab_name) && need_load)
        {

            if (s_prefab_pool.HasItem(prefab_name))
            {
                Transform trans = s_prefab_pool.GetItem(prefab_name, 0);
                trans.parent = root_trans;
                trans.localPosition = Vector3.zero;                
            }
            else
            {
                // The lambda expects arg1 to be the root_trans passed to LoadPrefab, and reparents
                // the pooled instance under it.
                Action<object, Transform> ss = (arg1, obj_trans) =>
                {
                    Transform parent = (Transform)arg1;
                    s_prefab_pool.AddItem(obj_trans, true, 100000);
                    Transform trans = s_prefab_pool.GetItem(obj_trans.name, 0);
                    trans.parent = parent;
                    trans.localPosition = Vector3.zero;
                };

                ResMgr.LoadPrefab(path + prefab_name, ss, root_trans, s_prefab_pool.GetParent().gameObject);
            }
        }
    }
}
