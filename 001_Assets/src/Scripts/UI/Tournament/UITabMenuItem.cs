/*
 * One tournament entry in the menu list. LoadItem fills the texts, the registered marker and the
 * game-type icon. When an image name is set, it shows a banner in place of the "vs" graphic. The
 * banner comes from a local file cache if present, or is downloaded and saved under the same
 * filename. The banner texture belongs to this item and is destroyed on reload and in OnDestroy. A
 * click stores the item on the layer and requests its details.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using VKSdk;
using VKSdk.UI;

public class UITabMenuItem : MonoBehaviour
{
	public Text txtName;
	public Text txtTime;
	public Text txtStatus;

	[Space (10f)]
	public Image imgGameType;
	public Image imgBackground;
	public Image imgBanner;

	[Space (10f)]
	public GameObject goRegistered;
	public GameObject goVs;

	private DTournamentItem dItem;
	private LTournament uiLayer;

	private Texture2D texBanner;

	private void OnDestroy ()
	{
		DestroyTexture ();
	}

	public void LoadItem (DTournamentItem dItem, LTournament layer)
	{
		// The previous banner texture is destroyed before the item is reused for another
		// tournament.
		DestroyTexture ();
		this.dItem = dItem;
		uiLayer = layer;

		txtName.text = dItem.name;
		txtTime.text = dItem.GetTime ();
		txtStatus.text = dItem.GetStatus ();

		goRegistered.SetActive (dItem.received);

		string gameString = VKLanguage.GetI2LanguageTranslation (dItem.IsCoUp () ? "1_Sprites/SPR_CHESS_DOWN" : "1_Sprites/SPR_CHESS_NORMAL");
		imgGameType.sprite = AssetManager.Instance.GetGameTypeByName (gameString);
		imgGameType.SetNativeSize ();

		gameObject.SetActive (true);
		
		imgBanner.gameObject.SetActive (false);
		goVs.SetActive (true);

		if (!string.IsNullOrEmpty (dItem.img)) {
			LoadImage ();
		}
	}

	private void LoadImage ()
	{
		string filename;
		// Any exception while building the paths or loading is swallowed, leaving the "vs" graphic
		// shown. For example, an img with no dot makes strs[1] throw.
		try {
			filename = "";
			string pathImage = "";

			// For a full URL, the cache filename is the last path segment and the image is
			// downloaded from the URL itself. Otherwise "cup.png" is cached as "cup" + language
			// code + ".png" and downloaded from the tournamentImgs storage link.
			if (dItem.img.Contains ("://")) {
				string[] strs2 = dItem.img.Split ('/');
				filename = strs2 [strs2.Length - 1];
				pathImage = dItem.img;
			} else
			{
				string[] strs = dItem.img.Split ('.');
				filename = strs [0] + VKLanguage.GetLanguageCodeForLink () + "." + strs [1];
				pathImage = ThisGameManager.GetStorageLink("tournamentImgs", dItem.img);
			}

			if (!string.IsNullOrEmpty(filename) && FileHelper.CheckFileExists (filename)) {
				texBanner = FileHelper.LoadTexture (filename, false);
			}

			if(texBanner == null)
			{
				// The callback runs after the download finishes. It saves the texture to the cache
				// file and then swaps the banner in.
				StartCoroutine( VKCommon.DownloadImageFromURL(pathImage, delegate(Texture2D texture2DNew) {
					if (null != texture2DNew) {
						FileHelper.SaveTextureToFile(texture2DNew, filename);
						texBanner = texture2DNew;

						imgBanner.sprite = VKCommon.ConvertTexture2DSprite(texBanner, "");
						imgBanner.gameObject.SetActive (true);
						imgBanner.SetNativeSize ();
						goVs.SetActive (false);
					}
				}));
			} else
			{
				imgBanner.sprite = VKCommon.ConvertTexture2DSprite(texBanner, "");
				imgBanner.gameObject.SetActive (true);
				imgBanner.SetNativeSize ();
				goVs.SetActive (false);
			}
		} catch
		{

		}
	}

	private void DestroyTexture ()
	{
		if (texBanner != null) {
			try {
				UnityEngine.Object.Destroy (texBanner);
			} catch { }
			texBanner = null;
		}
	}

	public void ButtonItemClickListener ()
	{
		VKAudioController.Instance.PlaySound ("buttonclick_1", false);

		// The selected item is stored on the layer before the detail request is sent by
		// tournament_id.
		uiLayer._tournamentItem = dItem;
		VKLayerController.Instance.ShowLoading ();
		GameWebService.SendTournamentDetailRequest (dItem.tournament_id);
	}
}
