/*
 * Shows the gold pig event from DatabaseManager._evPigGold, where each tier lists its point
 * threshold and gold. A tier's receive button appears only when the pig is bought, the tier is
 * unclaimed and current_point has reached the threshold. Receiving sends the tier's point to the
 * server and remembers the tier in curIndex. The eventPigReceive response sets the gold balance,
 * marks that tier as received and shows any added gold. A successful inapp response requests the
 * list again, and eventPigList redraws the tiers from the cached data.
 */
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LEventPig : VKLayer
{
    #region VARIABLES

    [Header("===========================================================")]
    [Space(20f)] public IAPButton         btIAP;
    public             TMP_Text           txtCurPoint;

    [Space(20f)] public System.Collections.Generic.List<TMP_Text>        txtPoints;
    public             System.Collections.Generic.List<TMP_Text>        txtRewards;

    [Space(20f)] public System.Collections.Generic.List<GameObject>      goReceives;
    public             System.Collections.Generic.List<GameObject>      goReceiveds;

    /// <summary>
    /// Tier whose receive response is pending; the response handler toggles that tier's objects.
    /// </summary>
    private int curIndex;

    #endregion

    #region IMPLEMENTS

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        LoadData();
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
        RemoveListenerIAP();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void BtReceiveClickListener(int index)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        curIndex = index;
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
                        BuySuccess();
                    }
                }
                break;

            case "eventPigList":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    LoadData();
                }
                break;
            case "eventPigReceive":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DPaymentDone dPayment = JsonMapper.ToObject<DPaymentDone>(data);
                    // money is the new gold total, not an amount to add, and long.Parse throws if
                    // it isn't numeric.
                    DatabaseManager.Instance.UpdateUserGold(long.Parse(dPayment.money));
                    int money_add = 0;
                    // A missing or unparsable money_add stays 0, which shows the plain success
                    // popup instead of a reward layer.
                    int.TryParse(dPayment.money_add, out money_add);

                    goReceives[curIndex].SetActive(false);
                    goReceiveds[curIndex].SetActive(true);

                    if (money_add > 0)
                    {
                        DRewardItem dReward = ThisGameManager.GetRewardGold(money_add);
                        LReward lReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                        lReward.Init(new System.Collections.Generic.List<DRewardItem> { dReward });
                    }
                    else
                    {
                        LPopup.OpenPopup("SUCCESS", "50_PopupContents/RV_SUCCESS");
                    }

                    MenuBarController.Instance.EventCheck();
                }
                break;
        }
    }

    #endregion

    #region FUNCTIONS

    public void LoadData()
    {
        DEventPigGold item = DatabaseManager._evPigGold;
        if (item.is_buy)
        {
            btIAP.gameObject.SetActive(false);
        }
        else
        {
            btIAP.gameObject.SetActive(false);
        }
        // txtPoints, txtRewards, goReceives and goReceiveds are indexed in parallel, and each
        // needs at least item.Count entries.
        for (int i = 0; i < item.item.Count; i++)
        {
            txtPoints[i].text = item.item[i].point.ToString();
            txtRewards[i].text = VKCommon.ConvertStringMoney(item.item[i].gold, ",");

            if (item.is_buy)
            {
                goReceives[i].SetActive(!item.item[i].received && item.current_point >= item.item[i].point);
                goReceiveds[i].SetActive(item.item[i].received);
            }
            else
            {
                // Before the purchase, no tier shows either the receive or the received state.
                goReceives[i].SetActive(false);
                goReceiveds[i].SetActive(false);
            }
        }
        txtCurPoint.text = item.current_point.ToString();
    }

    private void RemoveListenerIAP()
    {
    }

    /// <summary>
    /// Hides the buy button and reloads the tiers from the server; the eventPigList response then
    /// calls LoadData.
    /// </summary>
    private void BuySuccess()
    {
        LPopup.OpenPopup("SUCCESS", "0_Event/GOLD_PIG_SUCCESS");
        RemoveListenerIAP();
        btIAP.gameObject.SetActive(false);
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendEventPigListRequest();
    }
    #endregion
}
