/*
 * One player row in the tournament player list. LoadItem shows the colored name and the elo for
 * the game type, and a click opens LUserDetail for this player.
 */
using UnityEngine;
using VKSdk.UI;
using VKSdk;

public class UITabPlayerItem : MonoBehaviour
{
	public UIPlayerInfo uiPlayer;

	private DTournamentUser player;

	public void LoadItem(DTournamentUser player, bool isCoUp)
	{
		this.player = player;

		// rank always stays -1. eloLoad stays -1 when the elo field is null or not numeric.
		int rank = -1;
		int eloLoad = -1;
		try {
			if(isCoUp)
			{
				eloLoad = int.Parse(player.elo_up);
			} else {
				eloLoad = int.Parse(player.elo);
			}
		} catch {}

		// The color index is 0 when the name matches the logged-in user's display name, and 1
		// otherwise.
		string strName = VKCommon.FillColorString(player.display_name, AssetManager.Instance.strColorPlayers[(DatabaseManager._user.display_name.Equals(player.display_name) ? 0 : 1)]);

		uiPlayer.LoadUserInfo (strName, 0, rank, eloLoad, player.avatar, player.border, player.IsVip());

		gameObject.SetActive (true);
	}

	public void ButtonItemClickListener ()
	{
		VKAudioController.Instance.PlaySound ("buttonclick_1", false);

		DUserInfoShort dUser = new DUserInfoShort(player);

		LUserDetail uIScript = (LUserDetail)VKLayerController.Instance.ShowLayer ("LUserDetail");
		uIScript.Init(dUser, LUserDetail.UserDetailType.InTournament);
	}
}
