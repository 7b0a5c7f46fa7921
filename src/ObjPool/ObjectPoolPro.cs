/*
 * Caches loaded assets by key in least-recently-used order. It also tracks the GameObjects made
 * from each asset and holds the bundles those assets came from, unloading a bundle once its last
 * cached asset is removed. Loads enter through the Update* methods: a synchronous load finishes at
 * once, while an asynchronous one queues its callback under the path and puts the path in a wait
 * queue only once, however often it is requested. The Add*Req methods move a path into the
 * matching in-flight request queue, and Get*CallBack and Clear*CallBack return and drop the
 * callbacks queued for it. AddObject evicts the oldest removable assets when the count passes the
 * limit.
 */
using System.Collections.Generic;
using UnityEngine;

// One ResMgr pool: the loaded assets by key (least recently used first out), the instances made
// from them, the asset bundles they came from, and the async loads that DynamicLoadHelp runs
// (at most ResMgr.m_max_load_num at a time). A load that finds nothing does not call back.
public class ObjectPoolPro
{
    /// <summary>
    /// Asked before an asset is evicted or cleared, with its key and its instances (an empty list
    /// when none are tracked); returning false keeps the asset.
    /// </summary>
    public delegate bool CheckFunc(string key, BetterList<GameObject> trans_list);
    /// <summary>
    /// Called while an asset is being removed, before its instance list is dropped, so it can act
    /// on those instances.
    /// </summary>
    public delegate void HandFunc(string key, BetterList<GameObject> trans_list);

    // a bundle to open: ab_create_wait_dic's values
    public class AbCreateInfo
    {
        public string m_pkg_name;
        public string m_path;
    }

    public string m_pool_key;
    public string m_pkg_name;
    public CheckFunc check_can_remove;
    public HandFunc remove_func;

    int m_max_num;
    bool m_unload_asset;
    int m_remove_num;
    bool m_can_remove = true;

    /// <summary>
    /// Cached keys, oldest use first: GetObject and AddObject move a key to the end, and eviction
    /// walks from the front. It holds the same keys as m_obj_dic, since every method here adds or
    /// removes a key in both.
    /// </summary>
    List<string> m_obj_keys = new List<string>();
    Dictionary<string, object> m_obj_dic = new Dictionary<string, object>();
    /// <summary>
    /// Maps an asset key to the instances made from it, filled by AddTrans and RemoveTrans;
    /// RemoveObj drops the whole entry.
    /// </summary>
    Dictionary<string, BetterList<GameObject>> m_trans_dic = new Dictionary<string, BetterList<GameObject>>();
    /// <summary>
    /// Maps an asset key to the path of its bundle, set by UpdateAbObjHash; IsWhite, DeleteObj and
    /// RemoveObj match on it.
    /// </summary>
    Dictionary<string, string> m_obj_ab_dic = new Dictionary<string, string>();
    /// <summary>
    /// Opened bundles by path. Unload(false) frees a bundle but leaves the assets already loaded
    /// from it in memory.
    /// </summary>
    Dictionary<string, AssetBundle> m_ab_dic = new Dictionary<string, AssetBundle>();
    // keys are lower case; ResMgr.SetEffectWhiteList and SetCharacterWhiteList give paths before lower-casing
    HashSet<string> m_white_list = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Misses per path, counted by AddRetryCount; reset when the asset is added, removed or
    /// deleted.
    /// </summary>
    Dictionary<string, int> m_retry_dic = new Dictionary<string, int>();
    /// <summary>
    /// Every request for a path adds one callback here, and the list is kept until ClearAbCallBack
    /// or ClearObjCallBack.
    /// </summary>
    Dictionary<string, List<Callback>> m_ab_callback_dic = new Dictionary<string, List<Callback>>();
    Dictionary<string, List<Callback>> m_obj_callback_dic = new Dictionary<string, List<Callback>>();

