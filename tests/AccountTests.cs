using System.Linq;
using UnityEngine;
using VKSdk.Notify;
using VKSdk.UI;
using Xunit;

/// <summary>Sign-in, sign-up, sign-out and the account screens, from the program's start signed in as a guest,
/// through the handlers a click calls.</summary>
public class AccountTests : GameTest
{
    readonly TestServer server = new TestServer();

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    static bool Exists<T>() where T : VKLayer { return VKLayerController.Instance.IsLayerExisted<T>(); }
    static string Notify { get { return VKNotifyController.Instance.txtNotify.text; } }
    static bool RunToMainMenu(int frames = 300) { return PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LMainMenu"), frames); }
    static LPopup RunToPopup() { PlayerLoop.RunUntil(() => Exists<LPopup>(), 300); return Layer<LPopup>(); }

    int Requests(string api) { lock (server.server.requests) return server.server.requests.Count(r => r.path == "/api/" + api); }
    string LastBody(string api) { lock (server.server.requests) return server.server.requests.Last(r => r.path == "/api/" + api).body; }

    static LSignin SignOut()
    {
        SettingsTab().BtSignOutAccountClickListener();
        Layer<LPopup>().BtOkClickListener();
        PlayerLoop.RunFrames(60);
        return Layer<LSignin>();
    }

    [Fact]
    public void SignInWithAnAccountRefusesAnEmptyFieldAndAWrongPasswordThenSignsInAgainAtTheNextStart()
    {
        StartSignedIn(server);
        SignOut().BtSigninClickListener();
        LSigninPopup popup = Layer<LSigninPopup>();
        popup.inpSigninUsername.text = "kythu1001";
        popup.BtSigninOkClickListener();
        Assert.Equal("50_PopupContents/SU_PASSWORD_MISSING", Notify);
        Assert.Equal(0, Requests("signIn"));

        string answer = server.Read("api/signIn.json");
        server.Write("api/signIn.json", "{ \"status\": 1, \"message\": \"Sai mật khẩu\" }");
        popup.inpSigninPassword.text = "matkhausai";
        popup.BtSigninOkClickListener();
        Assert.Equal("50_PopupContents/SI_FAIL", RunToPopup().txtContent.text);
        Assert.True(Exists<LSigninPopup>());

        Layer<LPopup>().BtOkClickListener();
        server.Write("api/signIn.json", answer);
        popup.inpSigninPassword.text = "matkhau1";
        popup.BtSigninOkClickListener();
        Assert.True(RunToMainMenu());
        Assert.Equal(SigninType.TUONGKY, DatabaseManager._signinType);

        PlayerLoop.Reset();
        Program.LoadFirstScene(server.url);
        Assert.True(RunToMainMenu(3000));
        Assert.Equal(3, Requests("signIn"));
        Assert.StartsWith("username=kythu1001&password=matkhau1&", LastBody("signIn"));
        Assert.Equal(SigninType.TUONGKY, DatabaseManager._signinType);
    }

    [Fact]
    public void SignUpRefusesADifferentRepeatedPasswordThenMakesTheAccountWhoseNewPlayerChoosesANameThenADefaultBoard()
    {
        StartSignedIn(server);
        SignOut().BtSigninClickListener();
        LSigninPopup popup = Layer<LSigninPopup>();
        popup.BtSignupClickListener();
        popup.inpSignupUsername.text = "kythu1002";
        popup.inpSignupPassword.text = "matkhau2";
        popup.inpSignupRePassword.text = "matkhau3";
        popup.BtSignupOkClickListener();
        Assert.Equal("50_PopupContents/SU_REPASSWORD_WRONG", Notify);
        Assert.Equal(0, Requests("signUp"));

        popup.inpSignupRePassword.text = "matkhau2";
        popup.BtSignupOkClickListener();
        Assert.Equal("50_PopupContents/SU_SUCCESS", RunToPopup().txtContent.text);
        Assert.StartsWith("username=kythu1002&password=matkhau2&r_password=matkhau2&", LastBody("signUp"));
        Assert.True(VKLayerController.Instance.IsLayerExisted("LMainMenu"));
        Assert.False(Exists<LSigninPopup>());
        Assert.Equal("1002", DatabaseManager._user.userid);
        Assert.Equal(SigninType.TUONGKY, DatabaseManager._signinType);
        Assert.Equal("kythu1002", DatabaseManager._setting.username);

        // A new player's name is chosen first, then one of the bag's default boards, as none is in use.
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => DatabaseManager.Instance.GetBagItem(ProductType.BOARD, "board_default_1") != null, 300));
        Assert.Equal("", DatabaseManager.Instance.GetBoardUsing());
        LUpdateName rename = Layer<LUpdateName>();
        rename.inpDisplayname.text = "KyThuMoi";
        rename.BtChangeClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Exists<LBoardDefault>(), 300));
        Layer<LBoardDefault>().uiItems.Single(i => i.gameObject.activeSelf && i.dItem.img_id == "board_default_1").BtItemClickListener();
        Assert.False(Exists<LBoardDefault>());
        Assert.Equal("board_default_1", DatabaseManager.Instance.GetBoardUsing());
        Assert.Equal("1", DatabaseManager.Instance.GetBagItem(ProductType.BOARD, "board_default_1").active);
    }

    [Fact]
    public void SignOutEndsOnTheSigninScreenAndStaysThere()
    {
        StartSignedIn(server);
        int playNow = Requests("playNow");
        SignOut();
        PlayerLoop.RunFrames(300);
        Assert.True(VKLayerController.Instance.IsCurrentLayer("LSignin"));
        Assert.Equal(playNow, Requests("playNow"));
        Assert.Equal(SigninType.NONE, DatabaseManager._signinType);
    }

    [Fact]
    public void SignInWithGameTVFromTheSigninScreenReachesTheMainMenu()
    {
        StartSignedIn(server);
        SignOut().BtSigninCALLANIAClickListener();
        LSigninPopupCallania popup = Layer<LSigninPopupCallania>();
        popup.inpSigninUsername.text = "gtv1003";
        popup.inpSigninPassword.text = "matkhau3";
        popup.BtSigninOkClickListener();
        Assert.True(RunToMainMenu());
        Assert.StartsWith("username=gtv1003&password=matkhau3&", LastBody("signInCallania"));
        Assert.Equal(SigninType.GAMETV, DatabaseManager._signinType);
        Assert.Equal("1003", DatabaseManager._user.userid);
    }

    [Fact]
    public void ForgottenGameTVPasswordIsResetWithTheCaptchaThenTheVerifyCode()
    {
        StartSignedIn(server);
        SignOut().BtSigninCALLANIAClickListener();
        LSigninPopupCallania popup = Layer<LSigninPopupCallania>();
        popup.BtSigninForgotPassClickListener();
        PlayerLoop.RunUntil(() => Requests("capchaCallania") == 1, 300);
        PlayerLoop.RunFrames(5);
        popup.inpForgotUsername.text = "gtv1003";
        popup.inpForgotCapcha.text = "x7k2";
        popup.BtForgotRequestClickListener();
        Assert.True(PlayerLoop.RunUntil(() => popup.goForgotPassDone.activeSelf, 300));
        Assert.Equal("Username=gtv1003&Email=&captcha_id=captcha-0001&captcha_value=x7k2", LastBody("resetPassCallania"));

        popup.BtForgotDoneClickListener();
        popup.inpUpdatePassPassword.text = popup.inpUpdatePassRePassword.text = "matkhaumoi";
        popup.inpUpdatePassVerifyCode.text = "123456";
        popup.BtUpdatePassClickListener();
        Assert.Equal("50_PopupContents/CP_SUCCESS", RunToPopup().txtContent.text);
        Assert.Equal("Username=gtv1003&Code=123456&NewPassword=matkhaumoi", LastBody("updatePassCallania"));
        Assert.True(popup.goSignin.activeSelf);
    }

    [Fact]
    public void AccountDetailShowsTheServersValues()
    {
        StartSignedIn(server);
        SettingsTab().BtInfoAccountClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Exists<LAccountDetail>(), 300));
        LAccountDetail detail = Layer<LAccountDetail>();
        Assert.Equal("Nguyễn Văn An", detail.txtName.text);
        Assert.Equal("Hà Nội", detail.txtAddress.text);
        Assert.Equal("1990-05-20", detail.txtBirthday.text);
        Assert.Equal("0901234567", detail.txtPhone.text);
    }

    [Fact]
    public void AccountEditIsSavedAndShownAgainOnReopening()
    {
        StartSignedIn(server);
        TabLUserInfoSetting settings = SettingsTab();
        settings.BtUpdateAccountClickListener();
        LAccountEdit edit = Layer<LAccountEdit>();
        edit.inpName.text = "Trần Thị Bình";
        edit.inpSex.text = "Nữ";
        edit.inpAddress.text = "Huế";
        edit.inpBirthday.text = "1995-03-08";
        edit.inpEmail.text = "binh@example.com";
        edit.inpPhone.text = "0907654321";
        edit.BtUpdateClickListener();
        Assert.Equal("50_PopupContents/UI_UPDATE_SUCCESS", RunToPopup().txtContent.text);
        Assert.Contains("&phone=0907654321", LastBody("updateUser"));

        Layer<LPopup>().BtOkClickListener();
        settings.BtUpdateAccountClickListener();
        edit = Layer<LAccountEdit>();
        Assert.Equal("Trần Thị Bình", edit.inpName.text);
        Assert.Equal("1995-03-08", edit.inpBirthday.text);
        Assert.Equal("0907654321", edit.inpPhone.text);
    }

    [Fact]
    public void RenameFromTheShopsCardRefusesATooShortNameThenIsDoneWithTheCardWhichIsUsedUp()
    {
        StartSignedIn(server);
        // The shop's rename card, held once, opens it.
        MenuBarController.Instance.OpenTabShop(0);
        TabLShopGoldPackage tabGold = Layer<LShop>().tabGold;
        Assert.Equal(1, tabGold.uiCardPackages[0].cardNumber);
        tabGold.BtOtherPackageClickListener(tabGold.uiCardPackages[0]);
        LUpdateName rename = Layer<LUpdateName>();
        rename.inpDisplayname.text = "Ngan";
        rename.BtChangeClickListener();
        Assert.Equal("50_PopupContents/SU_DISPLAYNAME_MIN", Notify);
        Assert.Equal(0, Requests("updateInfo"));

        rename.inpDisplayname.text = "KyThuMoi";
        rename.BtChangeClickListener();
        Assert.True(PlayerLoop.RunUntil(() => !Exists<LUpdateName>(), 300));
        Assert.Equal("display_name=KyThuMoi", LastBody("updateInfo"));
        Assert.Equal("KyThuMoi", DatabaseManager._user.display_name);
        Assert.Equal(0, tabGold.uiCardPackages[0].cardNumber);
    }

    [Fact]
    public void LinkingAGuestToATuongKyAccountSwapsTheLinkButtons()
    {
        StartSignedIn(server);
        SettingsTab().BtLinkAccountClickListener();
        LAccountLink link = Layer<LAccountLink>();
        Assert.True(link.goBtLinkTuongKy.activeSelf);
        Assert.False(link.goBtUnLinkTuongKy.activeSelf);

        link.BtLinkTuongKyClickListener();
        LSigninPopup popup = Layer<LSigninPopup>();
        popup.inpSignupUsername.text = "kythu1001";
        popup.inpSignupPassword.text = popup.inpSignupRePassword.text = "matkhau1";
        popup.BtSignupOkClickListener();
        RunToPopup();
        Assert.Equal("type=1&username=kythu1001&password=matkhau1&r_password=matkhau1", LastBody("linkTuongKy"));
        Assert.False(Exists<LSigninPopup>());
        Assert.False(link.goBtLinkTuongKy.activeSelf);
        Assert.True(link.goBtUnLinkTuongKy.activeSelf);
    }

    [Fact]
    public void LanguageOpenedFromTheSettingsTabClosesWithBack()
    {
        StartSignedIn(server);
        SettingsTab().BtLanguageClickListener();
        Layer<LLanguage>().BtBackClickListener();
        PlayerLoop.RunFrames(10);
        Assert.False(Exists<LLanguage>());
        Assert.False(Exists<LPopup>());
    }
}
