/*
 * Opens windows by broadcasting "<plugin>:action_open", drives them with NGUI clicks and input
 * values, then checks labels, stored config, broadcast messages and the requests a local
 * GameServer records. Each test gets its own temporary data directory for the server, and m_undo
 * collects cleanup actions that Dispose runs first. Dispose then resets the quick-login config and
 * the account, disconnects, stops the server and the game, reloads both databases and deletes the
 * directory, because these values outlast a single test. The helpers step two frames after each
 * open or click, so the window has handled the message before the asserts run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using static TestSupport;

// Window jobs: NGUI events on the plain window prefabs reach the controllers and views through MsgManager;
// the network ones go to the stand-in game server on 127.0.0.1 (port from the OS)
public class WindowTests : IDisposable
{
    /// <summary>
    /// A fresh directory for each test holds the server's data, so replies written for one test do
    /// not reach another.
    /// </summary>
    readonly string m_dir = Path.Combine(Path.GetTempPath(), "win_data_" + Guid.NewGuid().ToString("N"));
    readonly GameServer m_server;
    readonly List<Action> m_undo = new List<Action>();

    public WindowTests()
    {
        PlayerLoop.Reset();
        // Reset before Manager.Init, because the backstage theory leaves its choice in this static
        // field.
        UrlReplaceModel.BACKSTAGE_SELECT = BACKSTAGE_SELECT_TYPE.invalid;
        new GameObject("Game");
        Directory.CreateDirectory(m_dir);
        m_server = new GameServer(m_dir);
        m_server.Start();
        Manager.Init();
    }

    public void Dispose()
    {
        m_undo.ForEach(a => a());
        // the dev menu and the login persist the uid and the account: the other tests start without them
        ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(false));
        ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(0));
        AccountUtil.ClearAccount();
        NetSocket.DisConnect();
        m_server.Dispose();
        StopGame();
        // Tables added or changed by tests, as through AddTable, are reloaded for the next test.
        BinDatabase.Init();
        Database.Init();
        Directory.Delete(m_dir, true);
    }

    static Transform Window(string plugin)
    {
        // Windows sit under UI_root, named plugin + WindowManager.WINDOW_END.
        return GameObject.Find("UI_root").transform.Find(plugin + WindowManager.WINDOW_END);
    }

    // The first node called name in the window (inactive ones too)
    static GameObject Node(string plugin, string name)
    {
        // Breadth-first, so of two nodes with the same name the shallower one is found; throws
        // when none matches.
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(Window(plugin));
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            if (t.name == name)
            {
                return t.gameObject;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                queue.Enqueue(t.GetChild(i));
            }
        }
        throw new Exception(name + " not in " + plugin);
    }

    static string Text(string plugin, string name)
    {
        return Node(plugin, name).GetComponent<UILabel>().text;
    }

    static void Open(string plugin, Hashtable param = null)
    {
        // Two frames let the window be made and handle the open message.
        MsgManager.Broadcast(plugin + ":action_open", param);
        PlayerLoop.Frames(2);
    }

    static void Click(string plugin, string name)
    {
        UICamera.Click(Node(plugin, name));
        PlayerLoop.Frames(2);
    }

    static void Type(string plugin, string name, string text)
    {
        // Sets the input value directly, with no frame step; the click that follows reads it.
        Node(plugin, name).GetComponent<UIInput>().value = text;
    }

    bool ServerGot(string command, string key, string value)
    {
        // True when any recorded request has this command and this value for the key.
        return m_server.Requests().Any(r => r.Param("command") == command && r.Param(key) == value);
    }

    static string Maintain(int status, string url)
    {
        // global.status picks the case and url is the link to open; maintain_info and update_info
        // are the texts that the must-update and normal tabs show.
        return "{\"global\":{\"status\":" + status + ",\"begin\":0,\"end\":0,\"url\":\"" + url + "\"},"
            + "\"base\":{\"maintain_info\":\"Back at noon\",\"update_info\":\"A new version is out\",\"to_maintain\":\"\"},\"svrList\":[]}";
    }

    [Fact]
    public void ClickOnAMeauButtonReachesItsViewAndStoresTheUid()
    {
        Open("AMeau");
        Assert.NotNull(Window("AMeau").GetComponent<AMeauCtl>());
        // Clearing first makes the key start at 0; storing uid 123 also turns quick login on and
        // the label shows it.
        Click("AMeau", "clear_uid_btn");
        Type("AMeau", "login_uid_input", "123");
        Click("AMeau", "set_uid_btn");
        Assert.Equal(123, ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY));
        Assert.True(ConfigUtil.GetBoolField(ConfigType.USE_QUICK_LOGIN));
        Assert.Equal("当前使用UID ：123", Text("AMeau", "load_status_info_lb"));
    }

    [Fact]
    public void BadUidShowsTheErrorAndKeepsTheKey()
    {
        Open("AMeau");
        Click("AMeau", "clear_uid_btn");
        // Collects each error window request; a non-numeric uid gives exactly one, and the key
        // stays at the 0 set by the clear.
        List<Hashtable> errors = Listen("Error:action_open", m_undo);
        Type("AMeau", "login_uid_input", "abc");
        Click("AMeau", "set_uid_btn");
        Assert.Equal("输入的UID格式不正确(全数字并且大于0，不做其他验证)。", (string)errors.Single()["content"]);
        Assert.Equal(0, ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY));
    }

    [Theory]
    [InlineData("test_use_btn", BACKSTAGE_SELECT_TYPE.test)]
    [InlineData("dev_use_btn", BACKSTAGE_SELECT_TYPE.dev)]
    [InlineData("num_use_btn", BACKSTAGE_SELECT_TYPE.num)]
    public void BackstageButtonPicksTheBackstageLoadsAndCloses(string button, BACKSTAGE_SELECT_TYPE backstage)
    {
        Open("AMeau");
        List<Hashtable> loads = Listen("system:game_load", m_undo);
        List<Hashtable> closed = Listen("AMeau_uiwindow:view_close:end", m_undo);
        // Each button stores its backstage, broadcasts one system:game_load and closes the window,
        // which remains as an inactive object.
        Click("AMeau", button);
        Assert.Equal(backstage, UrlReplaceModel.BACKSTAGE_SELECT);
        Assert.Single(loads);
        Assert.Single(closed);
        Assert.False(Window("AMeau").gameObject.activeSelf);
    }

    [Fact]
    public void MustUpdateFromTheServerOpensMaintainAndPolls()
    {
        // The server answers login_get with must-update status, from op_new_maintain.json written
        // into the server's data directory.
        Reply(m_dir, "login_get", "op_new_maintain.json", Maintain(Const.MAINTAIN_MUST_UPDATE, ""));
        Connect(m_server);
        NetSocketProtocol.AddRequest(new NetReq(Const.s_server_url, "login_get"));
        // Pump keeps stepping until the window exists; two more frames let the view set its tabs.
        Assert.True(Pump(() => Window("Maintain") != null));
        PlayerLoop.Frames(2);
        Assert.True(Node("Maintain", "must_update_tab").activeSelf);
        Assert.False(Node("Maintain", "normal_tab").activeSelf);
        Assert.Equal("Back at noon", Text("Maintain", "updating_desc"));
        Assert.Equal("Server maintenance", Text("Maintain", "title_lb"));
        // After 5.1 seconds the open window asks the server again, with getdata for new_maintain.
        PlayerLoop.Advance(5.1f);
        Assert.True(Pump(() => ServerGot("getdata", "key0", "new_maintain")));
    }

    [Fact]
    public void AlertShowsTheNoticeAndOkOpensTheAppUrl()
    {
        // Here the table goes into BinDatabase directly and the update message is sent, without
        // the server.
        BinDatabase.AddTable("op_new_maintain", 0, Encoding.UTF8.GetBytes(Maintain(Const.MAINTAIN_ALERT_UPDATE, "market://details?id=game")));
        MsgManager.Broadcast("data:action_op_new_maintain_update", new Hashtable());
        PlayerLoop.Frames(2);
        Assert.True(Node("Maintain", "normal_tab").activeSelf);
        Assert.Equal("A new version is out", Text("Maintain", "normal_desc"));
        Click("Maintain", "ok_btn");
        Assert.Equal("market://details?id=game", Application.lastOpenedURL);
    }

    [Fact]
    public void NormalStatusLeavesMaintainClosed()
    {
        // Status 0 is the normal case, so no Maintain window is made.
        BinDatabase.AddTable("op_new_maintain", 0, Encoding.UTF8.GetBytes(Maintain(0, "")));
        MsgManager.Broadcast("data:action_op_new_maintain_update", new Hashtable());
        PlayerLoop.Frames(2);
        Assert.Null(Window("Maintain"));
    }

    [Fact]
    public void DebugLogTabFiltersByTypeToggleAndKeyword()
    {
        // One OTHER entry and two debug entries; the log tab first shows all three, the OTHER one
        // as other:shop_opened.
        LogManager.CBLog(CB_LOG_TYPE.OTHER, "shop_opened");
        LogManager.DebugLog("gem count 5");
        LogManager.DebugLog("hero level 3");
        Open("Debug");
        Click("Debug", "log_group_btn");
        string all = Text("Debug", "log_content_lb");
        Assert.Contains("other:shop_opened", all);
        Assert.Contains("gem count 5", all);
        // Clicking the first type item unchecks it, which hides the OTHER entry but keeps the
        // debug ones, tagged <DEBUG_LOG>.
        Click("Debug", "[0]type_item");
        Assert.True(Node("Debug", "[0]type_item").transform.Find("unchecked_status").gameObject.activeSelf);
        string debug_only = Text("Debug", "log_content_lb");
        Assert.DoesNotContain("shop_opened", debug_only);
        Assert.Contains("<DEBUG_LOG>", debug_only);
        Assert.Contains("hero level 3", debug_only);
        // Keyword GEM matches "gem count 5", so the filter ignores case.
        Type("Debug", "keyword_input", "GEM");
        Click("Debug", "filter_btn");
        string gem = Text("Debug", "log_content_lb");
        Assert.Contains("gem count 5", gem);
        Assert.DoesNotContain("hero level 3", gem);
    }

    [Theory]
    [InlineData("player.example", "secret_1", "Please enter a valid email address.")]
    [InlineData("player@studio.example", "no", "The password must be 6 to 15 letters, digits or underscores.")]
    public void BadAccountInputShowsTheLoginModelLabel(string email, string password, string label)
    {
        Open("AccountLogin", new Hashtable { { "page_state", (int)ACCOUNT_LOGIN_STATE.ACCOUNT_LOGIN_STATE_LOGIN } });
        List<Hashtable> errors = Listen("Error:action_open", m_undo);
        Type("AccountLogin", "email_input", email);
        Type("AccountLogin", "password_input", password);
        // The input is checked before any request: bad input gives one Login failed error and the
        // server records nothing.
        Click("AccountLogin", "can_login_btn");
        Assert.Equal("Login failed", (string)errors.Single()["err_title"]);
        Assert.Equal(label, (string)errors.Single()["content"]);
        Assert.Empty(m_server.Requests());
    }

    [Fact]
    public void GoodAccountInputLogsInAtTheServerAndKeepsTheAccount()
    {
        Connect(m_server);
        Open("AccountLogin", new Hashtable { { "page_state", (int)ACCOUNT_LOGIN_STATE.ACCOUNT_LOGIN_STATE_LOGIN } });
        List<Hashtable> closed = Listen("AccountLogin_uiwindow:view_close:end", m_undo);
        Type("AccountLogin", "email_input", "player@studio.example");
        Type("AccountLogin", "password_input", "secret_1");
        Click("AccountLogin", "can_login_btn");
        // The window closes once the server has answered; the email is stored in PlayerPrefs and
        // the password only in memory.
        Assert.True(Pump(() => closed.Count > 0));
        Assert.True(ServerGot("login", "email", "player@studio.example"));
        Assert.Equal("player@studio.example", AccountUtil.AccountEmail);
        Assert.Equal("secret_1", AccountUtil.AccountPassword);
        Assert.Equal("", PlayerPrefs.GetString("account_password"));     // the password is not saved on the device
    }

    [Fact]
    public void OperateLogMessageSendsTheOperateLogRequest()
    {
        Connect(m_server);
        // log_content is sent as key0 of an operate_log request.
        MsgManager.Broadcast("system:action_send_operate_log", new Hashtable { { "log_content", "opened shop" } });
        Assert.True(Pump(() => ServerGot("operate_log", "key0", "opened shop")));
    }

    [Fact]
    public void UrlChoiceTakesTheSelectedBackstageFromTheConfig()
    {
        // Restores the static Const values changed here, with URL replacement turned off again.
        m_undo.Add(() =>
        {
            Const.NEED_REPLACE_URL = false;
            Const.s_init_host = "127.0.0.1";
            Const.s_init_port = 9090;
            Const.SetContent();
        });
        Const.NEED_REPLACE_URL = true;
        UrlReplaceModel.BACKSTAGE_SELECT = BACKSTAGE_SELECT_TYPE.dev;
        // With replacement on and dev selected, three frames finish the replacement and point the
        // account URL, the socket list and the init host and port at port 9091.
        UrlReplaceModel.StartReplaceUrl();
        PlayerLoop.Frames(3);
        Assert.True(UrlReplaceModel.m_url_replace_over);
        Assert.Equal("http://127.0.0.1:9091/account", Const.s_account_url);
        Assert.Equal(new List<string> { "127.0.0.1:9091" }, Const.s_socket_url_list);
        Assert.Equal("127.0.0.1", Const.s_init_host);
        Assert.Equal(9091, Const.s_init_port);
    }

    [Fact]
    public void LoadingProgressSetsTheBarAndTheSizeLabel()
    {
        // The bar takes progress as given, 0.4, while the label's percentage comes from the sizes:
        // 50 of 200 is 25, formatted with "n".
        Open("Loading", new Hashtable { { "progress", 0.4f }, { "max_progress", 1f }, { "rate", 0f },
            { "tip_label", "Downloading " }, { "loaded_size", 50 }, { "total_size", 200 } });
        PlayerLoop.Advance(0.2f);
        Assert.Equal(0.4f, Node("Loading", "loading_progress_bar").GetComponent<UISlider>().value);
        Assert.Equal("Downloading " + 25f.ToString("n") + "%", Text("Loading", "loading_lb"));
        // A check_progress update moves the bar to 0.9, and 150 of 200 gives 75 percent.
        MsgManager.Broadcast("Loading:action_check_progress", new Hashtable { { "progress", 0.9f }, { "max_progress", 1f },
            { "rate", 0f }, { "tip_label", "Downloading " }, { "loaded_size", 150 }, { "total_size", 200 } });
        PlayerLoop.Advance(0.2f);
        Assert.Equal(0.9f, Node("Loading", "loading_progress_bar").GetComponent<UISlider>().value);
        Assert.Equal("Downloading " + 75f.ToString("n") + "%", Text("Loading", "loading_lb"));
    }

    // Dispatch rules

    [Fact]
    public void OnlyOpenMakesAWindow()
    {
        // A close for a window never opened makes nothing, and this Shop open makes no Shop window
        // either.
        MsgManager.Broadcast("Maintain:action_close", new Hashtable());
        MsgManager.Broadcast("Shop:action_open", new Hashtable());
        PlayerLoop.Frames(2);
        Assert.Null(Window("Maintain"));
        Assert.Null(GameObject.Find("UI_root").transform.Find("Shop_uiwindow"));
    }

    [Fact]
    public void CutMessageDoesNotReachTheWindow()
    {
        m_undo.Add(() => MsgManager.SetMsgHook(null));
        // The hook cuts only AMeau:action_open, so the window is never made; the undo list removes
        // the hook.
        MsgManager.SetMsgHook((msg, param) => new LuaReturn { m_is_cut = msg == "AMeau:action_open" });
        Open("AMeau");
        Assert.Null(Window("AMeau"));
    }

    [Fact]
    public void ClosedWindowIgnoresActionsUntilOpenedAgain()
    {
        Open("Debug");
        // close_btn deactivates the window; an action sent while it is closed leaves log_tab
        // hidden.
        Click("Debug", "close_btn");
        Assert.False(Window("Debug").gameObject.activeSelf);
        MsgManager.Broadcast("Debug:action_log_group_btn", null);
        PlayerLoop.Frames(2);
        Assert.False(Node("Debug", "log_tab").activeSelf);
        List<Hashtable> opened = Listen("Debug_uiwindow:view_open:end", m_undo);
        // Reopening fires view_open:end once and shows the basic info tab again.
        Open("Debug");
        Assert.True(Window("Debug").gameObject.activeSelf);
        Assert.Single(opened);
        Assert.True(Node("Debug", "basic_info_tab").activeSelf);
    }
}
