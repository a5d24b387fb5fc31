/*
 * Shows a scrollable list of events with a notify badge on each row and an optional native ad row.
 * ShowLayer subscribes to web service responses and to the scroll's fill and height callbacks,
 * then asks the server for the event list. When the "eventList" response is OK, LoadData copies
 * the cached events, may insert an ad placeholder, and sizes the scroll. OnFillItem then binds
 * each recycled row and sets its badge from cached user state. Later responses refresh single
 * badges through ShowNotify or open detail layers. One adNativeUI object moves between the row
 * that hosts the ad and tranAdHiden.
 */
using System.Collections.Generic;
using UnityEngine;
using VKSdk.UI;
using System.Linq;
using VKSdk;
using LitJson;
using UnityEngine.Events;
using VKSdk.WebService;

public class LEvent : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public VKAdsNativeUI adNativeUI;
    public Transform tranAdHiden;

    [Space(20)]
    public VKInfiniteScroll vkInfiniteScroll;
    /// <summary>
    /// LoadData rebuilds this list, and the fill callback reads it by index, so scroll index n is
    /// always eventItems[n].
    /// </summary>
    List<DEventItem> eventItems;
    /// <summary>
    /// Holds each distinct row component that has been filled so ShowNotify can find a row by event
    /// type; LoadData resets it.
    /// </summary>
    List<UILEventItem> uiItems;

    public override void StartLayer()
    {
        base.StartLayer();
    }
    public override void ShowLayer()
    {
        base.ShowLayer();
        MenuBarController.Instance.ShowMenu(this, true);
        MenuBarController.Instance.HideSelected();
        // Each handler added here is removed in HideLayer, so the two calls must stay paired; a
        // second ShowLayer without HideLayer would run OnFillItem twice per row.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        vkInfiniteScroll.OnFill += OnFillItem;
        vkInfiniteScroll.OnHeight += OnHeightItem;
        // The list stays empty until the "eventList" response arrives and calls LoadData.
        Init();
    }
    public override void ReloadLayer()
    {
        base.ReloadLayer();
        MenuBarController.Instance.ShowMenu(this, true);
        MenuBarController.Instance.HideSelected();
    }
    public override void EnableLayer()
    {
        base.EnableLayer();
        adNativeUI.Enable();
    }
    public override void DisableLayer()
    {
        base.DisableLayer();
        adNativeUI.Disable();
    }
    public override void HideLayer()
    {
        base.HideLayer();
        HideNativeAds();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        vkInfiniteScroll.OnFill -= OnFillItem;
        vkInfiniteScroll.OnHeight -= OnHeightItem;
        vkInfiniteScroll.RecycleAll();
    }

    /// <summary>
    /// The scroll calls this for each row it shows. LoadItem runs first because the switch reads
    /// the row's dItem.
    /// </summary>
    void OnFillItem(int index, GameObject item)
    {
        UILEventItem itemUI = item.GetComponent<UILEventItem>();
        itemUI.LoadItem(eventItems[index], this);
        // Rows are recycled, so one component can be filled for many indices; Contains keeps it
        // listed once, and it then stands for whichever event it holds now.
        if (!uiItems.Contains(itemUI))
        {
            uiItems.Add(itemUI);
        }
        // Types "2", "1" and "99" show the badge until the cached event counts as received at
        // server time, and type "1" passes false as an extra argument. Types "6" and "8" ask their
        // own event object and show no badge when it is null. Every other type, the ad placeholder
        // included, shows the badge while IsInTime holds.
        switch (itemUI.dItem.type)
        {
            case "2": //---event daily
                SUserCacheEvent dailyItem = DatabaseManager._userCache.GetEventByType("2");
                itemUI.SetShowNotify(!dailyItem.IsReceived(DatabaseManager._items.timeServer));
                break;
            case "1": //---event first buy
                SUserCacheEvent firstBuyItem = DatabaseManager._userCache.GetEventByType("1");
                itemUI.SetShowNotify(!firstBuyItem.IsReceived(DatabaseManager._items.timeServer, false));
                break;
            case "99"://---lucky spin
                SUserCacheEvent spinItem = DatabaseManager._userCache.GetEventByType("99");
                itemUI.SetShowNotify(!spinItem.IsReceived(DatabaseManager._items.timeServer));
                break;
            case "6"://--- check ve lon
                itemUI.SetShowNotify(DatabaseManager._evPigGold != null ? DatabaseManager._evPigGold.IsNotice() : false);
                break;
            case "8"://---daily ads
                itemUI.SetShowNotify(DatabaseManager._evDailyAds != null ? DatabaseManager._evDailyAds.IsNotice() : false);
                break;

            default:
                itemUI.SetShowNotify(itemUI.dItem.IsInTime(DatabaseManager._items.timeServer));
                break;
        }            
    }
    /// <summary>
    /// Every row, the ad row included, gets the same fixed height.
    /// </summary>
    int OnHeightItem(int index)
    {
        return 185;
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            // The cases that follow a ShowLoading call hide the loading view whatever the status.
            // The "...Received" and pig cases do not touch it here.
            case "eventList":
                VKLayerController.Instance.HideLoading();
                if(status == VKWebServiceStatus.OK)
                {
                    LoadData();
                }
                break;
            case "eventFirstPayCheck":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DEventFisrtPurchase dPurchase = JsonMapper.ToObject<DEventFisrtPurchase>(data);
                    LEventFirstPurchase lPurchase = (LEventFirstPurchase)VKLayerController.Instance.ShowLayer("LEventFirstPurchase");
                    lPurchase.Init(dPurchase);
                }
                break;
            case "eventDailyRewardCheck":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DEventDailyReward dDaily = JsonMapper.ToObject<DEventDailyReward>(data);
                    LEventDailyReward lDaily = (LEventDailyReward)VKLayerController.Instance.ShowLayer("LEventDailyReward");
                    lDaily.Init(dDaily);
                }
                break;
            case "eventFirstPayReceived":
                if (status == VKWebServiceStatus.OK)
                {
                    // Writes the cached events back, then rebuilds the whole list so the rows
                    // reflect the received state.
                    DatabaseManager.Instance.SetEvent(DatabaseManager._events);
                    LoadData();
                }
                break;
            case "eventDailyRewardReceived":
                if(status == VKWebServiceStatus.OK)
                {
                    ShowNotify("2", false);
                }
                break;
            case "spinInfo":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DEventLuckySpin dSpin = JsonMapper.ToObject<DEventLuckySpin>(data);
                    // With no free spins left, the spin event is marked received at server time,
                    // so its badge clears and the menu bar rechecks. The spin layer still opens
                    // either way.
                    if(dSpin.spin_free <= 0)
                    {
                        DatabaseManager._userCache.SetEventReceivedByType("99", DatabaseManager._items.timeServer);
                        MenuBarController.Instance.EventCheck();
                        ShowNotify("99", false);
                    }
                    LEventLuckySpin lSpin = (LEventLuckySpin)VKLayerController.Instance.ShowLayer("LEventLuckySpin");
                    lSpin.Init(dSpin);
                }
                break;
            // Both pig responses share one badge refresh.
            case "eventPigList":
            case "eventPigReceive": //--- check ve lon
                if (status == VKWebServiceStatus.OK)
                {
                    ShowNotify("6", (DatabaseManager._evPigGold != null) ? DatabaseManager._evPigGold.IsNotice() : false);
                }
                break;
            case "eventDailyAdsReceive":
                if (status == VKWebServiceStatus.OK)
                {
                    ShowNotify("8", (DatabaseManager._evDailyAds != null) ? DatabaseManager._evDailyAds.IsNotice() : false);
                }
                break;
        }
    }

    public void Init()
    {
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendEventListRequest();
    }
    void LoadData()
    {
        // Copies into a new list so inserting the ad placeholder leaves
        // DatabaseManager._events.events untouched.
        eventItems = new List<DEventItem>(DatabaseManager._events.events);
        uiItems = new List<UILEventItem>();
        // Parks the ad first so it is not left under a row from the previous fill.
        HideNativeAds();
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            DEventItem eventItem = new DEventItem();
            eventItem.id_even_config = "nativeAd";
            eventItem.type = "nativeAd";
            // With 5 events the placeholder goes to index 3, the fourth row, and the list grows to
            // 6. With 3 or fewer events it goes last, so 2 events put it at index 2.
            if (eventItems.Count > 3)
            {
                eventItems.Insert(3, eventItem);
            }
            else
            {
                eventItems.Add(eventItem);
            }
        }
        vkInfiniteScroll.RecycleAll();
        // With no events the scroll is only recycled and left empty.
        if (eventItems.Count > 0)
        {
            vkInfiniteScroll.InitData(eventItems.Count);
        }
    }

    public void ShowNotify(string evType, bool isShow)
    {
        // Only active rows whose dItem has this type count, and only the first match is updated.
        // With no match nothing changes until the row is filled again.
        UILEventItem uiItem = uiItems.FirstOrDefault(a => a != null && a.gameObject.activeSelf && a.dItem != null && a.dItem.type.Equals(evType));
        if(uiItem != null)
        {
            uiItem.SetShowNotify(isShow);
        }
    }

    /// <summary>
    /// If the ad is already showing, it moves under the new parent and is switched off and on, then
    /// resized, with no new ad requested. Otherwise a new ad is shown only when one is available.
    /// Returns null when there is none, and UILEventItem keeps that as goAds.
    /// </summary>
    public GameObject ShowNativeAds(Transform tranParent)
    {
        if (adNativeUI.gameObject.activeSelf)
        {
            adNativeUI.transform.SetParent(tranParent);
            adNativeUI.transform.SetAsLastSibling();
            adNativeUI.gameObject.SetActive(false);
            adNativeUI.gameObject.SetActive(true);
            adNativeUI.ReloadSize();
            return adNativeUI.gameObject;
        }

        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            adNativeUI.transform.SetParent(tranParent);
            adNativeUI.transform.SetAsLastSibling();
            VKAdsManager.Instance.ShowAdNative(adNativeUI);
            return adNativeUI.gameObject;
        }

        return null;
    }
    /// <summary>
    /// Fully hides the ad and parks it under tranAdHiden. It does nothing when the ad is already
    /// inactive.
    /// </summary>
    public void HideNativeAds()
    {
        if (adNativeUI.gameObject.activeSelf)
        {
            adNativeUI.HideAds();
            adNativeUI.gameObject.SetActive(false);
            adNativeUI.transform.SetParent(tranAdHiden);
        }
    }
    /// <summary>
    /// Unlike HideNativeAds, this keeps the ad active and loaded and only moves it under
    /// tranAdHiden and off screen. The first branch of ShowNativeAds can then reuse it for another
    /// row.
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
