using UnityEngine;

namespace VKSdk
{
    // A VKSdk controller that the game's scene holds once: made from its prefab the first time it is asked for,
    // and kept across scenes.
    public class VKSingleton<T> : MonoBehaviour where T : VKSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Instantiate(Resources.Load<T>(typeof(T).Name));
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }
}
