/*
 * Relays animation events to one static callback shared by every instance: TriggerEvent finds the
 * enclosing window or scene by a name suffix, builds its anim-event message name, and passes it
 * with the animator controller name and event id to whatever SetAnimCallback registered.
 */
using System;
using AssetBundles;
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using Debuger = SimpleFramework.Debuger;

/// <summary>
/// 调用LUA函数
/// </summary>
public class LYAnimatorEvent : MonoBehaviour
{
    /// <summary>
    /// Each SetAnimCallback call replaces it; while it is null, TriggerEvent does nothing after its
    /// lookup.
    /// </summary>
    private static Action<string, string, string> AnimAction = null;

    public static void SetAnimCallback(Action<string, string, string> func)
    {
        AnimAction = func;
    }

    private Animator animator;
    public void TriggerEvent(string event_id)
    {
        Hashtable hash = new Hashtable();
        hash.Add("button", transform);
        Transform parent = transform;
        string name = string.Empty;
        // Checks this object first, then its ancestors; Replace strips every occurrence of the
        // matched suffix. With no match parent ends null and the event is dropped with an error.
        while (parent != null)
        {
            if (parent.name.EndsWith(WindowManager.WINDOW_END))
            {
                name = parent.name.Replace(WindowManager.WINDOW_END, string.Empty);
                break;
            }
            else if (parent.name.EndsWith(SceneManager.SCENE_END))
            {
                name = parent.name.Replace(SceneManager.SCENE_END, string.Empty);
                break;
            }
            parent = parent.parent;
        }
        if (parent == null)
        {
            Debuger.LogError("uiwindow not exist!");
            return;
        }

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        string msg = MsgHelper.Action(name, "action_anim_event");
        // Removes bracketed segments with their brackets, e.g. "a[1]:b" becomes "a:b".
        msg = Regex.Replace(msg, @"\[[^\]]*\]", string.Empty);
        if (AnimAction != null)
        {
            // Needs an Animator with a controller on this same object.
            AnimAction(msg, animator.runtimeAnimatorController.name.ToLower().Trim(), event_id);
        }
    }
}
