/*
 * Component form of the button group that lives on a GameObject; it has no add method, so
 * button_list is filled in the inspector or by other code. A ClickOnObject overload shows the
 * matching button's tab_selected_bg child and hides its tab_unselect_bg child, doing the reverse
 * for every other listed button. ResetButton sets every button to unselected and forgets the last
 * click. Buttons are matched by transform name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonGroupGameobject : MonoBehaviour
{
    public List<Transform> button_list = new List<Transform>();
    Transform last_click_trans;
    Color m_select_color = UiUtil.GetEnumColor(LabelColor.LightYellow);
    Color m_unselect_color = UiUtil.GetEnumColor(LabelColor.LightYellow_2);

    public ButtonGroupGameobject()
    {

    }

    public void InitGroup(Color select_color, Color unselect_color)
    {
        
    }
    public void InitGroup()
    {

    }


    /// <summary>
    /// Returns true for any non-null transform, even one that matches no listed button, which
    /// leaves every button unselected. A different transform with the same name as a listed button
    /// also selects it.
    /// </summary>
    public bool ClickOnObject(Transform cur_click_tran)
    {
        if (cur_click_tran == null)
        {
            return false;
        }

        UILabel cur_lb = null;
        last_click_trans = cur_click_tran;
        for (int ii = 0; ii < button_list.Count; ii++)
        {
            cur_lb = Util.GetOneWidget<UILabel>(button_list[ii]);

            if (cur_click_tran.name == button_list[ii].name)
            {
                Util.SetActive(Util.GetTrans(button_list[ii], "tab_selected_bg"), true);
                Util.SetActive(Util.GetTrans(button_list[ii], "tab_unselect_bg"), false);
            }
            else
            {
                Util.SetActive(Util.GetTrans(button_list[ii], "tab_selected_bg"), false);
                Util.SetActive(Util.GetTrans(button_list[ii], "tab_unselect_bg"), true);
            }
        }
        return true;
    }

    /// <summary>
    /// Gives every listed button its unselected look and clears last_click_trans, so no click is
    /// remembered afterwards.
    /// </summary>
    public void ResetButton()
    {
        UILabel cur_lb = null;
        for (int ii = 0; ii < button_list.Count; ii++)
        {
            cur_lb = Util.GetOneWidget<UILabel>(button_list[ii]);
            Util.SetActive(Util.GetTrans(button_list[ii], "tab_selected_bg"), false);
            Util.SetActive(Util.GetTrans(button_list[ii], "tab_unselect_bg"), true);
        }
        last_click_trans = null;
    }

    public bool ClickOnObject(GameObject go)
    {
        return ClickOnObject(go.transform);
    }

    /// <summary>
    /// Picks the first listed button with this name; returns false without changing any state when
    /// no listed button has it.
    /// </summary>
    public bool ClickOnObject(string name)
    {
        for (int ii = 0; ii < button_list.Count; ii++)
        {
            if (button_list[ii].name == name)
            {
                return ClickOnObject(button_list[ii]);
            }
        }
        return false;
    }
}
