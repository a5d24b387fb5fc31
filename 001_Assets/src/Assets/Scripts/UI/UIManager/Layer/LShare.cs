/*
 * Share popup opened through OpenShare, which shows the layer by name and passes it the texts and
 * the action type. Init stores the translated texts, builds the link from the share parameter and
 * action type, and shows the PC panel with the title and link. Copying puts that link on the
 * clipboard, closes the popup, shows a success notice and sends an analytics event tagged with the
 * lowercased action type.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using VKSdk;
using VKSdk.UI;
using VKSdk.Notify;

public class LShare : VKLayer
{
    [Space(20f)]
    [Header("===========================================================")]
    public TMP_Text txtTitleMobile;
    public TMP_Text txtTitlePC;

    [Space(20f)]
    public GameObject goShareMobile;
    public GameObject goSharePC;

    [Space(20f)]
    public InputField inpTitle;

    public InputField inpContent;

    public InputField inpLinkMobile;
    public InputField inpLinkPC;

    private string strTitleDefault;
    private string strContentDefault;
    private string strLinkDefault;

    private AutoActionType actionType;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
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
    }

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        Close();
    }

    public void BtShareClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        Close();
    }

    public void BtCopyLinkClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        VKCommon.CopyToClipboard(strLinkDefault);

        Close();

        VKNotifyController.Instance.AddNotify("50_PopupContents/SL_COPY_SUCCESS", VKNotifyController.TypeNotify.Success);
        // Analytics errors are caught so they cannot interrupt the copy and notice that already
        // happened.
        try
        {
            VKAnalytics.TrackStringParam("share_tuongky", "action", actionType.ToString().ToLower());
        }
        catch
        {

        }
    }

    public void Init(string title, string strTitle, string strContent, string param, AutoActionType actionType)
    {
        this.actionType = actionType;
        this.strTitleDefault = VKLanguage.GetI2LanguageTranslation(strTitle);
        this.strContentDefault = VKLanguage.GetI2LanguageTranslation(strContent);
        this.strLinkDefault = DatabaseManager._gameConfig.dynamicLink;
        // The link that is shown and copied comes from the action link built for param and
        // actionType.
        this.strLinkDefault = ThisGameManager.GetLongActionLink(param, actionType);

        goSharePC.SetActive(true);
        txtTitlePC.text = VKLanguage.GetI2LanguageTranslation(title);
        inpLinkPC.text = strLinkDefault;
    }

    /// <summary>
    /// Maps each share type to a one-time analytics event; TOURNAMENT records nothing.
    /// </summary>
    private void TrackingFirstShare()
    {
        switch (actionType)
        {
            case AutoActionType.BATTLE:
                VKAnalytics.TrackFirst("first_share_battle_duel");
                break;
            case AutoActionType.BATTLE_VIEW:
                VKAnalytics.TrackFirst("first_share_battle_view");
                break;
            case AutoActionType.HISTORY:
                VKAnalytics.TrackFirst("first_share_replay");
                break;
            case AutoActionType.LESSON:
                VKAnalytics.TrackFirst("first_share_lesson");
                break;
            case AutoActionType.TOURNAMENT:
                break;
        }
    }

    /// <summary>
    /// The cast assumes the layer registered under the name LShare carries this component.
    /// </summary>
    public static void OpenShare(string title, string strTitle, string strContent, string param, AutoActionType actionType)
    {
        LShare lShare = (LShare)VKLayerController.Instance.ShowLayer("LShare");
        lShare.Init(title, strTitle, strContent, param, actionType);
    }
}
