/*
 * One row of the ranking list, also used for the user's own row below the list. LoadItem sets the
 * background, rank number and rank icon, shows the elo or gold marker depending on the tab, and
 * passes the stats to UIPlayerInfo. A click opens LUserDetail for the row's user.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UILRankItem : MonoBehaviour {

	public UIPlayerInfo uIPlayerInfo;

	public Image imgBackground;
	public Image imgRank;
	public TMP_Text txtRank;

	public GameObject goElo;
	public GameObject goGold;

	public DRankItem dItem;

	LRank uiLayer;

	public void LoadItem(DRankItem data, LRank layer, Color[] cBgs, int tab, int index, bool isMe) {
		dItem = data;
		uiLayer = layer;
        if (cBgs != null) {
			// Backgrounds alternate by index parity (cBgs[0] for even, cBgs[1] for odd). The name
			// colour below uses cBgs[2] or cBgs[3], so four colours are needed.
			imgBackground.color = cBgs[(index % 2)];
        }
		// A negative index shows "--"; otherwise the rank shown is index plus one, so index 0
		// shows "1".
		if (index < 0) {
			txtRank.text = "--";
		} else {
			txtRank.text = (index + 1).ToString();
		}
		Sprite sprRank = AssetManager.Instance.GetRankIcon(index);
		if (sprRank != null) {
			imgRank.gameObject.SetActive(true);
			imgRank.sprite = sprRank;
		} else {
			imgRank.gameObject.SetActive(false);
		}
		goElo.SetActive (tab < 2);
		goGold.SetActive (tab >= 2);
		// Only the stat for the current tab is parsed. The others keep 0 or -1, and a parse
		// failure also leaves the defaults.
		long gold = 0;
		int elo = -1;
		int elo_up = -1;
		try {
			if (tab == 0) {
				elo = int.Parse (data.elo);
			} else if (tab == 1) {
				elo_up = int.Parse (data.elo_up);
			} else {
				gold = long.Parse (data.gold_money);
			}
		} catch {
		}
		uIPlayerInfo.LoadUserInfo (data.display_name, gold, elo, elo_up, data.avatar, data.border, data.IsVip());
		uIPlayerInfo.txtName.color = cBgs[isMe ? 3 : 2];
		gameObject.SetActive (true);
	}

	public void BtItemClickListener() {
		DUserInfoShort dUserInfo = new DUserInfoShort(dItem);
		// Without a layer, the detail view is opened without the tab argument.
		if (uiLayer != null) {
			LUserDetail lUserDetail = (LUserDetail)VKSdk.UI.VKLayerController.Instance.ShowLayer ("LUserDetail");
			lUserDetail.Init (dUserInfo, LUserDetail.UserDetailType.InRank, false, uiLayer.IsTabCoUp() ? 1 : 0);
		} else {
			LUserDetail lUserDetail = (LUserDetail)VKSdk.UI.VKLayerController.Instance.ShowLayer ("LUserDetail");
			lUserDetail.Init (dUserInfo, LUserDetail.UserDetailType.InRank);
		}
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
	}
}
