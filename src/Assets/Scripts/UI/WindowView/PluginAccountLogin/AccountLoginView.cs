/*
 * View of the account login window. view_init wires three tab groups and the input-change
 * callbacks: one group picks the page shown, the others set the login and submit button states.
 * view_open clears the inputs, sets the window depth from page_state and shows the matching page.
 * The input callbacks read the typed text from whichever page m_curr_page_trans points at and
 * switch the button tab between its can and cant states. view_close plays the window tween
 * backwards, or deactivates the window when there is no tween.
 */
using System.Collections;
using UnityEngine;

public class AccountLoginView : WindowBaseView
{
    #region tab_group
    /// <summary>
    /// Switches between the login_page and forget_page roots.
    /// </summary>
    private TabGroup m_account_login_tab_group = new TabGroup();
    private TabGroup m_login_tab_group = new TabGroup();
    private TabGroup m_submit_tab_group = new TabGroup();
    #endregion

    #region inspector
    /// <summary>
    /// Cached text of the inputs, refreshed by the input callbacks and reset on each open.
    /// </summary>
    private string m_email_input;
    private string m_password_input;
    #endregion

    #region transform
    private Transform m_curr_page_trans;
    #endregion

    #region component
    private UIPlayTween m_play_tween;
    #endregion

    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(
            "login_page",
            "forget_page",

            "login_info_root",
            "forget_info_root",
            
            "login_tab_group",
            "submit_tab_group"
        );

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween targets this window's own GameObject, so Play(false) in view_close animates
        // the whole window.
        m_play_tween.tweenTarget = m_trans.gameObject;

        AddTabGroup();
    }

    private void AddTabGroup()
    {
        m_account_login_tab_group.AddTab(m_ui_container["login_page"].transform);
        m_account_login_tab_group.AddTab(m_ui_container["forget_page"].transform);

        m_login_tab_group.AddTab(m_ui_container["login_tab_group"]["can_login_tab_status"].transform);
        m_login_tab_group.AddTab(m_ui_container["login_tab_group"]["cant_login_tab_status"].transform);

        m_submit_tab_group.AddTab(m_ui_container["submit_tab_group"]["can_submit_tab_status"].transform);
        m_submit_tab_group.AddTab(m_ui_container["submit_tab_group"]["cant_submit_tab_status"].transform);

        m_ui_container["login_info_root"]["email_input_root"]["email_input"].inputChange = LoginPageInputCallBack;
        m_ui_container["login_info_root"]["password_input_root"]["password_input"].inputChange = LoginPageInputCallBack;

        m_ui_container["forget_info_root"]["email_input_root"]["email_input"].inputChange = ForgetPageInputCallBack;
    }

    public override IEnumerator view_open(Hashtable map)
    {
        SetAccountLoginPage(map);
        yield break;
    }

    #region account_login_window
    private void SetAccountLoginPage(Hashtable map)
    {
        m_email_input = string.Empty;
        m_password_input = string.Empty;

        // Unboxing cast. The controller only renders view_open after adding page_state, so the key
        // is present here.
        int page_state = (int)map["page_state"];
        if (page_state == 0)
        {
            // Setting window_depth calls SetCamera, so each open re-acquires a window camera at
            // this depth.
            window_depth = Const.LAYER_BASIC + 100;
        }
        else // 使用前一个的层被覆盖
        {
            window_depth = 0;
        }


        // A page_state matching neither state still changes the depth but leaves the current page
        // and tabs as they were.
        switch (page_state)
        {
            case (int)ACCOUNT_LOGIN_STATE.ACCOUNT_LOGIN_STATE_LOGIN:
                SetLoginPage(map);
                break;
            case (int)ACCOUNT_LOGIN_STATE.ACCOUNT_LOGIN_STATE_FORGET:
                SetForgetPage(map);
                break;
        }
    }
    #endregion

    #region login_page
    private void SetLoginPage(Hashtable map)
    {
        m_account_login_tab_group.SetTab("login_page");

        // Remembered so the input callbacks read from the page currently on screen.
        m_curr_page_trans = m_ui_container["login_page"].transform;
        SetLoginInfoRoot(map);
    }

    private void SetLoginInfoRoot(Hashtable map)
    {
        m_ui_container["login_info_root"]["email_input_root"]["email_input"].input.value = string.Empty;
        m_ui_container["login_info_root"]["password_input_root"]["password_input"].input.value = string.Empty;
        // The inputs start empty, so the button starts in its cant state until both fields hold
        // text.
        m_login_tab_group.SetTab("cant_login_tab_status");
    }

    private void LoginPageInputCallBack()
    {
        m_email_input = m_ui_container[m_curr_page_trans]["email_input"]["input_lb"].text;
        m_password_input = m_ui_container[m_curr_page_trans]["password_input"]["input_lb"].text;

        // Only emptiness is checked here; format checks happen in the controller's ValidateEmail
        // and ValidatePassword when the button is pressed.
        if (!string.IsNullOrEmpty(m_email_input) && !string.IsNullOrEmpty(m_password_input))
        {
            m_login_tab_group.SetTab("can_login_tab_status");
        }
        else
        {
            m_login_tab_group.SetTab("cant_login_tab_status");
        }
    }
    #endregion

    #region forget_page
    private void SetForgetPage(Hashtable map)
    {
        m_account_login_tab_group.SetTab("forget_page");

        m_curr_page_trans = m_ui_container["forget_page"].transform;
        SetForgetInfoRoot(map);
    }

    private void SetForgetInfoRoot(Hashtable map)
    {
        m_ui_container["forget_info_root"]["email_input_root"]["email_input"].input.value = string.Empty;
        // The forgotten-password page has one field, so its callback below tests only the email.
        m_submit_tab_group.SetTab("cant_submit_tab_status");
    }

    private void ForgetPageInputCallBack()
    {
        m_email_input = m_ui_container[m_curr_page_trans]["email_input"]["input_lb"].text;

        if (!string.IsNullOrEmpty(m_email_input))
        {
            m_submit_tab_group.SetTab("can_submit_tab_status");
        }
        else
        {
            m_submit_tab_group.SetTab("cant_submit_tab_status");
        }
    }
    #endregion

    public override IEnumerator view_close(Hashtable map)
    {
        // Play(false) runs the tween in reverse on the window set up in view_init.
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield break;
    }

    public IEnumerator view_forget_btn(Hashtable map)
    {
        // Rendered after action_forget_btn; no page_state is read, so the depth stays as set at
        // open.
        SetForgetPage(map);
        yield break;
    }

    public IEnumerator view_close_btn(Hashtable map)
    {
        // Both the close button and the submit confirmation return to the login page with freshly
        // cleared inputs.
        SetLoginPage(map);
        yield break;
    }

    public IEnumerator view_can_submit_callback(Hashtable map)
    {        
        SetLoginPage(map);
        yield break;
    }
}
