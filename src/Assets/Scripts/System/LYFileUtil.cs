/*
 * Static file, streaming-asset, zip and encrypted-text helpers that report by integer code: every
 * public call except the two Exist checks runs its work through FileAction, giving 0 on success
 * and -1 on a caught exception during play. Byte results are not returned but stored in the shared
 * static bytes field, which each byte-producing call first clears, so callers read it right after
 * the call. String results come back through out parameters. Encrypted text is DES-encrypted then
 * Base64-encoded, and compressed data is a zip with one entry.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Debuger = SimpleFramework.Debuger;

public class LYFileUtil
{
    /// <summary>
    /// Output of the latest LoadBytes, LoadStreamingAssetsBytes, UnCompressBytes or CompressBytes
    /// call; null when that call failed or found no file.
    /// </summary>
    [LuaByteBuffer]
    public static byte[] bytes;

    #region file action api
    public static int CreateDirectory(string file_name)
    {
        // Also creates missing parent folders and succeeds if the folder already exists.
        return FileAction(delegate { Directory.CreateDirectory(file_name); });
    }

    public static bool ExistDirectory(string file_name)
    {
        return Directory.Exists(file_name);
    }

    public static bool ExistFile(string file_name)
    {
        return File.Exists(file_name);
    }

    public static int DeleteFile(string file_name)
    {
        return FileAction(delegate
        {
            FileInfo file = new FileInfo(file_name);
            // A missing file is not an error; the call still returns 0.
            if (file.Exists)
            {
                file.Delete();
            }
        });
    }

    public static int AppendString(string file_name, string content)
    {
        return FileAction(delegate
        {
            // Creates the file if absent and adds a line break after content.
            TextWriter tw = new StreamWriter(file_name, true);
            tw.WriteLine(content);
            tw.Close();
        });
    }

    public static int SaveString(string file_name, string content)
    {
        return FileAction(delegate
        {
            // Overwrites the file; WriteLine leaves a trailing line break.
            TextWriter tw = new StreamWriter(file_name, false);
            tw.WriteLine(content);
            tw.Close();
        });
    }

    public static int LoadString(string file_name, out string content)
    {
        string ret = string.Empty;
        int error_code = FileAction(delegate { ret = File.ReadAllText(file_name); });
        // On failure content is the empty string, not null.
        content = ret;
        return error_code;
    }

    public static int SaveBytes(string file_name, byte[] bytes)
    {
        int error_code = FileAction(delegate { File.WriteAllBytes(file_name, bytes); });
        // Removes the file after a failed write so no partial copy stays.
        if (error_code != 0)
        {
            if (File.Exists(file_name))
            {
                File.Delete(file_name);
            }
            if (File.Exists(file_name))
            {
                File.Delete(file_name);
            }
        }
        return error_code;
    }

    public static int LoadBytes(string file_name)
    {
        byte[] ret = null;
        bytes = null;
        int error_code = FileAction(delegate
        {
            // A missing file leaves bytes null while still returning 0, so callers test bytes as
            // well as the code.
            if (File.Exists(file_name))
            {
                ret = File.ReadAllBytes(file_name);
            }
        });
        bytes = ret;
        return error_code;
    }

    public static int LoadEncryptString(string path, out string content)
    {
        string ret = string.Empty;
        int error_code = FileAction(delegate
        {
            // LoadString catches its own errors, so an unreadable file gives empty text and 0
            // here; only decoding errors reach this FileAction, and then content receives the text
            // as read.
            LoadString(path, out ret);
            if (!string.IsNullOrEmpty(ret))
            {
                // The trailing line break from SaveString does no harm because
                // Convert.FromBase64String skips whitespace.
                byte[] bytes = Decrypt(ret);
                ret = Encoding.Default.GetString(bytes);
            }
        });
        content = ret;
        return error_code;
    }

    /// <summary>
    /// Takes content before path, the reverse of the other save methods; text becomes bytes with
    /// Encoding.Default and is saved as one Base64 line.
    /// </summary>
    public static int SaveEncryptString(string content, string path)
    {
        return FileAction(delegate
        {
            byte[] c = Encoding.Default.GetBytes(content);
            string outc = Encrypt(c);
            SaveString(path, outc);
        });
    }

    public static int LoadStreamingAssetsString(string path, out string content)
    {
        string ret = string.Empty;
        int error_code = FileAction(delegate
        {
            if (!path.StartsWith("jar:file://"))
            {
                if (File.Exists(path))
                {
                    LoadString(path, out ret);
                }
            }
            else
            {
                // Up to three attempts, stopping once text arrives; an empty file costs three
                // requests and still yields empty text.
                for (int i = 3; i > 0 && string.IsNullOrEmpty(ret); --i)
                {
                    Debuger.Log("[FILE Path]" + path);
                    WWW www = new WWW(path);
                    // Spins without yielding, so the calling thread is held until the request
                    // finishes or reports an error.
                    while (!www.isDone && string.IsNullOrEmpty(www.error))
                    {
                    }
                    if (string.IsNullOrEmpty(www.error))
                    {
                        Debuger.LogError("[FILE Content]" + www.bytes.Length);
                        ret = www.text;
                    }
                    else
                    {
                        Debuger.LogError("[WWW Error]read streaming file error!  " + www.error);
                    }
                }
            }
        });
        content = ret;
        return error_code;
    }

    public static int LoadStreamingAssetsBytes(string path)
    {
        byte[] ret = null;
        bytes = null;
        int error_code = FileAction(delegate
        {
            if (!path.StartsWith("jar:file://"))
            {
                if (File.Exists(path))
                {
                    ret = File.ReadAllBytes(path);
                }
            }
            else
            {
                // Same three-attempt loop, repeated while no bytes have arrived.
                for (int i = 3; i > 0 && (ret == null || ret.Length <= 0); --i)
                {
                    WWW www = new WWW(path);
                    while (!www.isDone && string.IsNullOrEmpty(www.error))
                    {
                    }
                    if (string.IsNullOrEmpty(www.error))
                    {
                        Debuger.LogError("[FILE Content]" + www.bytes.LongLength);
                        ret = www.bytes;
                    }
                    else
                    {
                        Debuger.LogError("[WWW Error]read streaming file error!  " + www.error);
                    }
                }
            }
        });
        bytes = ret;
        return error_code;
    }

    public static int UnCompressBytes(byte[] in_bytes)
    {
        byte[] ret = null;
        bytes = null;
        int error_code = FileAction(delegate
        {
            MemoryStream ms = new MemoryStream(in_bytes);
            ZipInputStream zipStream = new ZipInputStream(ms);
            // Reads only the first entry, in a single Read into a buffer sized from
            // zipStream.Length; CompressBytes writes archives with exactly one entry.
            ZipEntry entry = zipStream.GetNextEntry();
            ret = new byte[zipStream.Length];
            zipStream.Read(ret, 0, ret.Length);
            zipStream.Close();
            zipStream.Dispose();
            ms.Close();
            ms.Dispose();
        });
        bytes = ret;
        return error_code;
    }

    public static int CompressBytes(byte[] in_bytes)
    {
        byte[] ret = null;
        bytes = null;
        int error_code = FileAction(delegate
        {
            MemoryStream ms = new MemoryStream();
            ZipOutputStream zipStream = new ZipOutputStream(ms);
            // Level 9 is the strongest compression; the single entry is always named main.bytes.
            zipStream.SetLevel(9);
            ZipEntry entry = new ZipEntry("main.bytes");
            // A fixed entry time keeps the output independent of when it was made.
            entry.DateTime = new DateTime(0);
            zipStream.PutNextEntry(entry);
            zipStream.Write(in_bytes, 0, in_bytes.Length);
            zipStream.Finish();
            zipStream.Close();
            // MemoryStream.ToArray still works after the zip stream has closed it.
            ret = ms.ToArray();
            ms.Close();
        });
        bytes = ret;
        return error_code;
    }
    #endregion

   /// <summary>
   /// Reverses Encrypt: Base64 to bytes, then DES with the same 8-byte key and IV under the
   /// provider's default CBC mode and PKCS7 padding; malformed or truncated input throws, which the
   /// calling FileAction turns into -1.
   /// </summary>
   private static byte[] Decrypt(string pToDecrypt)
   {
		byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);

		using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
		{
        des.Key = Encoding.ASCII.GetBytes("CHANGEME");
        des.IV = Encoding.ASCII.GetBytes("CHANGEME");
        MemoryStream ms = new MemoryStream();
        using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
        {
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            cs.Close();
        }
       byte[] result = ms.ToArray();
       var buffer = new byte[result.Length];
       Array.Copy(result, buffer, result.Length);
       ms.Close();
       return buffer;
		}
    }

    /// <summary>
    /// Uses the same key, IV and defaults as Decrypt and returns Base64, so the result is plain
    /// ASCII text for SaveString.
    /// </summary>
    private static string Encrypt(byte[] inputByteArray)
    {
       using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
       {
        des.Key = Encoding.ASCII.GetBytes("CHANGEME");
        des.IV = Encoding.ASCII.GetBytes("CHANGEME");
        MemoryStream ms = new MemoryStream();
        using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
        {
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            cs.Close();
        }
       String str = Convert.ToBase64String(ms.ToArray());
       ms.Close();
       return str;
       }
    }
    #region private func

    /// <summary>
    /// In play mode, access-denied errors broadcast file_unauthorized_error, IO errors whose
    /// message contains "Disk full" broadcast action_disk_full, and caught exceptions go to Bugly
    /// when Const.THROW_CATCHED_EXCEPTION is set. Outside play mode nothing is caught and
    /// exceptions reach the caller.
    /// </summary>
    private static int FileAction(Action act)
    {
        if (Application.isPlaying)
        {
            try
            {
                act();
            }
            catch (UnauthorizedAccessException e)
            {
                MsgManager.Broadcast(MsgHelper.Action("system", "file_unauthorized_error"), null);
                if (Const.THROW_CATCHED_EXCEPTION)
                {
                    BuglyReportManager.AddException(e);
                }
                return -1;
            }
            catch (IOException e)
            {
                if (e.Message.Contains("Disk full"))
                {
                    MsgManager.Broadcast(MsgHelper.Action("system", "action_disk_full"), null);
                }
                if (Const.THROW_CATCHED_EXCEPTION)
                {
                    BuglyReportManager.AddException(e);
                }
                return -1;
            }
            catch (Exception e)
            {
                if (Const.THROW_CATCHED_EXCEPTION)
                {
                    BuglyReportManager.AddException(e);
                }
                return -1;
            }
            return 0;
        }
        else
        {
            act();
            return 0;
        }
    }

    #endregion
}
