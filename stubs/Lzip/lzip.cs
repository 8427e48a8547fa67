// Stand-in for the lzip native zip plugin: unpacks a zip archive through System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
    /// <summary>1 on success, a negative number on failure; progress[0] receives the number of entries unpacked.</summary>
    public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] FileBuffer = null, int[] proc = null)
    {
        try
        {
            using var archive = ZipFile.OpenRead(zipArchive);
            archive.ExtractToDirectory(outPath, true);
            if (progress != null && progress.Length > 0) progress[0] = archive.Entries.Count;
            return 1;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("lzip: " + e.Message);
            return -1;
        }
    }
}
