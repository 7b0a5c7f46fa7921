// Stand-in for xLua's LuaCallCSharp attribute (plug-in not available): a marker for code generation, nothing reads it here.
using System;

namespace XLua
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class LuaCallCSharpAttribute : Attribute
    {
    }
}
