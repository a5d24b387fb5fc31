using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using VKSdk.Notify;
using VKSdk.UI;
using Xunit;

/// <summary>The main menu, the lobby's tabs and its rooms, as a player reaches them from the program's start; the rooms are
/// those the game server holds, put in the SmartFox stand-in as it would keep them.</summary>
public class LobbyTests : GameTest
{
    readonly TestServer server = new TestServer();

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    /// <summary>A game room as the game server keeps it: its details (with the players seated and the room's elo) in its
    /// roomDetails variable, and its players logged in and joined.</summary>
    private static Room GameRoom(string name, int bet, bool fast, int elo, string password, params string[] players)
    {
        SFSObject details = new SfsRoomConfig { roomName = name, roomBet = bet, gameTime = fast ? 300 : 900, turnTime = fast ? 60 : 300 }.GetSfsObject();
        details.PutInt("elo", elo);
        for (int i = 0; i < players.Length; i++)
        {
            SFSObject player = new SFSObject();
            player.PutUtfString("userName", players[i]);
            player.PutUtfString("displayName", players[i]);
            player.PutUtfString("avatar", "1");
            player.PutInt("elo", elo);
            details.PutSFSObject("player" + (i + 1), player);
        }
        RoomSettings settings = new RoomSettings(name) { GroupId = "games", Password = password, IsGame = true, MaxUsers = 2 };
        return ServerRoom(settings, details, players.Select(SmartFoxServer.Login).ToArray());
    }

    private LLobby OpenLobby()
    {
        StartSignedIn(server);
        VKLayerController.Instance.GetLayer<LMainMenu>().BtCoTuongClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LLobby"), 300));
        PlayerLoop.RunFrames(5);
        return VKLayerController.Instance.GetLayer<LLobby>();
    }

    private TabLLobbyRoom OpenRoomTab()
    {
        LLobby lobby = OpenLobby();
        lobby.tabChoice.BtRoomGoldClickListener();
        PlayerLoop.RunFrames(5);
        Assert.True(lobby.tabRoom.gameObject.activeSelf);
        return lobby.tabRoom;
    }

    private static List<UILLobbyRoom> Rows(TabLLobbyRoom tabRoom)
    {
        return tabRoom._infiniteScroll.GetComponentsInChildren<UILLobbyRoom>().Where(r => r.gameObject.activeInHierarchy && r.sfsRoom != null).ToList();
    }

    private static string PopupContent()
    {
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LPopup"), 120));
        return VKLayerController.Instance.GetLayer<LPopup>().txtContent.text;
    }

    private static bool Sent<T>() where T : BaseRequest { return SmartFoxServer.Requests.OfType<T>().Any(); }

    private void WriteGuestGold(int gold)
    {
        server.Write("api/playNow.json", server.Read("api/playNow.json").Replace("\"gold_money\": 50000", "\"gold_money\": " + gold));
    }

    private static bool Joined(Room room)
    {
        return VKLayerController.Instance.IsCurrentLayer("LGamePlay") && room.UserList.Any(u => u.Name == DatabaseManager._user.userid.ToString());
    }

    private static void Mark(Room room, string key)
    {
        ((SFSObject)room.GetVariable("roomDetails").GetSFSObjectValue()).PutBool(key, true);
    }

    [Fact]
    public void TheMainMenuShowsTheBannersNewsAndShowMatchAndOpensTheLobbiesAndPuzzles()
    {
        Mark(GameRoom("Room2show", 0, false, 1800, "", "u1", "u2"), "isShowMatch");
        Room coUp = GameRoom("Room1up", 1000, false, 1200, "", "u3");
        Mark(coUp, "isCoUp");
        GameRoom("Room1ngua", 1000, false, 1200, "", "u4");
        StartSignedIn(server);
        LMainMenu menu = VKLayerController.Instance.GetLayer<LMainMenu>();
        Assert.True(PlayerLoop.RunUntil(() => menu._infiniteScrollNew.GetComponentsInChildren<UILMainMenuNewsItem>().Length == 2, 300));
        Assert.Equal(new[] { "tournament.png", "lesson.png" }, menu.bannerSlide.content.Cast<Transform>().Select(t => t.name.Split('/').Last()));
        Assert.Equal(new[] { "Khai mạc giải Tướng Kỳ mùa hè", "Bài học mới: khai cuộc Pháo đầu" },
            menu._infiniteScrollNew.GetComponentsInChildren<UILMainMenuNewsItem>().Select(n => n.txtTitle.text));
        Assert.True(PlayerLoop.RunUntil(() => menu.goGameEvent.activeSelf, 60));
        Assert.Equal("SHOWMATCH", menu.txtGameEvent.text);

        menu.BtCoTuongClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LLobby"), 300));
        Assert.True(VKLayerController.Instance.GetLayer<LLobby>().tabChoice.gameObject.activeSelf);

        MenuBarController.Instance.OpenTabMainMenu();
        menu.BtCoUpClickListener();
        PlayerLoop.RunFrames(5);
        TabLLobbyRoom tabRoom = VKLayerController.Instance.GetLayer<LLobby>().tabRoom;
        Assert.True(VKLayerController.Instance.IsCurrentLayer("LLobby") && tabRoom.gameObject.activeSelf && tabRoom._fillter.isCoUp);
        Assert.Equal(new[] { coUp }, Rows(tabRoom).Select(r => r.sfsRoom.room));
        // Back from the co-up rooms, the choice tab shows the co-up elo icons.
        tabRoom.BtBackClickListener();
        Assert.Same(AssetManager.Instance.GetEloCoUpById(DatabaseManager._gameConfig.room1.icon), VKLayerController.Instance.GetLayer<LLobby>().tabChoice.imgIconElos[0].sprite);

        MenuBarController.Instance.OpenTabMainMenu();
        menu.BtCoTheClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LPuzzleLobby"), 300));

        // The tournament's news opens the tournaments.
        MenuBarController.Instance.OpenTabMainMenu();
        menu._infiniteScrollNew.GetComponentsInChildren<UILMainMenuNewsItem>()[0].BtItemClickListener();
        Assert.True(VKLayerController.Instance.IsCurrentLayer("LTournament"));
    }

