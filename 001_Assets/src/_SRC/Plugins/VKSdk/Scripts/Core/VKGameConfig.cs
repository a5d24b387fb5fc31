using UnityEngine;

namespace VKSdk
{
    /// <summary>The build's settings: its version and the platform it signs in from.</summary>
    public class VKGameConfig : MonoBehaviour
    {
        public int frameRateGame = 60;
        public int frameRateMenu = 30;

        private static VKGameConfig instance;
        public static VKGameConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("VKGameConfig");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<VKGameConfig>();
                }
                return instance;
            }
        }

        public string VersionGame()
        {
            return Application.version;
        }

        /// <summary>The version as the start screen shows it.</summary>
        public string GetVersionGame()
        {
            return "v" + VersionGame();
        }

        /// <summary>The platform's name as the server knows it (the version file's keys).</summary>
        public string PlatformLogin()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "android";
                case RuntimePlatform.IPhonePlayer: return "ios";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor: return "macos";
                case RuntimePlatform.WebGLPlayer: return "webgl";
                default: return "window";
            }
        }

        /// <summary>The frame rate of a game in play, or of the menus.</summary>
        public void SetTargetFarmeRate(bool isGame)
        {
            Application.targetFrameRate = isGame ? frameRateGame : frameRateMenu;
        }
    }
}
