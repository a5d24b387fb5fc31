/*
 * Offers a fixed gold reward, shown from DatabaseManager._freeGold.ads_gold. The receive button
 * tries the freegoldmin rewarded ad, and if the ad cannot be shown it asks for the gold directly.
 * After a rewarded ad, OnAdsResponse sends the same request. The adsFreeGold reply bumps the ad
 * counter, credits any positive gold, shows the reward, asks the chess server to reload user info,
 * and closes the layer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using LitJson;

public class LFreeGold : VKLayer
{
    [Space(20f)]
    [Header("===========================================================")]
    public UILRewardItem uiRewardItem;

    /// <summary>
    /// Built in Init from the free-gold amount, and shown in LReward after a successful claim.
    /// </summary>
    private DRewardItem reward;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKAdsManager.Instance.AddListener(OnAdsResponse);

        Init();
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
        VKAdsManager.Instance.RemoveListener(OnAdsResponse);
    }

    #region EVENT

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void BtReceiveClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // When no ad can be shown, the claim is sent at once without an ad.
        if(!VKAdsManager.Instance.ShowAdReward("freegoldmin"))
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendAdsFreeGold();
        }    
    }

    #endregion

    #region ACTION

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        if(code.Equals("adsFreeGold"))
        {
            VKLayerController.Instance.HideLoading();
            if(status == VKWebServiceStatus.OK)
            {
                // The local counter is incremented so the claim is counted without a refetch.
                if(DatabaseManager._freeGold != null) DatabaseManager._freeGold.ads_current++;
                
                DPaymentDone dPayDone = JsonMapper.ToObject<DPaymentDone>(data);
                long gold = 0;
                // TryParse leaves gold at 0 for a missing or non-numeric money value, which skips
                // the credit, the reward popup and the user reload.
                long.TryParse(dPayDone.money, out gold);

                if(gold > 0)
                {
                    DatabaseManager.Instance.UpdateUserGold(gold);

                    if(reward != null)
                    {
                        LReward layer = VKLayerController.Instance.ShowLayer("LReward") as LReward;
                        layer.Init(new List<DRewardItem>{reward}, "");
                    }
                    
                    SfsChessManager.Instance.SFSSendReloadUserInfo();
                }

                // Any OK reply closes the layer, whatever the gold amount. A failed status only
                // hides the overlay and leaves the layer open.
                Close();
            }
        }
    }

    public void OnAdsResponse(string code, bool isRewarded)
    {
        if(isRewarded)
        {
            if(code.Equals("freegoldmin"))
            {
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendAdsFreeGold();
            }
        }
    }

    #endregion

    #region OTHER

    private void Init()
    {
        // Converts ads_gold to a string and parses it into a reward item. This needs
        // DatabaseManager._freeGold to be set before the layer is shown.
        reward = ThisGameManager.GetRewardFromString(DatabaseManager._freeGold.ads_gold.ToString());
        uiRewardItem.LoadItem(reward);
    }

    #endregion
}