    /// <summary>
    /// Each queue pairs a key list, which keeps arrival order, with a dictionary for lookups
    /// (rc_wait_list has only the list). The stages run from wait to request: bundle to open,
    /// bundle opening, asset to load from a bundle, asset loading, and the same two for Resources.
    /// </summary>
    public List<string> ab_create_wait_keys = new List<string>();
    public Dictionary<string, AbCreateInfo> ab_create_wait_dic = new Dictionary<string, AbCreateInfo>();
    public List<string> assetbundle_create_request_keys = new List<string>();
    public Dictionary<string, AssetBundleCreateRequest> assetbundle_create_request_dic = new Dictionary<string, AssetBundleCreateRequest>();
    public List<string> ab_wait_keys = new List<string>();
    public Dictionary<string, AssetBundle> ab_wait_dic = new Dictionary<string, AssetBundle>();
    public List<string> assetbundle_request_keys = new List<string>();
    public Dictionary<string, AssetBundleRequest> assetbundle_request_dic = new Dictionary<string, AssetBundleRequest>();
    public List<string> rc_wait_list = new List<string>();
    public List<string> resource_request_keys = new List<string>();
    public Dictionary<string, ResourceRequest> resource_request_dic = new Dictionary<string, ResourceRequest>();

    // max_num: assets kept before the oldest go. Nothing in src names the last two (true, 1; the icon
    // pool 10): read here as "unload what is removed" and "free this many places at once".
    public ObjectPoolPro(string pool_key, string pkg_name, int max_num, bool unload_asset, int remove_num)
    {
        m_pool_key = pool_key;
        m_pkg_name = pkg_name;
        m_max_num = max_num;
        m_unload_asset = unload_asset;
        // Kept at one or more, so each eviction pass frees at least one place.
        m_remove_num = Mathf.Max(1, remove_num);
    }

    // false: nothing is evicted or cleared (an explicit DeleteObj still is)
    public void SetCanRemove(bool can_remove)
    {
        m_can_remove = can_remove;
    }

    public void UnInit()
    {
        // Copied because RemoveObj edits the list; the white list, m_can_remove and the removal
        // hook are all bypassed here.
        foreach (string key in m_obj_keys.ToArray())
        {
            RemoveObj(key);
        }
        // RemoveObj has already unloaded the bundles its assets came from; this unloads the rest,
        // such as bundles that no cached asset maps to.
        foreach (AssetBundle ab in m_ab_dic.Values)
        {
            ab.Unload(false);
        }
        m_ab_dic.Clear();
        m_trans_dic.Clear();
        m_obj_ab_dic.Clear();
        m_retry_dic.Clear();
    }

    public void AddWhiteList(string path)
    {
        m_white_list.Add(path);
    }

    public void RemoveWhiteList(string path)
    {
        m_white_list.Remove(path);
    }

    // a white-listed key (or one from a white-listed bundle) is never removed
    bool IsWhite(string key)
    {
        string ab_path;
        // The set ignores case, so a path given in any case matches the lower-case key.
        return m_white_list.Contains(key) || (m_obj_ab_dic.TryGetValue(key, out ab_path) && m_white_list.Contains(ab_path));
    }

    bool CanRemove(string key)
    {
        // The hook is consulted only for keys that are not white-listed.
        return !IsWhite(key) && (check_can_remove == null || check_can_remove(key, GetTransList(key)));
    }

    // every removable asset goes
    public void ClearObj()
    {
        if (!m_can_remove)
        {
            return;
        }
        // Iterates over a copy because RemoveObj edits m_obj_keys.
        foreach (string key in m_obj_keys.ToArray())
        {
            if (CanRemove(key))
            {
                RemoveObj(key);
            }
        }
    }

    // path: a bundle path (its assets go with it) or an asset key
    public void DeleteObj(string path)
    {
        foreach (string key in m_obj_keys.ToArray())
        {
            string ab_path;
            // Matches ignore m_can_remove and check_can_remove; only the white list protects an
            // asset from an explicit delete.
            if ((key == path || (m_obj_ab_dic.TryGetValue(key, out ab_path) && ab_path == path)) && !IsWhite(key))
            {
                RemoveObj(key);
            }
        }
        // A retry count kept under a bundle path is dropped here even when no cached key matched.
        m_retry_dic.Remove(path);
    }

    void RemoveObj(string key)
    {
        // Throws for a key that is not cached; every caller passes keys taken from m_obj_keys.
        object obj = m_obj_dic[key];
        m_obj_dic.Remove(key);
        m_obj_keys.Remove(key);
        m_retry_dic.Remove(key);
        if (remove_func != null)
        {
            // Runs before the instance list is dropped, so the hook still sees the instances.
            remove_func(key, GetTransList(key));
        }
        m_trans_dic.Remove(key);

        string ab_path;
        // The asset's own entry has already left m_obj_dic, so the scan counts only other cached
        // assets from the same bundle, and finding one keeps the bundle open. Example: assets a
        // and b come from bundle path p; removing a returns early, and removing b then unloads p.
        if (m_obj_ab_dic.TryGetValue(key, out ab_path) && m_ab_dic.ContainsKey(ab_path))
        {
            // the bundle goes with its last loaded asset
            foreach (KeyValuePair<string, string> kv in m_obj_ab_dic)
            {
                if (kv.Value == ab_path && m_obj_dic.ContainsKey(kv.Key))
                {
                    return;
                }
            }
            m_ab_dic[ab_path].Unload(false);
            m_ab_dic.Remove(ab_path);
        }
        else if (m_unload_asset && obj is Object && !(obj is GameObject) && !(obj is Component))
        {
            Resources.UnloadAsset((Object)obj);
        }
    }

