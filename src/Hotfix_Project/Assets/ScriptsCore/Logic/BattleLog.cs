/*
 * Keeps a static in-memory battle log in which level and round marker lines split the text into
 * sections. GetLogByLevelAndRound first cuts out one level's section with GetLogByLevel, then
 * looks for that round's markers inside it. SaveFile appends the whole cache to a text file named
 * after the dungeon's log_time. LogToNewFile resets the timestamp and empties the cache.
 */
using UnityEngine;
using TyrantBattle.Util;
using System.Text;

public class BattleLog
{
    public static readonly string ROUND_START_FORMAT = "*****************第{0}回合开始*****************";
    public static readonly string ROUND_END_FORMAT = "*****************第{0}回合结束*****************";

    public static readonly string LEVEL_START_FORMAT = "---------------------------第{0}关卡开始---------------------------";
    public static readonly string LEVEL_END_FORMAT = "---------------------------第{0}关卡结束---------------------------";

    /// <summary>
    /// Folder under Unity's persistent data path; SaveFile creates it if it does not yet exist.
    /// </summary>
    private static readonly string LOGFILE_PATH = Application.persistentDataPath + "/battle_log";
    private static readonly string LOGFILE_PREFIX = "battle_log_";
    private static readonly string LOGFILE_SUFFIX = ".txt";
    private static long m_logTime = System.DateTime.Now.Ticks;

    private static readonly int MAX_RECORD_SIZE = 10 * 1024;

    private static StringBuilder m_logCache = new StringBuilder();

    public static void Log(string content)
    {
        FlushToFile(content);
    }

    public static void ClearCache()
    {
        m_logCache = new StringBuilder();
    }

    public static void LogToNewFile()
    {
        m_logTime = System.DateTime.Now.Ticks;
        // A fresh StringBuilder means later level and round lookups see nothing from earlier
        // battles.
        ClearCache();
    }

    public static string GetLogByLevelAndRound(int level, int round)
    {
        string log_by_level = GetLogByLevel(level);
        string result = string.Empty;
        // The search uses the full marker with its asterisks and surrounding text, so round 1 does
        // not match inside the marker for round 10. IndexOf returns only the first match.
        int index_1 = log_by_level.IndexOf(string.Format(ROUND_START_FORMAT, round));
        int index_2 = log_by_level.IndexOf(string.Format(ROUND_END_FORMAT, round));
        // Without a start marker the result stays empty, even when an end marker is present.
        if (index_1 != -1) {
            if (index_2 != -1) {
                // The end marker is kept in the slice. For example, a start at 100 and an end at
                // 400 with marker length 40 take 340 characters, covering index 100 through index
                // 439.
                result = log_by_level.Substring(index_1, index_2 + string.Format(ROUND_END_FORMAT, round).Length - index_1);
            } else {
                // A round with no end marker yet gives everything from its start to the end of the
                // level section.
                result = log_by_level.Substring(index_1);
            }
        }
        return result;
    }

    private static string GetLogByLevel(int level)
    {
        string result = string.Empty;
        string log_string = m_logCache.ToString();
        int index_1 = log_string.IndexOf(string.Format(LEVEL_START_FORMAT, level));
        int index_2 = log_string.IndexOf(string.Format(LEVEL_END_FORMAT, level));
        if (index_1 != -1) {
            if (index_2 != -1) {
                result = log_string.Substring(index_1, index_2 + string.Format(LEVEL_END_FORMAT, level).Length - index_1);
            } else {
                result = log_string.Substring(index_1);
            }
        }
        return result;
    }

    public static void FlushToFile(string content)
    {
    }

    public static void SaveFile()
    {
        if (!System.IO.Directory.Exists(LOGFILE_PATH)) {
            CFileUtil.CreateDirectory(LOGFILE_PATH);
        }
        // The file name comes from DungeonInfo.log_time, not from m_logTime.
        string log_file_path = LOGFILE_PATH + "/" + LOGFILE_PREFIX + BattleStateManager.GetInstance().DungeonInfo.log_time + LOGFILE_SUFFIX;
        CFileUtil.AppendFile(log_file_path, m_logCache.ToString());
    }

    public static string PrintCardBaseInfo(BSMCard card)
    {
        return "";
    }

    public static string PrintCardBattleInfo(BSMCard card)
    {
        return "";
    }

    public static string PrintSkill(BSMSkill skill)
    {
        return "";
    }

    public static string PrintSkillSeg(BSMSkillSegment skill_seg, int idx)
    {
        return "";
    }

}
