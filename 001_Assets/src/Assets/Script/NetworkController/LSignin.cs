/*
 * Drives the main sign-in screen: it picks which login buttons show, tries an automatic sign-in
 * from saved settings when shown, sends guest, account, Facebook and Callania sign-in requests,
 * and turns web service replies into a logged-in session. ShowLayer registers OnWebServiceResponse
 * and OnFacebookResult and HideLayer removes them, so replies reach this class only while it is
 * shown. Successful replies for every handled code except signInGapo go to LoginSuccess, which
 * saves credentials, closes the open popup, stores the parsed user, sets the access token and
 * opens the main menu. The isAutoSignin flag links WaitToInit to the reply handlers so the splash
 * is hidden on both failure and success.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using LitJson;
public class LSignin : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public GameObject goBtLoginAppleID;
    public GameObject goBtLoginTuongKy, goBtLoginAppleIDNew, goBtLoginFacebook, goBtLoginFacebookNew, goBtPlayNow, goBtPlayNowNew;
    public GameObject goOr, goBt, goBtNew;
    [Space(20)]
    public Text txtVersion;
    /// <summary>
    /// Device identifier, read again on each guest sign-in, whether from the button or from auto
    /// sign-in.
    /// </summary>
    string udid;
    /// <summary>
    /// Kept so LoginSuccess can save the credentials typed into this popup and close it; it stays
    /// null when the login came from saved settings.
    /// </summary>
    LSigninPopup lSigninPopup;
    LSigninPopupCallania lSigninPopupCallania;
    public override void StartLayer()
    {
        base.StartLayer();
        // goBt and goBtNew are mutually exclusive; the config flag picks which of the two button
        // groups is visible.
        goBt.SetActive(DatabaseManager._gameConfig.allowSigninUI);
        goBtNew.SetActive(!DatabaseManager._gameConfig.allowSigninUI);
        // Facebook and Apple ID buttons start hidden in both groups; only the TuongKy button is
        // forced on here.
        goBtLoginFacebook.SetActive(false);
        goBtLoginFacebookNew.SetActive(false);
        goBtLoginTuongKy.SetActive(true);
        goBtLoginAppleID.SetActive(false);
        goBtLoginAppleIDNew.SetActive(false);
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        MenuBarController.Instance.HideMenu();
        // These subscriptions are undone in HideLayer; the Facebook one is a C# event, so a second
        // ShowLayer without HideLayer would make OnFacebookResult run twice per result.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKFacebookManager.Instance.OnFacebookResult += OnFacebookResult;
        ThisGameManager.PlayMusicBackground();
        // Init starts WaitToInit, so auto sign-in is tried every time the layer is shown.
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
        // Stops WaitToInit, including the Facebook polling loop, so no sign-in request is sent
        // after the layer is hidden.
        this.StopAllCoroutines();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        VKFacebookManager.Instance.OnFacebookResult -= OnFacebookResult;
    }

    public void BtPlayNowClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        udid = VKCommon.DeviceUniqueIdentifier();
        // Without a usable device id there is nothing to identify the guest account, so the
        // request is not sent.
        if (string.IsNullOrEmpty(udid) || udid.Equals("n/a"))
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/SYS_PLAYNOW_NOTSUPPORT", true);
            return;
        }

        VKLayerController.Instance.ShowLoading();
        // The reply arrives in OnWebServiceResponse under the code "playNow".
        GameWebService.SendPlayNowRequest(udid);
    }

    public void BtSigninClickListener()
    {
        lSigninPopup = (LSigninPopup)VKLayerController.Instance.ShowLayer("LSigninPopup");
        // SIGNIN makes the popup send plain sign-in and sign-up requests rather than account-link
        // requests.
        lSigninPopup.SetSDKType(TuongKySDKType.SIGNIN);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtSigninCALLANIAClickListener()
    {
        lSigninPopupCallania = (LSigninPopupCallania)VKLayerController.Instance.ShowLayer("LSigninPopupCallania");
        lSigninPopupCallania.SetSDKType(GTVIDSDKType.SIGNIN);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtSigninFacebookClickListener()
    {
        // With a live session and token the Facebook login step is skipped and the token goes
        // straight to the server.
        if (VKFacebookManager.Instance.IsLoggedIn() &&
            !string.IsNullOrEmpty(VKFacebookManager.Instance.accessToken))
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendSigninFacebookRequest(VKFacebookManager.Instance.accessToken);
        }
        else
        {
            // Once a Login result succeeds, OnFacebookResult, subscribed in ShowLayer, sends the
            // token.
            VKFacebookManager.Instance.FBlogin();
        }
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtSigninAppleIDClickListener()
    {
        // Apple ID sign-in is not offered here; the button only shows a not-supported notice.
        LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/SYS_APPLEID_NOTSUPPORT", true);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        // Any failed reply ends a pending auto sign-in and hides the splash, whatever the code, so
        // the user falls back to the manual sign-in screen.
        if ((VKWebServiceStatus)wstatus != VKWebServiceStatus.OK && isAutoSignin)
        {
            isAutoSignin = false;
            SceneMainMenu.Instance.HideSplash();
        }
        // Each case hides the loading overlay first; on OK it calls LoginSuccess with the matching
        // type, on SERVER_EXCEPTION it shows a failure popup, and other non-OK statuses show
        // nothing further.
        switch (code)
        {
            case "playNow":
                VKLayerController.Instance.HideLoading();
                if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.OK)
                {
                    LoginSuccess(data, SigninType.GUEST);
                }
                else if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    LPopup.OpenPopup("PLAYNOW", "50_PopupContents/SI_PLAYNOW_FAIL", true);
                }
                break;
            case "signIn":
                VKLayerController.Instance.HideLoading();
                if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.OK)
                {
                    LoginSuccess(data, SigninType.TUONGKY);
                }
                else if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    LPopup.OpenPopup("SIGNIN", "50_PopupContents/SI_FAIL", true);
                }
                break;
            case "signInFacebook":
                VKLayerController.Instance.HideLoading();
                if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.OK)
                {
                    LoginSuccess(data, SigninType.FACEBOOK);
                }
                else if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    LPopup.OpenPopup("SIGNIN", "50_PopupContents/SI_FAIL", true);
                }
                break;
            case "signInFacebookInstant":
                VKLayerController.Instance.HideLoading();
                if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.OK)
                {
                    LoginSuccess(data, SigninType.FACEBOOKINSTANT);
                }
                else if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    LPopup.OpenPopup("SIGNIN", "50_PopupContents/SI_FAIL", true);
                }
                break;
            case "signInApple":
                VKLayerController.Instance.HideLoading();
                if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.OK)
                {
                    LoginSuccess(data, SigninType.APPLEID);
                }
                else if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    LPopup.OpenPopup("SIGNIN", "50_PopupContents/SI_FAIL", true);
                }
                break;
            case "signUp":
                VKLayerController.Instance.HideLoading();
                if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.OK)
                {
                    // Signing up logs the new user in as a TuongKy account, so LoginSuccess saves
                    // the credentials held by the open LSigninPopup.
                    LoginSuccess(data, SigninType.TUONGKY);
                    // Tracked after LoginSuccess, so DatabaseManager._signinType is read after
                    // SetUserInfo has run.
                    VKAnalytics.TrackSignUp(DatabaseManager._signinType.ToString());
                    VKAnalytics.TrackFirst("first_signup_tuongky");
                    LPopup.OpenPopup("SIGNUP", "50_PopupContents/SU_SUCCESS", true);
                }
                else if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    LPopup.OpenPopup("SIGNUP", "50_PopupContents/SU_FAIL", true);
                }
                break;
            case "signInCallania":
                VKLayerController.Instance.HideLoading();
                if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.OK)
                {
                    LoginSuccess(data, SigninType.GAMETV);
                }
                else if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    LPopup.OpenPopup("SIGNIN", "50_PopupContents/SI_FAIL", true);
                }
                break;
            case "signUpCallania":
                VKLayerController.Instance.HideLoading();
                if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.OK)
                {
                    // Unlike signUp, tracking happens before LoginSuccess, so _signinType is read
                    // before SetUserInfo runs.
                    VKAnalytics.TrackSignUp(DatabaseManager._signinType.ToString());
                    VKAnalytics.TrackFirst("first_signup_callania");
                    LoginSuccess(data, SigninType.GAMETV);
                    LPopup.OpenPopup("SIGNUP", "50_PopupContents/SU_SUCCESS", true);
                }
                else if ((VKWebServiceStatus)wstatus == VKWebServiceStatus.SERVER_EXCEPTION)
                {
                    LPopup.OpenPopup("SIGNUP", "50_PopupContents/SU_FAIL", true);
                }
                break;
            case "signInGapo":
                // Only the loading overlay is cleared; no session is created for this code.
                VKLayerController.Instance.HideLoading();
                break;
        }
    }
    /// <summary>
    /// True only while a request started by WaitToInit from saved settings is pending; cleared by
    /// the first failed reply or by LoginSuccess.
    /// </summary>
    bool isAutoSignin = false;
    public void OnFacebookResult(VKFacebookManager.FacebookAction action, bool success)
    {
        switch (action)
        {
            // Only the Login action is handled; results of other actions are ignored.
            case VKFacebookManager.FacebookAction.Login:
                if (success && !string.IsNullOrEmpty(VKFacebookManager.Instance.accessToken))
                {
                    VKLayerController.Instance.ShowLoading();
                    GameWebService.SendSigninFacebookRequest(VKFacebookManager.Instance.accessToken);
                }
                else
                {
                    LPopup.OpenPopup("SIGNIN", "50_PopupContents/SI_FAIL_OTHER", true);
                }
                break;

        }
    }


    public void Init()
    {
        txtVersion.text = VKGameConfig.Instance.GetVersionGame();
        StartCoroutine(WaitToInit());
    }

    /// <summary>
    /// Reads the saved setting and, based on the last sign-in type, replays that login without user
    /// input or hides the splash so the buttons can be used.
    /// </summary>
    IEnumerator WaitToInit()
    {
        SSetting setting = DatabaseManager._setting;
        // The password is stored Base64-encoded; an empty stored value decodes to an empty string.
        string password = !string.IsNullOrEmpty(setting.password) ? VKCommon.Base64Decode(setting.password) : "";
        isAutoSignin = false;
        // A stored -2 is handled as type 1 and is written back onto the setting before the checks
        // below.
        if (setting.signinType == -2) setting.signinType = 1;
        // Zero or negative means no remembered login, so the else branch only hides the splash.
        if (setting.signinType > 0)//Auto login
        {
            SigninType signinType = SigninType.GAMETV;
            try
            {
                signinType = (SigninType)setting.signinType;
            }
            catch { }
            switch (signinType)
            {
                // These two types stop the coroutine here without sending a request or hiding the
                // splash.
                case SigninType.GAPO:
                    yield break;
                case SigninType.FACEBOOKINSTANT:
                    yield break;
                case SigninType.GUEST:
                    isAutoSignin = true;
                    udid = VKCommon.DeviceUniqueIdentifier();
                    VKLayerController.Instance.ShowLoading();
                    GameWebService.SendPlayNowRequest(udid);

                    break;
                case SigninType.TUONGKY:
                    // Auto sign-in needs the save-password option on and both saved fields
                    // present; otherwise the user is left to sign in by hand.
                    if (setting.savePasswordOn &&
                      !string.IsNullOrEmpty(setting.username) &&
                      !string.IsNullOrEmpty(password))
                    {
                        isAutoSignin = true;
                        VKLayerController.Instance.ShowLoading();
                        GameWebService.SendSigninRequest(setting.username, password);
                    }
                    else
                    {
                        SceneMainMenu.Instance.HideSplash();
                    }
                    break;
                case SigninType.GAMETV:
                    if (setting.savePasswordOn &&
                      !string.IsNullOrEmpty(setting.username) &&
                      !string.IsNullOrEmpty(password))
                    {
                        isAutoSignin = true;
                        VKLayerController.Instance.ShowLoading();
                        GameWebService.SendSigninCallaniaRequest(setting.username, password);
                    }
                    else
                    {
                        SceneMainMenu.Instance.HideSplash();
                    }
                    break;
                case SigninType.FACEBOOK:
                    // Waits up to 20 seconds of frame time for the Facebook SDK to initialise; at
                    // 60 fps that is about 1200 frames, one check per frame.
                    float timeout = 20f;
                    while (timeout > 0)
                    {
                        timeout -= Time.deltaTime;

                        if (VKFacebookManager.Instance.IsInitialized())
                        {
                            // -10 marks that the SDK was reached, so the check after the loop
                            // (below 0 and above -9) does not hide the splash a second time.
                            timeout = -10;
                            if (!string.IsNullOrEmpty(VKFacebookManager.Instance.accessToken))
                            {
                                isAutoSignin = true;
                                VKLayerController.Instance.ShowLoading();
                                GameWebService.SendSigninFacebookRequest(VKFacebookManager.Instance.accessToken);
                            }
                            else
                            {
                                SceneMainMenu.Instance.HideSplash();
                            }
                            break;
                        }
                        yield return null;
                    }
                    // Reached after a timeout, when timeout has dropped just below zero, e.g. 0.01
                    // - 0.0167 = -0.0067, so the splash is hidden.
                    if (timeout < 0 && timeout > -9) SceneMainMenu.Instance.HideSplash();
                    break;
                case SigninType.APPLEID:
                    SceneMainMenu.Instance.HideSplash();
                    break;
            }
        }
        else
        {
            SceneMainMenu.Instance.HideSplash();
        }
    }

    /// <summary>
    /// Turns a successful sign-in reply into a session: analytics, saved credentials, closing
    /// popups, user data, ads and the main menu, in that order.
    /// </summary>
    public void LoginSuccess(string data, SigninType signinType)
    {
        VKAnalytics.TrackFirst("first_signin");
        switch (signinType)
        {
            case SigninType.TUONGKY:
                VKAnalytics.TrackFirst("first_signin_tuongky");
                // Credentials are saved only when the popup was used this session; an auto sign-in
                // keeps what is already stored.
                if (lSigninPopup != null)
                {
                    DatabaseManager.Instance.SavePassword(lSigninPopup.username, lSigninPopup.password, signinType);
                    lSigninPopup.Close();
                    lSigninPopup = null;
                }
                break;
            case SigninType.GAPO:
                VKAnalytics.TrackFirst("first_signin_gapo");
                // Logins without a typed password store the type with empty username and password,
                // which WaitToInit later uses to choose the auto sign-in path.
                DatabaseManager.Instance.SavePassword("", "", signinType);
                break;
            case SigninType.GUEST:
                VKAnalytics.TrackFirst("first_signin_playnow");
                DatabaseManager.Instance.SavePassword("", "", signinType);
                break;
            case SigninType.GAMETV:
                VKAnalytics.TrackFirst("first_signin_callania");
                if (lSigninPopupCallania != null)
                {
                    DatabaseManager.Instance.SavePassword(lSigninPopupCallania.username, lSigninPopupCallania.password, signinType);
                    lSigninPopupCallania.Close();
                    lSigninPopupCallania = null;
                }
                break;
            case SigninType.FACEBOOK:
                VKAnalytics.TrackFirst("first_signin_facebook");
                DatabaseManager.Instance.SavePassword("", "", signinType);
                break;
            case SigninType.APPLEID:
                VKAnalytics.TrackFirst("first_signin_appleid");
                DatabaseManager.Instance.SavePassword("", "", signinType);
                break;
        }
        // Hides the splash with a 1f argument, only when this login came from WaitToInit.
        if (isAutoSignin)
        {
            isAutoSignin = false;
            SceneMainMenu.Instance.HideSplash(1f);
        }
        Close();
        // data is the reply JSON mapped directly onto DUserInfo fields.
        DUserInfo userInfo = JsonMapper.ToObject<DUserInfo>(data);
        DatabaseManager.Instance.SetUserInfo(userInfo, signinType);
        // Interstitial ads are skipped when ads are off in config or the user has purchased or is
        // VIP.
        VKAdsManager.Instance.SetIgnoreIntersAds(!DatabaseManager._gameConfig.isAds || userInfo.IsPurchased() || userInfo.IsVip());
        // The access token from the reply is handed to the web service controller.
        VKWebServiceController.Instance.SetToken(userInfo.access_token);
        MenuBarController.Instance.OpenTabMainMenu();
        // Opens the rename layer on top of the main menu when AllowRename approves the current
        // display name.
        if (ThisGameManager.AllowRename(userInfo.display_name))
        {
            VKLayerController.Instance.ShowLayer("LUpdateName");
        }
        ThisGameManager.Instance.StartWaitGoMainMenu();
        VKAnalytics.TrackSignIn(DatabaseManager._signinType.ToString());
        VKAdsManager.Instance.ShowAdBanner();
    }

}
