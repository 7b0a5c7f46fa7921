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

// Loads from Resources at once; no pools, so no white lists and nothing to unload.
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

    public static void LoadEffect(string effect_name, Action<object, Transform> call_back, object param, GameObject parent)
    {
        LoadPrefab(effect_name, call_back, param, parent);
    }

    // An instance of the prefab under parent (null when there is none), given to call_back with param.
    public static void LoadPrefab(string path, Action<object, Transform> call_back, object param, GameObject parent)
    {
        GameObject prefab = Resources.Load(path) as GameObject;
        Transform trans = null;
        if (prefab != null)
        {
            trans = ((GameObject)UnityEngine.Object.Instantiate(prefab)).transform;
            if (parent != null)
            {
                trans.SetParent(parent.transform, false);
            }
        }
        if (call_back != null)
        {
            call_back(param, trans);
        }
    }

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

    public static void LoadDragon(string name, System.Action<object, Transform> call_back, object param, GameObject parent, bool low_level)
    {
        LoadPrefab("character_hy/" + name.Substring(0, name.LastIndexOf('_')), call_back, param, parent);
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
