using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Xunit;

/// <summary>The rooms and games as the SmartFox server sends them, read by SfsMatch's classes.</summary>
public class SfsMatchTests : GameTest
{
    public SfsMatchTests()
    {
        SmartFoxServer.Reset();
    }

    private static SFSObject Player(string userName, int elo)
    {
        SFSObject sfo = new SFSObject();
        sfo.PutUtfString("userName", userName);
        sfo.PutUtfString("avatar", "1");
        sfo.PutInt("elo", elo);
        sfo.PutLong("money", 20000);
        return sfo;
    }

    private static Room GameRoom(string name, SfsRoomConfig config, string password = "", string group = "games", params SFSObject[] players)
    {
        SFSObject details = config.GetSfsObject();
        for (int i = 0; i < players.Length; i++)
        {
            details.PutSFSObject("player" + (i + 1), players[i]);
        }
        RoomSettings settings = new RoomSettings(name) { GroupId = group, Password = password, IsGame = true, MaxUsers = 2 };
        settings.Variables.Add(new SFSRoomVariable("roomDetails", details));
        return SmartFoxServer.CreateRoom(settings);
    }

    [Fact]
    public void A_room_reads_its_settings_and_players_from_its_roomDetails()
    {
        Room room = GameRoom("ban1", new SfsRoomConfig { roomName = "ban1", roomBet = 5000, gameTime = 600, turnTime = 120, addEndGameTime = 30, isCoUp = true, isRankMatch = true }, "", "ranks", Player("u1", 1500));

        SfsRoomDetail detail = new SfsRoomList(new List<Room> { room }).rooms[0].sfsRoomDetail;

        Assert.Equal(room.Id, detail.roomId);
        Assert.Equal(5000, detail.roomBet);
        Assert.Equal(30, detail.overTime);
        Assert.True(detail.isCoUp && detail.isRankMatch);
        Assert.Equal(1500, detail.player1.eloCoUp);
        Assert.False(detail.IsFull());
        Assert.True(detail.AllowJoinRoom("u2"));
    }

    [Fact]
    public void Play_now_offers_only_open_rooms_of_the_kind_and_bet_asked()
    {
        SfsRoomConfig slow = new SfsRoomConfig { roomBet = 1000, gameTime = 900, turnTime = 300 };
        Room open = GameRoom("open", slow, "", "games", Player("u1", 1200));
        GameRoom("locked", slow, "123", "games", Player("u2", 1200));
        GameRoom("full", slow, "", "games", Player("u3", 1200), Player("u4", 1200));
        GameRoom("rich", new SfsRoomConfig { roomBet = 50000, gameTime = 900, turnTime = 300 }, "", "games", Player("u5", 1200));
        GameRoom("fast", new SfsRoomConfig { roomBet = 1000, gameTime = 300, turnTime = 60 }, "", "games", Player("u6", 1200));

        List<SfsRoom> found = new SfsRoomList(SmartFoxServer.Rooms).FindBetRooms(false, 10000, false, 0, 3000);

        Assert.Equal(new[] { open.Id }, found.ConvertAll(r => r.room.Id));
    }

    [Fact]
    public void A_game_in_progress_reads_its_board_turn_and_last_move()
    {
        SFSArray pieces = new SFSArray();
        pieces.AddSFSObject(new SfsPiece { col = 4, row = 0, isRed = true, rank = "KING" }.GetSFSObject());
        pieces.AddSFSObject(new SfsPiece { col = 1, row = 9, isRed = false, rank = "NONE", isUp = true }.GetSFSObject());
        SFSArray redCapture = new SFSArray();
        redCapture.AddSFSObject(new SfsPiece { col = 0, row = 6, isRed = false, rank = "PAWN" }.GetSFSObject());
        SFSObject board = new SFSObject();
        board.PutSFSArray("pieces", pieces);
        board.PutSFSArray("redCapture", redCapture);
        board.PutBool("isRedTurn", false);
        SFSObject lastMove = new SFSObject();
        lastMove.PutUtfString("userName", "u1");
        lastMove.PutInt("fromCol", 4);
        lastMove.PutInt("fromRow", 1);
        lastMove.PutInt("toCol", 4);
        lastMove.PutInt("toRow", 0);
        SFSArray players = new SFSArray();
        players.AddSFSObject(Player("u1", 1200));
        players.AddSFSObject(Player("u2", 1300));
        SFSObject game = new SFSObject();
        game.PutSFSObject("boardDetails", board);
        game.PutSFSObject("lastMove", lastMove);
        game.PutSFSArray("playerList", players);
        game.PutUtfString("currentTurn", "u2");
        game.PutInt("turnTime", 95);

        SfsGameDetail detail = new SfsGameDetail(game);

        Assert.Equal("KING", detail.boardDetails.GetPiece(4, 0).rank);
        Assert.True(detail.boardDetails.GetPiece(1, 9).isUp);
        Assert.Single(detail.boardDetails.redCapture);
        Assert.Empty(detail.boardDetails.blackCapture);
        Assert.Equal(0, detail.lastMove.toRow);
        Assert.Equal(1300, detail.GetPlayerById("u2").eloCoNgua);
        Assert.Equal(95, detail.turnTime);
    }
}
