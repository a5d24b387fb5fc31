// Stand-in for the rest of Unity's core: Debug, Application, PlayerPrefs (kept in a folder that the
// environment variable UNITY_DATA_PATH chooses), Screen, SystemInfo, the inspector attributes, and the asset
// types (TextAsset, Sprite, Texture2D, AudioClip, Font, Material): blank, but for a texture's pixels.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild = true;
        public static void Log(object message) { Application.Emit(message?.ToString() ?? "Null", "", LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Application.Emit(message?.ToString() ?? "Null", "", LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Application.Emit(message?.ToString() ?? "Null", "", LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception ex) { Application.Emit(ex.GetType().Name + ": " + ex.Message, ex.StackTrace ?? "", LogType.Exception); }
        public static void Assert(bool condition) { if (!condition) Application.Emit("Assertion failed", "", LogType.Assert); }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, OSXPlayer = 1, OSXEditor = 0, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }
    public enum SystemLanguage { Vietnamese = 39, English = 10, Chinese = 6, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 43 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>Whether the log is printed to the console as well (the host prints it).</summary>
        public static bool printLog = false;
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static string version = "1.0.0";
        public static int targetFrameRate = 60;
        public static SystemLanguage systemLanguage = SystemLanguage.Vietnamese;
        /// <summary>The links the game asked the system to open, in order.</summary>
        public static readonly List<string> openedUrls = new List<string>();

        static string Root()
        {
            string p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TuongKy");
            Directory.CreateDirectory(p);
            return p.Replace('\\', '/');
        }
        public static string persistentDataPath { get { string p = Root() + "/persistent"; Directory.CreateDirectory(p); return p; } }
        public static string temporaryCachePath { get { string p = Root() + "/cache"; Directory.CreateDirectory(p); return p; } }
        public static string dataPath { get { string p = Root() + "/game/TuongKy_Data"; Directory.CreateDirectory(p); return p; } }

        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit() { PlayerLoop.Quit(); }

        internal static void Emit(string condition, string stack, LogType type)
        {
            if (printLog) Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + condition + (type == LogType.Exception ? "\n" + stack : ""));
            logMessageReceived?.Invoke(condition, stack, type);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string File_() { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        static Dictionary<string, object> Data()
        {
            if (data != null) return data;
            string f = File_();
            data = File.Exists(f) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(f)) : new Dictionary<string, object>();
            return data;
        }
        internal static void Reload() { data = null; }
        public static void Save() { File.WriteAllText(File_(), JsonConvert.SerializeObject(Data())); }
        static void Set(string key, object v) { Data()[key] = v; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Data().TryGetValue(key, out object v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Data().TryGetValue(key, out object v) && !(v is string) ? Convert.ToSingle(v) : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data().TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = "tuongky-device-0001";
        public static string deviceName = "PC";
    }

    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string item) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text ?? ""; }
        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
        public override string ToString() { return content; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
    }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>A texture: it keeps its size and pixels. A PNG or JPG picture is read into its pixels (StbImageSharp)
    /// and its pixels are written as one in the format asked (StbImageWriteSharp), a picture's rows top first as a
    /// texture's are bottom first; bytes it can't read leave it as it was and LoadImage returns false, as Unity's does.</summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format;
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; return true; }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                Resize(image.Width, image.Height);
                for (int i = 0; i < pixels.Length; i++)
                {
                    int at = Row(i) * 4;
                    pixels[i] = new Color32(image.Data[at], image.Data[at + 1], image.Data[at + 2], image.Data[at + 3]);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public byte[] EncodeToPNG() { return Encode(false, 0); }
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality) { return Encode(true, quality); }

        /// <summary>The place in a picture (top row first) of the pixel at that index of the texture.</summary>
        int Row(int i) { return (height - 1 - i / width) * width + i % width; }

        byte[] Encode(bool jpg, int quality)
        {
            var rgba = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color32 c = pixels[i];
                Array.Copy(new[] { c.r, c.g, c.b, c.a }, 0, rgba, Row(i) * 4, 4);
            }
            var stream = new MemoryStream();
            var writer = new StbImageWriteSharp.ImageWriter();
            if (jpg) writer.WriteJpg(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            else writer.WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class AudioClip : Object { public float length; }
    public class Font : Object { }
    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        public Material() { }
        public Material(Material source) { color = source.color; shader = source.shader; }
        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
        public float GetFloat(string name) { return 0f; }
    }
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
}
