// Members of first-commit classes that other issues bring into the build (TelnoNex: LY/TelnoNex.cs), as far as the
// asset update and data files call them, answering as those files do.
// The issue that brings the real class in deletes its part here.
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public partial class TelnoNex
{
    // lower-case hex md5 of the whole file
    public static string GetFileMd5(string fileName)
    {
        using (FileStream fs = File.OpenRead(fileName))
        {
            return Convert.ToHexString(MD5.HashData(fs)).ToLowerInvariant();
        }
    }

    public static string GetEditorDataTestPath()
    {
        return Application.dataPath + "/ResourceDev/TestData/ByteData/";
    }
}
