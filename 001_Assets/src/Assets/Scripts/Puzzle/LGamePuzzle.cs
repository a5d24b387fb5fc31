using LitJson;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

// The puzzle screen: opened with _puzzleId and _isDaily, it loads that puzzle from the web API, lets the player
// play it on the board (GamePuzzleManager) and sends the solution when it is solved. Hints and undos are the day's
// free ones first, then the bag's (cotheUseItem) or an ad's (cotheAdsBonus); a solved daily puzzle leads to the next.
public class LGamePuzzle : VKLayer
{
    public static string _puzzleId;
    public static bool _isDaily;

    [Space(20)]
    [Header("===========================================================")]
    public Text txtTitle;
    public GameObject goWin;
    public GameObject goLose;
    public GameObject goNext;
    public VKObjectPoolManager chessArrowPool;

    [HideInInspector] public DPuzzleItem puzzle;
    private GamePuzzleManager puzzleManager;
    private string itemUsing;

    public override void ShowLayer()
    {
        base.ShowLayer();
        MenuBarController.Instance.DisableClick();
        ThisGameManager.PlayMusicBattle();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKAdsManager.Instance.AddListener(OnAdsResponse);
        if (puzzleManager == null) puzzleManager = gameObject.AddComponent<GamePuzzleManager>();
        LoadPuzzle();
    }

    private void LoadPuzzle()
    {
        ClearUI();
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetCoTheDetail(_puzzleId, _isDaily);
    }

    public override void HideLayer()
    {
        base.HideLayer();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        VKAdsManager.Instance.RemoveListener(OnAdsResponse);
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
                    DPuzzleDetail detail = JsonMapper.ToObject<DPuzzleDetail>(data);
                    int energie;
                    if (int.TryParse(detail.current_item, out energie))
                    {
                        DatabaseManager.Instance.ReplateUserNunberItem(ProductType.PUZZLE, "energie", energie);
                    }
                    puzzle = detail.data;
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
                    goNext.SetActive(LPuzzleLobby._puzzleDaily.HasNext(_puzzleId));
                }
                break;
            case "cotheUseItem":
                if (itemUsing != null)
                {
                    VKLayerController.Instance.HideLoading();
                    if (status == VKWebServiceStatus.OK)
                    {
                        int currentNumber = 0;
                        int.TryParse(JsonMapper.ToObject<DPuzzleUseItem>(data).current_item, out currentNumber);
                        DatabaseManager.Instance.ReplateUserNunberItem(ProductType.PUZZLE, itemUsing, currentNumber);
                        UseItemDone();
                    }
                    itemUsing = null;
                }
                break;
            case "cotheAdsBonus":
                if (itemUsing != null)
                {
                    VKLayerController.Instance.HideLoading();
                    if (status == VKWebServiceStatus.OK)
                    {
                        UseItemDone();
                    }
                    itemUsing = null;
                }
                break;
            case "cotheRankThe":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    LPuzzleRank lPuzzleRank = (LPuzzleRank)VKLayerController.Instance.ShowLayer("LPuzzleRank");
                    lPuzzleRank.Init(JsonMapper.ToObject<DPuzzleRankThe>(data));
                }
                break;
        }
    }

    public void OnAdsResponse(string code, bool isRewarded)
    {
        if (isRewarded && itemUsing != null && code == "puzzle" + itemUsing)
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendCoTheAdsBonus(_puzzleId);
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
        goNext.SetActive(false);
        HideHint();
    }

    public void HideHint()
    {
        chessArrowPool.GiveBackAll();
    }

    public void ButtonHintClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        if (puzzleManager.GetHintMove() != null) UseItem("hint");
    }

    public void ButtonUndoClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        if (puzzleManager.CanUndo()) UseItem("undo");
    }

    // A free one of the day, else one of the bag, else one for an ad, else the puzzle packages to buy some.
    private void UseItem(string key)
    {
        itemUsing = key;
        if (key == "hint" ? LPuzzleLobby.IsHaveFreeHint() : LPuzzleLobby.IsHaveFreeUndo())
        {
            LPuzzleLobby.ReduceFreeItem(key, 1);
            UseItemDone();
            itemUsing = null;
            return;
        }
        DBagItem dBagItem = DatabaseManager.Instance.GetBagItemContain(ProductType.PUZZLE, key);
        if (dBagItem != null && dBagItem.GetNumber() > 0)
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendCoTheUseItem(dBagItem.shopid);
        }
        else if (!VKAdsManager.Instance.ShowAdReward("puzzle" + key))
        {
            itemUsing = null;
            VKLayerController.Instance.ShowLayer("LPuzzlePackage");
        }
    }

    private void UseItemDone()
    {
        if (itemUsing == "hint") ShowHint();
        else puzzleManager.Undo();
    }

    private void ShowHint()
    {
        HideHint();
        string hint = puzzleManager.GetHintMove();
        TableItem[] items = GamePlayManager.Instance.GetMoveTableFromSfsMove(new SfsMove(hint));
        int x = Mathf.Abs(items[1].x - items[0].x), y = Mathf.Abs(items[1].y - items[0].y);
        chessArrowPool.BorrowObject<ChessLessonArrow>().LoadArrow(items[0].x, items[0].y, items[1].x, items[1].y,
            (x == 1 && y == 2) || (x == 2 && y == 1), -9, true, ChessArrowAction.PUZZLE);
    }

    public void ButtonNextClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        _puzzleId = LPuzzleLobby._puzzleDaily.GetNext(_puzzleId);
        LoadPuzzle();
    }

    public void ButtonRankClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetCoTheRankThe(_puzzleId);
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
