/*
 * Runs the screen for a game against the computer, and sets up and tears down its surroundings. On
 * start it turns on the move-suggestion setting and widens the player area to fit the notify rect.
 * ShowLayer subscribes to web service responses, raises the frame rate, records the start time and
 * plays battle music. HideLayer undoes each of these, picks the music by elapsed time, clears
 * every panel and starts the wait for the lobby. The button handlers toggle the menu, close the
 * layer, or show loading and request detail data.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;

public class LGameAI : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public GameObject goMenu;

    [Space(10)]
    public GameObject goGameOver;

    public GameObject goGameOverShare;
    public GameObject goGameOverDesc;
    public GameObject goGameOverText;
    public TMP_Text txtGameOverDesc;
    public Button btCloseGameOver;
    
    [Space(10)]
    public RectTransform rectPlayerContent;

    [Space(10)] 
    public UILGamePlayPlayer uiMe; 
    public UILGamePlayPlayer uiEnemy;

    [Space(10)]
    public Animator animViewer;   
    [Space(10)]
    public GameObject goViewerBackground;   
    public GameObject goButtonZoomIn;   
    public static bool isShowChatViewer = true;
    
    /// <summary>
    /// Set in ShowLayer and read in HideLayer to measure how long the session lasted.
    /// </summary>
    private DateTime timeStart;

    public override void StartLayer()
    {
        base.StartLayer();
        // Cleared again in HideLayer, so the suggestion setting is on only while this layer runs.
        DatabaseManager._setting.suggetChessOn = true;
        Vector2 size = VKNotifyController.Instance.GetRectSize();
        // A zero size means no rect is available, so the prefab width is kept.
        if (size != Vector2.zero)
        {
            // Example: with screenRatio 2, rate1 is 0.80, and a size.x of 1000 gives (1000 - 600)
            // * 1.25 = 500 as the new width.
            float rate1 = VKLayerController.Instance.screenRatio < 1.5f ? 0.95f : 0.80f;
            rectPlayerContent.sizeDelta = new Vector2((size.x - 750 * rate1) * (1 / rate1), rectPlayerContent.sizeDelta.y);
        }
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Paired with RemoveListener in HideLayer.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKGameConfig.Instance.SetTargetFarmeRate(true);
        timeStart = DateTime.Now;
        ThisGameManager.PlayMusicBattle();
    }
    
    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
       
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        DatabaseManager._setting.suggetChessOn = false;
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        // Sessions longer than 600 seconds switch to background music; shorter ones resume the
        // previously playing track.
        if ((DateTime.Now - timeStart).TotalSeconds > 600)
            ThisGameManager.PlayMusicBackground();
        else
            VKAudioController.Instance.PlayMusicLast();
        // Panels are reset before the lobby wait starts.
        ClearUIAll();
        ThisGameManager.Instance.StartWaitGoLobby(false);
        VKGameConfig.Instance.SetTargetFarmeRate(false);
    }

    public override void OnLayerOpenDone()
    {
        base.OnLayerOpenDone();
        MenuBarController.Instance.HideMenu();
    }
    
    public void ButtonMenuClickListener()
    {
        goMenu.SetActive(!goMenu.activeSelf);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonCloseMenuClickListener()
    {
        goMenu.SetActive(false);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonShareClickListener()
    {
        
        VKAudioController.Instance.PlaySound("buttonclick_1");
        goMenu.SetActive(false);
    }

    public void ButtonExitRoomClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }
    
    public void ButtonViewSideClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // The loading indicator is shown before the request is sent.
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetCoTheDetail("", false);
    }
    
    public void ButtonCloseGameOverClickListener()
    {
    }
    
    public void ButtonShareGameOverClickListener()
    {
    }
    
    

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
    }

    public void StartGame()
    {
        ClearUI();
    }

    public void ClearMiddleUI()
    {
        GamePlayManager.Instance.SetBoardTextActive(true);
        goGameOver.SetActive(false);
    }

    public void ClearUI()
    {
        ClearMiddleUI();
    }

    /// <summary>
    /// Resets everything through ClearUI, which shows the board text and hides game over, then
    /// clears both player panels, closes the menu and hides the zoom-in button.
    /// </summary>
    public void ClearUIAll()
    {
        ClearUI();
        uiMe.ClearUI();
        uiEnemy.ClearUI();
        goMenu.SetActive(false);
        if (goButtonZoomIn.activeSelf)
            goButtonZoomIn.SetActive(false);

    }

    
   
   
    public void HideGameOver()
    {
        goGameOver.SetActive(false);
    }

    /// <summary>
    /// Reads the object's own active flag, not whether it is visible in the hierarchy.
    /// </summary>
    public bool IsShowGameOver()
    {
        return goGameOver.activeSelf;
    }
}
