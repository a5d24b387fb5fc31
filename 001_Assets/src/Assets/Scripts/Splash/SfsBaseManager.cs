using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Match;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using UnityEngine;
using VKSdk;

/// <summary>The SmartFox client's life (connect, login, rooms, buddies, requests) under SfsChessManager, which overrides the handlers of its events.</summary>
public class SfsBaseManager : MonoBehaviour
{
    public const string LOBBY = "Lobby";
    public const int INVITE_SECONDS = 15;

    public SmartFox _sfs;
    public string zone;
    public string lastRoomPass;
    public int ping;

    private string host;
    private int port;
    private int findUsersBet;

    private void Update()
    {
        if (_sfs != null)
        {
            _sfs.ProcessEvents();
        }
    }

    #region Client

    public void SFSCreateServer()
    {
        SFSDisconnect();
        _sfs = new SmartFox();
    }

    public void AddListener()
    {
        _sfs.AddEventListener(SFSEvent.CONNECTION, OnConnectionResponse);
        _sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLostResponse);
        _sfs.AddEventListener(SFSEvent.LOGIN, OnLoginResponse);
        _sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginErrorResponse);
        _sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoomResponse);
        _sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnJoinRoomErrorResponse);
        _sfs.AddEventListener(SFSEvent.ROOM_FIND_RESULT, OnRoomFindResponse);
        _sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoomResponse);
        _sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoomResponse);
        _sfs.AddEventListener(SFSEvent.USER_FIND_RESULT, OnUserFindResult);
        _sfs.AddEventListener(SFSEvent.INVITATION, OnInvitationReceived);
        _sfs.AddEventListener(SFSEvent.INVITATION_REPLY_ERROR, OnInvitationReplyError);
        _sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        _sfs.AddEventListener(SFSBuddyEvent.BUDDY_LIST_INIT, OnBuddyListInit);
        _sfs.AddEventListener(SFSEvent.PING_PONG, OnPingPong);
    }

    public void SFSInit(string host, int port, string zone)
    {
        this.host = host;
        this.port = port;
        this.zone = zone;

        _sfs.Connect(host, port);
    }

    public void SFSReconnect()
    {
        SFSCreateServer();
        AddListener();
        _sfs.Connect(host, port);
    }

    public void SFSDisconnect()
    {
        if (_sfs != null)
        {
            _sfs.RemoveAllEventListeners();
            _sfs.Disconnect();
            _sfs = null;
        }
    }

    public bool IsConnected()
    {
        return _sfs != null && _sfs.IsConnected;
    }

    public void SetVKWifi(VKWifi vkWifi)
    {
        if (vkWifi != null)
        {
            vkWifi.SetPing(ping);
        }
    }

    #endregion

    #region Handlers

    public virtual void OnConnectionResponse(BaseEvent evt)
    {
    }

    public virtual void OnConnectionLostResponse(BaseEvent evt)
    {
    }

    public virtual void OnLoginResponse(BaseEvent evt)
    {
        _sfs.EnableLagMonitor(true);
        _sfs.Send(new JoinRoomRequest(LOBBY));
        _sfs.Send(new InitBuddyListRequest());
    }

    public virtual void OnLoginErrorResponse(BaseEvent evt)
    {
    }

    public virtual void OnJoinRoomResponse(BaseEvent evt)
    {
        if (((Room)evt.Params["room"]).Name.Equals(LOBBY))
        {
            UpdateBuddyRoomId(0);
        }
    }

    public virtual void OnJoinRoomErrorResponse(BaseEvent evt)
    {
    }

    public virtual void OnRoomFindResponse(BaseEvent evt)
    {
    }

    public virtual void OnUserEnterRoomResponse(BaseEvent evt)
    {
    }

    /// <summary>Back to the lobby when the player has left a room for none.</summary>
    public virtual void OnUserExitRoomResponse(BaseEvent evt)
    {
        if (((User)evt.Params["user"]).IsItMe && _sfs.LastJoinedRoom == null)
        {
            _sfs.Send(new JoinRoomRequest(LOBBY));
        }
    }

    /// <summary>Of the users found, only others who can pay the room's bet.</summary>
    public virtual void OnUserFindResult(BaseEvent evt)
    {
        ((List<User>)evt.Params["users"]).RemoveAll(u => u.IsItMe || GetUserMoney(u) < findUsersBet);
    }

    public virtual void OnInvitationReceived(BaseEvent evt)
    {
    }

    public virtual void OnInvitationReplyError(BaseEvent evt)
    {
    }

    public virtual void OnExtensionResponse(BaseEvent evt)
    {
    }

    public virtual void OnBuddyListInit(BaseEvent evt)
    {
    }

    /// <summary>The lag monitor's average round trip: the ping that the game screen shows and a join is refused at.</summary>
    public void OnPingPong(BaseEvent evt)
    {
        ping = (int)evt.Params["lagValue"];
    }

    #endregion

    #region Requests

    public void SFSSendLoginRequest(string userName, string password, string zoneName)
    {
        _sfs.Send(new LoginRequest(userName, password, zoneName));
    }

    public void SFSSendRoomExtensionRequest(string cmd, SFSObject param = null)
    {
        _sfs.Send(new ExtensionRequest(cmd, param ?? new SFSObject(), _sfs.LastJoinedRoom));
    }

    public void SFSSendZoneExtensionDefaultRequest(string cmd, SFSObject param = null)
    {
        _sfs.Send(new ExtensionRequest(cmd, param ?? new SFSObject()));
    }

    public void SFSSendGetPlayingInfoRequest()
    {
        SFSSendRoomExtensionRequest("getPlayingInfo");
    }

    public void SFSSendReloadUserInfo()
    {
        if (IsConnected())
        {
            SFSSendZoneExtensionDefaultRequest("reloadUserInfo");
        }
    }

    public void SFSFindGameRequest(string groupName, List<SfsRoomFillter> sfsFillters)
    {
        MatchExpression expr = null;
        if (sfsFillters != null)
        {
            foreach (SfsRoomFillter f in sfsFillters)
            {
                expr = expr == null ? new MatchExpression(f.key, StringMatch.EQUALS, f.value) : expr.And(f.key, StringMatch.EQUALS, f.value);
            }
        }

        _sfs.Send(new FindRoomsRequest(expr, string.IsNullOrEmpty(groupName) ? null : groupName));
    }

    public void SFSJoinRoomRequest(int roomId, string password = "", bool asSpectator = false)
    {
        lastRoomPass = password;

        _sfs.Send(new JoinRoomRequest(roomId, password, null, asSpectator));
    }

    public void SFSSendCreateGameRoomRequest(SFSRoomVariable roomVariable, string roomName, string groupName, string extensionId, string extensionClass, string roomPass)
    {
        lastRoomPass = roomPass;

        RoomSettings settings = new RoomSettings(roomName)
        {
            GroupId = groupName,
            Password = roomPass,
            IsGame = true,
            MaxUsers = 2,
            MaxSpectators = DatabaseManager._gameConfig.maxViewer,
            Variables = new List<RoomVariable>() { roomVariable },
            Extension = new RoomExtension(extensionId, extensionClass)
        };
        _sfs.Send(new CreateRoomRequest(settings, true, _sfs.LastJoinedRoom));
    }

    public void SFSSendLeaveRoomRequest(Room room)
    {
        _sfs.Send(new LeaveRoomRequest(room));
    }

    /// <summary>Players of the room whose position (the screen they are on) starts with the one given; see OnUserFindResult.</summary>
    public void SFSSendFindUsersRequest(string roomName, int roomBet, string position)
    {
        findUsersBet = roomBet;

        _sfs.Send(new FindUsersRequest(new MatchExpression("position", StringMatch.STARTS_WITH, position), _sfs.GetRoomByName(roomName)));
    }

    public void SFSSendInvitePlayerJoinRoomRequest(List<User> users, SFSObject param)
    {
        _sfs.Send(new InviteUsersRequest(users.Cast<object>().ToList(), INVITE_SECONDS, param));
    }

    /// <summary>The screen the player is on, which others' invitations look for.</summary>
    public void UpdateUserPosition(string position)
    {
        if (IsConnected())
        {
            _sfs.Send(new SetUserVariablesRequest(new List<UserVariable>() { new SFSUserVariable("position", position) }));
        }
    }

    /// <summary>The room the player is in (0: none), which friends use to watch.</summary>
    public void UpdateBuddyRoomId(int roomId)
    {
        _sfs.Send(new SetBuddyVariablesRequest(new List<SFSBuddyVariable>() { new SFSBuddyVariable("roomId", roomId) }));
    }

    #endregion

    #region Rooms, users and buddies

    public Room GetRoomById(int roomId)
    {
        return _sfs == null ? null : _sfs.GetRoomById(roomId);
    }

    public Room GetRoomByName(string roomName)
    {
        return _sfs == null ? null : _sfs.GetRoomByName(roomName);
    }

    public User GetUserByName(string userName)
    {
        return _sfs == null ? null : _sfs.UserManager.GetUserByName(userName);
    }

    public bool IsPlayerOnlineLobby(string userName)
    {
        Room lobby = GetRoomByName(LOBBY);
        return lobby != null && lobby.UserList.Exists(u => u.Name.Equals(userName));
    }

    public Buddy GetBuddyByName(string userName)
    {
        return _sfs == null ? null : _sfs.BuddyManager.GetBuddyByName(userName);
    }

    public bool IsFriendAvaiable(string userName)
    {
        return GetBuddyByName(userName) != null;
    }

    public bool IsFriendOnline(string userName)
    {
        Buddy buddy = GetBuddyByName(userName);
        return buddy != null && buddy.IsOnline;
    }

    public void AddBuddy(string userName)
    {
        if (IsConnected())
        {
            _sfs.Send(new AddBuddyRequest(userName));
        }
    }

    public void RemoveBuddy(string userName)
    {
        if (IsConnected())
        {
            _sfs.Send(new RemoveBuddyRequest(userName));
        }
    }

    private long GetUserMoney(User user)
    {
        ISFSObject info = user.ContainsVariable("userInfo") ? user.GetVariable("userInfo").GetSFSObjectValue() : null;
        return info != null && info.ContainsKey("money") ? info.GetLong("money") : 0;
    }

    #endregion
}
