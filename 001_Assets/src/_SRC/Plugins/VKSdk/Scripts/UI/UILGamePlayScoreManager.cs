/*
 * Drives the score-evaluation review of a game log. `Init` builds a FEN move string from the logs
 * and one dot per move log. `Show` stops live play and shows the latest position. Selecting a dot
 * or a score load rebuilds the board and draws the best-move arrow. A status badge rates the
 * played move. `AddLogMove` and `AddLogGameOver` extend the same state during play. The view
 * advances only if the viewer was already on the newest log. Dot FENs are computed lazily from the
 * accumulated move string. `EvalScoreClear` nulls the lists, so `Init` must run again before
 * further use.
 */
using UnityEngine;
using VKSdk;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using TMPro;
using System;
using UnityEngine.UI;

public class UILGamePlayScoreManager : MonoBehaviour {
  public LGamePlay lGamePlay;
  [Header("EVAL SCORE")]
  [Space(40)]
  public UILGamePlayScore _score;
  [Space(10)]
  public VKObjectPoolManager chessArrowPool;
  public TMP_Text txtScoreStatus;
  public Image imgScoreStatus;
  public Color[] cScoreStatus;
  public GameObject goScoreStatus;
  public GameObject goScoreBest;

  /// <summary>
  /// `currentLog` indexes `gameLogs`; log 0 carries the start data, so dot i corresponds to log
  /// i+1.
  /// </summary>
  string viewerId;
  string fen;
  int currentLog;
  List<DAIEvalScoreDot> evalScoreDots;
  List<DGameLogItem> gameLogs;
  public bool isEvalScored;
  public DGameLogItem logGameOver;

  public void Init (List<DGameLogItem> gameLogs, string viewer) {
    this.logGameOver = null;
    this.gameLogs = gameLogs;
    this.viewerId = viewer;

    this.isEvalScored = true;

    this.evalScoreDots = new List<DAIEvalScoreDot>();
    this.fen = "rnbakabnr/9/1c5c1/p1p1p1p1p/9/9/P1P1P1P1P/1C5C1/9/RNBAKABNR w";
    // With only the start log, no " moves" suffix is added here; `AddLogMove` appends it later
    // when the first move arrives.
    if (gameLogs.Count > 1) {
      Debug.Log("gameLogs.Count > 1");
      this.fen += " moves";

      for (int i = 0; i < gameLogs.Count; i++) {
        DGameLogItem log = gameLogs[i];
        if (log.actionObj != null) {
          DGameLogMove move = log.actionObj;
          evalScoreDots.Add(new DAIEvalScoreDot(){isCheck = move.isCheck});

          // Each move is appended as a space-separated 4-character token, which the substring
          // arithmetic in `EvalScoreGetCurrentDot` relies on.
          fen = fen + " " + ThisGameManager.GetFENMove(move.moveP.col, move.moveP.row, move.toC, move.toR);
        }
      }
    }
    // The score view calls back with a selected dot index and when its evaluation has loaded.
    _score.AddCallback(
      new Action<int>(EvalScoreSelectDot)
      , new Action(() => {
        EvalScoreLoadSuccess();
      })
    );
  }

  #region function
  public void Show() {
    _score.ShowScore();
    _score.InputFen(fen);

    lGamePlay.ShowUIEvalScore();
    lGamePlay.uiMe.StopCountDown();
    lGamePlay.uiEnemy.StopCountDown();
    lGamePlay.uiMe.ShowHideTimeTotal(false);
    lGamePlay.uiEnemy.ShowHideTimeTotal(false);

    // Switches the session to record mode and stops move and reconnect waiting, so live events
    // don't overwrite the reviewed board.
    SfsChessManager.Instance.recordType = "EVALSCORE";
    SfsChessManager.Instance.StopWaitEventMove();
    SfsChessManager.Instance.StopWaitReconnect();
    GamePlayManager.isGameRuning = false;

    
    // Starts on the newest log, so the last position is shown first.
    currentLog = gameLogs.Count - 1;
    EvalScoreLoadSuccess();

    VKAnalytics.TrackNoParam("evalscore_view", "common");
  }

  public void EvalScoreClear () {
    _score.Clear();

    // Leaves the manager unusable until `Init` runs again, since the lists become null.
    this.fen = "";
    this.viewerId = "";

    this.logGameOver = null;
    this.gameLogs = null;
    this.evalScoreDots = null;
    this.isEvalScored = false;
  }

