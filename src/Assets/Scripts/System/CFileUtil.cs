using System.IO;

// File helpers of the project. Partial: other areas add the members they call.
public partial class CFileUtil
{
    public static void CreateDirectory(string path)
    {
        Directory.CreateDirectory(path);
    }

    public static void AppendFile(string path, string content)
    {
        File.AppendAllText(path, content);
    }
}
