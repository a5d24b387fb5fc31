// Stand-in for the device camera (Unity's WebCamTexture): this machine has no camera device.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name;
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }

        public bool isPlaying { get; private set; }

        public WebCamTexture(string deviceName) { }

        public void Play() { }

        public void Stop() { isPlaying = false; }

        public Color32[] GetPixels32() { return new Color32[width * height]; }
    }
}
