using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VKSdk
{
    /// <summary>The game's analytics events, handed to the analytics service.</summary>
    public static class VKAnalytics
    {
        public static void Init()
        {
            AnalyticsService.Init();
        }

        /// <summary>Tracks the event only the first time it happens on this device.</summary>
        public static void TrackFirst(string eventName)
        {
            string key = "vktrack_" + eventName;
            if (PlayerPrefs.GetInt(key, 0) == 1) return;
            PlayerPrefs.SetInt(key, 1);
            AnalyticsService.LogEvent(eventName);
        }

        /// <summary>Counts the event (by the step) and tracks it with its count, until the count passes the maximum.</summary>
        public static void TrackCount(string eventName, int maxCount, int step = 1)
        {
            string key = "vkcount_" + eventName;
            int count = PlayerPrefs.GetInt(key, 0) + step;
            PlayerPrefs.SetInt(key, count);
            if (count <= maxCount) AnalyticsService.LogEvent(eventName + "_" + count);
        }

        public static void TrackNoParam(string eventName, string category)
        {
            AnalyticsService.LogEvent(eventName, "category", category);
        }

        public static void TrackStringParam(string eventName, string parameter, string value)
        {
            AnalyticsService.LogEvent(eventName, parameter, value);
        }

        /// <summary>A purchase, with its transaction's data (shop id, product, price, currency).</summary>
        public static void TrackPayment(Dictionary<string, string> transaction)
        {
            AnalyticsService.LogEvent("purchase", "transaction", string.Join("&", transaction.Select(a => a.Key + "=" + a.Value)));
        }

        public static void TrackScreenView(string screen)
        {
            AnalyticsService.LogEvent("screen_view", "screen_name", screen);
        }

        public static void TrackSignIn(string method)
        {
            AnalyticsService.LogEvent("login", "method", method);
        }

        public static void TrackSignUp(string method)
        {
            AnalyticsService.LogEvent("sign_up", "method", method);
        }
    }
}
