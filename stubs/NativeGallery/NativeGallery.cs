// Stand-in for the device's photo gallery (the NativeGallery plugin): this machine has none, so nothing is
// picked from it and nothing is saved to it.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaPickCallback(string path);
    public delegate void MediaSaveCallback(bool success, string path);

    public static void GetImageFromGallery(MediaPickCallback callback, string title, string mime)
    {
        callback(null);
    }

    public static Texture2D LoadImageAtPath(string path, int maxSize)
    {
        Texture2D tex = new Texture2D(2, 2);
        return tex.LoadImage(File.ReadAllBytes(path)) ? tex : null;
    }

    public static void SaveImageToGallery(Texture2D image, string album, string filename, MediaSaveCallback callback)
    {
        callback(false, null);
    }
}
