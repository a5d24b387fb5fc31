/*
 * Shows one page of the lucky spin history in a fixed set of row widgets and lets the player
 * switch pages. Init sets up the pager with the total page count and fills the rows, and a page
 * click sends a history request. Rows are refilled only through LoadData. Rows are hidden before
 * each fill and when the layer hides, so no entries from an earlier page stay visible.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using System;
using System.Linq;
using System.Security.Cryptography;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using VKSdk.Notify;

public class LLuckySpinPopup : VKLayer
{
	//===========================================================//

	[Space(20)]
	[Header("===========================================================")]
	public VKPageController vkPageController;

	//===========================================================//
	[Space(20)]
	public List<UILLuckySpinPopupItem> uiItems;

	//========================================= __LAYER__ =========================================///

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
		ClearUI();
	}

	public void BtCloseClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		Close();
	}

	//========================================= __PAGE__ =========================================///
	public void OnSelectPage(int page)
	{
		// Pages from the pager are 1-based while the request takes a zero-based index, so page 3
		// asks for index 2. This method only shows loading and sends the request; the rows change
		// when LoadData is called again.
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		VKLayerController.Instance.ShowLoading();
		GameWebService.SendGetSpinHistoryRequest(page - 1);
	}

	public void Init(DEventLuckySpinLogList dData)
	{
		vkPageController.InitPage(dData.total_page, OnSelectPage);
		LoadData(dData);
	}

	//========================================= __DATA__ =========================================///

	public void LoadData(DEventLuckySpinLogList dData)
	{
		ClearUI();

		// Only as many entries as there are rows are shown: with 10 rows and 12 entries, the last
		// 2 are dropped. Rows past the entry count stay hidden by the ClearUI above.
		for (int i = 0; i < dData.data.Count; i++)
		{
			if (i < uiItems.Count)
				uiItems[i].LoadItem(dData.data[i]);
		}

	}

	//========================================= __LOAD UI__ =========================================///
	private void ClearUI()
	{
		uiItems.ForEach(a => { a.gameObject.SetActive(false); });
	}

}
