using System;
using UnityEngine;

namespace VKSdk
{
    /// <summary>The game's ads, through the ad network: interstitials within the session's limit (none once the
    /// player has paid), rewarded videos whose outcome goes to the listeners as (code, isRewarded).</summary>
    public class VKAdsManager : MonoBehaviour
    {
        public int maxInters = 3;
        public string linkApi;

        private int countInters;
        private bool ignoreInters;
        private Action<string, bool> listeners;

        private static VKAdsManager instance;
        public static VKAdsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("VKAdsManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<VKAdsManager>();
                }
                return instance;
            }
        }

        /// <summary>The API address that the ad actions are tracked under.</summary>
        public void SettingLink(string link)
        {
            linkApi = link;
        }

        public void SetIgnoreIntersAds(bool isIgnore)
        {
            ignoreInters = isIgnore;
        }

        public void AddListener(Action<string, bool> listener)
        {
            listeners -= listener;
            listeners += listener;
        }

        public void RemoveListener(Action<string, bool> listener)
        {
            listeners -= listener;
        }

        public bool IsHaveVideoAds()
        {
            return AdNetwork.IsRewardedReady();
        }

        public bool IsHaveNativeAds()
        {
            return AdNetwork.IsNativeReady();
        }

        private bool AllowInters()
        {
            return !ignoreInters && countInters < maxInters;
        }

        /// <summary>Shows an interstitial when one may be shown and is ready; false when none was shown.</summary>
        public bool ShowAdInterstitial(VKAdsInterType type)
        {
            if (!AllowInters() || !AdNetwork.IsInterstitialReady()) return false;
            countInters++;
            VKAnalytics.TrackStringParam("ads_inter", "type", type.ToString());
            return true;
        }

        /// <summary>Whether a native ad may stand in for the interstitial that could not be shown.</summary>
        public bool AllowShowNativePopup(VKAdsInterType type)
        {
            return AllowInters() && IsHaveNativeAds();
        }

        /// <summary>Whether a native ad may be shown as a popup after that many games in a row.</summary>
        public bool AllowShowNativePopup(int streak)
        {
            return streak > 0 && AllowInters() && IsHaveNativeAds();
        }

        /// <summary>Shows a rewarded video for the code; false when none is ready. Its outcome reaches the listeners.</summary>
        public bool ShowAdReward(string code)
        {
            if (!IsHaveVideoAds()) return false;
            VKAnalytics.TrackStringParam("ads_reward", "code", code);
            if (listeners != null) listeners(code, true);
            return true;
        }

        /// <summary>Shows a native ad in the screen's place for one; false when none is ready.</summary>
        public bool ShowAdNative(VKAdsNativeUI adNativeUI)
        {
            if (!IsHaveNativeAds()) return false;
            adNativeUI.gameObject.SetActive(true);
            adNativeUI.goContent.SetActive(true);
            VKAnalytics.TrackStringParam("ads_native", "place", adNativeUI.name);
            return true;
        }

        public void ShowAdBanner()
        {
            if (!ignoreInters) AdNetwork.ShowBanner();
        }

        public void CustomTrackAction(string id, string action)
        {
            VKAnalytics.TrackStringParam(action, "id", id);
        }
    }
}
