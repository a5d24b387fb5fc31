using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The puzzle on the board: a position and its solution line ("<fen> moves m1 m2 …", the player's moves and
// the answers in turn). The player's move is read from the board after each turn; a move off the line loses,
// the last move of the line solves it. The hint shows the next move as an arrow; a click on it plays it.
public class GamePuzzleManager : MonoBehaviour
{
    public static GamePuzzleManager Instance;

    public LGamePuzzle layer;
    public string fenStart;
    public List<string> solution;
    public List<string> moves;
    public bool isDone;
    public float timeStart;
    private int lastTurn;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void LoadPuzzle(LGamePuzzle layer, string fen)
    {
        this.layer = layer;
        string[] parts = fen.Split(new[] { " moves " }, StringSplitOptions.None);
        fenStart = parts[0].Trim();
        solution = parts.Length > 1 ? parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>();
        moves = new List<string>();
        isDone = false;
        timeStart = Time.time;

        string[] fenParts = fenStart.Split(' ');
        ChessPlayer side = fenParts.Length > 1 && fenParts[1] == "b" ? ChessPlayer.BLACK : ChessPlayer.RED;
        GamePlayManager.Instance.LoadChessResource(DatabaseManager.Instance.GetBoardUsing());
        GamePlayManager.Instance.ClearBattle();
        GamePlayManager.Instance.InitBattle(GamePlayType.CO_NGUA, side);
        GamePlayManager.Instance.StartBattle();
        GamePlayManager.Instance.EvalScoreLoadBoard(fenStart, "", "", false);
        GamePlayManager.isGameRuning = true;
        GamePlayManager.Instance.SetMyTurn(true);
        lastTurn = GamePlayManager.currentTurn;
    }

    void Update()
    {
        if (isDone || solution == null || GamePlayManager.currentTurn == lastTurn) return;
        lastTurn = GamePlayManager.currentTurn;
        ChessBase chess = GamePlayManager.Instance.chessLastMove;
        if (chess == null || chess.itemLast == null || chess.itemNow == null) return;
        Vector2Int from = GamePlayManager.Instance.MappingPositionWithServer(chess.itemLast);
        Vector2Int to = GamePlayManager.Instance.MappingPositionWithServer(chess.itemNow);
        string move = ThisGameManager.GetFENMove(from.x, from.y, to.x, to.y);
        if (moves.Count % 2 == 0) OnPlayerMove(move);
        else moves.Add(move);
    }

    private void OnPlayerMove(string move)
    {
        layer.HideHint();
        moves.Add(move);
        if (moves.Count > solution.Count || solution[moves.Count - 1] != move)
        {
            Finish(false);
            return;
        }
        if (moves.Count == solution.Count)
        {
            Finish(true);
            return;
        }
        // the answer of the line
        GamePlayManager.Instance.SetMyTurn(false);
        string answer = solution[moves.Count];
        LeanTween.delayedCall(gameObject, 0.5f, () =>
        {
            int fc = ThisGameManager.GetChessColByChar(answer[0]), fr = answer[1] - '0';
            int tc = ThisGameManager.GetChessColByChar(answer[2]), tr = answer[3] - '0';
            GamePlayManager.Instance.MoveChess(fc, fr, tc, tr, null, null, false, false);
            GamePlayManager.Instance.SetMyTurn(true);
        });
    }

    private void Finish(bool isWin)
    {
        isDone = true;
        GamePlayManager.isGameRuning = false;
        GamePlayManager.Instance.SetMyTurn(false);
        layer.ShowResult(isWin, (moves.Count + 1) / 2, Mathf.RoundToInt(Time.time - timeStart), fenStart + " moves " + string.Join(" ", moves));
    }

    // The next move of the line for the player, or null.
    public string GetHintMove()
    {
        if (isDone || moves.Count % 2 != 0 || moves.Count >= solution.Count) return null;
        return solution[moves.Count];
    }

    // An undo takes back the player's last move and the answer to it.
    public bool CanUndo()
    {
        return !isDone && moves.Count >= 2 && moves.Count % 2 == 0;
    }

    public void Undo()
    {
        layer.HideHint();
        GamePlayManager.Instance.UndoLastMove();
        GamePlayManager.Instance.UndoLastMove();
        moves.RemoveRange(moves.Count - 2, 2);
        lastTurn = GamePlayManager.currentTurn;
    }

    // The hint arrow clicked: its move is played as the player's click on its two points.
    public void PuzzleArrowMove()
    {
        string hint = GetHintMove();
        if (hint == null) return;
        TableItem[] items = GamePlayManager.Instance.GetMoveTableFromSfsMove(new SfsMove(hint));
        layer.HideHint();
        GamePlayManager.Instance.SelectTableItem(items[0]);
        GamePlayManager.Instance.SelectTableItem(items[1]);
    }
}
