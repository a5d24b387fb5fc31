/*
 * Edits the player's profile. On show it prefills six input fields from the cached user and
 * subscribes to web service responses, and on hide it unsubscribes. The update button trims and
 * validates all six inputs, keeps them in private fields and sends an update request. When the
 * "updateUser" response arrives with OK, the same stored values are written to the local user
 * record, the layer closes and a success popup appears.
 */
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

public class LAccountEdit : VKLayer
{
	//===========================================================//
	[Space(20)]
	[Header("===========================================================")]
	public InputField inpName;

	public InputField inpSex;

	public InputField inpAddress;

	public InputField inpBirthday;

	public InputField inpEmail;
	public InputField inpPhone;

	private string strName;
	private string strSex;
	private string strAddress;
	private string strBirthday;
	private string strEmail;
	private string strPhone;

	//========================================= __LAYER__ =========================================///

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
		// Registered here and removed in HideLayer, so responses are handled only while the layer
		// is shown. Init runs after this, so the inputs reflect the current cached user each time
		// the layer opens.
		VKWebServiceController.Instance.AddListener(OnWebServiceResponse);

		Init();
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
		Close();
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtUpdateClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);

		// Values go into fields, not locals, because OnWebServiceResponse writes these exact
		// values to the local record once the server accepts them.
		strName = inpName.text.Trim();
		strSex = inpSex.text.Trim();
		strAddress = inpAddress.text.Trim();
		strBirthday = inpBirthday.text.Trim();
		strEmail = inpEmail.text.Trim();
		strPhone = inpPhone.text.Trim();

		// Checks run in a fixed order and stop at the first empty field, so a form missing both
		// name and email reports only the name. Whitespace-only input counts as empty after
		// trimming.
		if (string.IsNullOrEmpty(strName))
		{
			VKNotifyController.Instance.AddNotify("50_PopupContents/UI_FULLNAME_MISSING", VKNotifyController.TypeNotify.Error);
			return;
		}

		if (string.IsNullOrEmpty(strSex))
		{
			VKNotifyController.Instance.AddNotify("50_PopupContents/UI_SEX_MISSING", VKNotifyController.TypeNotify.Error);
			return;
		}

		if (string.IsNullOrEmpty(strAddress))
		{
			VKNotifyController.Instance.AddNotify("50_PopupContents/UI_ADDRESS_MISSING", VKNotifyController.TypeNotify.Error);
			return;
		}

		if (string.IsNullOrEmpty(strBirthday))
		{
			VKNotifyController.Instance.AddNotify("50_PopupContents/UI_BIRTHDAY_MISSING", VKNotifyController.TypeNotify.Error);
			return;
		}

		if (string.IsNullOrEmpty(strEmail))
		{
			VKNotifyController.Instance.AddNotify("50_PopupContents/UI_EMAIL_MISSING", VKNotifyController.TypeNotify.Error);
			return;
		}

		if (string.IsNullOrEmpty(strPhone))
		{
			VKNotifyController.Instance.AddNotify("50_PopupContents/UI_PHONE_MISSING", VKNotifyController.TypeNotify.Error);
			return;
		}

		VKLayerController.Instance.ShowLoading();
		GameWebService.SendUpdateUserInfoRequest(strEmail, strBirthday, strSex, strName, strAddress, strPhone);
	}

	public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
	{
		VKWebServiceStatus status = (VKWebServiceStatus)wstatus;

		// This listener receives every web service response, so any code other than "updateUser"
		// is ignored. Loading is hidden whatever the status; on a non-OK status nothing else
		// happens and the layer stays open.
		switch (code)
		{
			case "updateUser":
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					DatabaseManager.Instance.UpdateUserInfo(strEmail, strBirthday, strSex, strName, strAddress, strPhone);
					Close();

					LPopup.OpenPopup("UPDATE", "50_PopupContents/UI_UPDATE_SUCCESS", true);
				}
				break;
		}
	}


	public void Init()
	{
		DUserInfo dUserInfo = DatabaseManager._user;

		inpName.text = !string.IsNullOrEmpty(dUserInfo.fullname) ? dUserInfo.fullname : "";
		inpSex.text = !string.IsNullOrEmpty(dUserInfo.sex) ? dUserInfo.sex : "";
		inpAddress.text = !string.IsNullOrEmpty(dUserInfo.address) ? dUserInfo.address : "";
		inpBirthday.text = !string.IsNullOrEmpty(dUserInfo.birthday) ? dUserInfo.birthday : "";
		inpEmail.text = !string.IsNullOrEmpty(dUserInfo.email) ? dUserInfo.email : "";
		inpPhone.text = !string.IsNullOrEmpty(dUserInfo.phone) ? dUserInfo.phone : "";
	}


}
