/*
 * Loads assets by path through a cache. It prefers a downloaded asset bundle in the "ui" package
 * when the update manager knows that bundle, and falls back to Resources otherwise. Loaded objects
 * and their bundles are kept in two hashtables keyed by path, which UnLoad and UnInit release. If
 * a known bundle is not yet downloaded, Load hands the path to DynamicLoadPrefabHelp and returns
 * null; once the download finishes, the poller calls Load again and the callback fires then. Init
 * must run first because it creates all the tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceManager : Manager {

    static private string m_pkg_name = "ui";
    static private string m_atlas_path = "Atlas/";

    /// <summary>
    /// Maps a path to the AssetBundle it was loaded from; only bundle-backed paths appear here.
    /// </summary>
    static private Hashtable s_asset_hash;
    /// <summary>
    /// Maps a path to the loaded asset, whether it came from a bundle or from Resources.
    /// </summary>
    static private Hashtable s_loaded_object;
    static private Hashtable s_param;
    /// <summary>
    /// Caches real atlases by resource path, such as "Atlas/Common", so each is loaded from
    /// Resources once.
    /// </summary>
    static private Dictionary<string, UIAtlas> s_altas_object;

    public static void Init() {
        s_asset_hash = new Hashtable();
        s_loaded_object = new Hashtable();
        s_param = new Hashtable();
        s_altas_object = new Dictionary<string, UIAtlas>();
	
		IconCtrl.Init();
        PrefabCtrl.Init();
        // Attaches the poller that finishes pending bundle downloads and re-runs Load for them.
        GetManagerObj().AddComponent<DynamicLoadPrefabHelp>();
    }

    public static void UnInit() {
        s_param.Clear();
        foreach (DictionaryEntry de in s_loaded_object) {
            if (de.Value != null) {
                // Resources.UnloadAsset does not accept GameObjects, so prefabs are skipped here;
                // CheckCanUnload then narrows which other assets are unloaded.
                if (de.Value.GetType() == typeof(GameObject)) {
                    continue;
                }
                if (CheckCanUnload(de.Value as Object)) {
                    Resources.UnloadAsset(de.Value as Object);
                }
            }
        }
		
        s_loaded_object.Clear();

        // Unload(true) also destroys the assets loaded from each bundle, so anything still using
        // them loses them.
        foreach (DictionaryEntry de in s_asset_hash) {
            (de.Value as AssetBundle).Unload(true);
        }

        s_asset_hash.Clear();
		
		IconCtrl.UnInit();
    }

    public static Object Load(string path, Callback<Object> func_callback = null) {
        Object obj = null;
        if (s_loaded_object.ContainsKey(path)) {
            obj = s_loaded_object[path] as Object;
        } else {
            s_param.Clear();
            string actual_load_name = path.Replace("/", "%");
            // The bundle key is the path with '/' replaced by '%' plus ".assetbundle".
            bool is_key_exit = AssetUpdateManager.HasAssetKey(m_pkg_name, actual_load_name + ".assetbundle");
            if (is_key_exit) {
                if (AssetUpdateManager.IsAssetDownloaded(m_pkg_name, actual_load_name + ".assetbundle", true)) {
                    try {
                        // 加载资源
                        AssetBundle bundle = LoadAssetBundleFormLocal(m_pkg_name, actual_load_name + ".assetbundle");
                        // If any step in this block throws, including Add on a path that already
                        // has an entry, the catch unloads whatever bundle is recorded for the
                        // path, asks for a re-download and leaves obj null.
                        s_asset_hash.Add(path, bundle);
                        // The asset name is the text after the last '%' in the bundle name, so
                        // "ui%panel%main" gives "main". With no '%', LastIndexOf returns -1, and
                        // -1 + 1 = 0 keeps the whole name.
                        obj = bundle.LoadAsset(bundle.name.Substring((bundle.name.LastIndexOf("%") + 1)));
                        s_loaded_object.Add(path, obj);
                    } catch (System.Exception) {
                        if (s_asset_hash.ContainsKey(path)) {
                            AssetBundle stale_bundle = s_asset_hash[path] as AssetBundle;
                            if (stale_bundle != null) {
                                stale_bundle.Unload(true);
                            }
                            s_asset_hash.Remove(path);
                        }
                        AssetUpdateManager.AssetReDownload(m_pkg_name, actual_load_name + ".assetbundle");
                        obj = null;
                    }
                } else {
                    // The callback is not invoked now. The poller calls Load again with the same
                    // callback once the bundle is downloaded, and that later call delivers the
                    // object.
                    DynamicLoadPrefabHelp.DownLoadPrefabPath(path, delegate() {
                            Load(path, func_callback);
                        });
                    return null;
                }
            } else {
                // A null result is not cached, so a later call for the same path tries Resources
                // again.
                obj = Resources.Load(path);
                if (obj != null) {
                    s_loaded_object.Add(path, obj);
                }
            }
        }
        // The callback also runs with null, for example after a failed bundle load or a missing
        // resource.
        if (func_callback != null) {
            func_callback(obj);
        }
        return obj;
    }

    public static void ProcessAssetAltas(Object obj) {
        // Every UISprite under obj, inactive ones included, is checked, so obj must be a
        // GameObject.
        UISprite[] sprite_list = (obj as GameObject).GetComponentsInChildren<UISprite>(true);
        for (int i = 0, function_count = sprite_list.Length; i < function_count; ++i) {
            UISprite sprite = sprite_list[i];
            if (sprite.atlas == null) {
                continue;
            }
            // 是引用资源打包的图集，需要load真实图集
            if (sprite.atlas.name.EndsWith("_ref") == false) {
                continue;
            }
            string atlas_path = m_atlas_path + sprite.atlas.name;
            // "Common_ref" becomes "Atlas/Common". Replace removes every "_ref" in the path, not
            // just the suffix.
            string actual_path = atlas_path.Replace("_ref", string.Empty);
            UIAtlas atlas = null;
            if (s_altas_object.ContainsKey(actual_path) == false) {
                // A null UIAtlas found on the loaded prefab is cached as well, so a sprite using
                // that reference atlas keeps it.
                atlas = Resources.Load<GameObject>(actual_path).GetComponentInChildren<UIAtlas>();
                s_altas_object.Add(actual_path, atlas);
            } else {
                atlas = s_altas_object[actual_path];
            }
            if (atlas != null) {
                sprite.atlas = atlas;
            }
        }
    }

    public static GameObject LoadInstantiate(string path) {
        GameObject copy;
        GameObject pre = Load(path) as GameObject;
        if (pre != null) {
            copy = GameObject.Instantiate(pre) as GameObject;
            // Copying the prefab's name drops Unity's "(Clone)" suffix. A copy is returned only
            // when Load finishes at once; a pending download gives null.
            copy.name = pre.name;
            return copy;
        } else {
            return null;
        }
    }

    // 同步下载读AssetBundle
    public static AssetBundle LoadAssetBundleFormLocal(string pkg_name, string asset_name) {
        Load load = new Load(pkg_name, asset_name, true);
        return load.assetBundle;
    }

    /// <summary>
    /// Bundle-backed paths are always released with Unload(true), and both of their entries are
    /// removed. A Resources-backed entry is unloaded and removed only if CheckCanUnload allows it,
    /// so prefabs and other types stay cached.
    /// </summary>
    public static void UnLoad(string path) {
        if (s_asset_hash.ContainsKey(path)) {
            AssetBundle bundle = s_asset_hash[path] as AssetBundle;
            bundle.Unload(true);
            s_asset_hash.Remove(path);
            if (s_loaded_object.ContainsKey(path)) {
                s_loaded_object.Remove(path);
            }
        } else if (s_loaded_object.ContainsKey(path)) {
            Object obj = s_loaded_object[path] as Object;
            if (CheckCanUnload(obj)) {
                Resources.UnloadAsset(obj);
                s_loaded_object.Remove(path);
            }
        }
    }

    private static bool CheckCanUnload(Object obj) {
        // These are exact type checks: a direct Texture subclass such as Texture2D passes, as do
        // AudioClip, TextAsset, Sprite and AnimationClip. A deeper subclass of any of these
        // returns false.
        if (obj.GetType().BaseType == typeof(Texture) || obj.GetType() == typeof(AudioClip) || obj.GetType() == typeof(TextAsset) || obj.GetType() == typeof(Sprite) || obj.GetType() == typeof(AnimationClip)) {
            return true;
        } else {
            return false;
        }
    }
	
	//icon路径示例：atlas/monster/1
	//default_icon = "atlas/monster/0"
	//if (is_default)，则直接从默认路径加载资源
	public static bool LoadIcon(Transform obj, string icon_name, string default_icon = "", bool is_default = false) {
        // A null name becomes empty so that IconCtrl always receives a string.
        if (icon_name == null) {
            icon_name = string.Empty;
        }

		// icon_name is tried first; if that fails, default_icon is tried as a default path. False
		// comes back only when both fail, or when no default was given.
		if (IconCtrl.LoadIcon(obj, icon_name, is_default) == false) {
            if (default_icon != string.Empty) {
			    return IconCtrl.LoadIcon(obj, default_icon, true);
            } else {
			    return false;
            }
		}
		return true;
	}
	
	public static void PlayMusic() {
	}

    public static bool LoadAnimation(Transform parent, string anim_path, Callback func_callback = null) {
        // The last path segment becomes the child's name: "effect/ui/glow" gives "glow". Whatever
        // parent.GetTrans finds under that name is destroyed immediately, so the new instance
        // replaces it instead of sitting beside it.
        string[] path_path = anim_path.Split('/');
        string anim_name = path_path[path_path.Length - 1];
        Transform anim_trans = parent.GetTrans(anim_name);
        if (anim_trans != null) {
            Object.DestroyImmediate(anim_trans.gameObject);
        }

        Object prefab_object = Load(anim_path);
        if (prefab_object != null) {
            var prefab = prefab_object as GameObject;
            var go = GameObject.Instantiate(prefab) as GameObject;
            go.name = anim_name;
            go.transform.parent = parent.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1, 1, 1);
            NGUITools.SetLayer(go, parent.gameObject.layer);
            go.transform.AdaptParticles();
            go.transform.AdjustRenderQueue(4000);
            if (func_callback != null) {
                func_callback();
            }
        } else {
            // This branch is taken when Load returns null. If the download is still pending, the
            // lambda runs after it completes and retries the whole method. If the Resources path
            // is missing, the lambda gets null at once and nothing more happens.
            Load(anim_path, (o) => {
                    if (o != null) {
                        LoadAnimation(parent, anim_path, func_callback);
                    }
                });
        }
		// True is returned even when the animation is only queued or could not be found.
		return true;
	}
}
