/*
 * Shows a single mail. Init fills the title, time and content, lays out any reward icons, and
 * decides whether the action button appears and what it says. A mail with rewards shows the button
 * only while unread, and accepting sends SendMailReadRequest. A mail without rewards is marked
 * read on opening, and an add-friend mail gets a button that opens the friend tab.
 */
using System.Collections.Generic;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LInboxInfo : VKLayer
{
    #region VARIABLE
    [Space(20), Header("===========================================================")]
    public GameObject goRewardPrefab;
    public GameObject goRewardContent;
    public RectTransform rectRewardList;

    [Space(20)]
    public GameObject goBtGroup;
    public TMP_Text txtBtAccept;

    [Space(20)]
    public Text txtTitle;
    public Text txtTime;
    public Text txtInfo;

    InboxType inboxType;
    DMailItem dMail;
    /// <summary>
    /// Pooled reward icons kept across Init calls. ClearUI hides them, and LoadReward reuses them
    /// by index before creating new ones.
    /// </summary>
    List<UILRewardItem> uiRewardItems;
    #endregion

    #region FUNCTION EXTENDS
    public override void StartLayer()
    {
        base.StartLayer();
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
    }
    #endregion

    #region FUNCTION UI
    public void BtAcceptClickListener()
    {
        VKAudioController.Instance.PlaySound("done");
        // The layer closes before the request is sent, so the loading overlay appears over
        // whatever screen lies beneath.
        Close();
        if (dMail.HasReward())
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendMailReadRequest(dMail.id);
        }
        else
        {
            if (inboxType == InboxType.ADDFRIEND)
            {
                // Passes tab index 2 to the friend tab opener.
                MenuBarController.Instance.OpenTabFriend(2);
            }
        }
    }

    public void BtBackClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }
    #endregion

    #region FUNCTION WEB HANDLE
    /// <summary>
    /// Ons the web service response.
    /// </summary>
    /// <param name="code">Code</param>
    /// <param name="wstatus">Wstatus</param>
    /// <param name="data">Data</param>
    /// <param name="baseData">Base data</param>
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
    }
    #endregion

    #region FUNCTION IN GAME
    public void Init(DMailItem dMail)
    {
        this.dMail = dMail;
        // ClearUI runs first so the button group and any earlier rewards are hidden before this
        // mail decides what to show.
        ClearUI();
        txtTitle.text = dMail.name;
        txtTime.text = dMail.time;
        txtInfo.text = dMail.content;

        inboxType = dMail.GetInboxType();
        if (dMail.HasReward())
        {
            LoadReward();
            // The accept button appears only for unread reward mail. Read reward mail shows its
            // rewards without the button.
            if (!dMail.IsRead())
            {
                goBtGroup.SetActive(true);
                txtBtAccept.text = VKLanguage.GetI2LanguageTranslation("RECEIVE_REWARD");
            }
        }
        else
        {
            // Mail without rewards is marked read as soon as it opens.
            if (!dMail.IsRead())
            {
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendMailReadRequest(dMail.id);
            }
            if (inboxType == InboxType.ADDFRIEND)
            {
                goBtGroup.SetActive(true);
                txtBtAccept.text = VKLanguage.GetI2LanguageTranslation("INVITATION");
            }
        }
    }

    private void LoadReward()
    {
        rectRewardList.gameObject.SetActive(true);
        List<DRewardItem> rewardItems = ThisGameManager.GetRewardsFromString(dMail.reward);
        // An empty reward list leaves the list area visible at the zero height set by ClearUI.
        if (rewardItems.Count <= 0) return;
        if (uiRewardItems == null)
        {
            uiRewardItems = new List<UILRewardItem>();
        }
        float xPos = 0, yPos = 0;
        for (int i = 0; i < rewardItems.Count; i++)
        {
            UILRewardItem ui = null;
            // Only newly created icons are positioned. A reused icon keeps the position it got
            // when first created at the same index.
            if (i < uiRewardItems.Count)
            {
                ui = uiRewardItems[i];
            }
            else
            {
                ui = VKCommon.CreateGameObject<UILRewardItem>(goRewardPrefab, goRewardContent);
                uiRewardItems.Add(ui);
                // Three columns at x = -195, 0 and 195, with rows 210 apart starting at y = -150.
                // For example, i = 4 gives x = 0 and y = -360.
                xPos = -195 + (i % 3) * 195;
                yPos = -150 - (i / 3) * 210;
                ui.transform.localPosition = new Vector3(xPos, yPos, 0);
            }
            ui.transform.localScale = new Vector3(0.7f, 0.7f, 0);
            ui.LoadItem(rewardItems[i]);
            ui.gameObject.SetActive(true);
        }
        // The first row takes 280 and each further row of three adds 220. For example, 3 items
        // give 280 and 4 items give 500.
        rectRewardList.sizeDelta = new Vector2(rectRewardList.sizeDelta.x, 280 + ((rewardItems.Count - 1) / 3) * 220);
    }

    public void ClearUI()
    {
        goBtGroup.SetActive(false);
        rectRewardList.gameObject.SetActive(false);
        rectRewardList.sizeDelta = new Vector2(rectRewardList.sizeDelta.x, 0);
        if (uiRewardItems != null)
        {
            uiRewardItems.ForEach(delegate (UILRewardItem a)
            {
                a.gameObject.SetActive(false);
            });
        }
    }
    #endregion
}
