/*
 * Runs the player's own profile screen as five tabs switched by a slide control, whose index 0 to
 * 4 opens statistics, bag, inbox, history and settings. Opening a tab first closes whichever tab
 * objects are active and then initialises the new one, and a tab that is already active is not
 * reopened. While the layer is shown, web service replies are routed by code to the tab that owns
 * the data. Mail replies also update the menu bar's unread count. Hiding the layer closes the open
 * tab and unregisters the listener.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;
using UnityEngine;
using UnityEngine.Events;
using LitJson;

public class LUserInfo : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public TabLUserInfoStatistic tabStatistic;
    public TabLUserInfoBag tabBag;
    public TabLUserInfoHistory tabHistory;
    public TabLUserInfoInbox tabInbox;
    public TabLUserInfoSetting tabSetting;

    [Space(20)]
    public VKButtonSlide tabSlide;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Each show and each reload re-shows the menu bar for this layer with no item selected.
        MenuBarController.Instance.ShowMenu(this);
        MenuBarController.Instance.HideSelected();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
        MenuBarController.Instance.ShowMenu(this);
        MenuBarController.Instance.HideSelected();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
        // The inbox's native ad view follows the layer's enable and disable calls.
        tabInbox.adNativeUI.Enable();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
        tabInbox.adNativeUI.Disable();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        // The open tab is closed on hide, so a later show does not find a tab still active and
        // skip its Init.
        ClearUI();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    public void OnTabChange()
    {
        // An index outside 0 to 4 opens nothing but still plays the tab sound.
        switch (tabSlide.currentIndex)
        {
            case 0:
                OpenTabStatistic();
                break;
            case 1:
                OpenTabBag();
                break;
            case 2:
                OpenTabInbox();
                break;
            case 3:
                OpenTabHistory();
                break;
            case 4:
                OpenTabSetting();
                break;
            default:
                break;
        }

        VKAudioController.Instance.PlaySound("tabclick_1");
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "mailList":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DListMail dListMail = JsonMapper.ToObject<DListMail>(data);
                    tabInbox.LoadData(dListMail);
                    // Unread mails are counted from the list the inbox holds after LoadData. For
                    // example, 5 mails with 2 read gives a count of 3.
                    int mailCount = tabInbox.dListMail.data.Count(a => !a.IsRead());
                    MenuBarController.Instance.MailCheck(mailCount);
                    MenuBarController.Instance.PurchaseCheck(dListMail);
                }
                else if (status == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_EMAIL_EMPTY", VKNotifyController.TypeNotify.Error);
                }
                break;
            case "mailRead":
                    VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // Non-empty data is read as a payment. Money above 0 is added to gold, and an
                    // unparsable amount stays 0. A non-empty item list adds items and shows the
                    // reward layer when any are returned. A parse failure skips this but still
                    // marks the mail read.
                    if (!string.IsNullOrEmpty(data))
                    {
                        try
                        {
                            DPaymentDone doneIAP = JsonMapper.ToObject<DPaymentDone>(data);
                            long money = 0;
                            long.TryParse(doneIAP.money, out money);
                            if (money > 0)
                            {
                                DatabaseManager.Instance.UpdateUserGold(money, false);
                            }
                            if (!string.IsNullOrEmpty(doneIAP.list_item))
                            {
                                List<DRewardItem> listRewardItems = DatabaseManager.Instance.AddUserItemFromReward(doneIAP.list_item);
                                if (listRewardItems != null && listRewardItems.Count > 0)
                                {
                                    ((LReward)VKLayerController.Instance.ShowLayer(nameof(LReward))).Init(listRewardItems);
                                }
                            }
                        }
                        catch { }
                    }
                    // Marks the opened mail item as read and recounts unread mails for the menu
                    // bar.
                    tabInbox.uiItemRead.SetRead();
                    int mailCount = tabInbox.dListMail.data.Count(a => !a.IsRead());
                    MenuBarController.Instance.MailCheck(mailCount);
                }
                break;
            case "historyList":
                    VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DListGameLog dListGameLog = JsonMapper.ToObject<DListGameLog>(data);
                    tabHistory.LoadData(dListGameLog);
                }
                else if (status == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_HISTORY_EMPTY", VKNotifyController.TypeNotify.Error);
                }
                break;
            case "playerInfo":
                    VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DUserStatistic userStatistic = JsonMapper.ToObject<DUserStatistic>(data);
                    tabStatistic.LoadData(userStatistic);
                }
                break;
            case "userBag":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // Bag data is reloaded only while the bag tab is visible.
                    if (tabBag.gameObject.activeSelf)
                    {
                        tabBag.LoadData();
                    }
                }
                break;
            case "bagUseItem":
                // Passes the success flag and raw data to the bag tab. Loading is not hidden here.
                tabBag.RequestSuccess(status == VKWebServiceStatus.OK, data);
                break;
            case "userInfo":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DUserInfo userinfo = JsonMapper.ToObject<DUserInfo>(data);
                    // Gold is updated from the fresh record before the account detail layer opens
                    // with it.
                    DatabaseManager.Instance.UpdateUserGold(userinfo.gold_money, false);
                    ((LAccountDetail)VKLayerController.Instance.ShowLayer(nameof(LAccountDetail))).Init(userinfo);
                }
                break;
            case "userStory":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DUserVip userVip = JsonMapper.ToObject<DUserVip>(data);
                    // The description is passed as received, including null.
                    tabStatistic.LoadStory(userVip.desc);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each FirstOpen method sets the slide to its tab's index and then opens that tab.
    /// FirstOpenTabBag also forwards a sub-tab index to the bag.
    /// </summary>
    public void FirstOpenTabStatistic()
    {
        tabSlide.Init();
        OpenTabStatistic();
    }

    public void FirstOpenTabBag(int tabIndex)
    {
        tabSlide.Init(1);
        OpenTabBag(tabIndex);
    }

    public void FirstOpenTabInbox()
    {
        tabSlide.Init(2);
        OpenTabInbox();
    }

    private void OpenTabStatistic()
    {
        // Returns early when the tab is already active, so choosing the current tab does not
        // reinitialise it.
        if (tabStatistic.gameObject.activeSelf) return;
        ClearUI();
        tabStatistic.Init();
    }

    private void OpenTabBag(int index = 0)
    {
        if (tabBag.gameObject.activeSelf) return;
        ClearUI();
        tabBag.Init(index);
    }

    private void OpenTabHistory()
    {
        if (tabHistory.gameObject.activeSelf) return;
        ClearUI();
        tabHistory.Init();
    }

    private void OpenTabInbox()
    {
        if (tabInbox.gameObject.activeSelf) return;
        ClearUI();
        tabInbox.Init();
    }

    private void OpenTabSetting()
    {
        if (tabSetting.gameObject.activeSelf) return;
        ClearUI();
        tabSetting.Init();
    }

    /// <summary>
    /// Calls Close on every tab whose GameObject is active and leaves inactive tabs untouched.
    /// </summary>
    private void ClearUI()
    {
        if (tabStatistic.gameObject.activeSelf)
        {
            tabStatistic.Close();
        }
        if (tabBag.gameObject.activeSelf)
        {
            tabBag.Close();
        }
        if (tabHistory.gameObject.activeSelf)
        {
            tabHistory.Close();
        }
        if (tabInbox.gameObject.activeSelf)
        {
            tabInbox.Close();
        }
        if (tabSetting.gameObject.activeSelf)
        {
            tabSetting.Close();
        }
    }
}
