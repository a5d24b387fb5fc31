/*
 * Settings tab of the user info screen. Init copies stored settings into the checkmark objects and
 * writes the account and version labels. Each toggle handler flips a setting through
 * DatabaseManager, then reads the stored value back to set its checkmark. Other buttons open
 * layers, links or confirmation popups for account, gift code, language, support, review and
 * payment actions. Close hides the tab.
 */
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class TabLUserInfoSetting : MonoBehaviour
{
    [Space(20)]
    [Header("===========================================================")]
    public GameObject goSoundCheck;
    public GameObject goMusicCheck;
    public GameObject goEffectCheck;
    public GameObject goOpenHiddenChessCheck;

    [Space(20)]
    public GameObject goBtGiftCode;
    public GameObject goBtNews;

    [Space(20)]
    public GameObject goIgnoreCheck;

    [Space(20)]
    public TMPro.TMP_Text txtAccount;
    public TMPro.TMP_Text txtVersion;

    public void Init()
    {
        ClearUI();

        goSoundCheck.SetActive(DatabaseManager._setting.soundOn);
        goMusicCheck.SetActive(DatabaseManager._setting.musicOn);
        // The effect and hidden chess settings are stored as off flags, so their checkmarks show
        // the inverse value.
        goEffectCheck.SetActive(!DatabaseManager._setting.effectAttackOff);
        goOpenHiddenChessCheck.SetActive(!DatabaseManager._setting.openHiddenChessOff);
        goIgnoreCheck.SetActive(DatabaseManager.Instance.IsIgnoreInvite());

        OnChangeLanguage();

        goBtGiftCode.SetActive(true);
        goBtNews.SetActive(false);

        // The tab becomes visible only after all checkmarks and labels are set.
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds the account label as a provider prefix, then " - ID: " and the user id. For example,
    /// a guest with id 123 gets the translated GUEST text followed by " - ID: 123". A sign-in type
    /// not listed keeps only the ID part. This method is also the callback given to the language
    /// layer, so the label and version text are rebuilt after a language change.
    /// </summary>
    public void OnChangeLanguage()
    {
        Debug.LogWarning("OnChangeLanguage");
        string typeAccount = " - ID: " + DatabaseManager._user.userid;
        switch (DatabaseManager._signinType)
        {
            case SigninType.GUEST:
                typeAccount = VKLanguage.GetI2LanguageTranslation("GUEST") + typeAccount;
                break;

            case SigninType.FACEBOOK:
                typeAccount = "Facebook" + typeAccount;
                break;

            case SigninType.FACEBOOKINSTANT:
                typeAccount = "Facebook Instant" + typeAccount;
                break;

            case SigninType.APPLEID:
                typeAccount = "Apple" + typeAccount;
                break;
            case SigninType.GAMETV:
                typeAccount = "GameTV" + typeAccount;
                break;
            case SigninType.TUONGKY:
                typeAccount = "Tượng Kỳ" + typeAccount;
                break;
        }
        txtAccount.text = typeAccount;
        txtVersion.text = VKGameConfig.Instance.VersionGame();
    }

    public void ClearUI()
    {

    }

    public void Close()
    {
        ClearUI();
        this.gameObject.SetActive(false);
    }

    // Button Click Listener.
    public void BtSoundClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // The stored value is read again after the update, so the checkmark follows what
        // DatabaseManager holds.
        DatabaseManager.Instance.UpdateSoundOn(!DatabaseManager._setting.soundOn);
        goSoundCheck.SetActive(DatabaseManager._setting.soundOn);
    }

    public void BtMusicClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        DatabaseManager.Instance.UpdateMusicOn(!DatabaseManager._setting.musicOn);
        goMusicCheck.SetActive(DatabaseManager._setting.musicOn);
        // Music playback follows the new setting at once, not only on the next start.
        if (DatabaseManager._setting.musicOn)
        {
            VKAudioController.Instance.StartMusic();
        }
        else
        {
            VKAudioController.Instance.StopMusic();
        }
    }

    public void BtEffectAttackClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        DatabaseManager.Instance.UpdateEffectAttackOff(!DatabaseManager._setting.effectAttackOff);
        goEffectCheck.SetActive(!DatabaseManager._setting.effectAttackOff);
    }

    public void BtOpenHiddenChessClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        DatabaseManager.Instance.UpdateOpenHiddenChessOff(!DatabaseManager._setting.openHiddenChessOff);
        goOpenHiddenChessCheck.SetActive(!DatabaseManager._setting.openHiddenChessOff);
    }

    public void BtLinkAccountClickListener()
    {
        VKLayerController.Instance.ShowLayer("LAccountLink");
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtInfoAccountClickListener()
    {
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetUserInfoRequest();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtUpdateAccountClickListener()
    {
        VKLayerController.Instance.ShowLayer("LAccountEdit");
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtSignOutAccountClickListener()
    {
        // The game returns to login only if the user confirms in the popup; declining leaves
        // everything as it is.
        LPopup.OpenPopup("SIGNOUT", "50_PopupContents/SO_CONFIRM", "SIGNOUT", "NO", (bool isOk) =>
        {
            if (isOk)
            {
                ThisGameManager.GotoLogin();
            }
        });
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtGiftcodeClickListener()
    {
        VKLayerController.Instance.ShowLayer("LGiftcode");
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtLanguageClickListener()
    {
        ((LLanguage)VKLayerController.Instance.ShowLayer("LLanguage")).Init(OnChangeLanguage);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtNewsClickListener()
    {
        VKCommon.OpenLink(DatabaseManager._gameConfig.linkNews);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtNapTheClickListener()
    {
        // Opens the purchase link first, then asks the menu bar to run its purchase check with the
        // given value.
        ThisGameManager.OpenLinkPurchase();

        MenuBarController.Instance.CallaniaPurchaseCheck(50);

        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtFanpageClickListener()
    {
        VKCommon.OpenLink(DatabaseManager._gameConfig.linkFanpage);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtSuportClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKCommon.OpenLink(DatabaseManager._gameConfig.linkSupport);
    }

    public void BtWiteReviewClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Rating prompts are set to ignored and the click is tracked before the Android store link
        // opens.
        VKRateAppController.Instance.IgnoreRate();
        VKAnalytics.TrackFirst("first_rate_ok_click");
        VKCommon.OpenLink(DatabaseManager._gameConfig.linkStoreAndroid);
    }

    public void BtIgnoreInviteClickListener()
    {
        // The checkmark's current visibility is the source for this toggle, not the stored value.
        // Both the stored flag and the checkmark get its inverse, so they stay matched because
        // Init set the checkmark from IsIgnoreInvite.
        DatabaseManager.Instance.UpdateIgnoreInvite(!goIgnoreCheck.activeSelf);
        goIgnoreCheck.SetActive(!goIgnoreCheck.activeSelf);
    }
}
