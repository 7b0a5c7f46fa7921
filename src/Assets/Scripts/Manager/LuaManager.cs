using System.Collections;
using LuaInterface;
using UnityEngine;
using Debuger = SimpleFramework.Debuger;

/// <summary>
/// Lua 管理器: the program's LuaState (Manager.GameLua). Manager.Init adds it to "Game" (GameMain.Reload un-inits it there).
/// It binds the wraps, runs Main.lua, starts LuaWaitSeconds and routes "Plugin:action" messages to the Lua plugin tables.
/// </summary>
public class LuaManager : MonoBehaviour
{
    private LuaState m_lua;

    void Awake()
    {
        new LuaResLoader();
        m_lua = new LuaState();
        Manager.GameLua = m_lua;
        LuaBinder.Bind(m_lua);
        gameObject.AddComponent<LuaLooper>().luaState = m_lua;
        m_lua.DoFile("Main.lua");
        LuaFunction main = m_lua.GetFunction("Main");
        main.Call();
        main.Dispose();
        LuaWaitSeconds.Init(m_lua);
        MsgManager.SetMsgHook(OnMsgHook);
        MsgManager.SetMsgToLuaCbk(OnMsgToLua);
    }

    void OnDestroy()
    {
        UnInit();
    }

    public void UnInit()
    {
        if (m_lua == null)
        {
            return;
        }
        MsgManager.SetMsgHook(null);
        MsgManager.SetMsgToLuaCbk(null);
        if (LuaWaitSeconds.m_lua_func != null)
        {
            LuaWaitSeconds.m_lua_func.Dispose();
            LuaWaitSeconds.m_lua_func = null;
        }
        if (Manager.GameLua == m_lua)
        {
            Manager.GameLua = null;
        }
        m_lua.Dispose();
        m_lua = null;
    }

    // A message that a Lua plugin handles is cut; the handler's first result is m_ret.
    private LuaReturn OnMsgHook(string msg, Hashtable param)
    {
        LuaReturn ret = new LuaReturn();
        object[] result = CallPlugin(msg, param);
        if (result != null)
        {
            ret.m_is_cut = true;
            ret.m_ret = result.Length > 0 ? result[0] : null;
        }
        return ret;
    }

    private void OnMsgToLua(string msg, string json)
    {
        CallPlugin(msg, json);
    }

    // "Plugin:action" calls Plugin:action(param) when the global table Plugin (a Lua plugin, see Plugin.cs) has it; null when not.
    private object[] CallPlugin(string msg, object param)
    {
        int colon = msg.IndexOf(':');
        LuaTable plugin = m_lua == null || colon <= 0 ? null : m_lua.GetTable(msg.Substring(0, colon), false);
        if (plugin == null)
        {
            return null;
        }
        LuaFunction func = m_lua.GetFunction(msg.Substring(0, colon) + "." + msg.Substring(colon + 1), false);
        try
        {
            return func == null ? null : func.Call(plugin, param);
        }
        catch (LuaException e)
        {
            Debuger.LogError("[Lua] " + msg + ": " + e.Message);
            return null;
        }
        finally
        {
            plugin.Dispose();
            if (func != null)
            {
                func.Dispose();
            }
        }
    }
}