    BetterList<GameObject> GetTransList(string key)
    {
        BetterList<GameObject> list;
        // A miss yields a fresh empty list that is not stored, so hooks never receive null.
        return m_trans_dic.TryGetValue(key, out list) ? list : new BetterList<GameObject>();
    }

    public void AddTrans(string key, GameObject obj)
    {
        BetterList<GameObject> list;
        if (!m_trans_dic.TryGetValue(key, out list))
        {
            list = new BetterList<GameObject>();
            m_trans_dic.Add(key, list);
        }
        // The same instance is never listed twice.
        if (!list.Contains(obj))
        {
            list.Add(obj);
        }
    }

    public void RemoveTrans(string key, GameObject obj)
    {
        BetterList<GameObject> list;
        if (m_trans_dic.TryGetValue(key, out list))
        {
            list.Remove(obj);
        }
    }

    public void UpdateAbObjHash(string ab_path, string obj_key)
    {
        // Overwrites any earlier bundle path for the key.
        m_obj_ab_dic[obj_key] = ab_path;
    }

    public bool GetObject(string key, ref object obj)
    {
        object found;
        if (!m_obj_dic.TryGetValue(key, out found))
        {
            return false;
        }
        // Equals(null) is true for a destroyed Unity object, so an asset destroyed elsewhere is
        // dropped from the cache and counts as a miss.
        if (found == null || found.Equals(null))
        {
            m_obj_dic.Remove(key);
            m_obj_keys.Remove(key);
            return false;
        }
        // A hit becomes the most recent use, and obj is written only on a hit.
        m_obj_keys.Remove(key);
        m_obj_keys.Add(key);
        obj = found;
        return true;
    }

    public void AddObject(string key, object obj)
    {
        // Re-adding a key moves it to the newest place and replaces its asset directly. The old
        // asset is neither passed to remove_func nor unloaded.
        m_obj_keys.Remove(key);
        m_obj_keys.Add(key);
        m_obj_dic[key] = obj;
        m_retry_dic.Remove(key);
        if (m_obj_keys.Count <= m_max_num || !m_can_remove)
        {
            return;
        }
        foreach (string old_key in m_obj_keys.ToArray())
        {
            // Stops once max_num - remove_num + 1 keys remain, so one pass frees remove_num
            // places. Example: with max_num 10 and remove_num 3, the 11th key evicts the three
            // oldest removable keys, leaving 8. Unremovable keys are skipped, so the cache can
            // stay above max_num.
            if (m_obj_keys.Count <= m_max_num - m_remove_num + 1)
            {
                break;
            }
            // The key just added is never evicted by its own call.
            if (old_key != key && CanRemove(old_key))
            {
                RemoveObj(old_key);
            }
        }
    }

    public AssetBundle GetAssetBundle(string path)
    {
        AssetBundle ab;
        return m_ab_dic.TryGetValue(path, out ab) ? ab : null;
    }

    public bool HasAssetBundle(string path)
    {
        return GetAssetBundle(path) != null;
    }

    public void AddAssetBundle(string path, AssetBundle ab)
    {
        m_ab_dic[path] = ab;
    }

    static string AssetName(string path)
    {
        // Returns the text after the last '/', or the whole path when there is none: "ui/icon/a"
        // gives "a".
        return path.Substring(path.LastIndexOf('/') + 1);
    }

    // the asset obj_path names, out of a loaded bundle
    public void UpdateObjPoolFromAssetbundle(AssetBundle ab, string obj_path, bool syn, Callback call_back)
    {
        if (syn)
        {
            // Loaded by file name but cached under the full path.
            Object obj = ab.LoadAsset(AssetName(obj_path));
            if (obj != null)
            {
                AddObject(obj_path, obj);
                call_back();
            }
            return;
        }
        // The callback is queued on every call, but the path enters the wait queue only when it is
        // neither waiting nor in flight, so repeated requests share one load.
        AddCallBack(m_obj_callback_dic, obj_path, call_back);
        if (!ab_wait_dic.ContainsKey(obj_path) && !assetbundle_request_dic.ContainsKey(obj_path))
        {
            ab_wait_keys.Add(obj_path);
            ab_wait_dic.Add(obj_path, ab);
        }
    }