  public void Close () {
    EvalScoreClearBestArrow();
    if (_score.IsActive()) {
      lGamePlay.uiMe.ShowHideTimeTotal(true);
      lGamePlay.uiEnemy.ShowHideTimeTotal(true);
      _score.HideScore();
      // Prepare must come before the close call; both run only when the score view was active.
      SfsChessManager.Instance.PrepareCloseRecordAndReopenRoom(viewerId);
      SfsChessManager.Instance.CloseRecordAndReopenRoom();
    }
  }

  public void ReloadPlayerUI() {
    DGameLogStart logStart = gameLogs[0].actionStart;
    // The viewer's player and the other player are chosen by user id from the start log.
    DGameLogPlayer myData = logStart.startPlayer.FirstOrDefault(a => a.userid.Equals(viewerId));
    DGameLogPlayer enemyData = logStart.startPlayer.FirstOrDefault(a => !a.userid.Equals(viewerId));

    bool isRedSide = myData.isRedSide;

    GamePlayer me = new GamePlayer(myData);
    GamePlayer enemy = new GamePlayer(enemyData);


    lGamePlay.uiMe.InitPlayer(me);
    lGamePlay.uiEnemy.InitPlayer(enemy);

    lGamePlay.uiMe.ClearGameOver();
    lGamePlay.uiEnemy.ClearGameOver();

    lGamePlay.uiMe.ShowHideTimeTotal(false);
    lGamePlay.uiEnemy.ShowHideTimeTotal(false);
    
    lGamePlay.goGameOver.SetActive(false);
  }
  #endregion

  #region score view
  public void EvalScoreLoadSuccess () {
    if (_score.IsActive()) {
      // Log 0 is the starting position with no move to evaluate. An unloaded score view has no
      // best move yet, so only the markers are cleared.
      if (currentLog == 0 || !_score.IsLoaded()) {
        EvalScoreClearBestArrow();
        return;
      }

      // Clamps past a trailing game-end log. With a start log, 10 moves and an end log,
      // `currentLog` 11 gives min(10, 9) = 9.
      int dotIndex = Mathf.Min(currentLog - 1, evalScoreDots.Count - 1);
      _score.SetDot(dotIndex);

      DAIEvalScoreDot moveEval = EvalScoreGetCurrentDot(dotIndex);
      GamePlayManager.Instance.EvalScoreLoadBoard(moveEval.fen, moveEval.booty, moveEval.lastMove, moveEval.isCheck);
      EvalScoreShowBestArrow(moveEval.lastMove);
    }
  }

  public void EvalScoreSelectDot (int index) {
    // Leaving the end log while the game-over overlay may be shown requires restoring the player
    // panels first.
    if (logGameOver != null && gameLogs[currentLog].actionEnd != null) {
      ReloadPlayerUI();
    
      // hidding gameover view in case it is on screen
      GamePlayManager.Instance.stateAnimator.OnAnimationDone();
    }

    // Converts the dot index back to its log position (dot 0 is log 1).
    currentLog = index + 1;
    DAIEvalScoreDot moveEval = EvalScoreGetCurrentDot(index);
    GamePlayManager.Instance.EvalScoreLoadBoard(moveEval.fen, moveEval.booty, moveEval.lastMove, moveEval.isCheck);
    EvalScoreShowBestArrow(moveEval.lastMove);
  }

