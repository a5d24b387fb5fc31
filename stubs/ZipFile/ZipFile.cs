// Stand-in for the zip library the game calls as ZipFile.UnZip(folder, bytes): the work is handed on to
// System.IO.Compression.
using System.IO;
using System.IO.Compression;

public static class ZipFile
{
    /// <summary>Extracts the zip archive held in the bytes into the folder, overwriting what is there.</summary>
    public static void UnZip(string folder, byte[] zip)
    {
        using (var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
        {
            archive.ExtractToDirectory(folder, true);
        }
    }
}
