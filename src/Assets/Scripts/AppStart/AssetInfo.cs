/// <summary>
/// 资源信息: one package (zip) or file of the server's lists, as AssetUpdateManager parses it.
/// m_asset_key is the list key "name---param"; m_is_local: 0 to download, 1 in the sandbox,
/// 2 in the install package, 3 the install package has its zip.
/// </summary>
public class AssetInfo
{
    public string m_pkg_name;
    public string m_asset_name;
    public string m_param = string.Empty;
    public string m_md5;
    public string m_asset_key;
    public int m_size;
    public int m_priority;
    public int m_retry_times;
    public long m_timestamp;
    public ASSET_TYPE m_asset_type;
    public int m_is_local;
}

public enum ASSET_TYPE
{
    PKG,
    FILE
}

// what Load reads a file as, by its extension
public enum AssetType
{
    NONE,
    LUA,
    TEXT,
    TEXTURE,
    ASSETBUNDLE,
    BYTES
}

// DownloadAssetInfo.m_down_load_status: 1 loading, 2 ok, 3 failed, 4 disk full (DownloadHelper)
public static class DownLoadStatus
{
    public const int DOWN_LOAD_STATUS_LOADING = 1;
    public const int DOWN_LOAD_STATUS_SUCCESS = 2;
}
