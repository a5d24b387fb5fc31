using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;
using UnityEngine;
using VKSdk;
using VKSdk.WebService;

/// <summary>The game's data while it runs: the configs of the version file, the player's settings, and the
/// signed-in user with the local cache, bag, shop, friends and events that the web API's answers bring.</summary>
public class DatabaseManager : MonoBehaviour
{
    public static SGameConfig _gameConfig;
    public static SCreateRoomConfig _createRoomConfig;
    public static SClanConfig _clanConfig;
    public static SSetting _setting { get { return Instance.setting; } }

    public static DUserInfo _user;
    public static SigninType _signinType;
    public static SUserCache _userCache;
    public static DBagList _items;
    public static DFreeGold _freeGold;
    public static List<DFriendItem> _friends;
    public static DEventList _events;
    public static DClanList _clanEvents;
    public static DEventDailyAds _evDailyAds;
    public static DEventPigGold _evPigGold;

    private const string FILE_SETTING = "TUONGKY_SETTING";
    private const string FILE_USER_CACHE = "TUONGKY_USER_";
    private const string TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

    private SSetting setting;
    private List<DShopItem> shopItems = new List<DShopItem>();
    private Action<DUserInfoShort> listeners;

    private static DatabaseManager instance;
    public static DatabaseManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("DatabaseManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DatabaseManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        string json = FileHelper.LoadTextFromFile(FILE_SETTING);
        setting = string.IsNullOrEmpty(json) ? new SSetting() : JsonMapper.ToObject<SSetting>(json);
        VKAudioController.Instance.soundOn = setting.soundOn;
        VKAudioController.Instance.musicOn = setting.musicOn;
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
    }

