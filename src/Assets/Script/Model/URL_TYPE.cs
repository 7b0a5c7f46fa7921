// The url lists of Config/UrlReplaceJson; the names are its keys.
public enum URL_TYPE
{
    account_url,
    socket_url,
}
