/*
 * Lists the player's owned boards whose image id contains "default" and lets the player pick one
 * as the current board. Init runs once when the layer starts. It filters the bag, sizes the scroll
 * content by item count, and fills pooled item widgets, creating more from a prefab as needed.
 * Choosing an item, or closing the layer, saves a board for the user.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine;
using TMPro;
using System;

using VKSdk;
using VKSdk.UI;
using VKSdk.Notify;
using VKSdk.WebService;

using System.Linq;

public class LBoardDefault : VKLayer
{
	//===========================================================//
	[Space(20)]
	[Header("===========================================================")]
	public RectTransform transContent;

	//===========================================================//
	[Space(20)]
	public GameObject goItemPrefab;
	public GameObject goItemContent;

	//===========================================================//
	[Space(20)]
	public float[] numberItems;
	/// <summary>
	/// Paired with numberItems by index: each height is used when the item count fits the limit at
	/// the same position.
	/// </summary>
	public float[] contentSizeHeights;

	//===========================================================//
	[Space(20)]
	public List<UILBoardDefaultItem> uiItems;

	//========================================= __LAYER__ =========================================///

	public override void StartLayer()
	{
		base.StartLayer();
		Init();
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
		// Closing saves the first item's board, the same as tapping it, so uiItems must hold at
		// least one item.
		VKAnalytics.TrackStringParam("boarddefault", "id", uiItems[0].dItem.img_id);
		DatabaseManager.Instance.UpdateUserBoard(uiItems[0].dItem.img_id);
		uiItems[0].goTick.SetActive(true);
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		Close();
	}

	public void Init()
	{
		ClearUI();

		List<DBagItem> listItem = DatabaseManager.Instance.GetBagItemByType(ProductType.BOARD);
		listItem = listItem.Where(a => a.img_id.Contains("default")).ToList();

		float x = transContent.sizeDelta.x;

		// The first limit the count fits picks the height, and counts above the last limit use the
		// last height. Example with limits {4, 8} and heights {300, 600}: 3 items give 300, 6 give
		// 600, and 10 give 600. The width is kept.
		int last = numberItems.Length - 1;
		if (listItem.Count > numberItems[last])
		{
			transContent.sizeDelta = new Vector2(x, contentSizeHeights[last]);
		}
		else
		{
			for (int i = 0; i < numberItems.Length; i++)
			{
				if (listItem.Count <= numberItems[i])
				{
					transContent.sizeDelta = new Vector2(x, contentSizeHeights[i]);
					break;
				}
			}
		}

		LoadData(listItem);
	}

	//========================================= __DATA__ =========================================///
	public void LoadData(List<DBagItem> rewards)
	{
		ClearUI();

		for (int i = 0; i < rewards.Count; i++)
		{
			UILBoardDefaultItem item = null;

			// Existing widgets are reused in order, and extra ones are built and added to uiItems,
			// so the pool only grows. Leftover widgets stay hidden by the ClearUI above.
			if (i < uiItems.Count)
			{
				item = uiItems.ElementAt(i);
				item.gameObject.SetActive(true);
			}
			else
			{
				item = VKCommon.CreateGameObject<UILBoardDefaultItem>(goItemPrefab, goItemContent, true);
				uiItems.Add(item);
			}

			item.LoadItem(rewards[i], this);
		}

	}

	//========================================= __LOAD UI__ =========================================///
	public void ClearUI()
	{
		uiItems.ForEach(a => { a.gameObject.SetActive(false); });
	}

}
