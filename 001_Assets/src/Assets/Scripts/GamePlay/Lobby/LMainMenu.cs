/*
 * Runs the lobby main menu. Each show subscribes to web-service, ad and room-search callbacks,
 * requests the banner and news lists, and starts a room search; each hide unsubscribes and stops
 * timers and ads. The banner and news lists live in static fields, so they persist between shows.
 * On the first show they are drawn from memory or a file cache, and afterwards they are replaced
 * only when a server reply differs. Once both replies have arrived, a coroutine waits for a native
 * ad and then redraws the lists with an ad placeholder inserted at index 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using TMPro;
using LitJson;

public class LMainMenu : VKLayer
{
    [Space(20), Header("===========================================================")]
    public VKAdsNativeUI adNativeUIBanner;
    /// <summary>
    /// Native ad view for the news list; ShowNativeAdsNew moves it under a list cell, and the two
    /// hide methods move it back under tranAdHiden.
    /// </summary>
    public VKAdsNativeUI adNativeUINew;
    public Transform tranAdHiden;

    [Space(20)]
    public VKBannerSlide bannerSlide;
    [Space(20)]
    public Scrmizu.InfiniteScrollRect _infiniteScrollNew;

    [Space(20)]
    public VKTextRun vkTextRun;

    [Space(20)]
    public List<GameObject> goBannerAlphas;

    [Space(20)]
    public GameObject goGameEvent;
    public TMP_Text txtGameEvent;

    /// <summary>
    /// Static, so the last banner and news lists outlive this layer. Each new server reply is
    /// compared with them, and FirstLoadBannerAndNews reuses them instead of reading the file
    /// cache.
    /// </summary>
    private static DBannerList dBanner;
    private static DNewsList dNews;

    #region --- CORE ---

    public override void StartLayer()
    {
        base.StartLayer();

        if (VKLayerController.Instance.screenRatio < 1.76f)
        {
            goBannerAlphas.ForEach(a =>
            {
                a.SetActive(true);
            });
        }
        else
        {
            goBannerAlphas.ForEach(a =>
            {
                a.SetActive(false);
            });
        }
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        MenuBarController.Instance.ShowMenu(this);

        MenuBarController.Instance.ShowNotify();
        // These listeners are removed in HideLayer. OnFindRoomDone is a C# event, so a second show
        // with no hide in between would run its handler twice.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKAdsManager.Instance.AddListener(OnAdsResponse);
        SfsChessManager.Instance.OnFindRoomDone += OnSfsRoomFindResponse;

        // Counts the banner and news replies; when it reaches 2 the native-ad wait starts, so it
        // is reset before the two requests go out.
        countLoad = 0;
        GameWebService.SendGetBannerRequest();
        GameWebService.SendGetNewsRequest();

        var layerSigninPopup = VKLayerController.Instance.GetLayer<LSigninPopup>();
        if (layerSigninPopup != null)
        {
            // Closes the sign-in popup a tenth of a second later; this call is not bound to
            // gameObject, so the LeanTween.cancel calls in this class do not stop it.
            LeanTween.delayedCall(0.1f, () =>
            {
                layerSigninPopup.Close();
            });
        }

        // isFirstLoaded is an instance field, so each menu instance draws the cached lists once,
        // deferred to the end of the frame by the coroutine.
        if (!isFirstLoaded)
        {
            isFirstLoaded = true;
            StartCoroutine(WaitToFirstLoadBannerAndNews());
        }

        VKAdsManager.Instance.ShowAdBanner();
        ReloadListRoom();
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();

        MenuBarController.Instance.ShowMenu(this);

        MenuBarController.Instance.ShowNotify();

        // Cancels tweens bound to this object, including the pending 15-second room search, before
        // ReloadListRoom starts a new one.
        LeanTween.cancel(gameObject);

        ReloadListRoom();

        bannerSlide.StartAutoSlide(false);

        var user = DatabaseManager._user;
        var userCache = DatabaseManager._userCache;
        var signinType = DatabaseManager._signinType;
        var timeServer = DatabaseManager._items.timeServer;
        // A guest on a play-now account with no link is offered the link prompt once the user has
        // purchased or CheckSignInTimeEnough passes with 7. Event "999" in the user cache records
        // that the popup was shown, so later reloads skip it.
        if (signinType == SigninType.GUEST && user.IsPlayNowAndNoLink())
        {
            var isPurchase = user.IsPurchased();
            if (!isPurchase)
            {
                isPurchase = userCache.CheckSignInTimeEnough(timeServer, 7);
            }

            if (isPurchase)
            {
                var userReward_999 = userCache.GetEventByType("999");
                if (!userReward_999.IsReceivedOrShowPopuped(timeServer, false))
                {
                    // Marked before the popup opens, so the flag is set even if the user picks
                    // SKIP.
                    userCache.SetEventShowPopupedByType("999", timeServer);
                    LPopup.OpenPopup(
                        "ACCOUNT_LINK",
                        "50_PopupContents/LA_LINK_NOW",
                        "OK",
                        "SKIP",
                        isOk =>
                        {
                            if (isOk)
                                VKLayerController.Instance.ShowLayer(typeof(LAccountLink).Name);
                        }
                    );
                }
            }
        }
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
        adNativeUINew.Enable();
        adNativeUIBanner.Enable();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
        LeanTween.cancel(gameObject);

        adNativeUINew.Disable();
        adNativeUIBanner.Disable();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        LeanTween.cancel(gameObject);
        SfsChessManager.Instance.OnFindRoomDone -= OnSfsRoomFindResponse;
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        VKAdsManager.Instance.RemoveListener(OnAdsResponse);
        StopWaitShowAds();

        HideNativeAdsNew();
        HideNativeAdsBanner();
        try
        {
            // Removes the news ad placeholder from both the data and the scroll view, so the next
            // load can insert a fresh one; an exception from a null or too-short list is
            // swallowed.
            if (dNews.data[1].id.Equals("nativeAd"))
            {
                dNews.data.RemoveAt(1);
                _infiniteScrollNew.RemoveAtItemData(1);
            }
        }
        catch { }

        bannerSlide.StopAutoSlide();
    }

    public override void ReloadCanvasScale(float screenRatio, float screenScale)
    {
        base.ReloadCanvasScale(screenRatio, screenScale);
        if (VKLayerController.Instance.screenRatio < 1.76f)
        {
            goBannerAlphas.ForEach(a =>
            {
                a.SetActive(true);
            });
        }
        else
        {
            goBannerAlphas.ForEach(a =>
            {
                a.SetActive(false);
            });
        }
    }
    #endregion

    #region --- SET UI ---

    public void BtCoTuongClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        SfsChessManager._lobbyGameType = GamePlayType.CO_NGUA;
        ThisGameManager.Instance.StartWaitGoLobby(true);
    }

    public void BtCoUpClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        SfsChessManager._lobbyGameType = GamePlayType.CO_UP;
        ThisGameManager.Instance.StartWaitGoLobby(true);
    }

    public void BtCoTheClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        VKLayerController.Instance.ShowLayer(typeof(LPuzzleLobby).Name);
    }

    #endregion

    #region --- CALL BACK ---

    public void OnBannerClickListener()
    {
        // Only a click whose index falls inside the current list is handled. The placeholder
        // inserted by LoadDataBannerAndAds has actionType NONE, so NONE is what reaches AutoAction
        // for it.
        if (dBanner != null && bannerSlide.indexClick < dBanner.data.Count)
        {
            var dBannerItem = dBanner.data[bannerSlide.indexClick];
            if (dBannerItem.actionType == AutoActionType.ADS)
            {
                VKAdsManager.Instance.CustomTrackAction(dBannerItem.id, "click_banner");
            }

            ThisGameManager.AutoAction(dBannerItem.actionType, dBannerItem.link);
            VKAudioController.Instance.PlaySound("buttonclick_1", false);
            VKAnalytics.TrackStringParam("banner_click", "action", dBannerItem.actionType.ToString().ToLower());
        }
    }

    public void OnBanneSlideListener()
    {
        if (adNativeUIBanner.gameObject.activeSelf)
        {
            // Index 1 is where LoadDataBannerAndAds places the ad slot, so the hand hint is hidden
            // while that slide is showing and a banner ad is active.
            bannerSlide.vkHandAction.gameObject.SetActive(!(bannerSlide.indexCurrent == 1));
        }
    }

    private int countLoad = 0;
    /// <summary>
    /// Each reply is counted whether or not it succeeded. A successful reply is parsed and, only
    /// when CheckSame reports a difference, written to the file cache, stored and redrawn with an
    /// ad slot. A failed reply draws an empty list only if nothing is stored yet, so an earlier
    /// list stays on screen. The second reply after a show starts the ad wait; later replies push
    /// countLoad past 2 and start nothing.
    /// </summary>
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        var status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "banner":
                countLoad++;
                if (status == VKWebServiceStatus.OK)
                {
                    var dTemp = JsonMapper.ToObject<DBannerList>(data);
                    dTemp.Init();
                    if (!dTemp.CheckSame(dBanner))
                    {
                        VKSdk.FileHelper.WriteTextToFile("TUONGKY_BANNER", data);
                        dBanner = dTemp;
                        LoadBanner();
                    }
                }
                else
                {
                    if (dBanner == null)
                    {
                        dBanner = new DBannerList();
                        LoadBanner();
                    }
                }

                if (countLoad == 2)
                {
                    StartWaitShowAds();
                }
                break;

            case "news":
                countLoad++;
                if (status == VKWebServiceStatus.OK)
                {
                    var dTemp = JsonMapper.ToObject<DNewsList>(data);
                    if (!dTemp.CheckSame(dNews))
                    {
                        VKSdk.FileHelper.WriteTextToFile("TUONGKY_NEWS", data);
                        dNews = dTemp;
                        LoadNews();
                    }
                }
                else
                {
                    if (dNews == null)
                    {
                        dNews = new DNewsList();
                        LoadNews();
                    }
                }

                if (countLoad == 2)
                {
                    StartWaitShowAds();
                }
                break;
        }
    }

    public void OnAdsResponse(string code, bool isRewarded)
    {

    }

    void OnSfsRoomFindResponse()
    {
        // Shows the event badge with DEFENSE or SHOWMATCH text when GetShowMatchRoom returns a
        // room, and hides it otherwise.
        SfsRoom roomFinded = SfsChessManager.Instance.GetShowMatchRoom();
        if (roomFinded != null)
        {
            goGameEvent.SetActive(true);
            txtGameEvent.text = VKLanguage.GetI2LanguageTranslation(roomFinded.sfsRoomDetail.isDefense ? "DEFENSE" : "SHOWMATCH");
        }
        else
        {
            goGameEvent.SetActive(false);
        }

        // Bound to gameObject, so the cancels in ReloadLayer, DisableLayer and HideLayer stop it.
        // Together with the OnFindRoomDone subscription, this repeats the room search every 15
        // seconds while the menu stays shown.
        LeanTween.delayedCall(gameObject, 15, () =>
        {
            ReloadListRoom();
        });
    }
    #endregion

    #region --- FUNCTION ---

    /// <summary>
    /// Draws both lists without an ad slot. A list already in memory is reused; otherwise the file
    /// cache written by OnWebServiceResponse is parsed. An empty or unparsable cache leaves the
    /// static field null until the web reply fills it.
    /// </summary>
    void FirstLoadBannerAndNews()
    {
        if (dBanner == null)
        {
            var read = VKSdk.FileHelper.LoadTextFromFile("TUONGKY_BANNER");
            if (!string.IsNullOrEmpty(read))
            {
                try
                {
                    dBanner = JsonMapper.ToObject<DBannerList>(read);
                    dBanner.Init();
                    LoadBanner(true);
                }
                catch { }
            }
        }
        else
        {
            LoadBanner(true);
        }

        if (dNews == null)
        {
            var read = VKSdk.FileHelper.LoadTextFromFile("TUONGKY_NEWS");
            if (!string.IsNullOrEmpty(read))
            {
                try
                {
                    dNews = JsonMapper.ToObject<DNewsList>(read);
                    LoadNews(true);
                }
                catch { }
            }
        }
        else
        {
            LoadNews(true);
        }
    }

    public void LoadBanner(bool ignoreAd = false)
    {
        // Every ADS banner is tracked as shown each time the list is drawn, including the redraws
        // started by the ad wait.
        foreach (var dBannerItem in dBanner.data)
        {
            if (dBannerItem.actionType == AutoActionType.ADS)
            {
                VKAdsManager.Instance.CustomTrackAction(dBannerItem.id, "show_banner");
            }
        }

        if (!ignoreAd)
        {
            LoadDataBannerAndAds();
        }
        // Thumbnails are read after the ad slot is inserted, so the slide includes the slot, which
        // reuses the first banner's thumb.
        bannerSlide.Init(dBanner.GetThumbUrls());

        // Shows the native banner ad whenever the list holds a placeholder, whether it was just
        // inserted or left over from an earlier load.
        var found = dBanner.data.FirstOrDefault(a => !string.IsNullOrEmpty(a.id) && a.id.Equals("nativeAd"));
        if (found != null)
        {
            ShowNativeAdsBanner();
        }
    }

    private void LoadDataBannerAndAds()
    {
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            // Skips an empty list, which has no first item to copy a thumb from, and a list whose
            // index 1 already holds the placeholder, so repeated loads add at most one. With
            // exactly one item, the slot is appended at the end.
            if (dBanner.data.Count == 0 || (dBanner.data.Count > 1 && !string.IsNullOrEmpty(dBanner.data[1].id) && dBanner.data[1].id.Equals("nativeAd")))
            {
                return;
            }

            dBanner.data.Insert(1, new DBannerItem
            {
                actionType = AutoActionType.NONE,
                id = "nativeAd",
                link = "https://chessgame.example/",
                thumb = dBanner.data[0].thumb
            });
        }
    }

    public void LoadNews(bool ignoreAd = false)
    {
        Debug.Log("dNews.data.Count " + dNews.data.Count);
        Debug.Log(JsonMapper.ToJson(dNews.data));
        _infiniteScrollNew.LoadFirstInstantiatedItemCount();
        if (!ignoreAd)
        {
            LoadDataNewAndAds();
        }

        _infiniteScrollNew.SetItemData(dNews.data);
    }

    public void LoadDataNewAndAds()
    {
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            // Same rule as for banners: no slot for an empty list or when index 1 already holds
            // one.
            if (dNews.data.Count == 0 || (dNews.data.Count > 1 && !string.IsNullOrEmpty(dNews.data[1].id) && dNews.data[1].id.Equals("nativeAd")))
            {
                return;
            }

            dNews.data.Insert(1, new DNewsItem
            {
                id = "nativeAd"
            });
        }
    }

    IEnumerator WaitToFirstLoadBannerAndNews()
    {
        yield return new WaitForEndOfFrame();
        FirstLoadBannerAndNews();
    }

    public void ShowNativeAdsBanner()
    {
        // An already active view is toggled off and on and resized to refresh it; otherwise the
        // manager fills it only when a native ad is available.
        if (adNativeUIBanner.gameObject.activeSelf)
        {
            adNativeUIBanner.gameObject.SetActive(false);
            adNativeUIBanner.gameObject.SetActive(true);
            adNativeUIBanner.ReloadSize();

        }
        else
        {
            if (VKAdsManager.Instance.IsHaveNativeAds())
            {
                VKAdsManager.Instance.ShowAdNative(adNativeUIBanner);
            }
        }
    }

    public void HideNativeAdsBanner()
    {
        if (adNativeUIBanner.gameObject.activeSelf)
        {
            adNativeUIBanner.HideAds();
            adNativeUIBanner.gameObject.SetActive(false);
        }
    }

    public GameObject ShowNativeAdsNew(Transform tranParent)
    {
        // Returns the ad view, reparented as the last child of tranParent. It returns null only
        // when the view is inactive and no native ad is ready.
        if (adNativeUINew.gameObject.activeSelf)
        {
            adNativeUINew.transform.SetParent(tranParent);
            adNativeUINew.transform.SetAsLastSibling();
            adNativeUINew.gameObject.SetActive(false);
            adNativeUINew.gameObject.SetActive(true);
            adNativeUINew.ReloadSize();

            return adNativeUINew.gameObject;
        }

        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            adNativeUINew.transform.SetParent(tranParent);
            adNativeUINew.transform.SetAsLastSibling();
            VKAdsManager.Instance.ShowAdNative(adNativeUINew);
            return adNativeUINew.gameObject;
        }

        return null;
    }

    public void HideNativeAdsNew()
    {
        if (adNativeUINew.gameObject.activeSelf)
        {
            adNativeUINew.HideAds();
            adNativeUINew.gameObject.SetActive(false);
            adNativeUINew.transform.SetParent(tranAdHiden);
        }
    }

    /// <summary>
    /// Unlike HideNativeAdsNew, keeps the ad active and loaded and only parks it under tranAdHiden
    /// at y 10000, out of view.
    /// </summary>
    public void HidenNativeAdsNew()
    {
        Debug.Log("HidenNativeAdsNew");
        if (adNativeUINew.gameObject.activeSelf)
        {
            adNativeUINew.transform.SetParent(tranAdHiden);
            adNativeUINew.transform.localPosition = new Vector3(0, 10000, 0);
        }
    }

    IEnumerator ieWaitLoadNativeAds;
    public bool isFirstLoaded;
    private void StartWaitShowAds()
    {
        // Stops any running wait first, so only one ad-wait coroutine runs at a time.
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
    /// Handles the banner view first, then the news view. For each one not already shown, it polls
    /// once a second until a native ad is available and then redraws that list with its slot. max
    /// counts from 30 down to -1, so each poll gives up after 31 one-second waits; the news wait
    /// begins only after the banner wait ends.
    /// </summary>
    IEnumerator WaitToLoadNativeAds()
    {
        yield return new WaitForEndOfFrame();
        int max = 30;
        if (!adNativeUIBanner.gameObject.activeSelf)
        {
            while (true)
            {
                if (!adNativeUIBanner.gameObject.activeSelf && VKAdsManager.Instance.IsHaveNativeAds())
                {
                    LoadBanner();
                    break;
                }
                else if (max < 0)
                {
                    break;
                }
                else
                {
                    max--;
                    yield return new WaitForSeconds(1);
                }
            }
        }

        yield return new WaitForEndOfFrame();
        max = 30;
        if (!adNativeUINew.gameObject.activeSelf)
        {
            while (true)
            {
                if (!adNativeUINew.gameObject.activeSelf && VKAdsManager.Instance.IsHaveNativeAds())
                {
                    LoadNews();
                    break;
                }
                else if (max < 0)
                {
                    break;
                }
                else
                {
                    max--;
                    yield return new WaitForSeconds(1);
                }
            }
        }

        // Cleared on normal completion, so StopWaitShowAds does not try to stop a finished
        // coroutine.
        ieWaitLoadNativeAds = null;
    }

    public void ReloadListRoom()
    {
        // Searches only while connected; any exception from FindRoom is ignored.
        if (SfsChessManager.Instance.IsConnected())
        {
            try
            {
                SfsChessManager.Instance.FindRoom("", null);
            }
            catch { }
        }
    }
    #endregion
}
