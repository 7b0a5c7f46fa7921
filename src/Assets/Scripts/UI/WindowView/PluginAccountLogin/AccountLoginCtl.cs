/*
 * Controller for the account login window, which has a login page and a forgotten-password page.
 * Button actions validate the typed email and password, open a socket if needed, queue a request
 * and poll it every 0.1 seconds until done. They then either open the "Error" window with a
 * message for the error code or act on success. Dialog buttons carry a callback action on this
 * same plugin, so the confirm press comes back here as action_new_game_btn_callback,
 * action_help_btn_callback or action_can_submit_callback. Most handlers end with RenderView so the
 * matching view_ method can switch pages.
 */
using UnityEngine;
using System.Collections;

public class AccountLoginCtl : WindowBaseCtl
{
    /// <summary>
    /// Page state from the last open that carried one.
    /// </summary>
    private int m_page_state;

    public override IEnumerator action_open(Hashtable map)
    {
        // Awaiting the base lets it forward "top" and wait for the end of the frame before this
        // view renders.
        yield return StartCoroutine(base.action_open(map));

        if (map.ContainsKey("page_state"))
        {
            // Unboxing cast: page_state must be stored as an int, or the cast throws
            // InvalidCastException.
            m_page_state = (int)map["page_state"];
            // Stored through AddParam so view_open, which reads map["page_state"], finds it in the
            // per-action table. Without page_state no view_open render is sent at all.
            AddParam(map, "page_state", m_page_state);
            RenderView(map);
        }
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// 可以登录
    /// </summary>
    public IEnumerator action_can_login_btn(Hashtable map)
    {
        // The inputs come from the param of the action call, copied in by action_execute.
        string email = (string)map["email_input"];
        string password = (string)map["password_input"];

        // && short-circuits, so an invalid email shows one error and the password is neither
        // checked nor reported.
        if (ValidateEmail(email) && ValidatePassword(password))
        {
            if (!NetSocket.IsConnected())
                NetSocket.Connect(string.Empty, 0);

            NetReq net_req = AccountLoginModel.RequestLogin(email, password);
            NetSocketProtocol.AddRequest(net_req);

            // Polls every 0.1 seconds with no timeout, so this coroutine waits until the request
            // reports done.
            while (!net_req.isDone)
            {
                yield return new WaitForSeconds(0.1f);
            }

            int err_code = net_req.m_err_code;

            if (err_code != (int)NetReq.NET_ERR.NO_ERR)
            {
                Debug.LogError("Login failed");
                // Error windows are only opened while BinDatabase.LoginOver is false.
                if (!BinDatabase.LoginOver)
                {
                    Hashtable account_login_info = new Hashtable();
                    account_login_info.Add("err_title", LoginModel.GetLoginAccountLabel(124));
                    account_login_info.Add("content", LoginModel.GetAccountErrLabel(err_code));
                    MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), account_login_info);
                }
            }
            else
            {
                // On success the credentials are stored, and the window closes itself through its
                // own plugin name, which action_init set.
                AccountUtil.ModifyAccountField(email, password);

                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            }
        }
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// 忘记密码按钮
    /// </summary>
    public IEnumerator action_forget_btn(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// 新游戏按钮
    /// </summary>
    /// <param name="map"></param>
    /// <returns></returns>
    public IEnumerator action_new_game_btn(Hashtable map)
    {
        // Two-button dialog for the Error window. Its left_callback is the message name of
        // action_new_game_btn_callback on this plugin, which is how the choice returns here.
        Hashtable account_login_info = new Hashtable();
        account_login_info.Add("button_num", 2);
        account_login_info.Add("has_close_btn", true);
        account_login_info.Add("err_title", LoginModel.GetLoginAccountLabel(62032));
        account_login_info.Add("content", LoginModel.GetLoginAccountLabel(62033));
        account_login_info.Add("left_btn_lb", LoginModel.GetLoginAccountLabel(62034));
        account_login_info.Add("right_btn_lb", LoginModel.GetLoginAccountLabel(62035));
        account_login_info.Add("left_callback", MsgHelper.Action(m_cur_plugin, "action_new_game_btn_callback"));
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), account_login_info);
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// 新游戏确认按钮
    /// </summary>
    /// <param name="map"></param>
    /// <returns></returns>
    public IEnumerator action_new_game_btn_callback(Hashtable map)
    {
        // Stored account data is cleared before the window closes; the AccountNewGame flag is set
        // only after the close broadcast has been sent.
        AccountUtil.ClearAccount();

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        AccountLoginModel.AccountNewGame = true;

        yield break;
    }

