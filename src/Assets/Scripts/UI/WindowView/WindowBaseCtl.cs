/*
 * Default controller for a window: it derives the plugin name from the class name, logs window
 * openings, forwards the "top" flag to the view, and renders view_init, view_uninit and the advert
 * refresh.
 */
using System;
using System.Collections;
using UnityEngine;

public class WindowBaseCtl : BaseController
{
    #region action

    public string m_cur_plugin;

    public override IEnumerator action_init(Hashtable map)
    {
        // Example: AccountLoginCtl gives "AccountLogin". Replace removes every occurrence of
        // "Ctl", not just the suffix.
        m_cur_plugin = this.GetType().ToString().Replace("Ctl", string.Empty);
        RenderView(map);

        // Yielding a plain value makes Unity resume the coroutine on the next frame.
        yield return false;
    }

    public override IEnumerator action_uninit(Hashtable map)
    {
        Debuger.LogWarning(transform.name + " action_uninit.");
        RenderView(map);
        yield break;
    }

    public override IEnumerator action_open(Hashtable map)
    {
        LogManager.CBLog(CB_LOG_TYPE.OTHER, "window_open:" + m_cur_plugin,null,false,false);
        BuglyAgent.PrintLog(LogSeverity.LogWarning, "window_open:{0}", m_cur_plugin);
        if (map.Contains("top"))
        {
            // Put into the per-action table so WindowBaseView.view_open can read it; this method
            // itself sends no render.
            AddParam(map, "top", (bool)map["top"]);
        }

        yield return new WaitForEndOfFrame();
    }

    private IEnumerator action_gem_btn(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        yield return false;
    }

    protected IEnumerator action_adv_click_btn(Hashtable map)
    {
        yield break;
    }

    protected IEnumerator action__d_adv_item(Hashtable map)
    {
        yield break;
    }

    protected IEnumerator action_refresh_adv_window(Hashtable map)
    {
        // Passes the plugin name to view_refresh_adv_window, which reopens that plugin.
        AddParam(map, "cur_plugin", m_cur_plugin);
        RenderView(map);
        yield break;
    }

    #endregion
}
