/*
 * Acts as a reusable password gate: Init stores the expected encoded password and an action, and
 * the join button runs that action only when the typed password, Base64-encoded, equals it.
 */
using System;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LClanPass : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public InputField inpRoomPass;
    /// <summary>
    /// The password is kept in Base64 form, matching how the typed text is encoded before the
    /// comparison.
    /// </summary>
    private string pass;
    private Action onCallback;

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
        VKAudioController.Instance.PlaySound("buttonclick_1");
        this.Close();
    }

    public void BtJoinClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        var inpPass = inpRoomPass.text;
        inpPass = string.IsNullOrEmpty(inpPass) ? "" : VKCommon.Base64Encode(inpPass);
        if (inpPass.Equals(this.pass))
        {
            this.Close();
            // The layer closes before the callback runs; a wrong password leaves it open with an
            // error popup. Init must be called before this button can be used.
            this.onCallback();
        }
        else
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/JP_WRONG_PASS", true);
        }
    }

    public void Init(string pass, Action callback)
    {
        this.pass = pass;
        this.onCallback = callback;
    }
}
