/*
 * Holds static start, update and stop events and an isRunning flag, which are shared process-wide
 * because the class is static.
 */
using UnityEngine;

namespace ZennoVo
{
    public static class EasyWebCamBase
    {
        public static event CallBack.EasyWebCamStartedDelegate onEasyWebCamStart;
        public static event CallBack.EasyWebCamUpdateDelegate OnEasyWebCamUpdate;
        public static event CallBack.EasyWebCamStopedDelegate OnEasyWebCamStoped;
        public static bool isRunning = false;

    }
}
