using LitJson;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

// The puzzle screen: opened with _puzzleId and _isDaily, it loads that puzzle from the web API, lets the player
// play it on the board (GamePuzzleManager) and sends the solution when it is solved.
public class LGamePuzzle : VKLayer
{
    public static string _puzzleId;
    public static bool _isDaily;

    [Space(20)]
    [Header("===========================================================")]
    public Text txtTitle;
    public GameObject goWin;
    public GameObject goLose;
    public VKObjectPoolManager chessArrowPool;

    [HideInInspector] public DPuzzleItem puzzle;
    private GamePuzzleManager puzzleManager;

    public override void ShowLayer()
    {
        base.ShowLayer();
        MenuBarController.Instance.DisableClick();
        ThisGameManager.PlayMusicBattle();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        if (puzzleManager == null) puzzleManager = gameObject.AddComponent<GamePuzzleManager>();
        ClearUI();
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetCoTheDetail(_puzzleId, _isDaily);
    }

    public override void HideLayer()
    {
        base.HideLayer();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        LeanTween.cancel(puzzleManager.gameObject);
        GamePlayManager.isGameRuning = false;
        ThisGameManager.PlayMusicBackground();
    }

    public override void OnLayerOpenDone()
    {
        base.OnLayerOpenDone();
        MenuBarController.Instance.HideMenu();
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "cotheDetail":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    puzzle = JsonMapper.ToObject<DPuzzleDetail>(data).data;
                    _puzzleId = puzzle.id;
                    txtTitle.text = puzzle.title;
                    puzzleManager.LoadPuzzle(this, puzzle.fen);
                }
                break;
            case "userGiaiThe":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK && _isDaily && LPuzzleLobby._puzzleDaily != null)
                {
                    LPuzzleLobby._puzzleDaily.AddDoneDaily();
                }
                break;
        }
    }

    public void ShowResult(bool isWin, int numberMoves, int timePlay, string fenPlayed)
    {
        goWin.SetActive(isWin);
        goLose.SetActive(!isWin);
        if (isWin)
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendUserGiaiThe(_puzzleId, numberMoves.ToString(), timePlay.ToString(), fenPlayed, _isDaily);
        }
    }

    public void ClearUI()
    {
        goWin.SetActive(false);
        goLose.SetActive(false);
        HideHint();
    }

    public void HideHint()
    {
        chessArrowPool.GiveBackAll();
    }

    public void ButtonHintClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        string hint = puzzleManager.GetHintMove();
        if (hint == null) return;
        HideHint();
        TableItem[] items = GamePlayManager.Instance.GetMoveTableFromSfsMove(new SfsMove(hint));
        int x = Mathf.Abs(items[1].x - items[0].x), y = Mathf.Abs(items[1].y - items[0].y);
        chessArrowPool.BorrowObject<ChessLessonArrow>().LoadArrow(items[0].x, items[0].y, items[1].x, items[1].y,
            (x == 1 && y == 2) || (x == 2 && y == 1), -9, true, ChessArrowAction.PUZZLE);
    }

    public void ButtonRetryClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        ClearUI();
        puzzleManager.LoadPuzzle(this, puzzle.fen);
    }

    public void ButtonExitClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }
}
