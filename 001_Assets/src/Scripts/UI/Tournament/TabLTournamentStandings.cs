/*
 * Shows standings either as a group table in an infinite scroll or as a two-column playoff
 * bracket. The choice depends on play_type and currentRound: "1" is a league table only, "2" is
 * groups then knockout with a tab slider, and "4" is knockout only. OpenTab sets maxRound, trims
 * the round labels in SetupUI and picks the starting round. SendRequest then draws at once through
 * LoadData if the group data or match list is already cached on uiTournament; if not, it shows
 * loading and asks GameWebService for it. _standingData is built once from group data and cleared
 * on Close, and the scroll callbacks registered in Start read it.
 */
using UnityEngine;
using VKSdk.UI;
using UnityEngine.UI;
using VKSdk;
using System.Collections.Generic;
using System.Linq;

public class TabLTournamentStandings : MonoBehaviour
{
	[Space (20f)]
	[Header ("===========================================================")]
	public LTournament uiTournament;

	[Space (20f)]
	public VKObjectPoolManager playerPool;
	public VKObjectPoolManager groupPool;

	[Space (20f)]
	public VKButtonSlide vkTabSlide;

	[Space (20f)]
	public GameObject goPremierLeague;
	public GameObject goPlayOff;

	[Space (20f)]
	public VKInfiniteScroll vkGroupStateScroll;
	public RectTransform rectGroupStateScroll;
	/// <summary>
	/// Top offsets for the group scroll: index 0 is used for play type "1" and index 1 for "2".
	/// </summary>
	public float[] offsetTopGroupStates;

	[Header ("PlayOff")]
	[Space (20f)]
	public GameObject goPlayOffContent;
	public GameObject goPlayOffMatchItem;

    [Space (10f)]
    public RectTransform rectPlayOffContent;
	/// <summary>
	/// Top offsets for the playoff content: index 0 is used for play type "2" and index 1 for "4".
	/// </summary>
	public float[] offsetTopPlayOffs;

	[Space (10f)]
	public GameObject goPlayOffNext;
	public GameObject goPlayOffBack;

    [Space (10f)]
    public TMPro.TMP_Text txtPlayOff1;
	public TMPro.TMP_Text txtPlayOff2;

    [Space (10f)]
    public GameObject goEmpty;

	/// <summary>
	/// The round shown in the left column. Round 1 means the group stage, except in play type "4".
	/// </summary>
	private int currentRound;
	private int maxRound;
	private int minRound;

	/// <summary>
	/// Round labels, trimmed in SetupUI so that their index lines up with the round number for the
	/// active play type.
	/// </summary>
	private List <string> roundNames;

	/// <summary>
	/// A flat list of group header rows and player rows, in display order, for the infinite scroll.
	/// </summary>
	private List<TStandingData> _standingData;
	private List <UITabStandingsPlayoffItem> uiPlayOffItems;

	public void Start()
	{
		// These callbacks must be registered before InitData runs, because the scroll calls them
		// to fill and size rows.
		vkGroupStateScroll.OnFill += OnGroupStateFillItem;
		vkGroupStateScroll.OnHeight += OnGroupStateHeightItem;
	}

	public void OpenTab()
	{
		if (uiPlayOffItems == null) {
			uiPlayOffItems = new List<UITabStandingsPlayoffItem> ();
		}

		gameObject.SetActive (true);
		ClearUI ();

		maxRound = uiTournament._tournament.tournament.MaxRound ();
		if (maxRound == 1) {
			// This writes to the shared detail object, so a single-round tournament is shown as a
			// league table and anything else reading play_type sees "1".
			uiTournament._tournament.tournament.play_type = "1";
		}
		SetupUI ();
		// Play type "1" always starts at round 1. Types "2" and "4" start at the tournament item's
		// current round, and the slider opens on tab 0 for round 1 or tab 1 otherwise. After
		// SetupUI the slider is active only for "2".
		switch (uiTournament._tournament.tournament.play_type) {
		case "1":
			{
				currentRound = 1;
			}
			break;
		case "2":
		case "4":
			{
				currentRound = uiTournament._tournamentItem.GetCurrentRound (maxRound);
				if (vkTabSlide.gameObject.activeSelf) {
					vkTabSlide.Init (currentRound == 1 ? 0 : 1);
				}
			}
			break;
		}
		SendRequest ();
	}

