using System;
using LuaInterface;
using UnityEngine;

// Each Lua test runs chunks in the program's LuaState: the one that Manager.Init's LuaManager creates.
public abstract class LuaTestBase : IDisposable
{
    protected readonly LuaState m_lua;

    protected LuaTestBase()
    {
        PlayerLoop.Reset();
        Manager.Init();
        m_lua = Manager.GameLua;
    }

    public virtual void Dispose()
    {
        TestSupport.StopGame();
    }

    // The chunk is the body of a function; its arguments are `...`.
    protected object[] Run(string chunk, params object[] args)
    {
        // The chunk is wrapped in a function so `...` reaches it; the newline before `end` keeps a
        // trailing line comment in the chunk from swallowing `end`.
        LuaFunction f = (LuaFunction)m_lua.DoString("return function(...) " + chunk + "\nend")[0];
        try
        {
            return f.Call(args);
        }
        finally
        {
            // Disposed even when the call throws, so every Run releases the function it made.
            f.Dispose();
        }
    }

    protected object Eval(string expr, params object[] args)
    {
        return Run("return " + expr, args)[0];
    }
}
