/*
 * Runs a lobby choice tab with buttons that open filtered room lists, start rank matchmaking or
 * join a gold room, plus a horizontal carousel of up to six full hot rooms. Init reads the game
 * type, refreshes the range labels, builds the carousel items once, shows the tab and asks
 * SfsChessManager to find rooms. HandleLoadListRoom takes one of two paths: if a rank request is
 * pending, it turns it into an elo window for PlayNowRank; otherwise it fills the carousel from
 * sfsRoomAllList and starts a 3-second poll. ReloadListRoom refreshes each shown room. It falls
 * back to FindRoom when a room is gone, is no longer full, throws, or after ten polls. The dot
 * buttons, the swipe handler and the loader share curHotIndex, maxHotIndex and hotSize, and place
 * goHotContent at -curHotIndex * hotSize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
public class TabLLobbyChoice : MonoBehaviour
{
    [Space(20), Header("===========================================================")]
    public LLobby lLobby;
    [Space(20)]
    public VKAdsNativeUI adNativeUI;
    [Space(20), Header("List menu")]
    public Image[] imgIconElos;
    public TMPro.TMP_Text[] txtElos, txtGolds;

    [Header("Hot match")]
    public GameObject goHotPrefab;
    public GameObject goHotContent;
    public VKHandAction vkHandAction;
    public List<Button> btDots;
    public List<UILLobbyChoiceHotItem> uiHotItems;
    List<SfsRoom> curSfsRooms;

    [HideInInspector]
    public GamePlayType currentGameType;
    /// <summary>
    /// Width of one carousel page, set in FirstInit; item i sits at local x = hotSize * i.
    /// </summary>
    float hotSize;
    /// <summary>
    /// curHotIndex is the shown page, with -1 meaning "no selection yet, snap to start on next
    /// load"; maxHotIndex is how many carousel items were filled by the last load.
    /// </summary>
    int curHotIndex, maxHotIndex;
    /// <summary>
    /// Number of polls since the last list load; ReloadListRoom stops polling once it reaches 10.
    /// </summary>
    int countReload;
    /// <summary>
    /// Set by the rank button so the next HandleLoadListRoom does matchmaking instead of filling
    /// the carousel.
    /// </summary>
    bool isPlayRank;

    /// <summary>
    /// Cancelling tweens on gameObject also drops the pending delayed ReloadListRoom call, so the
    /// poll chain stops while the tab is hidden.
    /// </summary>
    private void OnDisable()
    {
        LeanTween.cancel(gameObject);
        LeanTween.cancel(goHotContent);
    }

    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
        LeanTween.cancel(goHotContent);
    }

    public void BtViewTopMatchClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Filter for hot matches, viewer only, starting at the top config's eloMin; 99999 acts as
        // no upper bound.
        var cfgRoom = DatabaseManager._gameConfig.top;
        lLobby.OpenTabRoom(new LobbyFillter()
        {
            isHotMatch = true,
            isOnlyViewer = true,
            isCoUp = currentGameType == GamePlayType.CO_UP,
            eloMin = cfgRoom.eloMin,
            eloMax = 99999,
            roomName = "",
        });
        // The rule popup shows once per user; the key is stored in the user cache before it is
        // shown.
        if (!DatabaseManager._userCache.IsTutorialShowed("highMatch"))
        {
            DatabaseManager._userCache.AddTutorial("highMatch");
            LTournamentRule.ShowRuleI2("50_PopupContents/RMV_RULE");
        }
    }

    public void BtRankMatchClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // Below the configured minimum gold, the player gets a purchase prompt, any reconnect is
        // cleared and matchmaking never starts.
        if (DatabaseManager._user.gold_money < DatabaseManager._gameConfig.rank.goldMin)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_NOTENOUGH_GOLD", "PURCHASE_NOW", "SKIP", (isOk) =>
            {
                if (isOk)
                {
                    MenuBarController.Instance.OpenTabShop(0);
                }
            });
            if (SfsChessManager.Instance != null)
            {
                SfsChessManager.Instance.ClearReconnect();
            }
            return;
        }

        // The flag must be set before FindRoom so the resulting list load is routed to the rank
        // branch of HandleLoadListRoom.
        isPlayRank = true;
        VKLayerController.Instance.ShowLoading();
        SfsChessManager.Instance.FindRoom("", null);
    }

    public void BtRoomGoldClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        lLobby.JoinGoldRoom(currentGameType == GamePlayType.CO_UP);
    }

    /// <summary>
    /// Room1 and Room2 differ only in their config entry and roomName, and they share the "roomBet"
    /// tutorial key, so the rule shows only once across both.
    /// </summary>
    public void BtRoom1ClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        var cfgRoom = DatabaseManager._gameConfig.room1;
        lLobby.OpenTabRoom(new LobbyFillter()
        {
            isHotMatch = false,
            isOnlyViewer = false,
            isCoUp = currentGameType == GamePlayType.CO_UP,
            eloMin = cfgRoom.eloMin,
            eloMax = cfgRoom.eloMax,
            goldMin = cfgRoom.goldMin,
            goldMax = cfgRoom.goldMax,
            roomName = "Room1",
        });
        if (!DatabaseManager._userCache.IsTutorialShowed("roomBet"))
        {
            DatabaseManager._userCache.AddTutorial("roomBet");
            LTournamentRule.ShowRuleI2("50_PopupContents/GM_RULE");
        }
    }

    public void BtRoom2ClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        var cfgRoom = DatabaseManager._gameConfig.room2;
        lLobby.OpenTabRoom(new LobbyFillter()
        {
            isHotMatch = false,
            isOnlyViewer = false,
            isCoUp = currentGameType == GamePlayType.CO_UP,
            eloMin = cfgRoom.eloMin,
            eloMax = cfgRoom.eloMax,
            goldMin = cfgRoom.goldMin,
            goldMax = cfgRoom.goldMax,
            roomName = "Room2",
        });
        if (!DatabaseManager._userCache.IsTutorialShowed("roomBet"))
        {
            DatabaseManager._userCache.AddTutorial("roomBet");
            LTournamentRule.ShowRuleI2("50_PopupContents/GM_RULE");
        }
    }

    public void BtInfoViewTopMatchClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LTournamentRule.ShowRuleI2("50_PopupContents/RMV_RULE");
    }

    public void BtInfoRankMatchClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LTournamentRule.ShowRuleI2("50_PopupContents/RM_RULE");
    }

    public void BtInfoGoldMatchClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LTournamentRule.ShowRuleI2("50_PopupContents/GM_RULE");
    }

    /// <summary>
    /// Jumps straight to the tapped page with a 0.5 s slide and moves the disabled-dot marker
    /// there.
    /// </summary>
    public void BtDotClickClickListener(int index)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        curHotIndex = index;
        LeanTween.moveLocalX(goHotContent, -curHotIndex * hotSize, 0.5f);
        ShowDotSelected();
    }

    public void BtCloseAdNativeClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        HideNativeAds();
    }

    public void OnHandActionListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // Back moves one page to the right and Next one page to the left; at either end the index
        // is clamped and the method returns without animating. For example, with maxHotIndex 3 and
        // curHotIndex 2, Back gives 3, which is clamped back to 2.
        switch (vkHandAction.handAction)
        {
            case VKHandAction.HandAction.Click:
                // Click forwards to the current item only when the index is inside the built item
                // list.
                if (curHotIndex >= 0 && uiHotItems != null && uiHotItems.Count > 0 && curHotIndex < uiHotItems.Count)
                {
                    uiHotItems[curHotIndex].BtItemClickListener();
                }
                break;
            case VKHandAction.HandAction.Back:
                curHotIndex++;
                if (curHotIndex >= maxHotIndex)
                {
                    curHotIndex = maxHotIndex - 1;
                    return;
                }
                LeanTween.moveLocalX(goHotContent, -curHotIndex * hotSize, 0.5f);
                ShowDotSelected();
                break;
            case VKHandAction.HandAction.Next:
                curHotIndex--;
                if (curHotIndex < 0)
                {
                    curHotIndex = 0;
                    return;
                }
                LeanTween.moveLocalX(goHotContent, -curHotIndex * hotSize, 0.5f);
                ShowDotSelected();
                break;
        }
    }

    public void Init()
    {
        MenuBarController.Instance.ShowNotify();
        // The game type must be read before HardReloadLobby, because ShowConfig picks elo and
        // icons from it.
        currentGameType = SfsChessManager._lobbyGameType;
        HardReloadLobby();
        countReload = 0;

        // Carousel items are built only once; later Init calls reuse them.
        if (uiHotItems == null || uiHotItems.Count <= 0)
        {
            FirstInit();
        }

        gameObject.SetActive(true);
        SfsChessManager.Instance.FindRoom();
        ShowNativeAds();
    }

    /// <summary>
    /// Fills only the first menu entry, choosing room1 or room2 by the player's elo for the current
    /// game type. For example, with room1.eloMax 1200 and an elo of 1500, the room2 icon and "&gt;
    /// eloMin" are shown.
    /// </summary>
    public void ShowConfig()
    {
        var myElo = DatabaseManager._user.elo;
        if (currentGameType == GamePlayType.CO_UP)
        {
            myElo = DatabaseManager._user.elo_up;
        }

        var cfgElo = DatabaseManager._gameConfig;
        if (myElo <= cfgElo.room1.eloMax)
        {
            if (currentGameType == GamePlayType.CO_UP)
            {
                imgIconElos[0].sprite = AssetManager.Instance.GetEloCoUpById(cfgElo.room1.icon);
            }
            else
            {
                imgIconElos[0].sprite = AssetManager.Instance.GetEloCoNguaById(cfgElo.room1.icon);
            }
            txtElos[0].text = $"{cfgElo.room1.eloMin} - {cfgElo.room1.eloMax}";
            txtGolds[0].text = $"{VKCommon.ConvertStringMoney(cfgElo.room1.goldMin)} - {VKCommon.ConvertStringMoney(cfgElo.room1.goldMax)}";
        }
        else
        {
            if (currentGameType == GamePlayType.CO_UP)
            {
                imgIconElos[0].sprite = AssetManager.Instance.GetEloCoUpById(cfgElo.room2.icon);
            }
            else
            {
                imgIconElos[0].sprite = AssetManager.Instance.GetEloCoNguaById(cfgElo.room2.icon);
            }
            txtElos[0].text = $"> {cfgElo.room2.eloMin}";
            txtGolds[0].text = $"{VKCommon.ConvertStringMoney(cfgElo.room2.goldMin)} - {VKCommon.ConvertStringMoney(cfgElo.room2.goldMax)}";
        }
    }

    void FirstInit()
    {
        // For example, a rect width of 1080 gives hotSize 1044, so the six items sit at x = 0,
        // 1044, 2088 and so on. Dots stay hidden until a load fills items.
        Vector2 vector2 = VKNotifyController.Instance.GetRectSize();
        hotSize = vector2.x - 36;
        curHotIndex = 0;
        uiHotItems = new List<UILLobbyChoiceHotItem>();
        for (int i = 0; i < 6; i++)
        {
            uiHotItems.Add(VKCommon.CreateGameObject<UILLobbyChoiceHotItem>(goHotPrefab, goHotContent, false));
            uiHotItems[i].transform.localPosition = new Vector3(hotSize * i, 0, 0);
        }
        btDots.ForEach(a => a.gameObject.SetActive(false));
    }

    /// <summary>
    /// Hides ads, stops tweens and the poll chain, and hides the tab with all its items and dots.
    /// </summary>
    public void ClearUI()
    {
        HideNativeAds();
        LeanTween.cancel(gameObject);
        LeanTween.cancel(goHotContent);
        gameObject.SetActive(false);
        uiHotItems.ForEach(a => a.gameObject.SetActive(false));
        btDots.ForEach(a => a.gameObject.SetActive(false));
    }

    public void HandleLoadListRoom()
    {
        // Builds a matchmaking window around the player's elo of -eloDv up to +eloDv+eloGo. For
        // example, 1700 falls in the ≥1600 band and gives 1400–2200; 1000 uses the default and
        // gives 800–1200; 800 gives eloDv 250, so 550–1050. Below 850 the upper bound is always
        // 1050.
        if (isPlayRank)
        {
            isPlayRank = false;
            int myElo = currentGameType == GamePlayType.CO_UP ? DatabaseManager._user.elo_up : DatabaseManager._user.elo;
            int eloMin = 0, eloMax = 99999, eloDv = 200, eloGo = 0;
            if (myElo >= 2200)
            {
                eloDv = 800;
            }
            else if (myElo >= 1800)
            {
                eloDv = 500;
            }
            else if (myElo >= 1600)
            {
                eloDv = 300;
                eloGo = 200;
            }
            else if (myElo >= 1300)
            {
                eloDv = 200;
                eloGo = 150;
            }
            else if (myElo < 850)
            {
                eloDv = 1050 - myElo;
            }
            eloMin = myElo - eloDv;
            eloMax = myElo + eloDv + eloGo;
            SfsChessManager.Instance.PlayNowRank(currentGameType == GamePlayType.CO_UP, eloMin, eloMax);
            return;
        }

        // An inactive first item means nothing is on screen, so the index is reset and the content
        // snaps back to the start below.
        if (!uiHotItems[0].gameObject.activeSelf)
        {
            curHotIndex = -1;
        }

        var sfsRoomAll = SfsChessManager.Instance.sfsRoomAllList;
        // Tries argument 1700 first; if that yields three or fewer rooms it retries with 1600,
        // then with 1500 if two or fewer remain.
        var sfsRoomHots = sfsRoomAll.FindHotRoomsFull(1700);
        if (sfsRoomHots.Count <= 3)
        {
            sfsRoomHots = sfsRoomAll.FindHotRoomsFull(1600);
        }
        if (sfsRoomHots.Count <= 2)
        {
            sfsRoomHots = sfsRoomAll.FindHotRoomsFull(1500);
        }
        btDots.ForEach(a => a.gameObject.SetActive(false));
        uiHotItems.ForEach(a => a.gameObject.SetActive(false));
        maxHotIndex = 0;
        // Fills at most as many rooms as there are built items; btDots must have at least that
        // many entries, since the dot with the same index is enabled.
        for (int i = 0; i < sfsRoomHots.Count; i++)
        {
            if (i >= uiHotItems.Count) break;
            uiHotItems[i].LoadItem(sfsRoomHots[i], new Vector2(hotSize, 190));
            btDots[i].gameObject.SetActive(true);
            maxHotIndex++;
        }
        // Keeps the page valid after the list changes. With no prior selection it snaps to page 0;
        // if the list shrank it moves to the last page. With zero rooms, curHotIndex becomes -1
        // and ShowDotSelected selects nothing.
        if (curHotIndex < 0)
        {
            curHotIndex = 0;
            goHotContent.transform.localPosition = new Vector3(0, 0, 0);
        }
        else if (curHotIndex >= maxHotIndex)
        {
            curHotIndex = maxHotIndex - 1;
            goHotContent.transform.localPosition = new Vector3(-curHotIndex * hotSize, 0, 0);
        }
        ShowDotSelected();

        // Cancelling first keeps only one poll chain alive when the list is loaded again.
        countReload = 0;
        LeanTween.cancel(gameObject);
        LeanTween.delayedCall(gameObject, 3f, () =>
        {
            ReloadListRoom();
        });
    }

    /// <summary>
    /// Each poll either schedules the next one in 3 s or ends the chain by calling FindRoom.
    /// </summary>
    void ReloadListRoom()
    {
        if (countReload >= 10)
        {
            SfsChessManager.Instance.FindRoom();
            return;
        }
        countReload++;
        try
        {
            bool isReloadList = false;
            for (int i = 0; i < uiHotItems.Count; i++)
            {
                var obj = uiHotItems[i];
                // The whole list is reloaded if any shown room has no room object, is not found by
                // id on the server, or is no longer full; otherwise the item's data and display
                // are refreshed in place.
                if (obj.gameObject.activeSelf && obj.sfsRoom != null)
                {
                    if (obj.sfsRoom.room == null)
                    {
                        isReloadList = true;
                        break;
                    }
                    var sfsRoom = SfsChessManager.Instance.GetRoomById(obj.sfsRoom.room.Id);
                    if (sfsRoom == null)
                    {
                        isReloadList = true;
                        break;
                    }
                    obj.sfsRoom.Reload(sfsRoom);
                    if (!obj.sfsRoom.sfsRoomDetail.IsFull())
                    {
                        isReloadList = true;
                        break;
                    }
                    obj.ReloadRoom();
                }
            }

            if (isReloadList)
            {
                SfsChessManager.Instance.FindRoom();
            }
            else
            {
                LeanTween.delayedCall(gameObject, 3f, () =>
                {
                    ReloadListRoom();
                });
            }
        }
        catch
        {
            // Any exception during a refresh also ends polling with a fresh room search.
            SfsChessManager.Instance.FindRoom();
        }
    }

    /// <summary>
    /// Every dot is enabled except the current page's, which is disabled to mark the selection; a
    /// negative index leaves all dots enabled.
    /// </summary>
    public void ShowDotSelected()
    {
        btDots.ForEach(a => a.interactable = true);
        if (curHotIndex < 0)
        {
            return;
        }
        btDots[curHotIndex].interactable = false;
    }

    /// <summary>
    /// Requests rooms, reports the user's position as "LLobby", logs the screen view and refreshes
    /// the range labels.
    /// </summary>
    public void HardReloadLobby()
    {
        SfsChessManager.Instance.FindRoom();
        SfsChessManager.Instance.UpdateUserPosition("LLobby");
        VKAnalytics.TrackScreenView("LLobbyChoice");
        ShowConfig();
    }

    public void ShowNativeAds()
    {
        // A native ad is shown only when the ads manager reports one available.
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            VKAdsManager.Instance.ShowAdNative(adNativeUI);
        }
    }

    public void HideNativeAds()
    {
        // Hides the native ad only if its UI is currently active.
        if (adNativeUI.gameObject.activeSelf)
        {
            adNativeUI.HideAds();
            adNativeUI.gameObject.SetActive(false);
        }
    }
}
