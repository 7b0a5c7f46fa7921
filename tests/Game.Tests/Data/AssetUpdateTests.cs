/*
 * Each test builds install manifests and sandbox files with TestSupport helpers, serves downloads
 * from its own FileHost, calls AssetUpdateManager.Init and then CheckBaseFile or LoadMeta, and
 * pumps the player loop until a condition holds. It then checks the sandbox JSON files and the
 * host's per-path request counts. The constructor resets the player loop, BinDatabase and asset
 * files, and Dispose uninitialises the manager and restores the update interval. Package metadata
 * reaches the manager in one of two ways: as the op_new_meta table plus its update message, or
 * directly through SvrMetaManager.SetMetaData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;
using static TestSupport;

// Manifests, package updates and downloads through AssetUpdateManager, files from a FileHost on 127.0.0.1
public class AssetUpdateTests : IDisposable
{
    /// <summary>
    /// One host per test instance; its Url is the base of every manifest URL, and Count reports how
    /// many requests reached a path.
    /// </summary>
    readonly FileHost m_host = new FileHost();

    public AssetUpdateTests()
    {
        PlayerLoop.Reset();
        GameUtil.IsPlaying = true;
        BinDatabase.Init();
        NoAssetFiles();
        // The interval is 1 here instead of the 200 restored in Dispose, so queued downloads
        // advance while a test pumps.
        AssetUpdateManager.UpdateInterval = 1;
    }

    public void Dispose()
    {
        // The manager is uninitialised before the host is disposed, so it is stopped before its
        // download source goes away.
        AssetUpdateManager.UnInit();
        AssetUpdateManager.UpdateInterval = 200;
        m_host.Dispose();
        StopGame();
    }

    /// <summary>
    /// Arguments alternate entry name and text, so ("a", "x", "b", "y") makes two entries; the
    /// count must be even.
    /// </summary>
    static byte[] Zip(params string[] name_text)
    {
        MemoryStream ms = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            for (int i = 0; i < name_text.Length; i += 2)
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry(name_text[i]).Open()))
                {
                    w.Write(name_text[i + 1]);
                }
            }
        }
        // The archive writes its central directory when disposed, so the bytes are taken only
        // after the using block; leaveOpen keeps ms open for that.
        return ms.ToArray();
    }

    /// <summary>
    /// Builds server meta JSON with url_bak set to url plus "_bak" and base_version set to 3; with
    /// ts 7 for package dyn, the expected package URL is url/dyn/dyn.3.zip.7.
    /// </summary>
    static string Meta(string url, string pkg, int reload_flag)
    {
        return "{\"pkg\":" + pkg + ",\"url\":\"" + url + "\",\"url_bak\":\"" + url + "_bak\",\"version\":\"1.2\",\"base_version\":\"3\",\"reload_flag\":" + reload_flag + "}";
    }

    /// <summary>
    /// Maps one package to the name prefixes that CheckBaseFile is given.
    /// </summary>
    static Dictionary<string, List<string>> Prefixes(string pkg, params string[] prefixes)
    {
        Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();
        dic[pkg] = new List<string>(prefixes);
        return dic;
    }

    [Fact]
    public void Init_falls_back_to_the_install_manifests_and_answers_from_them()
    {
        byte[] cfg = Encoding.UTF8.GetBytes("cfg");
        byte[] ui_zip = Zip("main.bytes", "UI");
        // later.bytes appears only in the second list and has no copy under Raw, so it is known
        // but stays undownloaded; the third list names ui%main by its .zip file.
        InstallManifests(m_host.Url, "{\"base\":{\"md5\":\"p\",\"size\":1,\"ts\":\"1\",\"op_md5\":\"o\"}}",
            "{\"base\":{\"cfg.bytes---.force\":" + Entry(cfg) + ",\"ui%main.assetbundle---.option\":" + Entry(ui_zip)
            + ",\"later.bytes---.option\":" + Entry(cfg) + "}}",
            "{\"base\":{\"cfg.bytes---.force\":" + Entry(cfg) + ",\"ui%main.assetbundle.zip---.option\":" + Entry(ui_zip) + "}}");
        Write(Raw + "base/cfg.bytes", cfg);
        // The install copy is stored under the @ name while the manifest key uses %.
        Write(Raw + "base/ui@main.assetbundle.zip", ui_zip);

        AssetUpdateManager.Init();
        AssetUpdateManager.CheckBaseFile(Prefixes("base", "ui"));

        Assert.Equal(File.ReadAllText(Raw + "svr_file_list.json"), File.ReadAllText(Sandbox + "svr_file_list.json"));
        Assert.Equal("{\"pkg\":{\"base\":{\"md5\":\"p\",\"size\":1,\"ts\":\"1\",\"op_md5\":\"o\"}}}", File.ReadAllText(Sandbox + "asset_info_pkg.json"));
        Assert.Equal("{}", File.ReadAllText(Sandbox + "update_info_file.json"));
        Assert.True(AssetUpdateManager.HasAssetKey("base", "later.bytes"));
        // Looking up CFG.bytes finds the cfg.bytes entry, so names match without regard to case.
        Assert.Equal(Md5(cfg), AssetUpdateManager.GetAssetInfo("base", "CFG.bytes").m_md5);
        // A file present in the install package resolves to its path under Raw.
        Assert.Equal(Raw + "base/cfg.bytes", AssetUpdateManager.GetAssetLoadFullPath("base", "cfg.bytes"));
        Assert.Equal("cfg", Encoding.UTF8.GetString(new Load("base", "cfg.bytes").bytes));
        // the install package holds the zip of ui%main: unpacked into the sandbox instead of downloaded
        Assert.Equal("UI", File.ReadAllText(AssetUpdateManager.GetAssetLoadFullPath("base", "ui%main.assetbundle")));
        Assert.False(AssetUpdateManager.IsAssetDownloaded("base", "later.bytes"));
        Assert.True(AssetUpdateManager.IsFinishedBaseUpdate());
        Assert.Equal("asset not exist, package :[base]nope", new Load("base", "nope").error);
    }

    [Fact]
    public void A_local_entry_without_md5_is_reset_and_the_update_record_merged()
    {
        Write(Sandbox + "asset_info_file.json", "{\"base\":{\"x.bytes---.option\":{\"size\":1}}}");
        Write(Sandbox + "update_info_file.json", "{\"base\":{\"y.bytes---.option\":{\"md5\":\"y\",\"size\":1}}}");

        // The x entry has no md5, so it is dropped, and the update record for y is moved into
        // asset_info_file, leaving an empty update record.
        AssetUpdateManager.Init();

        Assert.Equal("{\"base\":{\"y.bytes---.option\":{\"md5\":\"y\",\"size\":1}}}", File.ReadAllText(Sandbox + "asset_info_file.json"));
        Assert.Equal("{}", File.ReadAllText(Sandbox + "update_info_file.json"));
    }

    [Fact]
    public void A_new_package_md5_queues_its_zip_and_after_login_asks_for_a_reload()
    {
        InstallManifests(m_host.Url, "{\"base\":{\"md5\":\"p\",\"size\":1,\"ts\":\"1\",\"op_md5\":\"same\"},\"dyn\":{\"md5\":\"p\",\"size\":1,\"ts\":\"1\",\"op_md5\":\"old\"}}", "{}");
        AssetUpdateManager.Init();
        SvrMetaManager.Init();
        // base keeps op_md5 "same" while dyn goes from "old" to "new"; reload_flag 1 asks for a
        // reload once login is over.
        string meta = Meta(m_host.Url + "/pkg", "{\"base\":{\"md5\":\"b\",\"size\":5,\"ts\":\"9\",\"op_md5\":\"same\"},\"dyn\":{\"md5\":\"d\",\"size\":5,\"ts\":\"7\",\"op_md5\":\"new\"}}", 1);
        BinDatabase.AddTable("op_new_meta", 0, Encoding.UTF8.GetBytes(meta));
        MsgManager.Broadcast("data:action_op_new_meta_update");

        AssetUpdateManager.LoadMeta();

        Assert.Equal(m_host.Url + "/pkg/dyn/dyn.3.zip.7", AssetUpdateManager.GetRealUrl(AssetUpdateManager.GetAssetInfo("dyn", "dyn.3.zip")));
        Assert.True(Pump(() => m_host.Count("/pkg/dyn/dyn.3.zip.7") > 0, 10000, 2));
        // base changed md5 and ts but kept its op_md5, and its zip is never requested.
        Assert.Equal(0, m_host.Count("/pkg/base/base.3.zip.9"));

        // Listening starts after the first broadcast, which came before LoginOver, so Got counts
        // only the reload from the second broadcast.
        Heard reloads = new Heard("system:reload");
        BinDatabase.LoginOver = true;
        BinDatabase.AddTable("op_new_meta", 0, Encoding.UTF8.GetBytes(meta));
        MsgManager.Broadcast("data:action_op_new_meta_update");
        reloads.Dispose();
        Assert.Single(reloads.Got);
    }

    [Fact]
    public void A_file_downloads_is_checked_and_recorded()
    {
        byte[] cfg = Encoding.UTF8.GetBytes("downloaded config");
        InstallManifests(m_host.Url + "/files", "{}", "{\"base\":{\"cfg.bytes---.force\":" + Entry(cfg, 5) + "}}");
        // The 5 passed to Entry reappears as the .5 suffix of the requested path.
        m_host.Add("/files/base/cfg.bytes---.force.5", cfg);
        AssetUpdateManager.Init();

        AssetUpdateManager.CheckBaseFile(Prefixes("base"));
        int cur = 0, total = 0;
        AssetUpdateManager.GetUpdateProgress(ref cur, ref total);
        // Right after CheckBaseFile, the progress total equals the byte size of the one queued
        // file.
        Assert.Equal(cfg.Length, total);

        Assert.True(Pump(AssetUpdateManager.IsFinishedBaseUpdate, 10000, 2));
        string path = AssetUpdateManager.GetAssetLoadFullPath("base", "cfg.bytes");
        Assert.Equal(Md5(cfg), Md5(File.ReadAllBytes(path)));
        // No .cdel file is left beside the finished download.
        Assert.False(File.Exists(path + ".cdel"));
        Assert.Equal(1, m_host.Count("/files/base/cfg.bytes---.force.5"));     // one request per download
        Assert.True(AssetUpdateManager.IsAssetDownloaded("base", "cfg.bytes"));
        JSONObject record = new JSONObject(File.ReadAllText(Sandbox + "update_info_file.json"));
        Assert.Equal(Md5(cfg), record["base"]["cfg.bytes---.force"]["md5"].str);
    }

    [Fact]
    public void A_package_zip_downloads_and_unpacks_into_place()
    {
        string a = "file a of dyn";
        byte[] a_bytes = Encoding.UTF8.GetBytes(a);
        // The zip carries the package's file plus op_dyn.json, which holds its own file list and
        // URLs; the meta below gives the zip's real md5 and size.
        byte[] zip = Zip("a.bytes---.option", a, "op_dyn.json",
            "{\"file_list\":{\"a.bytes---.option\":" + Entry(a_bytes) + "},\"url\":\"" + m_host.Url + "/files\",\"url_bak\":\"" + m_host.Url + "/files_bak\"}");
        InstallManifests(m_host.Url + "/files", "{\"dyn\":{\"md5\":\"p\",\"size\":1,\"ts\":\"1\",\"op_md5\":\"old\"}}", "{}");
        m_host.Add("/pkg/dyn/dyn.3.zip.7", zip);
        AssetUpdateManager.Init();
        // The meta is set directly here, skipping the table and broadcast path.
        SvrMetaManager.SetMetaData(Encoding.UTF8.GetBytes(Meta(m_host.Url + "/pkg",
            "{\"dyn\":{\"md5\":\"" + Md5(zip) + "\",\"size\":" + zip.Length + ",\"ts\":\"7\",\"op_md5\":\"new\"}}", 0)));

        AssetUpdateManager.LoadMeta();

        Assert.True(Pump(() => AssetUpdateManager.IsAssetDownloaded("dyn", "a.bytes") && AssetUpdateManager.IsFinishedBaseUpdate(), 10000, 2));
        Assert.Equal(a, File.ReadAllText(AssetUpdateManager.GetAssetLoadFullPath("dyn", "a.bytes")));
        Assert.False(File.Exists(AssetUpdateManager.GetAssetFullName("dyn", "dyn.3.zip.cdel")));
        // The manifests are read after this check and show op_md5 "new" and the md5 of a.bytes
        // under dyn.
        AssetUpdateManager.CheckBaseFile(Prefixes("dyn"));
        Assert.Equal("new", new JSONObject(File.ReadAllText(Sandbox + "asset_info_pkg.json"))["pkg"]["dyn"]["op_md5"].str);
        Assert.Equal(Md5(a_bytes), new JSONObject(File.ReadAllText(Sandbox + "svr_file_list.json"))["pkg"]["dyn"]["a.bytes---.option"]["md5"].str);
        Assert.Equal(Md5(a_bytes), new JSONObject(File.ReadAllText(Sandbox + "update_info_file.json"))["dyn"]["a.bytes---.option"]["md5"].str);
    }

    [Fact]
    public void A_package_update_after_the_start_check_is_taken_in()
    {
        byte[] a_bytes = Encoding.UTF8.GetBytes("a");
        byte[] zip = Zip("a.bytes---.option", "a", "op_dyn.json", "{\"file_list\":{\"a.bytes---.option\":" + Entry(a_bytes) + "},\"url\":\"u\",\"url_bak\":\"b\"}");
        InstallManifests(m_host.Url + "/files", "{\"dyn\":{\"md5\":\"p\",\"size\":1,\"ts\":\"1\",\"op_md5\":\"old\"}}", "{}");
        m_host.Add("/pkg/dyn/dyn.3.zip.7", zip);
        AssetUpdateManager.Init();
        // The start check runs before any new meta exists; the later LoadMeta must still download
        // the package.
        AssetUpdateManager.CheckBaseFile(Prefixes("dyn"));
        SvrMetaManager.SetMetaData(Encoding.UTF8.GetBytes(Meta(m_host.Url + "/pkg",
            "{\"dyn\":{\"md5\":\"" + Md5(zip) + "\",\"size\":" + zip.Length + ",\"ts\":\"7\",\"op_md5\":\"new\"}}", 0)));

        AssetUpdateManager.LoadMeta();

        Assert.True(Pump(() => AssetUpdateManager.IsAssetDownloaded("dyn", "a.bytes"), 10000, 2));
    }

    [Fact]
    public void A_wrong_md5_is_fetched_again_then_from_the_backup_url_and_a_404_fails()
    {
        byte[] good = Encoding.UTF8.GetBytes("good");
        // bad.bytes is served with wrong content at both URLs, and gone.bytes is not hosted at
        // all.
        InstallManifests(m_host.Url + "/files", "{}", "{\"base\":{\"bad.bytes---.force\":" + Entry(good) + ",\"gone.bytes---.force\":" + Entry(good) + "}}");
        m_host.Add("/files/base/bad.bytes---.force.1", Encoding.UTF8.GetBytes("tampered"));
        m_host.Add("/files_bak/base/bad.bytes---.force.1", Encoding.UTF8.GetBytes("tampered"));
        AssetUpdateManager.Init();

        AssetUpdateManager.CheckBaseFile(Prefixes("base"));

        // Waits until bad.bytes has been tried at the backup URL and gone.bytes has been requested
        // more than once.
        Assert.True(Pump(() => m_host.Count("/files_bak/base/bad.bytes---.force.1") > 0 && m_host.Count("/files/base/gone.bytes---.force.1") > 1, 10000, 2));
        // The main URL gets five requests for the wrong-md5 file before the backup is used.
        Assert.Equal(5, m_host.Count("/files/base/bad.bytes---.force.1"));
        // Neither failed file is left on disk, and the base update is not reported finished.
        Assert.False(File.Exists(AssetUpdateManager.GetAssetFullName("base", "bad.bytes")));
        Assert.False(File.Exists(AssetUpdateManager.GetAssetFullName("base", "gone.bytes")));
        Assert.False(AssetUpdateManager.IsAssetDownloaded("base", "gone.bytes"));
        Assert.False(AssetUpdateManager.IsFinishedBaseUpdate());
    }
}
