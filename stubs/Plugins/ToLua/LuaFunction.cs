// Stand-in for ToLua's LuaBaseRef, LuaFunction, LuaTable and LuaDelegate (registry references into a LuaState).
using System;
using KeraLua;

namespace LuaInterface
{
    public abstract class LuaBaseRef : IDisposable
    {
        protected LuaState luaState;
        protected int reference;

        protected LuaBaseRef(LuaState state, int reference)
        {
            luaState = state;
            this.reference = reference;
        }

        public LuaState GetLuaState()
        {
            return luaState;
        }

        public void Dispose()
        {
            if (luaState != null)
                luaState.Unref(reference);
            luaState = null;
        }

        internal void Push(Lua l)
        {
            if (luaState == null || luaState.L == null)
                throw new LuaException(GetType().Name + " has been disposed");
            l.RawGetInteger(LuaRegistry.Index, reference);
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        public LuaFunction(LuaState state, int reference) : base(state, reference) { }

        public object[] Call(params object[] args)
        {
            Push(luaState.L);
            Lua l = luaState.L;
            int top = l.GetTop() - 1;
            foreach (object a in args)
                ToLua.Push(l.Handle, a);
            return luaState.PCall(top, args.Length);
        }
    }

    /// <summary>
    /// Only holds the registry reference here; ToLua's LuaTable also has indexers and methods to
    /// read and write fields.
    /// </summary>
    public class LuaTable : LuaBaseRef
    {
        public LuaTable(LuaState state, int reference) : base(state, reference) { }
    }

    public class LuaDelegate
    {
        public LuaFunction func;
        public LuaTable self;

        public LuaDelegate(LuaFunction func, LuaTable self = null)
        {
            this.func = func;
            this.self = self;
        }
    }
}
