/// <summary>
/// 游戏状态; worker threads (socket client) run while IsPlaying, OnApplicationQuit clears it.
/// </summary>
public static class GameUtil
{
    public static bool IsPlaying = true;
}
