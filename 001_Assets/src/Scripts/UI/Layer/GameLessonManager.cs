using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using VKSdk.UI;

// The lesson board of LGameLesson. CREATE: a board is set up by dragging pieces (or sorted as co tuong / co up)
// and exported. EDIT: a lesson is made by playing moves from a board; a move played where the lesson already
// has moves adds a branch (a "turn"). VIEW_ONLY / DETAIL: a lesson from the server is walked move by move and
// branch by branch. It lives while LGameLesson is open (ThisGameManager makes it), so Instance is null elsewhere.
public class GameLessonManager : MonoBehaviour
{
    public static string jsonBoard;
    public static DLessonServer dLessonServer;
    public static LessonMode lessonMode;
    public static GameLessonManager Instance;

    public DLesson lesson;
    public DLessonMove current;
    public bool isBoardChanged;
    public bool isLessonChanged;

    private LGameLesson layer;
    private int lastTurn;
    private readonly List<DLessonMove> moveDeletes = new List<DLessonMove>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    void Start()
    {
        layer = VKLayerController.Instance.GetLayer<LGameLesson>();
        layer.ClearUI();
        GamePlayManager.Instance.LoadChessResource(DatabaseManager.Instance.GetBoardUsing());
        if (LKnowledge._cacheBoard != null)
        {
            lessonMode = LessonMode.CREATE;
            StartBuild(LKnowledge._cacheBoard.fen);
            LKnowledge._cacheBoard = null;
        }
        else if (LKnowledge._cacheLesson != null)
        {
            StartLesson(new DLesson(LKnowledge._cacheLesson), LessonMode.EDIT);
            LKnowledge._cacheLesson = null;
        }
        else if (dLessonServer != null)
        {
            StartLesson(new DLesson(JsonMapper.ToObject<DLessonJson>(dLessonServer.data)), lessonMode == LessonMode.VIEW_ONLY ? LessonMode.VIEW_ONLY : LessonMode.EDIT);
        }
        else if (!string.IsNullOrEmpty(jsonBoard))
        {
            StartLesson(new DLesson(JsonMapper.ToObject<DLessonBoard>(jsonBoard)), LessonMode.EDIT);
        }
        else
        {
            lessonMode = LessonMode.CREATE;
            StartBuild(ThisGameManager.FEN_START);
        }
    }

    void Update()
    {
        if (!VKLayerController.Instance.IsLayerExisted("LGameLesson"))
        {
            Destroy(gameObject);
            return;
        }
        if (lessonMode != LessonMode.EDIT || GamePlayManager.currentTurn == lastTurn) return;
        lastTurn = GamePlayManager.currentTurn;
        ChessBase chess = GamePlayManager.Instance.chessLastMove;
        if (chess == null || chess.itemLast == null || chess.itemNow == null) return;
        // a move played on the board: the lesson goes on with it
        Vector2Int from = GamePlayManager.Instance.MappingPositionWithServer(chess.itemLast);
        Vector2Int to = GamePlayManager.Instance.MappingPositionWithServer(chess.itemNow);
        SaveDesc();
        DLessonMove next = current.AddMove(from.x, from.y, to.x, to.y, chess.GetServerStringType(), chess.player == ChessPlayer.RED);
        next.moveBack = current;
        next.desc = next.desc ?? "";
        isLessonChanged = true;
        if (chess.isUp)
        {
            // a hidden piece moved: the player says what it is
            current = next;
            layer.ShowChessSelectUI(chess.player, current);
            return;
        }
        ShowNode(next, false);
    }

    #region Board building
    private void StartBuild(string fen)
    {
        LoadBoard(fen, "", "");
        GamePlayManager.isGameRuning = false;
        GamePlayManager.Instance.chesses.ForEach(a => { if (a.isLive) a.AddDragEvent(); });
        layer.ShowModeBuildUI();
        isBoardChanged = false;
    }

    public bool IsBoardBuilding()
    {
        return isBoardChanged;
    }

    // A piece let go: it goes to the point under it (taking the place of what was there), off the board it is removed.
    public void ChessDragDone(ChessBase chess)
    {
        TableItem item = GamePlayManager.Instance.GetTableItemFromWordPoint(chess.transform.position);
        chess.HideAllSugget();
        isBoardChanged = true;
        if (item == null)
        {
            TableItem itemNow = chess.itemNow;
            chess.Clear();
            if (itemNow != null) itemNow.Clear();
            return;
        }
        if (chess.itemNow != null)
        {
            if (item.HasChess() && item.chess != chess) chess.itemNow.AddChessNormal(item.chess);
            else chess.itemNow.Clear();
        }
        item.AddChessNormal(chess);
    }

