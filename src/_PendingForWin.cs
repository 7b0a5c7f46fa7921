// Members of first-commit classes that other issues bring into the build (TelnoNex), as far as the window
// framework and its windows call them (copies of the real bodies where they build).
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
