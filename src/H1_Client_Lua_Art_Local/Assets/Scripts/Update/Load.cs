/*
 * Loads one asset from local storage as soon as it is constructed. AssetUpdateManager.GetAssetType
 * picks the type and fills the full path. The constructor then reads the asset as a bundle (sync
 * or async), decrypted text, decrypted Lua bytes, a decoded texture or raw bytes. A bundle that
 * throws while loading is reported and queued for redownload. Static helpers read a file by
 * package and name without the type lookup.
 */
using UnityEngine;
using System.IO;

public class Load
{

    AssetBundle m_asset_bundle;
    byte[] m_bytes;
    string m_text;
    Texture2D m_texture;
    AssetBundleCreateRequest m_assetbundle_request;

    string m_pkg_name;
    string m_asset_name;
    string m_full_name;

    AssetInfo m_asset_info;
    AssetType m_asset_type = AssetType.NONE;

    public Load(string pkg_name, string asset_name, bool is_syn = true)
    {
        // m_full_name and asset_name are passed by ref, so the name used for GetAssetInfo and
        // stored below is whatever GetAssetType leaves.
        m_asset_type = AssetUpdateManager.GetAssetType(ref m_full_name, pkg_name, ref asset_name);
        m_asset_info = AssetUpdateManager.GetAssetInfo(pkg_name, asset_name);

        m_pkg_name = pkg_name;
        m_asset_name = asset_name;

        switch (m_asset_type)
        {
            case AssetType.ASSETBUNDLE:
                try
                {
                    if (is_syn)
                    {
                        m_asset_bundle = AssetBundle.LoadFromFile(m_full_name);
                    }
                    else
                    {
                        // Async loads leave m_asset_bundle null; the bundle is taken from
                        // assetbundleRequest once it completes.
                        m_assetbundle_request = AssetBundle.LoadFromFileAsync(m_full_name);
                    }

                }
                catch (System.Exception ex)
                {
                    m_asset_bundle = null;

                    BuglyAgent.ReportException(ex, "Asset Error!");
                    AssetUpdateManager.AssetReDownload(pkg_name, asset_name);
                }
                break;
            case AssetType.TEXT:
                m_text = CFileUtil.LoadEncryptString(m_full_name);
                break;
            case AssetType.LUA:
                m_bytes = CFileUtil.LoadEncryptBytes(m_full_name);
                break;
            case AssetType.TEXTURE:
                m_bytes = CFileUtil.LoadObject(m_full_name);
                // LoadImage resizes the 0x0 texture to the decoded image's size.
                m_texture = new Texture2D(0, 0);
                m_texture.LoadImage(m_bytes);
                m_texture.name = m_asset_name;
                break;
            case AssetType.BYTES:
                m_bytes = CFileUtil.LoadObject(m_full_name);
                break;
            default:
                break;
        }
    }

    public static string ForceLoadLua(string pkg_name, string asset_name)
    {
        // The path comes straight from GetAssetLoadFullPath, and this variant returns decrypted
        // text.
        string real_load_path = AssetUpdateManager.GetAssetLoadFullPath(pkg_name, asset_name);
        return CFileUtil.LoadEncryptString(real_load_path);
    }

    public static byte[] ForceLoadBytes(string pkg_name, string asset_name)
    {
        string real_load_path = AssetUpdateManager.GetAssetLoadFullPath(pkg_name, asset_name);
        return CFileUtil.LoadObject(real_load_path);
    }

    public bool isDone
    {
        // Always true, so the "not loaded" branch in error never returns.
        get { return true;}
    }

    public string error
    {
        get 
        {
            // Checked in order: unknown type, then a bundle type with no loaded bundle; null means
            // no error.
            if (AssetType.NONE == m_asset_type)
            {
                return "asset not exist, package :[" + m_pkg_name + "]" + m_asset_name;
            }
            else if (AssetType.ASSETBUNDLE == m_asset_type)
            {
                if (null == m_asset_bundle)
                {
                    return "asset is bad, package :[" + m_pkg_name + "]" + m_asset_name;
                }
            }
            if (!isDone)
            {
                return "asset not loaded, package :[" + m_pkg_name + "]" + m_asset_name;
            }
            return null;
        }
    }

    public bool IsOption()
    {
        // Reads m_asset_info, so GetAssetInfo must have found the asset; a null or empty m_param
        // means not optional.
        if (string.IsNullOrEmpty(m_asset_info.m_param))
        {
            return false;
        }

        return m_asset_info.m_param.Contains(".option");
    }
    public byte[] bytes 
    {
        get
        {
            // When no bytes are held, as for TEXT or ASSETBUNDLE assets, the file is read again on
            // each access without caching. SvrMetaManager assigns null to drop the held array
            // after use.
            if (m_bytes == null && File.Exists(m_full_name))
            {
                return CFileUtil.LoadObject(m_full_name);
            }
            return m_bytes; 
        }
        set { m_bytes = value; }
    }

    public string text
    {
        get { return m_text; }
    }

    public AssetBundle assetBundle
    {
        get { return m_asset_bundle; }
    }

    public AssetBundleCreateRequest assetbundleRequest
    {
        get { return m_assetbundle_request; }
    }

    private void FixLuaBug()
    {
        AssetBundle ab = new AssetBundle();
        try
        {
            UnityEngine.Object obj = ab.LoadAsset("none");
        }
        catch (System.Exception ex)
        {
            
        }
        ab.Unload(false);
    }

    public static AssetBundle LoadAssetPrefab(string package, string asset)
    {
        AssetBundle assetBundle = null;
        // ".assetbundle" is appended to the asset name; a missing file returns null instead of
        // throwing.
        string custom_end = asset + ".assetbundle";

        string filename = AssetUpdateManager.GetAssetLoadFullPath(package, custom_end);
        if (System.IO.File.Exists(filename))
        {
            assetBundle = AssetBundle.LoadFromFile(filename);
        }
        return assetBundle;
    }
}
