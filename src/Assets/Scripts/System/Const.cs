using System.Collections.Generic;

/// <summary>
/// 全局常量和开关. Values that no line of src pins are plain picks (marked "pick").
/// </summary>
public static class Const
{
    // maintain status (MaintainModel.GetMaintain: 2 = maintain, 3 = update with store url, 4 = update hint)
    public const int MAINTAIN_UNKNOWN = 1;          // pick: status 1 ("to maintain" notice) shows the normal tab
    public const int MAINTAIN_MUST_UPDATE = 2;
    public const int MAINTAIN_ALERT_UPDATE = 3;
    public const int MAINTAIN_MILD_UPDATE = 4;

    public const int LAYER_BASIC = 0;               // pick: base depth of the system windows
    public const int GET_PARAM_LENGTH = 1024;       // pick: start capacity of the url builders
    public const int MAIL_NUM_PER_PAGE = 20;        // pick

    // build settings (picks)
    public static int APP_ID = 1;
    public static float CLIENT_VERSION = 1.0f;
    public static int CLIENT_AD_VERSION = 1;
    public static long BUILD_VERSION_TIME = 0;          // unix seconds
    public static long RELOAD_INTERVAL = 300;           // seconds in background before a reload
    public static string BUGLY_APP_ID = "0";
    public static string ACCOUNT_LOGIN_PLATFROM = "android";   // first key of Config/UrlReplaceJson

    // build switches (picks: a development build with local assets and no third-party services)
    public static bool IS_RELEASE = false;
    public static bool IS_ASSETS_RELEASE = true;
    public static bool IS_ART = false;
    public static bool IS_IPAD = false;
    public static bool IS_LOCAL_ICON = true;
    public static bool LOG_CLOSE = false;
    public static bool NEED_REPLACE_URL = false;
    public static bool WITH_ENCRYPT = false;
    public static bool WITH_KOCHAVA = false;
    public static bool USE_WWISE = false;
    public static bool THROW_CATCHED_EXCEPTION = false;

    // run-time flags
    public static bool IS_VERSION_NEW = false;
    public static bool IS_IN_GAME = false;
    public static bool GAME_INIT_FINISH = false;
    public static bool INIT_REQUEST_OVER = false;

    // hosts: always the local machine; SetContent derives the urls from s_init_host and s_init_port
    public static string s_init_host = "127.0.0.1";
    public static int s_init_port = 9090;
    public static List<string> s_socket_url_list;
    public static string s_account_url;
    public static string s_server_url;
    public static string s_static_url;
    public static string s_iap_url;
    public static string s_chat_url;
    public static string m_rank_url;

    static Const()
    {
        SetContent();
    }

    public static void SetContent()
    {
        string host = "http://" + s_init_host + ":" + s_init_port + "/";
        s_socket_url_list = new List<string>() { s_init_host + ":" + s_init_port };
        s_account_url = host + "account";
        // NetReq routes by string equality, so these must stay distinct
        s_server_url = host + "server";
        s_static_url = host + "static";
        s_iap_url = host + "iap";
        s_chat_url = host + "chat";
        m_rank_url = host + "rank";
    }
}
