using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The Xiangqi board (GamePlayManager) with the pieces' own move rules.</summary>
public class BoardTests : GameTest
{
    private readonly GamePlayManager board;

    public BoardTests()
    {
        DatabaseManager._setting.suggetChessOn = true;
        board = GamePlayManager.Instance;
    }

    private TableItem Item(int x, int y) { return board.GetTableItem(x, y); }

    private static SfsPiece Piece(int col, int row, bool isRed, string rank)
    {
        return new SfsPiece() { col = col, row = row, isRed = isRed, rank = rank };
    }

    // A position as the server hands one at a game's start (startGame1), red to move, this side red.
    private void StartWith(params SfsPiece[] pieces)
    {
        board.InitBattle(GamePlayType.CO_NGUA, ChessPlayer.RED);
        board.ConfigBoardLoad(pieces.ToList());
        board.StartBattle();
    }

    private List<TableItem> MovesOf(int x, int y)
    {
        ExecuteEvents.Click(Item(x, y).gameObject);
        return Item(x, y).chess.itemCanMoves;
    }

    private static string Cells(IEnumerable<TableItem> items)
    {
        return string.Join(" ", items.Select(a => a.x + "," + a.y).Distinct().OrderBy(a => a));
    }

    [Fact]
    public void ClickingAPieceAndOneOfItsMovesPlaysTheMove()
    {
        board.InitBattle(GamePlayType.CO_NGUA, ChessPlayer.RED);
        board.StartBattle();

        ExecuteEvents.Click(Item(1, 2).gameObject);
        Assert.True(Item(4, 2).imgCanMoveEffect.gameObject.activeSelf);
        ExecuteEvents.Click(Item(4, 2).gameObject);
        PlayerLoop.RunUntil(() => !Item(4, 2).chess.isMoving, 100);

        Assert.Equal(ChessType.CANNON, Item(4, 2).chess.type);
        Assert.False(Item(1, 2).HasChess());
        Assert.Equal(ChessPlayer.BLACK, board.turnPlayer);
        Assert.Equal(2, GamePlayManager.currentTurn);
    }

    [Fact]
    public void ServerMoveIsMirroredForTheBlackSide()
    {
        board.InitBattle(GamePlayType.CO_NGUA, ChessPlayer.BLACK);
        board.StartBattle();

        board.MoveChess(7, 2, 4, 2, null, null, false, false);
        PlayerLoop.RunUntil(() => !board.chessLastMove.isMoving, 100);

        Assert.Equal(ChessType.CANNON, Item(4, 7).chess.type);
        Assert.Equal(ChessPlayer.RED, Item(4, 7).chess.player);
        Assert.False(Item(1, 7).HasChess());
        Assert.True(GamePlayManager.isMyTurn);
    }

    [Fact]
    public void BlockedKnightAndElephantLoseTheirMoves()
    {
        StartWith(Piece(4, 0, true, "KING"), Piece(3, 9, false, "KING"),
            Piece(1, 0, true, "KNIGHT"), Piece(1, 1, true, "PAWN"),
            Piece(6, 0, true, "BISHOP"), Piece(7, 1, true, "PAWN"),
            Piece(2, 4, true, "BISHOP"));

        Assert.Equal("3,1", Cells(MovesOf(1, 0)));
        Assert.Equal("4,2", Cells(MovesOf(6, 0)));
        Assert.Equal("0,2 4,2", Cells(MovesOf(2, 4)));
    }

    [Fact]
    public void KingsMayNotFaceAndAPinnedPieceKeepsToTheFile()
    {
        StartWith(Piece(3, 0, true, "KING"), Piece(4, 9, false, "KING"),
            Piece(3, 5, true, "ROOK"), Piece(3, 9, false, "ROOK"), Piece(0, 0, true, "ROOK"));

        Assert.DoesNotContain(Item(4, 0), MovesOf(3, 0));
        Assert.Equal("3,1 3,2 3,3 3,4 3,6 3,7 3,8 3,9", Cells(MovesOf(3, 5)));
        // Any other piece must answer the check on the file: only blocking it is left to the far rook.
        board.InitBattle(GamePlayType.CO_NGUA, ChessPlayer.RED);
        board.ConfigBoardLoad(new List<SfsPiece> { Piece(3, 0, true, "KING"), Piece(4, 9, false, "KING"),
            Piece(3, 8, false, "ROOK"), Piece(0, 4, true, "ROOK") });
        board.StartBattle();
        Assert.Equal("3,4", Cells(MovesOf(0, 4)));
        // A rook pinned by a cannon behind a second screen moves on the file up to that screen, and does not jump it.
        board.InitBattle(GamePlayType.CO_NGUA, ChessPlayer.RED);
        board.ConfigBoardLoad(new List<SfsPiece> { Piece(4, 0, true, "KING"), Piece(3, 9, false, "KING"),
            Piece(4, 2, true, "ROOK"), Piece(4, 4, true, "PAWN"), Piece(4, 7, false, "CANNON") });
        board.StartBattle();
        Assert.Equal("4,1 4,3", Cells(MovesOf(4, 2)));
    }

    [Fact]
    public void ACaptureTakesThePieceAndUndoBringsItBack()
    {
        StartWith(Piece(4, 0, true, "KING"), Piece(3, 9, false, "KING"),
            Piece(0, 0, true, "ROOK"), Piece(0, 6, false, "KNIGHT"));
        ChessBase knight = Item(0, 6).chess;

        ExecuteEvents.Click(Item(0, 0).gameObject);
        ExecuteEvents.Click(Item(0, 6).gameObject);
        PlayerLoop.RunUntil(() => !board.chessLastMove.isMoving, 100);

        Assert.Equal(ChessType.ROOK, Item(0, 6).chess.type);
        Assert.False(knight.isLive);
        ChessBooty booty = board.booties.Single(a => a.gameObject.activeSelf);
        Assert.Equal(ChessType.KNIGHT, booty.type);

        board.UndoLastMove();
        PlayerLoop.RunFrames(10);

        Assert.Same(knight, Item(0, 6).chess);
        Assert.True(knight.isLive);
        Assert.Equal(ChessType.ROOK, Item(0, 0).chess.type);
        Assert.False(booty.gameObject.activeSelf);
        Assert.True(GamePlayManager.isMyTurn);
    }

    [Fact]
    public void TheBoardSurvivesTurningItToTheOtherSide()
    {
        StartWith(Piece(4, 0, true, "KING"), Piece(3, 9, false, "KING"),
            Piece(0, 0, true, "ROOK"), Piece(0, 6, false, "KNIGHT"));
        ExecuteEvents.Click(Item(0, 0).gameObject);
        ExecuteEvents.Click(Item(0, 6).gameObject);

        SfsGameDetail detail = board.GetSfsGameDetail("me");
        board.ClearBattle();
        board.InitBattle(GamePlayType.CO_NGUA, ChessPlayer.BLACK);
        board.ConfigBoardLoad(detail, "me");

        Assert.Equal(ChessType.ROOK, Item(8, 3).chess.type);
        Assert.Equal(ChessPlayer.RED, Item(8, 3).chess.player);
        Assert.Same(Item(8, 9), board.chessLastMove.itemLast);
        Assert.Equal(ChessType.KNIGHT, board.booties.Single(a => a.gameObject.activeSelf).type);
        Assert.Equal(3, board.chesses.Count(a => a.isLive));
    }
}
