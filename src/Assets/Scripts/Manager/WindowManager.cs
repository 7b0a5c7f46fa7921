using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 窗口管理: the windows of the UI plugins live under "UI_root" as "<plugin>_uiwindow", each with its <plugin>Ctl and <plugin>View.
/// </summary>
public class WindowManager
{
    // Window roots are named <plugin> + WINDOW_END.
    public const string WINDOW_END = "_uiwindow";
    public const string UI_ROOT_NAME = "UI_root";
    public const string VIEW_END = "View";

    // pick: nothing in src names the folder of the window prefabs; the UI camera prefab lives in "prefab/ui/" too
    public static string s_window_path = "prefab/ui/";

    private static Transform s_ui_root;

    // Takes the scene's "UI_root" (or makes one from SceneManager.s_root_name) and sets up the UI cameras under it.
    public static void Init()
    {
        GameObject root = GameObject.Find(UI_ROOT_NAME);
        if (root == null)
        {
            // The root comes from the scene object first, then the SceneManager.s_root_name
            // prefab, then an empty object. Each one is renamed so that Find and GetPluginTrans
            // agree.
            root = ResourceManager.LoadInstantiate(SceneManager.s_root_name);
            if (root == null)
            {
                root = new GameObject();
            }
            root.name = UI_ROOT_NAME;
        }
        // Like the Manager object, the root survives scene loads. UnInit removes it.
        UnityEngine.Object.DontDestroyOnLoad(root);
        s_ui_root = root.transform;
        UICameraManeger.GetInstance().Init(s_ui_root);
    }

    public static void UnInit()
    {
        if (s_ui_root != null)
        {
            // Destroy waits for the frame's end: renamed, the dying root is not the one a next Init (a reload's) finds
            s_ui_root.name = UI_ROOT_NAME + "_destroyed";
            UnityEngine.Object.Destroy(s_ui_root.gameObject);
        }
        s_ui_root = null;
    }

    // The plugin's window; with force a missing one is made from its prefab (running action_init) and a hidden one is shown.
    public static Transform GetPluginTrans(string plugin_name, bool force)
    {
        if (s_ui_root == null)
        {
            Debuger.LogError("[WindowManager] no UI_root, Init first: " + plugin_name);
            return null;
        }
        string window_name = plugin_name + WINDOW_END;
        // Find with a plain name looks only at direct children, so a window must sit directly
        // under UI_root.
        Transform trans = s_ui_root.Find(window_name);
        if (trans != null)
        {
            // Without force, a hidden window is returned still hidden.
            if (force && !trans.gameObject.activeSelf)
            {
                trans.gameObject.SetActive(true);
            }
            return trans;
        }
        if (!force)
        {
            return null;
        }
        GameObject prefab = ResourceManager.Load(s_window_path + window_name) as GameObject;
        if (prefab == null)
        {
            Debuger.LogError("[WindowManager] window prefab not exist: " + s_window_path + window_name);
            return null;
        }
        // worldPositionStays false keeps the prefab's local layout under the root.
        GameObject window = UnityEngine.Object.Instantiate(prefab, s_ui_root, false);
        // The "(Clone)" name is replaced so that the next Find hits this window.
        window.name = window_name;
        window.SetActive(true);
        // AddComponent returns only a BaseController subtype or null here, so the cast never
        // throws.
        BaseController ctl = (BaseController)AddComponent(window, plugin_name + Plugin.CONTROLLER_END, typeof(BaseController));
        AddComponent(window, plugin_name + VIEW_END, typeof(BaseView));
        if (ctl != null)
        {
            Hashtable map = new Hashtable();
            map.Add("action", "action_init");
            map.Add("param", new Hashtable());
            // action_init runs as a coroutine on the window's controller. Without a Ctl type, the
            // window opens with no init.
            ctl.StartCoroutine(ctl.action_execute(map));
        }
        return window.transform;
    }

    private static Component AddComponent(GameObject window, string type_name, Type base_type)
    {
        // Type.GetType with a bare name searches only the calling assembly and mscorlib. A type
        // anywhere else gives null, and no component is added.
        Type type = Type.GetType(type_name);
        if (type == null || !base_type.IsAssignableFrom(type))
        {
            return null;
        }
        Component c = window.GetComponent(type);
        // A component already on the prefab is reused instead of added twice.
        return c != null ? c : window.AddComponent(type);
    }
}