  void EvalScoreShowBestArrow(string lastMove) {
    EvalScoreClearBestArrow();

    string bestMove = _score.GetBestMove();
    // Only the first space-separated token of the engine output is used as the move.
    bestMove = bestMove.Split(' ')[0];
    if (!string.IsNullOrEmpty(bestMove)) {
      TableItem[] listTable = GamePlayManager.Instance.GetMoveTableFromSfsMove(new SfsMove(bestMove));
      // The arrow is drawn only when both squares of the move resolve on the board.
      if (listTable.Length == 2 && listTable[0] != null && listTable[1] != null) {
        ChessLessonArrow tableArrow = chessArrowPool.BorrowObject<ChessLessonArrow>();
        // A displacement of 1 by 2 or 2 by 1 squares sets the L-shaped flag passed to the arrow.
        int x = Mathf.Abs(listTable[1].x - listTable[0].x);
        int y = Mathf.Abs(listTable[1].y - listTable[0].y);
        tableArrow.LoadArrow(listTable[0].x, listTable[0].y, listTable[1].x, listTable[1].y
          , (x == 1 && y == 2) || (x == 2 && y == 1)
          , -9
          , false
          , aAction: ChessArrowAction.EVALSCORE);
      }

      TableItem itemLastMove = GamePlayManager.Instance.chessLastMove.itemNow;
      // A played move equal to the best move gets the best badge; any other move gets a rated
      // status badge.
      if (bestMove.Equals(lastMove)) {
        goScoreBest.SetActive(true);
        goScoreBest.transform.localPosition = itemLastMove.transform.localPosition + new Vector3(34, 34);
      } else {
        goScoreStatus.SetActive(true);
        goScoreStatus.transform.localPosition = itemLastMove.transform.localPosition + new Vector3(34, 34);

        double score = _score.GetCurrentScore();
        Color statusColor = cScoreStatus[0];
        string status = "GOOD";
        // Through log 21 the thresholds are tighter. For example, score 2.2 rates EXCELLENT at log
        // 10 but only GOOD at log 30.
        if (currentLog <= 21) {
          if (score > 3) {
            statusColor = cScoreStatus[0];
            status = "DIFFERENCE";
          }
          else if (score > 2) {
            statusColor = cScoreStatus[1];
            status = "EXCELLENT";
          }
          else if (score > 0.05d) {
            statusColor = cScoreStatus[2];
            status = "GOOD";
          }
          else if (score > -0.2d) {
            statusColor = cScoreStatus[3];
            status = "NORMAL";
          }
          else if (score <= -0.2d) {
            statusColor = cScoreStatus[4];
            status = "WRONG";
          }
        }
        else {
          if (score > 4) {
            statusColor = cScoreStatus[0];
            status = "DIFFERENCE";
          }
          else if (score > 2.5) {
            statusColor = cScoreStatus[1];
            status = "EXCELLENT";
          }
          else if (score > 0.5d) {
            statusColor = cScoreStatus[2];
            status = "GOOD";
          }
          else if (score > -0.5d) {
            statusColor = cScoreStatus[3];
            status = "NORMAL";
          }
          else if (score <= -0.5d) {
            statusColor = cScoreStatus[4];
            status = "WRONG";
          }
        }

        imgScoreStatus.color = statusColor;
        // The status word doubles as the translation key suffix.
        txtScoreStatus.text = VKLanguage.GetI2LanguageTranslation("0_EvalScore/" + status);
      }
    }
  }

  void EvalScoreClearBestArrow() {
    // Returns every pooled arrow and hides both badges; callers run this before drawing a new
    // arrow.
    chessArrowPool.GiveBackAll();
    goScoreBest.SetActive(false);
    goScoreStatus.SetActive(false);
  }

  DAIEvalScoreDot EvalScoreGetCurrentDot (int index) {
    // A negative index yields the fixed starting position with no last move; `AddLogMove` relies
    // on this for the first move.
    if (index < 0) {
      return new DAIEvalScoreDot(){
        fen = "rnbakabnr/9/1c5c1/p1p1p1p1p/9/9/P1P1P1P1P/1C5C1/9/RNBAKABNR w"
        ,lastMove = ""
      };
    } else {
      // The FEN is computed once per dot and cached in the dot.
      if (string.IsNullOrEmpty(evalScoreDots[index].fen)) {
        string[] arrFen = fen.Split(new string[]{" moves "}, StringSplitOptions.None);
        int logTo = index + 1;
        // Each move takes 4 characters plus one separating space. For index 2 this is 3*4+2 = 14
        // characters, exactly three moves.
        string fenMove = arrFen[1].Substring(0, logTo * 4 + (index));
      
        string[] fenConvert = ThisGameManager.ConvertFENMovesToFEN(arrFen[0] + " moves " + fenMove);
        evalScoreDots[index].fen = fenConvert[0];
        evalScoreDots[index].booty = fenConvert[1];
        // The last 4 characters are the move that reached this position.
        evalScoreDots[index].lastMove = fenMove.Substring(fenMove.Length - 4, 4);
      }

      return evalScoreDots[index];
    }
  }
  #endregion
  #region listen log insert
  public void AddLogMove(DGameLogItem log, SfsMove sfsMove) {
    // Logs arriving after game over are ignored.
    if (logGameOver != null) {
      return;
    }

    gameLogs.Add(log);
  
    bool isCheck = false;
    if (log.actionObj != null) {
      evalScoreDots.Add(new DAIEvalScoreDot(){isCheck = log.actionObj.isCheck});

      isCheck = log.actionObj.isCheck;

      // Needed because `Init` omits " moves" when it had only the start log.
      if (!fen.Contains(" moves")) {
        fen += " moves";
      }
      fen = fen + " " + ThisGameManager.GetFENMove(log.actionObj.moveP.col, log.actionObj.moveP.row, log.actionObj.toC, log.actionObj.toR);
    }

    int curILog = gameLogs.Count;
    // After the add, `curILog` - 2 is the new move's dot, and the dot before it gives the prior
    // position. With a start log and 3 moves, these are dots 1 and 2. On the first move the prior
    // index is -1, the starting position.
    DAIEvalScoreDot moveEval = EvalScoreGetCurrentDot(curILog - 3);
    DAIEvalScoreDot nextMove = EvalScoreGetCurrentDot(curILog - 2);
    _score.AddMove(moveEval.fen + " moves " + nextMove.lastMove, nextMove.lastMove, isCheck);

    // Advances the view only if it was on the previous newest log; otherwise the user's selected
    // position stays.
    if (currentLog == curILog - 2) {
      currentLog++;
    }
  }

