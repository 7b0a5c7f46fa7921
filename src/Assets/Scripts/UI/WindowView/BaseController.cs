/*
 * Routes named actions to controller coroutines and then to view methods on the same GameObject.
 * action_execute copies the caller's parameters, tags them with the action name under a reserved
 * key, stores them in a per-action table and starts the coroutine whose name equals the action,
 * wrapped in begin/end broadcasts. A handler then calls RenderView or PreRenderView. These read
 * the tag back, rewrite "action" to "view" or "preview" in the name and send that message with the
 * per-action table. AddParam, SetParam and ClearParam edit that same table, so they only work for
 * an action that action_execute has already run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class BaseController : MonoBehaviour 
{
    /// <summary>
    /// One table per action name. It holds the handler's parameters under "action_param" plus any
    /// keys added through AddParam, and it is the object every view method receives.
    /// </summary>
    private Dictionary<string, Hashtable> m_action_params = new Dictionary<string, Hashtable>();

    /// <summary>
    /// Replace(..., 1) rewrites only the first "action", so "action_open" becomes "view_open" and
    /// "action_forget_btn" becomes "view_forget_btn".
    /// </summary>
    private Regex m_action_regex = new Regex("action");

    /// <summary>
    /// Key under which action_execute stores the current action name in the handler's parameters;
    /// RenderView and the param methods read it back to find the per-action table.
    /// </summary>
    private string ACTION_SYSTEM = "controller_current_action";

    public Transform m_trans;

    #region base_action
    public abstract IEnumerator action_init(Hashtable map);

    public abstract IEnumerator action_uninit(Hashtable map);

    public abstract IEnumerator action_open(Hashtable map);

    public abstract IEnumerator action_close(Hashtable map);
    #endregion

    protected void RenderView(Hashtable param)
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("RenderView ERROR! Do not have action.");
            return;
        }

        string cur_action = (string)param[ACTION_SYSTEM];
        // Example: "action_close" gives "view_close", which SendMessage then calls on the view
        // component.
        string view = m_action_regex.Replace(cur_action, "view", 1);

        RenderBase(cur_action, view);
    }

    protected void PreRenderView(Hashtable param)
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("PreRenderView ERROR! Do not have action.");
            return;
        }

        string cur_action = (string)param[ACTION_SYSTEM];
        // Same rewrite with "preview", e.g. "action_open" becomes "preview_open".
        string view = m_action_regex.Replace(cur_action, "preview", 1);

        RenderBase(cur_action, view);
    }
    
    protected void RenderBase(string cur_action, string view)
    {
        // The Dictionary indexer throws KeyNotFoundException if action_execute never ran for
        // cur_action.
        Hashtable action_param = m_action_params[cur_action];
        // A false result from the begin broadcast lets the view method run; otherwise it is
        // skipped while the end broadcast below still fires.
        if (MsgManager.Broadcast(name + ":" + view + ":begin", action_param) == false)
        {
            try
            {
                // SendMessage calls the named method on every component of this GameObject;
                // DontRequireReceiver keeps a component without that method from raising an error.
                SendMessage(view, action_param, SendMessageOptions.DontRequireReceiver);
            }
            catch (UnityException e)
            {
                Debuger.LogError(e + " RenderView ERROR: " + view);
            }
        }

        MsgManager.Broadcast(name + ":" + view + ":end", action_param);
    }

    public IEnumerator action_execute(Hashtable map)
    {
        if (m_trans == null)
            m_trans = transform;

        // map["action"] names the coroutine to start, and map["param"] carries its arguments,
        // which may be absent.
        string action = (string)map["action"];
        Hashtable action_param_temp = (Hashtable)map["param"];
        // Entries are copied into a fresh table so the tag and "module" added below do not change
        // the caller's Hashtable; the values themselves are shared, not cloned.
        Hashtable action_param = new Hashtable();
        if(action_param_temp != null)
        {
            foreach(DictionaryEntry de in action_param_temp)
            {
                action_param.Add(de.Key, de.Value);
            }
        }
      
        // Remove then Add, since Hashtable.Add throws on an existing key.
        if (action_param.ContainsKey(ACTION_SYSTEM))
            action_param.Remove(ACTION_SYSTEM);
        action_param.Add(ACTION_SYSTEM, action);

        if (!m_action_params.ContainsKey(action))
        {
            Hashtable p = new Hashtable();
            m_action_params.Add(action, p);
        }
        // The table is emptied on each run, so values added by AddParam during a previous run of
        // the same action do not reach the view.
        m_action_params[action].Clear();

        // The default module is the object name with WindowManager.WINDOW_END removed; a
        // caller-supplied "module" is kept.
        if (!action_param.Contains("module"))
            action_param.Add("module", transform.name.Replace(WindowManager.WINDOW_END, string.Empty));

        if (m_action_params[action].ContainsKey("action_param"))
            m_action_params[action].Remove("action_param");
        m_action_params[action].Add("action_param", action_param);

        Hashtable hash = new Hashtable();
        hash.Add("trans", transform);
        if(action == "action_open" || action == "action_close")
            MsgManager.Broadcast("window_" + action + ":begin", hash);
        // As in RenderBase, a false begin result is what lets the controller coroutine run.
        if (MsgManager.Broadcast(transform.name + ":" + action + ":begin", action_param) == false)
        {
            // These three are started without waiting, so their end broadcasts can fire before
            // they finish; action_open and every other action are awaited.
            if (action == "action_init" || action == "action_uninit" || action == "action_close")
            {
                StartCoroutine(action, action_param);
            }
            else
            {
                yield return StartCoroutine(action, action_param);
            }            
        }
        if (action == "action_open" || action == "action_close")
            MsgManager.Broadcast("window_" + action + ":end", hash);
        MsgManager.Broadcast(transform.name + ":" + action + ":end", action_param);
    }

    #region param
    public void AddParam(Hashtable param, object key, object val)
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("AddParam ERROR! Do not have action.");
            return;
        }

        string action = (string)param[ACTION_SYSTEM];

        // Same precondition as RenderBase: action_execute must have created the table for this
        // action.
        AddParam(action, key, val);
    }

    private void AddParam(string action, object key, object val)
    {
        Hashtable param = m_action_params[action];
        if (param.Contains(key))
            param.Remove(key);
        param.Add(key, val);
    }

    public void SetParam(Hashtable param)
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("ClearParam ERROR! Do not have action.");
            return;
        }

        string action = (string)param[ACTION_SYSTEM];
        // Replaces the whole per-action table, including its "action_param" entry, so the next
        // render sends this Hashtable itself.
        m_action_params[action] = param;
    }

    public void ClearParam(Hashtable param)
    {
        if (!param.Contains(ACTION_SYSTEM))
        {
            Debuger.LogError("ClearParam ERROR! Do not have action.");
            return;
        }

        string action = (string)param[ACTION_SYSTEM];
        // Clearing also drops the "action_param" entry.
        m_action_params[action].Clear();
    }
	#endregion
}
