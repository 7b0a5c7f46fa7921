/*
 * Sends press and release of a widget to its containing window or scene as the action
 * "action_press_" plus the object name. HandlePress walks up from the object like the click
 * handler. It builds a slash path for logging, merges FormParam values from Form ancestors and
 * stops at the first name ending in the window or scene suffix. A root with ViewBaseLua gets the
 * static PressAction with the press state. Any other root gets a MsgManager broadcast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class OnPressHandle : MonoBehaviour
{
    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            HandlePress(isPressed);
        }
    }
    /// <summary>
    /// Shared by all instances; receives the action name, the transform and true for press or false
    /// for release.
    /// </summary>
    private static Action<string, Transform, bool> PressAction = null;
    /// <summary>
    /// Its own static buffer, separate from the click handler's, and cleared on each call.
    /// </summary>
    private static System.Text.StringBuilder m_trans_path_name = new System.Text.StringBuilder();
    public static void SetPressCallback(Action<string, Transform, bool> func)
    {
        PressAction = func;
    }

    void HandlePress(bool isPressed)
    {        
        Hashtable param = new Hashtable();

        m_trans_path_name.Remove(0, m_trans_path_name.Length);

        param.Add("button", transform);
        GameObject uiwindow = null;
        Transform parent = transform;
        string form_name = string.Empty;

        // Prepends one name per step: object O under P under root R gives R/P/O.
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
        if (uiwindow == null)
        {
            Debuger.LogError("uiwindow not exist!");
            return;
        }
        // Logged under the same click_button tag as clicks.
        if (Const.INIT_REQUEST_OVER)
        {
            LogManager.CBLog(CB_LOG_TYPE.OTHER, "click_button:" + m_trans_path_name.ToString());
            BuglyAgent.PrintLog(LogSeverity.LogWarning, "click_button:{0}", m_trans_path_name.ToString());
        }


        if (parent.GetComponent<ViewBaseLua>() != null)
        {
            string func = MsgHelper.Action(form_name, @"action_press_" + transform.name);
            // Bracketed segments are stripped, so slot[1] and slot[2] share one handler name.
            func = Regex.Replace(func, @"\[[^\]]*\]", "");
            if (PressAction != null)
                PressAction(func, transform, isPressed);
        }
        else
        {
            // The same action name is broadcast for both press and release.
            string func = MsgHelper.Action(form_name, @"action_press_" + transform.name);
            MsgManager.Broadcast(func, param);
        }
    }


}
