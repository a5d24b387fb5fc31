/*
 * One row in the invitation list. LoadItem stores the player, owning LInvite layer and index, then
 * shows the online dot, player info and add button. The invite button hides itself and hands this
 * row to the layer. The info button opens LUserDetail for the player.
 */
using Sfs2X.Entities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class UILInviteItem : MonoBehaviour {
	[SerializeField] public UIPlayerInfo uIPlayerInfo;
	[SerializeField] public GameObject goBtAdd;
	[SerializeField] public GameObject goOnline;

	public int index;
	public GamePlayer player;

	LInvite uiLayer;

	public void LoadItem(GamePlayer gPlayer, LInvite layer, bool isCoUp, bool isInvited, int index) {
		this.index = index;
		this.player = gPlayer;
		this.uiLayer = layer;
		// Counts as online when the player has a live user object or the uid is a friend reported
		// online.
		goOnline.SetActive(player.user != null || SfsChessManager.Instance.IsFriendOnline(player.uid));
		uIPlayerInfo.LoadUserInfo(player.info.displayName, player.info.money, isCoUp ? -1 : player.info.eloCoNgua, isCoUp ? player.info.eloCoUp : -1, player.info.avatar, player.info.border, player.info.IsVip());
		// The add button appears only for players not yet invited who have a user object.
		goBtAdd.SetActive(!isInvited && player.user != null);
		gameObject.SetActive(true);
	}

	public void BtPlayerInfoClickListener() {
		DUserInfoShort userInfoShort = new DUserInfoShort(player.info);

		if (GamePlayManager.Instance != null) {
			LUserDetail layer = (LUserDetail)VKLayerController.Instance.ShowLayer("LUserDetail");
			// The last argument is 1 when the current game type is CO_UP, otherwise 0.
			layer.Init(userInfoShort, LUserDetail.UserDetailType.InInvite, false, GamePlayManager.gameType == GamePlayType.CO_UP ? 1 : 0);
		} else {
			LUserDetail layer = (LUserDetail)VKLayerController.Instance.ShowLayer("LUserDetail");
			// Profile ve tu ban INVITE
			layer.Init(userInfoShort, LUserDetail.UserDetailType.InInvite, false, 0);
		}
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtInviteClickListener() {
		// Hidden before notifying the layer, so this row can't send a second invite for the same
		// player.
		goBtAdd.SetActive(false);
		uiLayer.ItemSelectInvite(this);
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}
}
