// Stand-in for the ad network behind VKAdsManager: it has no fill, so no banner, interstitial, rewarded or
// native ad is ever ready, and a request to show one shows nothing.
public static class AdNetwork
{
    public static bool IsInterstitialReady() { return false; }
    public static bool IsRewardedReady() { return false; }
    public static bool IsNativeReady() { return false; }
    public static bool ShowBanner() { return false; }
}
