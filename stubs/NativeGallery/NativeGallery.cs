// Stand-in for the device's photo gallery (the NativeGallery plugin): the gallery is the folder "Gallery" under the
// engine stand-in's persistent data path, an album a folder in it. A picture is saved there under the album and file
// name given (a JPG for a .jpg/.jpeg name, else a PNG), and a pick takes the newest picture there (none when empty).
using System.IO;
using System.Linq;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaPickCallback(string path);
    public delegate void MediaSaveCallback(bool success, string path);

    static string Folder { get { return Path.Combine(Application.persistentDataPath, "Gallery"); } }

    public static void GetImageFromGallery(MediaPickCallback callback, string title, string mime)
    {
        Directory.CreateDirectory(Folder);
        callback(new DirectoryInfo(Folder).GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.LastWriteTimeUtc).LastOrDefault()?.FullName);
    }

    public static Texture2D LoadImageAtPath(string path, int maxSize)
    {
        Texture2D tex = new Texture2D(2, 2);
        return tex.LoadImage(File.ReadAllBytes(path)) ? tex : null;
    }

    public static void SaveImageToGallery(Texture2D image, string album, string filename, MediaSaveCallback callback)
    {
        string path = Path.Combine(Folder, album, filename);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string extension = Path.GetExtension(filename).ToLowerInvariant();
        File.WriteAllBytes(path, extension == ".jpg" || extension == ".jpeg" ? image.EncodeToJPG() : image.EncodeToPNG());
        callback(true, path);
    }
}
