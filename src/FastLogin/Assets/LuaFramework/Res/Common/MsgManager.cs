/*
 * Routes named messages of the form "Plugin:action" from one broadcast to up to four receivers in
 * a fixed order. A Lua hook first sees each message and can stop it; otherwise the C# listeners
 * registered per message run, then the window controller of a UI plugin gets "action_" messages,
 * and last the Lua callback gets the message with its param as JSON text. Listeners and the two
 * Lua callbacks live in static fields, so they hold for the whole process until replaced or
 * removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public delegate void Callback();
/// <summary>
/// The listener form that gets the broadcast's Hashtable param; the plain Callback gets nothing.
/// </summary>
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);

// A struct: PrefabCtrl assigns a field of a not yet assigned local (`LuaReturn ret; ret.m_is_cut = false;`).
public struct LuaReturn
{
    /// <summary>
    /// Set by the hook to stop the message; a default LuaReturn has it false, so the message goes
    /// on.
    /// </summary>
    public bool m_is_cut;
    public object m_ret;
}

/// <summary>
/// 消息中心: "Plugin:action" messages to C# listeners, windows and Lua.
/// </summary>
public static class MsgManager
{
    /// <summary>
    /// Listeners per message in the order they were added; Add skips a delegate already listed, so
    /// adding one twice still calls it once.
    /// </summary>
    private static Dictionary<string, List<Delegate>> s_listeners = new Dictionary<string, List<Delegate>>();
    private static Action<string, string> s_msg_to_lua_cbk;
    private static Func<string, Hashtable, LuaReturn> s_msg_hook;
    /// <summary>
    /// Matches a bracketed part such as "[3]", which DispatchToWindow swaps for "_d_".
    /// </summary>
    private static readonly Regex s_param_regex = new Regex(@"\[[^\]]*\]");

    public static void AddListener(string msg, Callback cbk) { Add(msg, cbk); }
    public static void AddListener(string msg, Callback<Hashtable> cbk) { Add(msg, cbk); }
    public static void RemoveListener(string msg, Callback cbk) { Remove(msg, cbk); }
    public static void RemoveListener(string msg, Callback<Hashtable> cbk) { Remove(msg, cbk); }

    // Lua side: gets every broadcast as (msg, json param)
    public static void SetMsgToLuaCbk(Action<string, string> cbk)
    {
        s_msg_to_lua_cbk = cbk;
    }

    // Lua side: sees a message first and may cut it (the Lua manager sets it)
    public static void SetMsgHook(Func<string, Hashtable, LuaReturn> hook)
    {
        s_msg_hook = hook;
    }

    // true when a hook cut the message (then nobody else gets it)
    public static bool Broadcast(string msg, Hashtable param = null)
    {
        return BroadcastWithReturn(msg, param).m_is_cut;
    }

    public static LuaReturn BroadcastWithReturn(string msg, Hashtable param)
    {
        if (s_msg_hook != null)
        {
            // The hook runs before any C# listener, so a cut message reaches no listener, window
            // or Lua callback.
            LuaReturn ret = s_msg_hook(msg, param);
            if (ret.m_is_cut)
            {
                return ret;
            }
        }
        List<Delegate> list;
        if (s_listeners.TryGetValue(msg, out list))
        {
            // A copy of the list is walked, so a listener that adds or removes listeners
            // mid-dispatch does not break the loop; the change holds from the next broadcast.
            foreach (Delegate d in list.ToArray())
            {
                // Only the two AddListener overloads fill the list, so a delegate that is not a
                // Callback is taken as a Callback<Hashtable>.
                Callback cbk = d as Callback;
                if (cbk != null)
                {
                    cbk();
                }
                else
                {
                    ((Callback<Hashtable>)d)(param);
                }
            }
        }
        DispatchToWindow(msg, param);
        // A null param reaches Lua as an empty string rather than JSON.
        BroadcastToLua(msg, param == null ? string.Empty : ToJson(param).ToString());
        // An uncut result: m_is_cut false and m_ret null.
        return new LuaReturn();
    }

    public static void BroadcastToLua(string msg, string json)
    {
        if (s_msg_to_lua_cbk != null)
        {
            s_msg_to_lua_cbk(msg, json);
        }
    }

    // "Plugin:action_xxx" to the window controller of a UI plugin: action_open makes or shows the window, other actions
    // reach a window only while it is shown. A "[n]" in a button name becomes "_d_" in the action ("action__d_type_item").
    private static void DispatchToWindow(string msg, Hashtable param)
    {
        int colon = msg.IndexOf(':');
        // Goes on only with exactly one colon, not at the start, followed by "action_":
        // "Bag:action_open" passes, "Bag:close" and "A:B:action_x" stop here.
        if (colon <= 0 || msg.IndexOf(':', colon + 1) >= 0 || string.CompareOrdinal(msg, colon + 1, "action_", 0, 7) != 0)
        {
            return;
        }
        Plugin plugin = PluginManager.GetPlugin(msg.Substring(0, colon));
        if (plugin == null || plugin.GetPluginType() != (int)Plugin.EnumPluginType.UI)
        {
            return;
        }
        string action = s_param_regex.Replace(msg.Substring(colon + 1), "_d_");
        // The flag passed to GetController is true only for action_open.
        BaseController ctl = plugin.GetController(action == "action_open") as BaseController;
        // A window that is missing or not active in the hierarchy drops the message.
        if (ctl == null || !ctl.gameObject.activeInHierarchy)
        {
            return;
        }
        Hashtable map = new Hashtable();
        map.Add("action", action);
        map.Add("param", param);
        // The action runs as a coroutine on the controller, given the rewritten action and the
        // original param.
        ctl.StartCoroutine(ctl.action_execute(map));
    }

    private static void Add(string msg, Delegate cbk)
    {
        List<Delegate> list;
        if (!s_listeners.TryGetValue(msg, out list))
        {
            list = new List<Delegate>();
            s_listeners[msg] = list;
        }
        if (!list.Contains(cbk))
        {
            list.Add(cbk);
        }
    }

    private static void Remove(string msg, Delegate cbk)
    {
        List<Delegate> list;
        if (s_listeners.TryGetValue(msg, out list))
        {
            list.Remove(cbk);
        }
    }

    /// <summary>
    /// Turns a value into JSON recursively: the listed integer types become a long, float and
    /// double a double, a dictionary an object keyed by each key's ToString, a list an array; other
    /// types, such as ulong or decimal, become their ToString text.
    /// </summary>
    private static JSONObject ToJson(object v)
    {
        if (v == null)
        {
            return new JSONObject();
        }
        if (v is string)
        {
            return JSONObject.StringJson((string)v);
        }
        if (v is bool)
        {
            return new JSONObject((bool)v);
        }
        if (v is int || v is long || v is short || v is byte || v is uint)
        {
            return new JSONObject(Convert.ToInt64(v));
        }
        if (v is float || v is double)
        {
            return new JSONObject(Convert.ToDouble(v));
        }
        JSONObject obj;
        if (v is IDictionary)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
            foreach (DictionaryEntry e in (IDictionary)v)
            {
                obj.AddField(e.Key.ToString(), ToJson(e.Value));
            }
            return obj;
        }
        if (v is IList)
        {
            obj = new JSONObject(JSONObject.Type.ARRAY);
            foreach (object e in (IList)v)
            {
                obj.AddField(ToJson(e));
            }
            return obj;
        }
        return JSONObject.StringJson(v.ToString());
    }
}
