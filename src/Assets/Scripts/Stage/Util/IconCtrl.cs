/*
 * Puts icon textures onto UI objects and caches them. LoadIcon looks for a texture in several
 * places, in order: local Resources when Const.IS_LOCAL_ICON is set, then the texture pool under
 * the "dyn_" name, then a downloaded icon asset bundle. It uses plain Resources only when the
 * bundle index has no entry for the icon. If the bundle is listed but not downloaded yet, the
 * object gets a DynamicLoadIcon component, which calls LoadIcon again later. Each shown texture is
 * tracked in s_tran_list together with the Transforms that display it, and the pool's removal
 * callbacks read that map so a texture on an active object is kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class for Load Icon
/// </summary>
public class IconCtrl : MonoBehaviour
{
    public static string TEXTURE_PATH = "texture/";     // where the image resources` path is
	/// <summary>
	/// Capacity passed to the texture pool when LoadIcon first creates it; changing it after that
	/// has no effect on the existing pool.
	/// </summary>
	private static int s_icon_pool_size = 70;
    /// <summary>
    /// Recycled, already cleared Transform lists. GetBetterList takes from the front and
    /// DelBetterList appends, so lists are reused instead of reallocated.
    /// </summary>
    private static List<BetterList<Transform>> s_free_list = new List<BetterList<Transform>>();     // size oriented array for reducing memory allocation
    /// <summary>
    /// Maps a texture's own name (with the "dyn_" prefix for bundle icons) to the Transforms
    /// currently showing it. CanRemoveIconTexture reads it to decide whether a pooled texture is
    /// still in use.
    /// </summary>
    private static System.Collections.Hashtable s_tran_list = new System.Collections.Hashtable();   // key name value Transform list
    public static string s_dyn_prefix = "dyn_";
    /// <summary>
    /// Keyed by texture name. LoadIcon creates it lazily, and UnInit empties it but keeps the
    /// instance.
    /// </summary>
    private static ObjectPool<string, Texture> s_texture_pool = null;	// memory cache
    /// <summary>
    /// Shared scratch slot for the texture being resolved. LoadIcon resets it at the start of each
    /// call, and SetTexture can overwrite it from outside.
    /// </summary>
    private static Texture texture = null;
    /// <summary>
    /// Cleared and refilled with the icon name before each bundle lookup.
    /// </summary>
    private static System.Collections.Hashtable s_param = new System.Collections.Hashtable();

    // init
    public static void Init()
    {
        // must uninit first.
        // may be last battle not to uninit.
        UnInit();
    }

    // uninit
    public static void UnInit()
    {
        // Every tracked Transform list is cleared and returned to the free list before the map
        // itself is emptied.
        foreach (DictionaryEntry pair in s_tran_list)
        {
            DelBetterList((BetterList<Transform>)pair.Value);
        }
        s_tran_list.Clear();

        // destroy
        if (s_texture_pool != null)
        {
            // Each pooled texture is unloaded explicitly before the pool is emptied.
            foreach (KeyValuePair<string, Texture> item in s_texture_pool.GetObjectHash())
            {
                Resources.UnloadAsset(item.Value);
            }

            s_texture_pool.Clear();
        }
    }

    // Load icon
    public static bool LoadIcon(Transform obj, string sp_name, bool is_default = false)
    {
        // Built on first use and wired to RemoveIconTexture and CanRemoveIconTexture, which base
        // their decision on s_tran_list.
        if (s_texture_pool == null)
        {
            // if resize, must check the data struture
            s_texture_pool = new ObjectPool<string, Texture>(s_icon_pool_size);
			s_texture_pool.HandleRemove = RemoveIconTexture;
			s_texture_pool.CanRemove = CanRemoveIconTexture;
        }

        if (obj == null)
        {
            Debuger.LogError("[Load Icon obj null]: " + sp_name);
            return false;
        }

        // begin Load
        BetterList<Transform> tran_list = null;
        texture = null;
        // The component is added before any texture is found, so it stays on the object even when
        // this call fails and returns false.
        UITexture uitex = obj.gameObject.GetComponent<UITexture>();
        if (uitex == null)
        {
            uitex = obj.gameObject.AddComponent<UITexture>();
        }

        // change_default stays true unless the bundle index has no entry for the icon; only then
        // does the final Resources fallback run. is_load_default marks a texture already found
        // locally, which skips the bundle path.
        bool change_default = true;
        bool is_load_default = false;
        DynamicLoadIcon dyn_load_icon = obj.GetComponent<DynamicLoadIcon>();

        if (Const.IS_LOCAL_ICON)
        {
            texture = LoadTexture(sp_name);
            if (texture != null)
            {
                is_load_default = true;
            }
        }

        // Bundle icons are cached under the prefixed name, so icon "sword" is looked up as
        // "dyn_sword" and never collides with a Resources texture of the same name.
        if (!is_load_default && !s_texture_pool.GetObject(GetDynTextureName(sp_name), ref texture))
        {
            // 外网
            s_param.Clear();
            s_param.Add("sp_name", sp_name);

            bool has_asset = AssetUpdateManager.HasAssetKey("dyn_resource_icon", sp_name + ".assetbundle");
            if (has_asset)
            {
                if (AssetUpdateManager.IsAssetDownloaded("dyn_resource_icon", sp_name + ".assetbundle", true))
                {
                    AssetBundle asset_bundle = ResourceManager.LoadAssetBundleFormLocal("dyn_resource_icon", sp_name + ".assetbundle");
                    // The bundle is usable now, so any pending poll on this object is stopped,
                    // unless the caller asked for a default icon.
                    if (dyn_load_icon != null && !is_default)
                    {
                        dyn_load_icon.StopSetIcon();
                    }

                    if (asset_bundle == null)
                    {
                        // 上报服务器, 异常 [恶劣]
                        BuglyAgent.ReportException("Asset Error", "IconCtl:" + sp_name + " is null", string.Empty);
                        // A downloaded but unreadable bundle is queued for download again; texture
                        // stays null, so this call returns false.
                        AssetUpdateManager.AssetReDownload("dyn_resource_icon", sp_name + ".assetbundle");
                    }
                    else
                    {
                        texture = asset_bundle.LoadAsset<Texture>(sp_name);
                        if (texture == null)
                        {
                            string msg = "[LoadIcon]assetbundle error:" + sp_name;
                            UnityEngine.Debug.LogError(msg);
                            // 上报服务器, 异常 [恶劣]
                            UDPSender.sendMessageOnlyDeviceid(msg);
                        } 
                        else 
                        {
                            // From here on the texture's name, not sp_name, is the key used in the
                            // pool and in s_tran_list.
                            texture.name = GetDynTextureName(sp_name);
                        }
                        // Unload(false) releases the bundle but keeps the loaded texture alive.
                        asset_bundle.Unload(false);
                    }
                }
                else
                {
                    // Not downloaded yet: a DynamicLoadIcon polls for the download and calls
                    // LoadIcon again. texture stays null here, so this call returns false.
                    if (dyn_load_icon == null)
                    {
                        dyn_load_icon = obj.gameObject.AddComponent<DynamicLoadIcon>();
                    }

                    dyn_load_icon.SetIcon(sp_name);
                }
            }
            else
            {
                change_default = false;
                if (dyn_load_icon != null && !is_default)
                {
                    dyn_load_icon.StopSetIcon();
                }
            }
        }

        // Built-in texture fallback, reached only when the bundle index lacks the icon.
        if (!change_default && !s_texture_pool.GetObject(sp_name, ref texture))
        {
            // 游戏内部资源
            texture = LoadTexture(sp_name);
        }

        // if control not exist, do not create
        if (texture == null)
        {
            return false;
        }

        // All bookkeeping below is keyed by the texture's own name, for example "dyn_sword" for a
        // bundle icon.
        sp_name = texture.name;
        if (dyn_load_icon != null && !is_default)
        {
            dyn_load_icon.StopSetIcon();
        }

        if (uitex == null)
        {
            uitex = obj.gameObject.AddComponent<UITexture>();
        }
        else if (uitex.mainTexture != null)
        {
            // If the object already shows a tracked texture, there are two cases. A different
            // texture means the object is unregistered from the old one, and that list is recycled
            // once empty. The same texture needs no reassignment, so the object is only
            // re-registered and the method returns early.
            if (s_tran_list.ContainsKey(uitex.mainTexture.name))
            {
                if (uitex.mainTexture.name != sp_name)
                {
                    tran_list = (BetterList<Transform>)s_tran_list[uitex.mainTexture.name];
                    if (tran_list.Contains(obj))
                    {
                        tran_list.Remove(obj);
                        if (tran_list.size == 0)
                        {
                            s_tran_list.Remove(uitex.mainTexture.name);
                            DelBetterList(tran_list);
                        }
                    }
                }
                else
                {
                    // the same
                    tran_list = (BetterList<Transform>)s_tran_list[sp_name];
                    if (!tran_list.Contains(obj))
                    {
                        tran_list.Add(obj);
                    }

                    s_texture_pool.GetObject(sp_name, ref texture);
                    return true;
                }
            }
        }

        uitex.mainTexture = null;
        // Registers obj under the texture name, reusing the existing list or taking a recycled
        // one.
        tran_list = (BetterList<Transform>)s_tran_list[sp_name];

        if (tran_list != null)
        {
            if (!tran_list.Contains(obj))
            {
                tran_list.Add(obj);
            }
        }
        else
        {
            tran_list = GetBetterList();
            tran_list.Add(obj);
            s_tran_list.Add(sp_name, tran_list);
        }

        // Only the first load of a texture adds it to the pool; later calls already found it
        // there.
        if (!s_texture_pool.GetObject(sp_name, ref texture))
        {
            s_texture_pool.AddObject(sp_name, texture);
        }

        // An existing UISprite is replaced: its depth, size and color move to the UITexture, and
        // the sprite is destroyed immediately rather than at the end of the frame.
        UISprite sprite = Util.GetOneWidget<UISprite>(obj);
        if (sprite != null)
        {
            uitex.depth = sprite.depth;
            uitex.width = sprite.width;
            uitex.height = sprite.height;
            uitex.color = sprite.color;

            Object.DestroyImmediate(sprite);
        }

        uitex.mainTexture = texture;

        // dyn load icon must pixel perfect is better
        if (is_default && dyn_load_icon == null)
        {
            uitex.type = UIBasicSprite.Type.Simple;
        }

        return true;
    }
    

    // 获得动态文件名
    public static string GetDynTextureName(string sp_name)
    {
        // For example, "sword" becomes "dyn_sword".
        return s_dyn_prefix + sp_name;
    }

    // set dyn texture
    public static void SetTexture(object tex)
    {
        // The cast throws InvalidCastException if tex is not a Texture; null passes through.
        texture = (Texture)tex;
    }
    
    // Load texture.
    public static Texture LoadTexture(string sp_name)
    {
        // Resolves under the Resources texture folder, so "sword" loads "texture/sword"; a missing
        // asset gives null.
        Object obj = Resources.Load(TEXTURE_PATH + sp_name, typeof(Texture));
        return (Texture)obj;
    }

    // remove icon callback
    private static bool CanRemoveIconTexture(string cur_key, Texture obj)
    {
        if (obj == null)
        {
            Debuger.LogError("error, remove obj is null");
            return false;
        }

        // weapon texture
        if (cur_key == "1001-31" || cur_key == "1001-32")
        {
            // These two keys are always kept, whatever state their users are in.
            return false;
        }

        // Looked up by the texture's own name rather than cur_key. LoadIcon keys the pool by
        // texture name, so the two match for icons it added.
        BetterList<Transform> list = (BetterList<Transform>)s_tran_list[obj.name];
        bool can_remove = true;
        if (list != null)
        {
            // Scans the whole list even after an active user is found. Destroyed Transforms are
            // dropped; inactive ones have their texture cleared and are dropped too. i-- keeps the
            // index on the element that shifted into the removed slot. So a call that returns
            // false can still detach the texture from hidden objects.
            for (int i = 0; i < list.size; ++i)
            {
                if (list[i] == null)
                {
                    list.RemoveAt(i);
                    i--;
                }
                else if (list[i].gameObject.activeSelf)
                {
                    can_remove = false;
                }else 
                {
                    UITexture uitex = list[i].GetComponent<UITexture>();
                    if (uitex != null)
                    {
                        uitex.mainTexture = null;
                    }
                    list.RemoveAt(i);
                    i--;
                }
            }
        }

        // True when no active object holds the texture, including when nothing was tracked.
        return can_remove;
    }

    private static void RemoveIconTexture(string cur_key, Texture obj)
    {
        if (obj == null)
        {
            return;
        }

        // Runs the same check again, which also prunes the Transform list.
        bool can_remove = CanRemoveIconTexture(cur_key, obj);
        if (can_remove)
        {
            // Can remove
            BetterList<Transform> list = (BetterList<Transform>)s_tran_list[obj.name];
            if (list != null)
            {
                s_tran_list.Remove(obj.name);
                DelBetterList(list);
            }

            // UnLoad
            Resources.UnloadAsset(obj);
        }
        else
        {
            // Still shown by an active object, so it is added to the pool again under the same
            // key.
            s_texture_pool.AddObject(cur_key, obj);
        }
    }
    
    /// <summary>
    /// Takes the oldest recycled list or allocates a new one; lists come back through
    /// DelBetterList.
    /// </summary>
    private static BetterList<Transform> GetBetterList()
    {
        BetterList<Transform> ret = null;

        if (s_free_list.Count > 0)
        {
            ret = s_free_list[0];
            s_free_list.RemoveAt(0);
        }
        else
        {
            ret = new BetterList<Transform>();
        }

        return ret;
    }

    // delete better list, just put into list for next using
    private static void DelBetterList(BetterList<Transform> list)
    {
        // Cleared before reuse so a recycled list never carries stale Transforms.
        list.Clear();
        s_free_list.Add(list);
    }
}
