/*
 * Loads, pools and releases the game's assets through a table of ObjectPoolPro pools that
 * StaticInit builds and that every other call depends on. Each Load/Get/PreLoad method turns a
 * logical name into a lowercased pool path and goes through Load. On a miss, Load has
 * UpdateObjPool fill the pool from an asset bundle, a pending download or Resources, then runs
 * again. Instances are registered with their pool under that same path, so unloading must rebuild
 * the exact loading path. The device tier sets the quality level and low-tier trimming, and a
 * batch API tracks bundle pre-downloads.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResMgr
{
    /// <summary>
    /// Cache from lowercased atlas name, with "_ref" removed, to the UIAtlas found in the loaded
    /// atlas prefab; filled by ProcessAssetAltas and recreated by StaticInit.
    /// </summary>
    static Dictionary<string, UIAtlas> s_altas_object;
    /// <summary>
    /// Pool table keyed by pool name. Most methods index it directly with literals such as
    /// "Prefab", so any call before StaticInit hits a null dictionary, and an unknown name throws
    /// KeyNotFoundException.
    /// </summary>
    static Dictionary<string, ObjectPoolPro> s_pool_dic;

    public static Dictionary<string, ObjectPoolPro> pool_dic
    {
        get { return s_pool_dic; }
    }

    /// <summary>
    /// Snapshot of the pool keys taken once at the end of StaticInit; it does not follow later
    /// changes to the dictionary.
    /// </summary>
    static List<string> s_pool_keys;

    public static List<string> pool_keys
    {
        get { return s_pool_keys; }
    }

    static ObjectPoolPro.CheckFunc s_check_func;
    static ObjectPoolPro.HandFunc s_hand_func;

    /// <summary>
    /// Device tier; it stays high until InitResourceLevel runs, and drives the quality level, the
    /// icon pool's size argument and the low-tier callback wrappers.
    /// </summary>
    static RESOURCE_LEVEL resource_level = RESOURCE_LEVEL.high;

    /// <summary>
    /// Tier segment placed in many asset paths. InitResourceLevel sets it to "high" on every
    /// device, unlike GetResPathByResLevel, which picks "low" or "high" from a per-call flag.
    /// </summary>
    static string resource_path;

    static string DIR_PATH_EFFECTS = "effects/";
    static string DIR_PATH_SKETCH = "character_sketch/";
    static string DIR_PATH_CHARACTOR = "character/";
    /// <summary>
    /// Shared folder for dragons, lord NPCs and little monsters, all of which load through the
    /// Charactor pool.
    /// </summary>
    static string DIR_PATH_DRAGON = "character_hy/";
    static string DIR_PATH_SLG_CHARACTOR = "SLG_Character/";
    static string DIR_PATH_BATTLE_SCENE = "scene/";
    /// <summary>
    /// Prefix added to a bundle icon's texture name, so LoadIcon can later tell from the texture
    /// alone which pool path it came from.
    /// </summary>
    static string s_dyn_prefix = "dyn_";
    static string DIR_PATH_ATLAS = "atlas/";
    static string DIR_PATH_MUSIC = "music/";
    static string DIR_PATH_MATERIALS = "materials/";
    public static string TEXTURE_PATH = "texture/";

    public static int m_max_load_num = 5;
    /// <summary>
    /// Current pre-download batch, keyed by bundle file name such as "a%b%c.assetbundle". Each
    /// BeginDownLoad*List call replaces it, and GetDownLoadSize and GetPreDownLoadProgress read it.
    /// </summary>
    static Dictionary<string, AssetInfo> m_pre_download_dic;
    static List<string> m_predownload_dyn_icon_list;

    /// <summary>
    /// Becomes true only at the end of StaticInit, after every pool and cache exists.
    /// </summary>
    public static bool m_has_init = false;

    /// <summary>
    /// Full start-up: builds the pools, then attaches DynamicLoadHelp to the manager object and
    /// initializes it. UpdateObjPool uses DynamicLoadHelp for bundles that still have to be
    /// downloaded.
    /// </summary>
    public static void Init()
    {
        StaticInit();
        Manager.GetManagerObj().AddComponent<DynamicLoadHelp>();
        DynamicLoadHelp.Init();
    }

    /// <summary>
    /// Order matters here: the tier must be known before SwitchQualitySetting runs and before
    /// icon_limit is read. Every cache and the pool table are recreated, so a second call discards
    /// all pooled state.
    /// </summary>
    public static void StaticInit()
    {
        InitResourceLevel();
        SwitchQualitySetting();
        // Example: a low-profile device gives 50, while medium and high give 70. The value is
        // passed as the icon pool's third constructor argument.
        int icon_limit = resource_level == RESOURCE_LEVEL.low ? 50 : 70;
        m_up_to_lower_dic = new Dictionary<string, string>();
        m_replace_dic = new Dictionary<string, string>();
        s_altas_object = new Dictionary<string, UIAtlas>();
        m_pre_download_dic = new Dictionary<string, AssetInfo>();
        s_pool_dic = new Dictionary<string, ObjectPoolPro>();
        s_pool_keys = new List<string>();
        // Entries are added under m_pool_key, but lookups elsewhere use literal names such as
        // "View", "Prefab" or "Texture". Each pool's m_pool_key must therefore equal the literal
        // used to fetch it.
        ObjectPoolPro view_obj_pool = new ObjectPoolPro("View", "ui", 10, true, 1);
        view_obj_pool.SetCanRemove(false);
        ObjectPoolPro obj_pro = new ObjectPoolPro("Prefab", "ui", 60, true, 1);
        ObjectPoolPro effect_pro = new ObjectPoolPro("Effect", "3dui", 5, true, 1);
        ObjectPoolPro charactor_pro = new ObjectPoolPro("Charactor", "3dui", 2, true, 1);
        ObjectPoolPro slg_charactor_pro = new ObjectPoolPro("SLGCharactor", "3dui", 10, true, 1);
        ObjectPoolPro scene_pro = new ObjectPoolPro("Scene", "ui", 5, true, 1);
        ObjectPoolPro atlas_obj_pool = new ObjectPoolPro("Atlas", "atlas", 3, true, 1);
        ObjectPoolPro music_obj_pool = new ObjectPoolPro("Music", "music", 10, true, 1);
        ObjectPoolPro sketch_pro = new ObjectPoolPro("CharSketch", "3dui", 5, true, 1);
        ObjectPoolPro material_obj_pool = new ObjectPoolPro("Materials", "materials", 5, true, 1);
        music_obj_pool.SetCanRemove(false);//屏蔽音频
        atlas_obj_pool.SetCanRemove(false);//屏蔽atlas
        scene_pro.SetCanRemove(false);//屏蔽sce
        // The icon pool takes its removal test and removal action from this class
        // (CheckIconCanRemove and RemoveIcon) rather than keeping its own.
        ObjectPoolPro texture_pro = new ObjectPoolPro("Texture", "dyn_resource_icon", icon_limit, true, 10);
        texture_pro.check_can_remove = CheckIconCanRemove;
        texture_pro.remove_func = RemoveIcon;
        ObjectPoolPro battle_scene = new ObjectPoolPro("BattleScene", "3dui", 3, true, 1);
        // Dictionary.Add throws on a duplicate key, so every pool needs a distinct m_pool_key.
        s_pool_dic.Add(view_obj_pool.m_pool_key, view_obj_pool);
        s_pool_dic.Add(obj_pro.m_pool_key, obj_pro);
        s_pool_dic.Add(effect_pro.m_pool_key, effect_pro);
        s_pool_dic.Add(charactor_pro.m_pool_key, charactor_pro);
        s_pool_dic.Add(scene_pro.m_pool_key, scene_pro);
        s_pool_dic.Add(battle_scene.m_pool_key, battle_scene);
        s_pool_dic.Add(texture_pro.m_pool_key, texture_pro);
        s_pool_dic.Add(slg_charactor_pro.m_pool_key, slg_charactor_pro);
        s_pool_dic.Add(atlas_obj_pool.m_pool_key, atlas_obj_pool);
        s_pool_dic.Add(music_obj_pool.m_pool_key, music_obj_pool);
        s_pool_dic.Add(material_obj_pool.m_pool_key, material_obj_pool);
        s_pool_dic.Add(sketch_pro.m_pool_key, sketch_pro);
        // The keys are copied only after all pools are added, so pool_keys lists every pool.
        foreach (KeyValuePair<string, ObjectPoolPro> kv in s_pool_dic)
        {
            s_pool_keys.Add(kv.Key);
        }
        m_has_init = true;
    }

    /// <summary>
    /// Forwards shutdown to each pool; the table itself and the caches stay in place.
    /// </summary>
    public static void UnInit()
    {
        foreach (KeyValuePair<string, ObjectPoolPro> kv in s_pool_dic)
        {
            kv.Value.UnInit();
        }
    }

    /// <summary>
    /// Maps the tier to a Unity quality index: low to 2, medium to 1, anything else to 0.
    /// </summary>
    public static void SwitchQualitySetting()
    {
        if (resource_level == RESOURCE_LEVEL.low)
        {
            QualitySettings.SetQualityLevel(2);
        }
        else if (resource_level == RESOURCE_LEVEL.medium)
        {
            QualitySettings.SetQualityLevel(1);
        }
        else
        {
            QualitySettings.SetQualityLevel(0);
        }
    }

    public static void InitResourceLevel()
    {
        // Low is tested first, so a device that reports both the low and the medium profile is
        // treated as low.
        resource_level = TelnoNex.IsLowProfileDevice() ? RESOURCE_LEVEL.low : (TelnoNex.IsMediumProfileDevice() ? RESOURCE_LEVEL.medium : RESOURCE_LEVEL.high);
        // Every path built from resource_path therefore resolves to the "high" folder, for example
        // "<pkg>/high/effects/...", whatever resource_level is.
        resource_path = "high"; //改为使用统一资源assetbundle,不再使用分级资源。
    }

    public static string GetResourceLevelPath()
    {
        return resource_path;
    }

    public static RESOURCE_LEVEL GetResourceLevel()
    {
        return resource_level;
    }

    public static bool IsLowProfileDevice()
    {
        return resource_level == RESOURCE_LEVEL.low;
    }

    public static bool IsMediumProfileDevice()
    {
        return resource_level == RESOURCE_LEVEL.medium;
    }

    public static bool IsHighProfileDevice()
    {
        return resource_level == RESOURCE_LEVEL.high;
    }

    static Dictionary<string, string> m_up_to_lower_dic = new Dictionary<string, string>();
    static Dictionary<string, string> m_replace_dic = new Dictionary<string, string>();
    static string m_atlas_path = "Atlas/";

    /// <summary>
    /// Memoizes lowercasing, so repeated path strings are converted only once; the cache lives
    /// until StaticInit recreates it. A null argument makes ContainsKey throw.
    /// </summary>
    public static string StringToLower(string up)
    {
        if (!m_up_to_lower_dic.ContainsKey(up))
        {
            m_up_to_lower_dic.Add(up, up.ToLower());
        }

        return m_up_to_lower_dic[up];
    }

    /// <summary>
    /// Returns raw unchanged when old_value is absent. The cache is keyed by raw alone, so a given
    /// raw string always yields the result of its first replacement. The only caller in this class
    /// replaces "/" with "%".
    /// </summary>
    public static string ReplaceString(string raw, string old_value, string new_value)
    {
        if (raw.Contains(old_value))
        {
            if (!m_replace_dic.ContainsKey(raw))
            {
                m_replace_dic.Add(raw, raw.Replace(old_value, new_value));
            }

            raw = m_replace_dic[raw];
        }

        return raw;
    }

    /// <summary>
    /// Turns a character name into a model name through the card table. Example: "C_1001_H" sets
    /// the suffix flag, strips "C_", "_H" and "_PBR" to parse id 1001, and returns "M_" plus that
    /// card's a[1] entry plus "_H". "C_1001_PBR" gives the same name without "_H". An unknown id
    /// returns an empty string, and leftovers that are not digits make int.Parse throw
    /// FormatException.
    /// </summary>
    public static string GetCardModelNameByCharacterName(string c_name)
    {
        bool is_number = c_name.Contains("_H");
        int card_id = int.Parse(c_name.Replace("C_", string.Empty).Replace("_H", string.Empty).Replace("_PBR", string.Empty));
        game_main.game_card_dob.Card card = GameData.GetCardByID(card_id);
        string card_model_name = string.Empty;
        if (card != null)
        {
            card_model_name = "M_" + card.a[1] + (is_number ? "_H" : string.Empty);
        }
        return card_model_name;
    }

    /// <summary>
    /// Example: "monster_2001" parses to 2001 and returns "M_" plus that card's a[1] entry, or an
    /// empty string when the card is missing.
    /// </summary>
    public static string GetLittleMonsterNameByMonsterName(string c_name)
    {
        int card_id = int.Parse(c_name.Replace("monster_", string.Empty));
        game_main.game_card_dob.Card card = GameData.GetCardByID(card_id);
        string card_model_name = string.Empty;
        if (card != null)
        {
            card_model_name = "M_" + card.a[1];
        }
        return card_model_name;
    }

    /// <summary>
    /// Drops everything from the last underscore on: "arena_03" gives "arena". A name without an
    /// underscore makes Substring throw ArgumentOutOfRangeException.
    /// </summary>
    public static string GetRPGBattleSceneModelNameBySceneName(string name)
    {
        return name.Substring(0, name.LastIndexOf("_"));
    }

    /// <summary>
    /// Uses the same id parsing as GetCardModelNameByCharacterName, but builds the sketch name with
    /// the "344-" prefix and never appends "_H".
    /// </summary>
    static string GetSketchNameByCharacterName(string c_name)
    {
        bool is_number = c_name.Contains("_H");
        int card_id = int.Parse(c_name.Replace("C_", string.Empty).Replace("_H", string.Empty).Replace("_PBR", string.Empty));
        game_main.game_card_dob.Card card = GameData.GetCardByID(card_id);
        string card_sketch_name = string.Empty;
        if (card != null)
        {
            card_sketch_name = "344-" + card.a[1];
        }
        return card_sketch_name;
    }

    public static bool HasAssetKey(string pkg_name, string asset_name)
    {
        return AssetUpdateManager.HasAssetKey(pkg_name, asset_name);
    }

    /// <summary>
    /// Shows an icon on obj's UITexture, adding the component if missing. A bundle icon in
    /// "dyn_resource_icon" uses the bare name as its pool path and "dyn_" plus the name as its
    /// texture name. Other icons use "texture/" plus the name as the path and the bare name as the
    /// texture name. Example: "icon_101" with a bundle gives path "icon_101" and texture
    /// "dyn_icon_101".
    /// </summary>
    public static bool LoadIcon(Transform obj, string icon_name, string default_icon = "", bool is_default = false, Callback<Texture> call_back = null, bool is_syn = false)
    {
        bool is_res = AssetUpdateManager.HasAssetKey("dyn_resource_icon", icon_name + ".assetbundle");
        //首先根据是否为角色icon判断应调用的方法
        string texture_name = is_res ? GetDynTextureName(icon_name) : icon_name;
        string path = is_res ? icon_name : TEXTURE_PATH + icon_name;
        bool is_downloaded = false;
        UITexture ui_texture = obj.gameObject.GetComponent<UITexture>();
        if (ui_texture == null)
        {
            ui_texture = obj.gameObject.AddComponent<UITexture>();
        }
        else
        {
            // The old texture's name encodes its pool path, so the previous reference can be
            // released: "dyn_icon_101" maps back to "icon_101", and a plain "bg_2" maps to
            // "texture/bg_2".
            if (ui_texture.mainTexture != null)//加载之前删除原有的引用
            {
                string last_texture_name = string.Empty;
                if (ui_texture.mainTexture.name.Contains(s_dyn_prefix))
                {
                    last_texture_name = ui_texture.mainTexture.name.Replace(s_dyn_prefix, string.Empty);
                }
                else
                {
                    last_texture_name = TEXTURE_PATH + ui_texture.mainTexture.name;
                }
                s_pool_dic["Texture"].RemoveTrans(last_texture_name, ui_texture.gameObject);
                ui_texture.mainTexture = null;
            }
        }

        // May run after a download finishes. It does nothing if obj was destroyed in the meantime,
        // if obj has no LYIcon, or if the LYIcon now asks for a different icon (unless
        // is_default), so a slow load cannot overwrite a newer icon.
        System.Action<Texture> load_texture_call_back = (Texture texture) =>
        {
            if (texture != null && (UnityEngine.Object)obj != null && !obj.Equals(null))
            {
                LYIcon lyicon = obj.GetComponent<LYIcon>();
                if (lyicon != null)
                {
                    if (lyicon.IconName == icon_name || is_default)
                    {
                        UITexture temple = obj.gameObject.GetComponent<UITexture>();
                        if (temple == null)
                        {
                            temple = obj.gameObject.AddComponent<UITexture>();
                        }
                        temple.mainTexture = texture;
                        // Renaming the texture to texture_name is what lets the release step above
                        // rebuild the pool path on the next LoadIcon for this object.
                        ui_texture.mainTexture.name = texture_name;
                        // The GameObject is tracked under path in the Texture pool, the same key
                        // that the release step and UnLoadIcon build.
                        s_pool_dic["Texture"].AddTrans(path, obj.gameObject);
                        // This one texture name also gets a fixed border and the Focus sprite
                        // type.
                        if (texture_name == "1000-1")
                        {
                            temple.border = new Vector4(6, 6, 6, 6);
                            temple.type = UIBasicSprite.Type.Focus;
                        }
                        if (call_back != null)
                        {
                            call_back(texture);
                        }
                    }
                }
            }
        };
        // For bundle icons, the result is the download state checked before loading. The load is
        // started either way and may complete later through a download.
        if (is_res)
        {
            if (AssetUpdateManager.IsAssetDownloaded("dyn_resource_icon", icon_name + ".assetbundle", false, 10))
            {
                is_downloaded = true;//已经下载
            }
            else
            {
                is_downloaded = false;
            }
            LoadIcon(path, obj.gameObject, load_texture_call_back, is_syn);
        }
        else
        {
            // For non-bundle icons, the result is whether Load returned the texture immediately,
            // either from a synchronous load or from a pool hit.
            is_downloaded = LoadIcon(path, obj.gameObject, load_texture_call_back, is_syn);
        }
        return is_downloaded;
    }

    private static string GetDynTextureName(string sp_name)
    {
        return s_dyn_prefix + sp_name;
    }

    /// <summary>
    /// 加载图片
    /// </summary>
    /// <param name="icon_name">图片路径</param>
    /// <param name="parent">父对象</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="is_syn">是否同步加载</param>
    private static bool LoadIcon(string icon_name, GameObject parent, System.Action<Texture> call_back = null, bool is_syn = false)
    {
        // Adapts the pool's object result to a Texture and drops null results, so the caller's
        // callback only ever sees real textures.
        System.Action<object> load_call_back = (object obj) =>
        {
            if (obj != null)
            {
                call_back((Texture)obj);
            }
        };

        // Always uses the Texture pool and the "dyn_resource_icon" package, whether or not
        // icon_name is a bundle path. A non-null return means the texture was available before
        // this call returned.
        object obj = Load("Texture", "dyn_resource_icon", icon_name, load_call_back, is_syn);
        return obj != null;
    }

    /// <summary>
    /// Removal test for the icon pool. An icon is kept while any tracked GameObject is non-null and
    /// active in the hierarchy. An empty list, or one holding only destroyed or inactive users,
    /// allows removal.
    /// </summary>
    public static bool CheckIconCanRemove(string icon_name, BetterList<GameObject> tran_list)
    {
        for (int i = 0; i < tran_list.size; i++)
        {
            if (tran_list[i] != null && tran_list[i].activeInHierarchy)
            {
                return false;
            }
        }
        return true;
    }

    #region 删除icon时卸载之前texture引用的方法

    /// <summary>
    /// 移除回调中的操作
    /// </summary>
    /// <param name="icon_name"></param>
    /// <param name="tran_list"></param>
    public static void RemoveIcon(string icon_name, BetterList<GameObject> tran_list)
    {
    }
    #endregion

    /// <summary>
    /// 加载普通资源
    /// </summary>
    /// <param name="path">物体路径 不带后缀</param>
    /// <param name="call_back">回调函数</param>
    public static void LoadObject(string path, System.Action<object> call_back)
    {
        // Synchronous Prefab-pool load with no load callback. call_back receives whatever Load
        // returned right away, which is null if the object was not ready.
        object obj = Load(s_pool_dic["Prefab"].m_pool_key, s_pool_dic["Prefab"].m_pkg_name, StringToLower(path));
        if (call_back != null)
        {
            call_back(obj);
        }
    }

    private static object GetAtlas(string name)
    {
        // The name is not lowercased here; ProcessAssetAltas passes an already lowercased name.
        return Load(s_pool_dic["Atlas"].m_pool_key, s_pool_dic["Atlas"].m_pkg_name, DIR_PATH_ATLAS + name);
    }

    public static object GetMusic(string name)
    {
        // Only the name is lowercased; the "music/" prefix is already lowercase, so the key equals
        // UnLoadMusic's once UnLoad lowercases it.
        return Load(s_pool_dic["Music"].m_pool_key, s_pool_dic["Music"].m_pkg_name, DIR_PATH_MUSIC + StringToLower(name));
    }
    
    public static object GetMaterial(string name)
    {
        return Load(s_pool_dic["Materials"].m_pool_key, s_pool_dic["Materials"].m_pkg_name, DIR_PATH_MATERIALS + StringToLower(name));
    }

    /// <summary>
    /// 加载预设体
    /// </summary>
    /// <param name="path">路径</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadPrefab(string path, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        // Synchronous Prefab load; AddChildCallBack attaches the instance under parent and
        // registers it before call_back runs.
        LoadObj(s_pool_dic["Prefab"], StringToLower(path), call_back, param, parent);
    }

    /// <summary>
    /// Low-tier variant of LoadPrefab. On low devices the callback is wrapped so the instance loses
    /// its particle systems and has every Animator disabled, including inactive ones, before the
    /// caller sees it. On other tiers the callback is passed through unchanged.
    /// </summary>
    public static void LoadDungeonBasePrefab(string path, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        System.Action<object, Transform> act = null;
        if (resource_level == RESOURCE_LEVEL.low)
        {
            act = (object arg1, Transform trans) =>
            {
                if (trans != null)
                {
                    SetLowProfile(trans.gameObject);
                    Animator[] anims = trans.GetComponentsInChildren<Animator>(true);
                    for (int i = 0; i < anims.Length; i++)
                    {
                        anims[i].enabled = false;
                    }

                    if (call_back != null)
                    {
                        //================= 引用程序集的lua delegate存在问题 ==================
                        LuaInterface.LuaDelegate ld = (call_back as System.Delegate).Target as LuaInterface.LuaDelegate;
                        // The Lua check has to sit inside this wrapper: AddChildCallBack only
                        // inspects act, a C# lambda whose Target is not a LuaDelegate, so its own
                        // check never reaches the Lua callback.
                        if (!object.ReferenceEquals(ld, null) && ld.func.GetLuaState() == null)//check if delegate has been disposed
                        {
                            UnityEngine.Debug.LogError("func has been disposed");
                            return;
                        }

                        call_back(arg1, trans);
                    }
                }
            };
        }
        else
        {
            act = call_back;
        }
        LoadObj(s_pool_dic["Prefab"], StringToLower(path), act, param, parent);
    }

    /// <summary>
    /// Synchronous Prefab load that also returns the object. The GameObject callback runs only for
    /// a non-null result, and only if it is a plain C# delegate or a Lua delegate whose state is
    /// still alive.
    /// </summary>
    public static object GetPrefab(string path, System.Action<UnityEngine.GameObject> call_back)
    {
        System.Action<object> load_callback = (object obj) =>
        {
            if (obj != null)
            {
                if (call_back != null)//=============================== fix: 找不到级联回调的调用
                {
                    LuaInterface.LuaDelegate ld = (call_back as System.Delegate).Target as LuaInterface.LuaDelegate;
                    if (object.ReferenceEquals(ld, null) || ld.func.GetLuaState() != null)//check if delegate has been disposed
                    {
                        call_back(obj as UnityEngine.GameObject);
                    }
                }

            }
        };
        return Load(s_pool_dic["Prefab"].m_pool_key, s_pool_dic["Prefab"].m_pkg_name, StringToLower(path), load_callback);
    }

    /// <summary>
    /// 加载预设体-异步
    /// </summary>
    /// <param name="path">路径</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadPrefabAsyn(string path, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        LoadObj(s_pool_dic["Prefab"], StringToLower(path), call_back, param, parent, false);
    }

    /// <summary>
    /// 加载UI界面
    /// </summary>
    /// <param name="path">路径</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadView(string path, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        // View loads are always synchronous. The instance is registered, its "_ref" atlases and
        // label fonts are replaced, it is renamed to the prefab's name, and ViewBaseLua is added
        // before call_back runs, so the callback sees a finished view.
        ObjectPoolPro obj_pro = pool_dic["View"];
        System.Action<object> load_call_back = (object obj) =>
        {
            if (obj != null && !obj.Equals(null))
            {
                GameObject new_obj = JALVERIO.AddChild(parent, obj as GameObject);
                obj_pro.AddTrans(path, new_obj);
                Transform trans = new_obj.transform;

                ProcessAssetAltas(trans.gameObject);
                ProcessLabelFont(trans.gameObject);

                trans.name = (obj as GameObject).name;
                trans.gameObject.AddComponent<ViewBaseLua>();
                // call_back is invoked without a null check, so LoadView requires a callback.
                call_back(param, trans);
            }
        };
        Load(obj_pro.m_pool_key, obj_pro.m_pkg_name, StringToLower(path), load_call_back, true);
    }

    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="path">位置</param>
    /// <param name="call_back">回调方法</param>
    /// <param name="param">回调参数</param>
    public static void LoadScene(string path, System.Action<object, Transform> call_back, object param)
    {
        // On low devices the scene's ShaderSetGlobalVector, searched among active children only,
        // is disabled before the callback runs; a null transform skips the callback entirely.
        System.Action<object, Transform> act = null;
        if (resource_level == RESOURCE_LEVEL.low)
        {
            act = (object arg1, Transform trans) =>
            {
                if (trans != null)
                {
                    ShaderSetGlobalVector set_light = trans.GetComponentInChildren<ShaderSetGlobalVector>();
                    if (set_light != null)
                    {
                        set_light.enabled = false;
                    }

                    if (call_back != null)
                    {
                        call_back(arg1, trans);
                    }
                }
            };
        }
        else
        {
            act = call_back;
        }

        // GetObj loads synchronously and instantiates with no parent, so the scene ends up at the
        // root of the hierarchy.
        GetObj(s_pool_dic["Scene"], StringToLower(path), string.Empty, act, param);
    }

    /// <summary>
    /// Preload only: fetches the view into the View pool without instantiating it; call_back
    /// receives param, not the object.
    /// </summary>
    public static void PreLoadViewAsyn(string path, System.Action<object> call_back, object param)
    {
        PreLoadObj(s_pool_dic["View"], StringToLower(path), call_back, param);
    }


    /// <summary>
    /// Builds "&lt;pkg&gt;/&lt;low|high&gt;/scene/&lt;name&gt;" from the BattleScene pool, taking
    /// the tier from low_level rather than from the device. Example: name "City01" with the default
    /// low_level gives "&lt;pkg&gt;/low/scene/city01" after lowercasing.
    /// </summary>
    public static GameObject GetBattleScene(string name, System.Action<object, Transform> call_back = null, object param = null, bool low_level = true)
    {
        GameObject ins_obj = null;
        System.Action<object, Transform> act = null;
        // On low devices the same particle and Animator stripping as in LoadDungeonBasePrefab runs
        // before call_back, and a null transform skips call_back.
        if (resource_level == RESOURCE_LEVEL.low)
        {
            act = (object arg1, Transform trans) =>
            {
                if (trans != null)
                {
                    SetLowProfile(trans.gameObject);
                    Animator[] anims = trans.GetComponentsInChildren<Animator>(true);
                    for (int i = 0; i < anims.Length; i++)
                    {
                        anims[i].enabled = false;
                    }

                    if (call_back != null)
                    {
                        call_back(arg1, trans);
                    }
                }
            };
        }
        else
        {
            act = call_back;
        }

        ObjectPoolPro obj_pro = s_pool_dic["BattleScene"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_BATTLE_SCENE + name;
        return GetObj(obj_pro, StringToLower(path), string.Empty, act, param);
    }

    /// <summary>
    /// Preloads the same path that GetBattleScene builds, so a later GetBattleScene with the same
    /// name and low_level finds the object in the pool.
    /// </summary>
    public static void PreLoadBattleSceneAsync(string name, System.Action<object> call_back = null, object param = null, bool low_level = true)
    {
        ObjectPoolPro obj_pro = s_pool_dic["BattleScene"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_BATTLE_SCENE + name;
        PreLoadObj(obj_pro, StringToLower(path), call_back, param);
    }

    /// <summary>
    /// Scene variants share one bundle. "arena_03" loads from ".../scene/arena" and uses "arena_03"
    /// as the asset name, so Load caches it as ".../scene/arena_03". The asset name is passed on
    /// without lowercasing.
    /// </summary>
    public static GameObject GetRPGBattleScene(string name, System.Action<object, Transform> call_back = null, object param = null, bool low_level = true)
    {
        GameObject ins_obj = null;
        System.Action<object, Transform> act = null;
        if (resource_level == RESOURCE_LEVEL.low)
        {
            act = (object arg1, Transform trans) =>
            {
                if (trans != null)
                {
                    SetLowProfile(trans.gameObject);
                    Animator[] anims = trans.GetComponentsInChildren<Animator>(true);
                    for (int i = 0; i < anims.Length; i++)
                    {
                        anims[i].enabled = false;
                    }

                    if (call_back != null)
                    {
                        call_back(arg1, trans);
                    }
                }
            };
        }
        else
        {
            act = call_back;
        }

        string model_name = GetRPGBattleSceneModelNameBySceneName(name);
        ObjectPoolPro obj_pro = s_pool_dic["BattleScene"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_BATTLE_SCENE + model_name;
        return GetObj(obj_pro, StringToLower(path), name, act, param);
    }

    /// <summary>
    /// Builds the same model path and asset name as GetRPGBattleScene, so that call later finds the
    /// preloaded variant.
    /// </summary>
    public static void PreLoadRPGBattleSceneAsync(string name, System.Action<object> call_back = null, object param = null, bool low_level = true)
    {
        string model_name = GetRPGBattleSceneModelNameBySceneName(name);
        ObjectPoolPro obj_pro = s_pool_dic["BattleScene"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_BATTLE_SCENE + model_name;
        PreLoadObj(obj_pro, StringToLower(path), call_back, param, name);
    }

    /// <summary>
    /// 预加载特效
    /// </summary>
    /// <param name="effect_name">特效名字带后缀</param>
    /// <param name="call_back"></param>
    /// <param name="param"></param>
    public static void PreLoadEffectAsync(string effect_name, System.Action<object> call_back, object param = null)
    {
        // Example: "fx/SkillEff_Hit_02" gives model "SkillEff_Hit", path
        // "<pkg>/high/effects/skilleff_hit" and asset name "skilleff_hit_02", so Load caches it as
        // "<pkg>/high/effects/skilleff_hit_02".
        string model_name = GetEffectModelNameByEffectName(effect_name);
        ObjectPoolPro obj_pro = s_pool_dic["Effect"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_EFFECTS + model_name;
        PreLoadObj(obj_pro, StringToLower(path), call_back, param, StringToLower(GetEffectFileName(effect_name)));
    }

    /// <summary>
    /// 预加载模型
    /// </summary>
    /// <param name="name"></param>
    /// <param name="call_back"></param>
    /// <param name="param"></param>
    /// <param name="low_level"></param>
    public static void PreLoadModelAsyn(string name, System.Action<object> call_back, object param = null, bool low_level = true)
    {
        // The tier in the model path comes from low_level, while the asset name is the full
        // lowercased character name, such as "c_1001_h".
        string model_name = GetCardModelNameByCharacterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_CHARACTOR + model_name;
        PreLoadObj(obj_pro, StringToLower(path), call_back, param, StringToLower(name));
    }

    /// <summary>
    /// 加载模型
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadModel(string name, System.Action<object, Transform> call_back, object param, GameObject parent, bool low_level)
    {
        string model_name = GetCardModelNameByCharacterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_CHARACTOR + model_name;
        // Synchronous. LoadModelAsyn builds its path with resource_path ("high") instead of
        // low_level, so the two calls share a pool entry only when low_level is false.
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent, true, StringToLower(name));
    }

    /// <summary>
    /// 加载角色卡牌人物插画
    /// </summary>
    //为立绘加载预设体
    public static void LoadCharacterSketch(string name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        // Sketches have their own CharSketch pool and always use the "high" tier folder. No asset
        // name is passed, so each sketch is cached under its own path.
        string model_name = GetSketchNameByCharacterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["CharSketch"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_SKETCH + model_name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent);
    }

    /// <summary>
    /// 加载模型-异步
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadModelAsyn(string name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        string model_name = GetCardModelNameByCharacterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_CHARACTOR + model_name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent, false, StringToLower(name));
    }

    /// <summary>
    /// SLG models use name directly as the folder entry, with no card lookup.
    /// </summary>
    public static void PreLoadSLGBattleModelAsyn(string name, System.Action<object> call_back, object param = null)
    {
        ObjectPoolPro obj_pro = s_pool_dic["SLGCharactor"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_SLG_CHARACTOR + name;
        PreLoadObj(obj_pro, StringToLower(path), call_back, param);
    }

    public static void LoadSLGBattleModel(string name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        ObjectPoolPro obj_pro = s_pool_dic["SLGCharactor"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_SLG_CHARACTOR + name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent);
    }

    /// <summary>
    /// 加载龙立绘
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadDragon(string name, System.Action<object, Transform> call_back, object param, GameObject parent, bool low_level)
    {
        // Strips the last "_" part: "dragon01_2" loads bundle ".../character_hy/dragon01" and
        // caches asset "dragon01_2". A name without "_" throws.
        string model_name = name.Substring(0, name.LastIndexOf('_'));
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_DRAGON + model_name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent, true, StringToLower(name));
    }

    /// <summary>
    /// 加载城主组件
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadLordNpc(string name, System.Action<object, Transform> call_back, object param, GameObject parent, bool low_level)
    {
        // Lord NPCs use the name both as the bundle path entry and as the asset name, so the path
        // and the cache key end in the same segment.
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_DRAGON + name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent, true, StringToLower(name));
    }

    public static void LoadLordNpcAsyn(string name, System.Action<object, Transform> call_back, object param, GameObject parent, bool low_level)
    {
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_DRAGON + name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent, false, StringToLower(name));
    }


    public static void PreLoadLordNpcAsyn(string name, System.Action<object> call_back, object param = null, bool low_level = true)
    {
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_DRAGON + name;
        PreLoadObj(obj_pro, StringToLower(path), call_back, param, StringToLower(name));
    }

    /// <summary>
    /// 加载龙立绘-异步
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadDragonAsyn(string name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        // Same naming as LoadDragon, but the tier is fixed to resource_path, which is "high".
        string model_name = name.Substring(0, name.LastIndexOf('_'));
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_DRAGON + model_name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent, false, StringToLower(name));
    }

    /// <summary>
    /// 预加载龙立绘-异步
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="low_level"></param>
    public static void PreLoadDragonAsyn(string name, System.Action<object> call_back, object param = null, bool low_level = true)
    {
        string model_name = name.Substring(0, name.LastIndexOf('_'));
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_DRAGON + model_name;
        PreLoadObj(obj_pro, StringToLower(path), call_back, param, StringToLower(name));
    }


    /// <summary>
    /// 获取龙物体
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    public static GameObject GetDragon(string name, System.Action<object, Transform> call_back = null, object param = null, bool low_level = true)
    {
        GameObject ins_obj = null;
        string model_name = name.Substring(0, name.LastIndexOf('_'));
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_DRAGON + model_name;
        // Synchronous get: returns the new instance at the hierarchy root, or null if the bundle
        // could not be loaded right away.
        return GetObj(obj_pro, StringToLower(path), StringToLower(name), call_back, param);
    }

    /// <summary>
    /// 加载小怪
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadLittleMonster(string name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        // Little monsters resolve through the card table and live in the character_hy folder with
        // the "high" tier; the asset name is the full lowercased monster name.
        string model_name = GetLittleMonsterNameByMonsterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_DRAGON + model_name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent, true, StringToLower(name));
    }

    /// <summary>
    /// 加载小怪-异步
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadLittleMonsterAsyn(string name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        string model_name = GetLittleMonsterNameByMonsterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_DRAGON + model_name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent, false, StringToLower(name));
    }

    /// <summary>
    /// 预加载小怪-异步
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    public static void PreLoadLittleMonsterAsyn(string name, System.Action<object> call_back, object param = null)
    {
        string model_name = GetLittleMonsterNameByMonsterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_DRAGON + model_name;
        PreLoadObj(obj_pro, StringToLower(path), call_back, param, StringToLower(name));
    }


    /// <summary>
    /// 获取小怪物体
    /// </summary>
    /// <param name="name">名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    public static GameObject GetLittleMonster(string name, System.Action<object, Transform> call_back = null, object param = null)
    {
        string model_name = GetLittleMonsterNameByMonsterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_DRAGON + model_name;
        return GetObj(obj_pro, StringToLower(path), StringToLower(name), call_back, param);
    }

    /// <summary>
    /// 添加子对象
    /// </summary>
    /// <param name="pool_key">对象池</param>
    /// <param name="path">路径</param>
    /// <param name="parent">父容器</param>
    /// <param name="obj">被添加对象</param>
    /// <returns></returns>
    public static GameObject AddChild(string pool_key, string path, GameObject parent, GameObject obj)
    {
        // For objects obtained outside LoadObj: parents the copy and records it in the named pool
        // under the lowercased path, the same form UnLoad builds.
        GameObject new_obj = JALVERIO.AddChild(parent, obj);
        ObjectPoolPro obj_pro = s_pool_dic[pool_key];
        obj_pro.AddTrans(StringToLower(path), new_obj);
        return new_obj;
    }

    /// <summary>
    /// Shared path for the LoadPrefab and LoadModel style calls: wraps the callback with
    /// AddChildCallBack, then loads. is_syn true asks the pool for a synchronous load, and false
    /// for an asynchronous one.
    /// </summary>
    private static void LoadObj(ObjectPoolPro obj_pro, string path, System.Action<object, Transform> call_back, object param, GameObject parent, bool is_syn = true, string asset_name = "")
    {
        System.Action<object> call_other = AddChildCallBack(obj_pro, path, parent, param, call_back);
        Load(obj_pro.m_pool_key, obj_pro.m_pkg_name, StringToLower(path), call_other, is_syn, StringToLower(asset_name));
    }

    /// <summary>
    /// Same path rules as LoadModel, but synchronous with immediate instantiation; returns null if
    /// the model was not ready.
    /// </summary>
    public static GameObject GetCharactor(string name, System.Action<object, Transform> call_back = null, object param = null, bool low_level = true)
    {
        GameObject ins_obj = null;
        string model_name = GetCardModelNameByCharacterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_CHARACTOR + model_name;
        return GetObj(obj_pro, StringToLower(path), StringToLower(name), call_back, param);
    }

    public static void LoadCharactorAsyn(string name, System.Action<object, Transform> call_back, object param, GameObject parent, bool low_level)
    {
        string model_name = GetCardModelNameByCharacterName(name);
        ObjectPoolPro obj_pro = s_pool_dic["Charactor"];
        string path = obj_pro.m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_CHARACTOR + model_name;
        LoadObj(obj_pro, StringToLower(path), call_back, param, parent, false, StringToLower(name));
    }

    /// <summary>
    /// 加载特效
    /// </summary>
    /// <param name="effect_name">特效名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadEffect(string effect_name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        string model_name = GetEffectModelNameByEffectName(effect_name);
        ObjectPoolPro obj_pro = s_pool_dic["Effect"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_EFFECTS + model_name;
        // LoadAdaptEffect runs the particle adaptation on the instance before the caller's
        // callback.
        LoadObj(obj_pro, StringToLower(path), LoadAdaptEffect(call_back), param, parent, true, StringToLower(GetEffectFileName(effect_name)));
    }

    /// <summary>
    /// 加载特效
    /// </summary>
    /// <param name="effect_name">特效名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static void LoadEffectAsyn(string effect_name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        string model_name = GetEffectModelNameByEffectName(effect_name);
        ObjectPoolPro obj_pro = s_pool_dic["Effect"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_EFFECTS + model_name;
        LoadObj(obj_pro, StringToLower(path), LoadAdaptEffect(call_back), param, parent, false, StringToLower(GetEffectFileName(effect_name)));
    }

    /// <summary>
    /// Wraps a callback so JALVERIO.AdaptParticles runs first on every non-null instance; the
    /// caller's callback still runs when trans is null.
    /// </summary>
    static System.Action<object, Transform> LoadAdaptEffect(System.Action<object, Transform> call_back)
    {
        System.Action<object, Transform> act = (object arg1, Transform trans) =>
        {
            if (trans != null)
            {
                JALVERIO.AdaptParticles(trans, null);
            }

            if (call_back != null)
            {
                call_back(arg1, trans);
            }
        };
        return act;
    }

    /// <summary>
    /// Only names containing "SkillEff_" are collapsed: the part after the first "_" becomes the
    /// action, so "SkillEff_Hit_02" gives "SkillEff_Hit". An underscore before "SkillEff_" shifts
    /// the split, so "a_SkillEff_Hit" gives "SkillEff_SkillEff". Other names pass through
    /// unchanged.
    /// </summary>
    static string GetEffectModelNameByEffectName(string eff_name)
    {
        string model_name = eff_name;
        if (eff_name.Contains("SkillEff_"))
        {
            string[] names = eff_name.Split('_');
            string act_name = names[1];
            model_name = "SkillEff_" + act_name;
        }
        return model_name;
    }

    /// <summary>
    /// Returns the last "/" segment: "fx/SkillEff_Hit_02" gives "SkillEff_Hit_02", and a name
    /// without "/" is returned whole.
    /// </summary>
    static string GetEffectFileName(string effect_path)
    {
        string[] strs = effect_path.Split('/');
        return strs[strs.Length - 1];
    }

    /// <summary>
    /// 获取特效
    /// </summary>
    /// <param name="effect_name">特效名字</param>
    /// <param name="call_back">回调函数</param>
    /// <param name="param">回调参数</param>
    /// <param name="parent">父容器</param>
    public static GameObject GetEffect(string effect_name, System.Action<object, Transform> call_back = null, object param = null, Transform parent = null)
    {
        string model_name = GetEffectModelNameByEffectName(effect_name);
        ObjectPoolPro obj_pro = s_pool_dic["Effect"];
        string path = obj_pro.m_pkg_name + "/" + resource_path + '/' + DIR_PATH_EFFECTS + model_name;
        return GetObj(obj_pro, StringToLower(path), StringToLower(GetEffectFileName(effect_name)), call_back, param, parent);
    }

    /// <summary>
    /// Always a synchronous load with no load callback. It instantiates only when Load already
    /// returned the object and logs otherwise, so an asset still downloading yields null.
    /// </summary>
    private static GameObject GetObj(ObjectPoolPro obj_pro, string path, string asset_name = "", System.Action<object, Transform> call_back = null, object param = null, Transform parent = null)
    {
        GameObject ins_obj = null;
        object obj = Load(obj_pro.m_pool_key, obj_pro.m_pkg_name, path, null, true, asset_name);
        if (obj != null)
        {
            ins_obj = InstantceCallBack(obj_pro, path, param, call_back, (GameObject)obj, parent);
        }
        else
        {
            UnityEngine.Debug.LogError("obj null" + path);
        }

        return ins_obj;
    }

    /// <summary>
    /// Tier segment taken from the caller's flag, independent of the device tier.
    /// </summary>
    private static string GetResPathByResLevel(bool low_level)
    {
        return low_level ? "low" : "high";
    }

    /// <summary>
    /// Preloads always run asynchronously and never instantiate; the pool keeps the object for
    /// later Load calls on the same key.
    /// </summary>
    private static void PreLoadObj(ObjectPoolPro obj_pro, string path, System.Action<object> call_back, object param = null, string asset_name = "")
    {
        System.Action<object> call_other = PreLoadedCallBack(param, call_back);
        Load(obj_pro.m_pool_key, obj_pro.m_pkg_name, path, call_other, false, asset_name);
    }

    #region 添加子对象的方法
    /// <summary>
    /// 只保留一个孩子节点
    /// </summary>
    /// <param name="pro"></param>
    /// <param name="path"></param>
    /// <param name="parent"></param>
    /// <param name="param"></param>
    /// <param name="call_back"></param>
    private static System.Action<object> AddOnlyOneChildCallBack(ObjectPoolPro pro, string path, GameObject parent, object param, System.Action<object, Transform> call_back)
    {
        // Like AddChildCallBack, but first hands parent to JALVERIO.DestroyChildrenWhenFrameEnd
        // before adding the new instance.
        System.Action<object> call_other = (object obj) =>
        {
            if (obj != null && !obj.Equals(null) && parent != null && !parent.Equals(null))
            {
                JALVERIO.DestroyChildrenWhenFrameEnd(parent);
                GameObject new_obj = JALVERIO.AddChild(parent, obj as GameObject);
                Transform trans = new_obj.transform;
                pro.AddTrans(path, new_obj);
                trans.name = (obj as GameObject).name;
                if (call_back != null)
                {
                    //================= 引用程序集的lua delegate存在问题 ==================
                    LuaInterface.LuaDelegate ld = (call_back as System.Delegate).Target as LuaInterface.LuaDelegate;
                    if (!object.ReferenceEquals(ld, null) && ld.func.GetLuaState() == null)//check if delegate has been disposed
                    {
                        UnityEngine.Debug.LogError("func has been disposed");
                        return;
                    }

                    call_back(param, trans);
                }
            }
        };
        return call_other;
    }

    private static System.Action<object> AddChildCallBack(ObjectPoolPro pro, string path, GameObject parent, object param, System.Action<object, Transform> call_back)
    {
        System.Action<object> call_other = (object obj) =>
        {
            // Destroyed Unity objects compare equal to null, hence Equals(null) next to the plain
            // null test. If parent was destroyed while an asynchronous load ran, nothing is
            // instantiated and call_back never fires.
            if (obj != null && !obj.Equals(null) && parent != null && !parent.Equals(null))
            {
                GameObject new_obj = JALVERIO.AddChild(parent, obj as GameObject);
                Transform trans = new_obj.transform;
                // Registers the instance under the lowercased path used to load it; UnLoad must
                // rebuild this key to release it.
                pro.AddTrans(path, new_obj);
                trans.name = (obj as GameObject).name;
                if (call_back != null)
                {
                    //================= 引用程序集的lua delegate存在问题 ==================
                    LuaInterface.LuaDelegate ld = (call_back as System.Delegate).Target as LuaInterface.LuaDelegate;
                    // A callback bound to a LuaDelegate whose function has no Lua state is skipped
                    // with an error. Plain C# delegates have no LuaDelegate target and always run.
                    if (!object.ReferenceEquals(ld, null) && ld.func.GetLuaState() == null)//check if delegate has been disposed
                    {
                        UnityEngine.Debug.LogError("func has been disposed");
                        return;
                    }

                    call_back(param, trans);
                }
            }
        };
        return call_other;
    }
    #endregion

    /// <summary>
    /// Preload completion: call_back receives only param, never the loaded object, and is skipped
    /// for null results and for disposed Lua functions.
    /// </summary>
    private static System.Action<object> PreLoadedCallBack(object param, System.Action<object> call_back)
    {
        System.Action<object> call_other = (object obj) =>
        {
            if (obj != null && !obj.Equals(null) && call_back != null)
            {
                //================= 引用程序集的lua delegate存在问题 ==================
                LuaInterface.LuaDelegate ld = (call_back as System.Delegate).Target as LuaInterface.LuaDelegate;
                if (!object.ReferenceEquals(ld, null) && ld.func.GetLuaState() == null)//check if delegate has been disposed
                {
                    UnityEngine.Debug.LogError("func has been disposed");
                    return;
                }

                call_back(param);
            }
        };
        return call_other;
    }

    /// <summary>
    /// Instantiates under parent, or at the scene root when parent is null, and registers the
    /// instance. It then copies the source name to drop Unity's "(Clone)" suffix and resets local
    /// position, rotation and scale before the callback.
    /// </summary>
    private static GameObject InstantceCallBack(ObjectPoolPro pro, string path, object param, System.Action<object, Transform> call_back, GameObject obj, Transform parent)
    {
        GameObject ins_obj = GameObject.Instantiate<GameObject>(obj, parent);
        Transform ins = ins_obj.transform;
        pro.AddTrans(path, ins_obj);
        ins.name = obj.name;
        ins.localPosition = Vector3.zero;
        ins.localRotation = Quaternion.identity;
        ins.localScale = Vector3.one;
        if (call_back != null)
        {
            call_back(param, ins);
        }

        return ins_obj;
    }

    /// <summary>
    /// Low-tier trimming: destroys every ParticleSystem component, active or not, and disables
    /// ParticleIgnoreTimeScale and ParticleSystemUnscaledTime components. Object.Destroy takes
    /// effect at the end of the frame, so the particle components still exist during the current
    /// callback.
    /// </summary>
    private static void SetLowProfile(GameObject ins_obj)
    {
        ParticleSystem[] cpss = ins_obj.GetComponentsInChildren<ParticleSystem>(true);
        if (cpss != null)
        {
            for (int j = 0; j < cpss.Length; j++)
            {
                GameObject.Destroy(cpss[j]);
            }
        }

        ParticleIgnoreTimeScale[] pits = ins_obj.GetComponentsInChildren<ParticleIgnoreTimeScale>(true);
        if (pits != null)
        {
            for (int j = 0; j < pits.Length; j++)
            {
                pits[j].enabled = false;
            }
        }

        ParticleSystemUnscaledTime[] pstimes = ins_obj.GetComponentsInChildren<ParticleSystemUnscaledTime>(true);
        for (int j = 0; j < pstimes.Length; j++)
        {
            pstimes[j].enabled = false;
        }
    }

    /// <summary>
    /// Maps each name to "&lt;pkg&gt;/high/character/&lt;name&gt;" in the Charactor package and
    /// passes it to PreDownLoadAsset; names are used as given, not lowercased.
    /// </summary>
    public static void PreDownLoadCharacterList(string[] names)
    {
        string pkg_name = s_pool_dic["Charactor"].m_pkg_name;
        foreach (string name in names)
        {
            string path = pkg_name + "/" + resource_path + '/' + DIR_PATH_CHARACTOR + name;
            PreDownLoadAsset(pkg_name, path);
        }
    }

    /// <summary>
    /// Starts a fresh batch, then adds each character bundle that is not yet downloaded.
    /// GetDownLoadSize and GetPreDownLoadProgress then report on these names only.
    /// </summary>
    public static void BeginDownLoadCharacterList(string[] names)
    {
        m_pre_download_dic = new Dictionary<string, AssetInfo>();
        string pkg_name = s_pool_dic["Charactor"].m_pkg_name;
        foreach (string name in names)
        {
            string path = pkg_name + "/" + resource_path + '/' + DIR_PATH_CHARACTOR + name;
            BeginDownLoadAsset(pkg_name, path);
        }
    }

    public static void BeginDownLoadAssetList(string pkg_name, string[] paths)
    {
        m_pre_download_dic = new Dictionary<string, AssetInfo>();
        foreach (string path in paths)
        {
            BeginDownLoadAsset(pkg_name, path);
        }
    }

    /// <summary>
    /// pkg_names[i] pairs with paths[i]; paths must be at least as long as pkg_names, or the loop
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static void BeginDownLoadMultiPkgAssetList(string[] pkg_names, string[] paths)
    {
        m_pre_download_dic = new Dictionary<string, AssetInfo>();
        for (int i = 0, max = pkg_names.Length; i < max; i++)
        {
            BeginDownLoadAsset(pkg_names[i], paths[i]);
        }
    }

    /// <summary>
    /// Bundle file names are the path with "/" turned into "%": "3dui/high/character/M_1" becomes
    /// "3dui%high%character%M_1.assetbundle".
    /// </summary>
    public static void PreDownLoadAsset(string pkg_name, string path)
    {
        string asset_name = path.Replace("/", "%") + ".assetbundle";
        AssetInfo asset_info = AssetUpdateManager.GetAssetInfo(pkg_name, asset_name);
        if (asset_info != null && !AssetUpdateManager.IsAssetDownloaded(pkg_name, asset_name, true, 0))
        {
        }
    }

    /// <summary>
    /// 预下载资源
    /// </summary>
    /// <param name="pkg_name"></param>
    /// <param name="path"></param>
    /// <param name="priority"> 默认为0，大于0的为最高优先级 </param>
    public static void PreDownLoadAsset(string pkg_name, string path, int priority)
    {
        string asset_name = path.Replace("/", "%") + ".assetbundle";
        AssetInfo asset_info = AssetUpdateManager.GetAssetInfo(pkg_name, asset_name);
        if (asset_info != null && !AssetUpdateManager.IsAssetDownloaded(pkg_name, asset_name, true, priority))
        {
        }
    }

    /// <summary>
    /// 预下载资源列表
    /// </summary>
    /// <param name="pkg_name"></param>
    /// <param name="paths"></param>
    /// <param name="priority"> 默认为0，大于0的为最高优先级 </param>
    public static void PreDownLoadAssetList(string pkg_name, string[] paths, int priority)
    {
        foreach (string path in paths)
        {
            PreDownLoadAsset(pkg_name, path, priority);
        }
    }

    /// <summary>
    /// Adds to the current batch without resetting it. Only bundles known to AssetUpdateManager,
    /// not yet downloaded and not already listed are added, so a repeated path counts once.
    /// StaticInit must have created the dictionary first.
    /// </summary>
    public static void BeginDownLoadAsset(string pkg_name, string path)
    {
        string asset_name = path.Replace("/", "%") + ".assetbundle";
        AssetInfo asset_info = AssetUpdateManager.GetAssetInfo(pkg_name, asset_name);
        if (asset_info != null && !AssetUpdateManager.IsAssetDownloaded(pkg_name, asset_name, true, 10) && !m_pre_download_dic.ContainsKey(asset_name))
        {
            m_pre_download_dic.Add(asset_name, asset_info);
        }
    }

    /// <summary>
    /// Sums m_size over the current batch, including entries that have finished downloading since
    /// the batch was built.
    /// </summary>
    public static long GetDownLoadSize()
    {
        long load_size = 0;
        foreach (KeyValuePair<string, AssetInfo> kv in m_pre_download_dic)
        {
            load_size += kv.Value.m_size;
        }

        return load_size;
    }

    /// <summary>
    /// Returns the fraction of the batch size already downloaded, re-checking each entry with its
    /// own package name. Example: entries of sizes 300 and 700 with only the first done give 0.3.
    /// An empty batch, or one whose sizes sum to 0, reports 1.
    /// </summary>
    public static float GetPreDownLoadProgress()
    {
        float total_size = 0;
        float downloaded_size = 0;
        foreach (var kv in m_pre_download_dic)
        {
            total_size += kv.Value.m_size;
            if (AssetUpdateManager.IsAssetDownloaded(kv.Value.m_pkg_name, kv.Key, false, 10))
            {
                downloaded_size += kv.Value.m_size;
            }
        }

        if (total_size == 0)
        {
            return 1;
        }

        return downloaded_size / total_size;
    }

    /// <summary>
    /// Core lookup. On a miss the pool is filled, and this method runs again with the same
    /// arguments through load_callback, so call_back fires from that second pass once the object is
    /// there. An unknown pool key logs an error and returns null without calling back.
    /// </summary>
    public static object Load(string pool_key, string pkg_name, string path, System.Action<object> call_back = null, bool is_syn = true, string asset_name = "")
    {
        object obj = null;
        if (s_pool_dic.ContainsKey(pool_key))
        {
            ObjectPoolPro obj_pro = s_pool_dic[pool_key];
            string cache_name = path;
            if (!string.IsNullOrEmpty(asset_name))
            {
                // With an asset name, the cache key replaces the path's last segment: path
                // "p/low/scene/arena" with asset "arena_03" gives "p/low/scene/arena_03", while
                // the bundle still comes from path. The path must contain "/", or Substring
                // throws.
                cache_name = cache_name.Substring(0, cache_name.LastIndexOf('/')) + "/" + asset_name;
            }
            obj_pro.UpdateAbObjHash(path, cache_name);
            bool load_again = !obj_pro.GetObject(cache_name, ref obj);
            if (load_again)
            {
                Callback load_callback = () =>
                {
                    Load(pool_key, pkg_name, path, call_back, is_syn, asset_name);
                };
                UpdateObjPool(obj_pro, pkg_name, path, cache_name, load_callback, is_syn);
            }
            else if (call_back != null)
            {
                call_back(obj);
            }

            // A second lookup picks up an object that a synchronous fill has just placed, so
            // synchronous callers get it as the return value; after an asynchronous start, obj
            // stays null.
            obj_pro.GetObject(cache_name, ref obj);
        }
        else
        {
            UnityEngine.Debug.LogError("load asset has not init !!");
        }

        return obj;
    }

    /// <summary>
    /// Chooses the source by bundle name ("/" turned into "%" plus ".assetbundle"). A known,
    /// downloaded bundle is read from the pool's open bundle or opened fresh. A known but missing
    /// bundle is downloaded by DynamicLoadHelp. An unknown one is read from Resources.
    /// call_back_func, which re-enters Load, is passed on in every branch.
    /// </summary>
    public static void UpdateObjPool(ObjectPoolPro pool_pro, string pkg_name, string path, string obj_path, Callback call_back_func, bool is_syn)
    {
        string asset_name = ReplaceString(path, "/", "%");
        bool has_procedure = AssetUpdateManager.HasAssetKey(pkg_name, asset_name + ".assetbundle");
        if (has_procedure)
        {
            if (AssetUpdateManager.IsAssetDownloaded(pkg_name, asset_name + ".assetbundle", true, 10))
            {
                try
                {
                    AssetBundle ass = pool_pro.GetAssetBundle(path);//==============fix ：资源无法卸载的问题
                    if (ass != null)
                    {
                        pool_pro.UpdateObjPoolFromAssetbundle(ass, obj_path, is_syn, call_back_func);
                    }
                    else
                    {
                        pool_pro.UpdateAssetBundle(pkg_name, path, is_syn, call_back_func);
                    }
                }
                catch (System.Exception e)
                {
                    // A bundle that throws is handed to AssetReDownload, and the load is retried
                    // at once through call_back_func, which calls Load again.
                    AssetUpdateManager.AssetReDownload(pkg_name, asset_name + ".assetbundle");
                    UnityEngine.Debug.LogError("load assetbundle has exception :" + e.Message);
                    call_back_func();
                }
            }
            else
            {
                DynamicLoadHelp.DownLoadPrefabPath(pkg_name, asset_name, call_back_func);
            }
        }
        else
        {
            // obj_path is the cache key, so a Resources load uses the path with the asset name
            // substituted, not the bundle path.
            pool_pro.UpdateObjPoolFromResource(obj_path, is_syn, call_back_func);
        }
    }

    #region 卸载
    /// <summary>
    /// 卸载音乐
    /// </summary>
    /// <param name="name"></param>
    public static void UnLoadMusic(string name)
    {
        // UnLoad lowercases the whole key, matching GetMusic's "music/" plus lowercased name.
        UnLoad("Music", DIR_PATH_MUSIC + name);
    }
    //卸载材质球
    public static void UnLoadMaterial(string name)
    {
        UnLoad("Materials", name);
    }
    /// <summary>
    /// 卸载UI界面
    /// </summary>
    /// <param name="path">路径</param>
    public static void UnLoadView(string path)
    {
        UnLoad("View", path);
    }

    /// <summary>
    /// 卸载普通资源
    /// </summary>
    /// <param name="path">物体路径</param>
    public static void UnLoadObject(string path)
    {
        UnLoad("Prefab", path);
    }


    /// <summary>
    /// Rebuilds the same path choice as LoadIcon, the bare name for bundle icons and "texture/"
    /// plus the name otherwise, so the key matches the Texture pool entry.
    /// </summary>
    public static void UnLoadIcon(string icon_name)
    {
        bool is_res = AssetUpdateManager.HasAssetKey("dyn_resource_icon", icon_name + ".assetbundle");
        //首先根据是否为角色icon判断应调用的方法
        string path = is_res ? icon_name : TEXTURE_PATH + icon_name;
        UnLoad("Texture", path);
    }

    public static void AsynUnloadIcon(string icon_name)
    {
        // Hands the icon to DynamicLoadHelp instead of unloading it immediately.
        DynamicLoadHelp.AddUnloadIcon(icon_name);
    }

    /// <summary>
    /// 卸载特效
    /// </summary>
    /// <param name="effect_name">特效名字</param>
    public static void UnLoadEffect(string effect_name)
    {
        // Removes by model path, so effect files sharing one SkillEff model map to the same key;
        // "SkillEff_Hit_01" and "SkillEff_Hit_02" both give ".../effects/skilleff_hit".
        string model_name = GetEffectModelNameByEffectName(effect_name);
        string type = "Effect";
        string path = s_pool_dic[type].m_pkg_name + "/" + resource_path + '/' + DIR_PATH_EFFECTS + model_name;
        UnLoad(type, path);
    }

    /// <summary>
    /// 卸载角色立绘
    /// </summary>
    /// <param name="name">名字</param>
    public static void UnLoadCharator(string name, bool low_level)
    {
        string type = "Charactor";
        string model_name = GetCardModelNameByCharacterName(name);
        // low_level must equal the flag used when loading, since it picks the "low" or "high"
        // segment of the key; models loaded by LoadModelAsyn sit under "high".
        string path = s_pool_dic[type].m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_CHARACTOR + model_name;
        UnLoad(type, path);
    }

    /// <summary>
    /// 卸载龙立绘
    /// </summary>
    /// <param name="name">名字</param>
    public static void UnLoadDragon(string name, bool low_level)
    {
        string type = "Charactor";
        // Same trimming as LoadDragon: "dragon01_2" unloads ".../character_hy/dragon01".
        string model_name = name.Substring(0, name.LastIndexOf('_'));
        string path = s_pool_dic[type].m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_DRAGON + model_name;
        UnLoad(type, path);
    }

    public static void UnLoadLordNpc(string name, bool low_level)
    {
        string type = "Charactor";
        string path = s_pool_dic[type].m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_DRAGON + name;
        UnLoad(type, path);
    }

    public static void UnLoadBattleScene(string name, bool low_level = true)
    {
        string type = "BattleScene";
        string path = s_pool_dic[type].m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_BATTLE_SCENE + name;
        UnLoad(type, path);
    }

    public static void UnLoadRPGBattleScene(string name, bool low_level = true)
    {
        string type = "BattleScene";
        // Strips the variant suffix the same way GetRPGBattleScene does, so the key is the shared
        // bundle path, not the variant.
        string model_name = GetRPGBattleSceneModelNameBySceneName(name);
        string path = s_pool_dic[type].m_pkg_name + "/" + GetResPathByResLevel(low_level) + '/' + DIR_PATH_BATTLE_SCENE + model_name;
        UnLoad(type, path);
    }

    public static void UnloadSLGCharator(string name)
    {
        string type = "SLGCharactor";
        string path = s_pool_dic[type].m_pkg_name + "/" + resource_path + '/' + DIR_PATH_SLG_CHARACTOR + name;
        UnLoad(type, path);
    }

    public static void UnLoad(string type, string path)
    {
        // Lowercases the key, so callers may pass mixed-case paths that were lowercased at load
        // time.
        s_pool_dic[type].DeleteObj(StringToLower(path));
    }

    public static void SetPrefabWhiteList(string path, bool add)
    {
        // Lowercases the path the same way LoadPrefab does, so the whitelist key matches the pool
        // key.
        SetWhiteList("Prefab", StringToLower(path), add);
    }

    public static void SetEffectWhiteList(string effect_name, bool add)
    {
        string model_name = GetEffectModelNameByEffectName(effect_name);
        string type = "Effect";
        string path = s_pool_dic[type].m_pkg_name + "/" + resource_path + '/' + DIR_PATH_EFFECTS + model_name;
        SetWhiteList(type, path, add);
    }

    public static void SetCharacterWhiteList(string model_name, bool add)
    {
        // Uses a fixed "high" tier in the character_hy folder. model_name is the folder entry
        // itself, such as the name LoadDragon derives after stripping the last "_" part.
        string path = s_pool_dic["Charactor"].m_pkg_name + "/" + GetResPathByResLevel(false) + '/' + DIR_PATH_DRAGON + model_name;
        SetWhiteList("Charactor", path, add);
    }

    /// <summary>
    /// add set to true puts path on the pool's whitelist, and false takes it off; path is used
    /// exactly as given.
    /// </summary>
    public static void SetWhiteList(string type, string path, bool add)
    {
        if (add)
        {
            s_pool_dic[type].AddWhiteList(path);
        }
        else
        {
            s_pool_dic[type].RemoveWhiteList(path);
        }
    }
    #endregion

    #region 配置表
    /// <summary>
    /// 读取配置表
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string LoadText(string path)
    {
        // Reads a TextAsset from Resources. A missing path returns null, and reading text then
        // throws NullReferenceException.
        TextAsset text = Resources.Load<TextAsset>(path);
        return text.text;
    }

    #endregion

    /// <summary>
    /// 清除特效物体对象
    /// </summary>
    public static void SetEffectCanRemove(bool can_remove)
    {
        SetObjCanRemove("Effect", can_remove);
    }

    /// <summary>
    /// 清除角色物体对象
    /// </summary>
    public static void SetCharactorCanRemove(bool can_remove)
    {
        SetObjCanRemove("Charactor", can_remove);
    }

    /// <summary>
    /// 清除城战场景物体对象
    /// </summary>
    public static void SetBattleSceneCanRemove(bool can_remove)
    {
        SetObjCanRemove("BattleScene", can_remove);
    }

    /// <summary>
    /// 清除slg城战场景物体对象
    /// </summary>
    public static void SetSLGBattleCharactorCanRemove(bool can_remove)
    {
        SetObjCanRemove("SLGCharactor", can_remove);
    }

    /// <summary>
    /// Shared by the four Set*CanRemove wrappers above; forwards the flag to the named pool.
    /// </summary>
    private static void SetObjCanRemove(string type, bool can_remove)
    {
        s_pool_dic[type].SetCanRemove(can_remove);
    }

    /// <summary>
    /// 清除character_hy对象
    /// </summary>
    public static void ClearCharactorObjList()
    {
        ClearObjList("Charactor");
    }

    /// <summary>
    /// 清除effects对象
    /// </summary>
    public static void ClearEffectObjList()
    {
        ClearObjList("Effect");
    }

    /// <summary>
    /// 清除scene对象
    /// </summary>
    public static void ClearBattleSceneObjList()
    {
        ClearObjList("BattleScene");
    }

    //预加载资源数据相关
    public static string[] GetPreDownloadDynIconList()
    {
        // The list is built on the first call and reused afterwards, even if the server list
        // lacked the package at that time. Each call returns a new array copy of the same names.
        if (m_predownload_dyn_icon_list == null)
        {
            m_predownload_dyn_icon_list = new List<string>();
            Dictionary<string, Dictionary<string, AssetInfo>> svr_asset_dic = AssetUpdateManager.GetSvrFileList();
            if (svr_asset_dic.ContainsKey("dyn_resource_icon"))
            {
				Dictionary<string, AssetInfo> dyn_icon_dic = svr_asset_dic["dyn_resource_icon"];
                foreach (KeyValuePair<string, AssetInfo> kv in dyn_icon_dic)
                {
                    string name = kv.Value.m_asset_name;
                    // Keeps only names starting with "bg_" or "icon_", with the extension cut off:
                    // "icon_101.assetbundle" gives "icon_101". A kept name without ".assetbundle"
                    // makes Substring throw.
                    if (name.StartsWith("bg_") || name.StartsWith("icon_"))
                    {
                        m_predownload_dyn_icon_list.Add(name.Substring(0, name.IndexOf(".assetbundle")));
                    }
                }
            }
        }
        return m_predownload_dyn_icon_list.ToArray();
    }

    private static void ClearObjList(string type)
    {
        // Delegates clearing to the pool; used by the three Clear*ObjList wrappers.
        s_pool_dic[type].ClearObj();
    }

    /// <summary>
    /// Replaces placeholder atlases. Each UISprite, active or not, whose atlas name ends in "_ref"
    /// gets the real atlas loaded from "atlas/" plus the lowercased name without "_ref";
    /// "Common_ref" loads "atlas/common". Found atlases are cached in s_altas_object. A failed load
    /// caches nothing, so the next such sprite tries again and keeps its placeholder.
    /// </summary>
    public static void ProcessAssetAltas(object obj)
    {
        UISprite[] sprites = (obj as GameObject).GetComponentsInChildren<UISprite>(true);
        for (int i = 0, max = sprites.Length; i < max; i++)
        {
            UISprite s = sprites[i];
            if (s.atlas == null)
            {
                continue;
            }
            if (!s.atlas.name.EndsWith("_ref"))
            {
                continue;
            }
            string atlas_name = s.atlas.name;
            // Replace drops every "_ref" in the name, not only the trailing one.
            string new_name = atlas_name.Replace("_ref", string.Empty).ToLower();
            UIAtlas new_atlas = null;
            if (!s_altas_object.ContainsKey(new_name))
            {
                GameObject atlas_obj = GetAtlas(new_name) as GameObject;
                if (atlas_obj != null)
                {
                    new_atlas = atlas_obj.GetComponentInChildren<UIAtlas>();
                    s_altas_object.Add(new_name, new_atlas);
                }
            }
            else
            {
                new_atlas = s_altas_object[new_name];
            }

            if (new_atlas != null)
            {
                s.atlas = new_atlas;
            }
        }
    }

    /// <summary>
    /// Gives every UILabel, active or not, the shared font, loading it through InitFont on first
    /// use.
    /// </summary>
    public static void ProcessLabelFont(object obj)
    {
        UILabel[] ui_labels = (obj as GameObject).GetComponentsInChildren<UILabel>(true);
        if (font == null)
        {
            InitFont();
        }
        for (int i = 0, max = ui_labels.Length; i < max; i++)
        {
            UILabel l = ui_labels[i];
            l.trueTypeFont = font;
        }
    }

    /// <summary>
    /// Shared label font; null until the first ProcessLabelFont call.
    /// </summary>
    static Font font = null;

    /// <summary>
    /// Relies on LoadObject delivering the prefab synchronously, since font_prefab is read right
    /// after LoadObject returns; if it is not delivered, font_prefab stays null and reading its
    /// label throws. The prefab's path is then put on the Prefab pool's whitelist.
    /// </summary>
    private static void InitFont()
    {
        GameObject font_prefab = null;
        System.Action<object> call_back = (object obj) =>
        {
            if (obj != null)
            {
                font_prefab = obj as GameObject;
            }
        };
        LoadObject("prefab/ui/label_font", call_back);
        SetWhiteList("Prefab", "prefab/ui/label_font", true);
        UILabel label_font = font_prefab.GetComponentInChildren<UILabel>();
        font = label_font.trueTypeFont;
    }
}