    void OnDestroy()
    {
        if (VKWebServiceController.Instance != null)
            VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    #region Local data
    public void SaveLocalData()
    {
        FileHelper.WriteTextToFile(FILE_SETTING, JsonMapper.ToJson(setting));
        if (_userCache != null && !string.IsNullOrEmpty(_userCache.userId))
            FileHelper.WriteTextToFile(FILE_USER_CACHE + _userCache.userId, JsonMapper.ToJson(_userCache));
    }

    // The account to sign in with next time; the password (kept in Base64) only when the player keeps it.
    public void SavePassword(string username, string password, SigninType signinType)
    {
        setting.username = username;
        setting.password = setting.savePasswordOn && !string.IsNullOrEmpty(password) ? VKCommon.Base64Encode(password) : "";
        setting.signinType = (int)signinType;
        SaveLocalData();
    }

    public void UpdateSoundOn(bool isOn)
    {
        setting.soundOn = isOn;
        VKAudioController.Instance.soundOn = isOn;
        SaveLocalData();
    }

    public void UpdateMusicOn(bool isOn)
    {
        setting.musicOn = isOn;
        VKAudioController.Instance.musicOn = isOn;
        SaveLocalData();
    }

    public void UpdateEffectAttackOff(bool isOff)
    {
        setting.effectAttackOff = isOff;
        SaveLocalData();
    }

    public void UpdateOpenHiddenChessOff(bool isOff)
    {
        setting.openHiddenChessOff = isOff;
        SaveLocalData();
    }

    // Invitations from players who aren't friends are ignored for the rest of the day.
    public void UpdateIgnoreInvite(bool isIgnore)
    {
        setting.ignoreInviteDate = isIgnore ? DateTime.Now.ToString("ddMMyyyy") : "";
        SaveLocalData();
    }

    public bool IsIgnoreInvite()
    {
        return setting.ignoreInviteDate == DateTime.Now.ToString("ddMMyyyy");
    }
    #endregion

    #region User
    // After a sign-in: the user, the user's local cache, and the bag, shop, friends and events read from the web API.
    public void SetUserInfo(DUserInfo userInfo, SigninType signinType)
    {
        _user = userInfo;
        _signinType = signinType;
        string json = FileHelper.LoadTextFromFile(FILE_USER_CACHE + userInfo.userid);
        _userCache = string.IsNullOrEmpty(json) ? new SUserCache() : JsonMapper.ToObject<SUserCache>(json);
        _userCache.userId = userInfo.userid;
        _items = new DBagList() { data = new List<DBagItem>(), timeServer = DateTime.Now, timeLocal = DateTime.Now };

        VKWebServiceController.Instance.SetToken(userInfo.access_token);
        GameWebService.SendUserBagGetRequest();
        GameWebService.SendShopGetRequest(-1);
        GameWebService.SendFriendListRequest(1);
        GameWebService.SendGetFreeGoldCheckRequest();
        GameWebService.SendEventPigListRequest();
        GameWebService.SendEventDailyAdsRequest();
    }

    public void AddListener(Action<DUserInfoShort> listener)
    {
        listeners -= listener;
        listeners += listener;
    }

    public void RemoveListener(Action<DUserInfoShort> listener)
    {
        listeners -= listener;
    }

    private void UserChanged(bool isNotify = true)
    {
        if (!isNotify || listeners == null) return;
        listeners(new DUserInfoShort()
        {
            userid = _user.userid, avatar = _user.avatar, border = _user.border, display_name = _user.display_name,
            gold_money = _user.gold_money, elo = _user.elo, elo_up = _user.elo_up, user_vip = _user.user_vip
        });
    }

    public void UpdateUserGold(long gold, bool isNotify = true)
    {
        _user.gold_money = gold;
        UserChanged(isNotify);
    }

    public void UpdateUserGoldAndElo(long gold, int elo, bool isNotify = true)
    {
        _user.elo = elo;
        UpdateUserGold(gold, isNotify);
    }

    public void UpdateUserGoldAndEloUp(long gold, int eloUp, bool isNotify = true)
    {
        _user.elo_up = eloUp;
        UpdateUserGold(gold, isNotify);
    }

    public void UpdateUserDisplayname(string displayName)
    {
        _user.display_name = displayName;
        UserChanged();
    }

    public void UpdateUserAvatar(string avatar)
    {
        _user.avatar = avatar;
        UserChanged();
    }

    public void UpdateUserAvatarLink(string link)
    {
        _user.avatar_link = link;
    }

    public void UpdateUserBorder(string border)
    {
        _user.border = border;
        UserChanged();
    }

    public void UpdateUserInfo(string email, string birthday, string sex, string fullname, string address, string phone)
    {
        _user.email = email;
        _user.birthday = birthday;
        _user.sex = sex;
        _user.fullname = fullname;
        _user.address = address;
        _user.phone = phone;
    }

    // The linked accounts, as the account screen shows them.
    public void UpdateUserLinkCallania(string pid)
    {
        _user.pid = pid;
    }

    public void UpdateUserLinkTuongKy(bool isLinked)
    {
        _user.pass = isLinked;
    }

    public void UpdateUserLinkPlayNow(string deviceId)
    {
        _user.deviceid = deviceId;
    }

    // The user info holds no Facebook link: the link lives with the Facebook sign-in itself.
    public void UpdateUserLinkFacebook(string facebookId)
    {
    }

    // A VIP pack bought: the user counts as VIP (no interstitials) until the server says otherwise.
    public void SetLastVipCheck()
    {
        _user.user_vip = "1";
    }

    // The highest VIP pack (vip7, vip30, vip60) in the bag that has not expired, its days; 0 without one.
    public int GetVipLevel()
    {
        int level = 0;
        foreach (DBagItem item in GetBagItemByType(ProductType.VIP).Where(IsUsable))
        {
            int days;
            int index = item.img_id.LastIndexOf("vip", StringComparison.Ordinal);
            if (index >= 0 && int.TryParse(item.img_id.Substring(index + 3), out days)) level = Math.Max(level, days);
        }
        return level;
    }

    public bool CheckIsFriend(string userId)
    {
        return _friends != null && _friends.Any(a => a.friend_id == userId && a.status == "1");
    }

    public bool IsFriend(string userName)
    {
        return CheckIsFriend(userName);
    }

    public void SetEvent(DEventList events)
    {
        events.SortEvent();
        _events = events;
    }
    #endregion

    #region Bag
    // A card or puzzle item counts (its number kept in time_expire); any other kind lasts until a date, or for ever.
    private static bool IsCounted(ProductType type)
    {
        return type == ProductType.CARD || type == ProductType.PUZZLE;
    }

    private static bool IsPermanent(DBagItem item)
    {
        return string.IsNullOrEmpty(item.time_expire) || item.time_expire == "0";
    }

    private static bool IsUsable(DBagItem item)
    {
        return IsPermanent(item) || item.GetSecondsExpire(_items.timeServer) > 0;
    }

    public List<DBagItem> GetBagItemByType(ProductType type)
    {
        if (_items == null || _items.data == null) return new List<DBagItem>();
        return _items.data.Where(a => a.productType == type).ToList();
    }

    public DBagItem GetBagItem(ProductType type, string imgId)
    {
        return GetBagItemByType(type).FirstOrDefault(a => a.img_id == imgId);
    }

    public DBagItem GetBagItemContain(ProductType type, string imgId)
    {
        return GetBagItemByType(type).FirstOrDefault(a => a.img_id != null && a.img_id.Contains(imgId));
    }

    // The board in use: the bag's active board, else the bag's board chosen on this device; none for a new player.
    public string GetBoardUsing()
    {
        DBagItem board = GetBagItemByType(ProductType.BOARD).FirstOrDefault(a => a.active == "1");
        if (board == null && _userCache != null) board = GetBagItem(ProductType.BOARD, _userCache.board);
        return board != null ? board.img_id : "";
    }

    public void UpdateUserBoard(string imgId)
    {
        GetBagItemByType(ProductType.BOARD).ForEach(a => a.active = a.img_id == imgId ? "1" : "0");
        _userCache.board = imgId;
        SaveLocalData();
    }

    public bool CheckShopBuyedForever(string imgId, ProductType type)
    {
        DBagItem item = GetBagItem(type, imgId);
        return item != null && IsPermanent(item);
    }

    // Adds a number of a counted item, or days of any other (0 days: for ever), to the bag.
    public void AddUserItem(ProductType type, string imgId, int number, DShopItem shopItem = null)
    {
        DBagItem item = GetBagItemContain(type, imgId);
        bool isNew = item == null;
        if (isNew)
        {
            item = new DBagItem()
            {
                shopid = shopItem != null ? shopItem.shopid : "", img_id = imgId, active = "0", is_expire = "0",
                produc_name = shopItem != null ? shopItem.produc_name : imgId,
                product_type_id = ((int)type).ToString(), product_type = ((int)type).ToString(), productType = type,
                time_expire = "0"
            };
            if (_items != null) _items.data.Add(item);
        }
        if (IsCounted(type))
        {
            item.SetNumber(Math.Max(0, item.GetNumber() + number).ToString());
        }
        else if (number <= 0)
        {
            item.time_expire = "0";
        }
        else if (isNew || !IsPermanent(item))
        {
            DateTime from = _items.timeServer;
            if (!isNew && item.GetSecondsExpire(from) > 0)
                from = DateTime.ParseExact(item.time_expire, TIME_FORMAT, CultureInfo.InvariantCulture);
            item.time_expire = from.AddDays(number).ToString(TIME_FORMAT);
        }
    }

    public void ReduceUserNunberItem(ProductType type, string imgId)
    {
        AddUserItem(type, imgId, -1);
    }

    public void ReplateUserNunberItem(ProductType type, string imgId, int number)
    {
        DBagItem item = GetBagItemContain(type, imgId);
        AddUserItem(type, imgId, item == null ? number : number - item.GetNumber());
    }

    // A reward string: items split by ','; an item is "shopid-value" (a number of cards or puzzles, or days) or
    // a plain amount of gold. The items go into the bag (the gold comes with the server's money); each is returned.
    public List<DRewardItem> AddUserItemFromReward(string rewards)
    {
        List<DRewardItem> result = new List<DRewardItem>();
        if (string.IsNullOrEmpty(rewards)) return result;
        foreach (string reward in rewards.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            long gold;
            if (long.TryParse(reward.Trim(), out gold))
            {
                if (gold > 0) result.Add(ThisGameManager.GetRewardGold(gold));
                continue;
            }
            string[] parts = reward.Trim().Split('-');
            DShopItem shopItem = GetShopItemsById(parts[0]);
            if (shopItem == null) continue;
            int value = 0;
            if (parts.Length > 1) int.TryParse(parts[1], out value);
            ProductType type = shopItem.GetProductType();
            if (type == ProductType.GOLD)
            {
                result.Add(ThisGameManager.GetRewardGold(value, shopItem.img_id));
                continue;
            }
            AddUserItem(type, shopItem.img_id, value, shopItem);
            result.Add(new DRewardItem()
            {
                id = shopItem.shopid, shopid = shopItem.shopid, value = value.ToString(), time_expire = value.ToString(),
                produc_name = shopItem.produc_name, img_id = shopItem.img_id, productType = type
            });
        }
        return result;
    }
    #endregion

    #region Shop
    public List<DShopItem> GetShopItemsByType(int productType)
    {
        return shopItems.Where(a => a.IsProductType(productType)).ToList();
    }

    public DShopItem GetShopItemByImgId(ProductType type, string imgId)
    {
        return shopItems.FirstOrDefault(a => a.IsProductType((int)type) && a.img_id == imgId);
    }

    public DShopItem GetShopItemsById(string shopId)
    {
        return shopItems.FirstOrDefault(a => a.shopid == shopId);
    }
    #endregion

    // The answers that bring the user's data; the screens that asked read it from here.
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        if ((VKWebServiceStatus)wstatus != VKWebServiceStatus.OK) return;
        switch (code)
        {
            case "userBag":
                _items = JsonMapper.ToObject<DBagList>(data);
                _items.LoadData();
                _userCache.AddFirstSignInTime(_items.timeServer);
                break;
            case "shopList":
                shopItems = JsonMapper.ToObject<List<DShopItem>>(data);
                LShop.lastTimeGetShop = DateTime.Now;
                break;
            case "friendList":
                _friends = JsonMapper.ToObject<DFriendList>(data).data;
                break;
            case "freeGoldCheck":
                _freeGold = JsonMapper.ToObject<DFreeGold>(data);
                break;
            case "userInfoCheck":
                UpdateUserGold(JsonMapper.ToObject<DUserInfo>(data).gold_money);
                break;
            case "eventList":
                SetEvent(new DEventList(JsonMapper.ToObject<List<DEventItem>>(data)));
                break;
            case "eventPigList":
                _evPigGold = JsonMapper.ToObject<DEventPigGold>(data);
                break;
            case "eventPigReceive":
                GameWebService.SendEventPigListRequest();
                break;
            case "eventDailyAds":
                _evDailyAds = JsonMapper.ToObject<DEventDailyAds>(data);
                break;
            case "eventDailyAdsReceive":
                if (_evDailyAds != null) _evDailyAds.ads_count++;
                break;
            case "clanEvent":
                _clanEvents = JsonMapper.ToObject<DClanList>(data);
                break;
            case "cotheEnergie":
                ReplateUserNunberItem(ProductType.PUZZLE, "energie", JsonMapper.ToObject<DPuzzleEnergie>(data).puzzle_energie);
                break;
        }
    }
}
