// Pages of the AccountLogin window (the "page_state" of its action_open).
public enum ACCOUNT_LOGIN_STATE
{
    ACCOUNT_LOGIN_STATE_LOGIN = 0,
    ACCOUNT_LOGIN_STATE_FORGET = 1,
}

// Account requests to the game server ("login" and "forget_passwd" are the account commands NetReq knows).
public class AccountLoginModel
{
    // pick: nothing in src pins the queue type of the account requests
    public const int ACCOUNT_REQUEST_TYPE = 30;

    // Set when the player chose a new game instead of logging in.
    public static bool AccountNewGame = false;

    /// <summary>
    /// Builds the login request and returns it unsent; it shares the account queue type with the
    /// password request.
    /// </summary>
    public static NetReq RequestLogin(string email, string password)
    {
        NetReq req = new NetReq(Const.s_server_url, "login", ACCOUNT_REQUEST_TYPE);
        req.AddParam("email", email);
        req.AddParam("passwd", password);
        return req;
    }

    /// <summary>
    /// Returns the request unsent, like RequestLogin, with the email as its only parameter.
    /// </summary>
    public static NetReq RequestForgetPassword(string email)
    {
        NetReq req = new NetReq(Const.s_server_url, "forget_passwd", ACCOUNT_REQUEST_TYPE);
        req.AddParam("email", email);
        return req;
    }
}
