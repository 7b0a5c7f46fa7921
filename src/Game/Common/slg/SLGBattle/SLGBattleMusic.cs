/// <summary>
/// 战斗音乐资源表
/// </summary>
public struct SLGBattleMusic
{
    /// <summary>
    /// 背景音乐
    /// </summary>
    public static string BACKGROUND_MUSIC = "Battle_Scene";
    /// <summary>
    /// 破城
    /// </summary>
    public static string WALL_FALL = "Battle_Wall_Broken";
    /// <summary>
    /// 抓捕将军
    /// </summary>
    public static string GENERAL_CAPTURE = "Battle_Catch";

    /// <summary>
    /// 弓兵射箭
    /// </summary>
    public static string RANGE_ATTACK = "Battle_Ranged";
    /// <summary>
    /// 骑兵攻击
    /// </summary>
    public static string CAVALRY_ATTACK = "Battle_Mounted";
    /// <summary>
    /// 步兵攻击
    /// </summary>
    public static string INFANTRY_ATTACK = "Battle_Ground";
    /// <summary>
    /// 投石车射击
    /// </summary>
    public static string SIEGE_ATTACK = "Battle_Siege_Shoot";
    /// <summary>
    /// 投石车击中
    /// </summary>
    public static string SIEGE_PROJECTILE_LAND = "Battle_Siege_Smash";
    /// <summary>
    /// 部队冲锋
    /// </summary>
    public static string CALVARY_CHARGE = "Battle_Horse";
    /// <summary>
    /// 部队死亡
    /// </summary>
    public static string TROOP_KILL = string.Empty;

    /// <summary>
    /// 部队气氛音效
    /// </summary>
    public static string TROOP_FIGHT = "Battle_Atmosphere";
    /// <summary>
    /// 部队胜利音效
    /// </summary>
    public static string TROOP_WIN = "Battle_Cheer";
}
