/*
 * Shows a special pack event. Init records that the popup was shown, starts a countdown to the
 * event's end and adds one reward item per entry in the pack's shop note. When the countdown
 * completes or an inapp purchase succeeds, an eventSpecialPack request is sent. Its OK response
 * requests the event list again and closes the layer. HideLayer stops and hides the countdown.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LEventSpecialPack : VKLayer
{
    #region VARIABLES

    [Header("===========================================================")]
    [Space(20f)] public IAPButton btIAPPack1;
    public IAPButton btIAPPack2;
    public IAPButton btIAPPack3;

    [Space(20f)] public GameObject goItemPrefab;
    public GameObject goItemContent;

    [Space(20f)] public VKSdk.UI.VKCountDownLite eventCountdown;

    #endregion

    #region IMPLEMENTS

    public override void StartLayer()
    {
        base.StartLayer();
        // When the countdown completes, it sends the same request as a successful purchase.
        eventCountdown.OnCountDownComplete = OnEventCountDownDone;
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        ClearUI();
        RemoveListener(btIAPPack1);
        RemoveListener(btIAPPack2);
        RemoveListener(btIAPPack3);
    }

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void BtReceiveClickListener(int index)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendEventPigReceiveRequest(DatabaseManager._evPigGold.item[index].point);
    }

    #endregion

    #region EVENTS
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        var status = (VKWebServiceStatus)wstatus;

        switch (code)
        {
            case "inapp":
                {
                    if (status == VKWebServiceStatus.OK)
                    {
                        OnEventCountDownDone();
                    }
                }
                break;

            case "eventSpecialPack":
                {
                    if (status == VKWebServiceStatus.OK)
                    {
                        VKLayerController.Instance.ShowLoading();
                        GameWebService.SendEventListRequest();
                        Close();
                    }
                }
                break;
        }
    }

    #endregion

    #region FUNCTIONS

    public void Init(DEventItem dEvent)
    {
        DatabaseManager._items.UpdateServerTime();
        // Marks the popup for event type "7" as shown at the current server time and saves that
        // locally.
        DatabaseManager._userCache.SetEventShowPopupedByType("7", DatabaseManager._items.timeServer);
        DatabaseManager.Instance.SaveLocalData();
        DatabaseManager._items.UpdateServerTime();
        // The remaining seconds come from the refreshed server time.
        LoadEventCountDown(dEvent.CountdownTime(DatabaseManager._items.timeServer));

        DShopItem dShopItem = DatabaseManager.Instance.GetShopItemsById(dEvent.item);
        // An unknown shop id adds no reward items.
        if (dShopItem != null)
        {
            var items = ThisGameManager.GetRewardsFromString(dShopItem.note);
            foreach (var item in items)
            {
                VKCommon.CreateGameObject<UILRewardItem>(goItemPrefab, goItemContent, true).LoadItem(item);
            }
        }
    }

    private void AddListener(IAPButton btIAP)
    {
    }

    private void RemoveListener(IAPButton btIAP)
    {
    }
    
    private void LoadEventCountDown(double seconds)
    {
        // Stops a running countdown before restarting it with the new value.
        if (eventCountdown.gameObject.activeSelf)
        {
            eventCountdown.StopCountDown();
        }

        // Zero or negative time hides the countdown without starting it.
        if (seconds <= 0)
        {
            eventCountdown.gameObject.SetActive(false);
            return;
        }
        eventCountdown.gameObject.SetActive(true);
        eventCountdown.SetSeconds((float)seconds);
        eventCountdown.StartCountDown();
    }

    public void OnEventCountDownDone()
    {
        GameWebService.SendEventSpecialPackRequest();
    }

    public void ClearUI()
    {
        if (eventCountdown.gameObject.activeSelf)
        {
            eventCountdown.StopCountDown();
        }
        eventCountdown.gameObject.SetActive(false);
    }

    #endregion
}
