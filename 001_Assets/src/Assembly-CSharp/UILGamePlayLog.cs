/*
 * Replays a recorded game entry by entry on the shared board and lets the viewer step, jump,
 * auto-play or switch sides. Init takes the entries and points currentLog at the one whose effect
 * is on the board; entry 0 holds the start players, and a final entry may hold the result. NextLog
 * and BackLog apply or undo one entry through GamePlayManager. GoFirstLog and GoLastLog rebuild
 * the board, the latter from the sfsGameDetail snapshot. While the record is open, AddLogMove and
 * AddLogGameOver append live entries and keep that snapshot current.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILGamePlayLog : MonoBehaviour
{
    public LGamePlay lGamePlay;

    public Button btPlay;

    public Button btPause;

    public Button btGoFirst;

    public Button btGoLast;

    public Button btBack;

    public Button btNext;

    /// <summary>
    /// Seconds the step buttons stay locked after a press; Back uses a tenth of this.
    /// </summary>
    public float delayToNextBack;

    public float timeAutoPlay;

    /// <summary>
    /// Cleared by CheckAllowNextBack and set again by its delayed call or by Init.
    /// </summary>
    public bool allowNextBack;

    private List<DGameLogItem> gameLogs;

    private SfsGameDetail sfsGameDetail;

    /// <summary>
    /// Result detail received live; once set, later appends are ignored, and in CO_UP it is used to
    /// reveal or cover the hidden pieces.
    /// </summary>
    private SfsGameDetail sfsGameOverDetail;

    private IEnumerator ieAutoPlay;

    /// <summary>
    /// Index of the entry whose effect is shown; Init sets it to the last entry.
    /// </summary>
    private int currentLog;

    /// <summary>
    /// Holds auto-play between steps while ChangeViewerSide rebuilds the board.
    /// </summary>
    private bool isPauseAuto;

    private string viewerId;

    private GamePlayType gameType;

    public bool isUpdateGameLoged;

    /// <summary>
    /// LeanTween id of the pending game-over display, or -1 when none is pending.
    /// </summary>
    private int gameOverTweenId = -1;

    public void ButtonCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
        // The room is reopened for the current viewerId, which ChangeViewerSide may have swapped.
        SfsChessManager.Instance.PrepareCloseRecordAndReopenRoom(viewerId);
        SfsChessManager.Instance.CloseRecordAndReopenRoom();
    }

    public void ButtonPlayClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        PlayLog();
    }

    public void ButtonPauseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        PauseLog();
    }

    public void ButtonGoFirstClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        if (CheckAllowNextBack(delayToNextBack))
        {
            GoFirstLog();
        }
    }

    public void ButtonGoLastClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        if (CheckAllowNextBack(delayToNextBack))
        {
            GoLastLog();
        }
    }

    public void ButtonBackClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Back unlocks ten times sooner than the other step buttons, e.g. after 0.05 s when
        // delayToNextBack is 0.5.
        if (CheckAllowNextBack(delayToNextBack / 10f))
        {
            // Auto-play is stopped before a manual step so the coroutine does not advance on top
            // of it.
            PauseLog();
            BackLog();
        }
    }

    public void ButtonNextClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        if (CheckAllowNextBack(delayToNextBack))
        {
            PauseLog();
            NextLog();
        }
    }

    public void ShowPlay()
    {
        // While playing only the Pause button is shown; ShowPause does the reverse.
        btPlay.gameObject.SetActive(value: false);
        btPause.gameObject.SetActive(value: true);
        btPause.interactable = true;
    }

    public void ShowPause()
    {
        btPlay.gameObject.SetActive(value: true);
        btPause.gameObject.SetActive(value: false);
        btPlay.interactable = true;
    }

    public void ShowNextBack(int currentIndex, int max)
    {
        // Example with max 5: at index 0 only Next and Last are enabled, at index 4 only First and
        // Back, and every button is enabled in between.
        btGoLast.interactable = currentIndex < max - 1;
        btGoFirst.interactable = currentIndex > 0;
        btBack.interactable = currentIndex > 0;
        btNext.interactable = currentIndex < max - 1;
    }

    public void ClearUI()
    {
        btPlay.gameObject.SetActive(value: true);
        btPause.gameObject.SetActive(value: false);
        btPlay.interactable = true;
        btPause.interactable = true;
        btGoFirst.interactable = true;
        btGoLast.interactable = true;
        btBack.interactable = true;
        btNext.interactable = true;
    }

    /// <summary>
    /// Debounces the step buttons: the first call returns true and locks them for delay seconds,
    /// and calls made within that time return false. The unlock is a LeanTween call on this object,
    /// so Close's cancel removes it.
    /// </summary>
    public bool CheckAllowNextBack(float delay)
    {
        if (!allowNextBack)
        {
            return false;
        }
        allowNextBack = false;
        LeanTween.delayedCall(gameObject, delay, (System.Action)delegate
        {
            allowNextBack = true;
        });
        return true;
    }

    public void Init(List<DGameLogItem> logs, SfsGameDetail sfsGameDetail, string viewerId)
    {
        gameLogs = logs;
        this.viewerId = viewerId;
        this.sfsGameDetail = sfsGameDetail;
        sfsGameOverDetail = null;
        gameType = GamePlayManager.gameType;
        isUpdateGameLoged = false;
        if (gameType == GamePlayType.CO_UP)
        {
            foreach (DGameLogItem gameLog in gameLogs)
            {
                // In CO_UP games, each captured piece flagged isUp has its rank set to NONE.
                if (gameLog.actionObj != null && gameLog.actionObj.targetP != null && gameLog.actionObj.targetP.isUp)
                {
                    gameLog.actionObj.targetP.rank = "NONE";
                }
            }
        }
        allowNextBack = true;
        gameObject.SetActive(value: true);
        lGamePlay.uiMe.StopCountDown();
        lGamePlay.uiEnemy.StopCountDown();
        lGamePlay.uiMe.ShowHideTimeTotal(isShow: false);
        lGamePlay.uiEnemy.ShowHideTimeTotal(isShow: false);
        SfsChessManager.Instance.recordType = "KYPHO";
        // Live play is halted for the replay: the move and reconnect waits stop, and the game is
        // marked as not running.
        SfsChessManager.Instance.StopWaitEventMove();
        SfsChessManager.Instance.StopWaitReconnect();
        GamePlayManager.isGameRuning = false;
        // The replay opens paused at the last entry without rebuilding the board.
        currentLog = gameLogs.Count - 1;
        PauseLog();
        VKAnalytics.TrackNoParam("record_view", "common");
    }

    /// <summary>
    /// Replaces the entries with a full log parsed from JSON, at most once per Init.
    /// </summary>
    public void UpdateGameLogs(string json)
    {
        if (!isUpdateGameLoged)
        {
            isUpdateGameLoged = true;
            // STAR and GOV entries carry their data under actionObj; renaming the key makes
            // LitJson fill actionStart and actionEnd instead of the move field.
            json = json.Replace("\"action\":\"STAR\",\"actionObj\"", "\"action\":\"STAR\",\"actionStart\"");
            json = json.Replace("\"action\":\"GOV\",\"actionObj\"", "\"action\":\"GOV\",\"actionEnd\"");
            DGameLog dGameLog = LitJson.JsonMapper.ToObject<DGameLog>(json);
            // A fetched log with fewer entries than the one held is ignored, and so is any log for
            // a CO_UP game when hidden-piece opening is off in settings.
            if (dGameLog.actions.Count < gameLogs.Count)
            {
                return;
            }
            if (gameType == GamePlayType.CO_UP && DatabaseManager._setting.openHiddenChessOff)
            {
                return;
            }
            gameLogs = dGameLog.actions;
            // When the view sits after the first entry and before the second-to-last, the pieces
            // captured up to it are rebuilt and split by side. Example: with 20 entries and
            // currentLog 5, entries 0 to 5 are scanned.
            if (gameType == GamePlayType.CO_UP && currentLog < gameLogs.Count - 2 && currentLog > 0)
            {
                List<SfsPiece> list = new List<SfsPiece>();
                List<SfsPiece> list2 = new List<SfsPiece>();
                for (int i = 0; i <= currentLog; i++)
                {
                    if (gameLogs[i].actionObj != null && gameLogs[i].actionObj.targetP != null)
                    {
                        if (gameLogs[i].actionObj.targetP.isRed)
                        {
                            list.Add(new SfsPiece(gameLogs[i].actionObj.targetP));
                        }
                        else
                        {
                            list2.Add(new SfsPiece(gameLogs[i].actionObj.targetP));
                        }
                    }
                }
                GamePlayManager.Instance.ShowHiddenBooty(list, list2);
            }
        }
    }

    /// <summary>
    /// Appends a live move and applies it to sfsGameDetail so that GoLastLog loads the current
    /// position: a taken piece goes to the booty and leaves the board, and the mover takes the new
    /// square, the logged rank and isUp false.
    /// </summary>
    public void AddLogMove(DGameLogItem log, SfsMove sfsMove)
    {
        if (sfsGameOverDetail != null)
        {
            return;
        }
        gameLogs.Add(log);
        sfsGameDetail.lastMove = sfsMove;
        SfsPiece piece = sfsGameDetail.boardDetails.GetPiece(sfsMove.fromCol, sfsMove.fromRow);
        SfsPiece piece2 = sfsGameDetail.boardDetails.GetPiece(sfsMove.toCol, sfsMove.toRow);
        if (piece2 != null)
        {
            sfsGameDetail.boardDetails.AddBooty(piece2);
            sfsGameDetail.boardDetails.RemovePiece(piece2);
        }
        piece.col = sfsMove.toCol;
        piece.row = sfsMove.toRow;
        piece.rank = log.actionObj.moveP.rank;
        piece.isUp = false;
        // A viewer on the previous last entry follows along. Example: with 10 entries and
        // currentLog 9, the add makes 11; 9 equals 11 minus 2, so NextLog shows the move.
        // Otherwise only the step buttons are refreshed.
        if (currentLog == gameLogs.Count - 2)
        {
            NextLog();
        }
        else
        {
            ShowNextBack(currentLog, gameLogs.Count);
        }
    }

    /// <summary>
    /// Appends the final entry only once; the detail kept here is used to reveal the hidden pieces
    /// when the result is shown.
    /// </summary>
    public void AddLogGameOver(DGameLogItem log, SfsGameDetail sfsGDetail)
    {
        if (sfsGameOverDetail != null)
        {
            return;
        }
        gameLogs.Add(log);
        sfsGameOverDetail = sfsGDetail;
        if (currentLog == gameLogs.Count - 2)
        {
            NextLog();
        }
        else
        {
            ShowNextBack(currentLog, gameLogs.Count);
        }
    }

    public void Close()
    {
        // Cancelling every tween on this object also drops a pending game-over display and a
        // pending step unlock.
        LeanTween.cancel(gameObject);
        ClearUI();
        StopAutoPlay();
        StopAllCoroutines();
        lGamePlay.uiMe.ShowHideTimeTotal(isShow: true);
        lGamePlay.uiEnemy.ShowHideTimeTotal(isShow: true);
        gameObject.SetActive(value: false);
    }

    public void ReloadPlayerUI()
    {
        // Player panels come from the start entry: the player whose userid matches viewerId is me,
        // and the first other player is the enemy.
        DGameLogStart actionStart = gameLogs[0].actionStart;
        DGameLogPlayer myData = actionStart.startPlayer.FirstOrDefault((DGameLogPlayer a) => a.userid.Equals(viewerId));
        DGameLogPlayer enemyData = actionStart.startPlayer.FirstOrDefault((DGameLogPlayer a) => !a.userid.Equals(viewerId));
        GamePlayer me = new GamePlayer(myData);
        GamePlayer enemy = new GamePlayer(enemyData);
        lGamePlay.uiMe.InitPlayer(me);
        lGamePlay.uiEnemy.InitPlayer(enemy);
        lGamePlay.uiMe.ClearGameOver();
        lGamePlay.uiEnemy.ClearGameOver();
        lGamePlay.goGameOver.SetActive(value: false);
    }

    private void PlayLog()
    {
        // Auto-play only starts before the last entry; IEAutoPlay steps before it checks the
        // index, so it needs at least one entry left.
        if (currentLog < gameLogs.Count - 1)
        {
            StartAutoPlay();
            ShowPlay();
            ShowNextBack(currentLog, gameLogs.Count);
        }
    }

    private void PauseLog()
    {
        StopAutoPlay();
        ShowPause();
        ShowNextBack(currentLog, gameLogs.Count);
    }

    private void CancelGameOver()
    {
        if (gameOverTweenId >= 0)
        {
            LeanTween.cancel(gameOverTweenId);
            gameOverTweenId = -1;
        }
    }

    /// <summary>
    /// Rebuilds the start position from scratch, oriented to the viewer's side, and cancels any
    /// pending game-over display first.
    /// </summary>
    private void GoFirstLog()
    {
        CancelGameOver();
        currentLog = 0;
        DGameLogPlayer dGameLogPlayer = gameLogs[0].actionStart.startPlayer.FirstOrDefault((DGameLogPlayer a) => a.userid.Equals(viewerId));
        ChessPlayer chessPlayer = (dGameLogPlayer.isRedSide ? ChessPlayer.RED : ChessPlayer.BLACK);
        GamePlayManager.Instance.ClearBattle();
        GamePlayManager.Instance.InitBattle(gameType, chessPlayer);
        GamePlayManager.Instance.StartBattle();
        GamePlayManager.isGameRuning = false;
        StopAutoPlay();
        ReloadPlayerUI();
        ShowPause();
        ShowNextBack(currentLog, gameLogs.Count);
    }

    private void GoLastLog()
    {
        StopAutoPlay();
        DGameLogPlayer dGameLogPlayer = gameLogs[0].actionStart.startPlayer.FirstOrDefault((DGameLogPlayer a) => a.userid.Equals(viewerId));
        ChessPlayer chessPlayer = (dGameLogPlayer.isRedSide ? ChessPlayer.RED : ChessPlayer.BLACK);
        GamePlayManager.Instance.ClearBattle();
        GamePlayManager.Instance.InitBattle(gameType, chessPlayer);
        // The last position comes from the board snapshot rather than from replaying every move.
        GamePlayManager.Instance.ConfigBoardLoad(sfsGameDetail, dGameLogPlayer.userid);
        GamePlayManager.isGameRuning = false;
        currentLog = gameLogs.Count - 1;
        DGameLogItem dGameLogItem = gameLogs[currentLog];
        if (dGameLogItem.actionEnd != null)
        {
            LoadGameOver(dGameLogItem);
        }
        ShowPause();
        ShowNextBack(currentLog, gameLogs.Count);
    }

    /// <summary>
    /// Advances one entry: a move entry is played on the board, and a result entry shows the game
    /// over.
    /// </summary>
    private void NextLog()
    {
        currentLog++;
        DGameLogItem dGameLogItem = gameLogs[currentLog];
        if (dGameLogItem.actionObj != null)
        {
            SfsPiece pieceEachMove = null;
            if (gameType == GamePlayType.CO_UP)
            {
                // For CO_UP moves, a copy of the logged moving piece is passed to MoveChess.
                pieceEachMove = new SfsPiece(dGameLogItem.actionObj.moveP);
            }
            // Logged squares are in server coordinates and are mapped to the client board before
            // the lookup.
            Vector2Int from = GamePlayManager.Instance.MappingPositionWithClient(dGameLogItem.actionObj.moveP.col, dGameLogItem.actionObj.moveP.row);
            Vector2Int to = GamePlayManager.Instance.MappingPositionWithClient(dGameLogItem.actionObj.toC, dGameLogItem.actionObj.toR);
            TableItem itemFrom = GamePlayManager.Instance.GetTableItem(from.x, from.y);
            TableItem itemTo = GamePlayManager.Instance.GetTableItem(to.x, to.y);
            if (dGameLogItem.actionObj.targetP != null)
            {
                SfsPiece sfsBooty = new SfsPiece(dGameLogItem.actionObj.targetP);
                GamePlayManager.Instance.SetSfsBooty(sfsBooty);
            }
            else if (itemTo.HasChess())
            {
                SfsPiece sfsPiece = new SfsPiece(itemTo.chess, GamePlayManager.Instance.MappingPositionWithServer(itemTo));
                GamePlayManager.Instance.SetSfsBooty(sfsPiece);
                dGameLogItem.actionObj.targetP = new DGameLogChess(sfsPiece);
            }
            // The isUp flag of the piece on the board is copied into the entry's moving piece.
            if (itemFrom.HasChess() && itemFrom.chess.isUp)
            {
                dGameLogItem.actionObj.moveP.isUp = true;
            }
            GamePlayManager.Instance.MoveChess(dGameLogItem.actionObj.moveP.col, dGameLogItem.actionObj.moveP.row, dGameLogItem.actionObj.toC, dGameLogItem.actionObj.toR, pieceEachMove, null, dGameLogItem.guserid.Equals(viewerId), dGameLogItem.actionObj.isCheck);
        }
        else if (dGameLogItem.actionEnd != null)
        {
            LoadGameOver(dGameLogItem);
        }
        // Reaching the last entry brings back the Play button; PlayLog does nothing from there.
        if (currentLog == gameLogs.Count - 1)
        {
            ShowPause();
        }
        ShowNextBack(currentLog, gameLogs.Count);
    }

    /// <summary>
    /// Steps one entry back. On a result entry it first cancels or hides the game over, restores
    /// the player panels and, in CO_UP, covers the revealed pieces again. Landing on the start
    /// entry then rebuilds from scratch; otherwise ReplayBack undoes the move using the entry
    /// before it.
    /// </summary>
    private void BackLog()
    {
        DGameLogItem dGameLogItem = gameLogs[currentLog];
        if (dGameLogItem.actionEnd != null)
        {
            CancelGameOver();
            currentLog--;
            ReloadPlayerUI();
            GamePlayManager.Instance.stateAnimator.OnAnimationDone();
            if (gameType == GamePlayType.CO_UP && sfsGameOverDetail != null && !DatabaseManager._setting.openHiddenChessOff)
            {
                GamePlayManager.Instance.CloseHiddenChess(sfsGameOverDetail);
            }
        }
        dGameLogItem = gameLogs[currentLog];
        if (dGameLogItem.actionStart != null)
        {
            GoFirstLog();
            return;
        }
        currentLog--;
        DGameLogItem previousLog = gameLogs[currentLog];
        GamePlayManager.Instance.ReplayBack(dGameLogItem, previousLog, previousLog.guserid.Equals(viewerId));
        ShowNextBack(currentLog, gameLogs.Count);
    }

    /// <summary>
    /// Shows a result entry: winType decides the delay and the draw flag, and the display runs in a
    /// delayed call whose id is kept for CancelGameOver.
    /// </summary>
    private void LoadGameOver(DGameLogItem log)
    {
        bool isWin = log.actionEnd.winner.Equals(viewerId);
        bool isDraw = false;
        DGameLogPlayer myData = log.actionEnd.endPlayer.FirstOrDefault((DGameLogPlayer a) => a.userid.Equals(viewerId));
        DGameLogPlayer enemyData = log.actionEnd.endPlayer.FirstOrDefault((DGameLogPlayer a) => !a.userid.Equals(viewerId));
        lGamePlay.uiMe.StopCountDown();
        lGamePlay.uiEnemy.StopCountDown();
        float delay = 0f;
        string strDesc = ThisGameManager.GetGameOverReason(log.actionEnd.winType, isWin);
        switch (log.actionEnd.winType)
        {
            case "NORMAL_WIN":
                // A normal win waits 2 seconds before the result appears; every other type uses a
                // zero delay.
                delay = 2f;
                break;
            case "NORMAL_DRAW":
            case "DRAW_CONFIRM":
            case "DRAW_PLAYER_OUT":
                isDraw = true;
                break;
            // On a timeout the loser's clock is shown as empty: the enemy's when the viewer won,
            // otherwise the viewer's.
            case "GAME_TIME_OVER":
                if (isWin)
                {
                    lGamePlay.uiEnemy.FakeGameTimeNone();
                }
                else
                {
                    lGamePlay.uiMe.FakeGameTimeNone();
                }
                break;
        }
        GamePlayManager.isGameRuning = false;
        gameOverTweenId = LeanTween.delayedCall(gameObject, delay, (System.Action)delegate
        {
            // The delayed call can run after the board manager is gone, so it checks for it first.
            if (GamePlayManager.Instance != null)
            {
                GamePlayManager.Instance.GameOver(isWin, isDraw);
                lGamePlay.ShowGameOverRecord(myData, enemyData, strDesc);
                if (gameType == GamePlayType.CO_UP && sfsGameOverDetail != null && !DatabaseManager._setting.openHiddenChessOff)
                {
                    GamePlayManager.Instance.OpenHiddenChess(sfsGameOverDetail, false);
                }
            }
        }).uniqueId;
    }

    private void StartAutoPlay()
    {
        StopAutoPlay();
        ieAutoPlay = IEAutoPlay();
        StartCoroutine(ieAutoPlay);
    }

    private void StopAutoPlay()
    {
        if (ieAutoPlay != null)
        {
            StopCoroutine(ieAutoPlay);
            ieAutoPlay = null;
        }
    }

    /// <summary>
    /// Steps one entry every timeAutoPlay seconds until the last entry is shown; while isPauseAuto
    /// is set, it waits before stepping.
    /// </summary>
    private IEnumerator IEAutoPlay()
    {
        do
        {
            yield return new WaitForSeconds(timeAutoPlay);
            if (isPauseAuto)
            {
                yield return new WaitUntil(() => !isPauseAuto);
            }
            NextLog();
        }
        while (currentLog != gameLogs.Count - 1);
    }

    /// <summary>
    /// Switches the replay to the other player's view at the current entry. isPauseAuto holds
    /// auto-play until the board is rebuilt, and FinishLastMove plus one frame let the move in
    /// progress finish first.
    /// </summary>
    public void ChangeViewerSide()
    {
        isPauseAuto = true;
        StartCoroutine(IEChangeViewSide());
    }

    private IEnumerator IEChangeViewSide()
    {
        GamePlayManager.Instance.FinishLastMove();
        yield return new WaitForEndOfFrame();
        DGameLogStart actionStart = gameLogs[0].actionStart;
        DGameLogPlayer newViewer = actionStart.startPlayer.FirstOrDefault((DGameLogPlayer a) => !a.userid.Equals(viewerId));
        DGameLogPlayer oldViewer = actionStart.startPlayer.FirstOrDefault((DGameLogPlayer a) => a.userid.Equals(viewerId));
        ChessPlayer chessPlayer = (newViewer.isRedSide ? ChessPlayer.RED : ChessPlayer.BLACK);
        viewerId = newViewer.userid;
        GamePlayer me = new GamePlayer(newViewer);
        GamePlayer enemy = new GamePlayer(oldViewer);
        lGamePlay.uiMe.InitPlayer(me);
        lGamePlay.uiEnemy.InitPlayer(enemy);
        lGamePlay.uiMe.ShowHideTimeTotal(isShow: false);
        lGamePlay.uiEnemy.ShowHideTimeTotal(isShow: false);
        // The board is reloaded from the game detail for the new viewer rather than by replaying
        // moves.
        SfsGameDetail sfsGameDetail = GamePlayManager.Instance.GetSfsGameDetail(me.uid);
        GamePlayManager.Instance.ClearBattle();
        GamePlayManager.Instance.InitBattle(gameType, chessPlayer);
        GamePlayManager.Instance.ConfigBoardLoad(sfsGameDetail, me.uid);
        DGameLogItem dGameLogItem = gameLogs[currentLog];
        if (dGameLogItem.actionEnd != null)
        {
            LoadGameOver(dGameLogItem);
        }
        isPauseAuto = false;
    }
}