    [Fact]
    public void TheLobbyChoiceTabShowsTheHotRoomsOfTheGameServer()
    {
        GameRoom("Room2hot", 20000, false, 1750, "", "u1", "u2");
        GameRoom("Room1low", 1000, false, 1300, "", "u3", "u4");
        GameRoom("Room2open", 20000, false, 1800, "", "u5");

        TabLLobbyChoice tabChoice = OpenLobby().tabChoice;

        Assert.True(tabChoice.gameObject.activeSelf && Sent<FindRoomsRequest>());
        Assert.Equal("0 - 1499", tabChoice.txtElos[0].text);
        Assert.Equal("LLobby", SmartFoxServer.GetUser("1001").GetVariable("position").GetStringValue());
        List<UILLobbyChoiceHotItem> hot = tabChoice.uiHotItems.Where(h => h.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { "Room2hot" }, hot.Select(h => h.sfsRoom.room.Name));
        Assert.Equal(new[] { "u1", "u2" }, new[] { hot[0].uiPlayer1.txtName.text, hot[0].uiPlayer2.txtName.text });
    }

    [Fact]
    public void TheLobbyRoomTabListsItsRoomsByBetAndSpeedAndMakesAFastOne()
    {
        GameRoom("Room1slow", 1000, false, 1200, "");
        GameRoom("Room1full", 2000, false, 1200, "", "u1", "u2");
        GameRoom("Room1fast", 1000, true, 1200, "", "u3");
        GameRoom("Room2rich", 20000, false, 1200, "", "u4");

        TabLLobbyRoom tabRoom = OpenRoomTab();
        Assert.Equal(new[] { "Room1full", "Room1slow" }, Rows(tabRoom).Select(r => r.sfsRoom.room.Name).OrderBy(n => n));
        Assert.Equal(new[] { "JOIN_ROOM", "ALL_BET", "1,000", "2,000", "5,000", "10,000" }, tabRoom.dropPlayNow.options.Select(o => o.text));

        tabRoom.btSlideTab.buttons[1].onClick.Invoke();
        tabRoom.OnTabNhanhChamChange();
        PlayerLoop.RunFrames(5);
        Assert.Equal(new[] { "Room1fast" }, Rows(tabRoom).Select(r => r.sfsRoom.room.Name));

        tabRoom.dropCreate.value = tabRoom.dropCreate.options.FindIndex(o => o.text == "1,000");
        tabRoom.OnDropDownCreateChange(tabRoom.dropCreate.captionText);
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LGamePlay"), 300));
        Room made = SmartFoxServer.Rooms.Single(r => r.Name == SmartFoxServer.Requests.OfType<CreateRoomRequest>().Single().Settings.Name);
        Assert.True(new SfsRoom(made).sfsRoomDetail.IsCoNhanh());
    }

    [Fact]
    public void ARankGameWithTooLittleGoldShowsNotEnoughGoldAndSendsNothing()
    {
        WriteGuestGold(1000);
        LLobby lobby = OpenLobby();
        int sent = SmartFoxServer.Requests.Count;

        lobby.BtCoTuongPlayNowClickListener();

        Assert.EndsWith("GP_NOTENOUGH_GOLD", PopupContent());
        Assert.Equal(sent, SmartFoxServer.Requests.Count);
    }

