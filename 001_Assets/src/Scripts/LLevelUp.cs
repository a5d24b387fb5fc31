/*
 * Shows the popup after a rating change, with a before value and an after value and a native ad.
 * Init picks the level-up or level-down visuals and fills both player widgets. EnableLayer and
 * DisableLayer switch the ad view on and off with the layer.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VKSdk.UI;
using VKSdk;

public class LLevelUp : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public UIPlayerInfo uiPlayerBefore, uiPlayerNext;
    public TMP_Text txtLevelBefore, txtLevelNew;
    [Space(20)]
    public VKAdsNativeUI adNativeUI;
    [Space(20)]
    public List<GameObject> goLevelUps;
    public List<GameObject> goLevelDowns;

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
        adNativeUI.Enable();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
        adNativeUI.Disable();
    }

    public override void HideLayer()
    {
        base.HideLayer();
    }
    
    //Listener ==========================================================================
    public void BtBackClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    /// <summary>
    /// isCoUp picks which LoadElo argument carries the value, and the other gets -1. For example,
    /// isCoUp true, eloOld 1200 and eloNew 1250 give LoadElo(-1, 1200) before and LoadElo(-1, 1250)
    /// after. Equal ratings take the level-down branch.
    /// </summary>
    public void Init(bool isCoUp, int eloOld, int eloNew)
    {
        try
        {
            // Both sets of visuals are hidden first, so only the branch chosen below is shown.
            ClearUI();
            VKAudioController.Instance.PlaySound("level_up");
            if (eloOld < eloNew)
            {
                goLevelUps.ForEach(a => a.SetActive(true));
                uiPlayerBefore.LoadElo(isCoUp ? -1 : eloOld, isCoUp ? eloOld : -1, txtLevelBefore);
                uiPlayerNext.LoadElo(isCoUp ? -1 : eloNew, isCoUp ? eloNew : -1, txtLevelNew);
            }
            else
            {
                goLevelDowns.ForEach(a => a.SetActive(true));
                // In the level-down case the values are swapped: the "before" widget shows eloNew
                // and the "next" widget shows eloOld.
                uiPlayerBefore.LoadElo(isCoUp ? -1 : eloNew, isCoUp ? eloNew : -1, txtLevelBefore);
                uiPlayerNext.LoadElo(isCoUp ? -1 : eloOld, isCoUp ? eloOld : -1, txtLevelNew);
            }
        }
        catch
        {
        }

        // Any exception in the block above is caught and ignored, so this ad step still runs.
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            VKAdsManager.Instance.ShowAdNative(adNativeUI);
        }
    }

    public void ClearUI()
    {
        goLevelUps.ForEach(a => a.SetActive(false));
        goLevelDowns.ForEach(a => a.SetActive(false));
    }
}
