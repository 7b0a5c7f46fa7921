/*
 * Relays string-named animation events from this object to the PopWindowAnimator on its parent,
 * and removes itself at Start when the parent or that component is missing.
 */
using UnityEngine;

public class PopWindowAnimatorEvent : MonoBehaviour
{
    private PopWindowAnimator controller;
    /// <summary>
    /// Set at the end of Start even when the component removes itself; any event before Start is
    /// logged and ignored.
    /// </summary>
    private bool init = false;

    void Start()
    {
        if (transform.parent != null)
        {
            controller = transform.parent.GetComponent<PopWindowAnimator>();
            if (controller == null)
            {
                TelnoNex.BuglyLog("PopWindowAnimatorEvent can't find PopWindowAnimator");
                Destroy(this);
            }
        }
        else
        {
            TelnoNex.BuglyLog("PopWindowAnimatorEvent can't find parent");
            Destroy(this);
        }
        init = true;
    }

    public void AnimationEvent(string name)
    {
        if (!init)
        {
            Debug.LogError("animation event init false!");
            return;
        }

        // These checks only write to the crash log; the call below runs either way.
        if (controller == null)
        {
            TelnoNex.BuglyLog("animation controller is null"+ name+"init = "+init.ToString());
        }
        else if (name == null)
        {
            TelnoNex.BuglyLog("animation name is null" + transform.parent.name);
        }

        controller.AnimationEvent(name);
    }
}
