// Stand-in for the native ExternalLib crypto library (URL, table content and string encryption).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

public static class ExternalLib
{
    // The native key and cipher are unknown: RC4 with a plain key, base64 text, zlib for table content.
    static readonly byte[] s_key = Encoding.ASCII.GetBytes("ly_external_lib");

    public static void EncryptUrl(string src, ref string dst)
    {
        dst = Convert.ToBase64String(Rc4(Encoding.UTF8.GetBytes(src))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    // src holds base64(RC4(zlib(content))); the content goes to dst, NUL-terminated. Returns its length, < 0 on error.
    public static int DecryptContent(byte[] src, int len, byte[] dst, int dst_cap, byte[] tmp, int tmp_cap, bool flag)
    {
        int n;
        if (!Convert.TryFromBase64String(Encoding.ASCII.GetString(src, 0, len), tmp.AsSpan(0, tmp_cap), out n))
        {
            return -1;
        }
        Rc4(tmp, n);
        int total = 0;
        try
        {
            using (ZLibStream z = new ZLibStream(new MemoryStream(tmp, 0, n), CompressionMode.Decompress))
            {
                int read;
                while (total < dst_cap && (read = z.Read(dst, total, dst_cap - total)) > 0)
                {
                    total += read;
                }
            }
        }
        catch (InvalidDataException)
        {
            return -2;
        }
        if (total >= dst_cap)
        {
            return -3;
        }
        dst[total] = 0;
        return total;
    }

    public static string EncryptString(string str)
    {
        return Convert.ToBase64String(Rc4(Encoding.UTF8.GetBytes(str)));
    }

    public static string DecryptString(string str)
    {
        try
        {
            return Encoding.UTF8.GetString(Rc4(Convert.FromBase64String(str)));
        }
        catch (FormatException)
        {
            return string.Empty;
        }
    }

    static byte[] Rc4(byte[] data)
    {
        Rc4(data, data.Length);
        return data;
    }

    static void Rc4(byte[] data, int len)
    {
        byte[] s = new byte[256];
        for (int i = 0; i < 256; i++)
        {
            s[i] = (byte)i;
        }
        for (int i = 0, j = 0; i < 256; i++)
        {
            j = (j + s[i] + s_key[i % s_key.Length]) & 255;
            (s[i], s[j]) = (s[j], s[i]);
        }
        for (int k = 0, i = 0, j = 0; k < len; k++)
        {
            i = (i + 1) & 255;
            j = (j + s[i]) & 255;
            (s[i], s[j]) = (s[j], s[i]);
            data[k] ^= s[(s[i] + s[j]) & 255];
        }
    }
}
