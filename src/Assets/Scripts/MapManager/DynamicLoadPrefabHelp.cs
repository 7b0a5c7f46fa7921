/*
 * Keeps a static map from prefab paths that are waiting to download to the callbacks waiting on
 * them. Update polls this map every fifth frame once login is over. When the update manager
 * reports a path's bundle as downloaded, the path is removed and its callback runs once.
 * ResourceManager.Init attaches this component, and ResourceManager.Load registers paths here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DynamicLoadPrefabHelp : MonoBehaviour {

    static private string m_pkg_name = "asset_bundle";
    static private Dictionary<string, Callback> down_load_prefab_dic = new Dictionary<string, Callback>();
    static private Hashtable m_param = new Hashtable();

    /// <summary>
    /// Registering the same path again replaces the earlier callback, so only the latest caller is
    /// notified. A null callback still gets its path removed once the download is done.
    /// </summary>
    public static void DownLoadPrefabPath(string prefab_path, Callback func_callback = null) {
        if (down_load_prefab_dic.ContainsKey(prefab_path)) {
            down_load_prefab_dic.Remove(prefab_path);
        }
        down_load_prefab_dic.Add(prefab_path, func_callback);
    }

    void Update() {
        if (Time.frameCount % 5 == 0 && BinDatabase.LoginOver) {
            // The loop walks a copy of the keys because entries are removed inside it, and a
            // callback may register new paths; changing the dictionary while enumerating its Keys
            // directly would throw.
            foreach (string prefab_path in new List<string>(down_load_prefab_dic.Keys)) {
                // Slashes become '%' to form the bundle name, so "ui/panel/main" is checked as
                // "ui%panel%main.assetbundle".
                string actual_load_name = prefab_path.Replace("/", "%");
                if (AssetUpdateManager.IsAssetDownloaded(m_pkg_name, actual_load_name + ".assetbundle", false)) {
                    Callback func_call = down_load_prefab_dic[prefab_path];
                    down_load_prefab_dic.Remove(prefab_path);
                    if (func_call != null) {
                        func_call();
                    }
                }
            }
        }
    }
}
