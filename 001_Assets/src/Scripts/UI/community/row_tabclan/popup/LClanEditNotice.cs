/*
 * Edits a clan's two notice texts. Init copies the current notices into the input fields. The
 * update button trims and filters both texts, keeps them in strNotiOut and strNotiIn, and sends
 * them with the clan id. When the clanEditNotice reply succeeds, a copy of the clan info carrying
 * the new notices is pushed to the community clan tab, the popup closes and a success notice is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.Notify;
using VKSdk.WebService;

public class LClanEditNotice : VKLayer
{
    [Header("===========================================================")]
    [Space(20)] public InputField inpNotiOut;
    public InputField inpNotiIn;

    /// <summary>
    /// Held between the request and its reply, so the handler applies exactly the texts that were
    /// sent even if the inputs change in the meantime.
    /// </summary>
    private string strNotiOut;
    private string strNotiIn;
    private DClanInfo dClanInfo;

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

        // Paired with AddListener in ShowLayer, so replies that arrive after the popup is hidden
        // are not handled here.
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    #region BUTTON LISTENER
    public void BtCloseClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtUpdateClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // Trimming runs before ReplaceBadMessage, so whitespace-only input is sent as an empty
        // notice.
        strNotiOut = VKCommon.ReplaceBadMessage(inpNotiOut.text.Trim());
        strNotiIn = VKCommon.ReplaceBadMessage(inpNotiIn.text.Trim());

        VKLayerController.Instance.ShowLoading();
        GameWebService.SendClanEditNotice(dClanInfo.clan_id, strNotiOut, strNotiIn);
    }
    #endregion

    #region WEBSERVICE RESPONSE
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;

        switch (code)
        {
            case "clanEditNotice":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // local update
                    var dFinish = dClanInfo.CloneNew();
                    // The new notices are set on the CloneNew copy, not on dClanInfo itself,
                    // before that copy is passed to the clan tab.
                    dFinish.noti_out = strNotiOut;
                    dFinish.noti_in = strNotiIn;

                    // Uses the LCommunity layer's tabClan directly, so that layer must exist when
                    // the reply arrives.
                    VKLayerController.Instance.GetLayer<LCommunity>().tabClan.ReloadClanInfo(dFinish, true);
                    Close();

                    VKNotifyController.Instance.AddNotify("1_CLAN/CL_EDIT_NOTICE_SUCCESS", VKNotifyController.TypeNotify.Success);
                }
                break;
        }
    }
    #endregion

    #region DATA ACTION
    public void Init(DClanInfo dClanInfo)
    {
        this.dClanInfo = dClanInfo;

        // noi bo
        inpNotiOut.text = string.IsNullOrEmpty(dClanInfo.noti_out) ? "" : dClanInfo.noti_out;

        // don phuong
        inpNotiIn.text = string.IsNullOrEmpty(dClanInfo.noti_in) ? "" : dClanInfo.noti_in;
    }
    #endregion
}
