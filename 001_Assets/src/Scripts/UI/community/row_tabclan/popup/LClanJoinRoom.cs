/*
 * Routes a clan room entry to one of three outcomes: enter the existing chess server room, ask for
 * a password, or create the room. The popup itself is also a search-by-id form. JoinRoom is the
 * entry point. It may open this layer and call InitShowPass, and the buttons on that form later
 * re-enter JoinRoom with the password bypassed or call CreateRoom. InitGoRoom resets the popup to
 * the plain search form, whose join button looks the id up through the community layer and then
 * also goes through JoinRoom. The clanRoomData, isClanMaster and clanId fields are filled only by
 * InitShowPass and read by the password-form buttons, so those buttons need InitShowPass to have
 * run first.
 */
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LClanJoinRoom : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public InputField inpRoomId;
    public InputField inpRoomPass;
    public GameObject goDesc;
    public GameObject goBtJoin;
    public GameObject goBtJoinCreate;
    public GameObject goBtJoinPlay;
    public GameObject goBtJoinView;
    public RectTransform rectContain;
    public float sizeYNormal;
    public float sizeYPass;
    public float sizeYPassView;

    private ClanRoomData clanRoomData;
    private bool isClanMaster;
    private int clanId;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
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

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        this.Close();
    }

    public void BtJoinClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        var popup = VKLayerController.Instance.GetLayer<LCommunity>();
        // The typed text is matched as a room id against the clan main tab's list. A null result
        // means no such room is in that list, and the popup stays open.
        var findRoom = popup.tabClan.tabClanMain.FindClanRoomDataById(inpRoomId.text);
        if (findRoom == null)
        {
            LPopup.OpenPopup("NOTIFICATION", "1_CLAN/CL_ROOM_FIND_NONE", true);
            return;
        }
        // int.Parse throws a FormatException if the clan info holds a non-numeric clan_id.
        JoinRoom(findRoom,popup.tabClan.tabClanMain.isClanMaster, int.Parse(popup.tabClan.tabClanMain.dClanInfo.clan_id));
    }

    public void BtJoinCreateClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        var inpPass = inpRoomPass.text;
        // The typed text is Base64-encoded before the comparison, so roomPass is held in encoded
        // form. An empty field compares as the empty string.
        inpPass = string.IsNullOrEmpty(inpPass) ? "" : VKCommon.Base64Encode(inpPass);
        if (inpPass.Equals(this.clanRoomData.clanRoom.roomPass))
        {
            this.Close();
            // A matching password on a room with no server room yet creates the room from the
            // stored clan config.
            CreateRoom(this.clanRoomData, isClanMaster, clanId);
        }
        else
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/JP_WRONG_PASS", true);
        }
    }

    public void BtJoinPlayClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        var inpPass = inpRoomPass.text;
        inpPass = string.IsNullOrEmpty(inpPass) ? "" : VKCommon.Base64Encode(inpPass);
        if (inpPass.Equals(this.clanRoomData.clanRoom.roomPass))
        {
            this.Close();
            // ignorePass true makes JoinRoom skip its password branch, so the check just done here
            // is not repeated.
            JoinRoom(this.clanRoomData,isClanMaster, clanId, true);
        }
        else
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/JP_WRONG_PASS", true);
        }
    }

    public void BtJoinViewClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // The room is looked up again by name at click time. If it has disappeared since the form
        // opened, a notification is shown instead.
        Room sfsRoom = SfsChessManager.Instance.GetRoomByName(this.clanRoomData.roomName);
        if (sfsRoom != null)
        {
            this.Close();
            SfsChessManager.Instance.JoinRoomGame(sfsRoom.Id, "", true, true);
        }
        else
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED", true);
        }
    }

    public void InitGoRoom()
    {
        ClearUI();
    }

    public void InitShowPass(ClanRoomData clanRoomData, bool isClanMaster,int clanId, bool joinCreate)
    {
        this.clanRoomData = clanRoomData;
        this.isClanMaster = isClanMaster;
        this.clanId = clanId;
        // The id field shows the room index and is locked, so the password form keeps referring to
        // the room passed in.
        this.inpRoomId.text = clanRoomData.index.ToString();
        this.inpRoomId.interactable = false;
        // joinCreate is true when no server room exists yet.
        ShowPass(joinCreate);
    }

    private void ShowPass(bool joinCreate)
    {
        this.inpRoomPass.gameObject.SetActive(true);
        this.goBtJoin.SetActive(false);
        this.goBtJoinCreate.SetActive(joinCreate);
        this.goDesc.SetActive(!joinCreate);
        this.goBtJoinPlay.SetActive(!joinCreate);
        this.goBtJoinView.SetActive(!joinCreate);
        // Example: joinCreate true shows only the password field and the create button and sets
        // the height to sizeYPass. False shows the description, play and view buttons and uses
        // sizeYPassView. The width is kept in both cases.
        this.rectContain.sizeDelta = new Vector2(this.rectContain.sizeDelta.x, joinCreate?sizeYPass : sizeYPassView);
    }

    private void ClearUI()
    {
        this.inpRoomId.interactable = true;
        this.inpRoomId.text = "";
        this.inpRoomPass.text = "";
        this.goBtJoin.SetActive(true);
        this.inpRoomPass.gameObject.SetActive(false);
        this.goDesc.SetActive(false);
        this.goBtJoinCreate.SetActive(false);
        this.goBtJoinPlay.SetActive(false);
        this.goBtJoinView.SetActive(false);
        // The height goes back to sizeYNormal for the search form.
        this.rectContain.sizeDelta = new Vector2(this.rectContain.sizeDelta.x, this.sizeYNormal);
    }

    public static void JoinRoom(ClanRoomData clanRoomData, bool isClanMaster, int clanId, bool ignorePass = false)
    {
        // This is null when the popup isn't open. Each branch below either closes it or opens it
        // as needed.
        LClanJoinRoom join = VKLayerController.Instance.GetLayer<LClanJoinRoom>();
        var hasPass = clanRoomData.HasPass();
        var canJoin = false;
        if (isClanMaster || ignorePass)
        {
            // Clan masters, and callers that already checked the password, skip the prompt.
            hasPass = false;
        }
        Room sfsRoom = SfsChessManager.Instance.GetRoomByName(clanRoomData.roomName);
        if (sfsRoom != null)
        {
            // canJoin is set only when the room's detail reports exactly two users.
            canJoin = new SfsRoom(sfsRoom).sfsRoomDetail.UserCount() == 2;
        }
        // This is checked before hasPass, so a two-user room is entered without any password
        // prompt, with true as the third JoinRoomGame argument.
        if (canJoin)
        {
            if (join != null) join.Close();
            SfsChessManager.Instance.JoinRoomGame(sfsRoom.Id, "", true, true);
        }
        else if (hasPass)
        {
            if (join == null) join = (LClanJoinRoom)VKLayerController.Instance.ShowLayer("LClanJoinRoom");
            // sfsRoom == null selects the create form; otherwise the play/view form is shown.
            join.InitShowPass(clanRoomData, isClanMaster, clanId, sfsRoom == null);
        }
        else
        {
            if (sfsRoom != null)
            {
                if (join != null) join.Close();
                // This is the same call as the two-user branch, but with false as the third
                // argument.
                SfsChessManager.Instance.JoinRoomGame(sfsRoom.Id, "", false, true);
            }
            else
            {
                if (join != null) join.Close();
                // Example: a clan master on a passworded room that has no server room yet gets
                // hasPass false and canJoin false. The call lands here and the room is created.
                CreateRoom(clanRoomData, isClanMaster, clanId);
            }
        }
    }

    public static void CreateRoom(ClanRoomData clanRoomData, bool isClanMaster,int clanId)
    {
        // Without a stored clanRoom config there is nothing to build the server room from, so the
        // create-room layer is opened for this room and clan instead.
        if (clanRoomData.clanRoom != null)
        {
            // Settings are copied from the stored config, with rank match forced off and the clan
            // id and room index attached. The last two arguments are "clans" and "".
            SfsChessManager.Instance.CreateRoom(new SfsRoomConfig
            {
                roomName = clanRoomData.roomName,
                roomPass = clanRoomData.clanRoom.roomPass,
                isCoUp = clanRoomData.clanRoom.isCoUp,
                roomBet = clanRoomData.clanRoom.roomBet,
                gameTime = clanRoomData.clanRoom.gameTime,
                turnTime = clanRoomData.clanRoom.turnTime,
                addTime = clanRoomData.clanRoom.addTime,
                addEndGameTime = clanRoomData.clanRoom.addEndGameTime,
                isRankMatch = false,

                clanId = clanId,
                clanRoomId = clanRoomData.index,
                isClan = true
            }, "clans","");
        }
        else
        {
            var create = (LClanCreateRoom)VKLayerController.Instance.ShowLayer("LClanCreateRoom");
            create.Init(clanRoomData, clanId);
        }
    }
}
