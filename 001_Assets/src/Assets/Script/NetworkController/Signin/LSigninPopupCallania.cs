/*
 * Runs a sign-in popup with five panels (sign-in, sign-up, forgot password, forgot-done and update
 * password), checks the typed fields and sends account requests through GameWebService. While the
 * layer is shown it listens to VKWebServiceController, and OnWebServiceResponse routes each reply
 * by its code string: it hides the loading overlay, then moves to the next panel, shows a popup or
 * asks for a new captcha. A captcha reply is kept in dCapcha, and the sign-up and reset handlers
 * send its CaptchaId, so they rely on a captcha having arrived first. ShowSignup and ShowForgot
 * request one when they open. The value passed to SetSDKType chooses between the direct sign-in
 * and sign-up calls and the link calls.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;
using Object = UnityEngine.Object;

public class LSigninPopupCallania : VKLayer
{
    /// <summary>
    /// Panel roots. ClearUI hides all five, and each Show method then turns on exactly one, so only
    /// one panel is visible at a time.
    /// </summary>
    [Space(20f)]
    [Header("===========================================================")]
    public GameObject goSignin;
    public GameObject goSignup;
    public GameObject goForgotPass;
    public GameObject goForgotPassDone;
    public GameObject goUpdatePass;

    [Space(20f)]
    [Header("SIGNIN")]
    public InputField inpSigninUsername;
    public InputField inpSigninPassword;
    public GameObject goSavePassTick;

    [Space(20f)]
    [Header("SIGNUP")]
    public InputField inpSignupUsername;
    public InputField inpSignupPassword;
    public InputField inpSignupRePassword;
    public InputField inpSignupEmail;
    public InputField inpSignupCapcha;
    public Image imgSignupCapcha;
    public GameObject goPolicyTick;

    [Space(20f)]
    [Header("FORGOT PASSWORD")]
    public InputField inpForgotUsername;
    public InputField inpForgotEmail;
    public InputField inpForgotCapcha;
    public Image imgForgotCapcha;

    [Space(20f)]
    [Header("FORGOT PASSWORD NEW")]
    public InputField inpUpdatePassUsername;
    public InputField inpUpdatePassPassword;
    public InputField inpUpdatePassRePassword;
    public InputField inpUpdatePassVerifyCode;

    /// <summary>
    /// Holds the last parsed captcha reply. GetCapchaSuccess replaces it on every reply, even one
    /// that fails its checks, and the sign-up and reset handlers read its CaptchaId to match the
    /// typed code to the server's challenge.
    /// </summary>
    private DCallaniaCapcha dCapcha;
    /// <summary>
    /// Holds the username typed on the forgot panel after validation passes. ShowUpdatePass copies
    /// it into the update-password panel.
    /// </summary>
    private string usernameCache;

    /// <summary>
    /// LIVETV sends the direct sign-in and sign-up calls, and any other value sends the link
    /// requests. Until SetSDKType runs it holds the enum's zero value.
    /// </summary>
    private GTVIDSDKType sdkType;

    /// <summary>
    /// Set to the trimmed field text on sign-in or sign-up submit, before validation, so they can
    /// hold values that failed the checks.
    /// </summary>
    [HideInInspector]
    public string username;

    [HideInInspector]
    public string password;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        // The listener is added here and removed in HideLayer, so replies reach this layer only
        // while it is shown. Init then fills in the saved credentials.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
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
        // Stops any captcha image load that GetCapchaSuccess started, so it cannot write to the
        // image after hiding.
        StopAllCoroutines();

    }

    public void BtCloseClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtSigninClickListener()
    {
        ShowSignin();
        VKAudioController.Instance.PlaySound("buttonclick_1");

    }

    public void BtSignupClickListener()
    {
        ShowSignup();
        VKAudioController.Instance.PlaySound("buttonclick_1");

    }

    public void BtSigninOkClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        username = inpSigninUsername.text.Trim();
        password = inpSigninPassword.text.Trim();

        if (string.IsNullOrEmpty(username))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_USERNAME_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_PASSWORD_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        VKLayerController.Instance.ShowLoading();

        // LIVETV signs in directly. Every other type goes through the link request, whose first
        // argument is true only for LINK.
        if (this.sdkType == GTVIDSDKType.LIVETV)
        {
            GameWebService.SendSigninCallaniaRequest(username, password);
        }
        else
        {
            GameWebService.SendLinkGameTVRequest(this.sdkType == GTVIDSDKType.LINK, username, password);
        }

    }

    /// <summary>
    /// Flips the saved-password flag and writes local data right away. The tick mirrors the new
    /// value, but this handler does not store the password itself.
    /// </summary>
    public void BtSigninSavePassClickListener()
    {
        var setting = DatabaseManager._setting;

        setting.savePasswordOn = !setting.savePasswordOn;

        goSavePassTick.SetActive(setting.savePasswordOn);
        DatabaseManager.Instance.SaveLocalData();

        VKAudioController.Instance.PlaySound("buttonclick_1");

    }

    public void BtSigninForgotPassClickListener()
    {
        ShowForgot();
        VKAudioController.Instance.PlaySound("buttonclick_1");

    }

    /// <summary>
    /// The checks run in order and the first failure shows its notice and returns. For example,
    /// matching passwords with an empty email stop at UI_EMAIL_MISSING before the captcha or policy
    /// is checked. The password match is an exact string comparison after trimming.
    /// </summary>
    public void BtSignupOkClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        username = inpSignupUsername.text.Trim();
        password = inpSignupPassword.text.Trim();
        var rePassword = inpSignupRePassword.text.Trim();
        var email = inpSignupEmail.text.Trim();
        var capcha = inpSignupCapcha.text.Trim();

        if (string.IsNullOrEmpty(username))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_USERNAME_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_PASSWORD_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(rePassword))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_REPASSWORD_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (!password.Equals(rePassword))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_REPASSWORD_WRONG", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(email))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/UI_EMAIL_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(capcha))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_VERIFICATION_CODE_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        // Policy acceptance is read straight from the tick's active state, which
        // BtSignupPolicyCheckClickListener toggles.
        if (!goPolicyTick.activeSelf)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_MUST_ALLOW_POLICY", VKNotifyController.TypeNotify.Error);
            return;
        }

        VKLayerController.Instance.ShowLoading();

        if (this.sdkType == GTVIDSDKType.LIVETV)
        {
            // Pairs the typed code with the id of the captcha fetched most recently, so a code
            // read from an older image is sent against the newer id.
            GameWebService.SendSignupCallaniaRequest(username, password, rePassword, email, dCapcha.Data.CaptchaId, capcha);
        }
        else
        {
            // Non-LIVETV sign-up goes through the six-argument link overload with the same fields.
            GameWebService.SendLinkGameTVRequest(username, password, rePassword, email, dCapcha.Data.CaptchaId, capcha);
        }

    }

    public void BtSignupPolicyClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        var policyLink = DatabaseManager._gameConfig.linkPolicyCallania;
        VKCommon.OpenLink(policyLink);
    }

    public void BtSignupPolicyCheckClickListener()
    {
        goPolicyTick.SetActive(!goPolicyTick.activeSelf);

        VKAudioController.Instance.PlaySound("buttonclick_1");

    }

    /// <summary>
    /// Matches the forgot-panel handler. GetCapchaSuccess decides which image gets the result by
    /// checking which panel is active.
    /// </summary>
    public void BtSignupGetCapchaClickListener()
    {
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetCapchaCallaniaRequest();

        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtForgotGetCapchaClickListener()
    {
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetCapchaCallaniaRequest();

        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    /// <summary>
    /// Either the username or the email is enough, and only both being empty is rejected. The local
    /// username hides the public field, so this flow leaves the field unchanged.
    /// </summary>
    public void BtForgotRequestClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        var username = inpForgotUsername.text.Trim();
        var email = inpForgotEmail.text.Trim();
        var capcha = inpForgotCapcha.text.Trim();

        if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(email))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_USERNAME_OR_EMAIL_EMPTY", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(capcha))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_VERIFICATION_CODE_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        // Cached only after both checks pass, so ShowUpdatePass later prefills the username that
        // was actually submitted.
        this.usernameCache = username;

        VKLayerController.Instance.ShowLoading();
        GameWebService.SendResetPassCallaniaRequest(username, email, dCapcha.Data.CaptchaId, capcha);
    }

    public void BtForgotDoneClickListener()
    {
        ShowUpdatePass();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    /// <summary>
    /// The username is not validated here. It comes prefilled from usernameCache and is sent as
    /// typed, even if empty.
    /// </summary>
    public void BtUpdatePassClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        var username = inpUpdatePassUsername.text.Trim();
        var password = inpUpdatePassPassword.text.Trim();
        var rePassword = inpUpdatePassRePassword.text.Trim();
        var verifyCode = inpUpdatePassVerifyCode.text.Trim();

        if (string.IsNullOrEmpty(password))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_PASSWORD_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(rePassword))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_REPASSWORD_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (!password.Equals(rePassword))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_REPASSWORD_WRONG", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(verifyCode))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_VERIFICATION_CODE_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        VKLayerController.Instance.ShowLoading();
        GameWebService.SendUpdatePassCallaniaRequest(username, verifyCode, password);
    }

    /// <summary>
    /// Replies with codes not listed here are ignored. In the captcha and update-password branches,
    /// a status other than OK or SERVER_EXCEPTION only hides the loading overlay.
    /// </summary>
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        var status = (VKWebServiceStatus)wstatus;

        if (code == "capchaCallania")
        {
            VKLayerController.Instance.HideLoading();
            if (status == VKWebServiceStatus.OK)
            {
                GetCapchaSuccess(baseData);
            }
            else if (status == VKWebServiceStatus.SERVER_EXCEPTION)
            {
                LPopup.OpenPopup("VERIFICATION_CODE", "50_PopupContents/VC_GET_FAIL");
            }
        }
        else if (code == "signUpCallania")
        {
            VKLayerController.Instance.HideLoading();
            // A failed sign-up fetches a new captcha so the user can retry. A successful one does
            // nothing further in this layer.
            if (status != VKWebServiceStatus.OK)
            {
                GameWebService.SendGetCapchaCallaniaRequest();
            }
        }
        else if (code == "resetPassCallania")
        {
            VKLayerController.Instance.HideLoading();
            // Any failed reset fetches a fresh captcha, but only SERVER_EXCEPTION also shows the
            // failure popup.
            if (status == VKWebServiceStatus.OK)
            {
                ShowForgotDone();
            }
            else if (status == VKWebServiceStatus.SERVER_EXCEPTION)
            {
                GameWebService.SendGetCapchaCallaniaRequest();
                LPopup.OpenPopup("FORGOT_PASS", "50_PopupContents/VC_SEND_FAIL");
            }
            else
            {
                GameWebService.SendGetCapchaCallaniaRequest();
            }
        }
        else if (code == "updatePassCallania")
        {
            VKLayerController.Instance.HideLoading();
            if (status == VKWebServiceStatus.OK)
            {
                // On success the flow returns to the sign-in panel, and the popup confirms the
                // change.
                ShowSignin();
                LPopup.OpenPopup("CHANGE_PASSWORD", "50_PopupContents/CP_SUCCESS");
            }
            else if (status == VKWebServiceStatus.SERVER_EXCEPTION)
            {
                LPopup.OpenPopup("CHANGE_PASSWORD", "50_PopupContents/CP_FAIL");
            }
        }
    }

    /// <summary>
    /// The saved password is stored Base64-encoded and decoded here, and an empty or null value
    /// leaves the field blank. Init always ends on the sign-in panel.
    /// </summary>
    public void Init()
    {
        var setting = DatabaseManager._setting;

        var passwordDefault = !string.IsNullOrEmpty(setting.password) ? VKCommon.Base64Decode(setting.password) : "";
        goSavePassTick.SetActive(setting.savePasswordOn);
        inpSigninUsername.text = setting.username;
        inpSigninPassword.text = passwordDefault;

        ShowSignin();
    }

    public void SetSDKType(GTVIDSDKType sdkType)
    {
        this.sdkType = sdkType;

        // Only LINK forces the sign-in panel. Other types keep whichever panel is currently open.
        if (sdkType == GTVIDSDKType.LINK)
        {
            this.ShowSignin();
        }
    }

    public void ShowSignin()
    {
        ClearUI();
        goSignin.SetActive(true);
    }

    public void ShowSignup()
    {
        ClearUI();
        goSignup.SetActive(true);
        // Fetching a captcha on open shows the loading overlay, and the captcha reply branch hides
        // it.
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetCapchaCallaniaRequest();
    }

    public void ShowForgot()
    {
        ClearUI();

        // The forgot fields are emptied on every open. The sign-up fields are not cleared in
        // ShowSignup.
        inpForgotUsername.text = "";
        inpForgotEmail.text = "";
        inpForgotCapcha.text = "";

        goForgotPass.SetActive(true);
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetCapchaCallaniaRequest();
    }

    public void ShowForgotDone()
    {
        ClearUI();
        goForgotPassDone.SetActive(true);
    }

    public void ShowUpdatePass()
    {
        ClearUI();

        inpUpdatePassUsername.text = usernameCache;
        inpUpdatePassPassword.text = "";
        inpUpdatePassRePassword.text = "";
        inpUpdatePassVerifyCode.text = "";

        goUpdatePass.SetActive(true);
    }

    public void ClearUI()
    {
        goSignin.SetActive(false);
        goSignup.SetActive(false);
        goForgotPass.SetActive(false);
        goForgotPassDone.SetActive(false);
        goUpdatePass.SetActive(false);
    }

    /// <summary>
    /// Parses baseData rather than the data argument. A reply missing its object, id or image shows
    /// the failure popup, and dCapcha keeps the invalid reply.
    /// </summary>
    public void GetCapchaSuccess(string data)
    {
        dCapcha = JsonMapper.ToObject<DCallaniaCapcha>(data);

        if (dCapcha == null || dCapcha.Data == null || string.IsNullOrEmpty(dCapcha.Data.CaptchaId) || string.IsNullOrEmpty(dCapcha.Data.Image))
        {
            LPopup.OpenPopup("VERIFICATION_CODE", "50_PopupContents/VC_GET_FAIL");
            return;
        }

        // The image target is the sign-up captcha when that panel is active and the forgot captcha
        // otherwise. Loading runs as a coroutine on this layer, which is why HideLayer stops all
        // coroutines.
        StartCoroutine(VKCommon.LoadImageFromBase64(goSignup.activeSelf ? imgSignupCapcha : imgForgotCapcha, dCapcha.Data.Image));
    }
}
