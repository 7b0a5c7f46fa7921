/*
 * Turns a drag on a widget into the action "action_drag_" plus the object name, broadcast through
 * MsgManager for the containing window or scene. It walks up the parents as the click handler
 * does, merging FormParam values from Form ancestors into a table that also carries the transform
 * and the drag delta. The walk stops at the first name with the window or scene suffix. There is
 * no Lua callback, path logging or bracket stripping here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnDragHandle : MonoBehaviour
{
    void OnDrag(Vector2 delta)
    {
        HandleDrag(delta);
    }

    private void HandleDrag(Vector2 delta)
    {
        Hashtable param = new Hashtable();
        param.Add("button", transform);
        // This event's movement, passed on unchanged.
        param.Add("delta", delta);
        GameObject uiwindow = null;
        Transform parent = transform;
        string form_name = string.Empty;
        while (parent != null)
        {
            if (parent.GetComponent<Form>() != null)
            {
                List<FormParam> forms = new List<FormParam>();
                Util.GetAllWidget<FormParam>(parent, ref forms);
                for (int i = 0 ; i < forms.Count ; ++i)
                {
                    // Duplicate keys are logged and overwritten, so a higher Form overrides a
                    // lower one.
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
        // Without a window or scene root the drag is dropped.
        if (uiwindow == null)
        {
            Debuger.LogError("uiwindow not exist!");
            return;
        }
        string func = MsgHelper.Action(form_name, @"action_drag_" + transform.name);
        MsgManager.Broadcast(func, param);
    }

}
