/*
 * Tests ResMgr's pools over built-in Resources. It covers how a low-memory device is graded and
 * strips leveled assets and particles, how each asset kind loads into its parent, how a pool keeps
 * an asset until it is unloaded, how white lists and the can-remove switch survive clears, what a
 * missing asset does, and how a full ObjectPoolPro evicts. Dispose restores the faked memory size
 * and stops the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// ResMgr's pools over the build's Resources (no server file list, so every load ends in Resources.Load)
public class ResMgrTests : IDisposable
{
    /// <summary>
    /// Saved so that Dispose can undo the 1500 MB memory size that the low-device tests set.
    /// </summary>
    readonly int m_memory = SystemInfo.systemMemorySize;

    public ResMgrTests()
    {
        PlayerLoop.Reset();
        TestSupport.NoAssetFiles();
    }

    public void Dispose()
    {
        SystemInfo.systemMemorySize = m_memory;
        TestSupport.StopGame();
    }

    /// <summary>
    /// Pool keys are lower-cased asset paths, for example 3dui/low/character_hy/dragon_10021_1.
    /// </summary>
    static bool InPool(string pool, string key)
    {
        object obj = null;
        return ResMgr.pool_dic[pool].GetObject(key, ref obj);
    }

    [Fact]
    public void A_low_device_grades_its_pools_and_leveled_assets()
    {
        SystemInfo.systemMemorySize = 1500;
        Manager.Init();
        Assert.True(ResMgr.IsLowProfileDevice());
        Assert.Equal(12, ResMgr.pool_keys.Count);
        Assert.NotNull(Manager.GetManagerObj().GetComponent<DynamicLoadHelp>());

        GameObject tree = new GameObject("tree");
        new GameObject("h").transform.SetParent(tree.transform);
        new GameObject("m").transform.SetParent(tree.transform);
        tree.AddComponent<LeveledAsset>();
        GameObject rock = new GameObject("rock");
        Texture2D tex = new Texture2D(4, 4);
        rock.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { mainTexture = tex };
        rock.AddComponent<MipmapBiasByDeviceLevel>();
        PlayerLoop.Frame();

        // After one frame on a low device, the tree loses its h and m children and its
        // LeveledAsset, and MipmapBiasByDeviceLevel sets the texture's mipmap bias to 2.
        Assert.Equal(0, tree.transform.childCount);
        Assert.Null(tree.GetComponent<LeveledAsset>());
        Assert.Equal(2, tex.mipMapBias);
    }

    [Fact]
    public void A_prefab_loads_into_its_parent_at_once_or_after_a_frame()
    {
        Manager.Init();
        GameObject parent = new GameObject("parent");
        List<object> got = new List<object>();
        // LoadPrefab instantiates under the parent before it returns and passes the caller's
        // parameter, sync, to the callback.
        ResMgr.LoadPrefab("UI/Scene/RPGSelectChapter/RPG_opened_node", (p, t) => got.Add(p), "sync", parent);
        Transform child = parent.transform.Find("RPG_opened_node");
        Assert.NotNull(child);
        Assert.Equal(new object[] { "sync" }, got);

        ResMgr.LoadPrefabAsyn("UI/Scene/RPGSelectChapter/RPG_unopened_node", (p, t) => got.Add(t), null, parent);
        // The async variant parents the instance only after a frame, then passes the instance's
        // transform.
        Assert.Null(parent.transform.Find("RPG_unopened_node"));
        PlayerLoop.Frame();
        Assert.Equal(parent.transform.Find("RPG_unopened_node"), got[1]);

        ResMgr.LoadView("UI/Scene/RPGSelectChapter/RPG_unopened_node_boss", (p, t) => got.Add(t), null, parent);
        // LoadView also adds a ViewBaseLua to the instance.
        Assert.NotNull(((Transform)got[2]).GetComponent<ViewBaseLua>());
    }

    [Fact]
    public void Models_effects_and_scenes_load_by_name_from_the_low_and_high_paths()
    {
        Manager.Init();
        Transform parent = new GameObject("parent", typeof(UIRoot)).transform;
        parent.localPosition = new Vector3(5, 0, 0);
        parent.localScale = new Vector3(2, 2, 2);

        GameObject dragon = ResMgr.GetDragon("dragon_10021_1");
        Assert.Equal("dragon_10021_1", dragon.name);
        // GetDragon uses the low path by default. Passing false as the fourth argument loads from
        // the high path, and each version is pooled under its own key.
        Assert.True(InPool("Charactor", "3dui/low/character_hy/dragon_10021_1"));
        Assert.NotNull(ResMgr.GetDragon("dragon_10021_1", null, null, false));
        Assert.True(InPool("Charactor", "3dui/high/character_hy/dragon_10021_1"));

        GameObject eff = ResMgr.GetEffect("Eff_UI_guanqiaguangzhu", parent: parent);
        // Under a parent at (5, 0, 0) with scale 2, the effect still gets a zero local position,
        // an identity rotation and a unit local scale.
        Assert.Equal(parent, eff.transform.parent);
        Assert.Equal(Vector3.zero, eff.transform.localPosition);
        Assert.Equal(Quaternion.identity, eff.transform.localRotation);
        Assert.Equal(Vector3.one, eff.transform.localScale);

        Transform loaded = null;
        ResMgr.LoadEffect("Eff_UI_guanqiaguangzhu", (p, t) => loaded = t, null, parent.gameObject);
        Assert.True(loaded.GetComponent<ParticleSystem>().isPlaying);      // adapted to the UI root

        // On a normal device, a battle scene keeps its particle systems and an enabled Animator.
        GameObject scene = ResMgr.GetBattleScene("EN_weilong_01", null, null, false);
        Assert.NotNull(scene.GetComponentInChildren<ParticleSystem>());
        Assert.True(scene.GetComponentInChildren<Animator>().enabled);
    }

    [Fact]
    public void A_low_device_strips_the_particles_of_scenes()
    {
        SystemInfo.systemMemorySize = 1500;
        Manager.Init();
        Transform scene = null;
        ResMgr.GetBattleScene("EN_weilong_01", (p, t) => scene = t);
        PlayerLoop.Frame();
        // A low device removes the scene's particle systems and disables its Animator and
        // ParticleSystemUnscaledTime, including inactive ones.
        Assert.Null(scene.GetComponentInChildren<ParticleSystem>(true));
        Assert.False(scene.GetComponentInChildren<Animator>(true).enabled);
        Assert.False(scene.GetComponentInChildren<ParticleSystemUnscaledTime>(true).enabled);

        Transform lit = null;
        ResMgr.LoadScene("3dui/high/scene/EN_weilong_01", (p, t) => lit = t, null);
        // Loaded by its high path on a low device, the scene's ShaderSetGlobalVector is disabled.
        Assert.False(lit.GetComponent<ShaderSetGlobalVector>().enabled);
    }

    [Fact]
    public void The_pool_gives_the_same_asset_back_until_it_is_unloaded()
    {
        Manager.Init();
        const string path = "UI/Scene/RPGSelectChapter/RPG_opened_node";
        GameObject first = (GameObject)ResMgr.GetPrefab(path, null);
        Resources.UnloadAsset(first);       // a reload would now make a new asset
        // The pooled reference comes back rather than a reload, both to the direct call and to the
        // callback.
        Assert.Same(first, ResMgr.GetPrefab(path, null));
        GameObject got = null;
        ResMgr.GetPrefab(path, g => got = g);       // a C# callback, not a Lua one
        Assert.Same(first, got);

        ResMgr.UnLoadObject(path);
        // UnLoadObject removes the pool entry, so the next get loads a new asset.
        Assert.False(InPool("Prefab", path.ToLower()));
        Assert.NotSame(first, ResMgr.GetPrefab(path, null));
    }

    [Fact]
    public void The_white_list_keeps_assets_through_unload_and_clear()
    {
        Manager.Init();
        // A white-listed prefab stays pooled through UnLoadObject.
        ResMgr.SetPrefabWhiteList("prefab/ui/label_font", true);
        ResMgr.LoadObject("prefab/ui/label_font", null);
        ResMgr.UnLoadObject("prefab/ui/label_font");
        Assert.True(InPool("Prefab", "prefab/ui/label_font"));

        ResMgr.GetEffect("Eff_UI_guanqiaguangzhu");
        ResMgr.GetDragon("dragon_10021_1");
        ResMgr.SetEffectWhiteList("Eff_UI_guanqiaguangzhu", true);
        ResMgr.ClearEffectObjList();
        ResMgr.ClearCharactorObjList();
        // Clearing keeps the white-listed effect but drops the dragon, which is not white-listed.
        Assert.True(InPool("Effect", "3dui/high/effects/eff_ui_guanqiaguangzhu"));
        Assert.False(InPool("Charactor", "3dui/low/character_hy/dragon_10021_1"));

        ResMgr.SetEffectWhiteList("Eff_UI_guanqiaguangzhu", false);
        // With can-remove off, a clear keeps even an effect that is not white-listed. Turning it
        // back on lets the next clear drop the effect.
        ResMgr.SetEffectCanRemove(false);
        ResMgr.ClearEffectObjList();
        Assert.True(InPool("Effect", "3dui/high/effects/eff_ui_guanqiaguangzhu"));
        ResMgr.SetEffectCanRemove(true);
        ResMgr.ClearEffectObjList();
        Assert.False(InPool("Effect", "3dui/high/effects/eff_ui_guanqiaguangzhu"));
    }

    [Fact]
    public void A_missing_asset_gives_null_and_no_callback_without_looping()
    {
        Manager.Init();
        GameObject parent = new GameObject("parent");
        int calls = 0;
        object found = "unset";
        // A missing object calls back once with null. LoadPrefab and LoadPrefabAsyn on a missing
        // path never call back, even after 20 frames.
        ResMgr.LoadObject("prefab/ui/none", o => { calls++; found = o; });
        Assert.Equal(1, calls);
        Assert.Null(found);
        Assert.Null(ResMgr.GetDragon("dragon_404_1"));
        ResMgr.LoadPrefab("ui/none", (p, t) => calls++, null, parent);
        ResMgr.LoadPrefabAsyn("ui/none", (p, t) => calls++, null, parent);
        PlayerLoop.Frames(20);

        ObjectPoolPro pool = ResMgr.pool_dic["Prefab"];
        Assert.Equal(1, calls);
        Assert.Empty(pool.rc_wait_list);                // the async retries stopped
        Assert.Empty(pool.resource_request_keys);
        Assert.Equal(0, parent.transform.childCount);
    }

    [Fact]
    public void A_full_pool_drops_its_oldest_removable_asset()
    {
        // The pool holds two assets. CheckIconCanRemove spares a while its instance is active, so
        // adding c evicts b instead.
        ObjectPoolPro pool = new ObjectPoolPro("Test", "ui", 2, true, 1);
        GameObject shown = new GameObject("shown");
        pool.check_can_remove = ResMgr.CheckIconCanRemove;
        pool.AddObject("a", new Texture2D(1, 1));
        pool.AddTrans("a", shown);
        pool.AddObject("b", new Texture2D(1, 1));
        pool.AddObject("c", new Texture2D(1, 1));
        object obj = null;
        Assert.True(pool.GetObject("a", ref obj));      // an active instance keeps it
        Assert.False(pool.GetObject("b", ref obj));

        // Now c is white-listed and a's instance is inactive, so adding d evicts a, leaving c and
        // d.
        pool.AddWhiteList("c");
        shown.SetActive(false);
        pool.AddObject("d", new Texture2D(1, 1));
        Assert.True(pool.GetObject("c", ref obj));
        Assert.False(pool.GetObject("a", ref obj));
        Assert.True(pool.GetObject("d", ref obj));
    }
}
