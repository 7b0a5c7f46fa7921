/*
 * Runs asset downloads on one background thread. AddWaitList queues assets under m_lock. About
 * every 10 ms, Run moves entries whose status has left LOADING out of m_loading_list and starts
 * waiting assets until four are loading. It then passes the finished ones to the callback. Init
 * must come first, and a repeated Init stops the earlier thread through UnInit; both lists are
 * touched only under m_lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// 下载管理: a worker thread gives the waiting assets, highest priority first, to a pool of
/// DownloadHelpers and hands the finished ones (ok or failed) to the downloaded callback.
/// The thread runs while GameUtil.IsPlaying.
/// </summary>
public static class AssetDownloadManager
{
    private const int MAX_LOADING_NUM = 4;      // pick: nothing pins the pool size
    private const int LOOP_SLEEP_MS = 10;

    private static readonly object m_lock = new object();
    private static readonly List<AssetInfo> m_wait_list = new List<AssetInfo>();
    private static readonly List<DownloadAssetInfo> m_loading_list = new List<DownloadAssetInfo>();
    private static Action<List<DownloadAssetInfo>> m_downloaded_cbk;
    private static Thread m_thread;
    /// <summary>
    /// Volatile so the worker sees UnInit's false without taking the lock.
    /// </summary>
    private static volatile bool m_running;

    public static void Init()
    {
        UnInit();
        m_running = true;
        m_thread = new Thread(Run);
        m_thread.IsBackground = true;
        m_thread.Start();
    }

    public static void UnInit()
    {
        m_running = false;
        // Joining from the worker itself would never return, so that case only drops the
        // reference.
        if (m_thread != null && m_thread != Thread.CurrentThread)
        {
            m_thread.Join();
        }
        m_thread = null;
        lock (m_lock)
        {
            StopLoading();
            m_wait_list.Clear();
        }
    }

    public static void SetDownLoadedCallback(Action<List<DownloadAssetInfo>> cbk)
    {
        m_downloaded_cbk = cbk;
    }

    // an asset already waiting takes the new entry (its priority may have changed); one loading stays as it is
    public static void AddWaitList(AssetInfo asset_info)
    {
        lock (m_lock)
        {
            foreach (DownloadAssetInfo dai in m_loading_list)
            {
                if (IsSame(dai.m_asset_info, asset_info))
                {
                    return;
                }
            }
            m_wait_list.RemoveAll(delegate (AssetInfo ai) { return IsSame(ai, asset_info); });
            m_wait_list.Add(asset_info);
        }
    }

    public static int GetDownloadingSize()
    {
        int size = 0;
        lock (m_lock)
        {
            foreach (DownloadAssetInfo dai in m_loading_list)
            {
                size += dai.m_loaded_size;
            }
        }
        return size;
    }

    private static bool IsSame(AssetInfo a, AssetInfo b)
    {
        return a.m_pkg_name == b.m_pkg_name && a.m_asset_name == b.m_asset_name;
    }

    private static void Run()
    {
        while (m_running && GameUtil.IsPlaying)
        {
            List<DownloadAssetInfo> finished = null;
            lock (m_lock)
            {
                // Walking backwards keeps earlier indices valid after RemoveAt. Inserting at 0
                // keeps the finished list in loading order.
                for (int i = m_loading_list.Count - 1; i >= 0; i--)
                {
                    DownloadAssetInfo dai = m_loading_list[i];
                    if (dai.m_down_load_status != DownLoadStatus.DOWN_LOAD_STATUS_LOADING)
                    {
                        dai.m_download_helper.UnInit();     // closes the file before it is checked
                        m_loading_list.RemoveAt(i);
                        (finished = finished ?? new List<DownloadAssetInfo>()).Insert(0, dai);
                    }
                }
                while (m_loading_list.Count < MAX_LOADING_NUM && m_wait_list.Count > 0)
                {
                    int top = 0;
                    // The strict > keeps the earliest of equal priorities: priorities [2, 5, 5]
                    // pick index 1.
                    for (int i = 1; i < m_wait_list.Count; i++)
                    {
                        if (m_wait_list[i].m_priority > m_wait_list[top].m_priority)
                        {
                            top = i;
                        }
                    }
                    DownloadAssetInfo dai = new DownloadAssetInfo();
                    dai.m_asset_info = m_wait_list[top];
                    dai.m_download_helper = new DownloadHelper();
                    // Start time in milliseconds, which AssetUpdateClient subtracts to get the
                    // cost time.
                    dai.m_begin_time = Environment.TickCount64;
                    m_wait_list.RemoveAt(top);
                    m_loading_list.Add(dai);
                    dai.m_download_helper.BeginDownLoad(dai);
                }
            }
            // The callback runs on this worker thread after the lock is released, so AddWaitList
            // callers are not held while it works.
            if (finished != null && m_downloaded_cbk != null)
            {
                m_downloaded_cbk(finished);
            }
            Thread.Sleep(LOOP_SLEEP_MS);
        }
        // The loop also ends when GameUtil.IsPlaying turns false without UnInit, so the running
        // helpers are stopped here too.
        lock (m_lock)
        {
            StopLoading();
        }
    }

    // aborting a helper's request ends its thread
    private static void StopLoading()
    {
        foreach (DownloadAssetInfo dai in m_loading_list)
        {
            dai.m_download_helper.UnInit();
        }
        m_loading_list.Clear();
    }
}
