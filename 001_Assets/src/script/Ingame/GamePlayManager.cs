using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The Xiangqi board under every play screen: the 9x10 points (TableItem, x = column, y = row, y = 0 the back row
// of myPlayer, who sits at the bottom) and the pieces. The server counts col/row from red's side.
public class GamePlayManager : MonoBehaviour
{
    public Transform tranTable;
    public Transform tranChess;
    public Transform tranMove;
    public Transform tranBootyDown;
    public Transform tranBootyUp;
    public Image imgTable;
    public GameObject goBoardText;
    public StateAnimator stateAnimator;
    public ChessResource chessResource;
    public ChessTextResource chessTextResource;
    public float cellSize = 76f;

    [HideInInspector]
    public List<TableItem> tableItems;
    [HideInInspector]
    public List<ChessBase> chesses;
    [HideInInspector]
    public List<ChessBooty> booties;
    [HideInInspector]
    public ChessBase chessLastMove;
    [HideInInspector]
    public ChessBase chessSelected;
    [HideInInspector]
    public ChessPlayer turnPlayer;

    public static int currentTurn;
    public static GamePlayType gameType;
    public static bool isGameRuning;
    public static bool isMyTurn;
    public static ChessPlayer myPlayer;
    public static bool isConfigBoard;

    private static GamePlayManager instance;

    private List<ChessBase> lastMoves = new List<ChessBase>();
    private SfsPiece sfsPieceMove;
    private SfsPiece sfsBooty;
    private bool isMoveWaitServer;
    private bool isCheckShown;

    public static GamePlayManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<GamePlayManager>("GamePlayManager"));
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        if (tableItems.Count == 0)
        {
            BuildBoard();
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    #region Board
    private void BuildBoard()
    {
        TableItem prefab = Resources.Load<TableItem>("TableItem");
        for (int y = 0; y < 10; y++)
        {
            for (int x = 0; x < 9; x++)
            {
                TableItem item = Instantiate(prefab, tranTable);
                item.name = "TableItem" + x + "_" + y;
                item.transform.localPosition = new Vector3((x - 4) * cellSize, (y - 4.5f) * cellSize, 0f);
                item.Init(x, y);
                item.defaultChessType = GetDefaultChessType(x, y);
                item.gameObject.AddComponent<Button>().onClick.AddListener(item.ItemClickListener);
                tableItems.Add(item);
                if (item.defaultChessType != ChessType.NONE)
                {
                    CreateChess(item.defaultChessType, y < 5 ? ChessPlayer.RED : ChessPlayer.BLACK);
                }
            }
        }
    }

    private static ChessType GetDefaultChessType(int x, int y)
    {
        int row = y < 5 ? y : 9 - y;
        switch (row)
        {
            case 0:
                return ChessBase.GetChessTypeByFEN("RNBAKABNR"[x]);
            case 2:
                return (x == 1 || x == 7) ? ChessType.CANNON : ChessType.NONE;
            case 3:
                return (x % 2 == 0) ? ChessType.SOLDIER : ChessType.NONE;
        }
        return ChessType.NONE;
    }

    private ChessBase CreateChess(ChessType type, ChessPlayer player)
    {
        string name = type.ToString();
        string kind = type == ChessType.NONE ? "ChessBase" : "Chess" + name[0] + name.Substring(1).ToLower();
        ChessBase chess = Instantiate(Resources.Load<ChessBase>(kind), tranChess);
        chess.type = type;
        chess.player = player;
        chesses.Add(chess);
        return chess;
    }

    private ChessBase GetFreeChess(ChessType type, ChessPlayer player)
    {
        ChessBase chess = chesses.FirstOrDefault(a => a.type == type && a.player == player && !a.isLive && a.itemNow == null
            && !tableItems.Any(b => b.chessLast == a));
        return chess != null ? chess : CreateChess(type, player);
    }

    private ChessBase PutChess(TableItem item, ChessType type, ChessPlayer player, bool isUp)
    {
        ChessBase chess = GetFreeChess(type, player);
        LoadChessSprite(chess, isUp);
        chess.StartChess();
        item.AddChessNormal(chess);
        return chess;
    }

    private void LoadChessSprite(ChessBase chess, bool isUp)
    {
        if (isUp)
        {
            chess.LoadChessUp(chessResource.GetNone(chess.player));
        }
        else
        {
            LoadChessSprite(chess, chess.type);
        }
    }

    private void LoadChessSprite(ChessBase chess, ChessType type)
    {
        chess.LoadChess(chessResource.GetSpriteChess(chess.player, type), chessTextResource.GetSpriteChessText(chess.player, type), chessResource.posText);
    }

    private void RemoveChess(ChessBase chess)
    {
        if (chess.itemNow != null && chess.itemNow.chess == chess)
        {
            chess.itemNow.Clear();
        }
        chess.Clear();
    }

    private ChessKing GetKing(ChessPlayer player)
    {
        return (ChessKing)chesses.FirstOrDefault(a => a is ChessKing && a.isLive && a.player == player);
    }

    private static ChessPlayer GetEnemy(ChessPlayer player)
    {
        return player == ChessPlayer.RED ? ChessPlayer.BLACK : ChessPlayer.RED;
    }

    private static ChessType GetChessType(SfsPiece piece)
    {
        return (piece == null || string.IsNullOrEmpty(piece.rank)) ? ChessType.NONE : ThisGameManager.GetChessType(piece.rank);
    }

    private void LoadKings()
    {
        chesses.Where(a => a is ChessKing && a.isLive).ToList().ForEach(a => ((ChessKing)a).LoadEnemies());
    }

    // Each turn the side to move learns which of its pieces are pinned and where a check can be blocked.
    private void PrepareTurn()
    {
        chesses.ForEach(a => { if (a.isLive) a.Unlock(); });
        ChessKing king = GetKing(turnPlayer);
        if (king != null)
        {
            king.itemBlocks.Clear();
            king.LoadTeammateLock();
        }
    }

    private void ResetChessTurn()
    {
        chesses.ForEach(a => a.ClearCurentTurn());
    }

    public TableItem GetTableItem(int x, int y)
    {
        if (x < 0 || x > 8 || y < 0 || y > 9 || tableItems.Count < 90)
        {
            return null;
        }
        return tableItems[y * 9 + x];
    }

    private TableItem GetTableItem(Vector2Int pos)
    {
        return GetTableItem(pos.x, pos.y);
    }

    public TableItem GetTableItemFromWordPoint(Vector3 point)
    {
        TableItem item = tableItems.OrderBy(a => Vector3.Distance(a.transform.position, point)).FirstOrDefault();
        if (item == null || Vector3.Distance(item.transform.position, point) > cellSize / 2f)
        {
            return null;
        }
        return item;
    }

    // The points on column x strictly between rows y1 and y2 that hold a piece; the empty ones go to items.
    public List<TableItem> GetAllItemVertical(int x, int y1, int y2, out List<TableItem> items)
    {
        items = new List<TableItem>();
        List<TableItem> result = new List<TableItem>();
        for (int y = Mathf.Min(y1, y2) + 1; y < Mathf.Max(y1, y2); y++)
        {
            TableItem item = GetTableItem(x, y);
            (item.HasChess() ? result : items).Add(item);
        }
        return result;
    }

    public List<TableItem> GetAllItemHorizontal(int y, int x1, int x2, out List<TableItem> items)
    {
        items = new List<TableItem>();
        List<TableItem> result = new List<TableItem>();
        for (int x = Mathf.Min(x1, x2) + 1; x < Mathf.Max(x1, x2); x++)
        {
            TableItem item = GetTableItem(x, y);
            (item.HasChess() ? result : items).Add(item);
        }
        return result;
    }

    public List<ChessBase> FindAllEnemyChess(ChessPlayer player)
    {
        return chesses.Where(a => a.isLive && a.itemNow != null && a.player != player).ToList();
    }

    public List<ChessBase> FindAllTeammateChess(ChessPlayer player)
    {
        return chesses.Where(a => a.isLive && a.itemNow != null && a.player == player && !(a is ChessKing)).ToList();
    }

    public Vector2Int MappingPositionWithClient(int col, int row)
    {
        return myPlayer == ChessPlayer.RED ? new Vector2Int(col, row) : new Vector2Int(8 - col, 9 - row);
    }

    public Vector2Int MappingPositionWithServer(TableItem item)
    {
        return MappingPositionWithClient(item.x, item.y);
    }

    public TableItem[] GetMoveTableFromSfsMove(SfsMove move)
    {
        return new TableItem[]
        {
            GetTableItem(MappingPositionWithClient(move.fromCol, move.fromRow)),
            GetTableItem(MappingPositionWithClient(move.toCol, move.toRow))
        };
    }

    public void SetParentMove(Transform tran)
    {
        tran.SetParent(tranMove);
    }

    public void SetBoardTextActive(bool isActive)
    {
        goBoardText.SetActive(isActive);
    }

    public void LoadChessResource(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            ChessResource resource = Resources.Load<ChessResource>(name);
            if (resource != null)
            {
                chessResource = resource;
            }
        }
        if (!string.IsNullOrEmpty(chessResource.chessTextName))
        {
            ChessTextResource textResource = Resources.Load<ChessTextResource>(chessResource.chessTextName);
            if (textResource != null && textResource.sprChessReds != null)
            {
                chessTextResource = textResource;
            }
        }
        imgTable.sprite = chessResource.sprTable;
        tableItems.ForEach(a => a.LoadColor(chessResource.cLastMove1, chessResource.cLastMove2, chessResource.cCanMove, chessResource.cAttack));
        chesses.Where(a => a.isLive).ToList().ForEach(a => LoadChessSprite(a, a.isUp));
        booties.Where(a => a.gameObject.activeSelf).ToList().ForEach(a => a.ReloadBooty(chessResource.GetSpriteChess(a.player, a.type), chessTextResource.GetSpriteChessText(a.player, a.type), chessResource.posText));
    }
    #endregion

    #region Battle
    public void InitGameTypeFirst(GamePlayType type)
    {
        gameType = type;
    }

    public void InitBattle(GamePlayType type, ChessPlayer player)
    {
        gameType = type;
        myPlayer = player;
        ClearBattle();
        foreach (TableItem item in tableItems)
        {
            if (item.defaultChessType != ChessType.NONE)
            {
                PutChess(item, item.defaultChessType, item.y < 5 ? myPlayer : GetEnemy(myPlayer), type == GamePlayType.CO_UP && item.defaultChessType != ChessType.KING);
            }
        }
        LoadKings();
    }

    public void ReadyBattle()
    {
        stateAnimator.PlayAnim(StateAnimKey.READY);
    }

    public void StartBattle()
    {
        currentTurn = 1;
        isGameRuning = true;
        turnPlayer = ChessPlayer.RED;
        isMyTurn = myPlayer == ChessPlayer.RED;
        ResetChessTurn();
        LoadKings();
        PrepareTurn();
        stateAnimator.PlayAnim(StateAnimKey.START);
    }

    public void StartBattleCheckKing()
    {
        isGameRuning = true;
        LoadKings();
        PrepareTurn();
        ChessKing king = GetKing(turnPlayer);
        if (king != null && king.IsCheckmate())
        {
            stateAnimator.PlayAnim(StateAnimKey.ATTACKKING);
        }
    }

    public void ClearBattle()
    {
        ClearBoard();
        currentTurn = 0;
        turnPlayer = ChessPlayer.RED;
        isGameRuning = false;
        isMyTurn = false;
    }

    private void ClearBoard()
    {
        chesses.ForEach(a => a.Clear());
        tableItems.ForEach(a => { a.Clear(); a.chessLast = null; });
        ClearBooties();
        lastMoves.Clear();
        chessLastMove = null;
        chessSelected = null;
        sfsPieceMove = null;
        sfsBooty = null;
        isMoveWaitServer = false;
    }

    public void GameOver(bool isWin, bool isDraw)
    {
        isGameRuning = false;
        UnselectChess();
        stateAnimator.PlayAnim(isDraw ? StateAnimKey.DRAW : (isWin ? StateAnimKey.WIN : StateAnimKey.LOSE));
    }

    public void SetMyTurn(bool isMe)
    {
        isMyTurn = isMe;
        if (!isMe)
        {
            UnselectChess();
        }
    }
    #endregion

    #region Move
    public void SelectTableItem(TableItem item)
    {
        if (!isGameRuning || !isMyTurn || isConfigBoard)
        {
            return;
        }
        ChessBase selected = chessSelected;
        if (selected != null)
        {
            if (selected.IsCanMove(item))
            {
                PlayMove(selected, item);
                return;
            }
            UnselectChess();
            if (item.chess == selected)
            {
                return;
            }
        }
        if (item.HasChess() && item.chess.isLive && item.chess.player == turnPlayer && !item.chess.isMoving)
        {
            chessSelected = item.chess;
            chessSelected.PlaySelected();
            chessSelected.ShowCanMove();
        }
    }

    private void UnselectChess()
    {
        if (chessSelected != null)
        {
            chessSelected.HideAllSugget();
            chessSelected.PlayUnSelected();
            chessSelected = null;
            if (chessLastMove != null)
            {
                chessLastMove.ShowLastMove();
            }
        }
    }

    private void PlayMove(ChessBase chess, TableItem item)
    {
        UnselectChess();
        if (SfsChessManager.Instance != null && SfsChessManager.Instance.IsGameRunning())
        {
            isMyTurn = false;
            Vector2Int from = MappingPositionWithServer(chess.itemNow);
            Vector2Int to = MappingPositionWithServer(item);
            SfsChessManager.Instance.SendMove(from.x, from.y, to.x, to.y);
            isMoveWaitServer = true;
        }
        sfsPieceMove = null;
        DoMove(chess, item, false);
    }

    public void MoveChess(int fromCol, int fromRow, int toCol, int toRow, SfsPiece pieceFrom, SfsPiece pieceTo, bool isMe, bool isCheck)
    {
        TableItem itemFrom = GetTableItem(MappingPositionWithClient(fromCol, fromRow));
        TableItem itemTo = GetTableItem(MappingPositionWithClient(toCol, toRow));
        if (pieceTo != null)
        {
            sfsBooty = pieceTo;
        }
        if (isMe && isMoveWaitServer && chessLastMove != null && chessLastMove.itemNow == itemTo && chessLastMove.itemLast == itemFrom)
        {
            // The server plays back the move this side has already made.
            isMoveWaitServer = false;
            if (isCheck && !isCheckShown)
            {
                isCheckShown = true;
                stateAnimator.PlayAnim(StateAnimKey.ATTACKKING);
            }
            sfsPieceMove = pieceFrom;
            if (!chessLastMove.isMoving && gameType == GamePlayType.CO_UP)
            {
                OpenAnonymousChess(pieceFrom);
            }
            return;
        }
        FinishLastMove();
        UnselectChess();
        if (itemFrom == null || itemTo == null || !itemFrom.HasChess())
        {
            VKSdk.VKDebug.Log("MoveChess: no piece at " + fromCol + "," + fromRow);
            return;
        }
        sfsPieceMove = pieceFrom;
        DoMove(itemFrom.chess, itemTo, isCheck);
        isMyTurn = !isMe;
    }

    private void DoMove(ChessBase chess, TableItem item, bool isCheck)
    {
        FinishLastMove();
        if (chessLastMove != null)
        {
            chessLastMove.HideAllSugget();
            chessLastMove.itemNow?.ClearChessLast();
        }
        lastMoves.Add(chess);
        chessLastMove = chess;
        item.AddChess(chess);
        if (item.chessLast != null)
        {
            item.chessLast.itemNow = null;
        }
        currentTurn++;
        turnPlayer = GetEnemy(chess.player);
        LoadKings();
        PrepareTurn();
        ChessKing king = GetKing(turnPlayer);
        isCheckShown = isCheck || (king != null && king.IsCheckmate());
        if (isCheckShown)
        {
            stateAnimator.PlayAnim(StateAnimKey.ATTACKKING);
        }
    }

    public void FinishLastMove()
    {
        if (chessLastMove != null && chessLastMove.isMoving)
        {
            chessLastMove.StopMove(true);
        }
    }

    public void UndoLastMove()
    {
        if (chessLastMove == null)
        {
            return;
        }
        FinishLastMove();
        ChessBase chess = chessLastMove;
        ChessBase chessDie = chess.itemNow.chessLast;
        chess.HideAllSugget();
        chess.Undo(true);
        if (chessDie != null)
        {
            RemoveBooty(chessDie.player, chessDie.isUp ? ChessType.NONE : chessDie.type);
        }
        lastMoves.Remove(chess);
        chessLastMove = lastMoves.LastOrDefault();
        if (chessLastMove != null)
        {
            chessLastMove.ShowLastMove();
        }
        isMoveWaitServer = false;
        currentTurn--;
        turnPlayer = chess.player;
        isMyTurn = chess.player == myPlayer;
        ResetChessTurn();
        LoadKings();
        PrepareTurn();
    }

    public void ReplayBack(DGameLogItem log, DGameLogItem logBack, bool isMe)
    {
        FinishLastMove();
        UnselectChess();
        DGameLogMove move = log.actionObj;
        TableItem itemFrom = GetTableItem(MappingPositionWithClient(move.moveP.col, move.moveP.row));
        TableItem itemTo = GetTableItem(MappingPositionWithClient(move.toC, move.toR));
        ChessBase chess = itemTo.chess;
        if (chess == null)
        {
            return;
        }
        chess.HideAllSugget();
        itemTo.Clear();
        itemTo.ClearChessLast();
        ChessPlayer player = chess.player;
        if (move.moveP.isUp && !chess.isUp)
        {
            RemoveChess(chess);
            chess = PutChess(itemFrom, itemFrom.defaultChessType, player, true);
        }
        else
        {
            itemFrom.AddChessNormal(chess);
        }
        chess.ClearLastMove();
        if (move.targetP != null && (move.targetP.isUp || move.targetP.rank != "NONE"))
        {
            ChessPlayer playerDie = move.targetP.isRed ? ChessPlayer.RED : ChessPlayer.BLACK;
            ChessType typeDie = move.targetP.isUp ? itemTo.defaultChessType : ThisGameManager.GetChessType(move.targetP.rank);
            PutChess(itemTo, typeDie, playerDie, move.targetP.isUp);
            RemoveBooty(playerDie, move.targetP.isUp ? ChessType.NONE : typeDie);
        }
        if (lastMoves.Count > 0)
        {
            lastMoves.RemoveAt(lastMoves.Count - 1);
        }
        chessLastMove = null;
        if (logBack != null && logBack.actionObj != null)
        {
            TableItem lastFrom = GetTableItem(MappingPositionWithClient(logBack.actionObj.moveP.col, logBack.actionObj.moveP.row));
            TableItem lastTo = GetTableItem(MappingPositionWithClient(logBack.actionObj.toC, logBack.actionObj.toR));
            if (lastTo.HasChess())
            {
                chessLastMove = lastTo.chess;
                chessLastMove.itemLast = lastFrom;
                chessLastMove.ShowLastMove();
            }
        }
        currentTurn = Mathf.Max(currentTurn - 1, 0);
        turnPlayer = player;
        isMyTurn = player == myPlayer;
        ResetChessTurn();
        LoadKings();
        PrepareTurn();
    }
    #endregion

    #region Board from the server
    public List<SfsPiece> GetListSfsPieces()
    {
        return chesses.Where(a => a.isLive && a.itemNow != null).Select(a => new SfsPiece(a, MappingPositionWithServer(a.itemNow))).ToList();
    }

    public SfsGameDetail GetSfsGameDetail(string uid)
    {
        FinishLastMove();
        SfsBoardDetail board = new SfsBoardDetail()
        {
            pieces = GetListSfsPieces(),
            redCapture = GetBootyPieces(ChessPlayer.RED),
            blackCapture = GetBootyPieces(ChessPlayer.BLACK),
            isRedTurn = turnPlayer == ChessPlayer.RED,
            moveCount = Mathf.Max(currentTurn - 1, 0)
        };
        SfsGameDetail detail = new SfsGameDetail()
        {
            boardDetails = board,
            currentTurn = isMyTurn ? uid : "",
            playerList = new List<SfsPlayerInfo>()
        };
        if (chessLastMove != null && chessLastMove.itemLast != null && chessLastMove.itemNow != null)
        {
            Vector2Int from = MappingPositionWithServer(chessLastMove.itemLast);
            Vector2Int to = MappingPositionWithServer(chessLastMove.itemNow);
            detail.lastMove = new SfsMove() { fromCol = from.x, fromRow = from.y, toCol = to.x, toRow = to.y };
        }
        return detail;
    }

    public void ConfigBoardLoad()
    {
        isConfigBoard = false;
        chesses.ForEach(a => a.RemoveDragEvent());
        LoadKings();
    }

    public void ConfigBoardLoad(List<SfsPiece> pieces)
    {
        ClearBoard();
        foreach (SfsPiece piece in pieces)
        {
            TableItem item = GetTableItem(MappingPositionWithClient(piece.col, piece.row));
            if (item != null)
            {
                ChessType type = (piece.isUp && item.defaultChessType != ChessType.NONE) ? item.defaultChessType : GetChessType(piece);
                PutChess(item, type, piece.isRed ? ChessPlayer.RED : ChessPlayer.BLACK, piece.isUp);
            }
        }
        LoadKings();
    }

    public void ConfigBoardLoad(SfsGameDetail detail, string uid)
    {
        if (detail == null || detail.boardDetails == null)
        {
            return;
        }
        SfsBoardDetail board = detail.boardDetails;
        ConfigBoardLoad(board.pieces);
        board.redCapture?.ForEach(a => AddBooty(a, false));
        board.blackCapture?.ForEach(a => AddBooty(a, false));
        if (detail.lastMove != null)
        {
            TableItem[] items = GetMoveTableFromSfsMove(detail.lastMove);
            if (items[0] != null && items[1] != null && items[1].HasChess())
            {
                chessLastMove = items[1].chess;
                chessLastMove.itemLast = items[0];
                chessLastMove.ShowLastMove();
                lastMoves.Add(chessLastMove);
            }
        }
        currentTurn = board.moveCount + 1;
        turnPlayer = board.isRedTurn ? ChessPlayer.RED : ChessPlayer.BLACK;
        if (!string.IsNullOrEmpty(detail.currentTurn))
        {
            isMyTurn = detail.currentTurn.Equals(uid);
        }
        ResetChessTurn();
        PrepareTurn();
    }

    public void EvalScoreLoadBoard(string fen, string booty, string lastMove, bool isCheck)
    {
        FinishLastMove();
        ClearBoard();
        char[,] charBoard = ThisGameManager.GetCharBoardFromFen(fen);
        for (int row = 0; row < 10; row++)
        {
            for (int col = 0; col < 9; col++)
            {
                char ch = charBoard[9 - row, col];
                TableItem item = GetTableItem(MappingPositionWithClient(col, row));
                if (ch == ' ' || ch == '\0' || item == null)
                {
                    continue;
                }
                bool isUp = char.ToLower(ch) == 'h';
                ChessType type = isUp ? item.defaultChessType : ChessBase.GetChessTypeByFEN(ch);
                PutChess(item, type, char.IsUpper(ch) ? ChessPlayer.RED : ChessPlayer.BLACK, isUp);
            }
        }
        foreach (char ch in booty ?? "")
        {
            AddBootyChess(char.IsUpper(ch) ? ChessPlayer.RED : ChessPlayer.BLACK, ChessBase.GetChessTypeByFEN(ch), false);
        }
        turnPlayer = fen.Contains(" b") ? ChessPlayer.BLACK : ChessPlayer.RED;
        if (!string.IsNullOrEmpty(lastMove) && lastMove.Length == 4)
        {
            TableItem[] items = GetMoveTableFromSfsMove(new SfsMove(lastMove));
            if (items[0] != null && items[1] != null && items[1].HasChess())
            {
                chessLastMove = items[1].chess;
                chessLastMove.itemLast = items[0];
                chessLastMove.ShowLastMove();
                lastMoves.Add(chessLastMove);
            }
        }
        ResetChessTurn();
        LoadKings();
        PrepareTurn();
        if (isCheck)
        {
            stateAnimator.PlayAnim(StateAnimKey.ATTACKKING);
        }
    }
    #endregion

    #region Hidden pieces (CO_UP) and booty
    // A hidden piece that has moved shows what it is: the server names it in the move (pieceFrom).
    public void OpenAnonymousChess(SfsPiece piece)
    {
        if (piece == null || string.IsNullOrEmpty(piece.rank))
        {
            piece = sfsPieceMove;
        }
        ChessType type = GetChessType(piece);
        ChessBase chess = chessLastMove;
        if (chess == null || !chess.isUp || chess.itemNow == null || type == ChessType.NONE)
        {
            return;
        }
        sfsPieceMove = null;
        TableItem item = chess.itemNow;
        TableItem itemLast = chess.itemLast;
        ChessBase chessDie = item.chessLast;
        item.Clear();
        chess.Clear();
        ChessBase chessOpen = PutChess(item, type, chess.player, false);
        item.chessLast = chessDie;
        chessOpen.itemLast = itemLast;
        chessOpen.ShowLastMove();
        lastMoves.Remove(chess);
        lastMoves.Add(chessOpen);
        chessLastMove = chessOpen;
        ResetChessTurn();
        LoadKings();
        PrepareTurn();
    }

    // At the end of a CO_UP game the pieces still hidden show what they were, grayed.
    public void OpenHiddenChess(SfsGameDetail detail, bool hasEffect = true)
    {
        if (detail == null || detail.boardDetails == null)
        {
            return;
        }
        foreach (ChessBase chess in chesses.Where(a => a.isLive && a.isUp && a.itemNow != null).ToList())
        {
            Vector2Int pos = MappingPositionWithServer(chess.itemNow);
            ChessType type = GetChessType(detail.boardDetails.GetPiece(pos.x, pos.y));
            if (type != ChessType.NONE)
            {
                LoadChessSprite(chess, type);
                chess.SetGrayChess(true);
                if (hasEffect)
                {
                    chess.PlayIdle();
                }
            }
        }
        if (detail.boardDetails.redCapture != null && detail.boardDetails.blackCapture != null)
        {
            ShowHiddenBooty(detail.boardDetails.redCapture, detail.boardDetails.blackCapture);
        }
    }

    public void CloseHiddenChess(SfsGameDetail detail)
    {
        foreach (TableItem item in tableItems.Where(a => a.HasChessGray()))
        {
            item.chess.LoadChessUp(chessResource.GetNone(item.chess.player));
            item.chess.SetGrayChess(false);
        }
        List<ChessBooty> hidden = booties.Where(a => a.gameObject.activeSelf && a.realIsUp && a.type != ChessType.NONE).ToList();
        foreach (ChessBooty booty in hidden)
        {
            for (int i = 0; i < booty.number; i++)
            {
                AddBootyChess(booty.player, ChessType.NONE, true);
            }
            booty.number = 0;
            HideBooty(booty);
        }
    }

    public void ShowHiddenBooty(List<SfsPiece> redCaptures, List<SfsPiece> blackCaptures)
    {
        ClearBooties();
        redCaptures.ForEach(a => AddBooty(a, false));
        blackCaptures.ForEach(a => AddBooty(a, false));
    }

    public void SetSfsBooty(SfsPiece piece)
    {
        sfsBooty = piece;
    }

    // isLastMove: the piece taken by the last move, as the server named it (SetSfsBooty) when it was hidden.
    public void AddBooty(SfsPiece piece, bool isLastMove)
    {
        if (isLastMove)
        {
            ChessBase chessDie = chessLastMove != null && chessLastMove.itemNow != null ? chessLastMove.itemNow.chessLast : null;
            if (chessDie == null)
            {
                return;
            }
            ChessType type = chessDie.type;
            bool isUp = chessDie.isUp;
            if (isUp)
            {
                type = GetChessType(sfsBooty);
            }
            sfsBooty = null;
            AddBootyChess(chessDie.player, type, isUp);
        }
        else
        {
            AddBootyChess(piece.isRed ? ChessPlayer.RED : ChessPlayer.BLACK, GetChessType(piece), piece.isUp);
        }
    }

    private void AddBootyChess(ChessPlayer player, ChessType type, bool realIsUp)
    {
        ChessBooty booty = booties.FirstOrDefault(a => a.gameObject.activeSelf && a.player == player && a.type == type && a.realIsUp == realIsUp);
        if (booty != null)
        {
            booty.AddBooty();
            return;
        }
        booty = booties.FirstOrDefault(a => !a.gameObject.activeSelf);
        bool isDown = player != myPlayer;
        if (booty == null)
        {
            booty = Instantiate(Resources.Load<ChessBooty>("ChessBooty"), tranChess);
            booties.Add(booty);
        }
        booty.transform.SetParent(isDown ? tranBootyDown : tranBootyUp);
        booty.SetBooty(player, type, chessResource.GetSpriteChess(player, type), chessTextResource.GetSpriteChessText(player, type), chessResource.posText, realIsUp, isDown);
    }

    private void RemoveBooty(ChessPlayer player, ChessType type)
    {
        ChessBooty booty = booties.LastOrDefault(a => a.gameObject.activeSelf && a.player == player && a.type == type);
        if (booty == null)
        {
            return;
        }
        booty.ReduceBooty();
        if (booty.number <= 0)
        {
            HideBooty(booty);
        }
    }

    private List<SfsPiece> GetBootyPieces(ChessPlayer player)
    {
        List<SfsPiece> pieces = new List<SfsPiece>();
        foreach (ChessBooty booty in booties.Where(a => a.gameObject.activeSelf && a.player == player))
        {
            for (int i = 0; i < booty.number; i++)
            {
                pieces.Add(new SfsPiece() { isRed = player == ChessPlayer.RED, rank = ChessBase.GetServerStringType(booty.type), isUp = booty.realIsUp });
            }
        }
        return pieces;
    }

    private void HideBooty(ChessBooty booty)
    {
        booty.ClearUI();
        booty.gameObject.SetActive(false);
    }

    private void ClearBooties()
    {
        booties.ForEach(HideBooty);
    }
    #endregion
}
