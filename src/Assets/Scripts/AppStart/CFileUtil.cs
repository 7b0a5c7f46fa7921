/*
 * Reads return null when a file is missing, and writes create the parent folder first, running
 * inside Try so that an exception is logged and becomes false. Encrypted text is decoded from
 * base64, then DES-decrypted. Asset bundles are xored in place with a repeating key. The zip
 * helpers read SharpZipLib's ZipInputStream. UnCompressBytes writes one entry to one path.
 * UnCompressForceZip extracts every file entry next to its zip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// 文件工具. "Decrypt" files are plain text. "Encrypt" files (text and Lua) use the project's string
/// format that LYFileUtil pins (base64 of DES). Nothing pins the asset bundle transform: a plain xor (its own inverse).
/// Missing files load as null; failures are logged and reported as false.
/// </summary>
public static class CFileUtil
{
    /// <summary>
    /// LoadEncryptBytes uses these bytes as both the DES key and the IV; if CreateDecryptor rejects
    /// them, the exception is caught and the result is null.
    /// </summary>
    private static readonly byte[] DES_KEY = Encoding.ASCII.GetBytes("CHANGEME");
    /// <summary>
    /// Applied by position: with a key of six bytes, byte 7 is xored with key byte 1.
    /// </summary>
    private static readonly byte[] AB_KEY = Encoding.ASCII.GetBytes("ab_key");
    /// <summary>
    /// Only the text before the first separator names the extracted file.
    /// </summary>
    private const string SPLIT = "---";     // AssetUpdateManager.SPLIT

    public static void CreateDirectory(string path)
    {
        Directory.CreateDirectory(path);
    }

    public static byte[] LoadObject(string path)
    {
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    public static byte[] LoadFileBytes(string path)
    {
        return LoadObject(path);
    }

    /// <summary>
    /// Writes the first len bytes of buf; FileMode.Create replaces any existing file.
    /// </summary>
    public static bool SaveObject(byte[] buf, int len, string path)
    {
        return Try(path, delegate
        {
            MakeFolder(path);
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                fs.Write(buf, 0, len);
            }
        });
    }

    public static string LoadFile(string path)
    {
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    public static bool SaveFile(string path, string content)
    {
        return Try(path, delegate
        {
            MakeFolder(path);
            File.WriteAllText(path, content);
        });
    }

    public static bool AppendFile(string path, string content)
    {
        return Try(path, delegate
        {
            MakeFolder(path);
            File.AppendAllText(path, content);
        });
    }

    public static bool DeleteFile(string path)
    {
        return Try(path, delegate { File.Delete(path); });
    }

    public static string LoadDecryptString(string path)
    {
        return LoadFile(path);
    }

    public static bool SaveDecryptString(string content, string path)
    {
        return SaveFile(path, content);
    }

    public static string LoadEncryptString(string path)
    {
        byte[] bytes = LoadEncryptBytes(path);
        return bytes == null ? null : Encoding.UTF8.GetString(bytes);
    }

    public static byte[] LoadEncryptBytes(string path)
    {
        string text = LoadFile(path);
        // A missing file and an empty file both give null here, without a log line.
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        try
        {
            using (DES des = DES.Create())
            {
                // Bad base64 or bad padding throws, and the catch below logs it and returns null.
                byte[] data = Convert.FromBase64String(text.Trim());
                return des.CreateDecryptor(DES_KEY, DES_KEY).TransformFinalBlock(data, 0, data.Length);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[CFileUtil] decrypt failed: " + path + ", " + e.Message);
            return null;
        }
    }

    public static void EncryptAssetBundle(ref byte[] bytes)
    {
        // The null check is in the loop condition, so a null array is simply left alone.
        for (int i = 0; bytes != null && i < bytes.Length; ++i)
        {
            bytes[i] ^= AB_KEY[i % AB_KEY.Length];
        }
    }

    // zip with one file (LYFileUtil.CompressBytes writes "main.bytes"): its content goes to path
    public static bool UnCompressBytes(byte[] zip_bytes, string path)
    {
        // The && stops a null zip early, so it returns false without logging.
        return zip_bytes != null && Try(path, delegate
        {
            using (ZipInputStream zip = new ZipInputStream(new MemoryStream(zip_bytes)))
            {
                ZipEntry entry = zip.GetNextEntry();
                // Directory entries are skipped and only the first file entry is written; any
                // later entries are ignored.
                while (entry != null && !entry.IsFile)
                {
                    entry = zip.GetNextEntry();
                }
                if (entry == null)
                {
                    // This is thrown before any output is created, so path is left untouched and
                    // the result is false.
                    throw new InvalidDataException("empty zip");
                }
                MakeFolder(path);
                using (FileStream fs = File.Create(path))
                {
                    // CopyTo reads only the data of the current entry.
                    zip.CopyTo(fs);
                }
            }
        });
    }

    public static bool UnCompressFile(string zip_path, string path)
    {
        return UnCompressBytes(LoadObject(zip_path), path);
    }

    // A package zip in its pkg folder: every file "<asset>---<param>" goes to "<folder>/<asset>.cdel",
    // the download name that AssetUpdateManager.MovePreAssetToDisk checks; file_list gets the entry names.
    public static bool UnCompressForceZip(string zip_path, string pkg_name, ref List<string> file_list)
    {
        // A ref parameter cannot be used inside an anonymous method, so the list is copied to a
        // local. A null list makes the Add below throw, and the method returns false. Files
        // written before a failure stay on disk.
        List<string> names = file_list;
        bool ok = Try(zip_path, delegate
        {
            string folder = Path.GetDirectoryName(zip_path);
            using (ZipInputStream zip = new ZipInputStream(File.OpenRead(zip_path)))
            {
                for (ZipEntry entry = zip.GetNextEntry(); entry != null; entry = zip.GetNextEntry())
                {
                    if (!entry.IsFile)
                    {
                        continue;
                    }
                    // Folders inside the zip are dropped, so every file lands in one folder, and
                    // entries with the same prefix overwrite each other.
                    string name = Path.GetFileName(entry.Name);
                    int split = name.IndexOf(SPLIT, StringComparison.Ordinal);
                    // For example, "hero---3" becomes "hero.cdel", and "readme", which has no
                    // separator, becomes "readme.cdel".
                    string out_name = (split == -1 ? name : name.Substring(0, split)) + ".cdel";
                    using (FileStream fs = File.Create(Path.Combine(folder, out_name)))
                    {
                        zip.CopyTo(fs);
                    }
                    names.Add(name);
                }
            }
        });
        return ok;
    }

    private static void MakeFolder(string path)
    {
        string folder = Path.GetDirectoryName(path);
        // A bare file name has an empty directory, so nothing is created.
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }
    }

    private static bool Try(string path, Action act)
    {
        try
        {
            act();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("[CFileUtil] " + path + ": " + e.Message);
            return false;
        }
    }
}
