using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

// The game's own helpers: the way to the lobby and the sign-in, music, links, rewards, and the Xiangqi FEN
// conversions (rows 0-9 from the top of the FEN; a move "h2e2" names cols a-i and rows counted from red's side).
public class ThisGameManager : MonoBehaviour
{
    public const string FEN_START = "rnbakabnr/9/1c5c1/p1p1p1p1p/9/9/P1P1P1P1P/1C5C1/9/RNBAKABNR w";

    private static ThisGameManager instance;
    public static ThisGameManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("ThisGameManager").AddComponent<ThisGameManager>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    private bool openLobbyWhenReady;
    private IEnumerator ieWaitLobby;

    void Awake()
    {
        instance = this;
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
    }

    void OnDestroy()
    {
        if (VKWebServiceController.Instance != null)
            VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    void Update()
    {
        CheckGameLayers();
    }

    // The lesson and replay screens' managers live while their screen is open.
    public void CheckGameLayers()
    {
        if (GameLessonManager.Instance == null && VKLayerController.Instance.IsLayerExisted("LGameLesson"))
            new GameObject("GameLessonManager").AddComponent<GameLessonManager>();
        if (GameReplayManager.Instance == null && VKLayerController.Instance.IsLayerExisted("LGameReplay"))
            new GameObject("GameReplayManager").AddComponent<GameReplayManager>();
    }

    #region Lobby and sign-in
    // Joins the game server (game info from the web API, then SmartFox connect and login); opens the lobby when asked,
    // afresh on the game type just chosen.
    public void StartWaitGoLobby(bool openLobby = false)
    {
        openLobbyWhenReady = openLobby;
        if (openLobby && VKLayerController.Instance.IsLayerExisted("LLobby")) VKLayerController.Instance.GetLayer("LLobby").Close();

        if (LoggedIn())
        {
            if (openLobby) VKLayerController.Instance.ShowLayer("LLobby");
            return;
        }
        if (openLobby) VKLayerController.Instance.ShowLoading();
        if (SfsChessManager._gameInfo == null)
            GameWebService.SendGetGameInfoRequest();
        else
            ConnectAndWait();
    }

    // After sign-in: the main menu opens and the game server is joined in the background (then the menu searches its rooms).
    public void StartWaitGoMainMenu()
    {
        VKLayerController.Instance.ShowLayer("LMainMenu");
        StartWaitGoLobby(false);
    }

    private void ConnectAndWait()
    {
        if (ieWaitLobby != null) return;
        SfsChessManager.Instance.ConnectServer();
        ieWaitLobby = IEWaitLobby();
        StartCoroutine(ieWaitLobby);
    }

    // The zone answers a session only once it has logged in (the client then has its MySelf).
    private static bool LoggedIn()
    {
        return SfsChessManager.Instance._sfs != null && SfsChessManager.Instance._sfs.MySelf != null;
    }

    private IEnumerator IEWaitLobby()
    {
        float timeOut = Time.time + 30f;
        yield return new WaitUntil(() => LoggedIn() || Time.time > timeOut);
        ieWaitLobby = null;
        if (LoggedIn() && VKLayerController.Instance.IsLayerExisted("LMainMenu"))
            VKLayerController.Instance.GetLayer<LMainMenu>().ReloadListRoom();
        if (!openLobbyWhenReady) yield break;
        VKLayerController.Instance.HideLoading();
        if (LoggedIn())
            VKLayerController.Instance.ShowLayer("LLobby");
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "historyInfo":
            case "bestMatchLog":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    GameReplayManager.jsonData = data;
                    VKLayerController.Instance.ShowLayer("LGameReplay");
                }
                break;
            case "getBaihoc":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DLessonServer dLesson = JsonMapper.ToObject<DLessonServer>(data);
                    LLessonPopup popup = VKLayerController.Instance.GetLayer<LLessonPopup>();
                    if (popup != null) popup.GetLessonSuccess(dLesson);
                    else if (LKnowledge.Instance != null) LKnowledge.Instance.GetLessonSuccess(dLesson);
                }
                break;
            case "gameInfo":
                if (status == VKWebServiceStatus.OK)
                {
                    SfsChessManager._gameInfo = JsonMapper.ToObject<DGameInfo>(data);
                    ConnectAndWait();
                }
                else
                {
                    VKLayerController.Instance.HideLoading();
                }
                break;
        }
    }

    public static void GotoLogin()
    {
        if (SfsChessManager.Instance != null) SfsChessManager.Instance.SFSDisconnect();
        SfsChessManager._gameInfo = null;
        DatabaseManager._signinType = SigninType.NONE;
        DatabaseManager._setting.signinType = (int)SigninType.NONE;
        DatabaseManager.Instance.SaveLocalData();
        VKLayerController.Instance.HideAllLayer();
        MenuBarController.Instance.HideMenu();
        VKLayerController.Instance.ShowLayer("LSignin");
    }

    // A display name still as the server made it (empty, or the user id) may be changed without a rename card.
    public static bool AllowRename(string displayName)
    {
        return string.IsNullOrEmpty(displayName) || displayName.Equals(DatabaseManager._user.userid);
    }
    #endregion

    #region Shop and bag
    // A bought item is recorded for analytics.
    public void ShopBuyItem(DShopItem data, int day)
    {
        VKAnalytics.TrackStringParam("shop_buy", "item", data.img_id + (day > 0 ? "_" + day : ""));
    }

    // A package bought (puzzle, eval score, defense): the bag and gold are read again.
    public void ReloadPackageDone()
    {
        GameWebService.SendUserBagGetRequest();
        if (SfsChessManager.Instance != null && SfsChessManager.Instance.IsConnected())
            SfsChessManager.Instance.SFSSendReloadUserInfo();
    }

    // The emoticons chosen in the bag are kept with the user's local cache.
    public void RequestChangeEmo(List<DBagItem> items)
    {
        DatabaseManager._userCache.emos = items.Select(a => a.img_id).ToList();
        DatabaseManager.Instance.SaveLocalData();
    }

    // A chat message that is a sticker ("@emo:" and its id, as UILChatItem sends it) gives its sticker.
    public Sprite GetEmoSpriteFromMessage(string msg)
    {
        if (string.IsNullOrEmpty(msg) || !msg.StartsWith("@emo:")) return null;
        return AssetManager.Instance.GetStickerById(msg.Substring(5));
    }

    public static void OpenLinkPurchase()
    {
        VKCommon.OpenLink(DatabaseManager._gameConfig.linkPurchase);
    }

    public static Dictionary<string, string> GetIAPATransactionBuShopData(DShopItem item)
    {
        return new Dictionary<string, string>
        {
            { "shopid", item.shopid }, { "product_id", item.img_id }, { "product_name", item.produc_name },
            { "price", item.real_price }, { "currency", "VND" }
        };
    }
    #endregion

    #region Rewards
    // A reward string: items split by ','; an item is "type:img_id:value" (type a ProductType number or name)
    // or a plain number of gold.
    public static List<DRewardItem> GetRewardsFromString(string str)
    {
        List<DRewardItem> result = new List<DRewardItem>();
        if (string.IsNullOrEmpty(str)) return result;
        foreach (string s in str.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            DRewardItem item = GetRewardFromString(s.Trim());
            if (item != null) result.Add(item);
        }
        return result;
    }

    // A reward as the game writes it: gold as a number, or "shopid-value" for a shop item.
    public static DRewardItem GetRewardFromString(string str)
    {
        if (string.IsNullOrEmpty(str)) return null;
        long gold;
        if (long.TryParse(str, out gold)) return GetRewardGold(gold);
        string[] parts = str.Split('-');
        DShopItem shopItem = DatabaseManager.Instance.GetShopItemsById(parts[0]);
        if (shopItem == null) return null;
        string value = parts.Length > 1 ? parts[1] : "";
        ProductType type = shopItem.GetProductType();
        if (type == ProductType.GOLD) return GetRewardGold(long.TryParse(value, out gold) ? gold : 0, shopItem.img_id);
        return new DRewardItem()
        {
            id = shopItem.shopid, shopid = shopItem.shopid, value = value, time_expire = value,
            produc_name = shopItem.produc_name, img_id = shopItem.img_id, productType = type
        };
    }

    public static DRewardItem GetRewardGold(long gold, string imgId = "")
    {
        return new DRewardItem()
        {
            productType = ProductType.GOLD,
            value = gold.ToString(),
            img_id = string.IsNullOrEmpty(imgId) ? "gold1" : imgId,
            produc_name = VKCommon.ConvertStringMoney(gold)
        };
    }
    #endregion

    #region Links and actions
    public static string GetStorageLink(string folder, string file)
    {
        string root = DatabaseManager._gameConfig.storageLink;
        if (string.IsNullOrEmpty(root)) return file;
        return root.TrimEnd('/') + "/" + folder + "/" + file;
    }

    // A link that opens the game on an action: <dynamicLink>?action=<type>&param=<id>
    public static string GetLongActionLink(string param, AutoActionType actionType)
    {
        string root = DatabaseManager._gameConfig.dynamicLink;
        return root + (root.Contains("?") ? "&" : "?") + "action=" + (int)actionType + "&param=" + Uri.EscapeDataString(param ?? "");
    }

    // The query of such a link ("action=..&param=..") starts its action.
    public static AutoActionType OpenActionFromDynamicLink(string query)
    {
        if (string.IsNullOrEmpty(query)) return AutoActionType.NONE;
        string action = null, param = "";
        foreach (string pair in query.Substring(query.IndexOf('?') + 1).Split('&'))
        {
            string[] kv = pair.Split('=');
            if (kv.Length != 2) continue;
            if (kv[0] == "action") action = kv[1];
            else if (kv[0] == "param") param = Uri.UnescapeDataString(kv[1]);
        }
        int iAction;
        if (action == null || !int.TryParse(action, out iAction) || !Enum.IsDefined(typeof(AutoActionType), iAction))
            return AutoActionType.NONE;
        AutoActionType type = (AutoActionType)iAction;
        AutoAction(type, param);
        return type;
    }

    // A banner's or news' action.
    public static void AutoAction(AutoActionType actionType, string param)
    {
        switch (actionType)
        {
            case AutoActionType.OTHER:
            case AutoActionType.ADS:
                if (!string.IsNullOrEmpty(param)) VKCommon.OpenLink(param);
                break;
            case AutoActionType.BATTLE:
                Instance.StartWaitGoLobby(true);
                break;
            case AutoActionType.BATTLE_VIEW:
                int roomId;
                if (int.TryParse(param, out roomId) && SfsChessManager.Instance != null)
                    SfsChessManager.Instance.JoinRoomGame(roomId, "", true);
                break;
            case AutoActionType.LESSON:
                GameLessonManager.lessonMode = LessonMode.VIEW_ONLY;
                MenuBarController.Instance.OpenTabKnowledge();
                GameWebService.SendGetBaiHocRequest(param);
                break;
            case AutoActionType.HISTORY:
                GameWebService.SendGetHistoryInfoRequest(param);
                break;
            case AutoActionType.PLAYERINFO:
                ((LUserDetail)VKLayerController.Instance.ShowLayer("LUserDetail")).Init(new DUserInfoShort { userid = param, display_name = "" }, LUserDetail.UserDetailType.Normal);
                break;
            case AutoActionType.CLAN:
                LCommunity._cacheClanID = param;
                (VKLayerController.Instance.GetLayer<LCommunity>() ?? (LCommunity)VKLayerController.Instance.ShowLayer("LCommunity")).OpenTabClan();
                break;
            case AutoActionType.TOURNAMENT:
                VKLayerController.Instance.ShowLayer("LTournament");
                break;
        }
    }
    #endregion

    #region Sound and chat
    public static void PlayMusicBackground()
    {
        VKAudioController.Instance.PlayMusic("music_background");
    }

    public static void PlayMusicBattle()
    {
        VKAudioController.Instance.PlayMusic("music_battle");
        Instance.CheckGameLayers();
    }

    public static void CloseAllChat()
    {
        LChat chat = VKLayerController.Instance.GetLayer<LChat>();
        if (chat != null) chat.Close();
        LChatKeyboard keyboard = VKLayerController.Instance.GetLayer<LChatKeyboard>();
        if (keyboard != null) keyboard.Close();
    }
    #endregion

    #region Texts
    public static string GetGameOverReason(string winType, bool isWin)
    {
        if (string.IsNullOrEmpty(winType) || winType == "NORMAL_WIN") return "";
        return VKLanguage.GetI2LanguageTranslation("0_GameOver/" + winType + (isWin ? "_WIN" : "_LOSE"));
    }

    // A room's time rule: game time / turn time / added time (minutes and seconds).
    public static string GetFormula(DClanRoomConfig config)
    {
        return GetFormula(config.gameTime, config.turnTime, config.addTime, config.addEndGameTime);
    }

    public static string GetFormula(SfsRoomDetail room)
    {
        return GetFormula(room.gameTime, room.turnTime, room.addTime, room.overTime);
    }

    public static string GetFormula(DGameLog log)
    {
        return GetFormula(log.gameTime, log.turnTime, log.addTime, log.addEndGameTime);
    }

    private static string GetFormula(int gameTime, int turnTime, int addTime, int endTime)
    {
        return (gameTime / 60) + "' | " + turnTime + "s | +" + addTime + "s" + (endTime > 0 ? " | " + endTime + "s" : "");
    }
    #endregion

    #region FEN
    public static int GetChessColByChar(char c)
    {
        return char.ToLower(c) - 'a';
    }

    public static string GetFENMove(int colFrom, int rowFrom, int colTo, int rowTo)
    {
        return "" + (char)('a' + colFrom) + rowFrom + (char)('a' + colTo) + rowTo;
    }

    public static ChessType GetChessType(string serverType)
    {
        ChessType type;
        if (serverType == "PAWN") return ChessType.SOLDIER;
        return Enum.TryParse(serverType, out type) ? type : ChessType.NONE;
    }

    public static char GetFENChessFromServerType(string serverType, bool isRed)
    {
        string s = ChessBase.GetFENStringType(GetChessType(serverType), isRed);
        return s.Length == 0 ? ' ' : s[0];
    }

    // The board part of a FEN into [row 0-9 from the top, col 0-8], ' ' for an empty point.
    public static char[,] GetCharBoardFromFen(string fen)
    {
        char[,] board = new char[10, 9];
        for (int r = 0; r < 10; r++) for (int c = 0; c < 9; c++) board[r, c] = ' ';
        string[] rows = fen.Split(' ')[0].Split('/');
        for (int r = 0; r < rows.Length && r < 10; r++)
        {
            int c = 0;
            foreach (char ch in rows[r])
            {
                if (char.IsDigit(ch)) c += ch - '0';
                else if (c < 9) board[r, c++] = ch;
            }
        }
        return board;
    }

    public static char[,] GetCharBoardFromLessonChess(List<DLessonChess> chesses)
    {
        char[,] board = GetCharBoardFromFen("9/9/9/9/9/9/9/9/9/9");
        if (chesses == null) return board;
        foreach (DLessonChess chess in chesses)
        {
            char ch = GetFENChessFromServerType(chess.rank, chess.isRed);
            if (chess.rank == "NONE") ch = chess.isRed ? 'H' : 'h';
            board[9 - chess.row, chess.col] = ch;
        }
        return board;
    }

    public static string GetFenFromCharBoard(char[,] board, bool redTurn = true)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int r = 0; r < 10; r++)
        {
            int empty = 0;
            for (int c = 0; c < 9; c++)
            {
                if (board[r, c] == ' ' || board[r, c] == '\0') { empty++; continue; }
                if (empty > 0) { sb.Append(empty); empty = 0; }
                sb.Append(board[r, c]);
            }
            if (empty > 0) sb.Append(empty);
            if (r < 9) sb.Append('/');
        }
        return sb.Append(redTurn ? " w" : " b").ToString();
    }

    // "<fen> moves m1 m2 …" into { the FEN after the moves, the pieces taken on the way }.
    public static string[] ConvertFENMovesToFEN(string fenMoves)
    {
        string[] parts = fenMoves.Split(new[] { " moves " }, StringSplitOptions.None);
        string[] fenParts = parts[0].Trim().Split(' ');
        bool redTurn = fenParts.Length < 2 || fenParts[1] != "b";
        char[,] board = GetCharBoardFromFen(parts[0]);
        string booty = "";
        if (parts.Length > 1)
        {
            foreach (string move in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (move.Length != 4) continue;
                int cFrom = GetChessColByChar(move[0]), rFrom = 9 - (move[1] - '0');
                int cTo = GetChessColByChar(move[2]), rTo = 9 - (move[3] - '0');
                if (board[rTo, cTo] != ' ') booty += board[rTo, cTo];
                board[rTo, cTo] = board[rFrom, cFrom];
                board[rFrom, cFrom] = ' ';
                redTurn = !redTurn;
            }
        }
        return new[] { GetFenFromCharBoard(board, redTurn), booty };
    }
    #endregion
}