    public void SortBoardByGameType(GamePlayType gameType)
    {
        string fen = ThisGameManager.FEN_START;
        if (gameType == GamePlayType.CO_UP)
        {
            char[,] board = ThisGameManager.GetCharBoardFromFen(fen);
            for (int r = 0; r < 10; r++)
                for (int c = 0; c < 9; c++)
                    if (board[r, c] != ' ' && char.ToLower(board[r, c]) != 'k')
                        board[r, c] = char.IsUpper(board[r, c]) ? 'H' : 'h';
            fen = ThisGameManager.GetFenFromCharBoard(board);
        }
        StartBuild(fen);
        isBoardChanged = true;
    }

    public DLessonBoard ExportBoardObject()
    {
        return new DLessonBoard() { fen = GetBoardFen() };
    }

    private string GetBoardFen()
    {
        char[,] board = ThisGameManager.GetCharBoardFromFen("9/9/9/9/9/9/9/9/9/9");
        foreach (ChessBase chess in GamePlayManager.Instance.chesses)
        {
            if (!chess.isLive || chess.itemNow == null) continue;
            Vector2Int pos = GamePlayManager.Instance.MappingPositionWithServer(chess.itemNow);
            board[9 - pos.y, pos.x] = chess.GetFENStringType()[0];
        }
        return ThisGameManager.GetFenFromCharBoard(board);
    }
    #endregion

    #region Lesson
    private void StartLesson(DLesson dLesson, LessonMode mode)
    {
        lesson = dLesson;
        lessonMode = mode;
        if (mode == LessonMode.VIEW_ONLY) layer.ShowModeViewLessonUI();
        else layer.ShowModeCreateLessonUI();
        isLessonChanged = false;
        ShowNode(lesson.move, true);
    }

    public bool IsLessonMaking()
    {
        return isLessonChanged;
    }

    public DLessonJson ExportLessonObject()
    {
        SaveDesc();
        return new DLessonJson(lesson);
    }

    private void SaveDesc()
    {
        if (lessonMode == LessonMode.EDIT && current != null && layer.inpDescLesson.text != current.desc)
        {
            current.desc = layer.inpDescLesson.text;
            isLessonChanged = true;
        }
    }

    // The board at a move of the lesson: its FEN, the pieces taken, the move's arrow; then its turns.
    private void ShowNode(DLessonMove node, bool reloadBoard)
    {
        current = node;
        List<DLessonMove> path = new List<DLessonMove>();
        for (DLessonMove m = node; m != null; m = m.moveBack) path.Insert(0, m);
        string moves = string.Join(" ", path.Where(a => !string.IsNullOrEmpty(a.rank) && a.rank != "NONE")
            .Select(a => ThisGameManager.GetFENMove(a.colFrom, a.rowFrom, a.colTo, a.rowTo)));
        string[] fenBooty = ThisGameManager.ConvertFENMovesToFEN(lesson.fen + " moves " + moves);
        if (reloadBoard || lessonMode != LessonMode.EDIT)
            LoadBoard(fenBooty[0], fenBooty[1], moves.Length >= 4 ? moves.Substring(moves.Length - 4) : "");
        lastTurn = GamePlayManager.currentTurn;
        GamePlayManager.isGameRuning = lessonMode == LessonMode.EDIT;
        GamePlayManager.Instance.SetMyTurn(lessonMode == LessonMode.EDIT);

        layer.LoadDescLesson(node.desc, path.Count(a => !string.IsNullOrEmpty(a.rank) && a.rank != "NONE"));
        layer.ShowButtonNextBack(node.HasMoveNext(), node.HasMoveBack(), GetNodeNext(node) != null, GetNodeBack(node) != null);
        layer.HideChessSelectUI();
        layer.HideChessUpUI();
        if (node.HasManyMoveNext())
        {
            DLessonMove first = node.moveNexts[0];
            if (node.moveNexts.All(a => a.colFrom == first.colFrom && a.rowFrom == first.rowFrom && a.colTo == first.colTo && a.rowTo == first.rowTo))
                layer.ShowChessUpUI(first.GetChessPlayer(), node.moveNexts);
            else
                layer.ShowTurnUI(GamePlayManager.Instance.chessResource.GetSpriteChess(first.GetChessPlayer(), ChessType.KING), node.moveNexts.Count);
        }
        else
        {
            layer.HideTurnUI();
        }
        if (lessonMode == LessonMode.VIEW_ONLY && !node.HasMoveNext()) SetLessonDone();
    }

