/*
 * Keeps the device's record of which downloadable packages and asset files are present, decides
 * what to fetch, and turns finished downloads into updated records. Init loads the sandbox JSON
 * records: package versions, per-file md5 and size, a pending update log, and the server file
 * list. It merges the update log into the file record and falls back to the copies shipped under
 * StreamingAssets when a check fails. LoadMeta queues packages whose server op_md5 changed, and
 * CheckBaseFile compares every listed file with the shipped and downloaded records, filling
 * m_wait_download_list and the needed-size total. Download results come back through lock-guarded
 * lists that HandleDownloadList, ProcessAssetsWaitReDownload and ProcessAssetsFileInfoUpdate
 * drain, and SaveLocalAssetsInfo persists the update log.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.Text;

/// <summary>
/// One finished asset for ProcessAssetsFileInfoUpdate to record. m_is_local true marks a copy made
/// on the device, either extracted from a shipped zip by Raw2Local or unpacked from a package by
/// UnZipForce; such entries are not logged as downloads and not added to the loaded size.
/// </summary>
public class DownloadedAssetInfo
{
    public AssetInfo m_asset_info;
    public bool m_is_local = false;
    /// <summary>
    /// Only read when the success log line is built; nothing in this class assigns it, so here it
    /// stays 0.
    /// </summary>
    public long m_cost_time = 0;
}

public class AssetUpdateManager
{
    /// <summary>
    /// The path is built on first read, because m_release_path starts empty and is then cached. It
    /// is the root of the files shipped inside the install package; asset files sit under it as
    /// &lt;pkg&gt;/&lt;name&gt; with '%' written as '@'.
    /// </summary>
    public static string ASSETS_RELEASE_PATH
    {
        get
        {
            if (m_release_path == string.Empty)
                m_release_path = Application.streamingAssetsPath + "/AssetSvr/Android/";
            return m_release_path;
        }
    }
    /// <summary>
    /// UpdateAssetToLocal compares package names against this to raise m_need_reload_base.
    /// </summary>
    static string m_base_pkg_name = "base";
    static bool m_need_reload_base = false;
    /// <summary>
    /// Assets requested and not yet recorded as finished, matched by package name plus asset name.
    /// It is accessed without a lock. TryDownLoadAsset uses it to drop duplicate requests,
    /// HandleDownloadList removes failed items, and ProcessAssetsFileInfoUpdate removes completed
    /// ones.
    /// </summary>
    static List<AssetInfo> m_wait_download_list = new List<AssetInfo>();
    /// <summary>
    /// Failed assets waiting to be queued again. It is filled by AddReDownLoadedList and drained by
    /// ProcessAssetsWaitReDownload, both under m_lock_wait_redownload_list.
    /// </summary>
    static List<AssetInfo> m_wait_redownload_list = new List<AssetInfo>();
    static object m_lock_wait_redownload_list = new object();
    /// <summary>
    /// Guards m_temp_server_file_data between SaveServerFileList, which stages data, and
    /// UpdateSeverFileData, which consumes it.
    /// </summary>
    static object m_lock_temp_server_data = new object();
    /// <summary>
    /// Sums of AssetInfo.m_size. The total grows as assets are queued and the loaded count grows as
    /// network downloads are recorded; IsFinishedBaseUpdate and GetUpdateProgress compare the two.
    /// </summary>
    static int m_needful_assets_total_size = 0;
    static int m_needful_assets_loaded_size = 0;
    /// <summary>
    /// Assigned in Init, so splitting asset keys on SPLIT needs Init to have run first.
    /// </summary>
    static string[] SPLIT_CHAR = null;
    /// <summary>
    /// DownloadedCallback appends batches here under m_lock_downloaded_list. The tmp list is the
    /// main-loop copy, taken so that processing happens outside the lock.
    /// </summary>
    static List<DownloadAssetInfo> m_handle_download_list = new List<DownloadAssetInfo>();
    static List<DownloadAssetInfo> m_tmp_handle_download_list = new List<DownloadAssetInfo>();
    static object m_lock_downloaded_list = new object();
    /// <summary>
    /// Cleared by Init and set by SetDiskFull; being public, it can also be set directly.
    /// </summary>
    public static bool m_disk_full = false;
    static bool m_stop_download = false;

    /// <summary>
    /// Finished assets waiting for ProcessAssetsFileInfoUpdate. They are added under
    /// m_lock_downloaded_info_list by Raw2Local and AddDownloadedInfoList and copied into the tmp
    /// list before processing.
    /// </summary>
    static List<DownloadedAssetInfo> m_downloaded_info_list = new List<DownloadedAssetInfo>();
    static List<DownloadedAssetInfo> m_tmp_downloaded_info_list = new List<DownloadedAssetInfo>();
    static object m_lock_downloaded_info_list = new object();

    /// <summary>
    /// Root of downloaded assets and of the sandbox JSON records; SetAssetPath fills it and
    /// GetAssetPath returns it.
    /// </summary>
    static string m_asset_save_path = string.Empty;
    /// <summary>
    /// Index from package name to asset name to AssetInfo, read by GetAssetInfo, HasAssetKey and
    /// GetAssetKey. Entries are only added when absent, so the first AssetInfo stored for a name is
    /// kept; later code changes only its fields such as m_is_local and m_priority. Init clears it.
    /// </summary>
    static Dictionary<string, Dictionary<string, AssetInfo>> m_asset_dict = new Dictionary<string, Dictionary<string, AssetInfo>>();
    static byte[] m_uncompress_buff = null;

    /// <summary>
    /// Base URLs for single files. They are taken from the server file list in CheckBaseFile or
    /// from a package's op json in SaveServerFileList. The _bak forms are used by GetRealUrl after
    /// more than four retries.
    /// </summary>
    static string m_load_url = string.Empty;
    static string m_load_bak_url = string.Empty;
    /// <summary>
    /// Base URLs for packages, set in LoadMeta from the server meta.
    /// </summary>
    static string m_load_pkg_url = string.Empty;
    static string m_load_pkg_bak_url = string.Empty;
    /// <summary>
    /// Set in LoadMeta. The package version is persisted by UpdatePkgVersion, and the base version
    /// is part of every package's zip name.
    /// </summary>
    static string m_pkg_version = string.Empty;
    static string m_base_version = string.Empty;
    /// <summary>
    /// Raised by ProcessAssetsFileInfoUpdate when a package finishes; CheckBaseFile then saves both
    /// package records and lowers it.
    /// </summary>
    static bool pkg_update = false;
    /// <summary>
    /// Count of file records written to m_update_file_data since the last SaveLocalAssetsInfo; any
    /// value above zero triggers a save there.
    /// </summary>
    static int file_update = 0;

    /// <summary>
    /// Exposed only through UpdateInterval.
    /// </summary>
    static int update_meta_interval = 200;//0.2f * 1000;

    static string m_release_path = string.Empty;
    /// <summary>
    /// Caches the update-log path on the first call to GetAssetUpdateFileName.
    /// </summary>
    static string m_update_file_name = string.Empty;

    /// <summary>
    /// Editor-side paths; inside this class only CheckAndMergeDebugJson reads PACKAGE_GEN_PATH.
    /// </summary>
    public static string PACKAGE_GEN_PATH = "./Assets/AssetSvr/Android/";
    public static string PACKAGE_PLATFORM_PUBLISH_PATH = "./Assets/StreamingAssets/AssetSvr/Android/";


    /// <summary>
    /// Record files kept both under the sandbox root and under ASSETS_RELEASE_PATH. Pkg info holds
    /// per-package entries including op_md5. File info holds per-file md5 and size of downloaded
    /// files. The update file is the log merged into file info at Init. The svr file list holds the
    /// server's url, url_bak and a pkg table of file entries.
    /// </summary>
    public const string ASSET_PKG_NAME = "asset_info_pkg.json";
    public const string ASSET_FILE_NAME = "asset_info_file.json";
    public const string UPDATE_FILE_NAME = "update_info_file.json";
    public const string SVR_FILE_LIST_NAME = "svr_file_list.json";
    public const string FILE_LIST_NAME = "file_list.json";


    /// <summary>
    /// The same suffix forms package zip names in LoadMeta and the shipped-zip lookup keys in
    /// InitAssetInfoStatus and Raw2Local.
    /// </summary>
    public const string FORCE_ZIP_NAME = ".zip";///强制初始化的assetbundle zip包后缀名字
    public const string FEATURE_OPTION = ".option";

    /// <summary>
    /// When found anywhere in an asset key or param, it gives the asset priority 10, and
    /// CheckBaseFile queues the file even if no requested key prefix matches.
    /// </summary>
    public const string FEATURE_FORCE = ".force";
    const string FEATURE_ZIP = ".zip";
    const string FEATURE_COMPRESS = ".compress";
    const string FEATURE_ASSETBUNDLE = ".assetbundle";
    const string FEATURE_TEXT = ".txt";
    const string FEATURE_LUA = ".lua";
    const string FEATURE_PNG = ".png";
    const string FEATURE_BYTES = ".bytes";
    /// <summary>
    /// Separates name and param inside asset keys. For example "hero.assetbundle---.force" splits
    /// into the name "hero.assetbundle" and the param ".force".
    /// </summary>
    public const string SPLIT = "---";
    /// <summary>
    /// MovePreAssetToDisk checks the md5 of &lt;full name&gt;.cdel before it moves or unpacks the
    /// file to its final name.
    /// </summary>
    public const string PERSIST_EXP = ".cdel"; //cache download 过程中暂存文件后缀名，完成校验才正式

    /// <summary>
    /// Parsed JSON records. Local pkg is the package record; local file is the downloaded-file
    /// record; update is the log since the last merge; raw file is the shipped file record; local
    /// server is the cached server file list; temp server is package file lists staged by
    /// SaveServerFileList.
    /// </summary>
    static JSONObject m_local_pkg_data = null;
    static JSONObject m_local_file_data = null;
    static JSONObject m_update_file_data = null;
    static JSONObject m_raw_file_data = null;
    static JSONObject m_local_server_file_data = null;
    static JSONObject m_temp_server_file_data = null;

#region 静态函数
    /// <summary>
    /// Must run before the other entry points: it sets SPLIT_CHAR, the save path and all records,
    /// then resets queues and starts the download helpers.
    /// </summary>
    public static void Init()
    {

        m_needful_assets_total_size = 0;

        m_local_pkg_data = new JSONObject();
        m_local_file_data = new JSONObject();
        m_update_file_data = new JSONObject();
        m_raw_file_data = new JSONObject();
        m_local_server_file_data = new JSONObject();    // CheckBaseFile leaves it null
        m_asset_dict.Clear();

        // Wraps SPLIT so it can be passed to string.Split with a string separator.
        SPLIT_CHAR = new string[] { SPLIT };

        // Must come before any GetAsset*Name call. Those names concatenate m_asset_save_path, and
        // GetAssetUpdateFileName caches its first result.
        SetAssetPath();
        //读取本地文件
        ReadLocalAssetsInfo(ref m_local_pkg_data, GetAssetPkgName());
        // When a file is absent the empty JSONObject created above is kept, and the type checks
        // below then turn it into an empty object.
        ReadLocalAssetsInfo(ref m_local_file_data, GetAssetFileName());
        ReadLocalAssetsInfo(ref m_update_file_data, GetAssetUpdateFileName());
        ReadLocalAssetsInfo(ref m_local_server_file_data, GetSvrFileListName());

        //检查读取出来的本地json文件
        if (m_local_file_data.type == JSONObject.Type.OBJECT)
        {
            // If any package entry lacks md5 or size, the whole record is replaced with an empty
            // object and, in release builds, every downloaded file is deleted.
            ValidityCheckAndSetRight(ref m_local_file_data);
        }
        else
        {
            // A record that did not parse to an object, including a missing file, starts empty.
            m_local_file_data = new JSONObject(JSONObject.Type.OBJECT);
        }
        if (m_update_file_data.type == JSONObject.Type.OBJECT)
        {
            ValidityCheckAndSetRight(ref m_update_file_data);
        }
        else
        {
            m_update_file_data = new JSONObject(JSONObject.Type.OBJECT);
        }

        //合并更新记录到文件列表中
        Merge2MetaJson(m_local_file_data, m_update_file_data);

        //存储合并后的记录
        CFileUtil.SaveDecryptString(m_local_file_data.ToString(), GetAssetFileName());

        //清空更新记录
        m_update_file_data.Clear();
        // The emptied log is written back so the log on disk matches what has already been merged
        // into the file record.
        CFileUtil.SaveDecryptString(m_update_file_data.ToString(), GetAssetUpdateFileName());

        //检查本地资源包数据和本地文件(已下载的)列表是否齐全
        if (!CheckPkgAndSetRight(ref m_local_pkg_data) || !CheckLocalFileAndSetRight(ref m_local_server_file_data))
        {
            //读取安装包内的数据文件
            ReadRawAssetsInfo(ref m_local_pkg_data, ASSETS_RELEASE_PATH + ASSET_PKG_NAME);
            // Reached when either sandbox record fails its check. Because of ||, a failing package
            // record skips the file-list check; in every case both records are then reloaded from
            // the shipped copies.
            ReadRawAssetsInfo(ref m_local_server_file_data, ASSETS_RELEASE_PATH + SVR_FILE_LIST_NAME);

            //检查数据是否齐全正确
            if (CheckPkgAndSetRight(ref m_local_pkg_data) && CheckLocalFileAndSetRight(ref m_local_server_file_data))
            {
                //如果齐全正确则需要把数据存回沙盒目录
                CFileUtil.SaveDecryptString(m_local_pkg_data.ToString(), GetAssetPkgName());
                // Valid shipped copies become the sandbox records, so later starts read them from
                // there.
                CFileUtil.SaveDecryptString(m_local_server_file_data.ToString(), GetSvrFileListName());
            }
            else
            {
                //如果不齐全则重置数据文件，等下载时再读取服务器的
                m_local_pkg_data = new JSONObject(JSONObject.Type.OBJECT);
                // With no valid record anywhere, both start empty. LoadMeta then treats every
                // package as changed, and CheckBaseFile finds no server file list to compare.
                m_local_server_file_data = new JSONObject(JSONObject.Type.OBJECT);
            }
        }

        //读取更新(安装包内的)文件,用于判别是否需要下载安装包内没有的文件
        ReadRawAssetsInfo(ref m_raw_file_data, ASSETS_RELEASE_PATH + ASSET_FILE_NAME);

        // Resets sizes and queues and calls AssetDownloadManager.UnInit before
        // AssetDownloadManager.Init below.
        ClearDownloadData();
        m_disk_full = false;
        m_stop_download = false;

        Manager.GetManagerObj().AddComponent<AssetUpdateHelper>();
        AssetDownloadManager.Init();
        AssetUpdateClient.Init();

        // Finished batches arrive in DownloadedCallback, which only buffers them; nothing is
        // processed until HandleDownloadList runs.
        AssetDownloadManager.SetDownLoadedCallback(DownloadedCallback);
    }

    public static int UpdateInterval
    {
        set
        {
            update_meta_interval = value;
        }
        get
        {
            return update_meta_interval;
        }
    }

    public static void SetDiskFull()
    {
        m_disk_full = true;
    }

    /// <summary>
    /// Clears queues, size counters and buffered results and uninitialises AssetDownloadManager;
    /// the JSON records and m_asset_dict are kept.
    /// </summary>
    public static void UnInit()
    {
        ClearDownloadData();
    }

    /// <summary>
    /// Replaces data only when the file exists, so the caller's object stays as it was for a
    /// missing file. Load errors are logged and reported, and parsing still runs on whatever bytes
    /// were read.
    /// </summary>
    private static void ReadLocalAssetsInfo(ref JSONObject data, string path)
    {
        if (File.Exists(path))
        {
            byte[] bytes = null;
            try
            {
                bytes = CFileUtil.LoadObject(path);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
                BuglyReportManager.AddException(e);
            }

            data = new JSONObject(bytes, false);
            
        }
    }

    /// <summary>
    /// Always replaces data. An empty or missing string gives an empty object, so callers never get
    /// back their previous value.
    /// </summary>
    public static void ReadRawAssetsInfo(ref JSONObject data, string path)
    {
        string str = CFileUtil.LoadDecryptString(path);
        if (!string.IsNullOrEmpty(str))
        {
            data = new JSONObject(str);
        }
        else
        {
            data = new JSONObject(JSONObject.Type.OBJECT);
        }
    }

    //检验数据如果出错则全部重置清零
    private static bool ValidityCheckAndSetRight(ref JSONObject data)
    {
        // Treats data as package name to file entries, and each package value must pass
        // CheckDataValid. An empty object passes because the loop never runs. The first bad
        // package stops the scan.
        bool ret = true;

        if (data == null || data.type != JSONObject.Type.OBJECT)
        {
            ret = false;
        }
        else
        {

            BetterList<string> keys = data.keys;
            for (int i = 0, imax = data.keys_count; i < imax; i++)
            {

                JSONObject pJSONObject = data[keys[i]];

                if (!CheckDataValid(pJSONObject))
                {
                    ret = false;
                    break;
                }
            }
        }
        if (!ret) //数据校验失败直接重置
        {
            // Through ref, the caller's variable now holds a fresh empty object. CleanLocalAsset
            // also removes the downloaded files, because the record describing them is gone.
            data = new JSONObject(JSONObject.Type.OBJECT);
            CleanLocalAsset();
        }
        return ret;
    }

    private static bool CheckLocalFileAndSetRight(ref JSONObject data)
    {
        // Only the "pkg" subtree is checked, and it is passed as the local copy tt, so a reset
        // inside ValidityCheckAndSetRight does not reach data. The reset below covers data. A
        // lookup that yields null or a non-object fails.
        JSONObject tt = data["pkg"];
        bool ret = ValidityCheckAndSetRight(ref tt);

        if (!ret)
        {
            data = new JSONObject(JSONObject.Type.OBJECT);
            CleanLocalAsset();
        }
        return ret;
    }

    private static bool CheckPkgAndSetRight(ref JSONObject data)
    {
        // The package record must hold a "pkg" object in which every package entry has md5 and
        // size fields.
        bool ret = CheckDataValid(data["pkg"]);

        if (!ret)
        {
            data = new JSONObject(JSONObject.Type.OBJECT);
            CleanLocalAsset();
        }
        return ret;
    }

    private static bool CheckDataValid(JSONObject data)
    {
        // Every entry must carry both md5 and size. For example, {a:{md5,size}, b:{md5}} fails at
        // b. A null or non-object value fails, and an empty object passes.
        bool ret = true;

        if (data == null || data.type != JSONObject.Type.OBJECT)
        {
            ret = false;
        }
        else
        {
            BetterList<string> keys = data.keys;
            for (int i = 0, imax = data.keys_count; i < imax; i++)
            {
                string keykey = keys[i];
                JSONObject sub = data[keykey];
                if (!sub.HasField("md5"))
                {
                    ret = false;
                    break;
                }
                if (!sub.HasField("size"))
                {
                    ret = false;
                    break;
                }
            }
        }
        return ret;
    }

    //清空下载的本地资源
    private static void CleanLocalAsset()
    {
        // Runs only in release builds. It deletes every file under the download root recursively,
        // including the JSON records stored there, and leaves directories in place.
        if (Const.IS_RELEASE)
        {
            DirectoryInfo dir = new DirectoryInfo(GetAssetPath());
            FileInfo[] fs = dir.GetFiles("*.*", SearchOption.AllDirectories);
            foreach (FileInfo fi in fs)
            {
                File.Delete(fi.FullName);
            }
        }
    }

    private static string GetAssetUpdateFileName()
    {
        // Cached on the first call, so that call must come after SetAssetPath; later changes to
        // the save path are not picked up.
        if (string.IsNullOrEmpty(m_update_file_name))
        {
           
            m_update_file_name = GetAssetPath() + UPDATE_FILE_NAME;

        }
        return m_update_file_name;
    }

    private static string GetAssetFileName()
    {
        return GetAssetPath() + ASSET_FILE_NAME;
    }

    private static string GetAssetPkgName()
    {
        return GetAssetPath() + ASSET_PKG_NAME;
    }

    private static string GetSvrFileListName()
    {
        return GetAssetPath() + SVR_FILE_LIST_NAME;
    }

    public static string GetAssetPath()
    {
        return AssetUpdateManager.m_asset_save_path;
    }

    private static void SetAssetPath()
    {
        // Resulting root: <persistentDataPath>/AssetBundles/Android/. The directory is created
        // when it is absent.
        AssetUpdateManager.m_asset_save_path = Application.persistentDataPath + "/AssetBundles/";
        AssetUpdateManager.m_asset_save_path += "Android/";

        if (!Directory.Exists(AssetUpdateManager.m_asset_save_path))
        {
            Debug.Log("create asset path=" + AssetUpdateManager.m_asset_save_path);
            CFileUtil.CreateDirectory(AssetUpdateManager.m_asset_save_path);

        }
    }

    public static void InitDownLoadSize()
    {
        m_needful_assets_total_size = 0;
        m_needful_assets_loaded_size = 0;
    }


    /// <summary>
    /// Reads the server meta's package table. Each package becomes a PKG AssetInfo and enters
    /// m_asset_dict, and packages whose op_md5 differs from the local record are queued. After
    /// login, a reload_flag of 1 broadcasts "system:reload" at the first changed package and stops
    /// the loop, so that package and every later one stay unqueued.
    /// </summary>
    public static void LoadMeta()
    {

        // Sizes restart from zero, so any earlier queue totals are dropped.
        m_needful_assets_total_size = 0;
        m_needful_assets_loaded_size = 0;

        JSONObject meta_data = SvrMetaManager.GetMetaData();

        JSONObject pkg_data = meta_data["pkg"];
        if (pkg_data != null && pkg_data.type == JSONObject.Type.OBJECT)
        {
            m_load_pkg_url = meta_data["url"].str;
            m_load_pkg_bak_url = meta_data["url_bak"].str;
            m_pkg_version = meta_data["version"].str;
            m_base_version = meta_data["base_version"].str;
            bool is_reload = (meta_data["reload_flag"].n1 == 1) ? true : false;
            BetterList<string> pkg_keys = pkg_data.keys;
            for (int i = 0, imax = pkg_data.keys_count; i < imax; i++)
            {
                string key = pkg_keys[i];
                JSONObject server_asset = pkg_data[key];
                // The zip name is the package key plus base version. For example, key "base" with
                // base_version "12" gives "base.12.zip", which is also the file name GetRealUrl
                // requests.
                AssetInfo asset_item = ParseAssetPkgInfo(server_asset, key, key + "." + m_base_version + FORCE_ZIP_NAME);
                AddAssetDict(asset_item);
                // True unless the local package record holds the same op_md5 as the server entry.
                if (NeedUpdatePkgAsset(server_asset, key))
                {
                    //重新加载生成（即使有更新）的config类尤其是CfgData一定要在登陆完成之后
                    if (BinDatabase.LoginOver)
                    {
                        if (is_reload)
                        {
                            MsgManager.Broadcast("system:reload");
                            break;
                        }
                        UpdateAssetToLocal(asset_item);
                    }
                    else
                    {
                        UpdateAssetToLocal(asset_item);
                    }

                }
            }
        }
    }

    /// <summary>
    /// The first AssetInfo stored for a package and name wins, and later calls with the same names
    /// change nothing.
    /// </summary>
    private static void AddAssetDict(AssetInfo asset_item)
    {
        if (!m_asset_dict.ContainsKey(asset_item.m_pkg_name))
            m_asset_dict.Add(asset_item.m_pkg_name, new Dictionary<string, AssetInfo>());
        if (!m_asset_dict[asset_item.m_pkg_name].ContainsKey(asset_item.m_asset_name))
            m_asset_dict[asset_item.m_pkg_name].Add(asset_item.m_asset_name, asset_item);
    }

    /// <summary>
    /// Writes the version read by LoadMeta into config and SvrMetaManager, so it is meaningful only
    /// after LoadMeta.
    /// </summary>
    public static void UpdatePkgVersion()
    {
        ConfigUtil.ModifyField(ConfigType.MetaVersion, new JSONObject(m_pkg_version));
        SvrMetaManager.MetaVersion = m_pkg_version;
    }

    /// <summary>
    /// Compares the cached server file list with the shipped and downloaded records and queues what
    /// is missing. It then saves the package records if a package finished, and drops the file
    /// records, so it is meant to run once per Init.
    /// </summary>
    public static void CheckBaseFile(Dictionary<string, List<string>> asset_key_dic)
    {

        //合并更新记录到文件列表中
        Merge2MetaJson(m_local_file_data, m_update_file_data);
        // 比对本地数据和服务器数据
        JSONObject server_data = m_local_server_file_data["pkg"];

        // With no server file list, nothing is queued, but the cleanup below still runs.
        if (server_data != null && server_data.type != JSONObject.Type.NULL)
        {
            m_load_url = m_local_server_file_data["url"].str;
            m_load_bak_url = m_local_server_file_data["url_bak"].str;

            BetterList<string> pkg_keys = server_data.keys;
            for (int i = 0, imax = server_data.keys_count; i < imax; i++)
            {
                string pkg_n = pkg_keys[i];
                List<string> asset_key_list = new List<string>();
                // Packages absent from asset_key_dic get an empty prefix list, so only their
                // .force files can be queued.
                if (asset_key_dic.ContainsKey(pkg_n))
                    asset_key_list = asset_key_dic[pkg_n];
                JSONObject pkg_i = server_data[pkg_n];
                BetterList<string> file_keys = pkg_i.keys;
                if (!m_asset_dict.ContainsKey(pkg_n))
                    m_asset_dict.Add(pkg_n, new Dictionary<string, AssetInfo>());

                for (int file_ii = 0, file_iimax = pkg_i.keys_count; file_ii < file_iimax; file_ii++)
                {
                    string asset_key = file_keys[file_ii];
                    // Every key must contain SPLIT; the part before it is the asset name and the
                    // part after it is m_param.
                    string[] spilt_str = asset_key.Split(SPLIT_CHAR, System.StringSplitOptions.None);
                    string asset_n = spilt_str[0];
                    string asset_p = spilt_str[1];

                    JSONObject server_asset = pkg_i[asset_key];
                    AssetInfo server_asset_item = null;
                    // An asset already indexed, for example by UpdateSeverFileData earlier in the
                    // session, is reused with its existing fields, and only its status is
                    // recomputed.
                    if (m_asset_dict[pkg_n].ContainsKey(asset_n) == false)
                    {
                        server_asset_item = new AssetInfo();
                        if (server_asset != null && server_asset.type != JSONObject.Type.NULL)
                        {
                            server_asset_item.m_pkg_name = pkg_n;
                            server_asset_item.m_asset_name = spilt_str[0];
                            server_asset_item.m_param = spilt_str[1];
                            server_asset_item.m_md5 = server_asset["md5"].str;
                            server_asset_item.m_size = (int)server_asset["size"].n;
                            server_asset_item.m_timestamp = server_asset["ts"].l;
                            server_asset_item.m_priority = GetAssetInfoPriority(server_asset_item);
                            server_asset_item.m_asset_type = ASSET_TYPE.FILE;
                            server_asset_item.m_asset_key = asset_key;
                        }
                        m_asset_dict[pkg_n].Add(server_asset_item.m_asset_name, server_asset_item);
                    }
                    else
                        server_asset_item = m_asset_dict[pkg_n][asset_n];

                    // Status codes: 0 needs download, 1 is downloaded and matching, 2 is shipped
                    // identical, and 3 is a shipped zip with a matching md5.
                    server_asset_item.m_is_local = InitAssetInfoStatus(server_asset_item);

                    // For status 3, HasLocalTakeOver extracts the shipped zip right away. Only
                    // files that need download and could not be taken over locally reach the
                    // queue.
                    if (NeedUpdateAsset(server_asset_item) && !HasLocalTakeOver(server_asset_item))
                    {
                        if (HasFeature(asset_key, FEATURE_FORCE) || NeedLoadData(asset_key_list, asset_key))
                        {
                            // The size is added here directly rather than through
                            // TryDownLoadAsset, so the duplicate check there is skipped for these
                            // entries.
                            m_needful_assets_total_size += server_asset_item.m_size;
                            m_wait_download_list.Add(server_asset_item);
                            AssetDownloadManager.AddWaitList(server_asset_item);
                        }
                    }
                }
            }
        }
        // pkg_update is set when ProcessAssetsFileInfoUpdate recorded a finished package before
        // this call.
        if (pkg_update)
        {
            CFileUtil.SaveDecryptString(m_local_pkg_data.ToString(), GetAssetPkgName());
            CFileUtil.SaveDecryptString(m_local_server_file_data.ToString(), GetSvrFileListName());
            pkg_update = false;
        }
        // These records are released, so later InitAssetInfoStatus calls see null records through
        // GetAssetJson and can only return 0.
        m_local_file_data = null;
        m_raw_file_data = null;
        m_temp_server_file_data = null;
        m_local_server_file_data = null;
    }

    /// <summary>
    /// Checks in order: the shipped record, then the downloaded record together with a non-empty
    /// file on disk, then the shipped zip record. Each compares the server md5 held in asset_item,
    /// so any mismatch falls through to 0.
    /// </summary>
    private static int InitAssetInfoStatus(AssetInfo asset_item)
    {
        bool resource_path = false;      
        string asset_full_name = null;
        
        if (asset_item.m_asset_type == ASSET_TYPE.PKG)
        {
            return 0;//包直接返回 需要更新
        }
     
        // 查看安装包内数据 
        JSONObject asset_in_raw_data = GetAssetJson(m_raw_file_data, asset_item.m_pkg_name, asset_item.m_asset_key);
        if (asset_in_raw_data != null && asset_in_raw_data["md5"].str == asset_item.m_md5)
        {         
            resource_path = true;
            if (resource_path)
            {
                return 2;//安装包里有相同文件
            }
        }

        // 查看下载数据
        JSONObject asset_in_local_data = GetAssetJson(m_local_file_data, asset_item.m_pkg_name, asset_item.m_asset_key);
        if (asset_in_local_data != null && asset_in_local_data["md5"].str == asset_item.m_md5)
        {
            asset_full_name = GetAssetFullName(asset_item);
            FileInfo fileInfo = new FileInfo(asset_full_name);
            if (fileInfo.Exists && fileInfo.Length != 0)
            {
                return 1;//下载文件夹里有相同文件
            }
        }

        // 查看下载zip数据
        zip_stringbuilder.Length = 0;
        zip_stringbuilder.Append(asset_item.m_asset_name);
        zip_stringbuilder.Append(FORCE_ZIP_NAME);
        zip_stringbuilder.Append(SPLIT);
        zip_stringbuilder.Append(asset_item.m_param);
        asset_in_raw_data = GetAssetJson(m_raw_file_data, asset_item.m_pkg_name, zip_stringbuilder.ToString());
        if (asset_in_raw_data != null && asset_in_raw_data["md5"].str == asset_item.m_md5)
        {          
            return 3;//安装包里的有对应zip包
        }

        return 0;
    }

    private static void CheckAndMergeDebugJson(ref JSONObject server_data)
    {
        if (Const.IS_ASSETS_RELEASE == false)
        {
            string asset_info_file_path = PACKAGE_GEN_PATH + AssetUpdateManager.ASSET_FILE_NAME;
            if (!File.Exists(asset_info_file_path))
            {
                Debug.LogError(
                    "Const.IS_ASSETS_RELEASE is set true, need debug meta, check menu:AssetBundles>GenDebugAssetBundlesInfo and try again.");
            }
            else
            {
                JSONObject debug_assets = new JSONObject(CFileUtil.LoadFile(asset_info_file_path));
                Merge2MetaJson(server_data, debug_assets);
            }        
        }
    }

    /// <summary>
    /// Two-level merge. For each package in source, its file entries overwrite the same keys in
    /// target's package and other target entries stay. A package missing from target is added
    /// whole. For example, target {p:{x,y}} merged with source {p:{y',z}} gives {p:{x,y',z}}.
    /// </summary>
    private static void Merge2MetaJson(JSONObject target_json, JSONObject source_json)
    {
        for (int i = 0, imax = source_json.keys_count; i < imax; i++)
        {
            string pkg_key = source_json.keys_at(i);
            JSONObject pkg_info = source_json[pkg_key];

            JSONObject target_pkg_data = new JSONObject(JSONObject.Type.OBJECT);

            if (target_json.HasField(pkg_key))
            {
                target_pkg_data = target_json[pkg_key];
            }

            for (int j = 0, jmax = pkg_info.keys_count; j < jmax; j++)
            {
                string sub_key = pkg_info.keys_at(j);
                JSONObject sub_info = pkg_info[sub_key];

                target_pkg_data.SetField(sub_key, sub_info);
            }
            target_json.SetField(pkg_key, target_pkg_data);
        }
    }

    /// <summary>
    /// Queues with need_check false, so a shipped zip is not extracted in place of the download.
    /// Updating the base package raises NeedReloadBase.
    /// </summary>
    static void UpdateAssetToLocal(AssetInfo asset_item)
    {
        if (asset_item.m_pkg_name == m_base_pkg_name)
        {
            m_need_reload_base = true;
        }
        TryDownLoadAsset(asset_item, asset_item.m_priority, false);
    }

    /// <summary>
    /// Only status 2, an identical shipped file, makes GetAssetLoadFullPath point into the install
    /// package; packages and every other status use the download path.
    /// </summary>
    static bool AssetNeedDownload(AssetInfo asset_item)
    {
        if (asset_item.m_asset_type == ASSET_TYPE.PKG)
        {
            return true; //包直接另外判断状态
        }

        return asset_item.m_is_local != 2;
    }

    /// <summary>
    /// Prefix match on the full asset key. For example, the list ["ui%"] matches
    /// "ui%main.png---.zip". An empty list matches nothing.
    /// </summary>
    public static bool NeedLoadData(List<string> asset_key_list, string asset_name)
    {
        for (int i = 0; i < asset_key_list.Count; i++)
        {
            if (asset_name.StartsWith(asset_key_list[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Has a side effect: for status 3 it extracts the shipped zip through Raw2Local and returns
    /// whether that worked.
    /// </summary>
    static bool HasLocalTakeOver(AssetInfo asset_item)
    {
        if (asset_item.m_asset_type == ASSET_TYPE.PKG)
        {
            return false;//包直接返回 需要更新
        }

        if (asset_item.m_is_local != 3)
        {
            return false;
        }

        return Raw2Local(asset_item);
    }

    /// <summary>
    /// Decompresses the shipped zip into the download path, queues a local DownloadedAssetInfo, and
    /// immediately runs ProcessAssetsFileInfoUpdate, so the asset's status and update-log entry are
    /// current on return.
    /// </summary>
    static bool Raw2Local(AssetInfo asset_item)
    {
        string save_path;
        string save_path_folder;
        byte[] save_buf;

        string asset_name = asset_item.m_asset_name + FORCE_ZIP_NAME;

        save_path_folder = AssetUpdateManager.ASSETS_RELEASE_PATH + asset_item.m_pkg_name + "/";
        // Shipped file names use '@' where asset names use '%', matching GetAssetLoadFullPath.
        save_buf = LoadRawObject(save_path_folder + asset_name.Replace('%', '@'));
        save_path = GetAssetFullName(asset_item);

        // 建目录
        string folder = Path.GetDirectoryName(save_path);
        if (!Directory.Exists(folder))
        {
            CFileUtil.CreateDirectory(folder);
        }

        if (CFileUtil.UnCompressBytes(save_buf, save_path))
        {
            lock (m_lock_downloaded_info_list)
            {
                DownloadedAssetInfo downloadInfo;
                downloadInfo = new DownloadedAssetInfo();
                downloadInfo.m_asset_info = asset_item;
                downloadInfo.m_is_local = true;
                m_downloaded_info_list.Add(downloadInfo);
            }
            // This drains the whole pending list, including items other producers added before
            // this point.
            ProcessAssetsFileInfoUpdate();
            Debuger.LogError("[Raw To Local]" + asset_item.m_pkg_name + "," + asset_item.m_asset_name + "," + asset_item.m_md5);
            return true;
        }
        Debug.LogError("[Raw To Local] Fail:" + asset_name);
        return false;
    }

    /// <summary>
    /// Only paths ending in .assetbundle pass through EncryptAssetBundle; every other path is
    /// returned as loaded.
    /// </summary>
    static byte[] LoadRawObject(string path)
    {
        byte[] bytes = CFileUtil.LoadObject(path);
        if (path.EndsWith(AssetUpdateManager.FEATURE_ASSETBUNDLE))
        {
            CFileUtil.EncryptAssetBundle(ref bytes);
        }
        return bytes;
    }


    /// <summary>
    /// With nothing queued, both sizes are 0 and this is true.
    /// </summary>
    public static bool IsFinishedBaseUpdate()
    {
        return m_needful_assets_loaded_size >= m_needful_assets_total_size;
    }

    //获取更新进度
    public static void GetUpdateProgress(ref int cur_size, ref int total_size)
    {
        // Adds the bytes AssetDownloadManager reports for in-progress transfers to the recorded
        // total, so the progress moves during a download.
        cur_size = m_needful_assets_loaded_size + AssetDownloadManager.GetDownloadingSize();
        total_size = m_needful_assets_total_size;
    }

    public static bool SaveAssetFromRaw(byte[] bytes, AssetInfo server_item)
    {
        // Null bytes give false without touching the disk; otherwise the result is SaveFile's
        // length-checked result.
        if (bytes != null)
        {
            string asset_full_name = GetAssetFullName(server_item);
            return SaveFile(bytes, bytes.Length, asset_full_name);
        }
        return false;
    }

    /// <summary>
    /// Promotes &lt;full name&gt;.cdel after verifying its md5. A missing file or an md5 mismatch
    /// returns false, and a mismatched temp file is deleted. Packages are unpacked, params
    /// containing .zip are decompressed, and other files are renamed to the final name.
    /// </summary>
    public static bool MovePreAssetToDisk(AssetInfo asset_info)
    {
        string file_name = GetAssetFullName(asset_info);
        string pre_file_name = file_name + PERSIST_EXP;

        if (!File.Exists(pre_file_name))
        {
            string msg_good = "[Download]asset error: " + file_name;
            Debug.LogError(msg_good);
            return false;
        }

        string str_l = TelnoNex.GetFileMd5(pre_file_name);
        if (str_l != asset_info.m_md5)
        {
            string msg_good = "[Download]asset length error:" + file_name + 
                              ", need:, md5 need:" + asset_info.m_md5 + ", md5 download:" + str_l;
            File.Delete(pre_file_name);
            Debug.LogError(msg_good);
            return false;
        }
       
        if (asset_info.m_asset_type == ASSET_TYPE.PKG)
        {
            int retryTime = 0;
            for (; retryTime < 5; retryTime++)
            {
                // Up to five unpack attempts. The temp zip is deleted afterwards whether or not
                // any attempt worked.
                if (UnZipForce(asset_info))
                {
                    break;
                }
            }
            File.Delete(pre_file_name);
            // Success on attempt k leaves retryTime at k-1, which is below 5; five failures leave
            // it at 5, so the result is false.
            return retryTime < 5;
        }

        if (HasFeature(asset_info.m_param, FEATURE_ZIP)) //需要解压
        {
            bool unzip_ret = CFileUtil.UnCompressFile(pre_file_name, file_name);

            File.Delete(pre_file_name);
            return unzip_ret;
        }

        // File.Move throws when the destination exists, so an older copy is removed first.
        if (File.Exists(file_name))
        {
            File.Delete(file_name);
        }

        File.Move(pre_file_name, file_name);

        return true;
    }

    /// <summary>
    /// Unpacks a package zip. It reads op_&lt;pkg&gt;.json.cdel from the unpacked files, stages its
    /// file list for UpdateSeverFileData, and promotes each unpacked file of status 0 or 3 through
    /// MovePreAssetToDisk, which verifies each file's md5. The first failed promotion returns
    /// false, and none of the batch is reported in that case.
    /// </summary>
    static bool UnZipForce(AssetInfo asset_info)
    {
        List<string> file_list = new List<string>();
        string zip_file_name = GetAssetFullName(asset_info) + PERSIST_EXP;

        bool ret = CFileUtil.UnCompressForceZip(zip_file_name, asset_info.m_pkg_name, ref file_list);
        if (ret)
        {
            //先把新服务器的各文件信息存入m_temp_server_file_data，等全部解压缩完成才放到m_local_server_file_data
            string opName = "op_" + asset_info.m_pkg_name + ".json";
            string opPath = GetAssetFullName(asset_info.m_pkg_name, opName + PERSIST_EXP);

            byte[] tmp = CFileUtil.LoadObject(opPath);
            JSONObject tmp_pkg_data = new JSONObject(tmp, false);
            if (tmp_pkg_data != null && tmp_pkg_data.type == JSONObject.Type.OBJECT)
            {
                JSONObject file_list_data = tmp_pkg_data["file_list"];
                // Receives the whole op json, because url and url_bak are read from it alongside
                // file_list.
                SaveServerFileList(tmp_pkg_data, asset_info.m_pkg_name);
                List<DownloadedAssetInfo> downloaded_list = new List<DownloadedAssetInfo>();

                foreach (string asset_n in file_list)
                {
                    if (asset_n != opName)
                    {
                        AssetInfo unzip_ai = ParseAssetInfo(file_list_data[asset_n], asset_info.m_pkg_name, asset_n);
                        unzip_ai.m_is_local = InitAssetInfoStatus(unzip_ai);
                        if (unzip_ai.m_is_local == 0 || unzip_ai.m_is_local == 3)
                        {
                            if (MovePreAssetToDisk(unzip_ai))
                            {
                                DownloadedAssetInfo downloadInfo;
                                downloadInfo = new DownloadedAssetInfo();
                                downloadInfo.m_asset_info = unzip_ai;
                                downloadInfo.m_is_local = true;
                                downloaded_list.Add(downloadInfo);
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }

                    string unzip_full_name = GetAssetFullName(asset_info.m_pkg_name, asset_n);
                    if (File.Exists(unzip_full_name))
                    {
                        File.Delete(unzip_full_name);
                    }
                }
                // Reported together, so ProcessAssetsFileInfoUpdate records the files in the same
                // pass that merges the staged file list into m_asset_dict.
                AddDownloadedInfoList(downloaded_list);

            }
            else
            {
                ret = false;
            }
        }

        return ret;
    }

    //把数据存到本地
    static bool SaveFile(byte[] save_buf, int save_buf_len, string asset_full_name)
    {
        bool save_success = true;

        try
        {
            save_success = CFileUtil.SaveObject(save_buf, save_buf_len, asset_full_name);

            if (save_success)
            {
                FileInfo c_info = new FileInfo(asset_full_name);
                if (!c_info.Exists)
                {
                    string fail_s = "[Download]save dynamic file fail, expect len:" + save_buf_len + "," + asset_full_name;
                    Debuger.LogError(fail_s);
                    UDPSender.sendMessageOnlyDeviceid(fail_s);
                    save_success = false;
                }
                else if (save_buf_len != c_info.Length)
                {
                    string fail_s = "[Download]save dynamic file fail, expect len:" + save_buf_len + c_info.Length + "," + asset_full_name;
                    Debuger.LogError(fail_s);
                    UDPSender.sendMessageOnlyDeviceid(fail_s);
                    save_success = false;
                }

                if (!save_success)
                {
                    if (File.Exists(asset_full_name))
                    {
                        File.Delete(asset_full_name);
                    }
                    if (File.Exists(asset_full_name))
                    {
                        File.Delete(asset_full_name);
                    }
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        catch (System.Exception e)
        {
            string fail_s = "[Download]save to disk exception:" + e.Message;
            Debuger.LogError(fail_s);
            BuglyReportManager.AddException(e);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Stages one package's file list, together with the current url and url_bak, in
    /// m_temp_server_file_data under the lock. The download URLs are updated at once, outside the
    /// lock.
    /// </summary>
    static void SaveServerFileList(JSONObject file_list_data, string pkg_name)
    {
        JSONObject new_data = file_list_data["file_list"];
        m_load_url = file_list_data["url"].str;
        m_load_bak_url = file_list_data["url_bak"].str;
        lock (m_lock_temp_server_data)
        {
            if (m_temp_server_file_data == null || m_temp_server_file_data.type != JSONObject.Type.OBJECT)
                m_temp_server_file_data = new JSONObject(JSONObject.Type.OBJECT);
            m_temp_server_file_data.SetField("url", new JSONObject(m_load_url));
            m_temp_server_file_data.SetField("url_bak", new JSONObject(m_load_bak_url));
            JSONObject pkg_json = m_temp_server_file_data["pkg"];
            if (pkg_json == null || pkg_json.type != JSONObject.Type.OBJECT)
                pkg_json = new JSONObject(JSONObject.Type.OBJECT);

            pkg_json.SetField(pkg_name, new_data);
            m_temp_server_file_data.SetField("pkg", pkg_json);
        }
    }

    /// <summary>
    /// Returns null when the record is null, the package is absent, or the record is NULL-typed;
    /// otherwise it returns the indexer's result for the key.
    /// </summary>
    static JSONObject GetAssetJson(JSONObject assets_json, string pkg_name, string asset_key)
    {
        if (assets_json != null && assets_json.type != JSONObject.Type.NULL)
        {
            JSONObject pkg_json = assets_json[pkg_name];
            if (pkg_json != null && pkg_json.type != JSONObject.Type.NULL)
            {
                return pkg_json[asset_key];
            }
        }

        return null;
    }

    static bool IsDebugAsset(string asset_name)
    {
        if (Const.IS_ASSETS_RELEASE)
            return false;

        return DebugDynamicAsset.IsDebugAsset(asset_name);
    }

    /// <summary>
    /// Exact, case-sensitive lookup, unlike GetAssetInfo, which lowercases the asset name first.
    /// </summary>
    public static bool HasAssetKey(string pkg_name, string asset_name)
    {
        if (m_asset_dict.ContainsKey(pkg_name) && m_asset_dict[pkg_name].ContainsKey(asset_name))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false only when the local package record holds an op_md5 equal to the server's. A
    /// missing record or a missing field means the package needs updating.
    /// </summary>
    public static bool NeedUpdatePkgAsset(JSONObject server_asset, string pkg_name)
    {
        JSONObject pkg_info = m_local_pkg_data["pkg"];
        if (pkg_info != null && pkg_info.type != JSONObject.Type.NULL)
        {
            JSONObject client_pkg_asset = pkg_info[pkg_name];
            if (client_pkg_asset != null && client_pkg_asset.type != JSONObject.Type.NULL)
            {
                if (client_pkg_asset["op_md5"] != null && client_pkg_asset["op_md5"].str == server_asset["op_md5"].str)
                {
                    return false;
                }
            }
        }
        return true;
    }

    static bool NeedUpdateAsset(AssetInfo server_asset)
    {
        // An unknown asset counts as needing an update.
        if (server_asset == null)
        {
            return true;
        }

        return ((server_asset.m_is_local == 0) || (server_asset.m_is_local == 3));
    }

    static bool NeedUpdateAsset(string pkg_name, string asset_name)
    {
        AssetInfo server_asset = GetAssetInfo(pkg_name, asset_name);
        return NeedUpdateAsset(server_asset);
    }

    // 资源是否已经下载
    public static bool IsAssetDownloaded(string pkg_name, string asset_name, bool start_download = false, int priority = 10)
    {
        bool isDownload = false;
        AssetInfo server_asset = GetAssetInfo(pkg_name, asset_name);
        if (server_asset == null)
        {
            return isDownload;
        }
        isDownload = (!NeedUpdateAsset(server_asset)) || HasLocalTakeOver(server_asset);
        if (!isDownload && start_download)
        {
            server_asset.m_priority = priority;
            TryDownLoadAsset(server_asset, priority, true);
        }
        return isDownload;
    }

    //重新下载
    public static void AssetReDownload(string pkg_name, string asset_name)
    {
        // Normalises a path-style name into index form; for example, "UI/Main.png" becomes
        // "ui%main.png".
        asset_name = asset_name.Replace("/", "%").ToLower();
        AssetInfo server_asset = GetAssetInfo(pkg_name, asset_name);
        if (server_asset == null)
        {
            return;
        }
        string full_name = GetAssetFullName(pkg_name, asset_name);
        if (File.Exists(full_name))
        {
            File.Delete(full_name);
        }
        
        // The local file is removed before requeueing with need_check false, so the download
        // replaces it rather than a shipped zip.
        TryDownLoadAsset(server_asset, server_asset.m_priority, false);
    }

	/// <summary>
	/// Resolves a name to a load path and type, lowercasing asset_name for the caller. A name with
	/// an extension is typed by the text after its first dot, so "a.b.lua" gives ".b" and NONE. A
	/// bare name tries .lua, .png, .txt and .assetbundle in that order.
	/// </summary>
	public static AssetType GetAssetType(ref string full_name, string pkg_name, ref string asset_name)
	{
		asset_name = asset_name.ToLower();
		if (string.IsNullOrEmpty(pkg_name) || string.IsNullOrEmpty(asset_name))
		{
			full_name = string.Empty;
			return AssetType.NONE;
		}

		string[] tmpStrs = asset_name.Split('.');
		if (tmpStrs.Length > 1)
		{
            // 原来带后缀则设置类型
			full_name = GetAssetLoadFullPath(pkg_name, asset_name);
			// IsAssetDownloaded with start_download true also queues a known asset that is still
			// missing, so a NONE result may already have started a download.
			if (!IsAssetDownloaded(pkg_name, asset_name, true, 10))
			{
				full_name = string.Empty;
				return AssetType.NONE;
			}
			else
			{
				switch ("." + tmpStrs[1])
				{
					case AssetUpdateManager.FEATURE_LUA:
						return AssetType.LUA;
					case AssetUpdateManager.FEATURE_TEXT:
						return AssetType.TEXT;
					case AssetUpdateManager.FEATURE_PNG:
						return AssetType.TEXTURE;
					case AssetUpdateManager.FEATURE_ASSETBUNDLE:
						return AssetType.ASSETBUNDLE;
                    case FEATURE_BYTES:
						return AssetType.BYTES;
					default:
						return AssetType.NONE;
				}

			}
		}

		string tmp_asset_name = string.Empty;

		tmp_asset_name = asset_name + FEATURE_LUA;
		full_name = GetAssetLoadFullPath(pkg_name, tmp_asset_name);
		// Each indexed candidate that is not yet present gets queued at priority 10, even when an
		// earlier or later candidate exists.
		if (IsAssetDownloaded(pkg_name, tmp_asset_name, true, 10))
		{
			asset_name = tmp_asset_name;
			return AssetType.LUA;
		}

		tmp_asset_name = asset_name + FEATURE_PNG;
		full_name = GetAssetLoadFullPath(pkg_name, tmp_asset_name);
		if (IsAssetDownloaded(pkg_name, tmp_asset_name, true, 10))
		{
			asset_name = tmp_asset_name;
			return AssetType.TEXTURE;
		}

		tmp_asset_name = asset_name + FEATURE_TEXT;
		full_name = GetAssetLoadFullPath(pkg_name, tmp_asset_name);
		if (IsAssetDownloaded(pkg_name, tmp_asset_name, true, 10))
		{
			asset_name = tmp_asset_name;
			return AssetType.TEXT;
		}

		tmp_asset_name = asset_name + FEATURE_ASSETBUNDLE;
		full_name = GetAssetLoadFullPath(pkg_name, tmp_asset_name);
		if (IsAssetDownloaded(pkg_name, tmp_asset_name, true, 10))
		{
			asset_name = tmp_asset_name;
			return AssetType.ASSETBUNDLE;
		}

		// On failure full_name is cleared, because it still holds the last candidate path tried.
		full_name = string.Empty;
		return AssetType.NONE;
		
	}

   public static AssetInfo GetAssetInfo(string pkg_name, string asset_name)
	{
        // Index names are stored lowercase, so callers may pass any case.
        asset_name = asset_name.ToLower();

        if (m_asset_dict.ContainsKey(pkg_name) && m_asset_dict[pkg_name].ContainsKey(asset_name))
        {
            return m_asset_dict[pkg_name][asset_name];
        }

        return null;
    }

    /// <summary>
    /// Returns empty on a miss; GetRealUrl and UpdateAssetInfo then build their key from that empty
    /// string.
    /// </summary>
    private static string GetAssetKey(string pkg_name, string asset_name)
    {
        if (m_asset_dict.ContainsKey(pkg_name) && m_asset_dict[pkg_name].ContainsKey(asset_name))
        {
            return m_asset_dict[pkg_name][asset_name].m_asset_key;
        }
        return string.Empty;
    }

    /// <summary>
    /// Package entries carry ts as a string, parsed with long.Parse, which throws on malformed
    /// text. Packages always get priority 1, param ".zip" and status 0; m_asset_key is left unset.
    /// </summary>
    static AssetInfo ParseAssetPkgInfo(JSONObject asset_item_json, string pkg_name, string asset_name)
    {
        AssetInfo info = new AssetInfo();
        if (asset_item_json != null && asset_item_json.type != JSONObject.Type.NULL)
        {
			info.m_pkg_name = pkg_name;

			info.m_asset_name = asset_name;

            info.m_md5 = asset_item_json["md5"].str;
            info.m_size = (int)asset_item_json["size"].n;
            info.m_timestamp = long.Parse(asset_item_json["ts"].str);

            info.m_priority = 1;
            info.m_param = FORCE_ZIP_NAME;
            info.m_asset_type = ASSET_TYPE.PKG;
            info.m_is_local = 0;
        }
        return info;
    }

    /// <summary>
    /// Splits key on SPLIT into name and param. A key without SPLIT leaves both unset, but
    /// m_asset_key still stores the full key. Priority is derived from the param.
    /// </summary>
    static AssetInfo ParseAssetInfo(JSONObject asset_item_json, string pkg_name, string asset_name)
    {
        AssetInfo info = new AssetInfo();
        if (asset_item_json != null && asset_item_json.type != JSONObject.Type.NULL)
        {
			info.m_pkg_name = pkg_name;

            string str = asset_name;
            if (str.Contains(SPLIT))
            {
                string[] split = str.Split(SPLIT_CHAR, System.StringSplitOptions.RemoveEmptyEntries);
                info.m_asset_name = split[0];
                info.m_param = split[1];
            }

            info.m_md5 = asset_item_json["md5"].str;
            info.m_size = (int)asset_item_json["size"].n;
            info.m_timestamp = asset_item_json["ts"].l;

            info.m_priority = GetAssetInfoPriority(info);
            
            info.m_asset_type = ASSET_TYPE.FILE;
            
            info.m_is_local = 0;
            info.m_asset_key = str;
        }

        return info;
    }

    static AssetInfo GetAssetInfoByFullName(JSONObject asset_item_json, string pkg_name, string full_name)
    {
        AssetInfo info = new AssetInfo();
        if (asset_item_json != null && asset_item_json.type != JSONObject.Type.NULL)
        {
            info.m_pkg_name = pkg_name;

            string str = full_name;
            if (str.Contains(SPLIT))
            {
                string[] split = str.Split(SPLIT_CHAR, System.StringSplitOptions.RemoveEmptyEntries);
                info.m_asset_name = split[0];
                info.m_param = split[1];
            }

            info.m_md5 = asset_item_json["md5"].str;
            info.m_size = (int)asset_item_json["size"].n;
            info.m_timestamp = asset_item_json["ts"].l;

            info.m_priority = GetAssetInfoPriority(info);

            info.m_asset_type = ASSET_TYPE.FILE;
        }

        return info;
    }

    /// <summary>
    /// Builds &lt;base&gt;/&lt;pkg&gt;/&lt;name or key&gt;.&lt;timestamp&gt;. After more than four
    /// retries it switches to the backup base; for example, m_retry_times 5 uses the _bak URL.
    /// Packages use their zip name, and files use their full asset key.
    /// </summary>
    public static string GetRealUrl(AssetInfo ai)
    {
        string real_url = string.Empty;
        if (ai.m_retry_times > 4)
        {
            if (ai.m_asset_type == ASSET_TYPE.PKG)
            {
                real_url = m_load_pkg_bak_url + "/" + ai.m_pkg_name + "/" + ai.m_asset_name + "." + ai.m_timestamp;
            }
            else
            {
                real_url = m_load_bak_url +"/"+ai.m_pkg_name + "/" + GetAssetKey(ai.m_pkg_name, ai.m_asset_name) + "." + ai.m_timestamp;
            }
        }
        else
        {
            if (ai.m_asset_type == ASSET_TYPE.PKG)
            {
                real_url = m_load_pkg_url +"/"+ ai.m_pkg_name + "/" + ai.m_asset_name + "." + ai.m_timestamp;
            }
            else
            {
                real_url = m_load_url +"/"+ai.m_pkg_name + "/" + GetAssetKey(ai.m_pkg_name, ai.m_asset_name) + "." + ai.m_timestamp;
            }
        }

        // Escapes characters such as spaces in the assembled URL before it is used.
        real_url = System.Uri.EscapeUriString(real_url);
        Debuger.Log("download url = " + real_url);
        return real_url;
    }

    static int GetAssetInfoPriority(AssetInfo x)
    {
        // Returns 10 when the param contains .force and 0 otherwise; downloads of higher priority
        // are favoured when queued.
        if (HasFeature(x, FEATURE_FORCE)) {
            return 10;
        }
        return 0;
    }

    static bool HasFeature(AssetInfo asset_info, string feature)
    {
        // Substring test, so the feature matches anywhere in the param, not only at its end.
        return asset_info.m_param.Contains(feature);
    }

    static bool HasFeature(string asset_name, string feature)
    {
        return asset_name.Contains(feature);
    }

    static StringBuilder m_full_name_sb = new StringBuilder(300);
    public static string GetAssetFullName(AssetInfo asset)
    {
        return GetAssetFullName(asset.m_pkg_name, asset.m_asset_name);
    }

    public static string GetAssetFullName(string pkg_name, string asset_name)
	{
		// no shared builder: the download threads call this too
		return GetAssetPath() + "/" + pkg_name + "/" + asset_name;
	}
    
    /// <summary>
    /// Unknown assets give empty. Status 2 points into the install package, lowercased and with '%'
    /// written as '@'. Every other status gives the download path, whether or not the file exists
    /// yet.
    /// </summary>
    public static string GetAssetLoadFullPath(string pkg_name, string asset_name)
    {
        AssetInfo info = GetAssetInfo(pkg_name, asset_name);
        if (info == null)
        {
            return string.Empty;
        }
        if (AssetNeedDownload(info))
        {
            return GetAssetFullName(pkg_name, asset_name);
        }

        return ASSETS_RELEASE_PATH + pkg_name + "/" + asset_name.ToLower().Replace("%", "@");
    }

    /// <summary>
    /// Deduplicates on package plus asset name. An existing request with equal or higher priority
    /// wins. A lower one is removed, with its size subtracted, and re-added at the new priority, so
    /// the total is unchanged and AssetDownloadManager receives the item again. With add_load_size
    /// false the needed total is left alone.
    /// </summary>
    public static void TryDownLoadAsset(AssetInfo asset_info, int priority = 0, bool need_check = true, bool add_load_size = true)
    {
        if (asset_info == null)
            return;

        // Status 3 assets are extracted from the install package instead of queued when need_check
        // is set.
        if (need_check && HasLocalTakeOver(asset_info))
        {
            return;
        }

        bool need_add = true;
        for (int i = 0; i < m_wait_download_list.Count; i++)
        {
            AssetInfo item = m_wait_download_list[i];
            if (item.m_pkg_name == asset_info.m_pkg_name && item.m_asset_name == asset_info.m_asset_name)
            {
                if (item.m_priority >= priority)
                    need_add = false;
                else
                {
                    if (add_load_size)
                    {
                        m_needful_assets_total_size -= asset_info.m_size;
                    }
                    m_wait_download_list.RemoveAt(i);
                }
                break; 
            }
        }
        if (need_add)
        {
            asset_info.m_priority = priority;
            if (add_load_size)
            {
                m_needful_assets_total_size += asset_info.m_size;
            }
           
            m_wait_download_list.Add(asset_info);
            AssetDownloadManager.AddWaitList(asset_info);
        }
    }

    /// <summary>
    /// Only buffers the batch under the lock; the work happens in HandleDownloadList.
    /// </summary>
    public static void DownloadedCallback(List<DownloadAssetInfo> asset_info_list)
    {
        lock (m_lock_downloaded_list)
        {
            m_handle_download_list.AddRange(asset_info_list);
        }
    }

    static StringBuilder zip_stringbuilder = new StringBuilder(50);
    /// <summary>
    /// Swaps buffered results out under the lock and processes them outside it. Successes go to
    /// AssetUpdateClient and stay in the wait list. Failures leave the wait list and are queued for
    /// retry through AddReDownLoadedList.
    /// </summary>
    public static void HandleDownloadList()
    {
        m_tmp_handle_download_list.Clear();
        lock (m_lock_downloaded_list)
        {
            m_tmp_handle_download_list.AddRange(m_handle_download_list);
            m_handle_download_list.Clear();
        }
        if (m_tmp_handle_download_list.Count > 0)
        {
            List<DownloadAssetInfo> success_list = new List<DownloadAssetInfo>();
            List<AssetInfo> retry_list = new List<AssetInfo>();
            for (int i = 0; i < m_tmp_handle_download_list.Count; i++)
            {
                DownloadAssetInfo item = m_tmp_handle_download_list[i];
                for (int j = 0; j < m_wait_download_list.Count; j++)
                {
                    AssetInfo wait_item = m_wait_download_list[j];
                    if (wait_item.m_pkg_name == item.m_asset_info.m_pkg_name && wait_item.m_asset_name == item.m_asset_info.m_asset_name)
                    {
                        if (item.m_down_load_status == DownLoadStatus.DOWN_LOAD_STATUS_SUCCESS)
                        {
                            // Keeping a succeeded item at priority 100 makes TryDownLoadAsset
                            // ignore any new request at 100 or below until
                            // ProcessAssetsFileInfoUpdate removes it. Retries use 101 and so still
                            // get through.
                            wait_item.m_priority = 100; // 设置为优先
                        }
                        else
                            m_wait_download_list.RemoveAt(j);
                        break;
                    }
                }
                if (item.m_down_load_status == DownLoadStatus.DOWN_LOAD_STATUS_SUCCESS)
                    success_list.Add(item);
                else
                    retry_list.Add(item.m_asset_info);
            }
            if (success_list.Count > 0)
            {
                AssetUpdateClient.AddDownloadedList(success_list);
            }
            if (retry_list.Count > 0)
            {
                AddReDownLoadedList(retry_list);
            }
        }

    }

    /// <summary>
    /// Swaps out finished items under the lock. It merges staged server file lists first, so assets
    /// from newly unpacked packages are indexed before UpdateAssetInfo looks up their keys. Each
    /// item then leaves the wait list and is written to the records. Only network downloads are
    /// logged and added to the loaded size.
    /// </summary>
    public static void ProcessAssetsFileInfoUpdate()
    {
        m_tmp_downloaded_info_list.Clear();
        lock (m_lock_downloaded_info_list)
        {
            m_tmp_downloaded_info_list.AddRange(m_downloaded_info_list);
            m_downloaded_info_list.Clear();
        }
        if (m_tmp_downloaded_info_list.Count > 0)
        {
            int download_size = 0;
            UpdateSeverFileData();
            for (int i = 0; i < m_tmp_downloaded_info_list.Count; i++)
            {
                DownloadedAssetInfo item = m_tmp_downloaded_info_list[i];
                // 修改加载状态，从需要下载列表中删除
                for (int j = 0; j < m_wait_download_list.Count; j++)
                {
                    AssetInfo wait_item = m_wait_download_list[j];
                    if (item.m_asset_info.m_pkg_name == wait_item.m_pkg_name && item.m_asset_info.m_asset_name == wait_item.m_asset_name)
                    {

                        m_wait_download_list.RemoveAt(j);
                        break;
                    }
                }
                // 更新本地文件信息
                UpdateAssetInfo(item.m_asset_info);
                if (!item.m_is_local)
                {
                    string update_msg = string.Format("[Download Success] asset name: {0}, asset size: {1}, cost time: {2}",
                        item.m_asset_info.m_asset_name, item.m_asset_info.m_size, item.m_cost_time);

                    LogManager.CBLog(CB_LOG_TYPE.OTHER, update_msg,null, false, false);
                    download_size += item.m_asset_info.m_size;
                }

                // A finished package marks the package record for saving in CheckBaseFile, and a
                // finished file counts toward the next SaveLocalAssetsInfo.
                if (item.m_asset_info.m_asset_type == ASSET_TYPE.PKG)
                {
                    pkg_update = true;
                }
                else
                {
                    file_update++;
                }
            }
            m_needful_assets_loaded_size += download_size;
        }
    }

    /// <summary>
    /// For a package, it copies the server meta's package entry into the local package record, so
    /// the next NeedUpdatePkgAsset sees a matching op_md5. For a file, it marks the indexed asset
    /// as status 1 and logs its md5 and size under its full key in m_update_file_data.
    /// </summary>
    static void UpdateAssetInfo(AssetInfo assetinfo)
    {
        if (assetinfo.m_asset_type == ASSET_TYPE.PKG)
        {
            JSONObject alllist = SvrMetaManager.GetMetaData();
            JSONObject metalist = alllist["pkg"][assetinfo.m_pkg_name];

            if (metalist != null && metalist.type == JSONObject.Type.OBJECT)
            {
                JSONObject local_pkg_info = m_local_pkg_data["pkg"];
                if (local_pkg_info == null || local_pkg_info.type != JSONObject.Type.OBJECT)
                {
                    local_pkg_info = new JSONObject(JSONObject.Type.OBJECT);
                }
                local_pkg_info.SetField(assetinfo.m_pkg_name, metalist);


                m_local_pkg_data.SetField("pkg", local_pkg_info);
            }
        }
        else
        {
            UpdateAssetInfoStatus(assetinfo, 1);

            JSONObject file_info = new JSONObject(JSONObject.Type.OBJECT);
            file_info.SetField("md5", new JSONObject(assetinfo.m_md5));
            file_info.SetField("size", new JSONObject(assetinfo.m_size));

            JSONObject pkg_name_data = m_update_file_data[assetinfo.m_pkg_name];
            // Uses the indexed full key. An asset that was never indexed gets an empty key here.
            string file_key = GetAssetKey(assetinfo.m_pkg_name, assetinfo.m_asset_name);

            if (pkg_name_data == null)
            {
                pkg_name_data = new JSONObject(JSONObject.Type.OBJECT);
            }

            pkg_name_data.SetField(file_key, file_info);
            
            m_update_file_data.SetField(assetinfo.m_pkg_name, pkg_name_data);
        }
    }


    /// <summary>
    /// Updates the indexed instance, which can be a different object from info, for example the
    /// AssetInfo parsed during UnZipForce.
    /// </summary>
    static void UpdateAssetInfoStatus(AssetInfo info, int status)
    {
        if (m_asset_dict.ContainsKey(info.m_pkg_name) && m_asset_dict[info.m_pkg_name].ContainsKey(info.m_asset_name))
        {
            m_asset_dict[info.m_pkg_name][info.m_asset_name].m_is_local = status;
        }
    }

    //用新获得的服务器数据（m_temp_server_file_data）更新本地服务器数据（m_local_server_file_data）
   static void UpdateSeverFileData()
    {
        // Takes the staged data and replaces it with an empty object inside the lock, so later
        // staging starts fresh; the merge below runs outside the lock.
        JSONObject file_info = null;
        lock (m_lock_temp_server_data)
        {
            if (m_temp_server_file_data != null && m_temp_server_file_data["pkg"] != null && m_temp_server_file_data["pkg"].type == JSONObject.Type.OBJECT)
            {
                if (m_local_server_file_data == null)
                    m_local_server_file_data = new JSONObject(JSONObject.Type.OBJECT);
                m_local_server_file_data.SetField("url", m_temp_server_file_data["url"]);
                m_local_server_file_data.SetField("url_bak", m_temp_server_file_data["url_bak"]);
                file_info = m_temp_server_file_data["pkg"];
                m_temp_server_file_data = new JSONObject(JSONObject.Type.OBJECT);
            }
        }
        if (file_info != null)
        {
            JSONObject pkg_info = m_local_server_file_data["pkg"];
            if (pkg_info == null || pkg_info.type != JSONObject.Type.OBJECT)
            {
                pkg_info = new JSONObject(JSONObject.Type.OBJECT);
            }
            BetterList<string> keys = file_info.keys;
            for (int i = 0, imax = file_info.keys_count; i < imax; i++)
            {
                JSONObject pkg_info_in_update = file_info[keys[i]];
                // Replaces each package's entry whole, unlike Merge2MetaJson, which merges per
                // file.
                pkg_info.SetField(keys[i], pkg_info_in_update);
                BetterList<string> file_infos = pkg_info_in_update.keys;
                for (int j = 0, jmax = pkg_info_in_update.keys_count; j < jmax; j++)
                {
                    AssetInfo asset_item = ParseAssetInfo(pkg_info_in_update[file_infos[j]], keys[i], file_infos[j]);
                    // Indexes every listed file; names already indexed keep their existing
                    // AssetInfo.
                    AddAssetDict(asset_item);
                }
            }
            m_local_server_file_data.SetField("pkg", pkg_info);
        }
    }

    /// <summary>
    /// Writes the update log only when file records changed since the last save. The counter resets
    /// even if the write fails. The next Init merges the log into the file record.
    /// </summary>
    public static bool SaveLocalAssetsInfo()
    {
        bool ret = true;
        if (file_update > 0)
        {
            ret = CFileUtil.SaveDecryptString(m_update_file_data.ToString(), GetAssetUpdateFileName()) && ret;
            file_update = 0;
        }
        return ret;
    }

    public static void ProcessAssetsWaitReDownload()
    {
        if(m_wait_redownload_list.Count > 0)
        {
            List<AssetInfo> tmp_list = new List<AssetInfo>();
            lock (m_lock_wait_redownload_list)
            {
                tmp_list.AddRange(m_wait_redownload_list);
                m_wait_redownload_list.Clear();
            }
            for (int ii = 0, iimax = tmp_list.Count; ii < iimax; ii++)
            {
                // Priority 101 outranks the 100 held by succeeded items. add_load_size false keeps
                // a retried asset from being counted twice in the needed total.
                TryDownLoadAsset(tmp_list[ii], 101, false, false);
            }
        }
    }

    public static void AddDownloadedInfoList(List<DownloadedAssetInfo> downloaded_list)
    {
        lock (m_lock_downloaded_info_list)
        {
            m_downloaded_info_list.AddRange(downloaded_list);
        }
    }

    public static void AddReDownLoadedList(List<AssetInfo> redownloaded_list)
    {
        lock (m_lock_wait_redownload_list)
        {
            m_wait_redownload_list.AddRange(redownloaded_list);
        }
    }

    public static bool NeedReloadBase
    {
        get
        {
            return m_need_reload_base;
        }
        set
        {
            m_need_reload_base = value;
        }
    }

    static byte[] m_fi_cache_bytes = new byte[1024];
    static bool IsFileByteMatch(FileInfo fi, byte[] bytes, int bytes_len)
    {
        int match_len = 0;
        if(fi.Length != bytes_len)
        {
            return false;
        }

        using (FileStream fs = fi.OpenRead())
        {
            while (true)
            {
                int real_len = fs.Read(m_fi_cache_bytes, 0, m_fi_cache_bytes.Length);
                if(real_len == 0)
                {
                    break;
                }
                for (int ii = 0; ii < real_len; ii++)
                {
                    if(bytes[match_len] == m_fi_cache_bytes[ii])
                    {
                        match_len++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        return match_len == bytes_len;
    }

    static void ClearDownloadData()
    {
        // Only the download state is reset; the records and m_asset_dict stay intact.
        m_needful_assets_total_size = 0;
        m_needful_assets_loaded_size = 0;
        m_wait_download_list.Clear();

        lock (m_lock_wait_redownload_list)
        {
            m_wait_redownload_list.Clear();
        }

        lock (m_lock_downloaded_list)
        {
            m_handle_download_list.Clear();
        }

        lock (m_lock_downloaded_info_list)
        {
            m_downloaded_info_list.Clear();
        }
        AssetDownloadManager.UnInit();
    }

    /// <summary>
    /// Rebuilds the key as name, SPLIT and param, alongside md5, size and ts.
    /// </summary>
    public static JSONObject AssetInfoToJson(AssetInfo asset_item)
    {
        JSONObject tmp = new JSONObject(JSONObject.Type.OBJECT);
        tmp.SetField("key", new JSONObject(asset_item.m_asset_name + SPLIT + asset_item.m_param));
        tmp.SetField("md5", new JSONObject(asset_item.m_md5));
        tmp.SetField("size", new JSONObject(asset_item.m_size));
        tmp.SetField("ts", new JSONObject(asset_item.m_timestamp));
        return tmp;
    }

    public static Dictionary<string, Dictionary<string, AssetInfo>> GetSvrFileList()
    {
        // Returns the live index rather than a copy, so changes made by callers affect every
        // lookup in this class.
        return m_asset_dict;
    }
    #endregion//静态方法
}
