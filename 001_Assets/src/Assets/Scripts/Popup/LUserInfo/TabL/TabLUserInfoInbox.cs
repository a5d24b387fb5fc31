/*
 * Lists mail in a recycling scroll view and lends one native ad view to whichever row asks for it.
 * LoadData adds spacer entries to the reply before passing it to infiniteMailScroll. A 190-high
 * entry always goes at the end, and a 100-high "nativeAd" slot goes after the first mail, or alone
 * when there is none, if an ad is available. UITabInboxItem rows call back into ShowNativeAds,
 * HidenNativeAds and OpenMail.
 */
using System.Collections.Generic;
using Scrmizu;
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class TabLUserInfoInbox : MonoBehaviour
{
    [Space(20), Header("===========================================================")]
    public VKAdsNativeUI adNativeUI;
    public Transform tranAdHiden;
    [Space(20)]
    public InfiniteScrollRect infiniteMailScroll;
    [Space(20)]
    public Color[] cBackgrounds;
    public Color[] cTexts;

    [HideInInspector]
    public UITabInboxItem uiItemRead;

    public DListMail dListMail;

    public void Init()
    {
        gameObject.SetActive(true);
        ClearUI();
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetMailListRequest();
    }

    public void LoadData(DListMail dListMail)
    {
        // The reply's own list is changed in place.
        this.dListMail = dListMail;
        DMailItem dAds = new DMailItem();
        // A nonzero size makes UITabInboxItem draw the entry as a fixed-height spacer instead of a
        // mail.
        dAds.SetSize(190);
        DMailItem dChargeAds = new DMailItem();
        dChargeAds.id = "nativeAd";
        dChargeAds.SetSize(100);
        if (this.dListMail.data == null || this.dListMail.data.Count == 0)
        {
            this.dListMail.data = new List<DMailItem>();
            if (VKAdsManager.Instance.IsHaveNativeAds())
            {
                this.dListMail.data.Add(dChargeAds);
            }
        }
        else
        {
            if (VKAdsManager.Instance.IsHaveNativeAds())
            {
                // Index 1 puts the ad just below the first mail.
                this.dListMail.data.Insert(1, dChargeAds);
            }
        }
        this.dListMail.data.Add(dAds);
        infiniteMailScroll.SetItemData(dListMail.data);
    }

    public void OpenMail(UITabInboxItem uiItem)
    {
        uiItemRead = uiItem;
        ((LInboxInfo)VKLayerController.Instance.ShowLayer("LInboxInfo")).Init(uiItem.dItem);
    }

    public void ClearUI()
    {
        infiniteMailScroll.ClearItemData();
    }

    public void Close()
    {
        ClearUI();
        HideNativeAds();
        gameObject.SetActive(false);
    }

    public GameObject ShowNativeAds(Transform tranParent)
    {
        // An ad already shown is only moved under the new row; toggling it off and on before
        // ReloadSize forces its layout to refresh. Returns null when no ad can be shown.
        if (adNativeUI.gameObject.activeSelf)
        {
            adNativeUI.transform.SetParent(tranParent);
            adNativeUI.transform.SetAsLastSibling();
            adNativeUI.gameObject.SetActive(false);
            adNativeUI.gameObject.SetActive(true);
            adNativeUI.ReloadSize();
            return adNativeUI.gameObject;
        }else if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            adNativeUI.transform.SetParent(tranParent);
            adNativeUI.transform.SetAsLastSibling();
            VKAdsManager.Instance.ShowAdNative(adNativeUI);
            return adNativeUI.gameObject;
        }
        else
        {
            return null;
        }
    }

    public void HideNativeAds()
    {
        // Hides the ad completely and parks it under tranAdHiden; Close uses this.
        if (adNativeUI.gameObject.activeSelf)
        {
            adNativeUI.HideAds();
            adNativeUI.gameObject.SetActive(false);
            adNativeUI.transform.SetParent(tranAdHiden);
        }
    }

    /// <summary>
    /// Moves a visible ad off-screen under tranAdHiden without hiding it, so the next row that asks
    /// takes the already-shown branch of ShowNativeAds.
    /// </summary>
    public void HidenNativeAds()
    {
        if (adNativeUI.gameObject.activeSelf)
        {
            adNativeUI.transform.SetParent(tranAdHiden);
            adNativeUI.transform.localPosition = new Vector3(0, 10000, 0);
        }
    }
}
