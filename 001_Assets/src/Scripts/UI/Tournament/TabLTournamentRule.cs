/*
 * Fills the rule tab's text fields from the tournament detail held by uiTournament, and its
 * buttons open the full rule text or request lobby chat. OpenTab writes every field and then shows
 * the tab. The added time, overtime and cham rows stay hidden unless their value is positive or
 * non-empty. ReloadPLayer rewrites only the player count line.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class TabLTournamentRule : MonoBehaviour
{
	[Space (20f)]
	[Header ("===========================================================")]
	public LTournament uiTournament;

	[Space (20f)]
	public Text txtTime;
	public Text txtPlayers;
	public Text txtFee;
	public Text txtGameType;
	public Text txtGameTime;
	public Text txtTurnTime;
	public Text txtAddTime;
	public Text txtOverTime;
	public Text txtCham;

	[Space (20f)]
	public GameObject goAddTime;
	public GameObject goOverTime;
	public GameObject goCham;

	[Space (20f)]
	public Text txtRewards;

	public void ButtonPolicyClickListener()
	{
		VKAudioController.Instance.PlaySound ("buttonclick_1", false);

		LTournamentRule.ShowRule (uiTournament._tournament.tournament.thele, "RULE");
	}

	public void ButtonChatClickListener()
	{
		// Chat is requested only while the SFS connection object exists. The loading indicator is
		// shown before the request goes out.
		if (SfsChessManager.Instance._sfs != null) {
			VKAudioController.Instance.PlaySound ("buttonclick_1", false);

			VKSdk.UI.VKLayerController.Instance.ShowLoading ();
			SfsChessManager.Instance.SendGetChatLobby ();
		}
	}

	public void OpenTab()
	{
		ClearUI ();
		DTournamentDetail dDetail = uiTournament._tournament.tournament;

		txtTime.text = dDetail.GetTime ();
		// The count is shown as "count/" in white, followed by max_play. For example, 5 players
		// with max_play "8" gives a white "5/" and then "8".
		txtPlayers.text = VKSdk.VKCommon.FillColorString(uiTournament._tournament.PlayerCount().ToString() + "/", VKSdk.VKCommon.HEX_WHITE) + dDetail.max_play;
		txtFee.text = dDetail.GetFee();
		txtGameType.text = VKSdk.VKLanguage.GetI2LanguageTranslation (dDetail.IsCoUp () ? "CHESS_DOWN" : "CHESS_UP");
		// gameTime and turnTime must hold integer strings, because int.Parse throws on anything
		// else.
		txtGameTime.text = VKSdk.VKCommon.ConvertIntegerToTimeString (int.Parse(dDetail.gameTime), false);
		txtTurnTime.text = VKSdk.VKCommon.ConvertIntegerToTimeString (int.Parse(dDetail.turnTime), false);

		int addTime = 0;
		int overTime = 0;

		// TryParse leaves 0 when a value is missing or not numeric, and 0 keeps the matching row
		// hidden below.
		int.TryParse (dDetail.add_time, out addTime);
		int.TryParse (dDetail.addEndGameTime, out overTime);

		goAddTime.SetActive (false);
		goOverTime.SetActive (false);

		if (addTime > 0) {
			txtAddTime.text = VKSdk.VKCommon.ConvertIntegerToTimeString (addTime, false);
			goAddTime.SetActive (true);
		}

		if (overTime > 0) {
			txtOverTime.text = VKSdk.VKCommon.ConvertIntegerToTimeString (overTime, false);
			goOverTime.SetActive (true);
		}

		goCham.SetActive (false);
		if (!string.IsNullOrEmpty (dDetail.cham)) {
			goCham.SetActive (true);
			txtCham.text = dDetail.cham;
		}

		// Rewards show top1, or an empty string when top1 is null or empty.
		txtRewards.text = string.IsNullOrEmpty (dDetail.top1) ? "" : dDetail.top1;

		gameObject.SetActive (true);
	}

	public void ReloadPLayer()
	{
		txtPlayers.text = VKSdk.VKCommon.FillColorString(uiTournament._tournament.PlayerCount().ToString() + "/", VKSdk.VKCommon.HEX_WHITE) + uiTournament._tournament.tournament.max_play;
	}

	public void ClearUI()
	{
	}

	public void Close()
	{
		ClearUI ();
		gameObject.SetActive (false);
	}
}
