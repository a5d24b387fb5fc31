/*
 * A popup layer that lets the user change their display name. It listens for web-service responses
 * only between ShowLayer and HideLayer. BtChangeClickListener checks the typed name, shows the
 * loading indicator and sends the update request. OnWebServiceResponse then handles the updateInfo
 * reply. On success it saves the name locally and closes the popup. It also spends a rename card
 * when the previous name needs one, and asks the game server to reload user info.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;

public class LUpdateName : VKLayer
{
	[Space(20)]
	[Header("===========================================================")]
	public InputField inpDisplayname;

	/// <summary>
	/// Taken when the layer is shown, so after the update it still holds the name that was being
	/// replaced. The rename-card check uses it.
	/// </summary>
	private string oldName;
    public override void StartLayer()
    {
        base.StartLayer();
    }
    public override void ShowLayer()
    {
        base.ShowLayer();
        // Registered here and removed in HideLayer, so responses only reach this popup while it is
        // shown.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
	    oldName = DatabaseManager._user.display_name;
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
        // After closing, this may open the default-board picker. See CheckBoardDefault.
        CheckBoardDefault();
        VKAudioController.Instance.PlaySound(AUDIO.buttonclick_1);
    }

    public void BtChangeClickListener()
    {
        // Leading and trailing spaces do not count toward the length rule.
        string name = inpDisplayname.text.Trim();
        if (string.IsNullOrEmpty(name))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_DISPLAYNAME_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }
        // The length is checked before bad-word replacement. For example, "abcde" (5) or a
        // 17-character name is rejected, and "abcdef" (6) passes on to the next checks.
        if (name.Length < 6 || name.Length > 16)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_DISPLAYNAME_MIN", VKNotifyController.TypeNotify.Error);
            return;
        }
	    name = VKCommon.ReplaceBadMessage(name);
        if (VKCommon.HasSpecialChar(name))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_DISPLAYNAME_RULE", VKNotifyController.TypeNotify.Error);
            return;
        }
        // The loading indicator stays up until an updateInfo response arrives, whatever its
        // status.
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendUpdateDisplaynameRequest(name);
        VKAudioController.Instance.PlaySound(AUDIO.buttonclick_1);
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case WEB_CODE.updateInfo:
                // The loading indicator is hidden for every updateInfo status. Only OK goes on to
                // update the name.
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    VKNotifyController.Instance.AddNotify("50_PopupContents/UD_SUCCESS", VKNotifyController.TypeNotify.Success);
                    DatabaseManager.Instance.UpdateUserDisplayname(inpDisplayname.text.Trim());
                    Close();
                    CheckBoardDefault();
	                VKAnalytics.TrackFirst("first_rename");
	                // A rename card is deducted only when AllowRename rejects the previous name.
	                // The shop's card tab is then refreshed if that layer exists.
	                if (!ThisGameManager.AllowRename(oldName))
	                {
						DatabaseManager.Instance.ReduceUserNunberItem(ProductType.CARD, "renamecard");
						var shop = VKLayerController.Instance.GetLayer<LShop>();
						if (shop != null)
						{
							shop.tabGold.ReloadCard("renamecard");
						}
	                }
	                SfsChessManager.Instance.SFSSendReloadUserInfo();
                }
                break;
        }
    }

    /// <summary>
    /// Opens LBoardDefault only when the config allows it and no board is currently in use.
    /// </summary>
    private void CheckBoardDefault()
    {
        if (DatabaseManager._gameConfig.allowBoardDefault)
        {
            if (string.IsNullOrEmpty(DatabaseManager.Instance.GetBoardUsing()))
            {
                VKLayerController.Instance.ShowLayer("LBoardDefault");
            }
        }
    }
}
