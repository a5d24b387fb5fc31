/*
 * Drives the lobby's room-list tab. Init takes a LobbyFillter, decides whether the user may only
 * spectate, builds the bet dropdowns, publishes the user's lobby position and asks SfsChessManager
 * to find rooms. HandleLoadListRoom receives the result and either sends a play-now request or
 * turns the rooms into rows for the infinite scroll. ReloadListRoom then polls every two seconds,
 * refreshing or removing rows and redrawing the registered UILLobbyItem views. The button and
 * dropdown handlers change the shared _fillter before calling FindRoom or CreateRoom or opening
 * LLobbyPopup, so most of them need Init to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Entities;
using VKSdk;
using VKSdk.UI;
using Scrmizu;
using TMPro;

public class TabLLobbyRoom : MonoBehaviour
{
    [Space(20)]
    [Header("===========================================================")]
    public LLobby lLobby;

    [Space(20)]
    public GameObject goBtBack;

    [Space(20)]
    public VKObjectPoolManager roomPool;
    public VKObjectPoolManager titlePool;

    [Space(20)]
    public InfiniteScrollRect _infiniteScroll;

    [Space(20)]
    public VKButtonSlide btSlideTab;
    public Image imgGameType;

    [Space(20)]
    public TMP_Dropdown dropCreate;
    public TMP_Dropdown dropPlayNow;

    public GameObject goBtJoinRoom;

    [Space(20)]
    public GameObject goTopBar;
    public GameObject goTopHighRank;

    /// <summary>
    /// Flat row model for the infinite scroll; each entry's index equals its position in the list,
    /// and RemoveItem keeps this true by renumbering.
    /// </summary>
    List<LobbyData> _lobbyDatas;
    /// <summary>
    /// Row views registered through AddLobbyItem; each one is redrawn on every reload tick.
    /// </summary>
    List<UILLobbyItem> uiItems;

    string strPlayNowAll;

    [HideInInspector]
    public LobbyFillter _fillter;
    /// <summary>
    /// Counts polling ticks since the last list load; once it passes five, polling stops and a
    /// fresh FindRoom is requested instead.
    /// </summary>
    int countReload;

    /// <summary>
    /// Bets from the game info that fall inside the filter's gold range; strBets holds the same
    /// amounts, formatted for display, in the same order.
    /// </summary>
    List<int> bets;
    List<string> strBets;

    /// <summary>
    /// Set once, so the speed slide tab is reset to index 0 only on the first load that is not a
    /// hot match.
    /// </summary>
    bool isFirstRoom;

    [HideInInspector]
    public LGamePlay lGamePlay;

    /// <summary>
    /// Cancels the pending two-second reload so its callback does not run while the tab is hidden.
    /// </summary>
    void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }

    #region BUTTON CLICK -----------
    public void BtPlayNowClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // HandleLoadListRoom checks this flag when the find result arrives and turns it into a
        // PlayNowBet request.
        _fillter.isPlayNow = true;
        VKLayerController.Instance.ShowLoading();
        SfsChessManager.Instance.FindRoom();
    }

    public void BtRefreshClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // When a find may be sent now, the list is rebuilt from the server's answer; otherwise the
        // current rows are refreshed locally and HardFindRoom is called.
        if (SfsChessManager.Instance.CheckCanFindRoom())
        {
            VKLayerController.Instance.ShowLoading();
            SfsChessManager.Instance.FindRoom();
        }
        else
        {
            ReloadListRoom();
            SfsChessManager.Instance.HardFindRoom();
        }
    }

    public void BtJoinRoomClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LLobbyPopup lLobbyPopup = (LLobbyPopup)VKLayerController.Instance.ShowLayer("LLobbyPopup");
        lLobbyPopup.InitJoinRoom(_fillter);
    }

    public void BtBackClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        lLobby.OpenTabChoice();
    }

    public void OnTabNhanhChamChange()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Slide index 0 clears isCoNhanh and any other index sets it; the list is then fetched
        // again with that value.
        _fillter.isCoNhanh = btSlideTab.currentIndex != 0;

        VKLayerController.Instance.ShowLoading();
        SfsChessManager.Instance.FindRoom();
    }

    public void OnDropDownCreateChange(TMP_Text txt)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        int value = VKCommon.ConvertStringMoneyToNumber(txt.text);

        // A selected text that converts to 0 opens the create popup with the current bet list; any
        // other amount becomes the room bet.
        if (value == 0)
        {
            dropCreate.Hide();

            LLobbyPopup lLobbyPopup = (LLobbyPopup)VKLayerController.Instance.ShowLayer("LLobbyPopup");
            lLobbyPopup.InitCreateBoard(_fillter.isCoUp, _fillter.roomName, strBets);
        }
        else
        {
            _fillter.bet = value;
            dropCreate.Hide();

            if (_fillter.bet > DatabaseManager._user.gold_money)
            {
                LPopup.OpenPopup(LPopupType.NOTIFICATION, "50_PopupContents/GP_NOTENOUGH_GOLD", LPopupType.PURCHASE, LPopupType.SKIP, (isOk) =>
                {
                    if (isOk)
                    {
                        MenuBarController.Instance.OpenTabShop();
                    }
                });
            }
            else
            {
                SGameConfig sGameConfig = DatabaseManager._gameConfig;
                // Game, turn and add times all come from the one set of config values that
                // isCoNhanh selects.
                int gameTime = _fillter.isCoNhanh ? sGameConfig.coNhanhGameTime : sGameConfig.coChamGameTime;
                int turnTime = _fillter.isCoNhanh ? sGameConfig.coNhanhTurnTime : sGameConfig.coChamTurnTime;
                int addTime = _fillter.isCoNhanh ? sGameConfig.coNhanhAddTime : sGameConfig.coChamAddTime;
                // The room name is the filter's name (empty when unset) followed by six random
                // characters; isRankMatch copies isCoUp.
                SfsRoomConfig config = new SfsRoomConfig
                {
                    roomName = (string.IsNullOrEmpty(_fillter.roomName) ? "" : _fillter.roomName) + VKCommon.RandomString(6),
                    isCoUp = _fillter.isCoUp,
                    isRankMatch = _fillter.isCoUp,
                    roomBet = _fillter.bet,
                    gameTime = gameTime,
                    turnTime = turnTime,
                    addTime = addTime
                };
                SfsChessManager.Instance.CreateRoom(config);
            }
        }
    }

    public void OnDropDownPlayNowChange(TMP_Text txt)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        int value = VKCommon.ConvertStringMoneyToNumber(txt.text);

        // A text that converts to 0 opens the join popup, except the ALL_BET entry, which falls
        // through and sets betPlayNow to 0.
        if (value == 0 && !txt.text.Equals(strPlayNowAll))
        {
            dropPlayNow.Hide();

            LLobbyPopup lLobbyPopup = (LLobbyPopup)VKLayerController.Instance.ShowLayer("LLobbyPopup");
            lLobbyPopup.InitJoinRoom(_fillter, false);
        }
        else
        {
            _fillter.betPlayNow = value;
            dropPlayNow.Hide();

            // Because && binds tighter than ||, a betPlayNow of 0 needs gold to cover betMin, and
            // any other amount needs gold to cover betPlayNow. Example: betPlayNow 0, betMin 100
            // and gold 50 show the not-enough-gold popup.
            if (_fillter.betPlayNow == 0 && _fillter.betMin > DatabaseManager._user.gold_money || _fillter.betPlayNow > DatabaseManager._user.gold_money)
            {
                LPopup.OpenPopup(LPopupType.NOTIFICATION, "50_PopupContents/GP_NOTENOUGH_GOLD", LPopupType.PURCHASE, LPopupType.SKIP, (isOk) =>
                {
                    if (isOk)
                    {
                        MenuBarController.Instance.OpenTabShop();
                    }
                });
            }
            else
            {
                _fillter.isPlayNow = true;
                VKLayerController.Instance.ShowLoading();
                SfsChessManager.Instance.FindRoom();
            }
        }
    }
    #endregion






    #region PUBLIC API --------------
    public void Init(LobbyFillter fillter)
    {
        MenuBarController.Instance.HideNotify();

        // The filter is a reference type and is kept as passed, so later changes made here are
        // visible through the caller's object.
        _fillter = fillter;

        if(string.IsNullOrEmpty(_fillter.roomName))
        {
            _fillter.roomName = "";
        }

        // Must run before LoadUI, which reads isOnlyViewer to choose between the join button and
        // the dropdowns.
        ReCheckElo();

        if(_lobbyDatas == null)
        {
            _lobbyDatas = new List<LobbyData>();
        }

        if(uiItems == null)
        {
            uiItems = new List<UILLobbyItem>();
        }

        // Resets polling so a count left from an earlier session does not stop reloading early.
        countReload = 0;
        LoadUI();

        // Back is shown for hot matches, or whenever isCoUp is false.
        goBtBack.SetActive(_fillter.isHotMatch || !_fillter.isCoUp);
        gameObject.SetActive(true);

        SetPosition();

        SfsChessManager.Instance.FindRoom();
    }

    /// <summary>
    /// Hides every optional control first. It then shows the high-rank bar for hot matches;
    /// otherwise it shows the top bar and either the dropdowns or, for viewer-only users, just the
    /// join button.
    /// </summary>
    void LoadUI()
    {
        goTopBar.SetActive(false);
        goTopHighRank.SetActive(false);
        goBtJoinRoom.SetActive(false);
        dropPlayNow.gameObject.SetActive(false);
        dropCreate.gameObject.SetActive(false);

        if(_fillter.isHotMatch)
        {
            goTopHighRank.SetActive(true);
        }
        else
        {
            if(!isFirstRoom)
            {
                isFirstRoom = true;
                btSlideTab.Init(0);
            }

            _fillter.isCoNhanh = btSlideTab.currentIndex != 0;

            goTopBar.SetActive(true);

            goBtJoinRoom.SetActive(_fillter.isOnlyViewer);
            dropPlayNow.gameObject.SetActive(!_fillter.isOnlyViewer);
            dropCreate.gameObject.SetActive(!_fillter.isOnlyViewer);

            imgGameType.sprite = AssetStaticManager.Instance.GetSpriteGameType(_fillter.isCoUp);

            bets = new List<int>();
            strBets = new List<string>();
            // Keeps bets from goldMin to goldMax inclusive; betMin takes the first kept bet, so
            // the order from GetNumberBets decides it.
            foreach (var bet in SfsChessManager._gameInfo.GetNumberBets())
            {
                if (bet >= _fillter.goldMin && (bet <= _fillter.goldMax))
                {
                    bets.Add(bet);
                    strBets.Add(VKCommon.ConvertStringMoney(bet, ","));
                }
            }

            _fillter.betMin = bets[0];

            List<string> createBetStrings = new List<string>();
            createBetStrings.AddRange(strBets);
            createBetStrings.Insert(0, VKLanguage.GetI2LanguageTranslation("CREATE_YOUR_ROOM"));

            VKCommon.LoadDropDownMenu(createBetStrings, dropCreate, 0);

            strPlayNowAll = VKLanguage.GetI2LanguageTranslation("ALL_BET");

            // Example with bets 100 and 500: the create menu lists CREATE_YOUR_ROOM, 100, 500. The
            // play-now menu swaps the first entry for ALL_BET and puts JOIN_ROOM before it, giving
            // JOIN_ROOM, ALL_BET, 100, 500.
            createBetStrings.RemoveAt(0);
            createBetStrings.Insert(0, strPlayNowAll);
            createBetStrings.Insert(0, VKLanguage.GetI2LanguageTranslation("JOIN_ROOM"));
            VKCommon.LoadDropDownMenu(createBetStrings, dropPlayNow, 0);
        }
    }

    /// <summary>
    /// Hot matches leave the viewer flag as it was. Otherwise the user is viewer-only when their
    /// rating for the room type is below eloMin, or above eloMax while eloMax is under 1500.
    /// Example: eloMin 1000, eloMax 1200 and rating 1300 give viewer-only, but an eloMax of 2000
    /// never caps.
    /// </summary>
    void ReCheckElo()
    {
        if(_fillter.isHotMatch)
        {
            return;
        }

        if(_fillter.isCoUp)
        {
            _fillter.isOnlyViewer = DatabaseManager._user.elo_up < _fillter.eloMin || (_fillter.eloMax < 1500 && DatabaseManager._user.elo_up > _fillter.eloMax);
        }
        else
        {
            _fillter.isOnlyViewer = DatabaseManager._user.elo < _fillter.eloMin || (_fillter.eloMax < 1500 && DatabaseManager._user.elo > _fillter.eloMax);
        }
    }

    /// <summary>
    /// Hot matches get LLobbyHigh. Otherwise an eloMax above 99990 gives LLobbyRoom2, above 1090
    /// gives LLobbyRoom1, and anything lower gives LLobby; each key gets Up appended when isCoUp is
    /// set. Example: eloMax 1200 with isCoUp gives LLobbyRoom1Up.
    /// </summary>
    void SetPosition()
    {
        if (_fillter.isHotMatch)
        {
            LInvite._positionFillter = "LLobbyHigh" + (_fillter.isCoUp ? "Up" : "");
        }
        else
        {
            if (_fillter.eloMax > 99990)
            {
                LInvite._positionFillter = "LLobbyRoom2" + (_fillter.isCoUp ? "Up" : "");
            }
            else if (_fillter.eloMax > 1090)
            {
                LInvite._positionFillter = "LLobbyRoom1" + (_fillter.isCoUp ? "Up" : "");
            }
            else
            {
                LInvite._positionFillter = "LLobby" + (_fillter.isCoUp ? "Up" : "");
            }
        }
        
        // The key stored in LInvite._positionFillter is also sent through UpdateUserPosition;
        // ClearUI empties the stored value.
        SfsChessManager.Instance.UpdateUserPosition(LInvite._positionFillter);
        VKAnalytics.TrackScreenView("LLobby");
    }







    /// <summary>
    /// Leaves the tab: clears the stored position, stops polling and hides the object.
    /// </summary>
    public void ClearUI()
    {
        LInvite._positionFillter = "";
        LeanTween.cancel(gameObject);
        gameObject.SetActive(false);
    }



    public void HandleLoadListRoom()
    {
        // _fillter is only set by Init, so before Init the result is ignored.
        if(_fillter == null)
        {
            return;
        }

        if(_fillter.isPlayNow)
        {
            // The flag is cleared first so the next list result is shown as a list rather than
            // repeating PlayNowBet.
            _fillter.isPlayNow = false;
            SfsChessManager.Instance.PlayNowBet(_fillter.isCoUp, _fillter.betPlayNow, _fillter.isCoNhanh, _fillter.betMin, _fillter.eloMin, _fillter.eloMax, _fillter.roomName);
        }
        else
        {
            if (_fillter.isHotMatch)
            {
                LoadListRoomData(SfsChessManager.Instance.sfsRoomAllList.FindHotRoomsFull(_fillter.eloMin, _fillter.eloMax));
            }
            else
            {
                LoadListRoomData(SfsChessManager.Instance.sfsRoomAllList.FindBetRooms(_fillter.isCoUp, _fillter.isCoNhanh, _fillter.roomName));
            }

            // Cancelling before scheduling leaves a single polling chain running from this point.
            countReload = 0;
            LeanTween.cancel(gameObject);
            LeanTween.delayedCall(gameObject, 2f, () =>
            {
                ReloadListRoom();
            });
        }
    }

    /// <summary>
    /// Turns rooms into rows. Whenever a room's tournamentId differs from the one before (starting
    /// at 0), a title row of size 80 is added, then a room row of size 130; a final spacer row of
    /// size 220 holds neither. Example: tournament ids 0, 5, 5 give room, title, room, room,
    /// spacer, with indexes 0 to 4.
    /// </summary>
    public void LoadListRoomData(List<SfsRoom> sfsRooms)
    {
        _lobbyDatas.Clear();
        
        int tournamentId = 0;
        int index = 0;

        for(int i = 0; i < sfsRooms.Count; i++)
        {
            SfsRoom uiRoom = sfsRooms[i];

            if(tournamentId != uiRoom.sfsRoomDetail.tournamentId)
            {
                tournamentId = uiRoom.sfsRoomDetail.tournamentId;
                // An empty tournament name falls back to the translated NORMAL_ROOM heading.
                string strTitle = string.IsNullOrEmpty(uiRoom.sfsRoomDetail.tournamentName) ? VKLanguage.GetI2LanguageTranslation("NORMAL_ROOM") : uiRoom.sfsRoomDetail.tournamentName;
                _lobbyDatas.Add(new LobbyData
                {
                    index = index,
                    size = 80,
                    strTitle = strTitle
                });
                index++;
            }

            _lobbyDatas.Add(new LobbyData
            {
                index = index,
                size = 130,
                sfsRoom = uiRoom
            });

            
            index++;
        }

        _lobbyDatas.Add(new LobbyData
        {
            index = index,
            size = 220
        });

        // The scroll position is read before the data is replaced and restored afterwards, so a
        // refresh does not move the view.
        float olpos = _infiniteScroll.CurrentPosition;
        _infiniteScroll.SetItemData(_lobbyDatas);
        _infiniteScroll.MovePosition(olpos);
    }






    /// <summary>
    /// Polling tick. Calls one to six refresh the rows and schedule the next tick; the seventh sees
    /// countReload at 6, requests FindRoom instead and schedules nothing.
    /// </summary>
    public void ReloadListRoom()
    {
        Debug.Log("ReloadListRoom");
        if(countReload > 5)
        {
            SfsChessManager.Instance.FindRoom();
            return;
        }

        countReload++;

        // Walks backwards so RemoveAt only shifts entries already visited; title and spacer rows
        // have no sfsRoom and are skipped.
        for (int i = _lobbyDatas.Count - 1; i >= 0; i--)
        {
            LobbyData lobbyData = _lobbyDatas[i];

            if(lobbyData.sfsRoom == null)
            {
                continue;
            }

            if(lobbyData.sfsRoom.room == null)
            {
                RemoveItem(lobbyData.index);
                continue;
            }

            // A room SfsChessManager no longer knows loses its row; otherwise the shared SfsRoom
            // is refreshed in place, and the views below read from it.
            Sfs2X.Entities.Room room = SfsChessManager.Instance.GetRoomById(lobbyData.sfsRoom.room.Id);
            if(room == null)
            {
                RemoveItem(lobbyData.index);
                continue;
            }

            lobbyData.sfsRoom.Reload(room);
        }

        // Registered views redraw from their SfsRoom; inactive ones skip inside ReloadRoom.
        uiItems.ForEach(a => a.ReloadRoom());

        LeanTween.delayedCall(gameObject, 2f, () =>
        {
            ReloadListRoom();
        });
    }


    /// <summary>
    /// Removes the row from both the model and the scroll, then renumbers the later rows so each
    /// index still matches its position. Any exception from these steps is caught and ignored.
    /// </summary>
    public void RemoveItem(int index)
    {
        try
        {
            _lobbyDatas.RemoveAt(index);
            _infiniteScroll.RemoveAtItemData(index);

            for(int i = index; i < _lobbyDatas.Count; i++)
            {
                _lobbyDatas[i].index = i;
            }

        } catch(Exception)
        {

        }
    }

    #endregion

    #region LOGIC --------------

    /// <summary>
    /// Each row view calls this when it receives data, so a reused view is registered only once.
    /// </summary>
    public void AddLobbyItem(UILLobbyItem uiItem)
    {
        if(!uiItems.Contains(uiItem))
        {
            uiItems.Add(uiItem);
        }
    }

    /// <summary>
    /// Requests a fresh room list and sends the position key again.
    /// </summary>
    public void HardReloadLobby()
    {
        SfsChessManager.Instance.FindRoom();
        SetPosition();
    }

    #endregion

    /// <summary>
    /// Viewer-only filters join as a spectator. A missing room shows a popup and removes its row,
    /// and LAG only shows a popup. Any other status re-reads the room and redraws its row, adding a
    /// shop prompt for NOT_ENOUGH_MONEY.
    /// </summary>
    public void SelectRoom(UILLobbyRoom uiRoom)
    {
        JoinRoomStatus joinRoomStatus = JoinRoomStatus.ROOM_MISING;

        if (_fillter.isOnlyViewer)
        {
            joinRoomStatus = SfsChessManager.Instance.JoinRoomAction(uiRoom.sfsRoom.room.Id, asSpectator: true);
        } else
        {
            joinRoomStatus = SfsChessManager.Instance.JoinRoomAction(uiRoom.sfsRoom.room.Id);
        }

        if(joinRoomStatus == JoinRoomStatus.ROOM_MISING)
        {
            LPopup.OpenPopup(LPopupType.NOTIFICATION, "50_PopupContents/GP_ROOM_REMOVED", true);
            uiRoom.uiItem.RemoveItem();
        }
        else if(joinRoomStatus == JoinRoomStatus.LAG)
        {
            LPopup.OpenPopup(LPopupType.NOTIFICATION, "50_PopupContents/SYS_UNSTABLE_CONNECTION", true);
        }
        else
        {
            uiRoom.sfsRoom.Reload(SfsChessManager.Instance.GetRoomById(uiRoom.sfsRoom.room.Id));
            uiRoom.LoadInfo();

            if (joinRoomStatus == JoinRoomStatus.NOT_ENOUGH_MONEY)
            {
                LPopup.OpenPopup(LPopupType.NOTIFICATION, "50_PopupContents/GP_NOTENOUGH_GOLD", LPopupType.PURCHASE_NOW, LPopupType.SKIP, (isOk) =>
                {
                    if (isOk)
                    {
                        MenuBarController.Instance.OpenTabShop();
                    }
                });
            }
        }
    }
}
