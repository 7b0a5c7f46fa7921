/*
 * Forwards press and click messages to whichever of several 2D colliders contains the latest touch
 * point, so irregular hit areas can each act as a button. Each matching collider's parent object
 * receives the message. For an object named totem_inlay_bg, Awake also collects UIButtonColor
 * components on the pos_icon and quality_icon siblings, and these get the same press and release.
 * effect_trans remembers the last pressed parent so the release reaches it.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnClickPolyHandle : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector; each collider's parent is what receives the forwarded messages.
    /// </summary>
    public Collider2D[] pc2ds;
    /// <summary>
    /// Per collider, slot 0 holds the pos_icon tint and slot 1 the quality_icon tint; a slot stays
    /// null when that child is missing. Filled only in Awake for totem_inlay_bg.
    /// </summary>
    Dictionary<Collider2D, UIButtonColor[]> buttons = new Dictionary<Collider2D, UIButtonColor[]>();

    void Awake()
    {
        if (transform.name == "totem_inlay_bg")
        {
            for (int i = 0; i < pc2ds.Length; ++i )
            {
                UIButtonColor[] ubtnColors = new UIButtonColor[2];
                buttons.Add(pc2ds[i], ubtnColors);

                Transform pos_icon = pc2ds[i].transform.parent.Find("pos_icon");
                if (pos_icon != null)
                {
                    if (pos_icon.GetComponent<UIButtonColor>() == null)
                    {
                        // Added when missing so the icon can show the pressed tint as well.
                        pos_icon.gameObject.AddComponent<UIButtonColor>();
                    }
                    ubtnColors[0] = pos_icon.GetComponent<UIButtonColor>();
                }

                Transform quality_icon = pc2ds[i].transform.parent.Find("quality_icon");
                if (quality_icon != null)
                {
                    if (quality_icon.GetComponent<UIButtonColor>() == null)
                    {
                        quality_icon.gameObject.AddComponent<UIButtonColor>();
                    }
                    ubtnColors[1] = quality_icon.GetComponent<UIButtonColor>();
                }
            }
        }
    }

    void OnPress(bool isPressed)
    {
        HandlePress(isPressed);
    }

    void OnClick()
    {
        HandleClick();
    }


    void HandlePress(bool isPressed = false)
    {
        if (isPressed)
        {
            // Every overlapping collider gets the press, not just the first; effect_trans ends up
            // at the last match in array order.
            for (int i = 0; i < pc2ds.Length; ++i)
            {
                var pc2d = pc2ds[i];
                if (pc2d.OverlapPoint(UICamera.lastWorldPosition))
                {
                    pc2d.transform.parent.gameObject.SendMessage(@"OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
                    effect_trans = pc2d.transform.parent;

                    var tmpBtnArray = buttons.ContainsKey(pc2d) ? buttons[pc2d] : null;
                    if (tmpBtnArray != null)
                    {
                        for (int j = 0; j < tmpBtnArray.Length; ++j)
                        {
                            if (tmpBtnArray[j] != null)
                            {
                                tmpBtnArray[j].SendMessage(@"OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Release is sent to every stored tint, whichever collider was pressed.
            var values = buttons.Values;
            foreach (var btnArr in values)
            {
                for (int i = 0; i < btnArr.Length; ++i )
                {
                    if (btnArr[i] != null)
                    {
                        btnArr[i].SendMessage(@"OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            // Only the last pressed parent gets the release, and it is then forgotten, so a second
            // release sends nothing to it.
            if (effect_trans != null)
            {
                effect_trans.gameObject.SendMessage(@"OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
                effect_trans = null;
            }
        }
    }
    void HandleClick()
    {
        for (int i = 0; i < pc2ds.Length; ++i)
        {
            var pc2d = pc2ds[i];
            // Same hit test as the press, using the position of the latest touch event.
            if (pc2d.OverlapPoint(UICamera.lastWorldPosition))
            {
                pc2d.transform.parent.gameObject.SendMessage(@"OnClick", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }


    /// <summary>
    /// Set on press and cleared on release.
    /// </summary>
    Transform effect_trans = null;
}
