namespace VKSdk
{
    /// <summary>Where an interstitial ad would be shown.</summary>
    public enum VKAdsInterType
    {
        INTERPopupComeBack,
    }
}
