/*
 * Tests that icons and prefabs are put in place. Assets in Resources arrive at once. Assets the
 * server lists but that have not been downloaded arrive through the dynamic loaders once FileHost
 * has served their bundle. The download test builds a file list with Serve, installs it, runs the
 * start flow's file check, then pumps frames until every pending load has finished. Dispose
 * restores the login flag and the update interval, uninitialises AssetUpdateManager, closes the
 * host and clears asset files, so the next test starts without downloads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

// Icons and prefabs put in place: from Resources at once, or by the dynamic loaders once a FileHost on 127.0.0.1 has
// served their bundle
public class DynamicLoadTests : IDisposable
{
    readonly FileHost m_host = new FileHost();
    /// <summary>
    /// Saved so that Dispose can put back the static login flag that the download test sets.
    /// </summary>
    readonly bool m_login_over = BinDatabase.LoginOver;

    public DynamicLoadTests()
    {
        PlayerLoop.Reset();
        TestSupport.NoAssetFiles();
    }

    public void Dispose()
    {
        BinDatabase.LoginOver = m_login_over;
        AssetUpdateManager.UnInit();
        AssetUpdateManager.UpdateInterval = 200;
        m_host.Dispose();
        TestSupport.StopGame();
        TestSupport.NoAssetFiles();
    }

    // a 32x16 PNG header: all the texture stand-in reads
    static readonly byte[] s_png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 32, 0, 0, 0, 16 };

    // the server lists name in pkg (not downloaded yet) and the host serves bytes for it
    string Serve(string pkg, string name, byte[] bytes)
    {
        // The host serves the bytes under a path ending in .1, while the file list names the file
        // with ---.option. The returned text is one JSON member that maps the package to its
        // entry, ready to be joined into the file list.
        m_host.Add("/files/" + pkg + "/" + name + "---.option.1", bytes);
        return "\"" + pkg + "\":{\"" + name + "---.option\":" + TestSupport.Entry(bytes) + "}";
    }

    static byte[] Prefab(string name)
    {
        // A minimal prefab description: a name and an empty component list.
        return Encoding.UTF8.GetBytes("{\"name\":\"" + name + "\",\"components\":[]}");
    }

    [Fact]
    public void An_icon_shows_the_default_while_it_loads_then_its_own()
    {
        Manager.Init();
        GameObject go = new GameObject("icon");
        go.AddComponent<LYIcon>().SetIconName("1001-31", false);
        UITexture tex = go.GetComponent<UITexture>();
        // Before a frame runs, the icon shows the default 1000-1 drawn as Focus. After one frame
        // it shows its own texture drawn as Simple.
        Assert.Equal("1000-1", tex.mainTexture.name);
        Assert.Equal(UIBasicSprite.Type.Focus, tex.type);

        PlayerLoop.Frame();
        Assert.Equal("1001-31", tex.mainTexture.name);
        Assert.Equal(UIBasicSprite.Type.Simple, tex.type);
    }

    [Fact]
    public void The_legacy_loaders_put_icons_prefabs_and_animations_in_place()
    {
        Manager.Init();
        GameObject slot = new GameObject("slot");
        slot.layer = 5;
        UISprite sprite = slot.AddComponent<UISprite>();
        sprite.depth = 5;
        sprite.width = 80;
        // LoadIcon replaces the UISprite with a UITexture that keeps depth 5 and width 80. An
        // unknown icon name returns false.
        Assert.True(IconCtrl.LoadIcon(slot.transform, "1001-31"));
        UITexture tex = slot.GetComponent<UITexture>();
        Assert.Null(slot.GetComponent<UISprite>());
        Assert.Equal(5, tex.depth);
        Assert.Equal(80, tex.width);
        Assert.Equal("1001-31", tex.mainTexture.name);
        Assert.False(IconCtrl.LoadIcon(slot.transform, "404-1"));

        GameObject item = null;
        Assert.True(PrefabCtrl.LoadPrefab(slot.transform, "UI/Scene/RPGSelectChapter/RPG_opened_node", g => item = g));
        Assert.Equal(slot.transform, item.transform.parent);
        Assert.Equal("RPG_opened_node", item.name);

        GameObject clone = ResourceManager.LoadInstantiate("animation/ui_weak_load");
        Assert.Equal("ui_weak_load", clone.name);
        // LoadInstantiate returns a clone named without the path, not the loaded asset itself.
        Assert.NotSame(ResourceManager.Load("animation/ui_weak_load"), clone);
        ResourceManager.LoadAnimation(slot.transform, "animation/ui_weak_load");
        // The animation is placed under the slot on the slot's layer 5. A missing path still
        // returns true but places nothing.
        Assert.Equal(5, slot.transform.Find("ui_weak_load").gameObject.layer);
        Assert.True(ResourceManager.LoadAnimation(slot.transform, "animation/missing"));      // no such resource: nothing put in place
    }

    [Fact]
    public void Downloaded_icons_and_prefabs_arrive_in_place()
    {
        string files = "{" + Serve("dyn_resource_icon", "1001-99.assetbundle", s_png) + ","
            + Serve("asset_bundle", "ui%dyn_box.assetbundle", Prefab("dyn_box")) + ","
            + Serve("3dui", "3dui%high%effects%eff_dyn.assetbundle", Prefab("eff_dyn")) + "}";
        TestSupport.InstallManifests(m_host.Url + "/files", "{}", files);
        AssetUpdateManager.UpdateInterval = 1;
        Manager.Init();
        BinDatabase.LoginOver = true;
        AssetUpdateManager.CheckBaseFile(new Dictionary<string, List<string>>());      // the start flow's file check

        GameObject icon = new GameObject("icon");
        ResourceManager.LoadIcon(icon.transform, "1001-99", "1000-1");
        // The icon has not been downloaded yet, so it gets a DynamicLoadIcon and shows the default
        // 1000-1 in the meantime.
        Assert.NotNull(icon.GetComponent<DynamicLoadIcon>());
        UITexture tex = icon.GetComponent<UITexture>();
        Assert.Equal("1000-1", tex.mainTexture.name);

        GameObject box_parent = new GameObject("box_parent");
        GameObject box = null;
        bool helped = false;
        // A prefab that has not been downloaded returns false at once. Its callback runs later,
        // once the bundle arrives.
        Assert.False(PrefabCtrl.LoadPrefab(box_parent.transform, "ui/dyn_box", g => box = g));
        DynamicLoadPrefabHelp.DownLoadPrefabPath("ui/dyn_box", () => helped = true);

        GameObject eff_parent = new GameObject("eff_parent");
        Transform eff = null;
        ResMgr.LoadEffect("eff_dyn", (p, t) => eff = t, null, eff_parent);
        // The effect's callback has not run yet either.
        Assert.Null(eff);

        // Pump steps frames until all four loads are done. A finished icon load removes its
        // DynamicLoadIcon.
        Assert.True(TestSupport.Pump(() => icon.GetComponent<DynamicLoadIcon>() == null && box != null && helped && eff != null, 10000, 2));
        // The downloaded texture is named with a dyn_ prefix and has the 32-pixel width from its
        // header.
        Assert.Equal("dyn_1001-99", tex.mainTexture.name);
        Assert.Equal(32, tex.mainTexture.width);
        Assert.Equal(box_parent.transform, box.transform.parent);
        Assert.Equal(eff_parent.transform, eff.parent);
        Assert.Equal("eff_dyn", eff.name);

        // the bundle stays open for the next load and closes with the unload
        const string path = "3dui/high/effects/eff_dyn";
        Assert.True(ResMgr.pool_dic["Effect"].HasAssetBundle(path));
        Transform again = null;
        ResMgr.LoadEffectAsyn("eff_dyn", (p, t) => again = t, null, eff_parent);
        // While the bundle is still open, the async load calls back without waiting for a frame.
        Assert.NotNull(again);
        ResMgr.UnLoadEffect("eff_dyn");
        Assert.False(ResMgr.pool_dic["Effect"].HasAssetBundle(path));
        ResMgr.LoadEffectAsyn("eff_dyn", (p, t) => again = t, null, eff_parent);
        PlayerLoop.Frames(3);
        // After the unload, the bundle has to be opened again, and the load builds a new instance.
        Assert.NotSame(eff, again);
        Assert.Equal("eff_dyn", again.name);
    }
}
