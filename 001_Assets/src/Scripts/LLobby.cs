/*
 * Lobby layer that switches between a choice tab and a room tab. It listens for room-list updates
 * from SfsChessManager while shown and forwards them to whichever tab is active. When the lobby
 * game type is CO_UP, showing the layer goes straight to a gold room chosen by the user's rating.
 * Otherwise it opens the choice tab. Hiding the layer clears the user position, unsubscribes,
 * restores the frame-rate setting and removes the game layer.
 */
using Sfs2X.Util;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LLobby : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public TabLLobbyChoice tabChoice;
    public TabLLobbyRoom tabRoom;
    [Space(20)]
    public GameObject goFbContent;
    [Space(20)]
    public GameObject goChat;
    public GameObject goChatNotify;
    [HideInInspector]
    public LGamePlay lGamePlay;
    public int maxNameLength;
    GamePlayType clickPlayNowType;

    public override void StartLayer()
    {
        base.StartLayer();
        VKGameConfig.Instance.SetTargetFarmeRate(true);
        // The name length limit is 16 on iPad and 10 elsewhere.
        maxNameLength = VKLayerController.Instance.IsIpad() ? 16 : 10;
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        MenuBarController.Instance.ShowMenu(this, false);
        MenuBarController.Instance.HideSelected();
        // HideLayer removes this subscription. The two calls must stay paired so that repeated
        // show/hide cycles do not add duplicate handlers.
        SfsChessManager.Instance.OnFindRoomDone += HandleLoadListRoom;

        if (SfsChessManager._lobbyGameType == GamePlayType.CO_UP)
        {
            ClearUI();
            JoinGoldRoom(true);
        }
        else
        {
            OpenTabChoice();
        }

        VKAnalytics.TrackScreenView("LLobby");
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
        MenuBarController.Instance.ShowMenu(this, false);
        MenuBarController.Instance.HideSelected();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
        tabChoice.adNativeUI.Enable();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
        tabChoice.adNativeUI.Disable();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        SfsChessManager.Instance.UpdateUserPosition("");
        SfsChessManager.Instance.OnFindRoomDone -= HandleLoadListRoom;
        VKGameConfig.Instance.SetTargetFarmeRate(false);
        ClearUI();
        VKLayerController.Instance.RemoveLayerGame();
    }

    //Listener ==========================================================================

    public void BtChatClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        SfsChessManager.Instance.SendGetChatLobby();
    }

    public void BtCoTuongPlayNowClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        clickPlayNowType = GamePlayType.CO_NGUA;
        tabChoice.currentGameType = GamePlayType.CO_NGUA;
        // Play-now for this mode goes through the choice tab's ranked-match handler, with its game
        // type set first.
        tabChoice.BtRankMatchClickListener();
    }

    public void BtCoUpPlayNowClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        clickPlayNowType = GamePlayType.CO_UP;
        // JoinGoldRoom must run first so that the room tab is initialised with a filter before its
        // play-now handler runs. If the room tab is already active, OpenTabRoom returns early and
        // keeps its existing filter.
        JoinGoldRoom(true);
        tabRoom.BtPlayNowClickListener();
    }

    public void OpenTabChoice()
    {
        // Returns early when the tab is already open, so a second call does not clear or re-init
        // it.
        if (tabChoice.gameObject.activeSelf) return;

        ClearUI();
        tabChoice.Init();
    }

    public void OpenTabRoom(LobbyFillter fillter)
    {
        if (tabRoom.gameObject.activeSelf) return;

        ClearUI();
        tabRoom.Init(fillter);
    }

    /// <summary>
    /// Uses elo_up for CO_UP and elo otherwise. Room2 is chosen only when the rating is above
    /// room1.eloMax. For example, with room1.eloMax 1500, a rating of 1600 gets Room2's limits and
    /// name, and 1500 stays in Room1.
    /// </summary>
    public void JoinGoldRoom(bool isCoUp)
    {
        int _elo = DatabaseManager._user.elo;
        if (isCoUp)
        {
            _elo = DatabaseManager._user.elo_up;
        }

        string _roomName = "Room1";
        SGameZoneConfig config = DatabaseManager._gameConfig.room1;

        if (_elo > DatabaseManager._gameConfig.room1.eloMax)
        {
            config = DatabaseManager._gameConfig.room2;
            _roomName = "Room2";
        }

        OpenTabRoom(new LobbyFillter()
        {
            isHotMatch = false,
            isOnlyViewer = false,
            isCoUp = isCoUp,
            eloMin = config.eloMin,
            eloMax = config.eloMax,
            goldMin = config.goldMin,
            goldMax = config.goldMax,
            roomName = _roomName
        });

        //Room1/2 tutorial
        if (!DatabaseManager._userCache.IsTutorialShowed("roomBet"))
        {
            // The tutorial is marked as shown before the delayed call, so the rule popup appears
            // only once per user cache, 0.5 s after the room tab opens.
            DatabaseManager._userCache.AddTutorial("roomBet");

            LeanTween.delayedCall(0.5f, () =>
            {
                LTournamentRule.ShowRuleI2("50_PopupContents/GM_RULE");
            });
        }
    }

    public void ClearUI()
    {
        // Only tabs that are currently active are cleared. The same pattern applies to the
        // handlers below.
        if (tabChoice.gameObject.activeSelf) tabChoice.ClearUI();
        if (tabRoom.gameObject.activeSelf) tabRoom.ClearUI();
    }
    
    public void ShowChatNotify()
    {
        goChatNotify.SetActive(true);
    }

    public void HideChatNotify()
    {
        goChatNotify.SetActive(false);
    }

    public void AddBubble(SfsMessage sfsMsg)
    {
    }

    private void HandleLoadListRoom()
    {
        if (tabChoice.gameObject.activeSelf) tabChoice.HandleLoadListRoom();
        if (tabRoom.gameObject.activeSelf) tabRoom.HandleLoadListRoom();
    }

    public void HardReloadLobby()
    {
        if (tabChoice.gameObject.activeSelf) tabChoice.HardReloadLobby();
        if (tabRoom.gameObject.activeSelf) tabRoom.HardReloadLobby();
    }
}