  public void AddLogGameOver(DGameLogItem log, SfsGameDetail sfsGDetail) {
    if (logGameOver != null) {
      return;
    }

    gameLogs.Add(log);

    this.logGameOver = log;

    // Shows the end screen only if the viewer was on the last log before the end arrived.
    if (currentLog == gameLogs.Count - 2) {
      currentLog++;
      LoadGameOver(log);
    }
  }
  #endregion

  public void ChangeViewerSide () {
    StartCoroutine(IEChangeViewSide());
  }
  /// <summary>
  /// Finishes the running move animation and waits a frame before rebuilding the board.
  /// </summary>
  IEnumerator IEChangeViewSide () {
    GamePlayManager.Instance.FinishLastMove();
    yield return new WaitForEndOfFrame();

    DGameLogStart logStart = gameLogs[0].actionStart;
    // The roles are swapped relative to `ReloadPlayerUI`: the other player becomes "me", and
    // `viewerId` follows.
    DGameLogPlayer myData = logStart.startPlayer.FirstOrDefault(a => !a.userid.Equals(viewerId));
    DGameLogPlayer enemyData = logStart.startPlayer.FirstOrDefault(a => a.userid.Equals(viewerId));

    bool isRedSide = myData.isRedSide;
    ChessPlayer playerSide = isRedSide ? ChessPlayer.RED : ChessPlayer.BLACK;

    viewerId = myData.userid;

    GamePlayer me = new GamePlayer(myData);
    GamePlayer enemy = new GamePlayer(enemyData);

    lGamePlay.uiMe.InitPlayer(me);
    lGamePlay.uiEnemy.InitPlayer(enemy);

    lGamePlay.uiMe.ShowHideTimeTotal(false);
    lGamePlay.uiEnemy.ShowHideTimeTotal(false);

    SfsGameDetail sfsGDetail = GamePlayManager.Instance.GetSfsGameDetail(me.uid);
    GamePlayManager.Instance.ClearBattle();
    GamePlayManager.Instance.InitBattle(GamePlayType.CO_NGUA, playerSide);
    GamePlayManager.Instance.ConfigBoardLoad(sfsGDetail, me.uid);
      
      
    // The game-over screen is reshown when the current log is the end log, since the battle was
    // rebuilt.
    DGameLogItem log = gameLogs[currentLog];
    if (log.actionEnd != null) {
      LoadGameOver(log);
    }

    EvalScoreLoadSuccess();
  }

  void LoadGameOver(DGameLogItem log) {
    // Win and draw are judged from the viewer's side, so the result flips after a side change.
    bool isWin = log.actionEnd.winner.Equals(viewerId);
    bool isDraw = false;
    DGameLogPlayer myData = log.actionEnd.endPlayer.FirstOrDefault(a => a.userid.Equals(viewerId));
    DGameLogPlayer enemyData = log.actionEnd.endPlayer.FirstOrDefault(a => !a.userid.Equals(viewerId));

    lGamePlay.uiMe.StopCountDown();
    lGamePlay.uiEnemy.StopCountDown();
    float delayTime = 0;
  //reason
    string strDesc = ThisGameManager.GetGameOverReason(log.actionEnd.winType, isWin);
    // A normal win waits 2 seconds before the result. Draw types set the draw flag. On timeout,
    // the losing side's clock is shown as empty.
    switch (log.actionEnd.winType) {
      case "NORMAL_WIN": {
        delayTime = 2f;
      } break;
      case "NORMAL_DRAW":
      case "DRAW_CONFIRM":
      case "DRAW_PLAYER_OUT": {
        isDraw = true;
      } break;
      case "GAME_TIME_OVER": {
        if (isWin) lGamePlay.uiEnemy.FakeGameTimeNone();
        else lGamePlay.uiMe.FakeGameTimeNone();
      } break;
    }
    GamePlayManager.isGameRuning = false;
    LeanTween.delayedCall(delayTime, () => {
      // The delayed call may fire after the game manager is gone, so it checks for null first.
      if (GamePlayManager.Instance != null) {
        GamePlayManager.Instance.GameOver(isWin, isDraw);
        lGamePlay.ShowGameOverRecord(myData, enemyData, strDesc);
      }
    });
  }
}
