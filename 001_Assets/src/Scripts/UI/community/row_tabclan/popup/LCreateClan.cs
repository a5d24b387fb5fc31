/*
 * Popup for founding a clan. Showing it subscribes to web service responses and reads the player's
 * clan card count from the bag. The create button checks the trimmed name, the card count against
 * the configured registration cost, bad words and special characters, then shows loading and sends
 * a register request. The response handler hides loading and, on OK, has the community layer make
 * the new clan and closes. The listener added in ShowLayer is removed in HideLayer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using UnityEngine.Events;
using VKSdk.WebService;
using TMPro;

public class LCreateClan : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public InputField inpDisplayname;

    public Image imgClanCard;
    public TMP_Text txtNumber;
    private string clanName;
    /// <summary>
    /// Card count is set only in ShowLayer, and is 0 when the bag holds no matching item.
    /// </summary>
    private int clanCard;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);

        imgClanCard.sprite = AssetManager.Instance.GetOtherById("clancard");
        DBagItem card = DatabaseManager.Instance.GetBagItemContain(ProductType.CARD, "clancard");
        if (card != null)
        {
            clanCard = card.GetNumber();
        }
        else clanCard = 0;
        txtNumber.text = clanCard.ToString();
        clanName = "";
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
        this.Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtCreateClickListener()
    {
        string name = inpDisplayname.text.Trim();
        if (string.IsNullOrEmpty(name))
        {
            VKNotifyController.Instance.AddNotify("1_CLAN/SU_DISPLAYNAME_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }
        // Bounds are inclusive and apply to the trimmed typed text: "abc" (3) fails, a
        // 16-character name passes.
        if(name.Length < 6 || name.Length > 16)
        {
            VKNotifyController.Instance.AddNotify("1_CLAN/SU_DISPLAYNAME_MIN", VKNotifyController.TypeNotify.Error);
            return;
        }
        // Example: with cardReg 1 and no card item, 0 < 1, so the buy popup opens instead of
        // sending.
        if(clanCard < DatabaseManager._clanConfig.cardReg)
        {
            LPopup.OpenPopup("NOTIFICATION", "1_CLAN/CL_CARD_NOT_ENOUGHT", "BUY_MORE", "SKIP", delegate (bool isOk)
            {
                if (isOk)
                {
                    // On BUY_MORE this popup closes before the shop tab opens. SKIP leaves it
                    // open.
                    this.Close();
                    MenuBarController.Instance.OpenTabShop(0);
                }
            });
            return;
        }
        // Bad words are replaced after the length check, so the special-character test sees the
        // replaced text.
        name = VKCommon.ReplaceBadMessage(name);
        if (VKCommon.HasSpecialChar(name))
        {
            VKNotifyController.Instance.AddNotify("1_CLAN/SU_DISPLAYNAME_RULE", VKNotifyController.TypeNotify.Error);
            return;
        }
        // Loading stays up until a clanRegister response reaches OnWebServiceResponse.
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendRegisterClan(name);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        switch (code)
        {
            case "clanRegister":
                {
                    // Loading is hidden for any status. On a non-OK status the popup stays open
                    // with no message from this handler.
                    VKLayerController.Instance.HideLoading();
                    if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.OK)
                    {
                        ((LCommunity)VKLayerController.Instance.GetLayer("LCommunity")).MakeNewClan();
                        this.Close();
                    }
                }
                break;
        }
    }
}
