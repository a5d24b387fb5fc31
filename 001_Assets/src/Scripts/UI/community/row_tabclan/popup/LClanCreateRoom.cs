/*
 * Collects time settings for a new clan room, then creates the room through SfsChessManager once
 * the popup has finished closing. Init builds an SfsRoomConfig from the clan room data with
 * default times, overrides them with the user's last clan room choices from the cache, and fills
 * four dropdowns from the clan create-room config. BtCreateClickListener copies the dropdown picks
 * back into that config, saves them to the cache for next time, sets actionCreate and closes;
 * OnLayerPopupCloseDone then performs the creation. The tab slide chooses between an overtime mode
 * and an added-time mode, and two buttons act as a pair that sets the isCoUp flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LClanCreateRoom : VKLayer
{
    [Header("===========================================================")]
    [Space(20)] public VKButtonSlide vkTabSlide;

    [Space(20)] public Dropdown dropGameTime;
    public Dropdown dropTurnTime;
    public Dropdown dropOverTime;
    public Dropdown dropAddTime;

    [Space(20)] public GameObject goDropOverTime;
    public GameObject goDropAddTime;

    [Space(20)] public Button btEditCoNgua;
    public Button btEditCoUp;

    /// <summary>
    /// Fetched once per layer instance and reused by later Init calls; its four lists also back the
    /// dropdown indices read in BtCreateClickListener.
    /// </summary>
    private SCreateRoomConfig config;
    private SfsRoomConfig sfsRoomConfig;
    private ClanRoomData clanRoomData;
    private int clanId;
    /// <summary>
    /// Set only by the create button and reset on each show, so closing through the back button
    /// never creates a room.
    /// </summary>
    private bool actionCreate;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        actionCreate = false;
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
    }

    public override void OnLayerPopupCloseDone()
    {
        base.OnLayerPopupCloseDone();

        // Creation waits until the close has finished, and the flag is cleared first so one click
        // creates one room.
        if (actionCreate)
        {
            actionCreate = false;
            SfsChessManager.Instance.CreateRoom(sfsRoomConfig, "clans", "");
        }
    }

    #region BUTTON LISTENER
    public void BtBackClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtCreateClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // game time
        sfsRoomConfig.gameTime = config.gameTimes[dropGameTime.value];
        // Dropdown values are positions in the same config lists Init used to build the options,
        // so they map straight back to the configured times.
        sfsRoomConfig.turnTime = config.turnTimes[dropTurnTime.value];

        // Tab 0 uses an overtime value and tab 1 uses an addTimes value, and the other one is
        // forced to 0; Init relies on this to reopen the same tab, because it picks tab 1 only
        // when addTime is positive.
        if (vkTabSlide.currentIndex == 0)
        {
            sfsRoomConfig.addTime = 0;
            sfsRoomConfig.addEndGameTime = config.overTimes[dropOverTime.value];
        }
        else
        {
            sfsRoomConfig.addTime = config.addTimes[dropAddTime.value];
            sfsRoomConfig.addEndGameTime = 0;
        }

        // co ngua up
        sfsRoomConfig.isCoUp = !btEditCoUp.interactable;

        // cache
        var dCache = DatabaseManager._userCache;
        // The selected button of the pair is the non-interactable one, so isCoUp is true when
        // btEditCoUp was chosen; settings are cached only when a user cache exists.
        if (dCache != null)
        {
            dCache.roomClan = new SUserCacheRoomConfig()
            {
                gameTime = sfsRoomConfig.gameTime,
                turnTime = sfsRoomConfig.turnTime,
                addTime = sfsRoomConfig.addTime,
                addEndGameTime = sfsRoomConfig.addEndGameTime,
                isCoUp = sfsRoomConfig.isCoUp
            };
        }

        // finish
        actionCreate = true;
        // Closing leads to OnLayerPopupCloseDone, which sees actionCreate and creates the room.
        Close();
    }

    public void BtEditGameTypeClickListener(Button btSelected)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // The two buttons behave like radio buttons: the clicked one is disabled to mark it as the
        // current choice, and the other is enabled again.
        btSelected.interactable = false;
        if (btSelected == btEditCoNgua) btEditCoUp.interactable = true;
        else btEditCoNgua.interactable = true;
    }
    #endregion

    #region DATA ACTION
    public void Init(ClanRoomData clanRoomData, int clanId)
    {
        this.clanRoomData = clanRoomData;
        this.clanId = clanId;

        // Config.
        if (config == null)
        {
            config = DatabaseManager._createRoomConfig.GetClanConfig();
        }

        // These defaults apply only when there is no cached roomClan; roomBet, the password and
        // the rank and clan fields are not taken from the cache.
        sfsRoomConfig = new SfsRoomConfig()
        {
            roomName = clanRoomData.roomName,
            description = "",
            roomPass = "",
            roomBet = 0,
            gameTime = 900,
            turnTime = 300,
            addTime = 0,
            addEndGameTime = 0,
            isRankMatch = false,
            isCoUp = false,
            clanId = this.clanId,
            isClan = true,
            clanRoomId = clanRoomData.index
        };

        // Load cache.
        var dCache = DatabaseManager._userCache;
        if (dCache != null && dCache.roomClan != null)
        {
            sfsRoomConfig.gameTime = dCache.roomClan.gameTime;
            sfsRoomConfig.turnTime = dCache.roomClan.turnTime;
            sfsRoomConfig.addTime = dCache.roomClan.addTime;
            sfsRoomConfig.addEndGameTime = dCache.roomClan.addEndGameTime;
            sfsRoomConfig.isCoUp = dCache.roomClan.isCoUp;
        }

        // Setting UI.
        vkTabSlide.Init((sfsRoomConfig.addTime > 0) ? 1 : 0);

        // A cached added-time room has a positive addTime, so it reopens on tab 1 with the
        // matching dropdown shown.
        goDropAddTime.SetActive((vkTabSlide.currentIndex == 1));
        goDropOverTime.SetActive((vkTabSlide.currentIndex == 0));

        // Data dropdown.
        List<string> sls = new List<string>();
        int index = 0;

        for (int i = 0; i < config.gameTimes.Count; i++)
        {
            sls.Add(VKCommon.ConvertIntegerToTimeString(config.gameTimes[i]));
        }
        // A value missing from the list, such as a cached time that is no longer offered, falls
        // back to the third option.
        index = config.gameTimes.IndexOf(sfsRoomConfig.gameTime);
        if (index < 0 || index >= config.gameTimes.Count)
        {
            index = 2;
        }
        VKCommon.LoadDropDownMenu(sls, dropGameTime, index);

        sls = new List<string>();
        for (int i = 0; i < config.turnTimes.Count; i++)
        {
            sls.Add(VKCommon.ConvertIntegerToTimeString(config.turnTimes[i]));
        }
        index = config.turnTimes.IndexOf(sfsRoomConfig.turnTime);
        if (index < 0 || index >= config.turnTimes.Count)
        {
            index = 2;
        }
        VKCommon.LoadDropDownMenu(sls, dropTurnTime, index);

        sls = new List<string>();
        for (int i = 0; i < config.overTimes.Count; i++)
        {
            sls.Add(VKCommon.ConvertIntegerToTimeString(config.overTimes[i]));
        }
        // The overtime dropdown falls back to the last option instead; for example, with four
        // entries and an addEndGameTime of 0 that is not listed, index 3 is selected.
        index = config.overTimes.IndexOf(sfsRoomConfig.addEndGameTime);
        if (index < 0 || index >= config.overTimes.Count)
        {
            index = config.overTimes.Count - 1;
        }
        VKCommon.LoadDropDownMenu(sls, dropOverTime, index);

        sls = new List<string>();
        for (int i = 0; i < config.addTimes.Count; i++)
        {
            sls.Add(VKCommon.ConvertIntegerToTimeString(config.addTimes[i], true));
        }
        // The added-time dropdown falls back to the second-to-last option; for example, with five
        // entries and an addTime of 0 that is not listed, index 3 is selected.
        index = config.addTimes.IndexOf(sfsRoomConfig.addTime);
        if (index < 0 || index >= config.addTimes.Count)
        {
            index = config.addTimes.Count - 2;
        }
        VKCommon.LoadDropDownMenu(sls, dropAddTime, index);

        // co ngua.
        btEditCoNgua.interactable = sfsRoomConfig.isCoUp;
        // The chosen button is disabled, so an isCoUp of true leaves btEditCoUp non-interactable,
        // which BtCreateClickListener reads back as isCoUp.
        btEditCoUp.interactable = !sfsRoomConfig.isCoUp;
    }

    public void OnTabTypeChange()
    {
        // Only one of the two dropdown groups is visible at a time, matching which value
        // BtCreateClickListener reads for the current tab.
        goDropOverTime.SetActive((vkTabSlide.currentIndex == 0));
        goDropAddTime.SetActive((vkTabSlide.currentIndex != 0));

        VKAudioController.Instance.PlaySound("tabclick_1");
    }
    #endregion
}
