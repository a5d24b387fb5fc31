using System;
using UnityEngine;

namespace VKSdk
{
    // The device's photo gallery: an image picked from it as a texture, and a texture saved into it.
    public class VKGalleryController : VKSingleton<VKGalleryController>
    {
        public string albumName = "TuongKy";

        public void OpenImageFromGallery(string fileTypes, int maxSize, Action<bool, Texture2D> callback)
        {
            NativeGallery.GetImageFromGallery(path =>
            {
                Texture2D tex = string.IsNullOrEmpty(path) ? null : NativeGallery.LoadImageAtPath(path, maxSize);
                callback(tex != null, tex);
            }, "", fileTypes);
        }

        public void SaveImageToGallery(Texture2D tex, string fileName, string extension, Action<bool, string> callback)
        {
            NativeGallery.SaveImageToGallery(tex, albumName, fileName + "." + extension, (success, path) => callback(success, path));
        }
    }
}
