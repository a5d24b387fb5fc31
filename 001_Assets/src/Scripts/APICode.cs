/// <summary>
/// Gathers a flat set of public string constants, grouped by feature (sign-in, player info, mail,
/// friends, shop, tournaments, events, clans, lucky number and more), so other code can use each
/// camelCase identifier through a symbolic name instead of repeating the literal. The class holds
/// no state and no methods. Because each member is const, its value is copied into every caller at
/// compile time, so changing one means rebuilding the code that uses it. Constant names and their
/// string values do not always match word for word, so search for usages by value as well as by
/// name.
/// </summary>
public class APICode
{
	public const string PLAYNOW = "playNow";
	// XAC THUC
	public const string SIGNIN = "signIn";
	public const string SIGNIN_FACEBOOK = "signInFacebook";
	/// <summary>
	/// SIGNIN_FACEBOOK_INSTANT and SIGNIN_FB_INSTANCE further down hold different values,
	/// signInFacebookInstant and signInFBInstance, so one cannot stand in for the other.
	/// </summary>
	public const string SIGNIN_FACEBOOK_INSTANT = "signInFacebookInstant";
	public const string SIGNIN_APPLE = "signInApple";
	public const string SIGNUP	= "signUp";

	/// <summary>
	/// Every value in this group ends in Callania. LINK_GTVID and GET_GAOGTV further down also map
	/// to Callania-suffixed values even though their names say GTV.
	/// </summary>
	public const string CAPCHA_CALLANIA = "capchaCallania";
	public const string SIGNIN_CALLANIA = "signInCallania";
	public const string SIGNUP_CALLANIA = "signUpCallania";
	public const string RESETPASS_CALLANIA = "resetPassCallania";
	public const string UPDATEPASS_CALLANIA = "updatePassCallania";

	public const string SIGNIN_GAPO = "signInGapo";

    public const string SIGNIN_FB_INSTANCE = "signInFBInstance";

    // INFO
    public const string PLAYER_INFO = "playerInfo";
	public const string PLAYER_INFO2 = "playerInfo2";
	public const string GAME_INFO = "gameInfo";

	/// <summary>
	/// Name and value cross over here: UPDATE_DISPLAYNAME holds updateInfo while UPDATE_INFO holds
	/// updateUser, so choosing by name alone can pick the other identifier.
	/// </summary>
	public const string UPDATE_DISPLAYNAME = "updateInfo";
	public const string UPDATE_INFO = "updateUser";

	public const string USER_SEARCH = "userSearch";
    public const string USER_FACEBOOK_SEARCH = "userFbSearch";
    public const string USER_INFO = "userInfo";
	public const string USER_INFO_CHECK = "userInfoCheck";
	public const string USER_BAG = "userBag";

	public const string HISTORY_LIST = "historyList";
	public const string HISTORY_INFO = "historyInfo";
	public const string HISTORY_RECORD = "historyRecord";

	public const string MAIL_CHECK = "mailCheck";
	public const string MAIL_LIST = "mailList";
	public const string MAIL_READ = "mailRead";

	public const string FRIEND_SEARCH = "friendSearch";
	public const string FRIEND_ADD = "friendAdd";
	public const string FRIEND_ACCEPT = "friendAccept";
	public const string FRIEND_LIST = "friendList";
	public const string FRIEND_DELETE = "friendDelete";

    public const string RANK = "rank";
	public const string SHOP_TYPE_LIST = "shopTypeList";
	public const string SHOP_BUY = "shopBuy";
	public const string SHOP_BUY_PACK = "shopBuyPack";
	public const string SHOP_LIST = "shopList";

	/// <summary>
	/// These values drop the GET prefix of their names, so GET_BANNER is just banner and GET_NEWS
	/// is news.
	/// </summary>
	public const string GET_BANNER = "banner";
	public const string GET_NEWS = "news";

	public const string BAG_USE_ITEM = "bagUseItem";

	public const string FREE_GOLD_CHECK = "freeGoldCheck";
	public const string FREE_GOLD = "freeGold";

	public const string INAPP = "inapp";
	public const string GIFTCODE = "giftcode";
    // LINK
    public const string LINK_TUONGKY = "linkTuongKy";
	/// <summary>
	/// LINK_GTVID maps to linkCallania and LINK_PLAYNOW maps to linkGuest. The value, not the
	/// constant name, is the string that is carried.
	/// </summary>
	public const string LINK_GTVID = "linkCallania";
	public const string LINK_FACEBOOK = "linkFb";
	public const string LINK_APPLEID = "linkApple";
	public const string LINK_PLAYNOW = "linkGuest";

	public const string LIST_BANCO = "listBanCo";
	public const string SAVE_BANCO = "saveBanCo";
	public const string DEL_BANCO = "delBanCo";

