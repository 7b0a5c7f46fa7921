/*
 * Runs Lua through the LuaClient lifecycle: scripts load through LuaResLoader, StartMain executes
 * Main.lua, then CallMain looks up and invokes its global Main function.
 */
using LuaInterface;
using UnityEngine;

public class TestLuaClient : LuaClient
{
    protected override LuaFileUtils InitLoader()
    {
        return new LuaResLoader();
    }

    protected override void CallMain()
    {
        var fun = luaState.GetFunction("Main", true);
        fun.Call();
        // Releases the function handle once the call returns.
        fun.Dispose();
    }

	protected override void StartMain()
	{
        luaState.DoFile("Main.lua");
        CallMain();
	}

    void Awake()
    {
        base.Awake();
    }

    void OnApplicationQuit()
    {
        base.OnApplicationQuit();
    }
}