    // opens the downloaded bundle of path; the callback loads from it
    public void UpdateAssetBundle(string pkg_name, string path, bool syn, Callback call_back)
    {
        if (syn)
        {
            // Load is asked for a synchronous open, and the bundle is stored under the path rather
            // than the file name.
            AssetBundle ab = new Load(pkg_name, BundleName(path), true).assetBundle;
            if (ab != null)
            {
                AddAssetBundle(path, ab);
                call_back();
            }
            return;
        }
        AddCallBack(m_ab_callback_dic, path, call_back);
        if (!ab_create_wait_dic.ContainsKey(path) && !assetbundle_create_request_dic.ContainsKey(path))
        {
            ab_create_wait_keys.Add(path);
            ab_create_wait_dic.Add(path, new AbCreateInfo { m_pkg_name = pkg_name, m_path = path });
        }
    }

    static string BundleName(string path)
    {
        // "ui/icon/a" becomes "ui%icon%a.assetbundle".
        return path.Replace("/", "%") + ".assetbundle";
    }

    public void UpdateObjPoolFromResource(string obj_path, bool syn, Callback call_back)
    {
        if (syn)
        {
            Object obj = Resources.Load(obj_path);
            if (obj != null)
            {
                AddObject(obj_path, obj);
                call_back();
            }
            return;
        }
        AddCallBack(m_obj_callback_dic, obj_path, call_back);
        if (!rc_wait_list.Contains(obj_path) && !resource_request_dic.ContainsKey(obj_path))
        {
            rc_wait_list.Add(obj_path);
        }
    }

    // misses of path so far, this one counted
    public int AddRetryCount(string path)
    {
        int count;
        // A missing path reads as 0, so the first miss returns 1.
        m_retry_dic.TryGetValue(path, out count);
        m_retry_dic[path] = ++count;
        return count;
    }

    public void AddCreateAssetBundleReq(AbCreateInfo info)
    {
        // Here Load is asked for an asynchronous open.
        AssetBundleCreateRequest req = new Load(info.m_pkg_name, BundleName(info.m_path), false).assetbundleRequest;
        if (req == null)
        {
            // When Load gives no request, a new empty request is queued so the path is still
            // recorded as in flight.
            req = new AssetBundleCreateRequest();
        }
        assetbundle_create_request_keys.Add(info.m_path);
        // Dictionary.Add throws for a path already in flight; the checks in the Update* methods
        // keep such paths out.
        assetbundle_create_request_dic.Add(info.m_path, req);
    }

    public void AddAssetBundleReq(string path, AssetBundle ab)
    {
        assetbundle_request_keys.Add(path);
        // Loads by the name after the last '/', as the synchronous path does.
        assetbundle_request_dic.Add(path, ab.LoadAssetAsync(AssetName(path)));
    }

    public void AddResourceReq(string path)
    {
        resource_request_keys.Add(path);
        resource_request_dic.Add(path, Resources.LoadAsync(path));
    }

    static void AddCallBack(Dictionary<string, List<Callback>> dic, string path, Callback call_back)
    {
        List<Callback> list;
        if (!dic.TryGetValue(path, out list))
        {
            list = new List<Callback>();
            dic.Add(path, list);
        }
        list.Add(call_back);
    }

    static List<Callback> GetCallBack(Dictionary<string, List<Callback>> dic, string path)
    {
        List<Callback> list;
        // A missing path yields a new empty list, which is not stored.
        return dic.TryGetValue(path, out list) ? list : new List<Callback>();
    }

    public List<Callback> GetAbCallBack(string path)
    {
        return GetCallBack(m_ab_callback_dic, path);
    }

    public List<Callback> GetObjCallBack(string path)
    {
        return GetCallBack(m_obj_callback_dic, path);
    }

    public void ClearAbCallBack(string path)
    {
        // Only the pool's reference goes: a list that GetAbCallBack returned earlier stays usable,
        // and the next request starts a new list.
        m_ab_callback_dic.Remove(path);
    }

    public void ClearObjCallBack(string path)
    {
        m_obj_callback_dic.Remove(path);
    }
}
