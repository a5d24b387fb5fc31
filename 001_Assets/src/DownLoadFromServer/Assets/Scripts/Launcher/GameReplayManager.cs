using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VKSdk.UI;

// The replay of a finished game on LGameReplay: jsonData (the game's log, a DGameLog) is read when the screen
// opens, then its moves are played forward and back on the board, by hand or one each timeAutoPlay seconds.
public class GameReplayManager : MonoBehaviour
{
    public static string jsonData;
    public static GameReplayManager Instance;

    public string vanId;
    public DGameLog dGameLog;
    public float timeAutoPlay = 1.5f;

    private LGameReplay layer;
    private List<DGameLogItem> gameLogs;
    private GamePlayType gameType;
    private string viewerId;
    private int currentLog;
    private IEnumerator ieAutoPlay;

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
        layer = VKLayerController.Instance.GetLayer<LGameReplay>();
        string json = jsonData.Replace("\"action\":\"STAR\",\"actionObj\"", "\"action\":\"STAR\",\"actionStart\"")
                              .Replace("\"action\":\"GOV\",\"actionObj\"", "\"action\":\"GOV\",\"actionEnd\"");
        dGameLog = LitJson.JsonMapper.ToObject<DGameLog>(json);
        vanId = dGameLog.vanid;
        gameLogs = dGameLog.actions;
        gameType = dGameLog.isCoUp ? GamePlayType.CO_UP : GamePlayType.CO_NGUA;
        List<DGameLogPlayer> players = gameLogs[0].actionStart.startPlayer;
        DGameLogPlayer me = players.FirstOrDefault(a => a.userid.Equals(DatabaseManager._user.userid));
        viewerId = (me ?? players[0]).userid;
        layer.LoadRoomBet(dGameLog.bet);
        layer.EnableAnimScore(HasMoves());
        GamePlayManager.Instance.LoadChessResource(DatabaseManager.Instance.GetBoardUsing());
        GoFirstLog();
    }

    // The replay lives while its screen is open.
    void Update()
    {
        if (!VKLayerController.Instance.IsLayerExisted("LGameReplay")) Destroy(gameObject);
    }

    public bool HasMoves()
    {
        return gameLogs.Any(a => a.actionObj != null);
    }

    private DGameLogPlayer GetPlayer(bool isViewer)
    {
        return gameLogs[0].actionStart.startPlayer.FirstOrDefault(a => a.userid.Equals(viewerId) == isViewer);
    }

    private void ReloadPlayerUI()
    {
        layer.uiMe.InitPlayer(new GamePlayer(GetPlayer(true)));
        layer.uiEnemy.InitPlayer(new GamePlayer(GetPlayer(false)));
        layer.ClearUI();
        layer.HideGameOver();
    }

    public void PlayLog()
    {
        if (currentLog >= gameLogs.Count - 1) return;
        PauseLog();
        ieAutoPlay = IEAutoPlay();
        StartCoroutine(ieAutoPlay);
        layer.ShowPlay();
        layer.ShowNextBack(currentLog, gameLogs.Count);
    }

    public void PauseLog()
    {
        if (ieAutoPlay != null)
        {
            StopCoroutine(ieAutoPlay);
            ieAutoPlay = null;
        }
        layer.ShowPause();
        layer.ShowNextBack(currentLog, gameLogs.Count);
    }

    private IEnumerator IEAutoPlay()
    {
        while (currentLog < gameLogs.Count - 1)
        {
            yield return new WaitForSeconds(timeAutoPlay);
            NextLog();
        }
        ieAutoPlay = null;
    }

    public void GoFirstLog()
    {
        PauseLog();
        currentLog = 0;
        GamePlayManager.Instance.ClearBattle();
        GamePlayManager.Instance.InitBattle(gameType, GetPlayer(true).isRedSide ? ChessPlayer.RED : ChessPlayer.BLACK);
        GamePlayManager.Instance.StartBattle();
        GamePlayManager.isGameRuning = false;
        ReloadPlayerUI();
        layer.ShowPause();
        layer.ShowNextBack(currentLog, gameLogs.Count);
    }

    public void NextLog()
    {
        if (currentLog >= gameLogs.Count - 1) return;
        DGameLogItem log = gameLogs[++currentLog];
        if (log.actionObj != null)
        {
            DGameLogMove move = log.actionObj;
            if (move.targetP != null) GamePlayManager.Instance.SetSfsBooty(new SfsPiece(move.targetP));
            GamePlayManager.Instance.MoveChess(move.moveP.col, move.moveP.row, move.toC, move.toR,
                gameType == GamePlayType.CO_UP ? new SfsPiece(move.moveP) : null, null, log.guserid.Equals(viewerId), move.isCheck);
        }
        else if (log.actionEnd != null)
        {
            LoadGameOver(log);
        }
        if (currentLog == gameLogs.Count - 1) PauseLog();
        layer.ShowNextBack(currentLog, gameLogs.Count);
    }

    public void BackLog()
    {
        if (currentLog <= 0) return;
        DGameLogItem log = gameLogs[currentLog];
        if (log.actionEnd != null)
        {
            currentLog--;
            GamePlayManager.Instance.stateAnimator.OnAnimationDone();
            ReloadPlayerUI();
            log = gameLogs[currentLog];
        }
        if (log.actionStart != null || currentLog <= 1)
        {
            GoFirstLog();
            return;
        }
        DGameLogItem logBack = gameLogs[--currentLog];
        GamePlayManager.Instance.ReplayBack(log, logBack, logBack.guserid.Equals(viewerId));
        layer.ShowNextBack(currentLog, gameLogs.Count);
    }

    // The board turns to the other player's side, at the same move.
    public void ChangeViewerSide()
    {
        PauseLog();
        int logTo = currentLog;
        viewerId = GetPlayer(false).userid;
        GoFirstLog();
        while (currentLog < logTo) NextLog();
        GamePlayManager.Instance.FinishLastMove();
    }

    public void ShowEvalScore()
    {
        PauseLog();
        layer.ShowUITimeLine();
    }

    private void LoadGameOver(DGameLogItem log)
    {
        bool isWin = log.actionEnd.winner.Equals(viewerId);
        string winType = log.actionEnd.winType;
        bool isDraw = winType == "NORMAL_DRAW" || winType == "DRAW_CONFIRM" || winType == "DRAW_PLAYER_OUT";
        DGameLogPlayer me = log.actionEnd.endPlayer.FirstOrDefault(a => a.userid.Equals(viewerId));
        DGameLogPlayer enemy = log.actionEnd.endPlayer.FirstOrDefault(a => !a.userid.Equals(viewerId));
        GamePlayManager.isGameRuning = false;
        GamePlayManager.Instance.GameOver(isWin, isDraw);
        layer.ShowGameOver(me, enemy, ThisGameManager.GetGameOverReason(winType, isWin));
    }
}
