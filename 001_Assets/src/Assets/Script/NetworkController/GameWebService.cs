/*
 * Configures the shared VKWebServiceController when the scene starts, and provides static helpers
 * that build request payloads for it. Awake keeps the object alive across scene loads. Start then
 * attaches two event handlers, loads the API list from the assigned text asset and adds a fixed
 * set of key names to the controller's ignore codes. Every static sender either fills a WWWForm
 * (or passes null) and calls SendPostRequest, or calls SendGetRequest with a query string, an
 * empty string or null, always naming the call by a string key. Most sign-in and sign-up forms
 * also carry the Firebase message token and the PlatformLogin value.
 */
using System.Collections.Generic;
using UnityEngine;
using VKSdk;
using VKSdk.WebService;

/// <summary>
/// Must sit on a scene object with defaultApi assigned. Its instance methods are the event
/// handlers, while all request helpers are static and need no reference to this component.
/// </summary>
public class GameWebService : MonoBehaviour
{
    /// <summary>
    /// Its text is handed to LoadApiList in Start. If it is left unassigned, reading .text throws
    /// NullReferenceException after the two handlers are attached, so the ignore-code registration
    /// never runs.
    /// </summary>
    public TextAsset defaultApi;

    void Awake()
    {
        // Keeps this component through scene loads, so the handlers attached to the controller's
        // events in Start keep pointing at a live object after scene changes.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // Handlers are attached before the API list is loaded, so they stay registered even if a
        // later Start step throws.
        VKWebServiceController.Instance.onLostInternetSoFar += OnLostInternetSoFar;
        VKWebServiceController.Instance.onLogout += OnLogout;
        VKWebServiceController.Instance.LoadApiList(defaultApi.text);
        // Each name here matches a key that a sender below uses. For example, "mailCheck" comes
        // from SendGetMailCheckRequest and "tournamentMatchLog" from
        // SendTournamentMatchLogRequest.
        VKWebServiceController.Instance.AddIgnoreCodes(new List<string>()
        {
            "mailCheck",
            "freeGoldCheck",
            "userInfoCheck",
            "banner",
            "news",
            "getGaoCallania",
            "tournamentMatchLog",

            "eventPigList",
            "eventDailyAds",
            "eventFirstPayCheck",
            "eventDailyRewardCheck",
        });
    }

    /// <summary>
    /// Runs from the controller's onLostInternetSoFar event. While the recorded sign-in type is
    /// SigninType.NONE nothing happens. Otherwise the player is sent to login and the disconnect
    /// popup is opened with true as its third argument.
    /// </summary>
    public void OnLostInternetSoFar()
    {
        if (DatabaseManager._signinType != SigninType.NONE)
        { 
            ThisGameManager.GotoLogin();
            LPopup.OpenPopup("DISCONNECT", "50_PopupContents/SYS_ERROR_DISCONNECT", true);
        }
    }

    /// <summary>
    /// Handler for onLogout. Unlike OnLostInternetSoFar it has no sign-in check, so it always
    /// returns to login and then opens the popup with the SYS_ERROR_SIGNIN_OTHER content key.
    /// </summary>
    public void OnLogout()
    {
        ThisGameManager.GotoLogin();
        LPopup.OpenPopup("DISCONNECT", "50_PopupContents/SYS_ERROR_SIGNIN_OTHER", true);
    }

    /// <summary>
    /// Sends only the device id plus the Firebase message token and PlatformLogin value. The token
    /// is read from a static field at call time, so whatever it holds then is what gets sent.
    /// </summary>
    public static void SendPlayNowRequest(string deviceid)
    {
        WWWForm form = new WWWForm();
        form.AddField("deviceid", deviceid);
        form.AddField("firebase_token", VKFirebaseManager._messageToken);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("playNow", form, true);
    }

    /// <summary>
    /// Posts username and password with the token and platform under "signIn". The same four-field
    /// shape, with a different key, is used by the two-string SendSigninCallaniaRequest.
    /// </summary>
    public static void SendSigninRequest(string username, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("firebase_token", VKFirebaseManager._messageToken);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signIn", form, true);
    }

    /// <summary>
    /// Places the passed token in access_token. SendSigninFacebookInstantRequest sends that field
    /// plus fb_instant_id and player_name under its own key.
    /// </summary>
    public static void SendSigninFacebookRequest(string token)
    {
        WWWForm form = new WWWForm();
        form.AddField("access_token", token);
        form.AddField("firebase_token", VKFirebaseManager._messageToken);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signInFacebook", form, true);
    }

    public static void SendSigninFacebookInstantRequest(string token, string fb_instant_id, string player_name)
    {
        WWWForm form = new WWWForm();
        form.AddField("access_token", token);
        form.AddField("fb_instant_id", fb_instant_id);
        form.AddField("player_name", player_name);
        form.AddField("firebase_token", VKFirebaseManager._messageToken);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signInFacebookInstant", form, true);
    }

