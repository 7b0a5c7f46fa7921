using System;
using System.Collections.Generic;

/// <summary>
/// 下载安装: moves each finished download into place (md5 check, package unzip) and records it,
/// or counts a retry and queues it again. Runs on the main thread (AssetUpdateHelper.Update),
/// where the manager's other list work runs.
/// </summary>
public static class AssetUpdateClient
{
    // nothing to set up: installs run in the caller's frame
    public static void Init()
    {
    }

    public static void AddDownloadedList(List<DownloadAssetInfo> download_list)
    {
        List<DownloadedAssetInfo> done_list = new List<DownloadedAssetInfo>();
        List<AssetInfo> retry_list = new List<AssetInfo>();
        foreach (DownloadAssetInfo dai in download_list)
        {
            AssetInfo ai = dai.m_asset_info;
            if (AssetUpdateManager.MovePreAssetToDisk(ai))
            {
                DownloadedAssetInfo info = new DownloadedAssetInfo();
                info.m_asset_info = ai;
                info.m_cost_time = Environment.TickCount64 - dai.m_begin_time;
                done_list.Add(info);
            }
            else
            {
                ai.m_retry_times++;
                retry_list.Add(ai);
            }
        }
        AssetUpdateManager.AddDownloadedInfoList(done_list);
        AssetUpdateManager.AddReDownLoadedList(retry_list);
    }
}
