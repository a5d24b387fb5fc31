/*
 * Lets the player report another user. The popup fills a dropdown with one translated label per
 * report reason. On confirm it sends the chosen reason and the free text for the user stored by
 * AddUserReport. It listens for web service responses only while shown, adding the listener in
 * ShowLayer and removing it in HideLayer. When the server accepts the report, it shows a success
 * notice and closes. AddUserReport must be called before the report button is pressed, because the
 * request sends the stored id as it is.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;

public class LReportPopup : VKLayer
{
    #region Singleton

    #endregion

    #region Properties

    [Space(20), Header("===========================================================")]
    public Dropdown dropReason;
    [Space(20)]
    public InputField inpContent;

    /// <summary>
    /// Raw enum names of the reasons, kept in the same order as the dropdown entries, so the
    /// dropdown index selects the value that is sent.
    /// </summary>
    private List<string> reasons;
    /// <summary>
    /// Translated labels shown in the dropdown, index for index with reasons.
    /// </summary>
    private List<string> reasonNames;

    private string userId;

    #endregion

    #region UI Events

    public override void StartLayer()
    {
        base.StartLayer();
        Init();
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

    public void BtCloseClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtReportClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        // The loading indicator stays up until the reportUser response arrives in
        // OnWebServiceResponse.
        GameWebService.SendReportUserRequest(userId, reasons[dropReason.value], inpContent.text);
    }


    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        // Responses with any other code are ignored here.
        switch (code)
        {
            case "reportUser":
                // Loading is hidden for any status; on failure the popup stays open so the player
                // can try again.
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_REPORT_PLAYER_SUCCESS", VKNotifyController.TypeNotify.Success);
                    Close();
                }

                break;
        }
    }

    public void Init()
    {
        this.reasons = new List<string>(Enum.GetNames(typeof(ReportReason)));
        this.reasonNames = new List<string>();
        for (int i = 0; i < this.reasons.Count; i++)
        {
            // Each reason name also builds its translation key, e.g. a member named X is shown
            // with the text for REASON_X.
            this.reasonNames.Add(VKLanguage.GetI2LanguageTranslation("REASON_" + this.reasons[i]));
        }
        VKCommon.LoadDropDownMenu(this.reasonNames, this.dropReason);
    }
    #endregion



    public void AddUserReport(string userId)
    {
        this.userId = userId;
    }
}
