using LuaInterface;
using UnityEngine;

/// <summary>
/// 管理器基类: owns the "Manager" GameObject that the managers put their helpers on.
/// GameLua is the program's LuaState (LuaManager); the other managers join Init/UnInit with their issues.
/// </summary>
public class Manager : MonoBehaviour
{
    private static GameObject s_manager_obj;

    public static LuaState GameLua;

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
        (GameObject.Find("Game") ?? GetManagerObj()).AddComponent<LuaManager>();
    }

    // Drops the helpers of the last run; Init makes a fresh "Manager" object.
    public static void UnInit()
    {
        if (s_manager_obj != null)
        {
            Destroy(s_manager_obj);
        }
        s_manager_obj = null;
    }
}