    /// <summary>
    /// The token argument travels in a field named code, the same field name SendLinkAppleIDRequest
    /// uses for its token.
    /// </summary>
    public static void SendSigninAppleIdRequest(string token)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", token);
        form.AddField("firebase_token", VKFirebaseManager._messageToken);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signInApple", form, true);
    }

    /// <summary>
    /// Passes both password entries as given in password and r_password. No comparison is made
    /// here, so any match check lies outside this method.
    /// </summary>
    public static void SendSignupRequest(string username, string password, string rePassword)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("r_password", rePassword);
        form.AddField("firebase_token", VKFirebaseManager._messageToken);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signUp", form, true);
    }

    /// <summary>
    /// The only sender that passes false as the third argument, and it uses an empty parameter
    /// string. The captcha id and value taken by the captcha-bearing senders are supplied by their
    /// callers.
    /// </summary>
    public static void SendGetCapchaCallaniaRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("capchaCallania", "", false);
    }

    public static void SendSigninCallaniaRequest(string username, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("firebase_token", VKFirebaseManager._messageToken);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signInCallania", form, true);
    }

    /// <summary>
    /// Overload picked by a single argument. It posts to the same "signInCallania" key as the
    /// two-string version but sends only token and platform, with no firebase_token.
    /// </summary>
    public static void SendSigninCallaniaRequest(string token)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", token);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signInCallania", form, true);
    }

    /// <summary>
    /// Sends eight fields: the account details, the captcha pair, then the Firebase token and
    /// platform. captcha_id and captcha_value are passed through unchanged.
    /// </summary>
    public static void SendSignupCallaniaRequest(string username, string password, string rePassword, string email, string captcha_id, string captcha_value)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("r_password", rePassword);
        form.AddField("email", email);
        form.AddField("captcha_id", captcha_id);
        form.AddField("captcha_value", captcha_value);
        form.AddField("firebase_token", VKFirebaseManager._messageToken);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signUpCallania", form, true);
    }

    /// <summary>
    /// Field names start with capitals (Username, Email), unlike the lower-case username and email
    /// of the sign-up senders. Form field names are sent exactly as written. No Firebase token or
    /// platform is added.
    /// </summary>
    public static void SendResetPassCallaniaRequest(string username, string email, string capchaId, string capchaValue)
    {
        WWWForm form = new WWWForm();
        form.AddField("Username", username);
        form.AddField("Email", email);
        form.AddField("captcha_id", capchaId);
        form.AddField("captcha_value", capchaValue);
        VKWebServiceController.Instance.SendPostRequest("resetPassCallania", form, true);
    }

    /// <summary>
    /// Uses the same capitalized naming as SendResetPassCallaniaRequest: Username, Code and
    /// NewPassword.
    /// </summary>
    public static void SendUpdatePassCallaniaRequest(string username, string code, string newpass)
    {
        WWWForm form = new WWWForm();
        form.AddField("Username", username);
        form.AddField("Code", code);
        form.AddField("NewPassword", newpass);
        VKWebServiceController.Instance.SendPostRequest("updatePassCallania", form, true);
    }

    /// <summary>
    /// Forwards time and hash exactly as the caller computed them; neither value is built in this
    /// method.
    /// </summary>
    public static void SendSigninGapoRequest(string username, string id_gapo, string time, string hash)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("id_gapo", id_gapo);
        form.AddField("time", time);
        form.AddField("hash", hash);
        form.AddField("firebase_token", VKFirebaseManager._messageToken);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signInGapo", form, true);
    }

    /// <summary>
    /// Sends only signature and platform, with no Firebase token, to a key distinct from
    /// "signInFacebookInstant".
    /// </summary>
    public static void SendSigninFBInstanceRequest(string signature)
    {
        WWWForm form = new WWWForm();
        form.AddField("signature", signature);
        form.AddField("platform", VKGameConfig.Instance.PlatformLogin());
        VKWebServiceController.Instance.SendPostRequest("signInFBInstance", form, true);
    }

    /// <summary>
    /// Posts a single display_name field to "updateInfo". SendUpdateUserInfoRequest uses the
    /// separate "updateUser" key.
    /// </summary>
    public static void SendUpdateDisplaynameRequest(string displayname)
    {
        WWWForm form = new WWWForm();
        form.AddField("display_name", displayname);
        VKWebServiceController.Instance.SendPostRequest("updateInfo", form, true);
    }

    /// <summary>
    /// All six fields are always added, even when a value is empty, so the form carries every key
    /// on each call.
    /// </summary>
    public static void SendUpdateUserInfoRequest(string email, string birthday, string sex, string fullname, string address, string phone)
    {
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("birthday", birthday);
        form.AddField("sex", sex);
        form.AddField("fullname", fullname);
        form.AddField("address", address);
        form.AddField("phone", phone);
        VKWebServiceController.Instance.SendPostRequest("updateUser", form, true);
    }

    /// <summary>
    /// Passes null as the parameter string. "userInfoCheck", sent by the next method, is among the
    /// ignore codes set in Start, while "userInfo" is not.
    /// </summary>
    public static void SendGetUserInfoRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("userInfo", null, true);
    }

    public static void SendGetUserInfoCheckRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("userInfoCheck", null, true);
    }

    /// <summary>
    /// Builds "?displayName=" followed by the name as given, so "abc" gives "?displayName=abc".
    /// SendFriendSearchRequest builds the same string for "friendSearch".
    /// </summary>
    public static void SendSearchUserRequest(string name)
    {
        string para = "?displayName=" + name;
        VKWebServiceController.Instance.SendGetRequest("userSearch", para, true);
    }

    /// <summary>
    /// Shares the "clanList" key with both SendClanListRequest overloads. It asks for 300 rows with
    /// status=1, where those ask for 50 rows.
    /// </summary>
    public static void SendSearchGroupRequest(string name)
    {
        string para = "?page=0&row_number=300&status=1&clan_name=" + name;
        VKWebServiceController.Instance.SendGetRequest("clanList", para, true);
    }

    /// <summary>
    /// Joins the ids with commas, so ["11","12"] gives "?userid_str=11,12" and an empty list gives
    /// "?userid_str=". A null list throws NullReferenceException at ToArray. The joined string is
    /// also written to VKDebug.Log.
    /// </summary>
    public static void SendSearchUserRequest(List<string> fIds)
    {
        string userids = string.Join(",", fIds.ToArray());
        string para = "?userid_str=" + userids;
        VKDebug.Log(userids);
        VKWebServiceController.Instance.SendGetRequest("userFbSearch", para, true);
    }

    /// <summary>
    /// playtype is appended only when above zero. ("42", 3) gives "?userid=42&amp;playtype=3",
    /// while the default -1, or 0, gives "?userid=42".
    /// </summary>
    public static void SendGetPlayerInfoRequest(string userId, int playtype = -1)
    {
        string para = "?userid=" + userId;
        if (playtype > 0)
            para += "&playtype=" + playtype;

        VKWebServiceController.Instance.SendGetRequest("playerInfo", para, true);
    }

    /// <summary>
    /// Builds the same query as SendGetPlayerInfoRequest but sends it under the "playerInfo2" key.
    /// </summary>
    public static void SendGetPlayerInfo2Request(string userId, int playtype = -1)
    {
        string para = "?userid=" + userId;
        if (playtype > 0)
            para += "&playtype=" + playtype;

        VKWebServiceController.Instance.SendGetRequest("playerInfo2", para, true);
    }

    public static void SendUserStoryRequest(string userId)
    {
        string para = "?userid=" + userId;
        VKWebServiceController.Instance.SendGetRequest("userStory", para, true);
    }

    /// <summary>
    /// Passes an empty string rather than null as the parameter string.
    /// </summary>
    public static void SendGetGameInfoRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("gameInfo", "", true);
    }

    /// <summary>
    /// Page and row count always appear. With the defaults and playtype 2 the string is
    /// "?page=0&amp;row_number=10&amp;playtype=2"; playtype 0 leaves playtype out.
    /// </summary>
    public static void SendGetHistoryListRequest(int playtype, int page = 0, int row_number = 10)
    {
        string para = "?page=" + page + "&row_number=" + row_number;
        if (playtype > 0)
            para += "&playtype=" + playtype;
        VKWebServiceController.Instance.SendGetRequest("historyList", para, true);
    }

    /// <summary>
    /// History info and history record both send "?vanid=" plus the id and differ only in key.
    /// SendBestMatchLog builds the same string for "bestMatchLog".
    /// </summary>
    public static void SendGetHistoryInfoRequest(string vanid)
    {
        string para = "?vanid=" + vanid;
        VKWebServiceController.Instance.SendGetRequest("historyInfo", para, true);
    }

    public static void SendGetHistoryRecordRequest(string vanid)
    {
        string para = "?vanid=" + vanid;
        VKWebServiceController.Instance.SendGetRequest("historyRecord", para, true);
    }

    /// <summary>
    /// Mail check and mail list both fix page=0, so only the first page is requested by these
    /// senders. Only "mailCheck" is among the ignore codes.
    /// </summary>
    public static void SendGetMailCheckRequest()
    {
        string para = "?page=0";
        VKWebServiceController.Instance.SendGetRequest("mailCheck", para, true);
    }

    public static void SendGetMailListRequest()
    {
        string para = "?page=0";
        VKWebServiceController.Instance.SendGetRequest("mailList", para, true);
    }

    public static void SendMailReadRequest(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        VKWebServiceController.Instance.SendPostRequest("mailRead", form, true);
    }

    public static void SendFriendSearchRequest(string name)
    {
        string para = "?displayName=" + name;
        VKWebServiceController.Instance.SendGetRequest("friendSearch", para, true);
    }

    public static void SendFriendAddRequest(string displayName, string msg)
    {
        WWWForm form = new WWWForm();
        form.AddField("displayName", displayName);
        form.AddField("msg", msg);
        VKWebServiceController.Instance.SendPostRequest("friendAdd", form, true);
    }

    /// <summary>
    /// status is a string passed through as the caller supplies it, together with the id.
    /// </summary>
    public static void SendFriendAcceptRequest(string status, string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("status", status);
        form.AddField("id", id);
        VKWebServiceController.Instance.SendPostRequest("friendAccept", form, true);
    }

    /// <summary>
    /// Always asks for page 0 with 300 rows. status is an int appended as text, so 2 gives
    /// "...&amp;status=2".
    /// </summary>
    public static void SendFriendListRequest(int status)
    {
        string para = "?page=0&row_number=300&status=" + status;
        VKWebServiceController.Instance.SendGetRequest("friendList", para, true);
    }

    public static void SendFriendDeleteRequest(string friend_id)
    {
        WWWForm form = new WWWForm();
        form.AddField("friend_id", friend_id);
        VKWebServiceController.Instance.SendPostRequest("friendDelete", form, true);
    }

    /// <summary>
    /// Uses &gt;= 0, unlike the player and history senders. playtype 0 is sent, as
    /// "?longday=X&amp;playtype=0", and only negative values drop it.
    /// </summary>
    public static void SendRankGetRequest(string longday, int playtype)
    {
        string para = "?longday=" + longday;
        if (playtype >= 0)
        {
            para += "&playtype=" + playtype;
        }
        VKWebServiceController.Instance.SendGetRequest("rank", para, true);
    }

    public static void SendShopTypeListGetRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("shopTypeList", "", true);
    }

    /// <summary>
    /// real_price becomes text through string concatenation, so the form gets the float's default
    /// string form. Shop buy and pack buy send identical fields and differ only in key.
    /// </summary>
    public static void SendShopBuyRequest(string shop_id, float real_price)
    {
        WWWForm form = new WWWForm();
        form.AddField("shop_id", shop_id);
        form.AddField("real_price", "" + real_price);
        VKWebServiceController.Instance.SendPostRequest("shopBuy", form, true);
    }

    public static void SendShopBuyPackRequest(string shop_id, float real_price)
    {
        WWWForm form = new WWWForm();
        form.AddField("shop_id", shop_id);
        form.AddField("real_price", "" + real_price);
        VKWebServiceController.Instance.SendPostRequest("shopBuyPack", form, true);
    }

    /// <summary>
    /// An empty parameter string is sent for product_type 0 or below; 3 gives "?product_type=3".
    /// </summary>
    public static void SendShopGetRequest(int product_type)
    {
        string para = "";
        if (product_type > 0)
            para = "?product_type=" + product_type;
        VKWebServiceController.Instance.SendGetRequest("shopList", para, true);
    }

    public static void SendUserBagGetRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("userBag", "", true);
    }

    /// <summary>
    /// The enum is cast to its int value before being added, so the number is sent, not the member
    /// name.
    /// </summary>
    public static void SendBagUseItemRequest(string img_id, ProductType product_type)
    {
        WWWForm form = new WWWForm();
        form.AddField("img_id", img_id);
        form.AddField("product_type", (int)product_type);
        VKWebServiceController.Instance.SendPostRequest("bagUseItem", form, true);
    }

    //IAP
    public static void SendBuyIapRequest(string receipt)
    {
        // Sends the receipt string as given, together with a fixed ios field of 2.
        WWWForm form = new WWWForm();
        form.AddField("receipt", receipt);
        form.AddField("ios", 2);
        VKWebServiceController.Instance.SendPostRequest("inapp", form, true);
    }

    public static void SendGiftcodeRequest(string code)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        VKWebServiceController.Instance.SendPostRequest("giftcode", form, true);
    }

    /// <summary>
    /// The Gao purchase senders (gold, VIP, card, pack) and SendVipCardReceiveRequest each post one
    /// shopid field, each to its own key.
    /// </summary>
    public static void SendBuyGoldByGaoRequest(string shopid)
    {
        WWWForm form = new WWWForm();
        form.AddField("shopid", shopid);
        VKWebServiceController.Instance.SendPostRequest("buyGoldByGao", form, true);
    }

    /// <summary>
    /// "getGaoCallania", "banner" and "news" are all requested with null parameters, and all three
    /// are among the ignore codes.
    /// </summary>
    public static void SendGetGaoCallaniaRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("getGaoCallania", null, true);
    }

    public static void SendGetBannerRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("banner", null, true);
    }

    public static void SendGetNewsRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("news", null, true);
    }

    /// <summary>
    /// "freeGoldCheck" is an ignore code. "freeGold", sent by the next method, uses the same
    /// null-parameter call but is not.
    /// </summary>
    public static void SendGetFreeGoldCheckRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("freeGoldCheck", null, true);
    }
    public static void SendGetFreeGoldRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("freeGold", null, true);
    }

    /// <summary>
    /// type is 1 when link is true and -1 when false. The Game TV, Facebook, Apple ID and play-now
    /// link senders use the same mapping.
    /// </summary>
    public static void SendLinkTuongKyRequest(bool link, string username, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", link ? 1 : -1);
        form.AddField("username", username);
        form.AddField("password", password);
        VKWebServiceController.Instance.SendPostRequest("linkTuongKy", form, true);
    }

    /// <summary>
    /// This overload always sends type 1 and adds r_password, so it can only produce the link case.
    /// </summary>
    public static void SendLinkTuongKyRequest(string username, string password, string rePassword)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", 1);
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("r_password", rePassword);
        VKWebServiceController.Instance.SendPostRequest("linkTuongKy", form, true);
    }

    /// <summary>
    /// Both GameTV overloads post to the "linkCallania" key.
    /// </summary>
    public static void SendLinkGameTVRequest(bool link, string username, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", link ? 1 : -1);
        form.AddField("username", username);
        form.AddField("password", password);
        VKWebServiceController.Instance.SendPostRequest("linkCallania", form, true);
    }
    /// <summary>
    /// Always sends type 1 with the full sign-up field set, including email and the captcha pair.
    /// </summary>
    public static void SendLinkGameTVRequest(string username, string password, string rePassword, string email, string captcha_id, string captcha_value)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", 1);
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("r_password", rePassword);
        form.AddField("email", email);
        form.AddField("captcha_id", captcha_id);
        form.AddField("captcha_value", captcha_value);
        VKWebServiceController.Instance.SendPostRequest("linkCallania", form, true);
    }

    /// <summary>
    /// The token field here is accessToken in camel case, while the Facebook sign-in senders use
    /// access_token.
    /// </summary>
    public static void SendLinkFacebookRequest(bool link, string fbToken)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", link ? 1 : -1);
        form.AddField("accessToken", fbToken);
        VKWebServiceController.Instance.SendPostRequest("linkFb", form, true);
    }

    public static void SendLinkAppleIDRequest(bool link, string appleToken)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", link ? 1 : -1);
        form.AddField("code", appleToken);
        VKWebServiceController.Instance.SendPostRequest("linkApple", form, true);
    }

    /// <summary>
    /// Posts to "linkGuest" with deviceid, the same field name SendPlayNowRequest uses.
    /// </summary>
    public static void SendLinkPlayNowRequest(bool link, string deviceId)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", link ? 1 : -1);
        form.AddField("deviceid", deviceId);
        VKWebServiceController.Instance.SendPostRequest("linkGuest", form, true);
    }

    //ban co
    public static void SendGetListBanCoRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("listBanCo", null, true);
    }

    /// <summary>
    /// name and strData are forwarded unchanged as the name and data fields.
    /// </summary>
    public static void SendSaveBanCoRequest(string name, string strData)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", name);
        form.AddField("data", strData);
        VKWebServiceController.Instance.SendPostRequest("saveBanCo", form, true);
    }

    /// <summary>
    /// Deletes by id under "delBanCo". The lesson delete below uses "delBaiHoc" with the same id
    /// field.
    /// </summary>
    public static void SendDeleteBanCoRequest(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        VKWebServiceController.Instance.SendPostRequest("delBanCo", form, true);
    }

    public static void SendGetListBaiHocRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("listBaihoc", null, true);
    }

    /// <summary>
    /// Adds the current I2 Localization language code, so a code of "en" gives
    /// "?type=1&amp;language=en". type is fixed at 1.
    /// </summary>
    public static void SendGetListBaiHocCallaniaRequest()
    {
        string para = "?type=1&language=" + I2.Loc.LocalizationManager.CurrentLanguageCode;
        VKWebServiceController.Instance.SendGetRequest("listBaihocCallania", para, true);
    }

    public static void SendGetBaiHocRequest(string id)
    {
        string para = "?id=" + id;
        VKWebServiceController.Instance.SendGetRequest("getBaihoc", para, true);
    }

    /// <summary>
    /// A non-empty id sends id plus data and omits name and groupName. A null or empty id sends
    /// name, groupName and data instead, so ("", "A", "G", d) adds name=A, groupName=G and data=d.
    /// </summary>
    public static void SendSaveBaiHocRequest(string id, string name, string groupName, string strData)
    {
        WWWForm form = new WWWForm();
        if (!string.IsNullOrEmpty(id))
            form.AddField("id", id);
        else
        {
            form.AddField("name", name);
            form.AddField("groupName", groupName);
        }
        form.AddField("data", strData);

        VKWebServiceController.Instance.SendPostRequest("saveBaihoc", form, true);
    }

    public static void SendDeleteBaiHocRequest(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        VKWebServiceController.Instance.SendPostRequest("delBaiHoc", form, true);
    }

    public static void SendTournamentListRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("tournamentList", null, true);
    }

    public static void SendTournamentListCheckRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("tournamentListCheck", null, true);
    }

    /// <summary>
    /// Detail, round and match list all send "?tournament_id=" plus the id string, changing only
    /// the key.
    /// </summary>
    public static void SendTournamentDetailRequest(string id)
    {
        string para = "?tournament_id=" + id;
        VKWebServiceController.Instance.SendGetRequest("tournamentDetail", para, true);
    }

    public static void SendTournamentRoundRequest(string id)
    {
        string para = "?tournament_id=" + id;
        VKWebServiceController.Instance.SendGetRequest("tournamentRound", para, true);
    }

    public static void SendTournamentMatchListRequest(string id)
    {
        string para = "?tournament_id=" + id;
        VKWebServiceController.Instance.SendGetRequest("tournamentMatchList", para, true);
    }

    /// <summary>
    /// Takes ints, so (5, 12) gives "?tournament_id=5&amp;room_match_id=12". This key is among the
    /// ignore codes, unlike the other tournament keys.
    /// </summary>
    public static void SendTournamentMatchLogRequest(int id, int matchId)
    {
        string para = "?tournament_id=" + id + "&room_match_id=" + matchId;
        VKWebServiceController.Instance.SendGetRequest("tournamentMatchLog", para, true);
    }

    /// <summary>
    /// Registration posts the tournament id as a form field rather than in a query string.
    /// </summary>
    public static void SendTournamentRegisterRequest(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("tournament_id", id);
        VKWebServiceController.Instance.SendPostRequest("tournamentRegister", form, true);
    }

    public static void SendEventListRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("eventList", null, true);
    }

    public static void SendEventFirstPayCheckRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("eventFirstPayCheck", null, true);
    }

    /// <summary>
    /// event_id is always 0 here and in SendEventDailyRewardReceivedRequest; callers cannot choose
    /// it.
    /// </summary>
    public static void SendEventFirstPayReceivedRequest()
    {
        WWWForm form = new WWWForm();
        form.AddField("event_id", 0);
        VKWebServiceController.Instance.SendPostRequest("eventFirstPayReceived", form, true);
    }

    public static void SendEventDailyRewardCheckRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("eventDailyRewardCheck", null, true);
    }

    public static void SendEventDailyRewardReceivedRequest(bool isAds)
    {
        WWWForm form = new WWWForm();
        form.AddField("event_id", 0);
        // true becomes 1 and false becomes 0 in the isAds field.
        form.AddField("isAds", isAds ? 1 : 0);
        VKWebServiceController.Instance.SendPostRequest("eventDailyRewardReceived", form, true);
    }

    public static void SendEventPigListRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("eventPigList", null, true);
    }

    /// <summary>
    /// point is added through the integer AddField overload.
    /// </summary>
    public static void SendEventPigReceiveRequest(int point)
    {
        WWWForm form = new WWWForm();
        form.AddField("point", point);
        VKWebServiceController.Instance.SendPostRequest("eventPigReceive", form, true);
    }

    public static void SendEventSpecialPackRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("eventSpecialPack", null, true);
    }

    public static void SendEventDailyAdsRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("eventDailyAds", null, true);
    }

    /// <summary>
    /// Posts with a null form, as do SendGetCoTheEnergie, SendAdsFreeGold and SendAdsFreeEvalScore,
    /// so this class supplies no fields for these keys.
    /// </summary>
    public static void SendEventDailyAdsReceiveRequest()
    {
        VKWebServiceController.Instance.SendPostRequest("eventDailyAdsReceive", null, true);
    }

    public static void SendVipCardReceiveRequest(string shopid)
    {
        WWWForm form = new WWWForm();
        form.AddField("shopid", shopid);
        VKWebServiceController.Instance.SendPostRequest("vipCardReceive", form, true);
    }

    public static void SendBuyVipByGaoRequest(string shopid)
    {
        WWWForm form = new WWWForm();
        form.AddField("shopid", shopid);
        VKWebServiceController.Instance.SendPostRequest("buyVipByGao", form, true);
    }

    public static void SendBuyCardByGaoRequest(string shopid)
    {
        WWWForm form = new WWWForm();
        form.AddField("shopid", shopid);
        VKWebServiceController.Instance.SendPostRequest("buyCardByGao", form, true);
    }

    public static void SendBuyPackByGaoRequest(string shopid)
    {
        WWWForm form = new WWWForm();
        form.AddField("shopid", shopid);
        VKWebServiceController.Instance.SendPostRequest("buyPackByGao", form, true);
    }

    /// <summary>
    /// The avatar arrives already as base64 text; this method only places it in the avatar field.
    /// </summary>
    public static void SendChangeAvatarCustomRequest(string avatarBase64)
    {
        WWWForm form = new WWWForm();
        form.AddField("avatar", avatarBase64);
        VKWebServiceController.Instance.SendPostRequest("changeAvatar", form, true);
    }

    public static void SendGetSpinCheckRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("spinCheck", null, true);
    }

    public static void SendGetSpinInfoRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("spinInfo", null, true);
    }

    /// <summary>
    /// spin_type and number are both ints sent as form fields.
    /// </summary>
    public static void SendSpinDoRequest(int spinType, int number)
    {
        WWWForm form = new WWWForm();
        form.AddField("spin_type", spinType);
        form.AddField("number", number);
        VKWebServiceController.Instance.SendPostRequest("spinDo", form, true);
    }

    /// <summary>
    /// Only the page index is sent, so 2 gives "?page=2".
    /// </summary>
    public static void SendGetSpinHistoryRequest(int page)
    {
        string para = "?page=" + page;
        VKWebServiceController.Instance.SendGetRequest("spinHistory", para, true);
    }

    public static void SendReportUserRequest(string userReport, string type, string content)
    {
        WWWForm form = new WWWForm();
        form.AddField("user_report", userReport);
        form.AddField("type", type);
        // A null or empty content becomes an empty string, so the content field is always present.
        form.AddField("content", string.IsNullOrEmpty(content) ? "" : content);
        VKWebServiceController.Instance.SendPostRequest("reportUser", form, true);
    }

    public static void SendGetNewNotiRequest()
    {
        VKWebServiceController.Instance.SendGetRequest("newNoti", null, true);
    }

    //Clan
    public static void SendRegisterClan(string strName)
    {
        // Registration sends only the clan name in clan_name.
        WWWForm form = new WWWForm();
        form.AddField("clan_name", strName);
        VKWebServiceController.Instance.SendPostRequest("clanRegister", form, true);
    }

    /// <summary>
    /// true gives "?page=0&amp;row_number=50&amp;clan_user=1", and false gives clan_user=0.
    /// </summary>
    public static void SendClanListRequest(bool isMyClan)
    {
        string para = "?page=0&row_number=50&clan_user=" + (isMyClan ? 1 : 0);
        VKWebServiceController.Instance.SendGetRequest("clanList", para, true);
    }

    /// <summary>
    /// Uses the same 50-row page as the bool overload but filters by clan_name instead of
    /// clan_user.
    /// </summary>
    public static void SendClanListRequest(string clanName)
    {
        string para = "?page=0&row_number=50&clan_name=" + clanName;
        VKWebServiceController.Instance.SendGetRequest("clanList", para, true);
    }

    public static void SendClanInfo(string clanId)
    {
        string para = "?clan_id=" + clanId;
        VKWebServiceController.Instance.SendGetRequest("clanInfo", para, true);
    }

    /// <summary>
    /// Both notice fields are always included, whatever their values.
    /// </summary>
    public static void SendClanEditNotice(string clanId, string notiOut, string notiIn)
    {
        WWWForm form = new WWWForm();
        form.AddField("clan_id", clanId);
        form.AddField("noti_out", notiOut);
        form.AddField("noti_in", notiIn);
        VKWebServiceController.Instance.SendPostRequest("clanEditNotice", form, true);
    }

    /// <summary>
    /// roomId is sent as the int field id_room alongside the room data string.
    /// </summary>
    public static void SendClanRoomConfig(string clanId, int roomId, string roomData)
    {
        WWWForm form = new WWWForm();
        form.AddField("clan_id", clanId);
        form.AddField("id_room", roomId);
        form.AddField("data", roomData);
        VKWebServiceController.Instance.SendPostRequest("clanRoomConfig", form, true);
    }

    /// <summary>
    /// Argument order is page, number, clanId. (0, 20, "9") gives
    /// "?page=0&amp;row_number=20&amp;clan_id=9&amp;status=1", with status fixed at 1.
    /// </summary>
    public static void SendClanMemberList(int page, int number, string clanId)
    {
        string para = "?page=" + page + "&row_number=" + number + "&clan_id=" + clanId + "&status=1";
        VKWebServiceController.Instance.SendGetRequest("clanMemberList", para, true);
    }

    public static void SendClanMemberDel(string clanId, string userid)
    {
        WWWForm form = new WWWForm();
        form.AddField("clan_id", clanId);
        form.AddField("userid", userid);
        VKWebServiceController.Instance.SendPostRequest("clanMemberDel", form, true);
    }

    public static void SendClanMemberFollow(string clanId)
    {
        WWWForm form = new WWWForm();
        form.AddField("clan_id", clanId);
        VKWebServiceController.Instance.SendPostRequest("clanMemberFollow", form, true);
    }

    public static void SendClanMemberUnFollow(string clanId)
    {
        WWWForm form = new WWWForm();
        form.AddField("clan_id", clanId);
        VKWebServiceController.Instance.SendPostRequest("clanMemberUnFollow", form, true);
    }

    /// <summary>
    /// number is sent under the field name item_by.
    /// </summary>
    public static void SendClanBuyTable(string clanId, int number)
    {
        WWWForm form = new WWWForm();
        form.AddField("clan_id", clanId);
        form.AddField("item_by", number);
        VKWebServiceController.Instance.SendPostRequest("clanBuyTable", form, true);
    }

    /// <summary>
    /// clan_id is always sent. logo, avatar and boder are each added only when non-empty, so ("9",
    /// "L") posts clan_id and logo alone.
    /// </summary>
    public static void SendClanChangeImg(string clanId, string logo, string avatar = null, string boder = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("clan_id", clanId);
        if (!string.IsNullOrEmpty(logo))
            form.AddField("logo", logo);
        if (!string.IsNullOrEmpty(avatar))
            form.AddField("avatar", avatar);
        if (!string.IsNullOrEmpty(boder))
            form.AddField("boder", boder);
        VKWebServiceController.Instance.SendPostRequest("clanChangeImg", form, true);
    }

    public static void SendClanEventList()
    {
        VKWebServiceController.Instance.SendGetRequest("clanEvent", null, true);
    }

    public static void SendClanEventCheckList()
    {
        VKWebServiceController.Instance.SendGetRequest("clanEventCheck", null, true);
    }

    //History
    public static void SendBestMacthPlayerList()
    {
        VKWebServiceController.Instance.SendGetRequest("bestMatchPlayerList", null, true);
    }

    /// <summary>
    /// Arguments are userid, number, page, but the query orders page, row_number, userid, so ("7",
    /// 10, 0) gives "?page=0&amp;row_number=10&amp;userid=7".
    /// </summary>
    public static void SendBestMatchList(string userid, int number, int page)
    {
        string para = "?page=" + page + "&row_number=" + number + "&userid=" + userid;
        VKWebServiceController.Instance.SendGetRequest("bestMatchList", para, true);
    }

    public static void SendBestMatchLog(string vanid)
    {
        string para = "?vanid=" + vanid;
        VKWebServiceController.Instance.SendGetRequest("bestMatchLog", para, true);
    }

    public static void SendGetCoTheDaily()
    {
        VKWebServiceController.Instance.SendGetRequest("cotheDaily", null, true);
    }

    /// <summary>
    /// para starts as null, but both branches overwrite it. With an id, ("5", true) gives
    /// "?id=5&amp;daily=1". A null or empty id drops it, so (null, false) gives "?daily=0".
    /// </summary>
    public static void SendGetCoTheDetail(string id, bool isDaily)
    {
        string para = null;
        if (!string.IsNullOrEmpty(id))
        {
            para = "?id=" + id + "&daily=" + (isDaily ? 1 : 0);
        }
        else
        {
            para = "?daily=" + (isDaily ? 1 : 0);
        }

        VKWebServiceController.Instance.SendGetRequest("cotheDetail", para, true);
    }

    /// <summary>
    /// Every value except daily is a string passed through; daily becomes 1 or 0.
    /// </summary>
    public static void SendUserGiaiThe(string id, string numberMoves, string time_play, string fen, bool daily)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("numberMoves", numberMoves);
        form.AddField("time_play", time_play);
        form.AddField("fen", fen);
        form.AddField("daily", daily ? 1 : 0);
        VKWebServiceController.Instance.SendPostRequest("userGiaiThe", form, true);
    }

    //rank
    public static void SendGetCoTheRankDaily()
    {
        VKWebServiceController.Instance.SendGetRequest("cotheRankDaily", null, true);
    }

    public static void SendGetCoTheRank()
    {
        VKWebServiceController.Instance.SendGetRequest("cotheRank", null, true);
    }

    /// <summary>
    /// The id is sent as a query parameter, "?id=" plus the id.
    /// </summary>
    public static void SendGetCoTheRankThe(string id)
    {
        string para = "?id=" + id;
        VKWebServiceController.Instance.SendGetRequest("cotheRankThe", para, true);
    }

    /// <summary>
    /// Both values must be given, with no defaults; (1, 20) gives "?page=1&amp;row_number=20".
    /// </summary>
    public static void SendGetCoTheDone(int page, int row_number)
    {
        string para = "?page=" + page + "&row_number=" + row_number;
        VKWebServiceController.Instance.SendGetRequest("cotheDone", para, true);
    }

    //Confirm buy item Co The
    public static void SendCoTheUseItem(string shopid)
    {
        // "cotheUseItem" and "cotheFreeItem" post the same shopid field to different keys.
        WWWForm form = new WWWForm();
        form.AddField("shopid", shopid);
        VKWebServiceController.Instance.SendPostRequest("cotheUseItem", form, true);
    }

    public static void SendGetCoTheEnergie()
    {
        VKWebServiceController.Instance.SendPostRequest("cotheEnergie", null, true);
    }

    public static void SendCoTheFreeItem(string shopid)
    {
        WWWForm form = new WWWForm();
        form.AddField("shopid", shopid);
        VKWebServiceController.Instance.SendPostRequest("cotheFreeItem", form, true);
    }

    public static void SendCoTheAdsBonus(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        VKWebServiceController.Instance.SendPostRequest("cotheAdsBonus", form, true);
    }

    public static void SendAdsFreeGold()
    {
        VKWebServiceController.Instance.SendPostRequest("adsFreeGold", null, true);
    }

    public static void SendAdsFreeEvalScore()
    {
        VKWebServiceController.Instance.SendPostRequest("adsFreeEvalScore", null, true);
    }

    /// <summary>
    /// Both lucky-number reads, history and create, are GET requests with null parameters.
    /// </summary>
    public static void SendGetEventLuckyNumberHistory()
    {
        VKWebServiceController.Instance.SendGetRequest("historyNumber", null, true);
    }

    public static void SendGetEventLuckyNumberCreate()
    {
        VKWebServiceController.Instance.SendGetRequest("createNumber", null, true);
    }

    /// <summary>
    /// number is a string here, unlike the int number and point fields used by other senders.
    /// </summary>
    public static void SendEventLuckyNumberPay(string number)
    {
        WWWForm form = new WWWForm();
        form.AddField("number", number);
        VKWebServiceController.Instance.SendPostRequest("payNumber", form, true);
    }
}
