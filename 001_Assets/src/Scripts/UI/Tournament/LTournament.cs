/*
 * Drives the tournament screen, a layer that switches among a menu tab, a detail header with four
 * sub-tabs (rule, standings, match, player) and a match-info overlay. Web-service replies, routed
 * by code, fill the shared fields _tournament, _matchList and _groupData, then tell whichever tab
 * is active to reload. SmartFox room-search results are flattened separately into _lobbyDatas, a
 * list of header, room and footer rows for the menu's lobby list. A coroutine refreshes the known
 * rooms every 2.5 seconds and asks for a full room search once the elapsed total passes 11
 * seconds. ShowLayer attaches the listeners and the room-search event, and HideLayer removes them.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.Events;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LTournament : VKLayer
{
    [Space(20f)]
    [Header("===========================================================")]
    public TabLTournamentMenu tabMenu;
    public TabLTournamentDetail tabDetail;
    public TabLTournamentRule tabRule;
    public TabLTournamentPlayer tabPlayer;
    public TabLTournamentStandings tabStandings;
    public TabLTournamentMatch tabMatch;
    public TabLTournamentMatchInfo tabMatchInfo;

    /// <summary>
    /// Shared state that the tabs read. OpenMenu resets all four, and _tournamentItem is assigned
    /// outside this class but used by the register reply.
    /// </summary>
    public DTournamentData _tournament;
    public DTournamentItem _tournamentItem;
    public DTournamentMatchList _matchList;
    public List<DTournamentGroup> _groupData;

    /// <summary>
    /// Rows for the lobby list: size 80 for a group title, 130 for a room and 220 for the trailing
    /// footer row. The menu tab removes rows by the same positions, so the two lists must stay in
    /// step.
    /// </summary>
    public List<LobbyData> _lobbyDatas;
    private IEnumerator ieAutoReloadLobby;

    /// <summary>
    /// Interval between room refreshes. The coroutine adds it to a running total that is compared
    /// against timeReloadLobby.
    /// </summary>
    private float timeReloadRoom = 2.5f;// 2.5s once

    private float timeReloadLobby = 11f;// 11s once

    /// <summary>
    /// Stay at zero until StartLayer sets them to 16 and 16 on iPad, or 10 and 14 otherwise.
    /// </summary>
    public int maxNameLength = 0;
    public int maxNameLengthV2 = 0;

    public void OnDisable()
    {
        // Covers the object being disabled without HideLayer, so the refresh coroutine does not
        // outlive the layer.
        StopAutoReloadLobby();
    }

    public override void StartLayer()
    {
        base.StartLayer();

        _lobbyDatas = new List<LobbyData>();


        if (VKLayerController.Instance.IsIpad())
        {
            maxNameLength = 16;
            maxNameLengthV2 = 16;
        }
        else
        {
            maxNameLength = 10;
            maxNameLengthV2 = 14;
        }
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        MenuBarController.Instance.ShowMenu(this);
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        // Subscribed before FindRoom below, so the search result reaches SfsLoadListRoom.
        SfsChessManager.Instance.OnFindRoomDone += SfsLoadListRoom;

        OpenMenu();

        SfsChessManager.Instance.FindRoom("tournaments");
        SfsChessManager.Instance.UpdateUserPosition("LTournament");

        // With no SmartFox connection, the room search cannot answer, so the lobby wait is started
        // instead.
        if (!SfsChessManager.Instance.IsConnected())
        {
            ThisGameManager.Instance.StartWaitGoLobby(false);
        }
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();

        MenuBarController.Instance.ShowMenu(this);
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

        StopAutoReloadLobby();

        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        SfsChessManager.Instance.OnFindRoomDone -= SfsLoadListRoom;

        VKLayerController.Instance.RemoveLayerGame();
        ClearUI();
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        var status = (VKWebServiceStatus)wstatus;

        switch (code)
        {
            case "tournamentList":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    var _list = JsonMapper.ToObject<List<DTournamentItem>>(data);
                    tabMenu.LoadTournamentData(_list);
                }
                break;
            case "tournamentDetail":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    _tournament = JsonMapper.ToObject<DTournamentData>(data);
                    OpenRule();
                }
                break;
            // Relies on _tournament and _tournamentItem already being set from earlier detail and
            // menu steps. The reply's money string is parsed with long.Parse and becomes the
            // user's gold.
            case "tournamentRegister":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    var pData = JsonMapper.ToObject<DPaymentDone>(data);
                    DatabaseManager.Instance.UpdateUserGold(long.Parse(pData.money));
                    LPopup.OpenPopup("SIGNUP", string.Format(VKLanguage.GetI2LanguageTranslation("50_PopupContents/TR_REGISTER_SUCCESS"), _tournament.tournament.name));
                    _tournamentItem.received = true;

                    // Adds the current user locally rather than refetching, then refreshes
                    // whichever tab shows the register button or the player list.
                    _tournament.AddUser(DatabaseManager._user);
                    if (tabDetail.gameObject.activeSelf)
                    {
                        tabDetail.ShowButton();
                    }

                    if (tabPlayer.gameObject.activeSelf)
                    {
                        tabPlayer.LoadPlayer();
                    }
                    else if (tabRule.gameObject.activeSelf)
                    {
                        tabRule.ReloadPLayer();
                    }

                    VKAnalytics.TrackFirst("first_register_tournament");

                }
                break;
            case "tournamentMatchList":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // An empty body or the literal "false" means no matches and stores null, so
                    // the match and standings tabs must accept a null list.
                    if (!string.IsNullOrEmpty(data) && !data.Equals("false"))
                    {
                        _matchList = JsonMapper.ToObject<DTournamentMatchList>(data);
                    }
                    else
                    {
                        _matchList = null;
                    }

                    if (tabMatch.gameObject.activeSelf)
                    {
                        tabMatch.LoadData();
                    }
                    else if (tabStandings.gameObject.activeSelf)
                    {
                        tabStandings.LoadData();
                    }
                }
                break;
            case "tournamentRound":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    if (!string.IsNullOrEmpty(data) && !data.Equals("false"))
                    {
                        _groupData = JsonMapper.ToObject<List<DTournamentGroup>>(data);
                    }
                    else
                    {
                        _groupData = null;
                    }
                    // The standings tab reloads on this reply whether or not it is the active tab.
                    tabStandings.LoadData();
                }
                break;
            case "tournamentMatchLog":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    List<DTournamentLogItem> logs = null;

                    if (!string.IsNullOrEmpty(data) && !data.Equals("false"))
                    {
                        logs = JsonMapper.ToObject<List<DTournamentLogItem>>(data);
                    }

                    tabMatchInfo.LoadLog(logs);
                }

                break;
        }
    }

    /// <summary>
    /// Rebuilds the lobby list from the room search, with rooms assumed to arrive grouped by
    /// tournamentId. A title row is added whenever the id changes from the previous room, so
    /// leading rooms with id 0 get no title. The first room holding the current user goes to
    /// position 0. If that room was the only one in its group, the title stays last with hasGroup
    /// still true, and the next group removes it. For example, for ids [5,7] with the user in the
    /// id 5 room, the result is [room5, title7, room7, footer].
    /// </summary>
    public void SfsLoadListRoom()
    {
        _lobbyDatas.Clear();

        var roomList = SfsChessManager.Instance.sfsRoomTournamentList;

        if (roomList == null)
        {
            return;
        }

        bool isMe = false;
        bool hasGroup = false;
        int groupId = 0;
        int index = 0;

        for (var i = 0; i < roomList.rooms.Count; i++)
        {
            var sfsRoom = roomList.rooms[i];

            if (groupId != sfsRoom.sfsRoomDetail.tournamentId)
            {
                if (hasGroup)
                {
                    _lobbyDatas.RemoveAt(_lobbyDatas.Count - 1);
                    index--;
                }
                
                groupId = sfsRoom.sfsRoomDetail.tournamentId;

                var title = string.IsNullOrEmpty(sfsRoom.sfsRoomDetail.tournamentName) ? VKLanguage.GetI2LanguageTranslation("NORMAL_ROOM") : sfsRoom.sfsRoomDetail.tournamentName;
                _lobbyDatas.Add(new LobbyData()
                {
                    index = index++,
                    size = 80,
                    strTitle = title
                });


                hasGroup = true;
            }

            var ld = new LobbyData()
            {
                index = index++,
                size = 130,
                sfsRoom = sfsRoom
            };

            if (!isMe)
            {
                isMe = sfsRoom.sfsRoomDetail.IsHavePlayer(DatabaseManager._user.userid);

                if (isMe)
                {
                    _lobbyDatas.Insert(0, ld);
                }
                else
                {
                    _lobbyDatas.Add(ld);
                    // A room appended after the title means the group is not empty, so the title
                    // survives the next change of id.
                    hasGroup = false;
                }
            }
            else
            {
                _lobbyDatas.Add(ld);
                hasGroup = false;
            }

            
        }

        _lobbyDatas.Add(new LobbyData()
        {
            index = index++,
            size = 220
        });


        if (tabMenu.gameObject.activeSelf)
        {
            tabMenu.LoadMatchList();
        }
        // Tells the menu whether the user sits in any listed room. It runs even when the menu is
        // not visible.
        tabMenu.ShowNotify(isMe);


        // Restarting resets the coroutine's elapsed total. Refreshes run at 2.5, 5, 7.5 and 10
        // seconds, and at 12.5 seconds (more than 11) a full search is sent. Its result comes back
        // here and starts the cycle again, and if no result comes, a search is sent every 2.5
        // seconds.
        StartAutoReloadLobby();
    }

    public void HardReloadLobby()
    {
        SfsChessManager.Instance.FindRoom("tournaments");
        SfsChessManager.Instance.UpdateUserPosition("LTournament");
    }

    public void ReloadListRoom()
    {
        // Walks backwards so removing a row does not shift rows not yet visited. Title and footer
        // rows have no sfsRoom and are skipped.
        for (var i = _lobbyDatas.Count - 1; i >= 0; i--)
        {
            var data = _lobbyDatas[i];
            if (data.sfsRoom != null)
            {
                if(data.sfsRoom.room == null)
                {
                    RemoveMatchItem(i);
                    continue;
                }
                // A room the manager no longer knows is dropped from both lists. A room that still
                // exists refreshes its data in place.
                var room = SfsChessManager.Instance.GetRoomById(data.sfsRoom.room.Id);

                if (room == null)
                {
                    RemoveMatchItem(i);
                }
                else
                {
                    data.sfsRoom.Reload(room);
                }

            }
        }
        if (tabMenu.gameObject.activeSelf)
        {
            tabMenu.ReloadListMatch();
        }
    }

    public void RemoveMatchItem(int index)
    {
        // Any exception from the removal, such as an index out of range, is caught and ignored.
        try
        {
            _lobbyDatas.RemoveAt(index);
            if (tabMenu.gameObject.activeSelf)
            {
                tabMenu.RemoveMatchItem(index);
            }
        }
        catch { }
    }

    public void AddMatchItem(UILLobbyItem uiItem)
    {
        if (tabMenu.gameObject.activeSelf)
        {
            tabMenu.AdMatchItem(uiItem);
        }
    }

    //Auto reload lobby
    private void StartAutoReloadLobby()
    {
        // Stopping first keeps at most one refresh coroutine running. It is started only while the
        // object is active.
        StopAutoReloadLobby();

        if (gameObject.activeSelf)
        {
            this.ieAutoReloadLobby = IEAutoReloadLobby();
            StartCoroutine(this.ieAutoReloadLobby);
        }
    }

    private void StopAutoReloadLobby()
    {
        if (this.ieAutoReloadLobby != null)
        {
            StopCoroutine(this.ieAutoReloadLobby);
            this.ieAutoReloadLobby = null;
        }
    }
    private IEnumerator IEAutoReloadLobby()
    {
        float total = 0;
        while (true)
        {
            total += timeReloadRoom;

            yield return new WaitForSeconds(timeReloadRoom);

            if (total > timeReloadLobby)
            {
                VKLayerController.Instance.ShowLoading();
                SfsChessManager.Instance.FindRoom("tournaments");
            }
            else
            {
                ReloadListRoom();
            }           
        }
    }

    public void OpenMenu()
    {
        // Opening the menu when it is already showing does nothing. Otherwise it clears the
        // selected tournament and its data before showing the list.
        if (tabMenu.gameObject.activeSelf)
        {
            return;
        }

        //Reset all
        _tournament = null;
        _tournamentItem = null;
        _matchList = null;
        _groupData = null;

        ClearUI();
        tabMenu.OpenTab();
    }

    /// <summary>
    /// Each sub-tab opener keeps the detail header (ClearUI(true)) and selects its page, which is 0
    /// here, 1 for standings, 2 for match and 3 for player. It switches the page if the header is
    /// open and opens the header otherwise.
    /// </summary>
    public void OpenRule()
    {
        if (tabRule.gameObject.activeSelf)
        {
            return;
        }
        ClearUI(true);

        if (tabDetail.gameObject.activeSelf)
        {
            tabDetail.ChangeTab(0);
        }
        else
        {
            tabDetail.OpenTab(0);
        }

        tabRule.OpenTab();
    }

    public void OpenStandings()
    {
        if (tabStandings.gameObject.activeSelf)
        {
            return;
        }

        ClearUI(true);

        if (tabDetail.gameObject.activeSelf)
        {
            tabDetail.ChangeTab(1);
        }
        else
        {
            tabDetail.OpenTab(1);
        }
        
        tabStandings.OpenTab();
    }

    public void OpenMatch()
    {
        if (tabMatch.gameObject.activeSelf)
        {
            return;
        }

        ClearUI(true);

        if (tabDetail.gameObject.activeSelf)
        {
            tabDetail.ChangeTab(2);
        }
        else
        {
            tabDetail.OpenTab(2);
        }

        tabMatch.OpenTab();
    }

    public void OpenPlayer()
    {
        if (tabPlayer.gameObject.activeSelf)
        {
            return;
        }

        ClearUI(true);

        if (tabDetail.gameObject.activeSelf)
        {
            tabDetail.ChangeTab(3);
        }
        else
        {
            tabDetail.OpenTab(3);
        }

        tabPlayer.OpenTab();
    }

    /// <summary>
    /// Hides the detail header without closing it, so CloseMatchInfo can show it again with its
    /// page intact.
    /// </summary>
    public void OpenMatchInfo(DTournamentMatch match)
    {
        if (tabMatchInfo.gameObject.activeSelf)
        {
            return;
        }

        if (tabDetail.gameObject.activeSelf)
        {
            tabDetail.gameObject.SetActive(false);
        }

        tabMatchInfo.OpenTab(match);

    }

    public void CloseMatchInfo()
    {
        // The header is restored only when not on the menu, since the match-info overlay can also
        // open from there.
        if (!tabMenu.gameObject.activeSelf)
        {
            tabDetail.gameObject.SetActive(true);
        }

        if (tabMatchInfo.gameObject.activeSelf)
        {
            tabMatchInfo.Close();
        }
    }

    /// <summary>
    /// Closes every active tab. ignoreDetail keeps the detail header so that moving between
    /// sub-tabs does not reopen it.
    /// </summary>
    private void ClearUI(bool ignoreDetail = false)
    {
        if (tabMenu.gameObject.activeSelf)
        {
            tabMenu.Close();
        }


        if (!ignoreDetail && tabDetail.gameObject.activeSelf)
        {
            tabDetail.Close();
        }

        if (tabRule.gameObject.activeSelf)
        {
            tabRule.Close();
        }

        if (tabPlayer.gameObject.activeSelf)
        {
            tabPlayer.Close();
        }

        if (tabStandings.gameObject.activeSelf)
        {
            tabStandings.Close();
        }

        if (tabMatch.gameObject.activeSelf)
        {
            tabMatch.Close();
        }

        if (tabMatchInfo.gameObject.activeSelf)
        {
            tabMatchInfo.Close();
        }
    }
}
