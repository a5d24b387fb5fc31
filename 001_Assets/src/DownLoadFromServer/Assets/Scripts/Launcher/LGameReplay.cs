/*
 * Runs the replay screen for a recorded game. Buttons pass play, pause, step and jump requests to
 * GameReplayManager, and that manager calls back into ShowPlay, ShowPause, ShowNextBack,
 * ShowStatus and ShowGameOver to keep the controls and player panels in step. ShowLayer registers
 * the web-service listener, stores the opening time and reads the eval-score item count. HideLayer
 * removes the listener, picks the music by elapsed time, cancels pending tweens and clears
 * GameReplayManager.jsonData. The step buttons share one cooldown flag, so rapid taps are dropped.
 */
using System;
using LitJson;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;

public class LGameReplay : VKLayer
{
    #region VARIABLE
    [Space(20), Header("===========================================================")]
    public VKAdsNativeUI adNativeUIGameOver;

    [Space(20)]
    public Button btPlay;
    public Button btPause;
    public Button btGoFirst;
    public Button btBack;
    public Button btNext;
    public Button btEvalScore;
    public Button btZoomIn;
    [Space(10)]
    public Animator animScore;
    [Space(10)]
    public GameObject goMenu;
    [Space(10)]
    public GameObject goStatus;
    public TMP_Text txtStatus;
    [Space(10)]
    public RectTransform rectPlayerContent;
    [Space(10)]
    public GameObject goGameOverDesc;
    public TMP_Text txtGameOverDesc;
    [Space(10)]
    public TMP_Text txtRoomBet;

    [Space(10)]
    public UILGamePlayPlayer uiMe;
    public UILGamePlayPlayer uiEnemy;

    [Space(10)]
    public float delayToNextBack;

    [Space(10), Header("EVAL SCORE")]
    public TMP_Text txtEvalScore;

    /// <summary>
    /// Cleared by CheckAllowNextBack and set again by a LeanTween delayed call on this gameObject.
    /// HideLayer cancels those calls, so ShowLayer sets it back to true to keep the buttons from
    /// staying locked.
    /// </summary>
    bool allowNextBack;
    /// <summary>
    /// Set in ShowLayer and read in HideLayer to choose which music follows the replay.
    /// </summary>
    DateTime timeStart;
    /// <summary>
    /// Null when the user holds no eval-score item. LoadEvalScoreItem refreshes it.
    /// </summary>
    DBagItem bagEvalScore;
    /// <summary>
    /// Becomes true only after a successful use-item reply. While it is true, the eval button shows
    /// the score again without spending another item.
    /// </summary>
    bool isEvalScored;
    #endregion

    #region FUNCTION EXTENDS
    public override void StartLayer()
    {
        base.StartLayer();

        #region SHOW PLAYER BY LAYOUT
        Vector2 sizeLayout = VKNotifyController.Instance.GetRectSize();
        // A zero rect size skips the resize, so the content keeps its current width.
        if (sizeLayout != Vector2.zero)
        {
            // The scale factor is 0.95 on screens with a ratio below 1.5 and 0.8 otherwise. The
            // width is the layout width minus 750 scaled units, divided by the factor. For
            // example, a 1334 layout at 0.8 gives (1334 - 600) / 0.8 = 917.5, and at 0.95 gives
            // (1334 - 712.5) / 0.95 ≈ 654.2.
            float sizePlayer = (VKLayerController.Instance.screenRatio < 1.5f ? 0.95f : 0.8f);
            rectPlayerContent.sizeDelta = new Vector2((sizeLayout.x - 750f * sizePlayer) * (1 / sizePlayer), rectPlayerContent.sizeDelta.y);
        }
        // Player names may be up to 16 characters on iPad and 12 elsewhere.
        int maxCharacter = VKLayerController.Instance.IsIpad() ? 16 : 12;
        uiMe.uiPlayerInfo.UpdateMaxNameLength(maxCharacter);
        uiEnemy.uiPlayerInfo.UpdateMaxNameLength(maxCharacter);
        #endregion
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        MenuBarController.Instance.DisableClick();
        // Paired with RemoveListener in HideLayer, so use-item replies reach this layer only while
        // it is shown.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKGameConfig.Instance.SetTargetFarmeRate(true);
        timeStart = DateTime.Now;
        ThisGameManager.PlayMusicBattle();
        allowNextBack = true;
        VKAnalytics.TrackScreenView("LGameReplay");
        DatabaseManager._setting.suggetChessOn = false;
        // Reads the eval-score count now so the button text is current when the screen opens.
        LoadEvalScoreItem();
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
        adNativeUIGameOver.Enable();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
        adNativeUIGameOver.Disable();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        HideNativeAdsGameOver();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        // More than 600 seconds on this screen switches to the background music. A shorter visit
        // resumes the previous track.
        if ((DateTime.Now - timeStart).TotalSeconds > 600)
        {
            ThisGameManager.PlayMusicBackground();
        }
        else
        {
            VKAudioController.Instance.PlayMusicLast();
        }
        // Cancels the pending CheckAllowNextBack timers that were started on this gameObject.
        LeanTween.cancel(gameObject);
        #region REMOVE DATA TMP
        // Clears the replay data so the next opening does not pick up this game's log.
        GameReplayManager.jsonData = "";
        VKGameConfig.Instance.SetTargetFarmeRate(false);
        VKAnalytics.TrackScreenView("LMainMenu");
        #endregion
    }
    #endregion

