/*
 * Turns the OnClick and OnPress messages sent to a widget into an action for the window or scene
 * that contains it. HandleClick walks up the transform chain from the widget. On the way it builds
 * a slash-separated path for logging and merges FormParam values from Form ancestors. It stops at
 * the first name ending in the window or scene suffix. Reward buttons open the reward dialog
 * instead. Other buttons send "action_" plus the object name either to the static ClickCallback,
 * when that root has ViewBaseLua, or to MsgManager.Broadcast with the gathered table.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;

public class OnClickHandle : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and set through SetClickCallback; it receives the action name, the
    /// clicked transform and that instance's delay.
    /// </summary>
    private static Action<string, Transform, float> ClickCallback = null;
    /// <summary>
    /// Static and reused, so its content is valid only until the next HandleClick clears it.
    /// </summary>
    private static System.Text.StringBuilder m_trans_path_name = new System.Text.StringBuilder();
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }
    /// <summary>
    /// Picks which message runs HandleClick; OnMouseOver, OnMouseOut and OnDoubleClick have no
    /// handler in this class, so they never fire it.
    /// </summary>
    public Trigger trigger;

    
    private Action ClickPreAction;
    /// <summary>
    /// Passed to ClickCallback only; the Broadcast path does not use it.
    /// </summary>
    public float delay = 0.14f;
    [LuaInterface.NoToLuaAttribute]
    public void SetClickPreAction(Action func)
    {
        ClickPreAction = func;
    }

    public static void SetClickCallback(Action<string, Transform, float> func)
    {
        ClickCallback = func;
    }



    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            HandleClick();
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            // && binds tighter than ||, so this fires on press with trigger OnPress, or on release
            // with trigger OnRelease.
            if (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease)
            {
                HandleClick();
            }
        }
    }

    private void HandleClick()
    {
        Hashtable param = new Hashtable();

        m_trans_path_name.Remove(0, m_trans_path_name.Length);

        param.Add("button", transform);
        GameObject uiwindow = null;
        Transform parent = transform;
        string form_name = string.Empty;

        // Each step prepends the current name: object B under P under root R gives B, then P/B,
        // then R/P/B.
        while (parent != null)
        {
            if (m_trans_path_name.Length == 0)
            {
                m_trans_path_name.Insert(0, parent.name);
            }
            else
            {
                m_trans_path_name.Insert(0, parent.name + @"/");
            }

            // Every Form met on the way up adds its FormParam pairs; a key already present is
            // logged and replaced, so a higher Form overrides a lower one.
            if (parent.GetComponent<Form>() != null)
            {
                List<FormParam> forms = new List<FormParam>();
                Util.GetAllWidget<FormParam>(parent, ref forms);
                for (int i = 0; i < forms.Count; ++i)
                {
                    if (param.Contains(forms[i].ParamKey()))
                    {
                        Debuger.LogError("[FormParam exist].");
                        param.Remove(forms[i].ParamKey());
                    }
                    Debuger.LogWarning(forms[i].ParamKey() + ", " + forms[i].ParamValue());
                    param.Add(forms[i].ParamKey(), forms[i].ParamValue());
                }
            }
            // The object itself is tested first. Every occurrence of the suffix is removed to get
            // the form name. After the break, parent still points at this root for the ViewBaseLua
            // check below.
            if (parent.name.EndsWith(WindowManager.WINDOW_END))
            {
                uiwindow = parent.gameObject;
                form_name = uiwindow.name.Replace(WindowManager.WINDOW_END, string.Empty);
                break;
            }
            else if (parent.name.EndsWith(SceneManager.SCENE_END))
            {
                uiwindow = parent.gameObject;
                form_name = uiwindow.name.Replace(SceneManager.SCENE_END, string.Empty);
                break;
            }
            parent = parent.parent;
        }
        // No such root anywhere up to the top: nothing is dispatched.
        if (uiwindow == null)
        {
            Debuger.LogError("uiwindow not exist!");
            return;
        }
        // Path logging only starts once Const.INIT_REQUEST_OVER is set.
        if (Const.INIT_REQUEST_OVER)
        {
            LogManager.CBLog(CB_LOG_TYPE.OTHER, "click_button:" + m_trans_path_name.ToString());
            BuglyAgent.PrintLog(LogSeverity.LogWarning, "click_button:{0}", m_trans_path_name.ToString());
        }
        #region 兑换界面
        // A RewardForm on the button itself replaces the normal action: the reward dialog gets the
        // button and its reward, and neither ClickPreAction nor the form action runs.
        RewardForm rewardForm = transform.GetComponent<RewardForm>();
        if (rewardForm != null)
        {
            Hashtable table = new Hashtable();
            table.Add("trans", transform);
            table.Add("reward", rewardForm.m_reward);
            MsgManager.Broadcast(MsgHelper.Action("RewardDialog", "action_open"), table);
            return;
        }
        #endregion

        if (parent.GetComponent<ViewBaseLua>() != null)
        {
            if (ClickPreAction != null)
                ClickPreAction();
            string func = MsgHelper.Action(form_name, @"action_" + transform.name);
            // Removes every bracketed segment, so names such as item[3] and item[4] reach the same
            // handler name.
            func = Regex.Replace(func,@"\[[^\]]*\]", "");
            if (ClickCallback != null)
                ClickCallback(func, transform, delay);
        }
        else
        {
            if (ClickPreAction != null)
                ClickPreAction();
            string func = MsgHelper.Action(form_name, @"action_" + transform.name);
            // The handler gets the table holding "button" plus the FormParam keys.
            MsgManager.Broadcast(func, param);
        }
    }
}
