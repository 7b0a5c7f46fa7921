// Members of first-commit classes that other issues bring into the build (TelnoNex, ResMgr, ResourceManager), as far as JALVERIO
// and the widgets it uses call them. The issue that brings the real class in deletes its part here
// (and the TelnoNex part in _PendingForNet.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class TelnoNex
{
    public static bool IsiPhoneX() { return false; }
    public static int IPhoneXAdaptHeight() { return 60; }
    public static string GetDragonModelName(int id, int form_stage) { return "dragon_" + id + "_" + form_stage; }

    // "[val]"
    public static string AddParam(object val)
    {
        return val == null ? string.Empty : "[" + val.ToString() + "]";
    }

    // "name[p1][p2]" -> "name"
    public static void RemoveParamList(Transform trans)
    {
        string name = trans.name;
        int index = name.IndexOf('[');
        int last = name.LastIndexOf(']');
        if (index >= 0 && last > index)
        {
            trans.name = name.Remove(index, last - index + 1);
        }
    }
}

// Loads from Resources at once, at the paths the real loader builds; no pools, so no white lists and nothing to unload.
public partial class ResMgr
{
    public static void LoadObject(string path, Action<object> call_back)
    {
        object obj = Resources.Load(path);
        if (call_back != null)
        {
            call_back(obj);
        }
    }

    // The real path (3dui/high/effects/<name>) when Resources has it, else the name itself.
    public static void LoadEffect(string effect_name, Action<object, Transform> call_back, object param, GameObject parent)
    {
        string path = "3dui/high/effects/" + effect_name;
        LoadPrefab(Resources.Load(path) != null ? path : effect_name, call_back, param, parent);
    }

    public static void LoadEffectAsyn(string effect_name, Action<object, Transform> call_back, object param, GameObject parent)
    {
        LoadEffect(effect_name, call_back, param, parent);
    }

    // An instance of the prefab (named as it) under parent, given to call_back with param; nothing when there is no such prefab.
    public static void LoadPrefab(string path, Action<object, Transform> call_back, object param, GameObject parent)
    {
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            return;
        }
        GameObject obj = parent != null ? JALVERIO.AddChild(parent, prefab) : (GameObject)UnityEngine.Object.Instantiate(prefab);
        obj.name = prefab.name;
        if (call_back != null)
        {
            call_back(param, obj.transform);
        }
    }

    // The prefab itself; call_back only for a live Lua function, as in the real loader.
    public static object GetPrefab(string path, Action<GameObject> call_back)
    {
        GameObject prefab = Resources.Load(path) as GameObject;
        LuaInterface.LuaDelegate ld = call_back == null ? null : call_back.Target as LuaInterface.LuaDelegate;
        if (prefab != null && !object.ReferenceEquals(ld, null) && ld.func.GetLuaState() != null)
        {
            call_back(prefab);
        }
        return prefab;
    }

    public static GameObject AddChild(string pool_key, string path, GameObject parent, GameObject obj)
    {
        return JALVERIO.AddChild(parent, obj);
    }

    public static GameObject GetBattleScene(string name, Action<object, Transform> call_back = null, object param = null, bool low_level = true)
    {
        GameObject prefab = Resources.Load("3dui/" + (low_level ? "low" : "high") + "/scene/" + name) as GameObject;
        if (prefab == null)
        {
            return null;
        }
        GameObject obj = (GameObject)UnityEngine.Object.Instantiate(prefab);
        obj.name = prefab.name;
        if (call_back != null)
        {
            call_back(param, obj.transform);
        }
        return obj;
    }

    public static void UnLoadObject(string path) { }
    public static void UnLoadEffect(string effect_name) { }
    public static void UnLoadBattleScene(string name, bool low_level = true) { }

    // The texture Resources holds under texture/icon_name (the real file's TEXTURE_PATH), put on obj's UITexture; false when there is none.
    public static bool LoadIcon(Transform obj, string icon_name, string default_icon = "", bool is_default = false, Callback<Texture> call_back = null, bool is_syn = false)
    {
        Texture tex = Resources.Load("texture/" + icon_name, typeof(Texture)) as Texture;
        if (tex == null || obj == null)
        {
            return false;
        }
        UITexture ui_texture = obj.GetComponent<UITexture>();
        if (ui_texture == null)
        {
            ui_texture = obj.gameObject.AddComponent<UITexture>();
        }
        ui_texture.mainTexture = tex;
        if (call_back != null)
        {
            call_back(tex);
        }
        return true;
    }

    // SLG battle models and dragons: Resources "SLG_Character/<name>" and "character_hy/<name without _stage>"
    // (the real ResMgr's folders, without its package and level parts); loaded at once, nothing pooled.
    public static void LoadSLGBattleModel(string name, System.Action<object, Transform> call_back, object param, GameObject parent)
    {
        LoadPrefab("SLG_Character/" + name, call_back, param, parent);
    }

    // The real path of the look (3dui/<level>/character_hy/<name>) when Resources has it, else the model folder.
    public static void LoadDragon(string name, System.Action<object, Transform> call_back, object param, GameObject parent, bool low_level)
    {
        string path = "3dui/" + (low_level ? "low" : "high") + "/character_hy/" + name;
        LoadPrefab(Resources.Load(path) != null ? path : "character_hy/" + name.Substring(0, name.LastIndexOf('_')), call_back, param, parent);
    }

    public static void UnLoadDragon(string name, bool low_level) { }
    public static void UnloadSLGCharator(string name) { }
    public static void SetSLGBattleCharactorCanRemove(bool can_remove) { }
    public static void ProcessAssetAltas(object obj) { }

    // Every device counts as high end here (the real one sets the level from TelnoNex's device tier).
    public static bool IsMediumProfileDevice() { return false; }

    public static void AsynUnloadIcon(string icon_name) { }
    public static void SetWhiteList(string type, string path, bool add) { }
}

// Loads from Resources (no asset bundles), keeping what it loaded.
public class ResourceManager
{
    private static Dictionary<string, UnityEngine.Object> s_loaded = new Dictionary<string, UnityEngine.Object>();

    public static UnityEngine.Object Load(string path, Callback<UnityEngine.Object> func_callback = null)
    {
        UnityEngine.Object obj;
        if (!s_loaded.TryGetValue(path, out obj) || obj == null)
        {
            obj = Resources.Load(path);
            if (obj != null)
            {
                s_loaded[path] = obj;
            }
        }
        if (func_callback != null)
        {
            func_callback(obj);
        }
        return obj;
    }

    public static GameObject LoadInstantiate(string path)
    {
        GameObject pre = Load(path) as GameObject;
        if (pre == null)
        {
            return null;
        }
        GameObject copy = (GameObject)UnityEngine.Object.Instantiate(pre);
        copy.name = pre.name;
        return copy;
    }
}
