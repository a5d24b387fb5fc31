using System.IO;
using UnityEngine;

namespace VKSdk
{
    /// <summary>Files kept in the game's persistent data folder: a file name is taken in that folder, a
    /// folder path as it is given.</summary>
    public static class FileHelper
    {
        public static string GetPath(string fileName)
        {
            return Application.persistentDataPath + "/" + fileName;
        }

        private static string FullPath(string fileName)
        {
            return Path.IsPathRooted(fileName) ? fileName : GetPath(fileName);
        }

        public static bool CheckFileExists(string fileName)
        {
            return File.Exists(FullPath(fileName));
        }

        public static bool CheckDirectionExists(string path)
        {
            return Directory.Exists(path);
        }

        public static void CheckAndCreateDirection(string path)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

        public static void DeleteDirection(string path)
        {
            if (Directory.Exists(path)) Directory.Delete(path, true);
        }

        public static void DeleteFile(string fileName)
        {
            string path = FullPath(fileName);
            if (File.Exists(path)) File.Delete(path);
        }

        public static void WriteTextToFile(string fileName, string text)
        {
            File.WriteAllText(FullPath(fileName), text);
        }

        /// <summary>The file's text, or "" when there is no such file.</summary>
        public static string LoadTextFromFile(string fileName)
        {
            string path = FullPath(fileName);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public static byte[] LoadBinaryFromFile(string fileName)
        {
            string path = FullPath(fileName);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static void SaveTextureToFile(Texture2D texture, string fileName)
        {
            File.WriteAllBytes(FullPath(fileName), texture.EncodeToPNG());
        }

        /// <summary>The image file as a texture, or null when there is none.</summary>
        public static Texture2D LoadTexture(string fileName, bool mipChain = true)
        {
            byte[] bytes = LoadBinaryFromFile(fileName);
            if (bytes == null) return null;
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, mipChain);
            texture.LoadImage(bytes);
            return texture;
        }
    }
}
