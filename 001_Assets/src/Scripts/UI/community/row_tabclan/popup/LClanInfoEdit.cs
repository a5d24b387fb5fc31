/*
 * Clan logo editor that shows the clan's name, code and member count, plus a grid with one cell
 * per logo from AssetManager, with the current logo ticked. Tapping an unticked cell remembers it,
 * shows the loading overlay and sends a change request. The web-service listener is attached only
 * while the layer is shown. It hides the overlay on the clanChangeImg reply and, on success, moves
 * the tick, updates the shown logo and the clan data, and reloads the parent clan tab. Init must
 * run before any cell is tapped, since the request uses its clan data.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LClanInfoEdit : VKLayer
{
	[Space(20), Header("===========================================================")]
	public Image imgLogo;

	public Text txtClanName;

	public Text txtClanId;

	public Text txtClanMember;

	[Space(20)]
	public GameObject goFlagContent;

	public GameObject goFlagPrefab;

	private DClanInfo dClanInfo;

	private TabClanMain tabClanMain;

	private UILClanInfoEditItem uiFlagCurrent;

	/// <summary>
	/// Cell awaiting server confirmation; it replaces uiFlagCurrent only after an OK reply.
	/// </summary>
	private UILClanInfoEditItem uiFlagSelect;

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
		VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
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
		VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
	}

	public void BtCloseClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		Close();
	}

	public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
	{
		VKWebServiceStatus vKWebServiceStatus = (VKWebServiceStatus)wstatus;
		if (code != null && code == "clanChangeImg")
		{
			VKLayerController.Instance.HideLoading();
			// On any non-OK status only the overlay is hidden, so the tick and logo stay on the
			// old choice.
			if (vKWebServiceStatus == VKWebServiceStatus.OK)
			{
				uiFlagCurrent.SetTick(isActive: false);
				uiFlagSelect.SetTick(isActive: true);
				uiFlagCurrent = uiFlagSelect;
				imgLogo.sprite = uiFlagCurrent.imgLogo.sprite;
				// The logo is stored by sprite name, the same value sent in the request.
				dClanInfo.logo = imgLogo.sprite.name;
				tabClanMain._tabClan.ReloadClanInfo(dClanInfo, true);
			}
		}
	}

	public void Init(DClanInfo dClanInfo, TabClanMain tabClanMain)
	{
		this.dClanInfo = dClanInfo;
		this.tabClanMain = tabClanMain;
		txtClanName.text = dClanInfo.clan_name;
		txtClanId.text = "ID: " + dClanInfo.code;
		txtClanMember.text = dClanInfo.number_member;
		Sprite clanLogo = AssetManager.Instance.GetClanLogo(dClanInfo.logo);
		imgLogo.sprite = clanLogo;
		foreach (Sprite sprClanLogo in AssetManager.Instance.sprClanLogos)
		{
			UILClanInfoEditItem uILClanInfoEditItem = VKCommon.CreateGameObject<UILClanInfoEditItem>(goFlagPrefab, goFlagContent);
			uILClanInfoEditItem.LoadItem(sprClanLogo, this);
			// Matching is by sprite object, not by name.
			if (sprClanLogo.Equals(clanLogo))
			{
				uiFlagCurrent = uILClanInfoEditItem;
				uILClanInfoEditItem.SetTick(isActive: true);
			}
			else
			{
				uILClanInfoEditItem.SetTick(isActive: false);
			}
		}
	}

	public void FlagSelect(UILClanInfoEditItem uiItem)
	{
		// The ticked cell is the current logo, so tapping it sends nothing.
		if (!uiItem.goTick.activeSelf)
		{
			VKAudioController.Instance.PlaySound("buttonclick_1");
			uiFlagSelect = uiItem;
			VKLayerController.Instance.ShowLoading();
			GameWebService.SendClanChangeImg(dClanInfo.clan_id, uiItem.imgLogo.sprite.name);
		}
	}
}
