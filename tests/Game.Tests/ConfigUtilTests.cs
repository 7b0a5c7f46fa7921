/*
 * Checks ConfigUtil against config.json in Unity's persistent data folder: a field set with
 * ModifyField is still read after Init, and a truncated or deleted file leaves every queried field
 * at its default.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigUtilTests
{
    private static string ConfigFile { get { return Path.Combine(Application.persistentDataPath, "config.json"); } }

    [Fact]
    public void ModifiedFieldSurvivesInit()
    {
        ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(7));
        ConfigUtil.Init();
        Assert.Equal(7, ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY));
    }

    [Fact]
    public void CorruptOrMissingFileGivesDefaults()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        // The closing brace is missing, so the 7 must not be read back.
        File.WriteAllText(ConfigFile, "{\"QUICK_LOGIN_KEY\": 7");
        ConfigUtil.Init();
        Assert.Equal(0, ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY));
        File.Delete(ConfigFile);
        ConfigUtil.Init();
        Assert.False(ConfigUtil.GetBoolField(ConfigType.USE_QUICK_LOGIN));
        Assert.Equal(string.Empty, ConfigUtil.GetStringField(ConfigType.MetaVersion));
    }
}
