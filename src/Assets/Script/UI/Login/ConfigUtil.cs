/*
 * Keeps the local settings as one JSON object loaded from persistentDataPath/config.json. Getters
 * load it on first use and fall back to a per-key default when a key is absent. ModifyField sets
 * the key and rewrites the whole file. Load and save failures are only logged.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The member names are the file's keys, so renaming one loses its saved value.
/// </summary>
public enum ConfigType
{
    QUICK_LOGIN_KEY,
    USE_QUICK_LOGIN,
    IsAccountReplaced,
    LanguageId,
    MetaVersion
}

/// <summary>
/// 本地配置: a JSON object in persistentDataPath/config.json, keys are the ConfigType names.
/// </summary>
public static class ConfigUtil
{
    private const string FILE_NAME = "config.json";
    private static JSONObject s_config;

    public static void Init()
    {
        s_config = null;
        try
        {
            string path = GetPath();
            if (File.Exists(path))
            {
                s_config = new JSONObject(File.ReadAllText(path));
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[ConfigUtil] load failed: " + e.Message);
        }
        // A missing, unreadable or non-object file leaves an empty object, so later getters never
        // see a null s_config.
        if (!JSONObject.IsObject(s_config))
        {
            s_config = new JSONObject(JSONObject.Type.OBJECT);
        }
    }

    public static JSONObject GetField(ConfigType type)
    {
        if (s_config == null)
        {
            Init();
        }
        // An absent key gives a fresh default that is not stored in s_config.
        return s_config.GetField(type.ToString()) ?? GetDefault(type);
    }

    public static int GetIntField(ConfigType type)
    {
        return GetField(type).AsInt();
    }

    public static bool GetBoolField(ConfigType type)
    {
        return GetField(type).AsBool();
    }

    public static string GetStringField(ConfigType type)
    {
        return GetField(type).AsString();
    }

    public static void ModifyField(ConfigType type, JSONObject value)
    {
        if (s_config == null)
        {
            Init();
        }
        // The value stays in memory even when the write below fails.
        s_config.SetField(type.ToString(), value);
        try
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(GetPath(), s_config.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError("[ConfigUtil] save failed: " + e.Message);
        }
    }

    // picks: no quick login, language 0 (english, see Util.GetCurLanguageString), no meta version yet
    private static JSONObject GetDefault(ConfigType type)
    {
        switch (type)
        {
            case ConfigType.USE_QUICK_LOGIN:
            case ConfigType.IsAccountReplaced:
                return new JSONObject(false);
            case ConfigType.MetaVersion:
                return JSONObject.StringJson(string.Empty);
            default:
                // QUICK_LOGIN_KEY and LanguageId fall here and read as the number 0.
                return new JSONObject(0);
        }
    }

    private static string GetPath()
    {
        return Path.Combine(Application.persistentDataPath, FILE_NAME);
    }
}
