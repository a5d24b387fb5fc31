/*
 * Lets the player link or unlink other sign-in methods to the current account. Each button starts
 * its operation through a sign-in popup, a Facebook login or the device id, and records the
 * direction in isClickLink. The web service and Facebook callbacks, subscribed only while the
 * layer is shown, read that flag to send the follow-up request, update the local user record and
 * swap the link and unlink buttons. Init sets button visibility from the cached user and sign-in
 * type.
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

public class LAccountLink : VKLayer
{
	//===========================================================//
	[Space(20)]
	[Header("===========================================================")]

	public GameObject goBtLinkTuongKy;
	public GameObject goBtLinkFacebook;
	public GameObject goBtLinkAppleID;
	public GameObject goBtLinkGameTV;
	public GameObject goBtLinkPlayNow;

	public GameObject goBtUnLinkTuongKy;
	public GameObject goBtUnLinkFacebook;
	public GameObject goBtUnLinkAppleID;
	public GameObject goBtUnLinkGameTV;
	public GameObject goBtUnLinkPlayNow;

	/// <summary>
	/// True for a link and false for an unlink. Every button sets it, and the response handlers and
	/// result popups read it later, so it reflects only the most recent button pressed.
	/// </summary>
	public bool isClickLink = false;

	/// <summary>
	/// Device id saved when a PlayNow request is sent, so the linkGuest response can store that
	/// same id.
	/// </summary>
	private string udid;

	/// <summary>
	/// Sign-in popups opened for TuongKy or GameTV, kept so that a successful response can close
	/// them.
	/// </summary>
	private LSigninPopupCallania lSigninPopupCallania;
	private LSigninPopup lSigninPopup;

	//========================================= __LAYER__ =========================================///

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
		VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
		VKFacebookManager.Instance.OnFacebookResult += OnFacebookResult;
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
		VKFacebookManager.Instance.OnFacebookResult -= OnFacebookResult;
		ClearUI();
	}

	public void BtCloseClickListener()
	{
		Close();
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtLinkTuongKyClickListener()
	{
		isClickLink = true;
		lSigninPopup = (LSigninPopup)VKLayerController.Instance.ShowLayer("LSigninPopup");
		lSigninPopup.SetSDKType(TuongKySDKType.LINK);
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtLinkFacebookClickListener()
	{
		isClickLink = true;

		// With an existing Facebook session and token, the request goes out at once. Otherwise
		// FBlogin starts, and OnFacebookResult sends the request after GetMyData succeeds.
		if (VKFacebookManager.Instance.IsLoggedIn() && !string.IsNullOrEmpty(VKFacebookManager.Instance.accessToken))
		{
			VKLayerController.Instance.ShowLoading();
			GameWebService.SendLinkFacebookRequest(true, VKFacebookManager.Instance.accessToken);
		}
		else
		{
			VKFacebookManager.Instance.FBlogin();
		}

		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtLinkAppleIDClickListener()
	{
		isClickLink = true;
		// Apple ID link and unlink only show a not-allowed popup; no request is sent.
		LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/UI_LINK_APPLE_NOTALLOW", true);
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtLinkGameTVClickListener()
	{
		isClickLink = true;
		lSigninPopupCallania = (LSigninPopupCallania)VKLayerController.Instance.ShowLayer("LSigninPopupCallania");
		lSigninPopupCallania.SetSDKType(GTVIDSDKType.LINK);
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtLinkPlayNowClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);

		isClickLink = true;
		udid = VKCommon.DeviceUniqueIdentifier();

		// An empty id or the literal "n/a" means there is no usable device id, so a popup is shown
		// and neither loading nor a request starts.
		if (string.IsNullOrEmpty(udid) || udid.Equals("n/a"))
		{
			LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/UI_LINK_PLAYNOW_NOTALLOW", true);
			return;
		}

		VKLayerController.Instance.ShowLoading();
		GameWebService.SendLinkPlayNowRequest(true, udid);
	}

	//UNLINK
	public void BtUnLinkTuongKyClickListener()
	{
		isClickLink = false;
		lSigninPopup = (LSigninPopup)VKLayerController.Instance.ShowLayer("LSigninPopup");
		lSigninPopup.SetSDKType(TuongKySDKType.UNLINK);
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtUnLinkFacebookClickListener()
	{
		isClickLink = false;

		if (VKFacebookManager.Instance.IsLoggedIn() && !string.IsNullOrEmpty(VKFacebookManager.Instance.accessToken))
		{
			VKLayerController.Instance.ShowLoading();

			GameWebService.SendLinkFacebookRequest(false, VKFacebookManager.Instance.accessToken);
		}
		else
		{
			VKFacebookManager.Instance.FBlogin();
		}

		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtUnLinkAppleIDClickListener()
	{
		isClickLink = false;
		LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/UI_LINK_APPLE_NOTALLOW", true);
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtUnLinkGameTVClickListener()
	{
		isClickLink = false;
		lSigninPopupCallania = (LSigninPopupCallania)VKLayerController.Instance.ShowLayer("LSigninPopupCallania");
		lSigninPopupCallania.SetSDKType(GTVIDSDKType.UNLINK);
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void BtUnLinkPlayNowClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);

		isClickLink = false;
		udid = VKCommon.DeviceUniqueIdentifier();

		if (string.IsNullOrEmpty(udid) || udid.Equals("n/a"))
		{
			LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/UI_LINK_PLAYNOW_NOTALLOW", true);
			return;
		}

		VKLayerController.Instance.ShowLoading();
		GameWebService.SendLinkPlayNowRequest(false, udid);
	}

	public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
	{
		VKWebServiceStatus status = (VKWebServiceStatus)wstatus;

		// Each case hides loading whatever the status and does more only on OK. After a link the
		// link button hides and the unlink button shows; after an unlink it is the reverse. Codes
		// not listed are ignored, since this listener receives every response.
		switch (code)
		{
			case "linkTuongKy":
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					// The reference is cleared after closing, so a second response does not close
					// the popup again.
					if (lSigninPopup != null)
					{
						lSigninPopup.Close();
						lSigninPopup = null;
					}

					ResultSuccess();
					DatabaseManager.Instance.UpdateUserLinkTuongKy(isClickLink);
					goBtLinkTuongKy.SetActive(!isClickLink);
					goBtUnLinkTuongKy.SetActive(isClickLink);
				}
				break;
			case "linkCallania":
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					if (lSigninPopupCallania != null)
					{
						lSigninPopupCallania.Close();
						lSigninPopupCallania = null;
					}

					ResultSuccess();
					// A link is recorded as a fixed non-empty string rather than an id from the
					// response, and an unlink as an empty string.
					DatabaseManager.Instance.UpdateUserLinkCallania(isClickLink ? "idfakedechodoloi" : "");
					goBtLinkGameTV.SetActive(!isClickLink);
					goBtUnLinkGameTV.SetActive(isClickLink);
				}
				break;
			case "linkFb":
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					ResultSuccess();
					// The Facebook user id is read when the response arrives, from the current
					// Facebook session.
					DatabaseManager.Instance.UpdateUserLinkFacebook(isClickLink ? VKFacebookManager.Instance.GetUserId() : "");
					goBtLinkFacebook.SetActive(!isClickLink);
					goBtUnLinkFacebook.SetActive(isClickLink);
				}
				break;
			// Only hides loading; no record or button changes here.
			case "linkApple":
				VKLayerController.Instance.HideLoading();
				break;
			case "linkGuest":
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					ResultSuccess();
					DatabaseManager.Instance.UpdateUserLinkPlayNow(isClickLink ? udid : "");
					goBtLinkPlayNow.SetActive(!isClickLink);
					goBtUnLinkPlayNow.SetActive(isClickLink);
				}
				break;
		}
	}

	public void OnFacebookResult(VKFacebookManager.FacebookAction action, bool success)
	{
		switch (action)
		{
			case VKFacebookManager.FacebookAction.Login:

				// A successful login only shows loading and waits for GetMyData, which sends the
				// follow-up request. A failed login shows the fail popup.
				if (success)
				{
					VKLayerController.Instance.ShowLoading();
				}
				else
				{
					ResultFail();
				}

				break;
			case VKFacebookManager.FacebookAction.GetMyData:

				if (success)
				{
					VKLayerController.Instance.ShowLoading();
					// isClickLink still holds the direction chosen before the login started, so it
					// decides whether this request links or unlinks.
					GameWebService.SendLinkFacebookRequest(isClickLink, VKFacebookManager.Instance.accessToken);
				}
				else
				{
					VKLayerController.Instance.HideLoading();
					ResultFail();
				}

				break;
		}
	}

	public void Init()
	{
		// All ten buttons are hidden first, so only the ones enabled below end up visible.
		ClearUI();

		DUserInfo dUserInfo = DatabaseManager._user;

		// For GameTV, TuongKy and PlayNow, exactly one button of each pair shows, chosen by
		// whether the user already has that link. If the player signed in with that provider, both
		// stay hidden. Facebook and Apple ID buttons stay hidden here. Example: a GUEST sign-in
		// with an empty pid and pass true shows the GameTV link and TuongKy unlink buttons, and no
		// PlayNow button.
		goBtLinkGameTV.SetActive(DatabaseManager._signinType != SigninType.GAMETV && string.IsNullOrEmpty(dUserInfo.pid));
		goBtUnLinkGameTV.SetActive(DatabaseManager._signinType != SigninType.GAMETV && !string.IsNullOrEmpty(dUserInfo.pid));

		goBtLinkTuongKy.SetActive(DatabaseManager._signinType != SigninType.TUONGKY && !dUserInfo.pass);
		goBtUnLinkTuongKy.SetActive(DatabaseManager._signinType != SigninType.TUONGKY && dUserInfo.pass);

		goBtLinkPlayNow.SetActive(DatabaseManager._signinType != SigninType.GUEST && string.IsNullOrEmpty(dUserInfo.deviceid));
		goBtUnLinkPlayNow.SetActive(DatabaseManager._signinType != SigninType.GUEST && !string.IsNullOrEmpty(dUserInfo.deviceid));
	}

	public void ClearUI()
	{
		goBtLinkTuongKy.SetActive(false);
		goBtLinkFacebook.SetActive(false);
		goBtLinkAppleID.SetActive(false);
		goBtLinkGameTV.SetActive(false);
		goBtLinkPlayNow.SetActive(false);

		goBtUnLinkTuongKy.SetActive(false);
		goBtUnLinkFacebook.SetActive(false);
		goBtUnLinkAppleID.SetActive(false);
		goBtUnLinkGameTV.SetActive(false);
		goBtUnLinkPlayNow.SetActive(false);
	}

	void ResultFail()
	{
		// The title is the translation of LINK or UNLINK, picked by isClickLink, and the message
		// is that title followed by a second translated text.
		string title = VKLanguage.GetI2LanguageTranslation(isClickLink ? "LINK" : "UNLINK");
		LPopup.OpenPopup(title, title + VKLanguage.GetI2LanguageTranslation("50_PopupContents/UI_UNLINK_SUCCESS"), true);
	}

	void ResultSuccess()
	{
		string title = VKLanguage.GetI2LanguageTranslation(isClickLink ? "LINK" : "UNLINK");
		// Same title and message layout as ResultFail, with a different text key.
		LPopup.OpenPopup(title, title + VKLanguage.GetI2LanguageTranslation("50_PopupContents/UI_LINK_SUCCESS"), true);
	}

}
