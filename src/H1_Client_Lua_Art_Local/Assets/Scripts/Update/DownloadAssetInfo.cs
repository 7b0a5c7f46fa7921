/// <summary>
/// Download record for one asset; DownloadHelper's worker thread updates m_loaded_size and
/// m_down_load_status in it.
/// </summary>
public class DownloadAssetInfo
{
    public DownloadHelper m_download_helper;
    public AssetInfo m_asset_info;
    public byte[] m_bytes;
    public int m_loaded_size;
    public int m_last_loaded_size = 0;

    public long m_begin_time;
    public long m_acc_begin_time;
    public long m_last_begin_time;

    public int m_down_load_status;
}
