/*
 * Redeems a gift code. The button trims the input, warns when it is empty, and otherwise shows
 * loading and sends the code. The "giftcode" reply hides loading, adds any listed reward items to
 * the local store, shows them in the reward layer, and passes the returned money to
 * UpdateUserGold. The listener is registered in ShowLayer and removed in HideLayer, which also
 * empties the field.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VKSdk;
using VKSdk.WebService;
using VKSdk.UI;
using LitJson;
using Sfs2X.Entities.Data;
using VKSdk.Notify;

public class LGiftcode : VKLayer
{
    #region VARIABLE
    [Space(20), Header("===========================================================")]
    public InputField inpGiftcode;
    #endregion

    #region FUNCTION EXTENDS
    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        VKWebServiceController.Instance.AddListener(this.OnWebServiceResponse);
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
        VKWebServiceController.Instance.RemoveListener(this.OnWebServiceResponse);
        ClearUI();
    }
    #endregion

    #region FUNCTION UI
    public void BtCloseClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtGiftcodeClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // Trimming makes whitespace-only input count as missing. For example, "  " becomes "" and
        // triggers the error notice without sending a request.
        string giftcode = inpGiftcode.text.Trim();
        if (string.IsNullOrEmpty(giftcode))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/GC_GIFTCODE_MISSING", VKNotifyController.TypeNotify.Error);
        }
        else
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendGiftcodeRequest(giftcode);
        }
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
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            /*
             * GIFTCODE REQUEST
             */
            case "giftcode":
                // Loading is hidden before the status check, so an error reply also clears the
                // overlay.
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DPaymentDone dPaymentDone = JsonMapper.ToObject<DPaymentDone>(data);
                    // The reward layer opens only when list_item is non-empty and yields at least
                    // one item.
                    if (!string.IsNullOrEmpty(dPaymentDone.list_item))
                    {
                        List<DRewardItem> rewardItems = DatabaseManager.Instance.AddUserItemFromReward(dPaymentDone.list_item);
                        if (rewardItems != null && rewardItems.Count > 0)
                        {
                            LReward layerReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                            layerReward.Init(rewardItems);
                        }
                    }

                    // Runs on every OK reply, including replies that carry no items.
                    DatabaseManager.Instance.UpdateUserGold(long.Parse(dPaymentDone.money));
                }
                break;
        }
    }
    #endregion

    #region FUNCTION IN GAME
    public void ClearUI()
    {
        // Empties the field so the next opening starts blank.
        inpGiftcode.text = "";
    }
    #endregion
}
