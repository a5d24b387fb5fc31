using UnityEngine;

namespace VKSdk
{
    /// <summary>The framework's log: written only in a debug build.</summary>
    public static class VKDebug
    {
        public static void Log(object message)
        {
            if (Debug.isDebugBuild) Debug.Log(message);
        }
    }
}
