/*
 * Tests that RPGSelectChapterManager builds and clears a chapter map in response to
 * RPGSelectChapter:allAction messages. The constructor lays out the roots the manager looks under,
 * adds the manager, and loads map 1 under scene_root. Send wraps a JSON string under the str key
 * and broadcasts it. The single test sends message types in order, because later messages act on
 * nodes and models that earlier ones created.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

// RPGSelectChapterManager builds its chapter map from the "RPGSelectChapter:allAction" messages that Lua sends
public class RpgChapterTests : IDisposable
{
    readonly Transform m_root;

    public RpgChapterTests()
    {
        PlayerLoop.Reset();
        TestSupport.NoAssetFiles();
        Manager.Init();
        m_root = new GameObject("rpg_select_chapter").transform;
        Transform model_root = new GameObject("model_root").transform;
        model_root.parent = m_root;
        foreach (string name in new[] { "hero_model_root", "monster_model_root", "eff_root", "bubble_root" })
        {
            new GameObject(name).transform.parent = model_root;
        }
        GameObject scene_root = new GameObject("scene_root");
        scene_root.transform.parent = m_root;
        m_root.gameObject.AddComponent<RPGSelectChapterManager>();
        // Loaded synchronously, so the map exists before the first message arrives.
        ResMgr.LoadPrefab("UI/Scene/RPGSelectChapter/RpgSelectChapter_map_1", null, null, scene_root);
    }

    public void Dispose()
    {
        TestSupport.StopGame();
    }

    static void Send(string json)
    {
        Hashtable msg = new Hashtable();
        msg["str"] = json;
        MsgManager.Broadcast(MsgHelper.Action("RPGSelectChapter", "allAction"), msg);
    }

    Transform Find(string path)
    {
        return m_root.Find(path);
    }

    [Fact]
    public void Messages_build_the_chapter_nodes_monster_and_effect()
    {
        const string chapter = "scene_root/RpgSelectChapter_map_1/chapter_root/";
        // Type 1 for chapter 1 starts with its nodes, roads and result items hidden.
        Send("{\"type\":1,\"chapter_id\":1}");
        Assert.False(Find(chapter + "unopened_node_root/unopened_node_1").gameObject.activeSelf);
        Assert.False(Find(chapter + "road_root/road_2").gameObject.activeSelf);
        Assert.False(Find(chapter + "resule_info_root/info_item_3").gameObject.activeSelf);

        // Type 13 puts an unopened node prefab at the given index, and type 12 puts an opened node
        // prefab there.
        Send("{\"type\":13,\"nodeIndex\":1,\"isShow\":true,\"needAnim\":false}");
        Send("{\"type\":12,\"nodeIndex\":3,\"isShow\":true,\"needAnim\":false}");
        Assert.NotNull(Find(chapter + "unopened_node_root/unopened_node_1/RPG_unopened_node"));
        Assert.NotNull(Find(chapter + "opened_node_root/opened_node_3/RPG_opened_node"));

        // a monster without a model falls back to dragon 10021; it sinks into place
        Send("{\"type\":6,\"cardType\":404,\"stage\":1}");
        Transform monster = Find("model_root/monster_model_root/monster");
        Assert.NotNull(monster);
        // With animation, type 7 starts the monster at height 20. After 0.5 s it rests 0.2 above
        // the target, at (1, 2.2, 3).
        Send("{\"type\":7,\"target_pos\":\"1,2,3\",\"needAnim\":true}");
        Assert.Equal(20f, monster.position.y);
        PlayerLoop.Advance(0.5f);
        Assert.True((monster.position - new Vector3(1, 2.2f, 3)).magnitude < 1e-4f);

        // Type 18 with showEff adds an eff object under eff_root.
        Send("{\"type\":18,\"showEff\":true}");
        Assert.NotNull(Find("model_root/eff_root/eff"));

        // After a frame, type 20 clears the map under scene_root and the monster.
        Send("{\"type\":20}");
        PlayerLoop.Frame();
        Assert.Equal(0, Find("scene_root").childCount);
        Assert.Equal(0, Find("model_root/monster_model_root").childCount);
    }
}