    // A lesson from the server walked to its end is done: kept in the user's cache, shown in the lesson list.
    private void SetLessonDone()
    {
        if (DatabaseManager._userCache.lessonDone.Contains(dLessonServer.id_lesson_chess)) return;
        DatabaseManager._userCache.lessonDone.Add(dLessonServer.id_lesson_chess);
        DatabaseManager.Instance.SaveLocalData();
        if (LKnowledge.Instance != null) LKnowledge.Instance.uiContent.ReloadGroupAndLesson();
    }

    private void LoadBoard(string fen, string booty, string lastMove)
    {
        GamePlayManager.Instance.ClearBattle();
        GamePlayManager.Instance.InitBattle(GamePlayType.CO_NGUA, ChessPlayer.RED);
        GamePlayManager.Instance.StartBattle();
        GamePlayManager.Instance.EvalScoreLoadBoard(fen, booty, lastMove, false);
    }

    // The move at index of the turns (or the only next move with -1).
    public void LessonNext(int index)
    {
        if (!current.HasMoveNext()) return;
        SaveDesc();
        ShowNode(current.moveNexts[index < 0 ? 0 : index], true);
    }

    public void LessonBack()
    {
        if (!current.HasMoveBack()) return;
        SaveDesc();
        ShowNode(current.moveBack, true);
    }

    private static DLessonMove GetNodeNext(DLessonMove node)
    {
        if (!node.HasMoveNext()) return null;
        DLessonMove m = node.moveNexts[0];
        while (m.moveNexts != null && m.moveNexts.Count == 1) m = m.moveNexts[0];
        return m;
    }

    private static DLessonMove GetNodeBack(DLessonMove node)
    {
        if (node.moveBack == null) return null;
        DLessonMove m = node.moveBack;
        while (m.moveBack != null && !m.HasManyMoveNext()) m = m.moveBack;
        return m;
    }

    public void LessonNextNode()
    {
        DLessonMove node = GetNodeNext(current);
        if (node == null) return;
        SaveDesc();
        ShowNode(node, true);
    }

    public void LessonBackNode()
    {
        DLessonMove node = GetNodeBack(current);
        if (node == null) return;
        SaveDesc();
        ShowNode(node, true);
    }

    // The shown move and all after it are taken out of the lesson.
    public void LessonDeleteTurn()
    {
        if (current.moveBack == null)
        {
            current.moveNexts = null;
            ShowNode(current, true);
        }
        else
        {
            DLessonMove back = current.moveBack;
            back.moveNexts.Remove(current);
            ShowNode(back, true);
        }
        isLessonChanged = true;
    }

    public void LessonEditTurnDelete(int index)
    {
        moveDeletes.Add(current.moveNexts[index]);
    }

    public void LessonEditTurnSave()
    {
        if (moveDeletes.Count > 0) isLessonChanged = true;
        moveDeletes.ForEach(a => current.moveNexts.Remove(a));
        moveDeletes.Clear();
        ShowNode(current, false);
    }

    public void LessonEditTurnClose()
    {
        moveDeletes.Clear();
        ShowNode(current, false);
    }

    public void LessonEditChessUpDelete(int index)
    {
        LessonEditTurnDelete(index);
    }

    public void LessonEditChessUpSave()
    {
        LessonEditTurnSave();
    }

    public void LessonEditChessUpClose()
    {
        LessonEditTurnClose();
    }

    // A hidden piece's kind chosen: the lesson goes on with that move (made now when editing).
    public void LessonChessUpMove(string rank)
    {
        DLessonMove parent = current.moveBack != null && current.moveBack.HasMoveNext() && current.moveBack.moveNexts.Contains(current) && current.rank == "NONE"
            ? current.moveBack : current;
        DLessonMove move = parent.HasMoveNext() ? parent.moveNexts.FirstOrDefault(a => a.rank == rank) : null;
        if (move == null && lessonMode == LessonMode.EDIT && current.rank == "NONE")
        {
            current.rank = rank;
            move = current;
        }
        if (move != null) ShowNode(move, true);
    }

    public void LessonChessSelectClose()
    {
        if (current.rank == "NONE" && current.moveBack != null)
        {
            current.moveBack.moveNexts.Remove(current);
            ShowNode(current.moveBack, true);
        }
        else
        {
            layer.HideChessSelectUI();
        }
    }
    #endregion
}
