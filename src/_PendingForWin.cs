// Members of first-commit classes that other issues bring into the build (TelnoNex, IconCtrl), as far as the window
// framework and its windows call them (copies of the real bodies where they build; IconCtrl loads from Resources).
// The issue that brings the real class in deletes its part here.
using System.Text.RegularExpressions;
using UnityEngine;

public partial class TelnoNex
{
    public static string GetPersistentDataPath()
    {
        return Application.persistentDataPath + "/";
    }

    public static string GetDeviceId()
    {
        return AndroidSetting.GetIdfa();
    }

    public static bool RegexIsMatch(string str, string regex)
    {
        return Regex.IsMatch(str, regex);
    }
}

public class IconCtrl : MonoBehaviour
{
    public static string TEXTURE_PATH = "texture/";

    // The texture under TEXTURE_PATH put on obj's UITexture; false when there is none.
    public static bool LoadIcon(Transform obj, string sp_name, bool is_default = false)
    {
        return ResMgr.LoadIcon(obj, TEXTURE_PATH + sp_name);
    }
}
