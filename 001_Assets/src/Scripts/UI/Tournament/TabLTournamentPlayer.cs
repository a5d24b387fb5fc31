/*
 * Shows the players registered in the tournament held by uiTournament as a list of UITabPlayerItem
 * rows, with placeholder objects filling any empty slots. OpenTab hides everything, loads the
 * rows, then shows the tab. Rows are made from goPlayerPrefab only when the list is too short, and
 * they stay in uiItems so later loads reuse them by index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TabLTournamentPlayer : MonoBehaviour
{
	[Space (20f)]
	[Header ("===========================================================")]
	public LTournament uiTournament;

	[Space (20f)]
	public GameObject goPlayerPrefab;
	public GameObject goPlayerContent;

	[Space (20f)]
	public GameObject goEmpty;

	[Space (20f)]
	public List <GameObject> goItemNones;
	public List <UITabPlayerItem> uiItems;

	public void OpenTab()
	{
		ClearUI ();
		LoadPlayer ();
		gameObject.SetActive (true);
	}

	public void LoadPlayer()
	{
		goItemNones.ForEach (a => {
			a.SetActive(false);
		});

		if (uiItems == null) {
			uiItems = new List <UITabPlayerItem> ();
		}
		var Users = uiTournament._tournament.users;

		// Every existing row is hidden first, so rows past the current user count stay hidden when
		// the list shrinks.
		uiItems.ForEach (a => {
			a.gameObject.SetActive(false);
		});

		if (Users != null && Users.Count > 0) {
			goEmpty.SetActive (false);
			bool isCoUp = uiTournament._tournament.tournament.IsCoUp ();
			for (int i = 0; i < Users.Count; i++) {
				UITabPlayerItem item = null;

				if (i < uiItems.Count) {
					item = uiItems [i];
				} else {
					item = VKSdk.VKCommon.CreateGameObject<UITabPlayerItem> (goPlayerPrefab, goPlayerContent);
					uiItems.Add (item);
				}

				item.LoadItem (Users [i], isCoUp);
			}

			// Placeholders fill the list up to four slots. For example, 3 users turns on only
			// goItemNones[0], and SetAsLastSibling moves it after the player rows. With four or
			// more users this loop does not run.
			for (int i = 0; i < 4 - Users.Count; i++) {
				goItemNones [i].SetActive (true);
				goItemNones [i].transform.SetAsLastSibling ();
			}
		} else {
			goEmpty.SetActive (true);
		}
	}

	public void ClearUI()
	{
		goEmpty.SetActive (false);
		if (uiItems != null) {
			uiItems.ForEach (a => {
				a.gameObject.SetActive(false);
			});
		}
	}

	public void Close()
	{
		ClearUI ();
		gameObject.SetActive (false);
	}
}
