using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using Xunit;

/// <summary>A game room's side jobs, from the program's start through the handlers a click calls, the game server's
/// answers pushed into the SmartFox stand-in: spectators, the room's detail, invitations, reconnect, level up and
/// the score evaluation.</summary>
public class RoomTests : GameTest
{
    readonly TestServer server = new TestServer();

    /// <summary>A fresh program: no user's cache left from a start before this one in the process.</summary>
    public RoomTests()
    {
        DatabaseManager._userCache = null;
    }

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    const string Me = "1001";

    static SFSObject Info(string name, int elo)
    {
        var info = new SFSObject();
        info.PutUtfString("userName", name);
        info.PutUtfString("displayName", "Ky" + name);
        info.PutUtfString("avatar", "avatar_1");
        info.PutLong("money", 20000);
        info.PutInt("elo", elo);
        return info;
    }

    /// <summary>Another player of the game server, logged in, in that room (as a spectator or a player).</summary>
    static User Other(string name, int elo, Room room = null, bool spectator = false)
    {
        lock (SmartFoxServer.Accounts) SmartFoxServer.Accounts[name] = Info(name, elo);
        User user = SmartFoxServer.Login(name);
        if (room != null) SmartFoxServer.JoinRoom(user, room, spectator);
        return user;
    }

    /// <summary>A game room of the lobby, its detail holding its players as the game server keeps them.</summary>
    static Room GameRoom(params string[] players)
    {
        SFSObject details = new SfsRoomConfig { roomName = "ban" + players.Length, roomBet = 1000, gameTime = 900, turnTime = 120 }.GetSfsObject();
        var settings = new RoomSettings("ban" + players.Length) { GroupId = "games", IsGame = true, MaxUsers = 2, MaxSpectators = 10 };
        settings.Variables.Add(new SFSRoomVariable("roomDetails", details));
        Room room = SmartFoxServer.CreateRoom(settings);
        foreach (string p in players) Other(p, 1200, room);
        return room;
    }

    static void Answer(string command, SFSObject answer, Room room = null)
    {
        answer.PutUtfString("command", command);
        SmartFoxServer.SendExtensionResponse(command, answer, room);
    }

    static LGamePlay Game { get { return VKLayerController.Instance.GetLayer<LGamePlay>(); } }

    /// <summary>From the main menu: the lobby's room list, "join room", the room's number typed in; then the game
    /// server puts the player in the room's detail and answers the playing info (a game in progress when given).</summary>
    void JoinRoom(Room room, SFSObject gameDetails = null)
    {
        VKLayerController.Instance.GetLayer<LMainMenu>().BtCoTuongClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LLobby"), 300));
        LLobby lobby = VKLayerController.Instance.GetLayer<LLobby>();
        lobby.tabChoice.BtRoom1ClickListener();
        PlayerLoop.RunFrames(3);
        lobby.tabRoom.OnDropDownPlayNowChange(lobby.tabRoom.dropPlayNow.captionText);
        LLobbyPopup popup = VKLayerController.Instance.GetLayer<LLobbyPopup>();
        popup.inpJoinRoomID.text = room.Id.ToString();
        popup.BtJoinRoomClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LGamePlay"), 300));
        SFSObject details = (SFSObject)room.GetVariable("roomDetails").GetSFSObjectValue();
        List<User> players = room.PlayerList;
        for (int i = 0; i < players.Count; i++)
        {
            SFSObject info;
            lock (SmartFoxServer.Accounts) info = SmartFoxServer.Accounts[players[i].Name];
            details.PutSFSObject("player" + (i + 1), info);
        }
        var playing = new SFSObject();
        playing.PutUtfString("roomMaster", players[0].Name);
        playing.PutUtfString("redPlayer", players[0].Name);
        if (gameDetails != null) playing.PutSFSObject("gameDetails", gameDetails);
        Answer("getPlayingInfo", playing, room);
        PlayerLoop.RunFrames(10);
    }

    [Fact]
    public void Viewers()
    {
        Room room = GameRoom("2001");
        StartSignedIn(server);
        JoinRoom(room);

        Game.ButtonViewerClickListener();
        PlayerLoop.RunFrames(2);
        Assert.Equal("50_PopupContents/GP_VIEWER_EMPTY", VKNotifyController.Instance.txtNotify.text);

        Other("3001", 1350, room, true);
        Other("3002", 1650, room, true);
        Game.ButtonViewerClickListener();
        PlayerLoop.RunFrames(3);
        LViewer viewer = VKLayerController.Instance.GetLayer<LViewer>();
        var rows = viewer.GetComponentsInChildren<UILViewerItem>().Where(r => r.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { "1350", "1650" }, rows.Select(r => r.uiPlayerInfo.txtElo.text));
    }

    [Fact]
    public void RoomDetailLogListsWhoEnteredAndLeft()
    {
        Room room = GameRoom("2001");
        StartSignedIn(server);
        JoinRoom(room);

        Game.ButtonRoomInfoClickListener();
        LRoomDetail detail = VKLayerController.Instance.GetLayer<LRoomDetail>();
        detail.BtLogClickListener();
        Assert.Contains(SmartFoxServer.Requests, r => r is ExtensionRequest e && e.Command == "getLogUserEnterExit" && e.Room == room);
        var logs = new SFSArray();
        foreach (var (name, action) in new[] { ("Ky2001", "Enter"), ("Ky3001", "Enter"), ("Ky3001", "Exit") })
        {
            var log = new SFSObject();
            log.PutUtfString("displayName", name);
            log.PutUtfString("action", action);
            log.PutLong("time", 1700000000000);
            logs.AddSFSObject(log);
        }
        var answer = new SFSObject();
        answer.PutSFSArray("logs", logs);
        Answer("getLogUserEnterExit", answer, room);
        PlayerLoop.RunFrames(3);

        var rows = detail.vkScrollLog.GetComponentsInChildren<UILRoomDetailLogItem>().Where(r => r.gameObject.activeSelf).ToList();
        Assert.Equal(3, rows.Count);
        Assert.EndsWith("Ky3001 <color=" + VKCommon.HEX_RED_LIGHT + ">LOG_EXIT_ROOM</color>", rows[2].txtLog.text);
        Assert.False(detail.goLogEmpty.activeSelf);
    }
}
