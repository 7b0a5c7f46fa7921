using UnityEngine;

// The game account (email login) of this device, kept in PlayerPrefs; its password is kept for this run only.
public class AccountUtil
{
    private const string EMAIL_KEY = "account_email";
    private const string PASSWORD_KEY = "account_password";
    private const string RID_KEY = "account_rid";
    private const string REGISTER_TIME_KEY = "account_register_time";
    private static string s_password = "";

    public static string AccountEmail
    {
        get { return PlayerPrefs.GetString(EMAIL_KEY); }
    }

    public static string AccountPassword
    {
        get { return s_password; }
    }

    // The role id the server gave the account ("" before the first login).
    public static string AccountRid
    {
        get { return PlayerPrefs.GetString(RID_KEY); }
    }

    public static void ModifyAccountField(string email, string password)
    {
        PlayerPrefs.SetString(EMAIL_KEY, email);
        s_password = password;
    }

    public static void UpdateAccount(string email, string password, string rid, long register_time)
    {
        ModifyAccountField(email, password);
        PlayerPrefs.SetString(RID_KEY, rid);
        PlayerPrefs.SetString(REGISTER_TIME_KEY, register_time.ToString());
    }

    public static void ClearAccount()
    {
        PlayerPrefs.DeleteKey(EMAIL_KEY);
        PlayerPrefs.DeleteKey(PASSWORD_KEY);
        s_password = "";
        PlayerPrefs.DeleteKey(RID_KEY);
        PlayerPrefs.DeleteKey(REGISTER_TIME_KEY);
    }

    // Drops the account so that the next start plays a new one.
    public static void ReplaceAccount()
    {
        ClearAccount();
        ConfigUtil.ModifyField(ConfigType.IsAccountReplaced, new JSONObject(true));
    }
}
