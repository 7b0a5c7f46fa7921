/*
 * Downloads one asset to disk on a background thread. BeginDownLoad binds a DownloadAssetInfo,
 * marks it loading and starts AsyDownLoad. AsyDownLoad fetches the asset's URL, copies the body in
 * 1 KB chunks into a ".cdel" file, counts the bytes into m_loaded_size and sets the final status
 * that callers poll. The request, response and streams live in fields and stay open until UnInit
 * calls ClearStream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.IO;
using UnityEngine;

public  class DownloadHelper
{
	private Thread download_thread;

	private DownloadAssetInfo m_dai;

	//status 1:loading 2:ok 3:fail can retry 4:disk full retry

	private MemoryStream byte_stream;
	private FileStream file_stream;
	private Stream reader;
	private WebResponse response;
    private HttpWebRequest request;

	public DownloadHelper()
	{

    }

	public void UnInit()
	{
		if (null != download_thread)
		{
			// Thread.Abort is not supported on .NET: ClearStream aborts the request, which ends the thread
			download_thread = null;
		}
        ClearStream();
	}

	public void BeginDownLoad(DownloadAssetInfo dai)
	{
		m_dai = dai;
		// Set before the thread starts, so a caller polling right after this call already sees 1.
		m_dai.m_down_load_status = 1;

		download_thread = new Thread(AsyDownLoad);
		download_thread.Start();
	}

	public void AsyDownLoad()
	{
		try
		{
            // This replaces the process-wide ServicePointManager callback, so it governs every
            // HttpWebRequest HTTPS request, not only this download.
            ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;
            string path2 = AssetUpdateManager.GetRealUrl(m_dai.m_asset_info);
            request = (HttpWebRequest)HttpWebRequest.Create(path2);
            
			long totalBytes = 0;

            response = request.GetResponse();
			totalBytes = response.ContentLength;

            reader = response.GetResponseStream();

			string file_path = AssetUpdateManager.GetAssetPath() + "/" + m_dai.m_asset_info.m_pkg_name;
			if (!Directory.Exists(file_path))
            {
                CFileUtil.CreateDirectory(file_path);
			}
			string file_name = AssetUpdateManager.GetAssetFullName(m_dai.m_asset_info) + ".cdel";

            // FileMode.Create truncates any earlier partial file, so every download restarts from
            // byte 0.
            file_stream = new FileStream(file_name, FileMode.Create, FileAccess.Write);

			long startBytes = 0;

			// The file was just created, so this branch is always taken. With startBytes 0, the
			// early return fires only when ContentLength is 0; a ContentLength of -1 (unknown
			// length) skips it.
			if (File.Exists(file_name))
			{
				if (totalBytes >= 0 && startBytes >= totalBytes)
				{
					m_dai.m_down_load_status = 2;
					return ;
				}
				// no second request with a range: it would open a second response while the first is read
				file_stream.Seek(startBytes, SeekOrigin.Begin);
				m_dai.m_loaded_size += (int)startBytes;
			}


			byte[] downBytes = new byte[1024];


			int num = 0;
			// Read returns 0 at end of stream; each chunk is flushed so the file on disk keeps
			// pace with m_loaded_size.
			while ((num = reader.Read(downBytes, 0, downBytes.Length)) > 0)
			{
				m_dai.m_loaded_size += num;

                file_stream.Write(downBytes, 0, num);
				file_stream.Flush();
			}

			m_dai.m_down_load_status = 2;
		}
		catch (ThreadAbortException )
		{
			m_dai.m_down_load_status = 3;
			Debug.LogError("download cancel!");
		}
		catch (IOException e)
		{
			m_dai.m_down_load_status = 3;
			if (e.Message.Contains("Disk full"))
			{
				m_dai.m_down_load_status = 4;
			}
		}
		catch (Exception e)
		{
            m_dai.m_down_load_status = 3;

            Debug.LogError("download fail" + e.Message);
		}
		finally
		{
		}
	}


	/// <summary>
	/// Closes the reader and response before aborting the request and closing the file; each field
	/// is nulled, so a repeated call does nothing.
	/// </summary>
	private void ClearStream()
	{
		if(null != byte_stream)
		{
			byte_stream.Close();
			byte_stream.Dispose();
			byte_stream = null;
		}
		if (null != reader)
		{
			
			reader.Close();
			reader.Dispose();
			reader = null;
			
		}

		if (null != response)
		{
			response.Close();
			response = null;
		}

		if (null != request)
		{
			request.Abort();
			request = null;
		}

		if (null != file_stream)
		{
			file_stream.Close();
			file_stream.Dispose();
			file_stream = null;
		}
	}
    
    /// <summary>
    /// Copies the given array into m_bytes and marks success; an exception, such as from a null
    /// argument, is logged and reported and leaves the status unchanged.
    /// </summary>
    private void DownLoadDataCallback(byte[] rs)
    {
        try
        {
            m_dai.m_bytes = new byte[rs.Length];
            System.Array.Copy(rs, m_dai.m_bytes, rs.Length);

            m_dai.m_down_load_status = 2;
        }
        catch (Exception e)
        {
            Debuger.LogError("[Download] DownLoadDataCallback Error:" + e.Message);
            BuglyAgent.ReportException(e, "[Download] DownLoadDataCallback Error");
        }
    }


    /// <summary>
    /// Accepts a certificate that has no errors. Rejects any error other than chain errors, and
    /// rejects a null chain. With chain errors only, it accepts when every chain status is
    /// RevocationStatusUnknown, so an empty status list passes.
    /// </summary>
    public bool MyRemoteCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
        System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        bool isOk = true;
        if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
        {
            if ((sslPolicyErrors & ~System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0 || null == chain)
            {
                return false;
            }
            for (int i = 0; i < chain.ChainStatus.Length; i++)
            {
                if (chain.ChainStatus[i].Status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown)
                {

                    continue;
                }
                isOk = false;
                break;
            }
        }

        return isOk;
    }
}
