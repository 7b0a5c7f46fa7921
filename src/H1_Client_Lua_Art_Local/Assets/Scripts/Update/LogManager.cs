using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

// The two kinds the Debug window filters on (its toggles are indexed by the value).
public enum LOG_TYPE
{
    CB_LOG,
    DEBUG_LOG
}

// Tracking log kinds (strings: TelnoNex passes them on from Lua).
public static class CB_LOG_TYPE
{
    public const string LOADING = "loading";
    public const string OTHER = "other";
}

/// <summary>
/// 日志记录: keeps the recent logs for the Debug window, one entry "[type][unix seconds]text\n".
/// No upload in this build: tracking (CB) logs are only kept here.
/// </summary>
public class LogManager : MonoBehaviour
{
    // groups: 1 = LOG_TYPE value, 2 = unix seconds, 3 = text (may span lines)
    public static readonly Regex LOG_REGEX = new Regex(@"\[(\d+)\]\[(\d+)\]([\s\S]*?)\n(?=\[\d+\]\[\d+\]|$)");
    private const int MAX_LOG_NUM = 500;    // pick
    private const string LOCAL_LOG_FILE = "local_log.txt";

    private static LogManager s_instance;
    private readonly List<string> m_logs = new List<string>();

    public static LogManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("LogManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<LogManager>();
            }
            return s_instance;
        }
    }

    public static void CBLog(string type, string log, string param = null, bool immediate = false, bool only_did = false)
    {
        Instance.AddLog(LOG_TYPE.CB_LOG, type + ":" + log + (param == null ? string.Empty : " " + param));
    }

    public static void DebugLog(string log)
    {
        Debug.Log(log);
        Instance.AddLog(LOG_TYPE.DEBUG_LOG, log);
    }

    // also appended to persistentDataPath/local_log.txt
    public static void LocalLog(string log)
    {
        Instance.AddLog(LOG_TYPE.DEBUG_LOG, log);
        try
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(Path.Combine(Application.persistentDataPath, LOCAL_LOG_FILE), log + "\n");
        }
        catch (Exception e)
        {
            Debug.LogError("[LogManager] local log failed: " + e.Message);
        }
    }

    public string GetAllLog()
    {
        lock (m_logs)
        {
            return string.Concat(m_logs);
        }
    }

    private void AddLog(LOG_TYPE type, string text)
    {
        string entry = "[" + (int)type + "][" + TimerManager.UnixTime() + "]" + text + "\n";
        lock (m_logs)
        {
            m_logs.Add(entry);
            if (m_logs.Count > MAX_LOG_NUM)
            {
                m_logs.RemoveAt(0);
            }
        }
    }
}
