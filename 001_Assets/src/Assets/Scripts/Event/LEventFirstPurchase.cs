/*
 * Shows the first-purchase event popup. Init records that the popup was shown, loads a background
 * image from a local file or downloads and caches it, and shows either a button that closes the
 * popup and opens the shop or a claim button, depending on purchase and claim state. A claim sends
 * a request whose response grants gold and items through the reward layer and closes this popup.
 * ShowLayer registers the web service listener and HideLayer removes it; a native ad is shown if
 * ready, otherwise a coroutine polls for one until hide stops it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;




//***********************************************
public class LEventFirstPurchase : VKLayer
{
    //========================================================
    [Space(20)]
    [Header("===========================================================")]
    public VKAdsNativeUI adNativeUI;

    [Space(20)]
    public GameObject goButtonNap;
    public GameObject goButtonReceive;
    public Image imgBg;
    /// <summary>
    /// Background texture held by this layer: loaded from file or downloaded in Init, and destroyed
    /// in ClearUI.
    /// </summary>
    Texture2D texBg;

    //========================================================
    override public void StartLayer()
    {
        base.StartLayer();
       
    }

    override public void ShowLayer()
    {
        base.ShowLayer();

        //Register
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);

        ShowNativeAds();
        
    }

    override public void ReloadLayer()
    {
        base.ReloadLayer();
    }

    override public void EnableLayer()
    {
        base.EnableLayer();
        adNativeUI.Enable();
    }

    override public void DisableLayer()
    {
        base.DisableLayer();
        adNativeUI.Disable();
    }

    override public void HideLayer()
    {
        base.HideLayer();
        //Remove Listen
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);

        StopWaitShowAds();
        HideNativeAds();
        ClearUI();
    }
    //========================================================
    #region SubClass Functions
    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void BtNapClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // The popup is closed before the shop tab at index 0 is opened.
        Close();
        MenuBarController.Instance.OpenTabShop(0);
    }

    public void BtReceivedClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendEventFirstPayReceivedRequest();
    }
    #endregion
    //========================================================
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus eStatus = (VKWebServiceStatus)wstatus;
        //==================
        if (code == "eventFirstPayReceived")
        {
            // Loading is hidden for any status of this code, since ShowLoading preceded the
            // request; other codes are ignored.
            VKLayerController.Instance.HideLoading();
            if (eStatus == VKWebServiceStatus.OK)
            {
                Close();

                DPaymentDone dPayment = JsonMapper.ToObject<DPaymentDone>(data);
                long vm = 0;
                // An unparseable money value leaves vm at 0 and skips the gold update.
                long.TryParse(dPayment.money, out vm);
                if (vm > 0)
                {
                    DatabaseManager.Instance.UpdateUserGold(vm);
                }
                if (!string.IsNullOrEmpty(dPayment.list_item))
                {
                    // Unlike the daily reward, money_add is appended after a comma without
                    // checking its value; items are added only when list_item is non-empty.
                    List<DRewardItem> rList = DatabaseManager.Instance.AddUserItemFromReward(dPayment.list_item + "," + dPayment.money_add);
                    if (rList != null && rList.Count > 0)
                    {
                        LReward lReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                        lReward.Init(rList, "");
                    }
                }

                VKAnalytics.TrackFirst("first_event_firstpurchase");
                SfsChessManager.Instance.SFSSendReloadUserInfo();
            }
        }
    }

    //========================================================


    public void Init(DEventFisrtPurchase dFisrtPurchase)
    {
        DatabaseManager._items.UpdateServerTime();
        // Stores the server time as the moment the popup of type "1" was shown and saves it
        // locally.
        DatabaseManager._userCache.SetEventShowPopupedByType("1", DatabaseManager._items.timeServer);
        DatabaseManager.Instance.SaveLocalData();

        // The cached file name includes the language code, while the download below fetches
        // firstpay_v1.jpg from the event image storage and saves it under this name, so later
        // calls to Init load it from the file.
        string nameFile = "firstpay_v1" + VKLanguage.GetLanguageCodeForLink() + ".jpg";
        if (FileHelper.CheckFileExists(nameFile))
        {
            texBg = FileHelper.LoadTexture(nameFile);
        }

        // ClearUI destroys the texture without nulling the field, but a destroyed Unity object
        // compares equal to null, so this check still leads to a download when no usable file
        // texture was loaded.
        if (texBg == null)
        {
            string link = ThisGameManager.GetStorageLink("eventImgs", "firstpay_v1.jpg");
            StartCoroutine(VKCommon.DownloadImageFromURL(link, delegate (Texture2D texture2DNew)
            {
                // A failed download leaves the background unchanged and saves nothing.
                if (texture2DNew != null)
                {
                    FileHelper.SaveTextureToFile(texture2DNew, nameFile);
                    this.texBg = texture2DNew;
                    LoadImgBg();
                }
            }));
        }
        else
        {
            LoadImgBg();
        }

        // Not purchased shows the shop button; purchased but unclaimed shows the claim button;
        // purchased and claimed shows neither.
        goButtonNap.SetActive(!dFisrtPurchase.isFirstPurchase);
        goButtonReceive.SetActive(dFisrtPurchase.isFirstPurchase && !dFisrtPurchase.isReceived);
    }

    void LoadImgBg()
    {
        imgBg.sprite = VKCommon.ConvertTexture2DSprite(texBg);
        // SetNativeSize sizes the image to the texture's pixel dimensions.
        imgBg.SetNativeSize();
    }

    public void ClearUI()
    {
        // The sprite is cleared before its texture is destroyed, and both buttons stay hidden
        // until the next Init sets them.
        if (texBg != null)
        {
            imgBg.sprite = null;
            UnityEngine.Object.Destroy(texBg);
        }
        goButtonNap.SetActive(false);
        goButtonReceive.SetActive(false);
    }

    #region Ads Method
    public void ShowNativeAds()
    {
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            VKAdsManager.Instance.ShowAdNative(adNativeUI);
        }
        else
        {
            StartWaitShowAds();
        }
    }

    public void HideNativeAds()
    {
        if (adNativeUI.gameObject.activeSelf)
        {
            adNativeUI.HideAds();
            adNativeUI.gameObject.SetActive(false);
        }
    }

    IEnumerator ieWaitLoadNativeAds;

    void StartWaitShowAds()
    {
        // A running poll is stopped first so a second one is not started alongside it.
        StopWaitShowAds();
        ieWaitLoadNativeAds = WaitToLoadNativeAds();
        StartCoroutine(ieWaitLoadNativeAds);
    }

    public void StopWaitShowAds()
    {
        if (ieWaitLoadNativeAds != null)
        {
            StopCoroutine(ieWaitLoadNativeAds);
            ieWaitLoadNativeAds = null;
        }
    }

    /// <summary>
    /// Waits for the end of the frame, then, while the ad UI is inactive, checks for a native ad
    /// once per second; with max counting down from 30 until it drops below 0, that is at most 32
    /// checks over about 31 seconds.
    /// </summary>
    IEnumerator WaitToLoadNativeAds()
    {
        yield return new WaitForEndOfFrame();
        int max = 30;
        if (!adNativeUI.gameObject.activeSelf)
        {
            while (true)
            {
                if (!adNativeUI.gameObject.activeSelf && VKAdsManager.Instance.IsHaveNativeAds())
                {
                    ShowNativeAds();
                    break;
                }
                if (max < 0)
                {
                    break;
                }
                max--;
                yield return new WaitForSeconds(1);
            }
        }
        // Clearing the handle lets StopWaitShowAds skip a finished coroutine.
        ieWaitLoadNativeAds = null;
    }

    #endregion

    //========================================================

}