	private void SendRequest()
	{
		// Round 1 outside play type "4" needs group data. Every other case needs the match list.
		if (currentRound == 1 && uiTournament._tournament.tournament.play_type != "4") {
			if (uiTournament._groupData == null) {
				VKLayerController.Instance.ShowLoading ();
				GameWebService.SendTournamentRoundRequest (uiTournament._tournament.tournament.tournament_id);
			} else {
				LoadData ();
			}
		} else {
			if (uiTournament._matchList == null) {
				VKLayerController.Instance.ShowLoading ();
				GameWebService.SendTournamentMatchListRequest (uiTournament._tournament.tournament.tournament_id);
			} else {
				LoadData ();
			}
		}
	}

	public void SetupUI()
	{
		// Six labels in order: group stage, round of 32, round of 16, quarter final, semi final,
		// final.
		roundNames = new List<string> { VKLanguage.GetI2LanguageTranslation ("TOURNAMENT_GROUP_STAGE"), VKLanguage.GetI2LanguageTranslation ("TOURNAMENT_ROUND_32"), VKLanguage.GetI2LanguageTranslation ("TOURNAMENT_ROUND_16"), VKLanguage.GetI2LanguageTranslation ("TOURNAMENT_QUARTER_FINAL"), VKLanguage.GetI2LanguageTranslation ("TOURNAMENT_SEMI_FINAL"), VKLanguage.GetI2LanguageTranslation ("TOURNAMENT_FINAL") };

		switch (uiTournament._tournament.tournament.play_type) {
		case "1":
			{
				minRound = 1;
				vkTabSlide.gameObject.SetActive (false);
				goPremierLeague.gameObject.SetActive (true);

				rectGroupStateScroll.offsetMax = new Vector2(rectGroupStateScroll.offsetMax.x, offsetTopGroupStates[0]);
			}
			break;
		case "2":
			{
				minRound = 2;

				rectGroupStateScroll.offsetMax = new Vector2(rectGroupStateScroll.offsetMax.x, offsetTopGroupStates[1]);
                rectPlayOffContent.offsetMax = new Vector2(rectPlayOffContent.offsetMax.x, offsetTopPlayOffs[0]);

                vkTabSlide.gameObject.SetActive (true);
				goPremierLeague.gameObject.SetActive (false);

				// Play type "2" keeps the last maxRound-1 labels. For example, maxRound 4 removes
				// 3 and leaves quarter, semi and final, so roundNames[currentRound-2] labels the
				// round (round 2 is the quarter final).
				roundNames.RemoveRange (0, roundNames.Count - maxRound + 1);
			}
			break;
		case "4":
			{
				minRound = 1;

				rectPlayOffContent.offsetMax = new Vector2(rectPlayOffContent.offsetMax.x, offsetTopPlayOffs[1]);
                vkTabSlide.gameObject.SetActive (false);
				goPremierLeague.gameObject.SetActive (false);

				// Play type "4" keeps the last maxRound labels. For example, maxRound 3 leaves
				// quarter, semi and final, so roundNames[currentRound-1] labels the round.
				roundNames.RemoveRange (0, roundNames.Count - maxRound);
			}
			break;
		}
	}

	public void LoadData()
	{
	    Debug.Log ("currentRound: " + currentRound);
		if (currentRound > 1 || uiTournament._tournament.tournament.play_type == "4") {
			goPlayOff.SetActive (false);
			vkGroupStateScroll.gameObject.SetActive (false);

			goPlayOff.SetActive (true);
			goPlayOffNext.SetActive (false);
			goPlayOffBack.SetActive (false);

			// With one or two labels the whole bracket fits in view, so no navigation is shown.
			// With a single label the second header is blank.
			if (roundNames.Count == 1) {
				txtPlayOff1.text = roundNames[0].ToUpper();
				txtPlayOff2.text = "";
			} else if (roundNames.Count == 2) {
				txtPlayOff1.text = roundNames[0].ToUpper();
				txtPlayOff2.text = roundNames[1].ToUpper();
			} else {
				// The bracket shows currentRound and the round after it side by side, so
				// currentRound is capped at maxRound-1. For example, play type "4" with maxRound 3
				// and currentRound 3 becomes 2, giving the headers semi and final. Next is shown
				// while currentRound < maxRound-1, and back while currentRound > minRound.
				if (currentRound >= maxRound) {
					currentRound = maxRound - 1;
				}

				switch (uiTournament._tournament.tournament.play_type) {
				case "2":
					txtPlayOff1.text = roundNames[currentRound - 2].ToUpper();
					txtPlayOff2.text = roundNames[currentRound - 1].ToUpper();
					break;
				case "4":
					txtPlayOff1.text = roundNames[currentRound - 1].ToUpper();
					txtPlayOff2.text = roundNames[currentRound].ToUpper();
					break;
				}

				goPlayOffNext.SetActive (currentRound < maxRound - 1);
				goPlayOffBack.SetActive (currentRound > minRound);
			}

			DrawTreePlayOff ();
		} else {
			goPlayOff.SetActive (false);

			// The group table is shown only when the first group entry has a non-empty group name.
			// Otherwise the empty marker is shown.
			if (uiTournament._groupData != null && uiTournament._groupData.Count > 0 && !string.IsNullOrEmpty(uiTournament._groupData[0].group)) {
				goEmpty.SetActive (false);
				vkGroupStateScroll.gameObject.SetActive (true);
				vkGroupStateScroll.RecycleAll ();

				// The rows are reused across LoadData calls until Close sets them to null.
				if (_standingData == null) {
					LoadTStandingData ();
				}

				vkGroupStateScroll.InitData (_standingData.Count);
			} else
			{
				goEmpty.SetActive (true);
				vkGroupStateScroll.gameObject.SetActive (false);
			}
		}
	}

