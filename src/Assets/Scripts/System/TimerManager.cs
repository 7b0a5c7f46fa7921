using System;

/// <summary>
/// 时间: unix seconds of this machine, and the server's game time.
/// </summary>
public static class TimerManager
{
    private static long s_game_time_offset = 0;

    public static long UnixTime()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static long GameTime()
    {
        return UnixTime() + s_game_time_offset;
    }

    // gt: server unix seconds. cost (server handling time) is not added: nothing in src pins its unit.
    public static void SetGameTime(long gt, long cost)
    {
        s_game_time_offset = gt - UnixTime();
    }
}
