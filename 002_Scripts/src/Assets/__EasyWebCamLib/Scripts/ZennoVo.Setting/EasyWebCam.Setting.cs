/*
 * Declares the camera setting enums, the callback delegate types and the IEasyWebCam contract,
 * plus an extension that turns a ResolutionMode preset into a pixel width and height. IEasyWebCam
 * lists what a camera backend exposes: a preview texture and its size, frame updates, photo
 * capture, focus and torch control, pause, release and camera switching.
 */
namespace ZennoVo
{
    namespace Setting
    {
        public static class Utilities
        {
            /// <summary>
            /// Each named case sets both outputs, and HighestResolution gives the same 1920x1080 as
            /// FullHD; for example, MediumResolution yields width 640 and height 480.
            /// </summary>
            public static void Dimensions(this Setting.ResolutionMode preset, out int width, out int height)
            {
                // The 600x600 default remains for CustomResolution and for any value matching no
                // member, and it satisfies the rule that out parameters are assigned on every
                // path.
                width = height = 600;
                switch (preset)
                {
                    case Setting.ResolutionMode.HD:
                        width = 1280;
                        height = 720;
                        break;
                    case Setting.ResolutionMode.FullHD:
                        width = 1920;
                        height = 1080;
                        break;
                    case Setting.ResolutionMode.HighestResolution:
                        width = 1920;
                        height = 1080;
                        break;
                    case Setting.ResolutionMode.MediumResolution:
                        width = 640;
                        height = 480;
                        break;
                    case Setting.ResolutionMode.LowestResolution:
                        width = 50;
                        height = 50;
                        break;
                    case Setting.ResolutionMode.CustomResolution:
                        break;
                }

            }

        }

    }
}

public interface IEasyWebCam
{
    UnityEngine.Texture2D WebCamPreview { get; }
    int previewWidth { get; }
    int previewHeight { get; }
    void UpdateImage();
    void setPreviewResolution(int width, int height);
    void TakePhoto();
    void setFocusMode(int paramode);
    void setTorchMode(int paramode);
    int getEnterFrame();
    void OnPause(bool paused);
    void Release();
    void tapFocus();
    void SwitchCamera(int mode);
}

namespace ZennoVo
{
    namespace CallBack
    {
        public delegate void EasyWebCamStartedDelegate();
        public delegate void EasyWebCamStopedDelegate();
        public delegate void EasyWebCamUpdateDelegate();
    }

    namespace Setting
    {
        public enum FlashMode
        {
            Auto,
            On,
            Off
        }

        public enum TorchMode
        {
            Off,
            On
        }

        /// <summary>
        /// Apart from Off, the values are powers of two like flags, but the enum has no Flags
        /// attribute, and setFocusMode takes a plain int.
        /// </summary>
        public enum FocusMode
        {
            Off = 0,
            TapToFocus = 1,
            AutoFocus = 2,
            SoftFocus = 4,
            MacroFocus = 8
        }

        /// <summary>
        /// The values are byte-backed powers of two, but Dimensions matches exact values, so a
        /// combined value such as 3 falls to the 600x600 default.
        /// </summary>
        public enum ResolutionMode : byte
        {
            HD = 1,
            FullHD = 2,
            HighestResolution = 4,
            MediumResolution = 8,
            LowestResolution = 16,
            CustomResolution = 32
        }
    }
}
