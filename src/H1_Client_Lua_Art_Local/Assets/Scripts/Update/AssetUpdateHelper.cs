/*
 * Each frame this drives AssetUpdateManager: it handles downloads and file-info updates, saves
 * local asset info every UpdateInterval frames, then processes assets awaiting redownload.
 */
using UnityEngine;

public class AssetUpdateHelper : MonoBehaviour
{
    public AssetUpdateHelper()
    {
    }

    void Update()
    {
        AssetUpdateManager.HandleDownloadList();
        AssetUpdateManager.ProcessAssetsFileInfoUpdate();

        if (Time.frameCount % AssetUpdateManager.UpdateInterval == 0)
        {
            AssetUpdateManager.SaveLocalAssetsInfo();
        }
        AssetUpdateManager.ProcessAssetsWaitReDownload();
    }
}
