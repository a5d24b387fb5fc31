/*
 * Shows the player's finished puzzles as a paged list in an infinite scroll. OpenTab asks for the
 * current page the first time it opens. The lobby passes the "cotheDone" reply to LoadPuzzle,
 * which either replaces the list or adds to it. While more pages remain, an empty placeholder item
 * goes at the end, and UIPuzzleDoneItem shows it as a "more" button that calls LoadMorePuzzle.
 * dDoneItems mirrors the scroll data so the placeholder's index is known.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI; 
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using VKSdk;
using VKSdk.WebService;
using VKSdk.UI;
using Scrmizu;

public class TabPuzzleList : MonoBehaviour
{
	[Space(20)][Header("===========================================================")]
	public LPuzzleLobby _lobby;

	[Space(20)]
	public InfiniteScrollRect _infiniteScroll;

	[Space(20)]
	public GameObject goBackground;

	[Space(20)]
	public List<DPuzzleDoneItem> dDoneItems;
	public GameObject goTextMore;

	/// <summary>
	/// Page size sent with every request.
	/// </summary>
	public int number;
	/// <summary>
	/// Turns true after the first page is shown, and ClearData sets it back to false.
	/// </summary>
	private bool isLoaded;
	private int page;

	//================================================

	public void BtBackClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		_lobby.OpenTabMenu();
	}

    //================================================
	
	public void OpenTab()
	{
		goBackground.SetActive(true);
		this.gameObject.SetActive(true);
		// Once loaded, reopening keeps the earlier pages and does not ask again.
		if (!isLoaded) {
			VKLayerController.Instance.ShowLoading();
			GameWebService.SendGetCoTheDone(page, number);
		}
	}

	public void LoadPuzzle(DPuzzleDoneList dList)
	{
		// An empty reply changes nothing. On a first load isLoaded stays false, so the next
		// OpenTab asks again.
		if (dList == null || dList.data == null || dList.data.Count <= 0) {
			return;
		}

		// Pages count from zero. With total_page 3, replies for pages 0 and 1 get a placeholder
		// and page 2 does not.
		if (page < dList.total_page - 1) {
			dList.data.Add(new DPuzzleDoneItem());
		}

		if (!isLoaded) {
			try {
				// Any exception from clearing is swallowed.
				_infiniteScroll.ClearItemData();
			} catch {}
			isLoaded = true;
			dDoneItems = new List<DPuzzleDoneItem>();
			_infiniteScroll.SetItemData(dList.data);
		}
		else {
			// Removes the earlier trailing placeholder from both the mirror and the scroll before
			// adding new items, so at most one placeholder stays, at the end.
			int count = dDoneItems.Count - 1;
			if (count >= 0 && dDoneItems[count].IsNone()) {
				dDoneItems.RemoveAt(count);
				_infiniteScroll.RemoveAtItemData(count);
			}
			_infiniteScroll.AddRangeItemData(dList.data);
		}
		// The mirror also gets the new placeholder when one was added above.
		for (int i = 0; i < dList.data.Count; i++) {
			dDoneItems.Add(dList.data[i]);
		}
	}

	public void LoadMorePuzzle()
	{
		// The page goes up before the request. LoadPuzzle then appends the reply because isLoaded
		// is already true.
		page++;

		VKLayerController.Instance.ShowLoading();
		GameWebService.SendGetCoTheDone(page, number);
	}

	//================================================

	public void ClearUI()
	{}

	public void ClearData()
	{
		if (!isLoaded) {
			return;
		}

		isLoaded = false;
		page = 0;

		// The scroll items are left in place here, and the next first load in LoadPuzzle clears
		// them.
		dDoneItems = new List<DPuzzleDoneItem>();
		goTextMore.SetActive(false);
		// UIPuzzleDoneItem moves this shared object into a row. Setting its parent back returns it
		// to the tab.
		goTextMore.transform.SetParent(this.transform);
	}

	public void Close()
	{
		goTextMore.SetActive(false);
		goTextMore.transform.SetParent(this.transform);

		goBackground.SetActive(false);
		ClearUI();
		this.gameObject.SetActive(false);
	}
}
