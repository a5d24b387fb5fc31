/*
 * Shows the current user's QR code, which encodes a link to their player info, with buttons to
 * save the image to the gallery or share it. ShowLayer attaches OnQREncodeFinished to the encoder,
 * then Init starts encoding. The handler keeps the resulting texture in texQR. HideLayer detaches
 * the handler and calls ClearUI, which destroys that texture. The save and share buttons do
 * nothing until texQR has been set.
 */
using System.IO;
using VKSdk.QRCode;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LQRCode : VKLayer {
	[Space(20)]
	[Header("===========================================================")]

	public VKQRCodeEncodeController vkQREncode;
	public GameObject goButtonShare;
	public Text txtName;
	public RawImage imgQRCode;
	public Transform[] transCorners;

	public Vector2Int picSize;

	private string urlShare;

	/// <summary>
	/// Texture produced by the encoder. This layer owns it and destroys it in ClearUI.
	/// </summary>
	private Texture2D texQR;

	public override void StartLayer ()
	{
		base.StartLayer ();
	}

	public override void ShowLayer ()
	{
		base.ShowLayer ();
		// The handler is attached before Init calls Encode, so the finished event has a listener
		// whenever it fires.
		vkQREncode.onQREncodeFinished += OnQREncodeFinished;
		Init ();
	}

	public override void ReloadLayer()
	{
		base.ReloadLayer ();
	}

    public override void EnableLayer ()
    {
        base.EnableLayer ();
    }

	public override void DisableLayer ()
	{
		base.DisableLayer ();
	}

	public override void HideLayer ()
	{
		base.HideLayer ();
		vkQREncode.onQREncodeFinished -= OnQREncodeFinished;
		ClearUI ();
	}

	public void BtCloseClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		Close();
	}

	public void BtShareClickListener()
	{
		VKAnalytics.TrackNoParam ("share_userqr", "common");
		VKAudioController.Instance.PlaySound("buttonclick_1");
		if (texQR != null) {
			ShareQRCode ();
		}
	}

	public void BtSaveClickListener()
	{
		VKAnalytics.TrackNoParam ("save_userqr", "common");
		VKAudioController.Instance.PlaySound("buttonclick_1");
		if (texQR != null) {
			SaveQRCode ();
		}
	}

	private void OnQREncodeFinished(Texture2D tex) {
		// A null result is ignored, and whatever texture was shown before stays in place.
		if (tex != null) {
			imgQRCode.texture = tex;
			texQR = tex;
		}
	}

	public void Init()
	{
		txtName.text = "@" + DatabaseManager._user.display_name;
		urlShare = ThisGameManager.GetLongActionLink(DatabaseManager._user.userid, AutoActionType.PLAYERINFO);
		vkQREncode.Encode(urlShare);
	}

	public void SaveQRCode()
	{
		if (texQR != null) {
			// The file name joins a fixed prefix, the user id and the local time down to the
			// second. On success the popup shows translated text followed by the saved path. On
			// failure the popup gets the key string directly.
			VKGalleryController.Instance.SaveImageToGallery (texQR, "rqcode_" + DatabaseManager._user.userid + System.DateTime.Now.ToString ("yyyyMMddHHmmss"), "jpg", delegate(bool success, string path) {
				if (success) {
					LPopup.OpenPopup ("NOTIFICATION", VKLanguage.GetI2LanguageTranslation("50_PopupContents/QR_SAVE_PATH") + ": " + path, true);
					VKAnalytics.TrackFirst("first_qrcode_save");
				} else {
					LPopup.OpenPopup ("NOTIFICATION", "50_PopupContents/QR_SAVE_FAIL", true);
				}
			});
		} else {
			LPopup.OpenPopup ("NOTIFICATION", "50_PopupContents/QR_SAVE_FAIL", true);
		}
	}

	public void ShareQRCode()
	{
		if (texQR != null) {
			// The PNG goes to the temporary cache under one fixed name, so each share overwrites
			// the previous file. The success popup and the first-share analytics run only when the
			// share result is Shared.
			string filePath = Path.Combine (Application.temporaryCachePath, "imgqrcodeshare.png");
			File.WriteAllBytes (filePath, texQR.EncodeToPNG ());
			new NativeShare ().AddFile (filePath, null).SetSubject (VKLanguage.GetI2LanguageTranslation ("50_PopupContents/QR_SHARE_SUBJECT")).SetText (VKLanguage.GetI2LanguageTranslation ("50_PopupContents/QR_SHARE_CONTENT")).SetUrl ("https://share.example/1Crm").SetCallback ((result, shareTarget) => {
				if (result == NativeShare.ShareResult.Shared) {
					LPopup.OpenPopup ("NOTIFICATION", "50_PopupContents/QR_SHARE_SUCCESS", true);
					VKAnalytics.TrackFirst("first_share_qrcode");
				}
			}).Share ();
		} else {
			LPopup.OpenPopup ("NOTIFICATION", "50_PopupContents/QR_SHARE_FAIL", true);
		}
	}

	public void ClearUI()
	{
		if (texQR != null) {
			// The texture is detached from the RawImage before it is destroyed.
			imgQRCode.texture = null;
			Destroy (texQR);
		}
	}
}
