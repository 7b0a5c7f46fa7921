/*
 * Static helpers for drawing a world map. Sprites from two template hierarchies are cached by name
 * with their local positions and later copied onto map transforms. Named sample byte blobs listed
 * in a JSON config are handed out one at a time through the static bytes field. Map roots hold a
 * single prefab child that is either reused or replaced. Further helpers drive footprints, grass,
 * movement, camera shake and monster animation. InitMapUnder or InitServerUnder must run before
 * the sprite setters, InitSamples before GetSampleBytes, and InitPrefabRoot before any swap that
 * detaches a child; UnInit empties both sprite caches and drops the march material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;
using DG.Tweening;

public class LYMapUtil
{
    /// <summary>
    /// Cache for map tiles, filled by InitMapUnder and read by SetMapSprite and its variants; keys
    /// are sprite asset names.
    /// </summary>
    static Dictionary<string, SpriteData> s_under_sp_list = new Dictionary<string, SpriteData>();
    /// <summary>
    /// Filled by InitServerUnder and read only by SetServerSprite.
    /// </summary>
    static Dictionary<string, SpriteData> s_server_under_sp_list = new Dictionary<string, SpriteData>();
    
    /// <summary>
    /// Scale that SetMapSpriteSize applies when in_definition is false, doubling x and y while
    /// leaving z at 1.
    /// </summary>
    static Vector3 mutli = new Vector3(2f,2f,1f);

    /// <summary>
    /// Parallel to s_sample_bytes_list: entry i names blob i. Both are appended by InitSamples and
    /// emptied together by ReleaseSampleBytes.
    /// </summary>
    static List<string> s_sample_name_list = new List<string>();
    static List<byte[]> s_sample_bytes_list = new List<byte[]>();

    /// <summary>
    /// Children detached before destruction are first moved under this pool's parent, so
    /// InitPrefabRoot must run before any prefab swap.
    /// </summary>
    static LYItemPool s_prefab_pool = new LYItemPool();

    /// <summary>
    /// Taken from one renderer by InitMapMarchMaterial; Renderer.material gives that renderer's own
    /// instance, which SetMapMarchMaterial then shares across many renderers.
    /// </summary>
    private static Material s_map_march_material;

    /// <summary>
    /// Holds a template sprite and the localPosition it had in the template, so both can be
    /// reapplied together.
    /// </summary>
    private struct SpriteData
    {
        public Sprite sprite;
        public Vector3 position;
    }

    /// <summary>
    /// Result slot for GetSampleBytes: callers read it after that call, and each call overwrites
    /// it, or sets it to null when the index is out of range.
    /// </summary>
    [LuaByteBufferAttribute]
    public static byte[] bytes;

    const string s_prefab_path = "UI/Scene/WorldMap/";

    /// <summary>
    /// Member names double as animator state names through ToString in SetMonsterStatus, so
    /// renaming one changes which state is played.
    /// </summary>
    public enum DRAGON_FIGHT_STATUS
    {
        monster_idle,
        monster_injured,
        monster_attack,
        monster_die,
        monster_come_out,
    }

    public static void InitMapUnder(Transform sp_parent)
    {
        InitUnder(sp_parent, s_under_sp_list);
    }

    public static void InitServerUnder(Transform sp_parent)
    {
        InitUnder(sp_parent, s_server_under_sp_list);
    }

    public static void UnInit()
    {
        s_under_sp_list.Clear();
        s_server_under_sp_list.Clear();
        s_map_march_material = null;
    }

    /// <summary>
    /// Includes inactive children. Sprite names must be unique across the hierarchy, because
    /// Dictionary.Add throws on a repeated key; clearing first lets a re-init replace the cache.
    /// </summary>
    static void InitUnder(Transform sp_parent, Dictionary<string, SpriteData> under_sp_list)
    {
        SpriteRenderer[] srs = sp_parent.GetComponentsInChildren<SpriteRenderer>(true);
        under_sp_list.Clear();

        for (int i = 0, imax = srs.Length; i < imax; i++)
        {
            SpriteData data = new SpriteData();
            data.sprite = srs[i].sprite;
            data.position = srs[i].transform.localPosition;
            if (srs[i].sprite != null)
            {
                under_sp_list.Add(srs[i].sprite.name, data);
            }
            else
            {
                // A renderer with no sprite is logged and left out of the cache.
                Debug.LogError("srs[i].transform:"+ srs[i].transform.name);
            }
        }
    }


    /// <summary>
    /// The config is read as a list of names; each name is loaded from
    /// blocksample/&lt;name&gt;.bytes. Entries are appended and never replaced, so the lists keep
    /// growing until ReleaseSampleBytes.
    /// </summary>
    public static void InitSamples(string dataconfig)
    {
        JSONObject json_cfg = new JSONObject(dataconfig);
        string path = "blocksample";
        for (int i = 0; i < json_cfg.list_count; i++)
        {
            Load l = new Load(path, json_cfg[i].str + ".bytes", true);
            s_sample_name_list.Add(json_cfg[i].str);
            s_sample_bytes_list.Add(l.bytes);
        }
    }

    public static void InitMapMarchMaterial(Transform trans)
    {
        s_map_march_material = trans.GetComponent<SpriteRenderer>().material;
    }

    /// <summary>
    /// Covers inactive children too. Before InitMapMarchMaterial or after UnInit, every renderer
    /// receives null.
    /// </summary>
    public static void SetMapMarchMaterial(Transform trans_root)
    {
        SpriteRenderer[] srs = trans_root.GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0, imax = srs.Length; i < imax; i++)
        {
            srs[i].material = s_map_march_material;
        }
    }

    /// <summary>
    /// Parallel arrays; the length of trans drives the loop, so names and paths must be at least as
    /// long.
    /// </summary>
    public static void SetListMapSprite(Transform[] trans, string[] names, string[] paths, bool in_definition)
    {
        for (int i = 0; i < trans.Length; i++)
        {
            SetMapSpriteSize(trans[i], names[i], in_definition, paths[i]);
        }
    }

    /// <summary>
    /// The sprite and template position come from the map cache first; only then is the scale set,
    /// to 1 when in_definition is true or to 2x2x1 otherwise.
    /// </summary>
    static void SetMapSpriteSize(Transform trans, string name, bool in_definition, string path = null)
    {
        trans = JALVERIO.GetTrans(trans, path);
        SetSprite(trans, name, s_under_sp_list);
        if (in_definition)
        {
            trans.localScale = Vector3.one;
        }
        else
        {
            trans.localScale = mutli;
        }
    }

    public static void SetMapSprite(Transform trans, string name, string path = null)
    {
        trans = JALVERIO.GetTrans(trans, path);
        SetSprite(trans, name, s_under_sp_list);
    }

    public static void SetMapSpriteWithOutPosition(Transform trans, string name)
    {
        SetSpriteWithOutPosition(trans, name, s_under_sp_list);
    }

    public static void SetServerSprite(Transform trans, string name)
    {
        SetSprite(trans, name, s_server_under_sp_list);
    }

    /// <summary>
    /// An empty or null name clears the sprite. A cached name sets both the sprite and the template
    /// localPosition. An unknown name leaves the renderer unchanged and logs an error, unless it
    /// starts with "0-00-10".
    /// </summary>
    private static void SetSprite(Transform trans, string name, Dictionary<string, SpriteData> under_sp_list)
    {
        if (string.IsNullOrEmpty(name))
        {
            SpriteRenderer img_sr = trans.GetComponent<SpriteRenderer>();
            img_sr.sprite = null;
            return;
        }
        if (under_sp_list.ContainsKey(name))
        {
            SpriteRenderer img_sr = trans.GetComponent<SpriteRenderer>();
            SpriteData data = under_sp_list[name];
            img_sr.sprite = data.sprite;
            trans.localPosition = data.position;
        }
        else
        {
            if (!name.StartsWith("0-00-10")) 
            {
                Debug.LogError("SetSprite Error name:" + name);
            }
        }
    }

    /// <summary>
    /// Parallel arrays indexed by the roots count.
    /// </summary>
    public static void SetListHiveSp(Transform[] roots, string[] paths, int[] arrows)
    {
        for (int j = 0; j < roots.Length; j++)
        {
            SetHiveSp(roots[j], paths[j], arrows[j]);
        }
    }

    /// <summary>
    /// All four edges are cleared first, so only the edges chosen by arrow remain drawn. Traced
    /// through the checks: 1 gives top and left, 2 bottom and right, 3 top and right, 4 bottom and
    /// left, 5 top only, 6 right only, 7 left only, 8 bottom only. 0 or any other value leaves all
    /// four cleared.
    /// </summary>
    public static void SetHiveSp(Transform root, string path, int arrow)
    {
        root = JALVERIO.GetTrans(root, path);
        Transform left = JALVERIO.GetTrans(root, "left_root");
        Transform right = JALVERIO.GetTrans(root, "right_root");
        Transform top = JALVERIO.GetTrans(root, "top_root");
        Transform bottom = JALVERIO.GetTrans(root, "bottom_root");

        SetMapSpriteWithOutPosition(left, string.Empty);
        SetMapSpriteWithOutPosition(right, string.Empty);
        SetMapSpriteWithOutPosition(top, string.Empty);
        SetMapSpriteWithOutPosition(bottom, string.Empty);

        if (arrow == 0)
        {
            return;
        }

        if (arrow == 5 || arrow == 3 || arrow == 1)
        {
            SetMapSpriteWithOutPosition(top, "worldmap_hive_line");
        }

        if (arrow == 8 || arrow == 2 || arrow == 4)
        {
            SetMapSpriteWithOutPosition(bottom, "worldmap_hive_line");
        }

        if (arrow == 7 || arrow == 1 || arrow == 4)
        {
            SetMapSpriteWithOutPosition(left, "worldmap_hive_line");
        }

        if (arrow == 6 || arrow == 2 || arrow == 3)
        {
            SetMapSpriteWithOutPosition(right, "worldmap_hive_line");
        }
    }

    /// <summary>
    /// Same as SetSprite except the transform's localPosition is never touched, so callers keep
    /// their own placement.
    /// </summary>
    private static void SetSpriteWithOutPosition(Transform trans, string name, Dictionary<string, SpriteData> under_sp_list)
    {
        if (string.IsNullOrEmpty(name))
        {
            SpriteRenderer img_sr = trans.GetComponent<SpriteRenderer>();
            img_sr.sprite = null;
            return;
        }

        if (under_sp_list.ContainsKey(name))
        {
            SpriteRenderer img_sr = trans.GetComponent<SpriteRenderer>();
            SpriteData data = under_sp_list[name];
            img_sr.sprite = data.sprite;
        }
        else
        {
            if (!name.StartsWith("0-00-10"))
            {
                Debug.LogError("SetSprite Error name:" + name);
            }
        }
    }


    /// <summary>
    /// Example: a name "BlockData12" returns 12 and puts its blob in bytes. The name minus
    /// "BlockData" must parse as an int, or int.Parse throws. An index at or past the count gives
    /// null and -1.
    /// </summary>
    public static int GetSampleBytes(int idx)
    {
        if (s_sample_bytes_list.Count > idx)
        {
            bytes = s_sample_bytes_list[idx];
            return int.Parse(s_sample_name_list[idx].Replace("BlockData", string.Empty));
        }
        else
        {
            bytes = null;
            return -1;
        }
    }

    public static void ReleaseSampleBytes()
    {
        s_sample_bytes_list.Clear();
        s_sample_name_list.Clear();
    }

    public static void InitPrefabRoot(Transform root)
    {
        s_prefab_pool.Init(root);
    }

    public enum EnumWildArrow
    {
        None,
        /// <summary>
        /// 左边
        /// </summary>
        Left,
        /// <summary>
        /// 右边
        /// </summary>
        Right,
        /// <summary>
        /// 上边
        /// </summary>
        Top,
        /// <summary>
        /// 下边
        /// </summary>
        Bottom,
        /// <summary>
        /// 左上角
        /// </summary>
        TopLeft,
        /// <summary>
        /// 右上角
        /// </summary>
        TopRight,
        /// <summary>
        /// 左下角
        /// </summary>
        BottomLeft,
        /// <summary>
        /// 右下角
        /// </summary>
        BottomRight,
    }

    /// <summary>
    /// Only child 0 is examined. If it already has prefab_name, it is reused and the callback fires
    /// at once. Otherwise it is removed, and the prefab is taken from ResMgr.GetPrefab, falling
    /// back to default_name when that returns null. The callback fires only when an object was
    /// created. An empty prefab_name removes an existing child, unless that child's name is also
    /// empty, and loads nothing.
    /// </summary>
    public static void SetActionPrefab(Transform root_trans, string prefab_name, Action<Transform> loaded_func, string default_name = "")
    {
        string path = "UI/Scene/WorldMap/PrefabAction/" + prefab_name;
        bool need_load = true;
        if (root_trans.childCount > 0)
        {
            Transform trans = root_trans.GetChild(0);
            if (trans.name == prefab_name)
            {
                need_load = false;
                if (loaded_func != null)
                {
                    loaded_func(trans);
                }
            }
            else
            {
                
                // Object.Destroy is deferred to the end of the frame. Reparenting first takes the
                // old child off root_trans right away, so the new child added below is not sitting
                // beside it.
                trans.parent = s_prefab_pool.GetParent();
                trans.localPosition = Vector3.zero;
                UnityEngine.Object.Destroy(trans.gameObject);
            }
        }
        if (!string.IsNullOrEmpty(prefab_name) && need_load)
        {
            var prefab = ResMgr.GetPrefab(path, null);
            GameObject obj = null;
            if (prefab != null)
            {
                obj = AddChild(root_trans.gameObject, prefab as GameObject,path);
                obj.name = prefab_name;
            }
            else if(!string.IsNullOrEmpty(default_name))
            {
                string default_path = "UI/Scene/WorldMap/PrefabAction/" + default_name;
                var default_prefab = ResMgr.GetPrefab(default_path, null);
                if (default_prefab != null)
                {
                    obj = AddChild(root_trans.gameObject, default_prefab as GameObject, default_path);
                    obj.name = default_name;
                }
            }
            if(obj != null && loaded_func != null)
            {
                loaded_func(obj.transform);
            }
            
        }
    }

    /// <summary>
    /// Resolves the target through JALVERIO.GetTrans, then swaps in the prefab from the PrefabWild
    /// folder.
    /// </summary>
    public static void SetWildPrefab(Transform root_trans, string prefab_name, Action<Transform> loaded_func, string path = null)
    {
        root_trans = JALVERIO.GetTrans(root_trans, path);
        SetPrefab(root_trans, "UI/Scene/WorldMap/PrefabWild/" + prefab_name, prefab_name, loaded_func);
    }

    /// <summary>
    /// Same as SetWildPrefab but loads from the PrefabAnim folder.
    /// </summary>
    public static void SetAnimPrefab(Transform root_trans, string prefab_name, Action<Transform> loaded_func, string path = null)
    {
        root_trans = JALVERIO.GetTrans(root_trans, path);
        SetPrefab(root_trans, "UI/Scene/WorldMap/PrefabAnim/" + prefab_name, prefab_name, loaded_func);
    }

    /// <summary>
    /// Unlike SetPrefab, this always removes child 0, even when its name matches. The fallback
    /// default is loaded under root_trans only when GetPrefab returns null.
    /// </summary>
    public static void GetPrefab(Transform root_trans, string prefab_name, Action<GameObject> load_func, string default_name = "")
    {
        if (root_trans.childCount > 0)
        {
            Transform trans = root_trans.GetChild(0);

            trans.parent = s_prefab_pool.GetParent();
            trans.localPosition = Vector3.zero;
            UnityEngine.Object.Destroy(trans.gameObject);
        }
        object pp = ResMgr.GetPrefab("UI/Scene/WorldMap/PrefabWild/" + prefab_name, load_func);
        if(pp == null && !string.IsNullOrEmpty(default_name))
        {
            ResMgr.LoadPrefab("UI/Scene/WorldMap/PrefabWild/" + default_name, null, null, root_trans.gameObject);
        }
    }

    public static GameObject AddWildChild(GameObject parent,GameObject obj, string name)
    {
        string path = "UI/Scene/WorldMap/PrefabWild/" + name;
        return AddChild(parent, obj, path);
    }

    public static GameObject AddChild(GameObject parent, GameObject obj, string path)
    {
        return ResMgr.AddChild("Prefab", path, parent, obj);
    }

    /// <summary>
    /// Unlike SetActionPrefab, this loads through ResMgr.LoadPrefab with a callback and has no
    /// default fallback. A matching child 0 is reused, and its callback runs immediately.
    /// </summary>
    static void SetPrefab(Transform root_trans, string path, string prefab_name, Action<Transform> loaded_func)
    {
        bool need_load = true;
        if (root_trans.childCount > 0)
        {
            Transform trans = root_trans.GetChild(0);
            if (trans.name == prefab_name)
            {
                need_load = false;
                if (loaded_func != null)
                {
                    loaded_func(trans);
                }
            }
            else
            {
                trans.parent = s_prefab_pool.GetParent();
                trans.localPosition = Vector3.zero;
                UnityEngine.Object.Destroy(trans.gameObject);
            }
        }
        if (!string.IsNullOrEmpty(prefab_name) && need_load)
        {

            // The load can finish after the Lua side has gone away. If the callback belongs to a
            // LuaDelegate whose function no longer has a Lua state, the result is logged and the
            // callback is not invoked.
            Action<object, Transform> ss = (arg1, obj_trans) =>
            {
                if (loaded_func != null)
                {
                    LuaDelegate del = loaded_func.Target as LuaDelegate;
                    if (!object.ReferenceEquals(del, null) && del.func.GetLuaState() == null)
                    {
                        Debug.LogError("func has been disposed");
                    }
                    else
                    {
                        loaded_func(obj_trans);
                    }
                }
            };
            ResMgr.LoadPrefab(path, ss, root_trans, root_trans.gameObject);
            
        }
    }

    /// <summary>
    /// Does nothing when trans has no CameraShake.
    /// </summary>
    public static void ShakeCamera(Transform trans, float duration, Vector3 strength, int vibrato)
    {
        CameraShake shake = trans.GetComponent<CameraShake>();
        if(shake != null)
        {
            shake.Shake(duration, strength, vibrato);
        }
    }

    /// <summary>
    /// If distance is under twice fade_dis, one sprite is stretched across the whole path. Example:
    /// distance 300 with fade_dis 200 is under 400; a 100-pixel-wide sprite then gets scale_x 3,
    /// and _Repeat 3 so the texture tiles rather than stretches. Longer paths use two sprites, each
    /// scaled to fade_dis, with _FadeDir 1 near the source and 0 near the target.
    /// </summary>
    public static void SetMoveFootprint(Transform trans, Vector3 source_pos, Vector3 target_pos, string sp_name, float rotation_angle, float distance, float speed, float fade_dis)
    {
        if (distance < fade_dis * 2)
        {
            JALVERIO.SetTab(trans, "short_tab_status");
            Transform sp_trans = trans.Find("short_tab_status/footprint_sp");
            // SetMapSprite moves sp_trans to its template position, so the midpoint placement must
            // come after it.
            SetMapSprite(sp_trans, sp_name);
            sp_trans.localPosition = (source_pos + target_pos) / 2;
            sp_trans.localEulerAngles = new Vector3(90, rotation_angle, 0);
            SpriteRenderer render = sp_trans.GetComponent<SpriteRenderer>();
            float scale_x = distance / render.sprite.rect.width ;
            sp_trans.localScale = new Vector3(scale_x, 1, 1);
            render.material.SetFloat("_Repeat", scale_x);
            render.material.SetFloat("_Speed", speed);
        }
        else
        {
            JALVERIO.SetTab(trans, "long_tab_status");
            Transform left_trans = trans.Find("long_tab_status/left_sp");
            SetMapSprite(left_trans, sp_name);
            SpriteRenderer left_render = left_trans.GetComponent<SpriteRenderer>();
            // Example: fade_dis 200 over distance 1000 gives t = 0.1, centring the left piece 10%
            // of the way from the source. The right piece uses the same t measured back from the
            // target, landing at 90%.
            left_trans.localPosition = Vector3.Lerp(source_pos, target_pos, fade_dis / 2 / distance);
            left_trans.localEulerAngles = new Vector3(90, rotation_angle, 0);
            float scale_x = fade_dis / left_render.sprite.rect.width;
            left_trans.localScale = new Vector3(scale_x, 1, 1);
            left_render.material.SetFloat("_Repeat", scale_x);
            left_render.material.SetFloat("_Speed", speed);
            left_render.material.SetFloat("_FadeDir", 1.0f);

            Transform right_trans = trans.Find("long_tab_status/right_sp");
            SetMapSprite(right_trans, sp_name);
            SpriteRenderer right_render = right_trans.GetComponent<SpriteRenderer>();
            right_trans.localPosition = Vector3.Lerp(target_pos, source_pos,  fade_dis / 2 / distance);
            right_trans.localEulerAngles = new Vector3(90, rotation_angle, 0);
            right_trans.localScale = new Vector3(scale_x, 1, 1);
            right_render.material.SetFloat("_Repeat", scale_x);
            right_render.material.SetFloat("_Speed", speed);
            right_render.material.SetFloat("_FadeDir", 0.0f);
        }
    }

    /// <summary>
    /// Forces the UIRoot to refresh its scale before reading it. tex_scale is then 1 / (root scale
    /// x × texture width); for example, a scale of 0.002 and a 512-pixel texture give 500 / 512 ≈
    /// 0.977.
    /// </summary>
    public static void SetLayerGrass(Transform trans)
    {
        UIRoot root = trans.GetComponentInParent<UIRoot>();
        root.UpdateScale(false);
        SpriteRenderer render = trans.GetComponentInChildren<SpriteRenderer>();
        float tex_scale = (1 / root.transform.localScale.x) / render.sprite.texture.width;
        render.material.SetFloat("_TexScale", tex_scale);
    }

    /// <summary>
    /// rate is the fraction of the trip still to go. Example: cost_time 10 and time_left 4 give
    /// rate 0.4, so change_pos snaps the object 60% of the way along. The DOTween move then
    /// finishes the rest linearly in time_left seconds.
    /// </summary>
    public static void SetActionMove(Transform trans, Vector3 scouce_pos, Vector3 target_pos, bool change_pos, float time_left, float cost_time)
    {
        float rate = time_left / cost_time;
        if (change_pos)
        {
            trans.localPosition = Vector3.Lerp(scouce_pos, target_pos, 1 - rate);
        }
        trans.DOLocalMove(target_pos, time_left).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Status 0 plays idle, 1 injured, 2 attack, 3 die and 4 come_out; any other value plays idle.
    /// Without an Animator in the children, nothing happens.
    /// </summary>
    public static void SetMonsterStatus(Transform trans, int status)
    {
        Animator anim = trans.GetComponentInChildren<Animator>();
        if(anim != null)
        {
            switch (status)
            {
                case 1:
                    anim.Play(LYMapUtil.DRAGON_FIGHT_STATUS.monster_injured.ToString());
                    break;
                case 3:
                    anim.Play(LYMapUtil.DRAGON_FIGHT_STATUS.monster_die.ToString());
                    break;
                case 2:
                    anim.Play(LYMapUtil.DRAGON_FIGHT_STATUS.monster_attack.ToString());
                    break;
                case 0:
                    anim.Play(LYMapUtil.DRAGON_FIGHT_STATUS.monster_idle.ToString());
                    break;
                case 4:
                    anim.Play(LYMapUtil.DRAGON_FIGHT_STATUS.monster_come_out.ToString());
                    break;
                default:
                    anim.Play(LYMapUtil.DRAGON_FIGHT_STATUS.monster_idle.ToString());
                    break;
            }
        }
    }
}