    #region FUNCTION UI
    public void ButtonExitClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void ButtonMenuClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        goMenu.SetActive(!goMenu.activeSelf);
    }

    public void ButtonCloseMenuClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        goMenu.SetActive(false);
    }

    public void ButtonShareClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LShare.OpenShare("SHARE", "BATTLE_GOOD", "50_PopupContents/GP_SHARE_REPLAY_CONTENT", GameReplayManager.Instance.vanId, AutoActionType.HISTORY);
        goMenu.SetActive(false);
    }

    public void ButtonRoomInfoClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LRoomDetailOnly layer = (LRoomDetailOnly)VKLayerController.Instance.ShowLayer("LRoomDetailOnly");
        layer.Init(GameReplayManager.Instance.dGameLog);
        goMenu.SetActive(false);
    }

    public void ButtonPlayClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        GameReplayManager.Instance.PlayLog();
    }

    public void ButtonPauseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        GameReplayManager.Instance.PauseLog();
    }

    public void ButtonGoFirstClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Goes through the shared cooldown. Unlike back and next, it does not pause playback
        // first.
        if (CheckAllowNextBack(delayToNextBack))
        {
            GameReplayManager.Instance.GoFirstLog();
        }
    }

    public void ButtonBackClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Back uses a tenth of the cooldown, so a delayToNextBack of 1.0 allows a back step every
        // 0.1 s. Playback is paused first so auto-play does not move away from the stepped
        // position.
        if (CheckAllowNextBack(delayToNextBack / 10))
        {
            GameReplayManager.Instance.PauseLog();
            GameReplayManager.Instance.BackLog();
        }
    }

    public void ButtonNextClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        if (CheckAllowNextBack(delayToNextBack))
        {
            GameReplayManager.Instance.PauseLog();
            GameReplayManager.Instance.NextLog();
        }
    }

    public void ButtonChangeViewerSideClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Switching the viewing side shares the same cooldown as stepping, so it cannot be
        // spammed.
        if (CheckAllowNextBack(delayToNextBack))
        {
            GameReplayManager.Instance.ChangeViewerSide();
        }
    }

    public void ButtonEvalScoreClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        //check scored
        if (isEvalScored)
        {
            GameReplayManager.Instance.ShowEvalScore();
        }
        else
        {
            //check move
            if (!GameReplayManager.Instance.HasMoves())
            {
                LPopup.OpenPopup("NOTIFICATION", "0_EvalScore/NOMOVE", true);
            }
            else
            {
                // The "0/1" text is written by LoadEvalScoreItem when the count is zero, so this
                // branch opens the package layer whenever no item is available. LoadEvalScoreItem
                // is passed to Init as a callback so the count can be refreshed from there.
                if (bagEvalScore == null || txtEvalScore.text.Equals("0/1"))
                {
                    LEvalScorePackage layerEvalScore = (LEvalScorePackage)VKLayerController.Instance.ShowLayer("LEvalScorePackage");
                    layerEvalScore.Init(LoadEvalScoreItem);
                }
                else
                {
                    // The loading overlay is hidden in the cotheUseItem branch of
                    // OnWebServiceResponse.
                    VKLayerController.Instance.ShowLoading();
                    GameWebService.SendCoTheUseItem(bagEvalScore.shopid);
                }
            }
        }
    }

    public void ButtonEvalScorePackageClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LEvalScorePackage layer = (LEvalScorePackage)VKLayerController.Instance.ShowLayer("LEvalScorePackage");
        layer.Init(LoadEvalScoreItem);
    }

    public void ButtonCloseAdsGameOverClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        HideNativeAdsGameOver();
    }
    #endregion

    #region FUNCTION WEB HANDLE
    /*
     * WEBSERVICE COMMON RESPONSE + EVAL SCORE
     */
    /// <summary>
    /// Ons the web service response.
    /// </summary>
    /// <param name="code">Code</param>
    /// <param name="wstatus">Wstatus</param>
    /// <param name="data">Data</param>
    /// <param name="baseData">Base data</param>
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        // Only the cotheUseItem reply is handled, and every other code falls through the switch.
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            /*
             * SEND REQUEST CO THE USE ITEM EVALSCORE
             */
            case "cotheUseItem":
                // Loading is hidden before the status check, so a failed request also clears the
                // overlay.
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DPuzzleUseItem dPuzzleUseItem = JsonMapper.ToObject<DPuzzleUseItem>(data);
                    int currentNumber = 0;
                    // A count that fails to parse stays 0, and a negative count is clamped to 0.
                    // For example, "3" becomes 3 and "-1" becomes 0.
                    int.TryParse(dPuzzleUseItem.current_item, out currentNumber);
                    if (currentNumber < 0)
                    {
                        currentNumber = 0;
                    }
                    // Stores the server's remaining count in the local bag, then LoadEvalScoreItem
                    // reads it back into the button text before the score is shown.
                    DatabaseManager.Instance.ReplateUserNunberItem(ProductType.CARD, "callania.tuongky.evalscore", currentNumber);
                    isEvalScored = true;
                    LoadEvalScoreItem();
                    GameReplayManager.Instance.ShowEvalScore();
                }
                break;
        }
    }
    #endregion

    #region FUNCTION GAME
    public void LoadRoomBet(long roomBet)
    {
        txtRoomBet.text = VKCommon.ConvertStringMoney(roomBet);
    }

    public void ShowPlay()
    {
        btPlay.gameObject.SetActive(false);
        btPause.gameObject.SetActive(true);
        btPause.interactable = true;
    }

    public void ShowPause()
    {
        btPlay.gameObject.SetActive(true);
        btPause.gameObject.SetActive(false);
        btPlay.interactable = true;
    }

    /// <summary>
    /// currentIndex is zero-based within max entries. With max 10, index 0 disables go-first and
    /// back, and index 9 disables next. With max 0, next is disabled at every index.
    /// </summary>
    public void ShowNextBack(int currentIndex, int max)
    {
        btGoFirst.interactable = currentIndex > 0;
        btBack.interactable = currentIndex > 0;
        btNext.interactable = currentIndex < max - 1;
    }

    /// <summary>
    /// ClearUI runs first and turns the board text on, then this line hides the board text so the
    /// status message stands alone.
    /// </summary>
    public void ShowStatus(string text)
    {
        ClearUI();
        goStatus.SetActive(true);
        txtStatus.text = text;
        GamePlayManager.Instance.SetBoardTextActive(false);
    }

    /// <summary>
    /// Returns the controls to the playing state: pause is shown and every step button is enabled.
    /// The caller then narrows the controls through ShowPause or ShowNextBack.
    /// </summary>
    public void ClearUI()
    {
        GamePlayManager.Instance.SetBoardTextActive(true);
        goStatus.SetActive(false);
        uiMe.ClearGameOver();
        uiEnemy.ClearGameOver();
        btPlay.gameObject.SetActive(false);
        btPause.gameObject.SetActive(true);
        btPlay.interactable = true;
        btPause.interactable = true;
        btGoFirst.interactable = true;
        btBack.interactable = true;
        btNext.interactable = true;
    }

    /// <summary>
    /// Returns true at most once per delay window. With a delay of 0.5, a tap at 0 s passes, a tap
    /// at 0.3 s is refused, and a tap at 0.6 s passes again.
    /// </summary>
    public bool CheckAllowNextBack(float delay)
    {
        if (!allowNextBack) return false;
        allowNextBack = false;
        LeanTween.delayedCall(gameObject, delay, delegate ()
        {
            allowNextBack = true;
        });
        return true;
    }

    public void ShowGameOver(DGameLogPlayer sfsPlayerMe, DGameLogPlayer sfsPlayerEnemy, string strDesc)
    {
        //set info
        uiMe.ShowGameOver(sfsPlayerMe.moneyAdd, sfsPlayerMe.eloAdd);
        uiMe.UpdatePlayerInfo(sfsPlayerMe.money, sfsPlayerMe.elo);

        uiEnemy.ShowGameOver(sfsPlayerEnemy.moneyAdd, sfsPlayerEnemy.eloAdd);
        uiEnemy.UpdatePlayerInfo(sfsPlayerEnemy.money, sfsPlayerEnemy.elo);

        //set desc
        if (string.IsNullOrEmpty(strDesc))
        {
            goGameOverDesc.SetActive(false);
        }
        else
        {
            goGameOverDesc.SetActive(true);
            txtGameOverDesc.text = strDesc;
        }
        //load ad native
        ShowNativeAdsGameOver();
    }

    public void HideGameOver()
    {
        goGameOverDesc.SetActive(false);
        HideNativeAdsGameOver();
    }

    /// <summary>
    /// EVAL SCORE AREA
    /// </summary>
    public void LoadEvalScoreItem()
    {
        bagEvalScore = DatabaseManager.Instance.GetBagItemContain(ProductType.CARD, "callania.tuongky.evalscore");
        // Shows "N/1", where N is the held item count, or 0 when the item is missing.
        txtEvalScore.text = (bagEvalScore != null ? bagEvalScore.GetNumber() : 0) + "/1";
    }

    public void EnableAnimScore(bool isEnable)
    {
        animScore.enabled = isEnable;
        btEvalScore.gameObject.SetActive(isEnable);
    }

    public void ShowUITimeLine()
    {
        // Uses the same 1.5 ratio threshold as StartLayer to choose the iPad animation trigger.
        if (VKLayerController.Instance.screenRatio < 1.5f)
        {
            animScore.SetTrigger("showTimelineIpad");
        }
        else
        {
            animScore.SetTrigger("showTimeline");
        }
        btZoomIn.gameObject.SetActive(true);
        //name player
        uiMe.uiPlayerInfo.txtName.alignment = TextAnchor.MiddleCenter;
        uiMe.uiPlayerInfo.txtName.rectTransform.pivot = new Vector2(0.5f, 0.5f);

        uiEnemy.uiPlayerInfo.txtName.alignment = TextAnchor.MiddleCenter;
        uiEnemy.uiPlayerInfo.txtName.rectTransform.pivot = new Vector2(0.5f, 0.5f);

        RectTransform rect1 = uiMe.uiPlayerInfo.goTickBlue.GetComponent<RectTransform>();
        rect1.anchorMax = new Vector2(0.5f, 0.5f);
        rect1.anchorMin = new Vector2(0.5f, 0.5f);
        rect1.anchoredPosition = new Vector2(0f, -23);

        RectTransform rect2 = uiEnemy.uiPlayerInfo.goTickBlue.GetComponent<RectTransform>();
        rect2.anchorMax = new Vector2(0.5f, 0.5f);
        rect2.anchorMin = new Vector2(0.5f, 0.5f);
        rect2.anchoredPosition = new Vector2(0f, 23);
    }

    public void HideUITimeLine()
    {
        animScore.SetTrigger("normal");
        btZoomIn.gameObject.SetActive(false);

        //name player
        uiMe.uiPlayerInfo.txtName.alignment = TextAnchor.MiddleLeft;
        uiMe.uiPlayerInfo.txtName.rectTransform.pivot = new Vector2(0, 0.5f);

        uiEnemy.uiPlayerInfo.txtName.alignment = TextAnchor.MiddleLeft;
        uiEnemy.uiPlayerInfo.txtName.rectTransform.pivot = new Vector2(0, 0.5f);

        RectTransform rect1 = uiMe.uiPlayerInfo.goTickBlue.GetComponent<RectTransform>();
        rect1.anchorMax = new Vector2(1f, 0.5f);
        rect1.anchorMin = new Vector2(1f, 0.5f);
        rect1.anchoredPosition = new Vector2(18, 0f);

        RectTransform rect2 = uiEnemy.uiPlayerInfo.goTickBlue.GetComponent<RectTransform>();
        rect2.anchorMax = new Vector2(1f, 0.5f);
        rect2.anchorMin = new Vector2(1f, 0.5f);
        rect2.anchoredPosition = new Vector2(18, 0f);
    }

    public void ShowNativeAdsGameOver()
    {
        // Shows the ad only when the ads manager reports that a native ad is available.
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            VKAdsManager.Instance.ShowAdNative(adNativeUIGameOver);
        }
    }

    public void HideNativeAdsGameOver()
    {
        // Hides the ad only when it is active, so HideLayer, HideGameOver and the close button can
        // each call this repeatedly.
        if (adNativeUIGameOver.gameObject.activeSelf)
        {
            adNativeUIGameOver.HideAds();
            adNativeUIGameOver.gameObject.SetActive(false);
        }
    }
    #endregion
}
