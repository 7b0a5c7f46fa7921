/*
 * Static tables travel as protobuf or JSON bytes. SvrMetaManager.LoadStaticFiles loads the install
 * package files listed under static_files into BinDatabase. BinDatabase queues updates with
 * sequence numbers, Database takes tables out of it, and GameData and DocmData deserialize
 * protobuf tables for lookups. BaseDataUtil turns JSON into lists and dictionaries and back. Both
 * the constructor and Dispose re-init BinDatabase, Database, GameData and DocmData, so tables
 * added by one test do not reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using game_main;
using UnityEngine;
using Xunit;

// Static tables: the install package's protobuf files, the table store, the lookups and BaseDataUtil
public class StaticDataTests : IDisposable
{
    public StaticDataTests()
    {
        PlayerLoop.Reset();
        GameUtil.IsPlaying = true;
        BinDatabase.Init();
        Database.Init();
        GameData.Init();
        DocmData.Init();
        TestSupport.NoAssetFiles();
    }

    public void Dispose()
    {
        AssetUpdateManager.UnInit();
        TestSupport.StopGame();
        BinDatabase.Init();
        Database.Init();
        GameData.Init();
        DocmData.Init();
    }

    /// <summary>
    /// Serializes with protobuf-net to the bytes a table holds.
    /// </summary>
    static byte[] Proto<T>(T t)
    {
        MemoryStream ms = new MemoryStream();
        ProtoBuf.Serializer.Serialize(ms, t);
        return ms.ToArray();
    }

    /// <summary>
    /// Wraps a serialized message under a table name, the form a ClientResponse carries in
    /// table_dom_data.
    /// </summary>
    static client_netio_protocol.TableDomData Table<T>(string name, T t)
    {
        client_netio_protocol.TableDomData table = new client_netio_protocol.TableDomData();
        table.table_name = name;
        table.dom_data = Proto(t);
        return table;
    }

    /// <summary>
    /// One card with id 7, used by the loading and lookup tests.
    /// </summary>
    static game_card_dob Cards()
    {
        game_card_dob cards = new game_card_dob();
        cards.list.Add(new game_card_dob.Card { id = 7 });
        return cards;
    }

    [Fact]
    public void LoadStaticFiles_puts_the_install_package_tables_into_BinDatabase()
    {
        string[] files = { "game", "sub_game", "document_english", "sub_document_english", "equip", "op_guide", "op_dungeon_config",
            "op_dungeon_scene", "op_general_effect", "op_default_skill_effect", "op_skill_show", "op_wild", "op_slg_config", "op_npc_config" };
        StringBuilder list = new StringBuilder();
        foreach (string f in files)
        {
            // Each entry looks like "op_wild.bytes.txt---.option":{...}; every entry after the
            // first gets a leading comma.
            list.Append(list.Length == 0 ? "" : ",").Append("\"" + f + ".bytes.txt---.option\":{\"md5\":\"m\",\"size\":1,\"ts\":1}");
        }
        string pkg = "{\"static_files\":{" + list + "}}";
        TestSupport.InstallManifests("http://127.0.0.1:1", "{}", pkg, pkg);
        // Install package folder of the static_files package.
        string dir = Application.streamingAssetsPath + "/AssetSvr/Android/static_files/";
        foreach (string f in files)
        {
            // op_ files hold JSON naming themselves, e.g. {"op_wild":1}; the others start empty,
            // and game is replaced by a ClientResponse below.
            TestSupport.Write(dir + f + ".bytes.txt", f.StartsWith("op_") ? Encoding.UTF8.GetBytes("{\"" + f + "\":1}") : new byte[0]);
        }
        client_netio_protocol.ClientResponse game = new client_netio_protocol.ClientResponse();
        game.table_dom_data.Add(Table("game_card_dob", Cards()));
        TestSupport.Write(dir + "game.bytes.txt", Proto(game));
        AssetUpdateManager.Init();
        AssetUpdateManager.CheckBaseFile(new Dictionary<string, List<string>>());

        Assert.True(SvrMetaManager.LoadStaticFiles());
        Assert.True(BinDatabase.GetSeqNo("game_card_dob") > 0);
        Assert.Equal(7, GameData.GetCardByID(7).id);
        // op_ tables are stored as the raw file bytes.
        Assert.Equal("{\"op_wild\":1}", Encoding.UTF8.GetString(BinDatabase.GetTable("op_wild").m_data));

        // With one listed file gone, loading reports failure.
        File.Delete(dir + "op_npc_config.bytes.txt");
        Assert.False(SvrMetaManager.LoadStaticFiles());
    }

    [Fact]
    public void BinDatabase_keeps_order_and_sequence_numbers_and_never_pops_static_tables()
    {
        BinDatabase.AddTable("op_a", 0, new byte[] { 1 });
        BinDatabase.AddTable("game_x", 0, new byte[] { 2 });
        // Sequence numbers count every AddTable call: op_a gets 1, game_x 2, the second op_a 3,
        // and each data byte carries the same number.
        BinDatabase.AddTable("op_a", 1, new byte[] { 3 });

        Assert.Equal(1, BinDatabase.GetSeqNo("op_a"));
        // GetSeqNo and PopTable work on the oldest queued item of a name; once that queue is
        // empty, the number is 0 and PopTable gives null.
        Assert.Equal(1, BinDatabase.PopTable("op_a").m_data[0]);
        Assert.Equal(3, BinDatabase.GetSeqNo("op_a"));
        BinTableItem second = BinDatabase.PopTable("op_a");
        Assert.Equal(1, second.m_update_type);
        Assert.Equal(0, BinDatabase.GetSeqNo("op_a"));
        Assert.Null(BinDatabase.PopTable("op_a"));
        // game_x is never popped but stays readable through GetTable.
        Assert.Null(BinDatabase.PopTable("game_x"));
        Assert.Equal(2, BinDatabase.GetTable("game_x").m_data[0]);
        // PopUpdateTable returns each updated name once, in order of first addition.
        Assert.Equal("op_a", BinDatabase.PopUpdateTable());
        Assert.Equal("game_x", BinDatabase.PopUpdateTable());
        Assert.False(BinDatabase.HasTableUpdate());

        BinDatabase.AddTable("op_b", 0, new byte[] { 4 });
        // Database takes op_b out of BinDatabase; a later AddTable refreshes that same TableItem
        // in place.
        TableItem item = Database.GetTable("op_b");
        Assert.Equal(4, item.m_data[0]);
        Assert.Null(BinDatabase.GetTable("op_b"));
        BinDatabase.AddTable("op_b", 0, new byte[] { 5 });
        Assert.Same(item, Database.GetTable("op_b"));
        Assert.Equal(5, item.m_data[0]);
        Assert.Equal(5, Database.GetTable("op_b").m_data[0]);
    }

    [Fact]
    public void GameData_and_DocmData_look_up_the_protobuf_tables()
    {
        game_skill_effect effects = new game_skill_effect();
        game_skill_effect.SkillEffect burn = new game_skill_effect.SkillEffect { id = 3 };
        burn.list.Add(40);
        effects.list.Add(burn);
        game_card_ability_new ability = new game_card_ability_new();
        game_card_ability_new.CardAbilityNew star5 = new game_card_ability_new.CardAbilityNew { id = 5 };
        star5.list.AddRange(new[] { 10100, 10200 });
        ability.list.Add(star5);
        doc_main.doc_skill_effect names = new doc_main.doc_skill_effect();
        names.list.Add(new doc_main.doc_skill_effect.NameDescStruct { id = 3, name = "Burn" });
        BinDatabase.AddTable("game_card_dob", 0, Proto(Cards()));
        BinDatabase.AddTable("game_skill_effect", 0, Proto(effects));
        BinDatabase.AddTable("game_battle_const", 0, Proto(new game_battle_const { a0 = 12 }));
        BinDatabase.AddTable("game_card_ability_new", 0, Proto(ability));
        BinDatabase.AddTable("doc_skill_effect", 0, Proto(names));

        Assert.Equal(7, GameData.GetCardByID(7).id);
        Assert.Null(GameData.GetCardByID(8));
        Assert.Equal(40, GameData.GetSkillEffectByID(3).list[0]);
        Assert.Null(GameData.GetSkillEffectByID(4));
        Assert.Equal(12, GameData.GetBattleConst().a0);
        // Star level indexes the id's list from 1: level 2 gives the second value, 10200, and
        // level 99 stays at the last value.
        Assert.Equal(10200, GameData.GetCardAbilityByStarLevel(5, 2));
        Assert.Equal(10200, GameData.GetCardAbilityByStarLevel(5, 99));
        // An id with no row gives 10000.
        Assert.Equal(10000, GameData.GetCardAbilityByStarLevel(6, 1));
        Assert.Equal("Burn", DocmData.GetSkillEffectNameById(3));
        // Missing names come back as "not exist: " plus the id.
        Assert.Equal("not exist: 4", DocmData.GetSkillEffectNameById(4));
        Assert.Equal(1000, GameData.GetCardSkillTime(1, 1, false));
        Assert.Equal(500, GameData.GetSoulProtectedTime());
    }

    /// <summary>
    /// Minimal BaseData for these tests: parsing fails without an x field, and ToString writes the
    /// same JSON back.
    /// </summary>
    class Pt : BaseData
    {
        public int x;

        public bool TryParse(JSONObject json)
        {
            if (!json.HasField("x"))
            {
                return false;
            }
            x = json["x"].AsInt();
            return true;
        }

        public override string ToString()
        {
            return "{\"x\":" + x + "}";
        }
    }

    [Fact]
    public void BaseDataUtil_parses_and_writes_back_lists_and_dictionaries()
    {
        List<int> ints;
        Assert.True(BaseDataUtil.TryParse(new JSONObject("[1,2,3]"), out ints));
        Assert.Equal("[1,2,3]", BaseDataUtil.ToJson(ints).ToString());
        Dictionary<string, long> longs;
        // 5000000000 is beyond int range, so the value round-trips only as a long.
        Assert.True(BaseDataUtil.TryParse(new JSONObject("{\"a\":5000000000}"), out longs));
        Assert.Equal("{\"a\":5000000000}", BaseDataUtil.ToJson(longs).ToString());

        Dictionary<int, Pt> pts;
        // Object keys "1" and "2" become int keys.
        Assert.True(BaseDataUtil.TryParse(new JSONObject("{\"1\":{\"x\":10},\"2\":{\"x\":20}}"), out pts));
        Assert.Equal(20, pts[2].x);
        Assert.Equal("{\"1\":{\"x\":10},\"2\":{\"x\":20}}", BaseDataUtil.ToJson(pts).ToString());
        List<Pt> pt_list;
        Assert.True(BaseDataUtil.TryParse(new JSONObject("[{\"x\":1}]"), out pt_list));
        Assert.Equal("[{\"x\":1}]", BaseDataUtil.ToJson(pt_list).ToString());

        // One element failing its own TryParse fails the whole list, and a plain number is not a
        // list.
        Assert.False(BaseDataUtil.TryParse(new JSONObject("[{\"y\":1}]"), out pt_list));
        Assert.False(BaseDataUtil.TryParse(new JSONObject("7"), out ints));
    }
}