	private void LoadTStandingData()
	{
		_standingData = new List<TStandingData> ();

		// OrderBy is stable, so the last sort is primary. The final order is by group, then points
		// descending within a group, then display name for ties.
		List <DTournamentGroup> dataTmp = uiTournament._groupData.OrderBy(a => a.user.display_name).ToList ();
		dataTmp = dataTmp.OrderByDescending (a => a.user.diem).ToList ();
		dataTmp = dataTmp.OrderBy (a => a.group).ToList ();

		string str = "";
		// In league mode there are no header rows, and rank runs 1..n over all players. In grouped
		// modes rank restarts at 1 after each header.
		bool hasGroups = uiTournament._tournament.tournament.play_type != "1";
		int index = 0;
		int rank = 1;
		string strGroup = VKLanguage.GetI2LanguageTranslation ("TOURNAMENT_GROUP");

		for (int i = 0; i < dataTmp.Count; i++) {
			if (hasGroups && !str.Equals(dataTmp [i].group)) {
				str = dataTmp [i].group;

				// Header rows are 120 high and player rows 70. index is the row's position in
				// _standingData.
				_standingData.Add (new TStandingData () {
					strGroup = strGroup + " " + dataTmp [i].group,
					index = index, 
					size = 120
				});
				index += 1;
				rank = 1;
			}

			_standingData.Add (new TStandingData () {
				playerPoint = dataTmp[i].user,
				user = uiTournament._tournament.GetUserById (dataTmp [i].user.userid ),
				index = index, 
				size = 70,
				rank = rank
			});

			index += 1;
			rank += 1;
		}
    }

	public void ClearUI()
	{
		goEmpty.SetActive (false);
		vkGroupStateScroll.gameObject.SetActive (false);
		vkTabSlide.gameObject.SetActive (false);
		goPremierLeague.SetActive (false);

		// Pooled player and group objects are returned and playoff items are cleared before
		// anything is redrawn.
		playerPool.GiveBackAll ();
		groupPool.GiveBackAll ();

		if (uiPlayOffItems != null) {
			uiPlayOffItems.ForEach (a => {
				a.ClearUI();
			});
		}
	}

	public void Close()
	{
		ClearUI ();
		// Dropping the rows forces LoadTStandingData to rebuild them on the next open.
		_standingData = null;
		gameObject.SetActive (false);
	}

	private void OnGroupStateFillItem(int index, GameObject item)
	{
		// Each scroll item must carry a UITabStandingsItem. index selects the row in
		// _standingData.
		UITabStandingsItem scrolltest = item.GetComponent<UITabStandingsItem>();

		TStandingData val = _standingData[index];

		scrolltest.UpdateItemData (val);
	}

	private int OnGroupStateHeightItem(int index)
	{
		return _standingData[index].size;
	}

	public void OnTabChange()
	{
		// Tab 0 shows the group stage at round 1. Tab 1 shows the knockout from the current round,
		// raised to 2 if it is still 1, because round 1 is the group stage.
		switch (vkTabSlide.currentIndex) {
		case 0:
			{
				currentRound = 1;
				SendRequest ();
			}
			break;
		case 1:
			{
				currentRound = uiTournament._tournamentItem.GetCurrentRound (maxRound);
				if (currentRound == 1) {
					currentRound = 2;
				} 
				SendRequest ();
			}
			break;
		}

		VKAudioController.Instance.PlaySound ("tabclick_1", false);
	}

