/*
 * Popup that collects username and password for signing in or signing up, or for linking an
 * account when the caller sets a non-SIGNIN type. It shows one of two panels, sign-in or sign-up,
 * and fills the sign-in fields from saved settings when shown. Each OK handler trims and validates
 * input, copies it into the public username and password fields and sends a web request; LSignin
 * reads those fields in LoginSuccess to save them and then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using VKSdk.Notify;

public class LSigninPopup : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public GameObject goSignin;
    public GameObject goSignup;
    [Space(20)]
    public InputField inpSigninUsername;
    public InputField inpSigninPassword;
    public GameObject goSavePassTick;
    [Space(20)]
    public InputField inpSignupUsername;
    public InputField inpSignupPassword;
    public InputField inpSignupRePassword;

    string udid;
    /// <summary>
    /// Set by the caller through SetSDKType; SIGNIN sends plain sign-in and sign-up requests, any
    /// other value sends link requests.
    /// </summary>
    TuongKySDKType sdkType;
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
    }

    #region BUTTON CLICK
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

    /// <summary>
    /// Only the first failed check shows a notice; the loading overlay is shown only once the
    /// request is about to be sent.
    /// </summary>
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
        switch (sdkType)
        {
            case TuongKySDKType.SIGNIN:
                GameWebService.SendSigninRequest(username, password);
                break;
            default:
                // Any non-SIGNIN type sends a link request; the flag is true only for LINK.
                GameWebService.SendLinkTuongKyRequest((sdkType == TuongKySDKType.LINK), username, password);
                break;
        }
    }

    public void BtSigninSavePassClickListener()
    {
        SSetting setting = DatabaseManager._setting;
        // Toggles the flag that WaitToInit checks before any saved-password auto sign-in, and
        // persists it at once.
        setting.savePasswordOn = !setting.savePasswordOn;
        goSavePassTick.SetActive(setting.savePasswordOn);
        DatabaseManager.Instance.SaveLocalData();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtSigninForgotPassClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKCommon.OpenLink(DatabaseManager._gameConfig.linkSupport);
    }

    public void BtSignupOkClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        username = inpSignupUsername.text.Trim();
        password = inpSignupPassword.text.Trim();
        string repassword = inpSignupRePassword.text.Trim();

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

        if (string.IsNullOrEmpty(repassword))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_REPASSWORD_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        // Compared after trimming, so the two entries only need to match once leading and trailing
        // spaces are removed.
        if (!password.Equals(repassword))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SU_REPASSWORD_WRONG", VKNotifyController.TypeNotify.Error);
            return;
        }

        VKLayerController.Instance.ShowLoading();
        switch (sdkType)
        {
            case TuongKySDKType.SIGNIN:
                GameWebService.SendSignupRequest(username, password, repassword);
                break;
            default:
                // Link sign-up uses the three-string overload, unlike sign-in, which passes the
                // LINK flag.
                GameWebService.SendLinkTuongKyRequest(username, password, repassword);
                break;
        }
    }
    #endregion

    #region METHOD
    public void Init()
    {
        SSetting setting = DatabaseManager._setting;
        string password = !string.IsNullOrEmpty(setting.password) ? VKCommon.Base64Decode(setting.password) : "";
        goSavePassTick.SetActive(setting.savePasswordOn);
        udid = VKCommon.DeviceUniqueIdentifier();
        // When the saved username or password equals this device's identifier, both fields are
        // left blank instead of prefilled.
        if (!string.IsNullOrEmpty(udid) && (udid.Equals(setting.username) || udid.Equals(password)))
        {
            inpSigninUsername.text = "";
            inpSigninPassword.text = "";
        }
        else
        {
            inpSigninUsername.text = setting.username;
            inpSigninPassword.text = password;
        }

        // Ends on the sign-in panel, so SetSDKType must be called after Init for its LINK switch
        // to the sign-up panel to stick.
        ShowSignin();
    }

    public void SetSDKType(TuongKySDKType sdkType)
    {
        this.sdkType = sdkType;
        if (sdkType == TuongKySDKType.LINK) ShowSignup();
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
    }

    /// <summary>
    /// Hides both panels so ShowSignin and ShowSignup each leave exactly one panel visible.
    /// </summary>
    public void ClearUI()
    {
        goSignin.SetActive(false);
        goSignup.SetActive(false);
    }
    #endregion

}