	/// <summary>
	/// Casing in this group is not uniform: DEL_BAIHOC uses delBaiHoc with a capital H while the
	/// others use Baihoc. Any edit must keep each string exactly as written.
	/// </summary>
	public const string LIST_BAIHOC = "listBaihoc";
	public const string LIST_BAIHOC_CALLANIA = "listBaihocCallania";
	public const string GET_BAIHOC = "getBaihoc";
    public const string SAVE_BAIHOC = "saveBaihoc";
    public const string DEL_BAIHOC = "delBaiHoc";

	public const string GET_GAOGTV = "getGaoCallania";
	public const string BUY_GOLDBYGAO = "buyGoldByGao";
	public const string BUY_VIPBYGAO = "buyVipByGao";
	public const string BUY_CARDBYGAO = "buyCardByGao";
	public const string BUY_PACKBYGAO = "buyPackByGao";

	public const string TOURNAMENT_LIST = "tournamentList";
	public const string TOURNAMENT_LIST_CHECK = "tournamentListCheck";
	public const string TOURNAMENT_DETAIL = "tournamentDetail";
	public const string TOURNAMENT_ROUND = "tournamentRound";
	public const string TOURNAMENT_MATCHLIST = "tournamentMatchList";
	public const string TOURNAMENT_MATCHLOG = "tournamentMatchLog";
	public const string TOURNAMENT_REGISTER = "tournamentRegister";

	public const string EVENT_LIST = "eventList";
	public const string EVENT_FIRSTPAY_CHECK = "eventFirstPayCheck";
	public const string EVENT_FIRSTPAY_RECEIVED = "eventFirstPayReceived";
	public const string EVENT_DAILYREWARD_CHECK = "eventDailyRewardCheck";
	public const string EVENT_DAILYREWARD_RECEIVED = "eventDailyRewardReceived";
	public const string EVENT_PIG_LIST = "eventPigList";
	public const string EVENT_PIG_RECEIVE = "eventPigReceive";
	public const string EVENT_SPECIALPACK = "eventSpecialPack";
	public const string EVENT_DAILYADS = "eventDailyAds";
	public const string EVENT_DAILYADS_RECEIVE = "eventDailyAdsReceive";
	public const string VIP_CARD_RECEIVE = "vipCardReceive";

	public const string CHANGE_AVATAR = "changeAvatar";

	public const string SPIN_CHECK = "spinCheck";
	public const string SPIN_INFO = "spinInfo";
	public const string SPIN_DO = "spinDo";
	public const string SPIN_HISTORY = "spinHistory";

	public const string REPORT_USER = "reportUser";
	public const string NEW_NOTI = "newNoti"; 
	public const string USER_STORY = "userStory";

	public const string CLAN_REGISTER = "clanRegister";
	public const string CLAN_LIST = "clanList";
	public const string CLAN_INFO = "clanInfo";
	public const string CLAN_ROOM_CONFIG = "clanRoomConfig";
	public const string CLAN_EDIT_NOTICE = "clanEditNotice";
	public const string CLAN_MEMBER_LIST = "clanMemberList";
	public const string CLAN_MEMBER_DEL = "clanMemberDel";
	public const string CLAN_MEMBER_FOLLOW = "clanMemberFollow";
	/// <summary>
	/// clanMemberUnFollow capitalises the F, unlike clanMemberFollow above it, so keep it as
	/// written.
	/// </summary>
	public const string CLAN_MEMBER_UNFOLLOW = "clanMemberUnFollow";
	public const string CLAN_BUY_TABLE = "clanBuyTable";
	public const string CLAN_CHANGE_IMG = "clanChangeImg";
	public const string CLAN_EVENT = "clanEvent";
	public const string CLAN_EVENT_CHECK = "clanEventCheck";

	public const string BEST_MATCH_PLAYER_LIST = "bestMatchPlayerList";
	public const string BEST_MATCH_LIST = "bestMatchList";
	public const string BEST_MATCH_LOG = "bestMatchLog";

	public const string COTHE_DAILY = "cotheDaily";
	public const string COTHE_DETAIL = "cotheDetail";
	public const string USER_GIAITHE = "userGiaiThe";
	public const string COTHE_RANK_DAILY = "cotheRankDaily";
	public const string COTHE_RANK = "cotheRank";
	public const string COTHE_RANKTHE = "cotheRankThe";
	public const string COTHE_DONE = "cotheDone";
	public const string COTHE_USEITEM = "cotheUseItem";
	public const string COTHE_ENERGIE = "cotheEnergie";
	public const string COTHE_FREEITEM = "cotheFreeItem";
	public const string COTHE_ADSBONUS = "cotheAdsBonus";

	public const string ADS_FREEGOLD = "adsFreeGold";
	public const string ADS_FREEEVALSCORE = "adsFreeEvalScore";

    #region LUCKY NUMBER - EVENT
    /// <summary>
    /// Unlike the other EVENT_ constants, these three values carry no event prefix: createNumber,
    /// payNumber and historyNumber.
    /// </summary>
    public const string EVENT_LUCKYNUMBER_CREATE = "createNumber";
    public const string EVENT_LUCKYNUMBER_PAY = "payNumber";
    public const string EVENT_LUCKYNUMBER_HISTORY = "historyNumber";
    #endregion
}
