/*
 * Checks that CFileUtil.UnCompressBytes writes the single entry of an in-memory zip to the given
 * path, under that path's name, and returns false for bytes that are not a zip.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

public class CFileUtilTests
{
    [Fact]
    public void UnCompressBytesWritesTheZippedFile()
    {
        MemoryStream ms = new MemoryStream();
        // leaveOpen keeps ms usable after the archive is disposed; the archive is completed on
        // dispose, so ToArray afterwards yields a whole zip.
        using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        using (StreamWriter w = new StreamWriter(zip.CreateEntry("main.bytes").Open()))
        {
            w.Write("hello");
        }
        string path = Path.Combine(Application.persistentDataPath, "unzip", "a.txt");
        Assert.True(CFileUtil.UnCompressBytes(ms.ToArray(), path));
        Assert.Equal("hello", CFileUtil.LoadFile(path));
        Assert.False(CFileUtil.UnCompressBytes(Encoding.UTF8.GetBytes("not a zip"), path + "2"));
    }
}
