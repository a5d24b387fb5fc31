/*
 * Shows an incoming room invitation and lets the player accept it, dismiss it or mute future
 * invitations. Init copies the room id, password and rule values out of the invitation's
 * parameters into fields and labels. It also starts a countdown and a radial fill tween, both
 * lasting SecondsForAnswer. ShowLayer subscribes to the countdown's completion so an unanswered
 * invitation closes itself. HideLayer undoes that subscription, cancels the tween and stops the
 * countdown. Accepting joins the stored room with the stored password, then reports a removed room
 * or an unstable connection in a popup.
 */
using Sfs2X.Entities.Invitation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LInviteLobby : VKLayer {
	[Space(20), Header("===========================================================")]
	[SerializeField] public UIPlayerInfo uiPlayerInfo;
	[Space(20)] public VKCountDownLite autoHideCountDown;
	public Image imgCountDown;

	[Space(20)] public TMP_Text txtUserId;
	public TMP_Text txtEloName;
	public Text txtGameType, txtGameTime, txtTurnTime, txtAddTime, txtRoomBet;

	[Space(20)] public GameObject goIgnoreCheck;

	private bool isCoUp;
	private int roomId;
	private string password;

	public override void StartLayer() {
		base.StartLayer();
	}

	public override void ShowLayer() {
		base.ShowLayer();
		// Paired with the removal in HideLayer, so the countdown can close this layer only while
		// it is shown.
		autoHideCountDown.OnCountDownComplete += OnCountDownComplete;
	}

	public override void ReloadLayer() {
		base.ReloadLayer();
	}

	public override void EnableLayer() {
		base.EnableLayer();
	}

	public override void DisableLayer() {
		base.DisableLayer();
	}

	public override void HideLayer() {
		base.HideLayer();
		autoHideCountDown.OnCountDownComplete -= OnCountDownComplete;
		// Stops the fill tween started in Init from writing to imgCountDown after the layer is
		// hidden.
		LeanTween.cancel(gameObject);
		autoHideCountDown.StopCountDown();
	}

	public void BtOkClickListener() {
		VKAudioController.Instance.PlaySound("done");
		LLobby layerLobby = VKLayerController.Instance.GetLayer<LLobby>();
		// Joins as a player unless the lobby exists, its room tab is active and a filter is set,
		// in which case the filter's viewer-only flag decides.
		bool isViewer = false;
		if (layerLobby != null && layerLobby.tabRoom.gameObject.activeSelf && layerLobby.tabRoom._fillter != null) {
			isViewer = layerLobby.tabRoom._fillter.isOnlyViewer;
		}

		JoinRoomStatus joinRoomStatus = SfsChessManager.Instance.JoinRoomAction(roomId, password, isViewer);
		// The layer closes before the status is checked, so any popup appears after the invitation
		// is gone, whatever the outcome.
		Close();
		if (joinRoomStatus == JoinRoomStatus.ROOM_MISING) {
			LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED", true);
			return;
		}

		if (joinRoomStatus == JoinRoomStatus.LAG) {
			LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/SYS_UNSTABLE_CONNECTION", true);
		}
	}

	public void BtIgnoreInviteClickListener() {
		// Stores the opposite of the current check mark, then flips the mark, so the saved
		// preference and the visual stay in step; a hidden mark stores true and becomes visible.
		DatabaseManager.Instance.UpdateIgnoreInvite(!goIgnoreCheck.activeSelf);
		goIgnoreCheck.SetActive(!goIgnoreCheck.activeSelf);
	}

	public void BtCancelClickListener() {
		Close();
		VKAudioController.Instance.PlaySound("buttonclick_1");
	}

	public void OnCountDownComplete() {
		Close();
	}

	public void Init(Invitation sfsInvitation, SfsPlayerInfo playerInfo) {
		ClearUI();
		// The check mark mirrors the stored ignore-invite preference each time an invitation is
		// shown.
		goIgnoreCheck.SetActive(DatabaseManager.Instance.IsIgnoreInvite());
		autoHideCountDown.SetSeconds(sfsInvitation.SecondsForAnswer);
		autoHideCountDown.StartCountDown();
		// Fill goes from 1 to 0 over the answer time; with 20 seconds it is half full after 10
		// seconds.
		LeanTween.value(gameObject, (float value) => { imgCountDown.fillAmount = value; }, 1.0f, 0.0f, sfsInvitation.SecondsForAnswer);
		uiPlayerInfo.LoadUserInfo(playerInfo.displayName, playerInfo.money, -1, -1, playerInfo.avatar, playerInfo.border, playerInfo.IsVip());
		txtUserId.text = playerInfo.userName;

		// Defaults are reset on every Init so values from an earlier invitation don't carry over;
		// any key missing from Params leaves its default (false, 0 or an empty password).
		isCoUp = false;
		roomId = 0;
		long roomBet = 0;
		int turnTime = 0;
		int gameTime = 0;
		int addTime = 0;
		password = "";

		if (sfsInvitation.Params.ContainsKey("isCoUp")) {
			isCoUp = sfsInvitation.Params.GetBool("isCoUp");
		}

		if (sfsInvitation.Params.ContainsKey("roomName")) {
			string roomName = sfsInvitation.Params.GetUtfString("roomName");
		}

		if (sfsInvitation.Params.ContainsKey("roomId")) {
			roomId = sfsInvitation.Params.GetInt("roomId");
		}

		if (sfsInvitation.Params.ContainsKey("roomBet")) {
			roomBet = sfsInvitation.Params.GetLong("roomBet");
		}

		if (sfsInvitation.Params.ContainsKey("turnTime")) {
			turnTime = sfsInvitation.Params.GetInt("turnTime");
		}

		if (sfsInvitation.Params.ContainsKey("gameTime")) {
			gameTime = sfsInvitation.Params.GetInt("gameTime");
		}

		if (sfsInvitation.Params.ContainsKey("addTime")) {
			addTime = sfsInvitation.Params.GetInt("addTime");
		}

		if (sfsInvitation.Params.ContainsKey("password")) {
			password = sfsInvitation.Params.GetUtfString("password");
		}

		// isCoUp picks the CHESS_DOWN label, otherwise CHESS_UP.
		txtGameType.text = isCoUp ? VKLanguage.GetI2LanguageTranslation("CHESS_DOWN") : VKLanguage.GetI2LanguageTranslation("CHESS_UP");
		txtGameTime.text = VKCommon.ConvertIntegerToTimeString(gameTime);
		txtTurnTime.text = VKCommon.ConvertIntegerToTimeString(turnTime);
		txtAddTime.text = VKCommon.ConvertIntegerToTimeString(addTime);
		txtRoomBet.text = VKCommon.ConvertStringMoney(roomBet);
		// Only the Elo matching the game type is passed; the other slot gets -1.
		uiPlayerInfo.LoadElo(isCoUp ? -1 : playerInfo.eloCoNgua, isCoUp ? playerInfo.eloCoUp : -1, txtEloName);
	}

	public void ClearUI() {
	}
}
