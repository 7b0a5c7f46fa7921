using UnityEngine;

/// <summary>
/// 管理器基类: owns the "Manager" GameObject that the managers put their helpers on.
/// GameLua (LuaState) joins when the ToLua stand-in exists; the other managers join Init/UnInit with their issues.
/// </summary>
public class Manager : MonoBehaviour
{
    private static GameObject s_manager_obj;

    public static GameObject GetManagerObj()
    {
        if (s_manager_obj == null)
        {
            s_manager_obj = new GameObject("Manager");
            DontDestroyOnLoad(s_manager_obj);
        }
        return s_manager_obj;
    }

    public static void Init()
    {
        GameUtil.IsPlaying = true;
        GetManagerObj();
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
    }

    // Drops the helpers of the last run; Init makes a fresh "Manager" object.
    public static void UnInit()
    {
        SoundManager.UnInit();
        if (s_manager_obj != null)
        {
            Destroy(s_manager_obj);
        }
        s_manager_obj = null;
    }
}
