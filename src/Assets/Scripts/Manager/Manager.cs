using UnityEngine;

/// <summary>
/// 管理器基类: owns the "Manager" GameObject that the managers put their helpers on.
/// </summary>
public class Manager : MonoBehaviour
{
    private static GameObject s_manager_obj;

    // The game's Lua state (the Lua manager sets it): Lua plugins are its global tables.
    public static LuaInterface.LuaState GameLua;

    // The C# plugins: windows (<name>Ctl + <name>View) and systems (a <name>Ctl object); their static Init runs on registration.
    private static readonly string[] s_ui_plugins = { "AMeau", "Maintain", "Debug", "AccountLogin", "Loading" };
    private static readonly string[] s_system_plugins = { "LogUtil" };

    public static GameObject GetManagerObj()
    {
        if (s_manager_obj == null)
        {
            s_manager_obj = new GameObject("Manager");
            // The object is kept across scene loads until UnInit destroys it.
            DontDestroyOnLoad(s_manager_obj);
        }
        return s_manager_obj;
    }

    /// <summary>
    /// Call this once per run. A second Init without UnInit adds another LuaManager.
    /// </summary>
    public static void Init()
    {
        GameUtil.IsPlaying = true;
        GetManagerObj();
        BuglyReportManager.Init();
        BinDatabase.Init();
        Database.Init();
        GameData.Init();
        DocmData.Init();
        NetSocket.Init();
        NetSocketProtocol.Init();
        NetHttp.Init();
        NetHttpProtocol.Init();
        AssetUpdateManager.Init();
        SvrMetaManager.Init();
        ResMgr.Init();
        ResourceManager.Init();
        SoundManager.Init();
        MusicManager.Init();
        (GameObject.Find("Game") ?? GetManagerObj()).AddComponent<LuaManager>();
        PluginManager.Init();
        foreach (string p in s_ui_plugins)
        {
            // Registering a plugin runs its static Init; for example, MaintainCtl.Init adds its
            // listener here.
            PluginManager.RegistPlugin(p, (int)Plugin.EnumPluginType.UI);
        }
        foreach (string p in s_system_plugins)
        {
            PluginManager.RegistPlugin(p, (int)Plugin.EnumPluginType.SYSTEM);
        }
        WindowManager.Init();
        UrlReplaceModel.Init();
        UserLinkerModel.Init();
    }

    // Drops the helpers of the last run; Init makes a fresh "Manager" object.
    public static void UnInit()
    {
        SoundManager.UnInit();
        WindowManager.UnInit();
        PluginManager.UnInit();
        if (s_manager_obj != null)
        {
            // Destroy waits for the frame's end. Clearing the field now makes a GetManagerObj call
            // in the same frame build a fresh object.
            Destroy(s_manager_obj);
        }
        s_manager_obj = null;
    }
}