    /// <summary>
    /// 帮助按钮
    /// </summary>
    public IEnumerator action_help_btn(Hashtable map)
    {
        Hashtable account_login_info = new Hashtable();
        account_login_info.Add("has_close_btn", true);
        account_login_info.Add("err_title", LoginModel.GetLoginAccountLabel(62001));
        account_login_info.Add("content", LoginModel.GetLoginAccountLabel(62002));
        account_login_info.Add("center_btn_lb", LoginModel.GetLoginAccountLabel(62003));
        account_login_info.Add("ok_callback", MsgHelper.Action(m_cur_plugin, "action_help_btn_callback"));
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), account_login_info);
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// 帮助按钮确认
    /// </summary>
    public IEnumerator action_help_btn_callback(Hashtable map)
    {
        string support_email = "support@studio.example";
        string val = string.Empty;
        // Builds a mailto link whose subject and body are label text; EscapeUriString then
        // percent-encodes spaces and other characters a URI cannot hold as written.
        val = "mailto:" + support_email + "?&subject=" + LoginModel.GetLoginAccountLabel(63007) + "&body=";
        val += LoginModel.GetLoginAccountLabel(62074);

        Debug.Log("val = " + val);

        Application.OpenURL(System.Uri.EscapeUriString(val));

        yield break;
    }

    /// <summary>
    /// 可以提交
    /// </summary>
    public IEnumerator action_can_submit_btn(Hashtable map)
    {
        // Same validate, connect, queue and poll sequence as action_can_login_btn, but only the
        // email is checked.
        string email = (string)map["email_input"];

        if (ValidateEmail(email))
        {
            if (!NetSocket.IsConnected())
                NetSocket.Connect(string.Empty, 0);

            NetReq net_req = AccountLoginModel.RequestForgetPassword(email);
            NetSocketProtocol.AddRequest(net_req);

            while (!net_req.isDone)
            {
                yield return new WaitForSeconds(0.1f);
            }

            int err_code = net_req.m_err_code;

            Debug.LogError("error code: "+err_code);
            if (err_code != (int)NetReq.NET_ERR.NO_ERR)
            {
                Debug.LogError("Login failed");
                // Failure reporting mirrors the login path.
                if (!BinDatabase.LoginOver)
                {
                    Hashtable account_login_info = new Hashtable();
                    account_login_info.Add("err_title", LoginModel.GetLoginAccountLabel(124));
                    account_login_info.Add("content", LoginModel.GetAccountErrLabel(err_code));
                    MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), account_login_info);
                }
            }
            else
            {
                Debug.LogError("A reset password link has been sent to your email");
                // On success the dialog's ok_callback routes to action_can_submit_callback, whose
                // view switches back to the login page.
                Hashtable account_login_info = new Hashtable();
                account_login_info.Add("has_close_btn", true);
                account_login_info.Add("err_title", LoginModel.GetLoginAccountLabel(62075));
                account_login_info.Add("content", LoginModel.GetLoginAccountLabel(62030));
                account_login_info.Add("ok_callback", MsgHelper.Action(m_cur_plugin, "action_can_submit_callback"));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), account_login_info);
            }
        }
    }

    /// <summary>
    /// 可以提交按钮确认
    /// </summary>
    public IEnumerator action_can_submit_callback(Hashtable map)
    {
        // Renders view_can_submit_callback, which shows the login page again.
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// 关闭按钮
    /// </summary>
    public IEnumerator action_close_btn(Hashtable map)
    {
        // Renders view_close_btn, which returns from the forgotten-password page to the login
        // page.
        RenderView(map);
        yield break;
    }

    #region data_check
    private bool ValidateEmail(string email)
    {
        // The part before "@" must start with a letter or digit and may then contain word
        // characters, dots and hyphens. The domain needs at least one dot-terminated label and an
        // alphabetic ending, so a bare host name with no dot fails.
        string pattern = @"^([a-zA-Z0-9][\w\.\-]*)@(((([\w]+[\-]*[\w]+)|([\w]))\.)+)([a-zA-Z]+)$";
        bool is_matched = TelnoNex.RegexIsMatch(email, pattern);

        // Each failed check opens its own Error window before returning false, so callers only
        // need the result.
        if (!is_matched)
        {
            Hashtable account_login_info = new Hashtable();
            account_login_info.Add("err_title", LoginModel.GetLoginAccountLabel(124));
            account_login_info.Add("content", LoginModel.GetAccountErrLabel(40015));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), account_login_info);
        }

        return is_matched; 
    }

    private bool ValidatePassword(string password)
    {
        // Six to fifteen letters, digits or underscores and nothing else: "abc12" fails at five
        // characters, "abc_123" passes, and any space or other symbol fails.
        string pattern = @"^[0-9a-zA-Z_]{6,15}$";
        bool is_matched = TelnoNex.RegexIsMatch(password, pattern);

        if (!is_matched)
        {
            Hashtable account_login_info = new Hashtable();
            account_login_info.Add("err_title", LoginModel.GetLoginAccountLabel(124));
            account_login_info.Add("content", LoginModel.GetAccountErrLabel(40018));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), account_login_info);
        }

        return is_matched; 
    }
    #endregion
}
