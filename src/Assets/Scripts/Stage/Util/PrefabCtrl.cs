/*
 * Loads prefabs by path and instantiates them under a parent, caching each loaded prefab in an
 * object pool. A path is served from the pool first, then from a downloaded asset bundle (through
 * a broadcast handler or straight from local storage), then from Resources when the bundle index
 * has no entry. If the bundle is listed but not downloaded, a DynamicLoadPrefab on the parent
 * retries later. Every instance is recorded per path in m_tran_hash, which the pool's callbacks
 * use to keep prefabs with active instances and to destroy instances in RemovePrefab. Init must
 * run first, because it creates the pool the other methods use.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Description of PrefabCtrl.
/// </summary>
public class PrefabCtrl
{
    private static ObjectPool<string, Object> m_gameObject_pool;     // cache of gameobject and prefab
    private static int m_object_pool_size = 60;
    public static string m_pkg_name = "asset_bundle";

    /// <summary>
    /// Maps each path to every GameObject instantiated from it; these instances are destroyed only
    /// in RemovePrefab.
    /// </summary>
    private static Hashtable m_tran_hash = new Hashtable();
    private static Hashtable s_param = new Hashtable();

    /// <summary>
    /// Callbacks waiting on a DownloadPrefab in progress, by path; an entry exists only while that
    /// path is loading.
    /// </summary>
    private static Dictionary<string, List<Callback<GameObject>>> s_call_back_dict = new Dictionary<string, List<Callback<GameObject>>>();
    /// <summary>
    /// Paths that Resources could not find; DownloadPrefab ignores them from then on.
    /// </summary>
    private static List<string> s_not_exist_list = new  List<string>();


    public static void Init ()
    {
        m_gameObject_pool = new ObjectPool<string, Object>(m_object_pool_size);
        m_gameObject_pool.HandleRemove = RemovePrefab;
        m_gameObject_pool.CanRemove = CanRemovePrefab;
    }

    public static void UnInit ()
    {
        // Nothing is released here; the pool and the instance lists persist.
        return;
    }

    // 加载预制体
    public static bool LoadPrefab(Transform trans_parent, string path, Callback<GameObject> callback)
    {
        if (trans_parent == null)
        {
            return false;
        }

        Object game_object = null;
        if (!m_gameObject_pool.GetObject(path, ref game_object))
        {
            s_param.Clear();

            // Bundle names flatten the path, so "ui/panel/bag" becomes "ui%panel%bag.assetbundle".
            string ab_path = path.Replace("/", "%");
            string fun_name = "ResourceManager:LoadAssetBundle";
            bool has_key = AssetUpdateManager.HasAssetKey(m_pkg_name, ab_path + ".assetbundle");
            LuaReturn ret;
            ret.m_is_cut = false;
            if (has_key)
            {
                if (AssetUpdateManager.IsAssetDownloaded(m_pkg_name, ab_path + ".assetbundle", true))
                {
                    s_param.Add("asset_bundle_path", ab_path);
                    // m_is_cut reports that a listener handled the broadcast, with the bundle in
                    // m_ret; otherwise the bundle is read from local storage below.
                    ret = MsgManager.BroadcastWithReturn(fun_name, s_param);
                    if (ret.m_is_cut)
                    {
                        if (ret.m_ret != null)
                        {
                            AssetBundle ab = (AssetBundle)ret.m_ret;
                            // The asset name is the part of the bundle name after the last "%",
                            // for example "bag" for "ui%panel%bag".
                            game_object = ab.LoadAsset(ab.name.Substring(ab.name.LastIndexOf("%") + 1));
                            ab.Unload(false);
                        }
                        else
                        {
                            Debuger.LogError("[Dynamic Resources Load Empty]: " + path);
                        }

                    }
                    else
                    {
                        AssetBundle ab = ResourceManager.LoadAssetBundleFormLocal(m_pkg_name, ab_path + ".assetbundle");
                        game_object = ab.LoadAsset(ab.name.Substring(ab.name.LastIndexOf("%") + 1));
                        ab.Unload(false);
                    }
                }
                else
                {
                    // A new DynamicLoadPrefab is added on every such call, which is why
                    // StopLoadPrefab loops. game_object stays null, so this call returns false and
                    // the callback runs only after the retry.
                    DynamicLoadPrefab dyn_load_prefab = trans_parent.gameObject.AddComponent<DynamicLoadPrefab>();
                    dyn_load_prefab.SetPrefab(path, callback);
                }
            }
            

            if (!has_key)
            {
                game_object = Resources.Load(path);
            }            
        }

		if (game_object == null) 
		{
			return false;
		}
        GameObject item = (GameObject)Object.Instantiate(game_object);

        BetterList<GameObject> list = null;
        // Records the new instance so the pool callbacks can find it.
        if (m_tran_hash.Contains(path))
        {
            list = (BetterList<GameObject>)m_tran_hash[path];
        }
        else
        {
            list = new BetterList<GameObject>();
            m_tran_hash.Add(path, list);
        }

        list.Add(item);
        // The prefab enters the pool on its first instantiation only.
        if (!m_gameObject_pool.ContainsKey(path))
        {
            m_gameObject_pool.AddObject(path, game_object);
        }
        // set parent
        item.transform.parent = trans_parent;
        // The instance is reset to identity relative to the parent and named after the last path
        // segment, for example "bag". It also takes the parent's layer.
        item.transform.localEulerAngles = Vector3.zero;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.name = Path.GetFileName(path);
        Util.SetLayer(item, trans_parent.gameObject.layer);
        Util.SetActive(item, true);

        if (callback != null)
        {
            // The callback runs synchronously whenever the prefab was available.
            callback(item);
        }

        return true;
    }

    /**
     * 	仅仅只下载一次这个prefab
     */
    public static void DownloadPrefab(string path, Callback<GameObject> callback)
    {
        // A path once missing from Resources is never retried, and its callbacks are not called.
        if (s_not_exist_list.Contains(path))
        {
            return;
        }
        // A load is already running for this path: the callback is queued once and runs when that
        // load finishes.
        if (s_call_back_dict.ContainsKey(path))
        {
            if (!s_call_back_dict[path].Contains(callback))
            {
                s_call_back_dict[path].Add(callback);
            }
            return;
        }

        s_call_back_dict.Add(path, new List<Callback<GameObject>>());
        s_call_back_dict[path].Add(callback);

        Object game_object = null;
        // Unlike LoadPrefab, nothing is instantiated or added to the pool here.
        if (!m_gameObject_pool.GetObject(path, ref game_object))
        {
            s_param.Clear();

            string ab_path = path.Replace("/", "%");
            string fun_name = "ResourceManager:LoadAssetBundle";
            bool has_key = AssetUpdateManager.HasAssetKey(m_pkg_name, ab_path + ".assetbundle");
            LuaReturn ret;
            ret.m_is_cut = false;
            if (has_key)
            {
                if (AssetUpdateManager.IsAssetDownloaded(m_pkg_name, ab_path + ".assetbundle", true))
                {
                    s_param.Add("asset_bundle_path", ab_path);
                    ret = MsgManager.BroadcastWithReturn(fun_name, s_param);
                    if (ret.m_is_cut)
                    {
                        if (ret.m_ret != null)
                        {
                            AssetBundle ab = (AssetBundle)ret.m_ret;
                            game_object = ab.LoadAsset(ab.name.Substring(ab.name.LastIndexOf("%") + 1));
                            ab.Unload(false);
                        }
                        else
                        {
                            Debuger.LogError("[Dynamic Resources Load Empty]: " + path);
                        }
                    }
                    else
                    {
                        AssetBundle ab = ResourceManager.LoadAssetBundleFormLocal(m_pkg_name, ab_path + ".assetbundle");
                        game_object = ab.LoadAsset(ab.name.Substring(ab.name.LastIndexOf("%") + 1));
                        ab.Unload(false);
                    }
                }
                else
                {
                    // 动态加载资源
                    ResourceManager.Load(path, (arg1) => 
                    {
                        // When the asynchronous load completes, every queued callback receives the
                        // object and the entry is removed.
                        game_object = arg1;
                        foreach (var item in s_call_back_dict[path])
                        {
                            item((GameObject)game_object);
                        }
                        s_call_back_dict.Remove(path);
                    });
                    // Returns with the entry still in s_call_back_dict, so requests made before
                    // the load completes queue onto it.
                    return;
                }
            }
            if (!has_key)
            {
                game_object = Resources.Load(path);
                if (game_object == null)
                {
                    if (!s_not_exist_list.Contains(path))
                    {
                        s_not_exist_list.Add(path);
                    }
                }
            }
        }

        if (game_object == null)
        {
            // Nothing loaded: waiting callbacks are dropped without being called.
            s_call_back_dict.Remove(path);
            return;
        }
        
        foreach (var item in s_call_back_dict[path])
        {
            item((GameObject)game_object);
        }
        s_call_back_dict.Remove(path);
    }

    private static void RemovePrefab(string path, Object obj)
    {
        if (!m_tran_hash.Contains(path))
        {
            Debuger.LogError("[RemovePrefab error. Not exist list.]: " + path);
            return;
        }

        // Destroys every tracked instance of this prefab and forgets its list.
        BetterList<GameObject> list = (BetterList<GameObject>)m_tran_hash[path];
        for (int i = 0; i < list.size; ++i)
        {
            if (list[i] != null)
            {
                Object.Destroy(list[i]);
                list[i] = null;
            }
        }
        m_tran_hash.Remove(path);
    }

    private static bool CanRemovePrefab(string path, Object obj)
    {
        // No recorded instances means nothing depends on the prefab.
        if (!m_tran_hash.Contains(path))
        {
            return true;
        }

        BetterList<GameObject> list = (BetterList<GameObject>)m_tran_hash[path];
        // Destroyed instances are skipped; a single active instance keeps the prefab.
        for (int i = 0; i < list.size; ++i)
        {
            if (list[i] != null)
            {
                if (list[i].activeSelf)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 停止所有DynamicLoad的
    /// </summary>
    /// <param name="parent_root"></param>
    public static void StopLoadPrefab(Transform parent_root)
    {
        if (parent_root != null)
        {
            DynamicLoadPrefab dyn_load_prefab = parent_root.GetComponent<DynamicLoadPrefab>();
            // DestroyImmediate removes the component right away, so the next GetComponent finds
            // the next DynamicLoadPrefab and the loop ends when none remain. A deferred Destroy
            // would keep returning the same component.
            while (dyn_load_prefab != null)
            {
                dyn_load_prefab.StopSetPrefab();
                Object.DestroyImmediate(dyn_load_prefab);
                dyn_load_prefab = parent_root.GetComponent<DynamicLoadPrefab>();
            }
        }
    }
}
