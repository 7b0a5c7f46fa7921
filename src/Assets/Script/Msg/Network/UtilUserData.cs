// The player's data that the requests and the heartbeat read. The id is the one the server gave at login;
// nothing in C# sets the ad or guide flags, so they stay off.
public class UtilUserData
{
    public static int GetUserId()
    {
        return BinDatabase.UserId;
    }

    public static bool HasAd()
    {
        return false;
    }

    public static bool IsNewhandGuiding()
    {
        return false;
    }
}
