/*
 * Controller for a debug window. Most actions handle a button message and hand the parameters to
 * the view through RenderView, which shows tabs, toggles log types or filters logs. Other buttons
 * change the quick-login config, open the command window or broadcast a system reload. Reloading
 * with a UID checks the typed text before it replaces the stored quick-login key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugCtl : WindowBaseCtl
{
    public DebugCtl()
    {

    }

    public static void Init()
    {
        
    }

    /// <summary>
    /// Runs only the base initialisation.
    /// </summary>
    private IEnumerator action_init(Hashtable hash_param)
    {
        //初始化界面
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        //操作，操作肯定会影响到界面，我们要在界面渲染前处理好数据
        yield return StartCoroutine(base.action_open(hash_param));
        //渲染界面，这里应该写死调用“RenderView(hash_param);”
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    /// <summary>
    /// Broadcasts this window's close action with an empty table, where action_close_btn passes
    /// null.
    /// </summary>
    IEnumerator action_left_close_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), param);
        yield break;
    }

    public IEnumerator action_basic_info_group_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_log_group_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_refresh(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    //在指定类型被点击的时候切换确认和非确认状态
    public IEnumerator action__d_type_item(Hashtable hash_param)
    {
        // Puts the clicked transform under "button" so that view__d_type_item can find which type
        // toggle was pressed.
        AddParam(hash_param, "button", (Transform)hash_param["button"]);
        RenderView(hash_param);
        yield break;
    }

    //根据条件查看日志
    public IEnumerator action_filter_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_cmd_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("CMD", "action_open"),null);
        yield break;
    }

    /// <summary>
    /// Turns quick login off and resets its key to 0; no reload is sent.
    /// </summary>
    public IEnumerator action_clear_uid_btn(Hashtable hash_param)
    {
        ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(false));
        ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(0));
        yield break;
    }

    /// <summary>
    /// Replaces the account first so that the reload broadcast afterwards starts with the new one.
    /// </summary>
    public IEnumerator action_new_account_btn(Hashtable hash_param)
    {
        AccountUtil.ReplaceAccount();
        MsgManager.Broadcast(MsgHelper.Action("system", "reload"), null);
        yield break;
    }

    /// <summary>
    /// Accepts only positive integer text. If the stored key is 1000, entering "1234" enables quick
    /// login, stores 1234 and reloads. Entering "1000", "abc", "0" or "-5" opens the Error window
    /// with a message instead.
    /// </summary>
    public IEnumerator action_reload_with_uid_btn(Hashtable hash_param)
    {
        string login_uid_desc = (string)hash_param["login_uid_desc"];
        int uid = 0;
        Hashtable param = new Hashtable();
        if (int.TryParse(login_uid_desc, out uid) && uid > 0)
        {
            if (uid != ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY))
            {
                ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(true));
                ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(uid));
                MsgManager.Broadcast(MsgHelper.Action("system", "reload"), null);
            }
            else
            {
                param.Add("content", "UID没有发生变化");
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
            }
        }
        else
        {
            param.Add("content", "输入的UID格式不正确(全数字并且大于0，不做其他验证)。");
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
        }
        
        yield break;
    }
}
