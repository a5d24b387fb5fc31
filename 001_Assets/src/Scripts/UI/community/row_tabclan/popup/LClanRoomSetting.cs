/*
 * Edits the timing, piece type and password of one clan room slot and saves them through the web
 * service. It can also delete the saved config or the live server room. Init must be called with
 * the list item first. It takes the item's stored config or a default, overlays the user's cached
 * timing choices, and fills the dropdowns, the tab slide, the piece-type buttons and the password
 * field. The save and delete buttons set isRemove and send a clanRoomConfig request.
 * OnWebServiceResponse is registered only while the layer is shown; it reads isRemove to either
 * clear or apply the config on the item, refreshes the item and closes the layer.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;

public class LClanRoomSetting : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public Button btRemoveRoom;

    [Space(20)]
    public VKButtonSlide vkTabSlide;

    [Space(20)]
    public Dropdown dropGameTime;
    public Dropdown dropTurnTime;
    public Dropdown dropOverTime;
    public Dropdown dropAddTime;

    [Space(20)]
    public GameObject goDropOverTime;
    public GameObject goDropAddTime;

    [Space(20)]
    public InputField inpPassword;

    [Space(20)]
    public Button btEditCoNgua;
    public Button btEditCoUp;

    /// <summary>
    /// This is the item whose clanRoomData.clanRoom is updated when the server confirms a save or a
    /// delete.
    /// </summary>
    private UITabClanMainItem uiRoomItem;
    private SCreateRoomConfig config;
    private DClanRoomConfig roomConfig;
    private SfsRoom sfsRoom;
    private int clanId;
    private int roomId;
    /// <summary>
    /// Set just before each request so the shared response handler knows whether a delete or a save
    /// finished.
    /// </summary>
    private bool isRemove;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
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
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    public void BtBackClickListener()
    {
        this.Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtSaveConfigClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // The password is stored Base64-encoded, and Init decodes it back for display.
        this.roomConfig.roomPass = VKCommon.Base64Encode(this.inpPassword.text);
        this.roomConfig.gameTime = this.config.gameTimes[this.dropGameTime.value];
        this.roomConfig.turnTime = this.config.turnTimes[this.dropTurnTime.value];
        // Tab 0 is overtime mode and tab 1 is add-time mode. Only one of addTime and
        // addEndGameTime is kept non-zero, which matches how Init picks the tab from addTime > 0.
        if (vkTabSlide.currentIndex == 0)
        {
            this.roomConfig.addTime = 0;
            this.roomConfig.addEndGameTime = this.config.overTimes[this.dropOverTime.value];
        }
        else
        {
            this.roomConfig.addTime = this.config.addTimes[this.dropAddTime.value];
            this.roomConfig.addEndGameTime = 0;
        }

        // The selected piece-type button is the non-interactable one, so a non-interactable
        // btEditCoUp means isCoUp is true.
        roomConfig.isCoUp = !btEditCoUp.interactable;
        SUserCache cache = DatabaseManager._userCache;
        if (cache != null)
        {
            // Timing and isCoUp are cached so the next Init starts from these choices. The
            // password is not cached.
            cache.roomClanSetting = new SUserCacheRoomConfig()
            {
                gameTime = roomConfig.gameTime,
                turnTime = roomConfig.turnTime,
                addTime = roomConfig.addTime,
                addEndGameTime = roomConfig.addEndGameTime,
                isCoUp = roomConfig.isCoUp
            };
        }
        isRemove = false;
        VKLayerController.Instance.ShowLoading();
        // The config is sent as JSON, and the layer stays open under the loading overlay until the
        // clanRoomConfig response arrives.
        GameWebService.SendClanRoomConfig(clanId.ToString(), roomId, JsonMapper.ToJson(roomConfig));
    }

    public void BtDelConfigClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        isRemove = true;
        VKLayerController.Instance.ShowLoading();
        // An empty config string is sent for a delete. On success the handler sets the item's
        // clanRoom to null.
        GameWebService.SendClanRoomConfig(clanId.ToString(), roomId, "");
    }

    public void BtRemoveRoomClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LPopup.OpenPopup("REMOVE_ROOM", "1_CLAN/CL_REMOVE_ROOM_CONFIRM", "OK", "CANCEL", (bool isOk) =>
        {
            if (isOk)
            {
                // This deletes the live server room by id, which is separate from the stored
                // config. The button for it is shown only when Init found a server room.
                SfsChessManager.Instance.SendDeleteClanRoom(sfsRoom.room.Id);
            }
        });
    }

    public void BtEditGameTypeClickListener(Button btSelected)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Together these lines keep exactly one of the two buttons non-interactable, which marks
        // the selection.
        btSelected.interactable = false;
        if (btSelected == this.btEditCoNgua)
        {
            this.btEditCoUp.interactable = true;
        }
        else
        {
            this.btEditCoNgua.interactable = true;
        }
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus wss = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "clanRoomConfig":
                {
                    VKLayerController.Instance.HideLoading();
                    // Any other status only hides the loading overlay and leaves the layer open
                    // for another try.
                    if (wss == VKWebServiceStatus.OK)
                    {
                        uiRoomItem.clanRoomData.clanRoom = isRemove ? null : roomConfig;
                        uiRoomItem.LoadSfsRoom();
                        VKNotifyController.Instance.AddNotify(isRemove?"1_CLAN/CL_ROOM_DELCONFIG_SUCCESS":"1_CLAN/CL_ROOM_CONFIG_SUCCESS", VKNotifyController.TypeNotify.Success);
                        Close();
                    }
                }
                break;
        }
    }

    public void Init(UITabClanMainItem uiItem,string clanId)
    {
        uiRoomItem = uiItem;
        roomConfig = uiItem.clanRoomData.clanRoom;
        sfsRoom = uiItem.sfsRoom;

        // int.Parse throws if clanId is not numeric.
        this.clanId = int.Parse(clanId);
        roomId = uiItem.clanRoomData.index;

        // The create-room option lists are loaded once and reused on later Init calls.
        if (config == null)
        {
            config = DatabaseManager._createRoomConfig.GetClanConfig();
        }
        btRemoveRoom.gameObject.SetActive(sfsRoom != null);
        if (roomConfig == null)
        {
            // These are the defaults for a slot with no saved config: gameTime 900, turnTime 300,
            // no add time and no password.
            roomConfig = new DClanRoomConfig()
            {
                roomPass = "",
                roomBet = 0,
                gameTime = 900,
                turnTime = 300,
                addTime = 0,
                addEndGameTime = 0,
                isRankMatch = false,
                isMasterRed = true,
                isCoUp = false,
                clanId = this.clanId,
                isClan = true
            };
        }
        SUserCache cache = DatabaseManager._userCache;
        // Cached timing and isCoUp override both a saved and a default config, so the form
        // reflects the last values this user saved.
        if (cache != null && cache.roomClanSetting != null)
        {
            roomConfig.gameTime = cache.roomClanSetting.gameTime;
            roomConfig.turnTime = cache.roomClanSetting.turnTime;
            roomConfig.addTime = cache.roomClanSetting.addTime;
            roomConfig.addEndGameTime = cache.roomClanSetting.addEndGameTime;
            roomConfig.isCoUp = cache.roomClanSetting.isCoUp;
        }
        // addTime > 0 selects tab 1, otherwise tab 0, and only the matching dropdown is shown.
        vkTabSlide.Init(roomConfig.addTime > 0 ? 1 : 0);
        goDropAddTime.SetActive(vkTabSlide.currentIndex == 1);
        goDropOverTime.SetActive(vkTabSlide.currentIndex == 0);

        List<string> ls = new List<string>();
        int selected = 0;
        for (int i = 0; i < config.gameTimes.Count; i++)
        {
            ls.Add(VKCommon.ConvertIntegerToTimeString(config.gameTimes[i]));
        }
        selected = config.gameTimes.IndexOf(roomConfig.gameTime);
        // A value not in the list falls back to index 2. For example, a cached gameTime missing
        // from gameTimes selects the third entry.
        if (selected < 0 || selected >= config.gameTimes.Count) selected = 2;
        VKCommon.LoadDropDownMenu(ls, dropGameTime, selected, false);

        ls = new List<string>();
        for (int i = 0; i < config.turnTimes.Count; i++)
        {
            ls.Add(VKCommon.ConvertIntegerToTimeString(config.turnTimes[i]));
        }
        selected = config.turnTimes.IndexOf(roomConfig.turnTime);
        if (selected < 0 || selected >= config.turnTimes.Count) selected = 2;
        VKCommon.LoadDropDownMenu(ls, dropTurnTime, selected, false);

        ls = new List<string>();
        for (int i = 0; i < config.overTimes.Count; i++)
        {
            ls.Add(VKCommon.ConvertIntegerToTimeString(config.overTimes[i]));
        }
        selected = config.overTimes.IndexOf(roomConfig.addEndGameTime);
        // Overtime falls back to the last entry instead.
        if (selected < 0 || selected >= config.overTimes.Count) selected = config.overTimes.Count - 1;
        VKCommon.LoadDropDownMenu(ls, dropOverTime, selected, false);

        ls = new List<string>();
        for (int i = 0; i < config.addTimes.Count; i++)
        {
            ls.Add(VKCommon.ConvertIntegerToTimeString(config.addTimes[i], true));
        }
        selected = config.addTimes.IndexOf(roomConfig.addTime);
        // Add time falls back to the second-to-last entry, and its labels are built with the extra
        // true flag.
        if (selected < 0 || selected >= config.addTimes.Count) selected = config.addTimes.Count - 2;
        VKCommon.LoadDropDownMenu(ls, dropAddTime, selected, false);

        // Example: isCoUp true leaves btEditCoUp non-interactable, which BtSaveConfigClickListener
        // reads back as isCoUp true.
        btEditCoNgua.interactable = roomConfig.isCoUp;
        btEditCoUp.interactable = !roomConfig.isCoUp;
        // An empty stored password shows as an empty field; any other value is Base64-decoded.
        inpPassword.text = string.IsNullOrEmpty(roomConfig.roomPass) ? "" : VKCommon.Base64Decode(roomConfig.roomPass);
    }

    public void OnTabTypeChange()
    {
        goDropOverTime.SetActive(vkTabSlide.currentIndex == 0);
        goDropAddTime.SetActive(vkTabSlide.currentIndex != 0);
        VKAudioController.Instance.PlaySound("tabclick_1");
    }
}
