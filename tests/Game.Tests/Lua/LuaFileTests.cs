/*
 * Drives LYFileUtil through Lua chunks that work on a scratch folder under
 * Application.persistentDataPath, and checks both the status codes and what ends up on disk. The
 * constructor creates the folder. Dispose deletes it with its contents and then clears the static
 * LYFileUtil.bytes, so byte data from one test cannot reach the next. Lua numbers come back to C#
 * as doubles, which is why the expected codes are written as 0.0 and -1.0.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// LYFileUtil from Lua: strings, DES strings, bytes and the one-entry zip; the results are 0 or -1
public class LuaFileTests : LuaTestBase
{
    readonly string m_dir = Path.Combine(Application.persistentDataPath, "lua_file_test");

    public LuaFileTests()
    {
        Directory.CreateDirectory(m_dir);
    }

    public override void Dispose()
    {
        Directory.Delete(m_dir, true);
        LYFileUtil.bytes = null;
        base.Dispose();
    }

    [Fact]
    public void StringsRoundTrip()
    {
        object[] r = Run(@"
            local dir = ...
            local path = dir .. '/a.txt'
            local saved = LYFileUtil.SaveString(path, 'hello')
            local appended = LYFileUtil.AppendString(path, 'world')
            local code, text = LYFileUtil.LoadString(path, nil)
            return saved, appended, code, text, LYFileUtil.ExistFile(path), LYFileUtil.DeleteFile(path), LYFileUtil.ExistFile(path)", m_dir);
        // Each write ends its text with a line break: "hello" followed by "world" reads back as
        // "hello\nworld\n". DeleteFile returns 0, and ExistFile then turns false.
        Assert.Equal(new object[] { 0.0, 0.0, 0.0, "hello\nworld\n", true, 0.0, false }, r);
    }

    [Fact]
    public void EncryptedStringRoundTrip()
    {
        string path = Path.Combine(m_dir, "e.txt");
        object[] r = Run(@"
            local path = ...
            local saved = LYFileUtil.SaveEncryptString(path, 'secret 123')
            local code, text = LYFileUtil.LoadEncryptString(path, nil)
            return saved, code, text", path);
        Assert.Equal(new object[] { 0.0, 0.0, "secret 123" }, r);
        // The text stored on disk must differ from the plain input, so the encrypted form really
        // was written.
        Assert.NotEqual("secret 123", File.ReadAllText(path).Trim());
    }

    [Fact]
    public void BytesAndZipRoundTrip()
    {
        string path = Path.Combine(m_dir, "b.bytes");
        object[] r = Run(@"
            local path = ...
            local data = 'ab\0cd' .. string.rep('xyz', 1000)
            local saved = LYFileUtil.SaveBytes(path, data)
            local loaded = LYFileUtil.LoadBytes(path)
            local same = LYFileUtil.bytes == data
            local zipped = LYFileUtil.CompressBytes(data)
            local zip = LYFileUtil.bytes
            local unzipped = LYFileUtil.UnCompressBytes(zip)
            return saved, loaded, same, zipped, #zip < #data, unzipped, LYFileUtil.bytes == data", path);
        Assert.Equal(new object[] { 0.0, 0.0, true, 0.0, true, 0.0, true }, r);
        // The 5 bytes of "ab\0cd" plus 1000 copies of "xyz" (3000 bytes) give 3005, so the
        // embedded zero byte did not cut the Lua string short on the way to disk.
        Assert.Equal(3005, File.ReadAllBytes(path).Length);
        // After UnCompressBytes, bytes holds the inflated data, and its first five bytes still
        // carry the zero at index 2.
        Assert.Equal(Encoding.ASCII.GetBytes("ab\0cd"), LYFileUtil.bytes[..5]);
    }

    [Fact]
    public void MissingFileReturnsMinusOne()
    {
        object[] r = Run(@"
            local dir = ...
            local code, text = LYFileUtil.LoadString(dir .. '/none.txt', nil)
            return code, text, LYFileUtil.ExistDirectory(dir), LYFileUtil.CreateDirectory(dir .. '/sub'), LYFileUtil.ExistDirectory(dir .. '/sub')", m_dir);
        // A missing file yields -1 together with an empty string, not nil. CreateDirectory returns
        // 0, and the new sub folder then exists.
        Assert.Equal(new object[] { -1.0, "", true, 0.0, true }, r);
    }
}
