/*
 * Shows the maintenance window. Opening plays the tween, sets the localized title and tab label,
 * chooses a tab by the MaintainInfo status and writes the maintenance text into that tab. For the
 * alert status the OK button opens the app URL; for any other status it broadcasts close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaintainView : WindowBaseView
{
    private UIPlayTween play_tween;
    private TabGroupGameobject m_tab_group;
    private MaintainInfo m_maintain;

    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare("maintian_tab_root", "must_update_tab", "recommend_update_tab", "normal_tab",
            "updating_desc", "recommend_desc", "normal_desc");
        play_tween = m_trans.GetComponent<UIPlayTween>();
        m_tab_group = m_ui_container["maintian_tab_root"].transform.GetComponent<TabGroupGameobject>();
        window_depth = Const.LAYER_BASIC + 100;
	}

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans,true);
        if (play_tween != null) {
            play_tween.Play(true);
        }
        m_maintain = (MaintainInfo)map["maintain"];

        //字符串更换
        m_ui_container["title_lb"].text = 
            MaintainModel.GetMaintainLabelById("16022");
        m_ui_container["normal_tab"]["Label"].text = 
            MaintainModel.GetMaintainLabelById("16023");

        // Must-update selects must_update_tab, mild selects recommend_update_tab, and alert and
        // unknown select normal_tab. Any other status leaves the tab and texts as they were.
        switch (m_maintain.m_status)
        {
            case Const.MAINTAIN_MUST_UPDATE:
                m_tab_group.SetTab(m_ui_container["must_update_tab"].transform);
                m_ui_container["updating_desc"].text = m_maintain.m_maintain_info;
                break;
            case Const.MAINTAIN_MILD_UPDATE:
                m_tab_group.SetTab(m_ui_container["recommend_update_tab"].transform);
                m_ui_container["recommend_desc"].text = m_maintain.m_maintain_info;
                break;
            case Const.MAINTAIN_ALERT_UPDATE:
            case Const.MAINTAIN_UNKNOWN:
                m_tab_group.SetTab(m_ui_container["normal_tab"].transform);
                m_ui_container["normal_desc"].text = m_maintain.m_maintain_info;
                break;
        }
        yield break;
    }

    /// <summary>
    /// Plays the tween in reverse when there is one; otherwise the window is hidden directly.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        if (play_tween != null) {
            play_tween.Play(false);
        }
        else {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

    void view_ok_btn(Hashtable map)
    {
        // With the alert status the window stays open, and the link opens only when it is not
        // empty.
        if (m_maintain.m_status == Const.MAINTAIN_ALERT_UPDATE) { //点击按钮跳转到指定页面
            if (!String.IsNullOrEmpty(m_maintain.m_app_url)) {
                Application.OpenURL(m_maintain.m_app_url);
            }
        }
        else {
            MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_close"), null);
        }
    }
}