    [Fact]
    public void CreatingARoomFromThePopupRefusesTooLittleGoldThenWaitsInItForAPlayer()
    {
        WriteGuestGold(3000);
        TabLLobbyRoom tabRoom = OpenRoomTab();
        tabRoom.OnDropDownCreateChange(tabRoom.dropCreate.captionText);
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LLobbyPopup"), 60));
        LLobbyPopup popup = VKLayerController.Instance.GetLayer<LLobbyPopup>();

        popup.dropBet.value = popup.dropBet.options.FindIndex(o => o.text == "5,000");
        popup.BtCreateRoomClickListener();
        PlayerLoop.RunFrames(5);
        Assert.EndsWith("CR_GOLD_NOTENOUGHT", VKNotifyController.Instance.txtNotify.text);
        Assert.True(VKLayerController.Instance.IsCurrentLayer("LLobbyPopup") && !Sent<CreateRoomRequest>());

        popup.dropBet.value = popup.dropBet.options.FindIndex(o => o.text == "2,000");
        popup.dropGameTime.value = 1;
        popup.inpRoomPass.text = "123";
        popup.BtCreateRoomClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LGamePlay"), 300));

        RoomSettings settings = SmartFoxServer.Requests.OfType<CreateRoomRequest>().Single().Settings;
        ISFSObject details = settings.Variables.Single(v => v.Name == "roomDetails").GetSFSObjectValue();
        Assert.Equal(new[] { 2000, 900, 120 }, new[] { details.GetInt("roomBet"), details.GetInt("gameTime"), details.GetInt("turnTime") });
        Assert.Equal("123", settings.Password);
        Room room = SmartFoxServer.Rooms.Single(r => r.Name == settings.Name);
        SFSObject master = new SFSObject();
        master.PutUtfString("userName", "1001");
        master.PutUtfString("avatar", "1");
        ((SFSObject)room.GetVariable("roomDetails").GetSFSObjectValue()).PutSFSObject("player1", master);
        SFSObject playingInfo = new SFSObject();
        playingInfo.PutUtfString("command", "getPlayingInfo");
        playingInfo.PutUtfString("roomMaster", "1001");
        playingInfo.PutUtfString("redPlayer", "1001");
        SmartFoxServer.SendExtensionResponse("getPlayingInfo", playingInfo, room);
        PlayerLoop.RunFrames(5);
        Assert.StartsWith("WAITING_PLAYER", VKLayerController.Instance.GetLayer<LGamePlay>().txtStatus.text);
    }

    [Fact]
    public void JoiningALockedRoomByItsIdNeedsItsPassword()
    {
        Room locked = GameRoom("Room1locked", 1000, false, 1200, "123", "u1");
        TabLLobbyRoom tabRoom = OpenRoomTab();

        foreach (string password in new[] { "999", "123" })
        {
            tabRoom.OnDropDownPlayNowChange(tabRoom.dropPlayNow.captionText);
            Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LLobbyPopup"), 60));
            LLobbyPopup popup = VKLayerController.Instance.GetLayer<LLobbyPopup>();
            popup.inpJoinRoomID.text = locked.Id.ToString();
            popup.inpJoinRoomPass.text = password;
            popup.BtJoinRoomClickListener();
            if (password == "999")
            {
                Assert.EndsWith("GP_PASSWORD_WRONG", PopupContent());
                VKLayerController.Instance.GetLayer<LPopup>().BtOkClickListener();
            }
        }
        Assert.True(PlayerLoop.RunUntil(() => Joined(locked), 300));
    }

    [Fact]
    public void ARoomRowClickJoinsTheOpenRoomAndLeavingItShowsTheLobbyWithItsMenuBar()
    {
        GameRoom("Room1full", 1000, false, 1200, "", "u1", "u2");
        Room open = GameRoom("Room1open", 1000, false, 1200, "", "u3");
        TabLLobbyRoom tabRoom = OpenRoomTab();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LTournamentRule"), 60));
        VKLayerController.Instance.GetLayer<LTournamentRule>().BtBackClickListener();

        Rows(tabRoom).Single(r => r.sfsRoom.room == open).ButtonItemClickListener();

        Assert.True(PlayerLoop.RunUntil(() => Joined(open), 300));
        Assert.True(SmartFoxServer.GetUser("1001").IsPlayer);
        PlayerLoop.RunFrames(5);
        Assert.False(MenuBarController.Instance.goMenu.activeSelf);

        VKLayerController.Instance.GetLayer<LGamePlay>().ButtonExitRoomClickListener();
        PlayerLoop.RunFrames(5);
        Assert.True(VKLayerController.Instance.IsCurrentLayer("LLobby"));
        Assert.True(MenuBarController.Instance.goMenu.activeSelf && MenuBarController.Instance.canvasGroup.interactable);
    }

    [Fact]
    public void PlayNowJoinsAnOpenRoomOfTheBetAsked()
    {
        GameRoom("Room1small", 1000, false, 1200, "", "u1");
        Room asked = GameRoom("Room1asked", 5000, false, 1200, "", "u2");
        GameRoom("Room1asked2", 5000, false, 1200, "", "u3", "u4");
        TabLLobbyRoom tabRoom = OpenRoomTab();

        tabRoom.dropPlayNow.value = tabRoom.dropPlayNow.options.FindIndex(o => o.text == "5,000");
        tabRoom.OnDropDownPlayNowChange(tabRoom.dropPlayNow.captionText);

        Assert.True(PlayerLoop.RunUntil(() => Joined(asked), 300));
    }
}
