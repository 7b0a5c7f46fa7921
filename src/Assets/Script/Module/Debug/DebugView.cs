/*
 * View for the debug window, with a basic-info tab showing account, password and build time and a
 * log tab. On first use, the log tab creates two type toggles that are spaced ITEM_WIDTH apart,
 * and it keeps one show flag per log type. FillContent parses LogManager's whole log with
 * LOG_REGEX. It keeps entries whose type is checked and whose message contains the keyword,
 * ignoring case. The text is rebuilt whenever a type is toggled, the keyword is applied or a
 * refresh arrives while the window is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class DebugView : WindowBaseView
{
    //每个类型的宽度
    private static readonly int ITEM_WIDTH = 120;
    private static readonly string TYPE_ITEM_LIST_ROOT = "type_item_list_root";
    private static readonly string TYPE_ITEM = "type_item";
    private static readonly string TYPE_ITEM_LB = "type_item_lb";
    private static readonly string LOG_CONTENT_SCROLL_VIEW = "log_content_scroll_view";
    private static readonly string LOG_CONTENT_LB = "log_content_lb";
    private static readonly string CHECKED_STATUS = "checked_status";
    private static readonly string UNCHECKED_STATUS = "unchecked_status";
    private static readonly string KEYWORD_INPUT = "keyword_input";
    private static readonly string KEYWORD_LB = "keyword_lb";

    /// <summary>
    /// These names are passed to Prepare in view_init.
    /// </summary>
    private static string[] needAddWidgetObj = new string[] { TYPE_ITEM_LIST_ROOT, 
        TYPE_ITEM, LOG_CONTENT_SCROLL_VIEW, LOG_CONTENT_LB, 
        KEYWORD_INPUT, KEYWORD_LB};
    
    //日志类型初始化完成
    private bool m_type_list_init = false;
    //每种类型是否需要显示
    private bool[] m_type_check_status = new bool[2];
    //类型list
    private ObjInstantian m_type_list = new ObjInstantian();
    //日志显示
    private CameraView m_log_content_view = new CameraView();
    /// <summary>
    /// Reused buffer that FillContent empties on each call.
    /// </summary>
    private StringBuilder m_content = new StringBuilder();
    /// <summary>
    /// An empty string means no keyword filter.
    /// </summary>
    private string m_keyword = string.Empty;
    private ButtonGroup m_type_btn_group = new ButtonGroup();
    private TabGroup m_item_list_tab_group = new TabGroup();
    
    public DebugView()
    {
    }

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_type_list.Init(m_ui_container[TYPE_ITEM_LIST_ROOT].transform, 0, 0, 1,false);
        m_log_content_view.Init(m_ui_container[LOG_CONTENT_SCROLL_VIEW].transform, CameraView.ScrollDirection.Vertical);
        
        //默认全选
        for(int i = 0;i<m_type_check_status.Length;++i)
        {
            m_type_check_status[i] = true;
        }

        // The two group buttons share one selection state, both colours white.
        m_type_btn_group.InitGroup(UiUtil.StaticColor.White, UiUtil.StaticColor.White);
        //basic_info_group_btn
        m_type_btn_group.AddButtonInGroup(m_ui_container["basic_info_group_btn"].transform);
        //log_group_btn
        m_type_btn_group.AddButtonInGroup(m_ui_container["log_group_btn"].transform);

        //log_tab
        m_item_list_tab_group.AddTab(m_ui_container["log_tab"].transform);
        //basic_info_tab
        m_item_list_tab_group.AddTab(m_ui_container["basic_info_tab"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        // Asks the controller to show the basic-info tab first whenever the window opens.
        m_ui_container[m_trans].active = true;
        MsgManager.Broadcast(MsgHelper.Action("Debug", "action_basic_info_group_btn"), null);
        m_ui_container["frame_root"]["frame_front_bg_root"].icon = "1001-32";
        yield break;
    }

    public void view_basic_info_group_btn(Hashtable hash_param)
    {
        m_item_list_tab_group.SetTab(m_ui_container["basic_info_tab"].transform);
        m_type_btn_group.ClickOnObject(m_ui_container["basic_info_group_btn"].transform);

        //ly_account_desc
        m_ui_container["ly_account_desc"].text = AccountUtil.AccountEmail;
        //ly_password_desc
        m_ui_container["ly_password_desc"].text = AccountUtil.AccountPassword;
        //build_time_desc
        m_ui_container["build_time_desc"].text = Util.SecToYMDHMS(Const.BUILD_VERSION_TIME);
    }

    public void view_log_group_btn(Hashtable hash_param)
    {
        m_item_list_tab_group.SetTab(m_ui_container["log_tab"].transform);
        m_type_btn_group.ClickOnObject(m_ui_container["log_group_btn"].transform);

        // The items are created once. Each name carries its index through Util.AddParam so that
        // view__d_type_item can read it back with Util.GetParamList.
        if (!m_type_list_init)
        {
            List<Transform> item_list = new List<Transform>();
            m_type_list.Instantiate(2, ref item_list, true);
            for (int i = 0; i < 2; ++i)
            {
                item_list[i].name = Util.AddParam(i) + TYPE_ITEM;
                m_ui_container[item_list[i]][TYPE_ITEM_LB].text = ((LOG_TYPE)i).ToString();
                item_list[i].transform.localPosition = new Vector3((float)(ITEM_WIDTH * i), 0f, 0f);
            }
            m_type_list_init = true;
        }

        // Brings the checked and unchecked markers in line with the flags each time the log tab is
        // shown.
        for (int i = 0; i < 2; ++i)
        {
            m_ui_container[Util.AddParam(i) + TYPE_ITEM][CHECKED_STATUS].active = m_type_check_status[i];
            m_ui_container[Util.AddParam(i) + TYPE_ITEM][UNCHECKED_STATUS].active = !m_type_check_status[i];
        }
        FillContent();
        m_log_content_view.UpdateView(false, false, true);  //更新滚动区域边界
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        m_ui_container[m_trans].active = false;
        yield break;
    }

    public IEnumerator view_refresh(Hashtable hash_param)
    {
        // Rebuilds the text only while the window is active.
        if (m_ui_container[m_trans].active)
        {
            FillContent();
        }
        yield break;
    }
    //点击了某种类型的item
    public IEnumerator view__d_type_item(Hashtable hash_param)
    {
        // Reads the index from the button name, flips that type's flag and swaps its two markers.
        Transform button = (Transform)hash_param["button"];
        int index = int.Parse(Util.GetParamList(button.name)[0]);
        m_type_check_status[index] = !m_type_check_status[index];
        m_ui_container[button][CHECKED_STATUS].active = m_type_check_status[index];
        m_ui_container[button][UNCHECKED_STATUS].active = !m_type_check_status[index];
        FillContent();
        yield break;
    }

    public void FillContent()
    {
        m_content.Remove(0, m_content.Length);
        string all_log = LogManager.Instance.GetAllLog();
        MatchCollection ms = LogManager.LOG_REGEX.Matches(all_log);
        int log_type = 0;
        for (int i = 0; i < ms.Count; ++i)
        {
            // Group 1 gives the type number, group 2 the timestamp and group 3 the message text.
            log_type = int.Parse(ms[i].Groups[1].Value);
            if (m_type_check_status[log_type])   //显示信息
            {
                // Both sides are upper-cased, so the keyword "err" matches "Network ERROR".
                if (m_keyword == string.Empty
                    || ms[i].Groups[3].Value.ToUpper().Contains(m_keyword.ToUpper()))
                {
                    // Each kept entry becomes a "<Type><date>" line, then the message and a blank
                    // line.
                    long time = long.Parse(ms[i].Groups[2].Value);
                    m_content.Append("<" + ((LOG_TYPE)log_type).ToString() + ">"
                        + "<" + Util.GetYearMonthDayTime(time) + ">\n"
                        + ms[i].Groups[3].Value + "\n\n");
                }
            }
        }
        m_ui_container[LOG_CONTENT_LB].text = m_content.ToString();
    }

    /// <summary>
    /// Reads the keyword label the same way view_filter_btn does and rebuilds the log text.
    /// </summary>
    void KeywordCallback()
    {
        m_keyword = (m_ui_container[KEYWORD_LB].text.Length > 0) ?
            m_ui_container[KEYWORD_LB].text : string.Empty;

        FillContent();
    }

    //点击了搜索按钮
    public IEnumerator view_filter_btn(Hashtable hash_param)
    {
        m_keyword = (m_ui_container[KEYWORD_LB].text.Length > 0) ? 
            m_ui_container[KEYWORD_LB].text : string.Empty;

        FillContent();
        yield break;
    }
}
