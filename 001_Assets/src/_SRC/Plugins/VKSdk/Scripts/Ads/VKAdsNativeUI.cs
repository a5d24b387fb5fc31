using UnityEngine;

namespace VKSdk
{
    // The place of a native ad on a screen: the screen enables it while it is shown, and hides the ad it holds.
    public class VKAdsNativeUI : MonoBehaviour
    {
        public GameObject goContent;
        public bool isEnable;

        public void Enable()
        {
            isEnable = true;
        }

        public void Disable()
        {
            isEnable = false;
            HideAds();
        }

        public void HideAds()
        {
            goContent.SetActive(false);
        }

        // Fits the ad's content to the place it was moved to.
        public void ReloadSize()
        {
            ((RectTransform)goContent.transform).sizeDelta = ((RectTransform)transform).sizeDelta;
        }
    }
}
