/*
 * Checks the world-map helpers: LYMapUtil sprite lookup from a template, hive borders, prefab
 * placement, monster status and timed moves; LYSvrMapUtil prefab pooling; block samples read
 * through the asset update manifests; and the clouds and birds of CloudBirdAniControl. LYMapUtil
 * and AssetUpdateManager hold static state, so Dispose uninitialises them and releases the sample
 * bytes before stopping the game. Random is seeded with 9 so the cloud and bird start sides and
 * picks repeat.
 */
using System;
using UnityEngine;
using Xunit;

// The world-map helpers that Lua calls (LYMapUtil, LYSvrMapUtil) and the clouds and birds drifting over the map.
public class MapTests : IDisposable
{
    public MapTests()
    {
        PlayerLoop.Reset();
        UnityEngine.Random.InitState(9);
        Manager.Init();
    }

    public void Dispose()
    {
        LYMapUtil.UnInit();
        LYMapUtil.ReleaseSampleBytes();
        AssetUpdateManager.UnInit();
        TestSupport.StopGame();
    }

    /// <summary>
    /// Makes a named SpriteRenderer child at a local position; a null parent leaves it at the root.
    /// </summary>
    static SpriteRenderer Sprite(Transform parent, string name, Sprite sprite, Vector3 position)
    {
        SpriteRenderer sr = new GameObject(name, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        sr.transform.SetParent(parent, false);
        sr.transform.localPosition = position;
        sr.sprite = sprite;
        return sr;
    }

    [Fact]
    public void Map_sprites_are_looked_up_from_the_template_and_prefabs_are_placed_in_their_slots()
    {
        Sprite grass = new Sprite { name = "0-01-02" };
        Sprite line = new Sprite { name = "worldmap_hive_line" };
        Transform template = new GameObject("map_under").transform;
        Sprite(template, "grass", grass, new Vector3(1f, 2f, 0f));
        Sprite(template, "line", line, Vector3.zero);
        // The template's children are the lookup source; a sprite looked up by name also gives its
        // template child's local position, as the tile check shows with (1, 2, 0).
        LYMapUtil.InitMapUnder(template);

        SpriteRenderer tile = Sprite(null, "tile", null, Vector3.zero);
        LYMapUtil.SetMapSprite(tile.transform, "0-01-02");
        Assert.Same(grass, tile.sprite);
        Assert.Equal(new Vector3(1f, 2f, 0f), tile.transform.localPosition);

        Transform hive = new GameObject("hive").transform;
        foreach (string side in new[] { "left_root", "right_root", "top_root", "bottom_root" })
        {
            Sprite(hive, side, grass, Vector3.zero);
        }
        // For these arguments, the top and left borders get the line sprite and the right and
        // bottom borders are cleared.
        LYMapUtil.SetHiveSp(hive, null, 1);
        Assert.Same(line, hive.Find("top_root").GetComponent<SpriteRenderer>().sprite);
        Assert.Same(line, hive.Find("left_root").GetComponent<SpriteRenderer>().sprite);
        Assert.Null(hive.Find("right_root").GetComponent<SpriteRenderer>().sprite);
        Assert.Null(hive.Find("bottom_root").GetComponent<SpriteRenderer>().sprite);

        LYMapUtil.InitPrefabRoot(new GameObject("prefab_pool").transform);
        Transform slot = new GameObject("slot").transform;
        Transform loaded = null;
        // An action prefab is placed at once and handed to the callback.
        LYMapUtil.SetActionPrefab(slot, "action_march", t => loaded = t);
        Assert.Equal("action_march", slot.GetChild(0).name);
        Assert.Same(slot.GetChild(0), loaded);
        // A wild prefab is placed after a frame and replaces what the slot held, leaving one
        // child.
        LYMapUtil.SetWildPrefab(slot, "wild_monster_1", null);
        PlayerLoop.Frame();
        Assert.Equal("wild_monster_1", slot.GetChild(0).name);
        Assert.Equal(1, slot.childCount);

        // Status 3 puts the monster's animator into monster_die.
        LYMapUtil.SetMonsterStatus(slot, 3);
        Assert.True(slot.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("monster_die"));
        // The move from 0 to 10 starts halfway, at (5, 0, 0), and after 2 s of loop time sits at
        // the end point.
        LYMapUtil.SetActionMove(tile.transform, Vector3.zero, new Vector3(10f, 0f, 0f), true, 2f, 4f);
        Assert.Equal(new Vector3(5f, 0f, 0f), tile.transform.localPosition);
        PlayerLoop.Advance(2f);
        DragonFeedTests.Near(new Vector3(10f, 0f, 0f), tile.transform.localPosition);

        // After UnInit, the lookup no longer finds template sprites and the tile keeps grass.
        LYMapUtil.UnInit();
        LYMapUtil.SetMapSprite(tile.transform, "worldmap_hive_line");
        Assert.Same(grass, tile.sprite);
    }

    [Fact]
    public void Server_map_prefabs_are_pooled_and_placed_back_in_their_slot()
    {
        const string path = "UI/Scene/WorldMap/PrefabWild/";
        LYSvrMapUtil.InitPrefabRoot(new GameObject("svr_pool").transform);
        Transform slot = new GameObject("svr_slot").transform;
        // Swapping names keeps one child in the slot, and going back to wild_monster_1 returns the
        // very same transform from the pool.
        LYSvrMapUtil.SetPrefab(slot, path, "wild_monster_1");
        Transform first = slot.GetChild(0);
        Assert.Equal("wild_monster_1", first.name);

        LYSvrMapUtil.SetPrefab(slot, path, "wild_monster_2");
        Assert.Equal(1, slot.childCount);
        Assert.Equal("wild_monster_2", slot.GetChild(0).name);

        LYSvrMapUtil.SetPrefab(slot, path, "wild_monster_1");
        Assert.Equal(1, slot.childCount);
        Assert.Same(first, slot.GetChild(0));
    }

    [Fact]
    public void Block_samples_are_read_by_name_from_the_blocksample_package()
    {
        // the install package's blocksample package, built from the shipped samples
        TestSupport.NoAssetFiles();
        // Each shipped BlockData sample is written under a lowercase name into the install
        // directory, with a matching manifest entry carrying the ---.force suffix.
        string raw = TestSupport.Raw;
        string entries = "";
        byte[][] samples = new byte[2][];
        for (int i = 0; i < 2; i++)
        {
            string name = "BlockData" + (i + 1);
            samples[i] = Resources.Load<TextAsset>("blocksample/" + name).bytes;
            TestSupport.Write(raw + "blocksample/" + name.ToLower() + ".bytes", samples[i]);
            entries += (i > 0 ? "," : "") + "\"" + name.ToLower() + ".bytes---.force\":" + TestSupport.Entry(samples[i]);
        }
        string files = "{\"blocksample\":{" + entries + "}}";
        TestSupport.InstallManifests("http://127.0.0.1:9", "{\"blocksample\":{\"md5\":\"p\",\"size\":1,\"ts\":\"1\",\"op_md5\":\"o\"}}", files, files);
        AssetUpdateManager.Init();
        // The base-file check runs with an empty dictionary after Init, as this sequence requires,
        // so the package can be read before samples are loaded.
        AssetUpdateManager.CheckBaseFile(new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>());

        LYMapUtil.InitSamples("[\"BlockData1\",\"BlockData2\"]");
        // GetSampleBytes returns index + 1 and sets LYMapUtil.bytes to that sample; index 1 is
        // read before 0 to show each call replaces the bytes.
        Assert.Equal(2, LYMapUtil.GetSampleBytes(1));
        Assert.Equal(samples[1], LYMapUtil.bytes);
        Assert.Equal(1, LYMapUtil.GetSampleBytes(0));
        Assert.Equal(samples[0], LYMapUtil.bytes);
        // Index 2 is past the two names, so the call returns -1 and clears bytes.
        Assert.Equal(-1, LYMapUtil.GetSampleBytes(2));
        Assert.Null(LYMapUtil.bytes);
    }

    [Fact]
    public void Clouds_and_birds_enter_at_the_area_edge_drift_across_and_are_given_back_at_the_end()
    {
        CloudBirdAniControl ctl = new GameObject("cloud_bird").AddComponent<CloudBirdAniControl>();
        GameObject cloud = new GameObject("cloud");
        cloud.transform.SetParent(ctl.transform, false);
        new GameObject("CloudSpriteRender", typeof(SpriteRenderer)).transform.SetParent(cloud.transform, false);
        CloudAni cloud_ani = cloud.AddComponent<CloudAni>();
        // An area of 100 x 60 puts a cloud 10 beyond the half sizes: x = ±60 or z = ±40.
        cloud_ani.Init(ctl, new Vector2(100f, 60f), 2f, 3);
        cloud_ani.CloudRandomMove(Vector3.zero);
        Vector3 start = cloud.transform.localPosition;
        // 10 beyond the area's half size on one side
        Assert.True(Math.Abs(Math.Abs(start.x) - 60f) < 1e-3f || Math.Abs(Math.Abs(start.z) - 40f) < 1e-3f, "start " + start);
        Transform image = cloud.transform.Find("CloudSpriteRender");
        Assert.StartsWith("7_97_", image.GetComponent<SpriteRenderer>().sprite.name);
        // The scale argument 2 becomes the image's x and y scale, with z left at 1.
        Assert.Equal(new Vector3(2f, 2f, 1f), image.localScale);

        GameObject bird = new GameObject("bird");
        bird.transform.SetParent(ctl.transform, false);
        Transform pos_root = new GameObject("pos_root").transform;
        pos_root.SetParent(bird.transform, false);
        new GameObject("MapBird").transform.SetParent(pos_root, false);
        BirdAnim bird_anim = bird.AddComponent<BirdAnim>();
        bird_anim.Init(ctl, new Vector2(100f, 60f), 1f, 3);
        bird_anim.BirdRandomMove(Vector3.zero);
        // One frame builds a single flock under pos_root, whose birds start more than 20 apart.
        PlayerLoop.Frame();
        Transform flock = pos_root.GetChild(0);
        Assert.Equal(1, pos_root.childCount);
        Assert.Equal("MapBird", flock.name);
        // the birds of the flock are set apart
        Assert.True((flock.GetChild(0).localPosition - flock.GetChild(1).localPosition).magnitude > 20f);

        PlayerLoop.Advance(5f);
        float moved = (cloud.transform.localPosition - start).magnitude;
        // 0.7 .. 1.5 times the move speed of 3 for 5 s
        Assert.InRange(moved, 10f, 23f);
        // The cloud heads inward, so it is nearer the centre than where it started.
        Assert.True((cloud.transform.localPosition - Vector3.zero).magnitude < start.magnitude);
        PlayerLoop.Advance(16f);
        // By 21 s both objects are destroyed, which Unity's == null reports.
        Assert.True(cloud == null);
        Assert.True(bird == null);
    }
}
