/*
 * Tests for the static TelnoNex helpers: each calls a helper directly and checks its return value,
 * the messages it broadcasts, or the engine state it changes. Some tests change state the whole
 * process shares, such as SystemInfo fields, the current culture and message listeners. Those
 * tests push a restoring action onto m_undo, and Dispose runs the actions and then resets the
 * player loop, so the next test starts from defaults. The battle, siege and dragon-feed tests
 * first load their tables or scene, then drive TelnoNex's start, pause and change calls and
 * inspect the objects those calls build.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Game.Tests.Battle;
using UnityEngine;
using Xunit;

// TelnoNex, the helpers that Lua calls: md5, "[x]" params, JSON to messages, device tier, and the forwarders
public class TelnoNexTests : IDisposable
{
    /// <summary>
    /// Restoring actions added by tests, run in the order added by Dispose, which xUnit calls even
    /// when an assertion fails earlier in the test.
    /// </summary>
    readonly List<Action> m_undo = new List<Action>();

    public TelnoNexTests()
    {
        // xUnit builds a new instance for every test, so the player loop is reset before each test
        // body.
        PlayerLoop.Reset();
    }

    public void Dispose()
    {
        // Every undo action runs first, then the loop is reset a second time so no frame state
        // leaks into the next test.
        m_undo.ForEach(a => a());
        PlayerLoop.Reset();
    }

    [Fact]
    public void Md5OfBytesAndOfAFileIsLowerCaseHex()
    {
        // The expected hex is the MD5 of the three ASCII bytes "abc". The byte overload and the
        // file overload must both give it, in lowercase.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", TelnoNex.GetMd5(Encoding.UTF8.GetBytes("abc")));
        // The persistent data path sits under the temp folder TestEnv sets up. Its directory may
        // not exist yet, so it is created before writing.
        string file = Path.Combine(TelnoNex.GetPersistentDataPath(), "md5_test.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, "abc");
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", TelnoNex.GetFileMd5(file));
        File.Delete(file);
        // After the delete, GetFileMd5 must throw exactly System.Exception, because Assert.Throws
        // rejects subclasses. The message must begin with the given prefix.
        Exception e = Assert.Throws<Exception>(() => TelnoNex.GetFileMd5(file));
        Assert.StartsWith("GetMD5HashFromFile() fail", e.Message);
    }

    [Fact]
    public void ParamListsGoInAndOutOfNames()
    {
        // Each value becomes one bracketed segment, in order: {3, 7} gives "[3][7]". A null single
        // param gives the empty string.
        Assert.Equal("[3][7]", TelnoNex.AddParamList(new object[] { 3, 7 }));
        Assert.Equal(string.Empty, TelnoNex.AddParam(null));
        // Bracket contents come back as strings whether the brackets sit after the text or before
        // it. An opening bracket with no close, as in "item[", yields nothing. Util.GetParamList
        // returns the same values as a List.
        Assert.Equal(new[] { "3", "7" }, TelnoNex.GetParamList("item[3][7]"));
        Assert.Equal(new[] { "12" }, TelnoNex.GetParamList("item[12]"));
        Assert.Equal(new[] { "4", "b" }, TelnoNex.GetParamList("[4][b]card"));
        Assert.Equal(new List<string> { "4", "b" }, Util.GetParamList("[4][b]card"));
        Assert.Empty(TelnoNex.GetParamList("item["));
        // RemoveParamList renames the transform in place: the leading "[3][7]" is stripped and
        // "item" remains.
        Transform t = new GameObject("[3][7]item").transform;
        TelnoNex.RemoveParamList(t);
        Assert.Equal("item", t.name);
    }

    // [event, params: [key, type, value]]: the first of a key wins, unknown types are dropped
    [Fact]
    public void JsonBecomesMessagesWithTypedParams()
    {
        List<KeyValuePair<string, Hashtable>> got = new List<KeyValuePair<string, Hashtable>>();
        // Here "n" arrives first as 3 and then as 4, and 3 is kept, while "x" with type "list" is
        // discarded. That leaves four entries, converted to a string, a bool, an int and a float.
        // The second event has an empty params array and still yields a callback, with an empty
        // table.
        TelnoNex.GetMsgParamsByString("[{\"event\":\"Shop:action_open\",\"params\":[[\"name\",\"string\",\"gem\"],[\"on\",\"bool\",\"true\"]," +
            "[\"n\",\"int\",\"3\"],[\"f\",\"float\",\"1.5\"],[\"n\",\"int\",\"4\"],[\"x\",\"list\",\"q\"]]},{\"event\":\"Bag:action_open\",\"params\":[]}]",
            (e, p) => got.Add(new KeyValuePair<string, Hashtable>(e, p)));
        Assert.Equal(2, got.Count);
        Assert.Equal("Shop:action_open", got[0].Key);
        Hashtable p0 = got[0].Value;
        Assert.Equal(4, p0.Count);
        Assert.Equal("gem", p0["name"]);
        Assert.Equal(true, p0["on"]);
        Assert.Equal(3, p0["n"]);
        Assert.Equal(1.5f, p0["f"]);
        Assert.Empty(got[1].Value);

        // A single object instead of an array, and text that is not JSON, both produce no
        // callback, so the count stays at two.
        TelnoNex.GetMsgParamsByString("{\"event\":\"Shop:action_open\"}", (e, p) => got.Add(default));
        TelnoNex.GetMsgParamsByString("not json", (e, p) => got.Add(default));
        Assert.Equal(2, got.Count);
    }

    [Theory]
    [InlineData(1400, 4000, 2048, "low")]
    [InlineData(2000, 2000, 2048, "low")]
    [InlineData(2400, 4000, 512, "low")]
    [InlineData(2000, 3000, 1024, "medium")]
    [InlineData(2400, 4000, 1024, "high")]
    public void AndroidDeviceTierComesFromSystemInfo(int cpu, int mem, int gfx, string tier)
    {
        // The three SystemInfo values are saved before being overwritten, and the undo writes them
        // back after the test.
        int[] old = { SystemInfo.processorFrequency, SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize };
        m_undo.Add(() => { SystemInfo.processorFrequency = old[0]; SystemInfo.systemMemorySize = old[1]; SystemInfo.graphicsMemorySize = old[2]; });
        SystemInfo.processorFrequency = cpu;
        SystemInfo.systemMemorySize = mem;
        SystemInfo.graphicsMemorySize = gfx;
        // Each row must make exactly one of the three predicates true. Row 1 differs from the high
        // row only in frequency (1400), and row 3 only in graphics memory (512); both are low. Row
        // 4, with 2000 and 3000, is medium.
        Assert.Equal(tier == "low", TelnoNex.IsLowProfileDevice());
        Assert.Equal(tier == "medium", TelnoNex.IsMediumProfileDevice());
        Assert.Equal(tier == "high", TelnoNex.IsHighProfileDevice());
    }

    [Fact]
    public void StartBattleRunsTheCardBattleOfItsInput()
    {
        // One player card with id 11 faces one level card with id 21.
        BattleInput input = new BattleInput();
        input.players = BattleInput.Card(11, BattleTables.Knight, 3000, 1000, 120);
        input.levels.Add(BattleInput.Card(21, BattleTables.Goblin, 300, 10, 100));
        // The tables are loaded after the input is built but before StartBattle, which runs the
        // battle from them.
        BattleTables.Load();
        // StartBattle takes the serialized input and completes the battle within the call. Right
        // afterwards the dungeon info shows the battle ended and won, with player id 11 first.
        TelnoNex.StartBattle(input.ToString());
        BSMDungeonInfo di = BattleStateManager.GetInstance().DungeonInfo;
        Assert.True(di.is_end);
        Assert.Equal(1, di.is_win);
        Assert.Equal(11, di.static_info.player_list[0].base_info.id);
    }

    [Fact]
    public void SlgForwardersStartPauseAndEndTheSiegeBattle()
    {
        Game.Tests.SLG.SLGTables.Load();
        GameObject scene = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("SLG/slg_battle_scene"));
        // Sums the current troop count over the scene's attacking troops; it is re-evaluated on
        // each call.
        Func<int> attackers = () => scene.GetComponentsInChildren<SLGBattleAITroop>().Where(t => t.IsAttacker).Sum(t => t.Group.m_current_num);
        TelnoNex.StartSLGBattle(Game.Tests.SLG.SLGTables.Input(false, false));
        // Just after the start the attackers total 2000. Up to 600 frames are pumped until that
        // total first drops, which shows the battle advances frame by frame.
        Assert.Equal(2000, attackers());
        for (int i = 0; i < 600 && attackers() == 2000; i++)
        {
            PlayerLoop.Frame();
        }
        Assert.True(attackers() < 2000);
        // Pause and resume act on the global time scale, setting it to 0 and then back to 1.
        TelnoNex.PauseSLGBattle();
        Assert.Equal(0f, Time.timeScale);
        TelnoNex.ResumeSLGBattle();
        Assert.Equal(1f, Time.timeScale);
        TelnoNex.EndSLGBattle(string.Empty);
    }

    [Fact]
    public void DragonFeedForwardersStartAndChangeTheDragon()
    {
        // the feed scene as the city tests lay it out
        using (new DragonFeedTests())
        {
            string config = Resources.Load<TextAsset>("ui/scene/dragonfeed/config").text;
            Transform dragons = GameObject.Find("dragon_feed/dragon_root").transform;
            // The start call places the dragon named by dragon_model_name under dragon_root at
            // once.
            TelnoNex.StartDragonFeed("{\"dragon_model_name\":\"dragon_10001_1\",\"dragon_type\":1,\"is_guiding\":true}", config);
            Assert.Equal("dragon_10001_1", dragons.GetComponentInChildren<DragonFeedCtl>().name);
            TelnoNex.ChangeFeedDragon("{\"dragon_model_name\":\"dragon_10002_1\",\"dragon_type\":2,\"is_guiding\":false}", config);
            // The replacement dragon appears only after a frame, so one frame is pumped before its
            // name is checked.
            PlayerLoop.Frame();
            Assert.Equal("dragon_10002_1", dragons.GetComponentInChildren<DragonFeedCtl>().name);
        }
    }

    [Fact]
    public void LuaMessagesCarryTheirJson()
    {
        // Listen also registers its own removal in m_undo, so the listener is gone after Dispose.
        List<Hashtable> echo = TestSupport.Listen("Test:action_echo", m_undo);
        // The JSON is passed on unparsed: the whole string arrives under "str" in the single
        // broadcast.
        TelnoNex.BroadcastMsgToCsharp("Test:action_echo", "{\"auto\":true}");
        Assert.Equal("{\"auto\":true}", Assert.Single(echo)["str"]);
    }

    [Fact]
    public void JsonFloatsKeepTheirPointInACommaLocale()
    {
        System.Globalization.CultureInfo was = System.Globalization.CultureInfo.CurrentCulture;
        m_undo.Add(() => System.Globalization.CultureInfo.CurrentCulture = was);
        // The German culture writes decimals with a comma; the undo added above restores the
        // previous culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        StringBuilder json = new StringBuilder();
        // AddJsonFloat appends the quoted key, a colon, the value and a trailing comma. It writes
        // 0.25 with a point whatever the current culture.
        TelnoNex.AddJsonFloat(ref json, "value", 0.25f);
        Assert.Equal("\"value\":0.25,", json.ToString());
    }
}
