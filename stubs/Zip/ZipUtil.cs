// Stand-in for the zip plug-in: unpacks an archive into a folder, overwriting files.
using System.IO.Compression;

public static class ZipUtil
{
    public static void Unzip(string zipFile, string folder)
    {
        ZipFile.ExtractToDirectory(zipFile, folder, true);
    }
}
