/*
 * Reward popup for a jackpot or big win. Init plays a sound, sets the title, and shows the
 * matching effect. It then shows one of two item views, chosen by whether the image id is a URL.
 * The receive button is revealed one second later. HideLayer cancels that pending reveal and
 * resets the views.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LJackpot : VKLayer {
	[Space(20), Header("===========================================================")]
	[SerializeField] public TMP_Text txtTitle;

	[Space(20)] public UILRewardItem uiItem;
	public UILRewardItem uiItemLink;
	[Space(20)] public GameObject goBtReceive;
	public GameObject goBigWinEffect, goJackpotEffect;

	public override void StartLayer() {
		base.StartLayer();
	}

	public override void ShowLayer() {
		base.ShowLayer();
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
		LeanTween.cancel(gameObject);
		ClearUI();
	}

	public void BtCloseClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		Close();
	}

	public void Init(DRewardItem reward, bool isJackpot, string title = "") {
		ClearUI();
		VKAudioController.Instance.PlaySound(isJackpot ? "coin_purchase" : "win");
		// A given title is translated. If it was empty, or translates to empty, the RECEIVE_ITEM
		// text is used instead.
		if (!string.IsNullOrEmpty(title)) title = VKLanguage.GetI2LanguageTranslation(title);
		if (string.IsNullOrEmpty(title)) title = VKLanguage.GetI2LanguageTranslation("RECEIVE_ITEM");
		txtTitle.text = title;
		goBigWinEffect.SetActive(!isJackpot);
		goJackpotEffect.SetActive(isJackpot);

		// Any img_id containing "http" is loaded as a remote icon; anything else goes through the
		// local item view.
		if (reward.img_id.Contains("http")) {
			uiItemLink.gameObject.SetActive(true);
			uiItemLink.LoadIconFromURL(reward.img_id);
		} else {
			uiItem.gameObject.SetActive(true);
			uiItem.LoadItem(reward);
		}

		// Tied to gameObject, so the LeanTween.cancel in HideLayer drops this reveal if the popup
		// closes within the second.
		LeanTween.delayedCall(gameObject, 1f, () => {
			goBtReceive.SetActive(true);
		});
	}

	public void ClearUI() {
		goBtReceive.SetActive(false);
		uiItem.gameObject.SetActive(false);
		uiItemLink.gameObject.SetActive(false);
	}
}
