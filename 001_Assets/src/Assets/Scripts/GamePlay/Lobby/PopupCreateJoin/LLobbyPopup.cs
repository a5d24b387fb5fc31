/*
 * Runs the lobby's create-room and join-room popup. A caller opens it with InitCreateBoard or
 * InitJoinRoom, which activate one of the two panels and fill its fields. Creating validates the
 * bet, saves the settings to the user cache and closes the popup; OnLayerPopupCloseDone sends the
 * room to SfsChessManager once closing is done, guarded by actionCreate. Joining reads the typed
 * id and password, works out spectator mode from the lobby filter, and shows a popup for a missing
 * room, lag or too little gold.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;

public class LLobbyPopup : VKLayer
{
    [Space(20), Header("===========================================================")]
    [Header("CREATE ROOM")]
    public VKButtonSlide vkTabSlide;

    [Space(20)]
    public GameObject goCreateRoom;
    /// <summary>
    /// Each dropdown index maps to a list in config (gameTimes, turnTimes, overTimes, addTimes);
    /// dropBet instead is read back from its caption text.
    /// </summary>
    public Dropdown dropBet;
    public Dropdown dropGameTime;
    public Dropdown dropTurnTime;
    public Dropdown dropOverTime;
    public Dropdown dropAddTime;

    [Space(20)]
    public GameObject goOverTime;
    public GameObject goAddTime;

    [Space(20)]
    public InputField inpRoomPass;

    /// <summary>
    /// The chosen game type is the button that is non-interactable; a non-interactable btCoUp means
    /// isCoUp.
    /// </summary>
    [Space(20)]
    public Button btCoNgua;
    public Button btCoUp;

    [Header("JOIN ROOM")]
    [Space(40)]
    public GameObject goJoinRoom;

    public InputField inpJoinRoomID;
    public InputField inpJoinRoomPass;
    /// <summary>
    /// Set when InitJoinRoom receives a room id, which also locks the id field; it is passed on to
    /// JoinRoomAction.
    /// </summary>
    bool onlyPass = false;
    bool asSpectator = false;
    SCreateRoomConfig config;

    /// <summary>
    /// Friend rooms are created in the "friends" group and are never rank matches; only the
    /// callback overload of InitCreateBoard sets this.
    /// </summary>
    bool isFriend;
    string strRoomPass;
    /// <summary>
    /// Built by InitCreateBoard, updated from the dropdowns on create, and sent in
    /// OnLayerPopupCloseDone.
    /// </summary>
    SfsRoomConfig sfsRoomConfig;

    /// <summary>
    /// Set only after a create request passes validation, and cleared on show and after use, so
    /// closing the popup any other way creates nothing.
    /// </summary>
    bool actionCreate = false;
    Action onCreateCallback;
    LobbyFillter _fillter;

    #region --- CORE ---

    public override void StartLayer()
    {
        base.StartLayer();
        // Must be set before InitCreateBoard runs, because that method reads every time list from
        // it.
        config = DatabaseManager._createRoomConfig;
        vkTabSlide.Init(0);

        goOverTime.SetActive(true);
        goAddTime.SetActive(false);
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        actionCreate = false;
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

    public override void OnLayerPopupCloseDone()
    {
        base.OnLayerPopupCloseDone();

        if (actionCreate)
        {
            // Only isCoUp rooms are rank matches, and friend rooms never are.
            sfsRoomConfig.isRankMatch = sfsRoomConfig.isCoUp;
            if (isFriend)
            {
                sfsRoomConfig.isRankMatch = false;
            }
            SfsChessManager.Instance.CreateRoom(sfsRoomConfig, isFriend ? "friends" : "games", strRoomPass);
            actionCreate = false;
        }
    }

    public override void HideLayer()
    {
        base.HideLayer();
        ClearUI();
        onCreateCallback = null;
    }

    #endregion

    #region --- SET UI ---

    public void BtCloseClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtCreateRoomClickListener()
    {

        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        strRoomPass = inpRoomPass.text.Trim();

        // The bet is converted from the caption's money string; each time value is looked up by
        // its dropdown's selected index.
        sfsRoomConfig.roomBet = VKCommon.ConvertStringMoneyToNumber(dropBet.captionText.text);
        sfsRoomConfig.gameTime = config.gameTimes[dropGameTime.value];
        sfsRoomConfig.turnTime = config.turnTimes[dropTurnTime.value];

        // Tab 0 uses an end-game overtime with no per-move add; the other tab uses a per-move add
        // with no overtime, so one of the two is always 0.
        if (vkTabSlide.currentIndex == 0)
        {
            sfsRoomConfig.addTime = 0;
            sfsRoomConfig.addEndGameTime = config.overTimes[dropOverTime.value];
        }
        else
        {
            sfsRoomConfig.addTime = config.addTimes[dropAddTime.value];
            sfsRoomConfig.addEndGameTime = 0;
        }

        // With a fixed type the buttons are disabled, so isCoUp keeps the value InitCreateBoard
        // set.
        if (btCoUp.enabled)
        {
            sfsRoomConfig.isCoUp = !btCoUp.interactable;
        }

        // Settings are cached before the checks below, so a rejected bet is still preselected next
        // time.
        var userCache = DatabaseManager._userCache;
        if (userCache != null)
        {
            userCache.roomNormal = new SUserCacheRoomConfig
            {
                roomBet = sfsRoomConfig.roomBet,
                gameTime = sfsRoomConfig.gameTime,
                turnTime = sfsRoomConfig.turnTime,
                addTime = sfsRoomConfig.addTime,
                addEndGameTime = sfsRoomConfig.addEndGameTime,
                isCoUp = sfsRoomConfig.isCoUp
            };
        }

        // The bet must not exceed the user's gold and must be at least 1000; either failure leaves
        // the popup open.
        if (sfsRoomConfig.roomBet > DatabaseManager._user.gold_money)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/CR_GOLD_NOTENOUGHT", VKNotifyController.TypeNotify.Error);
            return;
        }

        if (sfsRoomConfig.roomBet < 1000)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/CR_ROOMBET_MIN", VKNotifyController.TypeNotify.Error);
            return;
        }

        // The callback runs before Close, and the room itself is created only after the close has
        // finished.
        actionCreate = true;
        if (onCreateCallback != null)
        {
            onCreateCallback.Invoke();
        }
        Close();
    }

    public void BtGameTypeClickListener(Button btSelected)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // The clicked button becomes non-interactable and the other one interactable again.
        btSelected.interactable = false;
        if (btSelected == btCoNgua)
        {
            btCoUp.interactable = true;
            return;
        }
        btCoNgua.interactable = true;
    }

    #endregion

    #region --- JOIN ROOM ---

    public void BtJoinRoomClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        string strRoomID = inpJoinRoomID.text.Trim();
        string strRoomPass = inpJoinRoomPass.text.Trim();

        // TryParse leaves 0 for text that is not a number, so only a negative id is rejected here.
        int roomID = 0;
        int.TryParse(strRoomID, out roomID);
        if (roomID < 0)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/CR_ID_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }

        Room room = SfsChessManager.Instance.GetRoomById(roomID);
        // A password is demanded only when the room is found and is password protected.
        if (room != null && room.IsPasswordProtected && string.IsNullOrEmpty(strRoomPass))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/CR_PASSWORD_REQUIRE", VKNotifyController.TypeNotify.Error);
            return;
        }

        // With a filter, its viewer-only flag replaces the asSpectator value from InitJoinRoom,
        // and a player joining a room whose type or elo range does not match the filter is made a
        // spectator. Without a filter, the InitJoinRoom value stands.
        if (_fillter != null)
        {
            asSpectator = _fillter.isOnlyViewer;
            if (room != null && !asSpectator)
            {
                var roomCheck = new SfsRoom(room);
                if (roomCheck.sfsRoomDetail.isCoUp != _fillter.isCoUp ||
                    !roomCheck.sfsRoomDetail.IsEloOk(_fillter.eloMin, _fillter.eloMax))
                {
                    asSpectator = true;
                }
            }
        }

        JoinRoomStatus status = JoinRoomStatus.SUCCESS;
        if (onlyPass)
        {
            status = SfsChessManager.Instance.JoinRoomAction(roomID, strRoomPass, asSpectator, true, -99);
        }
        else
        {
            status = SfsChessManager.Instance.JoinRoomAction(roomID, strRoomPass, asSpectator, false, -99);
        }

        // The popup closes before any status popup opens; SUCCESS shows nothing here.
        Close();
        if (status == JoinRoomStatus.ROOM_MISING)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED", true);
        }
        else if (status == JoinRoomStatus.LAG)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/SYS_UNSTABLE_CONNECTION", true);
        }
        else if (status == JoinRoomStatus.NOT_ENOUGH_MONEY)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_NOTENOUGH_GOLD", "PURCHASE_NOW", "SKIP", isOk =>
            {
                if (isOk)
                    MenuBarController.Instance.OpenTabShop(0);
            });
        }
    }
    #endregion

    #region --- CALL BACK ---

    public void OnTabChange()
    {
        goOverTime.SetActive(vkTabSlide.currentIndex == 0);
        goAddTime.SetActive(vkTabSlide.currentIndex != 0);
        VKAudioController.Instance.PlaySound("tabclick_1", false);
    }
    #endregion

    #region --- FUNCTION ---

    public void ClearUI()
    {
        goCreateRoom.SetActive(false);
        goJoinRoom.SetActive(false);
    }

    /// <summary>
    /// Order matters: the other overload resets isFriend to false, so it is set to true only after
    /// that call. The callback runs on a valid create and is cleared on hide.
    /// </summary>
    public void InitCreateBoard(bool isCoUpTemp, string rName, List<string> bets, Action callback)
    {
        onCreateCallback = callback;
        InitCreateBoard(isCoUpTemp, rName, bets, false);
        isFriend = true;
    }

    public void InitCreateBoard(bool isCoUpTemp, string rName, List<string> bets, bool fixedType = false)
    {
        isFriend = false;
        goCreateRoom.SetActive(true);

        // Defaults for when the cache has no saved room: bet 1000, game time 600, turn time 120,
        // and a random 6-character name, prefixed by rName when one is given.
        sfsRoomConfig = new SfsRoomConfig
        {
            roomName = VKCommon.RandomString(6),
            roomBet = 1000,
            gameTime = 600,
            turnTime = 120,
            addTime = 0,
            addEndGameTime = 0,
            isRankMatch = isCoUpTemp,
            isCoUp = isCoUpTemp
        };

        if (!string.IsNullOrEmpty(rName))
        {
            sfsRoomConfig.roomName = rName + sfsRoomConfig.roomName;
        }

        // The saved bet and times replace the defaults, but isCoUp still comes from the argument.
        var userCache = DatabaseManager._userCache;
        if (userCache != null && userCache.roomNormal != null)
        {
            sfsRoomConfig.roomBet = userCache.roomNormal.roomBet;
            sfsRoomConfig.gameTime = userCache.roomNormal.gameTime;
            sfsRoomConfig.turnTime = userCache.roomNormal.turnTime;
            sfsRoomConfig.addTime = userCache.roomNormal.addTime;
            sfsRoomConfig.addEndGameTime = userCache.roomNormal.addEndGameTime;
        }

        // A saved add time above 0 opens the second tab, matching how BtCreateRoomClickListener
        // sets only one of the two times.
        vkTabSlide.Init(sfsRoomConfig.addTime > 0 ? 1 : 0);
        goOverTime.SetActive(vkTabSlide.currentIndex == 0);
        goAddTime.SetActive(vkTabSlide.currentIndex != 0);

        // load bet
        int betSelect = 0;
        string strBetCache = VKCommon.ConvertStringMoney(sfsRoomConfig.roomBet, ",");
        // The cached bet is formatted with a comma separator and matched against the given
        // strings; no match selects the first bet.
        betSelect = bets.IndexOf(strBetCache);
        if (betSelect < 0 || betSelect >= bets.Count)
        {
            betSelect = 0;
        }
        VKCommon.LoadDropDownMenu(bets, dropBet, betSelect);

        // load time 
        List<string> times = new List<string>();
        for (int i = 0; i < config.gameTimes.Count; i++)
        {
            times.Add(VKCommon.ConvertIntegerToTimeString(config.gameTimes[i]));
        }
        // An unmatched game time falls back to index 2, which needs at least three entries in
        // config.gameTimes; the turn time below uses the same rule.
        betSelect = config.gameTimes.IndexOf(sfsRoomConfig.gameTime);
        if (betSelect < 0 || betSelect >= config.gameTimes.Count)
        {
            betSelect = 2;
        }
        VKCommon.LoadDropDownMenu(times, dropGameTime, betSelect);

        // load time
        times = new List<string>();
        for (int i = 0; i < config.turnTimes.Count; i++)
        {
            times.Add(VKCommon.ConvertIntegerToTimeString(config.turnTimes[i]));
        }
        betSelect = config.turnTimes.IndexOf(sfsRoomConfig.turnTime);
        if (betSelect < 0 || betSelect >= config.turnTimes.Count)
        {
            betSelect = 2;
        }
        VKCommon.LoadDropDownMenu(times, dropTurnTime, betSelect);

        // load time
        times = new List<string>();
        for (int i = 0; i < config.overTimes.Count; i++)
        {
            times.Add(VKCommon.ConvertIntegerToTimeString(config.overTimes[i]));
        }
        betSelect = config.overTimes.IndexOf(sfsRoomConfig.addEndGameTime);
        if (betSelect < 0 || betSelect >= config.overTimes.Count)
        {
            // An unmatched overtime selects the last entry; an unmatched add time below selects
            // the second-to-last.
            betSelect = config.overTimes.Count - 1;
        }
        VKCommon.LoadDropDownMenu(times, dropOverTime, betSelect);

        // load time
        times = new List<string>();
        for (int i = 0; i < config.addTimes.Count; i++)
        {
            times.Add(VKCommon.ConvertIntegerToTimeString(config.addTimes[i], true));
        }
        betSelect = config.addTimes.IndexOf(sfsRoomConfig.addTime);
        if (betSelect < 0 || betSelect >= config.addTimes.Count)
        {
            betSelect = config.addTimes.Count - 2;
        }
        VKCommon.LoadDropDownMenu(times, dropAddTime, betSelect);


        // With fixedType both buttons are disabled and only tinted to show the type. Otherwise the
        // chosen type's button is made non-interactable, as BtGameTypeClickListener does.
        btCoNgua.enabled = !fixedType;
        btCoUp.enabled = !fixedType;
        if (fixedType)
        {
            btCoNgua.image.color = isCoUpTemp ? btCoNgua.colors.normalColor : btCoNgua.colors.disabledColor;
            btCoUp.image.color = isCoUpTemp ? btCoUp.colors.disabledColor : btCoUp.colors.normalColor;
        }
        else
        {
            btCoNgua.interactable = isCoUpTemp;
            btCoUp.interactable = !isCoUpTemp;
        }
    }

    public void InitJoinRoom(LobbyFillter fillter, bool asSpectator = false, int roomId = 0)
    {
        goJoinRoom.SetActive(true);
        this.asSpectator = asSpectator;

        _fillter = fillter;
        inpJoinRoomPass.text = "";
        // A room id above 0 fills and locks the id field and sets onlyPass, so only the password
        // is typed.
        if (roomId > 0)
        {
            onlyPass = true;
            inpJoinRoomID.interactable = false;
            inpJoinRoomID.text = roomId.ToString();
        }
        else
        {
            onlyPass = false;
            inpJoinRoomID.interactable = true;
            inpJoinRoomID.text = "";
        }
    }

    #endregion
}
