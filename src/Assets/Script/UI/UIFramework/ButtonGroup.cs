/*
 * Keeps a list of button transforms and marks the one matching a click as selected by switching
 * named child objects under each button. Buttons are registered with AddButtonInGroup, or by
 * filling button_list directly. A ClickOnObject or ClickObjectLabel overload then visits every
 * button: the one whose name matches gets its selected look, and each of the others gets its
 * unselected look. ResetButton returns all of them to unselected. The last transform passed in is
 * remembered and returned by LastClickObj.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonGroup
{
    /// <summary>
    /// Every entry is visited on each click, so list order does not affect selection. Entries are
    /// read by name without a null check, so each entry must be non-null when a click method runs.
    /// </summary>
    public List<Transform> button_list = new List<Transform>();
    /// <summary>
    /// Set by the Transform click overloads to whatever was passed, even when no listed button
    /// matches it; cleared by ResetButton.
    /// </summary>
    Transform last_click_trans;
    Color m_select_color = UiUtil.GetEnumColor(LabelColor.LightYellow);
    Color m_unselect_color = UiUtil.GetEnumColor(LabelColor.LightYellow_2);
    private LabelStyle m_select_style = LabelStyle.LightYellow26BOutline;
    private LabelStyle m_unselect_style = LabelStyle.Yellow26BOutline;

    public ButtonGroup()
    {

    }

    /// <summary>
    /// Replaces the default colors held in the two color fields.
    /// </summary>
    public void InitGroup(Color select_color, Color unselect_color)
    {
        m_select_color = select_color;
        m_unselect_color = unselect_color;
    }
    public void InitGroup()
    {

    }

    /// <summary>
    /// A null button is logged and skipped, so this method never adds null to button_list.
    /// Duplicates are not checked, so the same button can be added twice.
    /// </summary>
    public void AddButtonInGroup(Transform button)
    {
        if (button == null)
        {
            Debug.LogWarning("Add Button group null.");
            return;
        }
        button_list.Add(button);
    }

    public Transform LastClickObj()
    {
        return last_click_trans;
    }
    
    /// <summary>
    /// Returns false only for null input. Any other transform returns true even when no listed name
    /// matches it, and in that case every button ends up unselected.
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

            // Buttons are compared by name, not by reference, so another transform with the same
            // name as a listed button also selects that button. If two listed buttons share a
            // name, both show as selected.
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
    /// Leaves the buttons in the same state as a click that matches nothing, and also forgets the
    /// remembered last click.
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

    /// <summary>
    /// go must be non-null, because its transform is read before the Transform overload checks for
    /// null.
    /// </summary>
    public bool ClickOnObject(GameObject go)
    {
        return ClickOnObject(go.transform);
    }

    /// <summary>
    /// Finds the first listed button with this name and passes it on. Unlike the Transform
    /// overload, it returns false and changes nothing when no button has the name.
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

    /// <summary>
    /// Runs the same selection pass as ClickOnObject, and also switches the select_lb and
    /// unselect_lb children, so the label changes together with the background.
    /// </summary>
    public bool ClickObjectLabel(Transform cur_click_tran)
    {
        if (cur_click_tran == null)
        {
            return false;
        }

        last_click_trans = cur_click_tran;
        for (int ii = 0; ii < button_list.Count; ii++)
        {
            if (cur_click_tran.name == button_list[ii].name)
            {
                Util.SetActive(Util.GetTrans(button_list[ii], "tab_selected_bg"), true);
                Util.SetActive(Util.GetTrans(button_list[ii], "tab_unselect_bg"), false);
                Util.SetActive(Util.GetTrans(button_list[ii], "select_lb"), true);
                Util.SetActive(Util.GetTrans(button_list[ii], "unselect_lb"), false);
            }
            else
            {
                Util.SetActive(Util.GetTrans(button_list[ii], "tab_selected_bg"), false);
                Util.SetActive(Util.GetTrans(button_list[ii], "tab_unselect_bg"), true);
                Util.SetActive(Util.GetTrans(button_list[ii], "select_lb"), false);
                Util.SetActive(Util.GetTrans(button_list[ii], "unselect_lb"), true);
            }
        }
        return true;
    }

    public bool ClickObjectLabel(GameObject go)
    {
        return ClickObjectLabel(go.transform);
    }

    /// <summary>
    /// Example: with buttons "tab1" and "tab2", ClickObjectLabel("tab2") calls the Transform
    /// overload on tab2. That shows tab2's selected background and label and switches tab1 to its
    /// unselected ones.
    /// </summary>
    public bool ClickObjectLabel(string name)
    {
        for (int ii = 0; ii < button_list.Count; ii++)
        {
            if (button_list[ii].name == name)
            {
                return ClickObjectLabel(button_list[ii]);
            }
        }
        return false;
    }
}