	public void BtPlayOffNextClickListener()
	{
		VKAudioController.Instance.PlaySound ("buttonclick_1", false);

		// The round limits are kept only by button visibility. LoadData caps the round again at
		// maxRound-1.
		currentRound++;
		LoadData ();
	}

	public void BtPlayOffBackClickListener()
	{
		VKAudioController.Instance.PlaySound ("buttonclick_1", false);

		currentRound--;
		LoadData ();
	}

	private void DrawTreePlayOff()
	{
		if (uiTournament._matchList == null) {
			return;
		}

		uiPlayOffItems.ForEach (a => {
			a.ClearUI();
		});

		// The two columns sit at plus and minus a quarter of the notify root's width. The
		// connector width is the gap between the columns minus 340 (680/2 in integer math), and
		// its height is 250.
		float xVector = VKSdk.Notify.VKNotifyController.Instance.GetRectSize().x / 4;

		float xfirst = -xVector;
		float xSecond = xVector;
		Vector2 smallLine = new Vector2 (xSecond - xfirst - 680 / 2, 250);

		List <DTournamentMatch> matchList = uiTournament._matchList.GetMatchsByRound (currentRound.ToString ());
		// Matches are sorted by parent so their vertical order follows the bracket.
		matchList = matchList.OrderBy (a => a.parent).ToList ();
		RectTransform rectContent = goPlayOffContent.GetComponent<RectTransform> ();
		rectContent.sizeDelta = new Vector2 (rectContent.sizeDelta.x, 0);
		//xFirst
		float heightPlayOff = 240 + (matchList.Count * 170) + ((matchList.Count - 1) * 80);
		float ySecond = heightPlayOff / 2 - 150;
		for (int i = 0; i < matchList.Count; i++) {
			// Left items get a back flag when the back button is shown. They get no next flag and
			// no connector.
			CreatePlayOffItem (xfirst, ySecond, matchList [i], false, goPlayOffBack.activeSelf, Vector2.zero);

			ySecond -= 250;
		}

		//xSecond
		List <DTournamentMatch> matchListSecond = uiTournament._matchList.GetMatchsByRound ((currentRound + 1).ToString ());
		matchListSecond = matchListSecond.OrderBy (a => a.parent).ToList ();
		// The right column starts 125 below the left. When another round follows, it steps 500 so
		// each match sits beside the pair feeding it. Otherwise it steps 250, and only the first
		// item gets the connector and the finish flag.
		ySecond = heightPlayOff / 2 - 275;
		for (int i = 0; i < matchListSecond.Count; i++) {
			if (goPlayOffNext.activeSelf) {
				CreatePlayOffItem (xSecond, ySecond, matchListSecond [i], true, false, smallLine);
				ySecond -= 500;
			} else {
				CreatePlayOffItem (xSecond, ySecond, matchListSecond [i], false, false, i == 0 ? smallLine : Vector2.zero, i == 0);
				ySecond -= 250;
			}
		}

		rectContent.sizeDelta = new Vector2 (rectContent.sizeDelta.x, heightPlayOff);
	}

    private void CreatePlayOffItem(float x, float y, DTournamentMatch dMatch, bool hasNext, bool hasBack, Vector2 lineSize, bool isFinish = false)
    {
        // Reuses the first item whose GameObject is inactive. If there is none, it creates one
        // from goPlayOffMatchItem and keeps it for later draws.
        UITabStandingsPlayoffItem item = uiPlayOffItems.FirstOrDefault(a => !a.gameObject.activeSelf);

        if (item == null) {
        	item = VKCommon.CreateGameObject<UITabStandingsPlayoffItem> (goPlayOffMatchItem, goPlayOffContent);
        	uiPlayOffItems.Add(item);
        }

		item.transform.localPosition = new Vector3 (x, y, 0);
    	item.LoadItem (dMatch, hasNext, hasBack, lineSize, isFinish);
    }
}

/// <summary>
/// One scroll row. A header row sets only strGroup. A player row sets playerPoint, user and rank.
/// size is the row height returned to the scroll.
/// </summary>
[System.Serializable]
public class TStandingData
{
	public string strGroup;
	public DTournamentPlayerPoint playerPoint;
	public DTournamentUser user;
	public int size;
	public int index;
	public int rank;
}
