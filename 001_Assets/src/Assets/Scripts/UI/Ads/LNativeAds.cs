/*
 * Shows a popup that can count down before it displays a native ad, then counts down again before
 * the close button can be used. The static ShowNativeAds opens the layer only when none is already
 * open, then calls Init. Init either starts the pre-ad countdown (ShowAdIn) or goes straight to
 * ShowAd. Both countdowns are LeanTween value tweens on this gameObject, so the cancel in
 * HideLayer stops whichever is running. If the ad manager cannot show the native ad, the layer
 * closes itself and the show callback is never run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LNativeAds : VKLayer {

	[Space(20)]
	public VKAdsNativeUI adNativeUI;

	[Space(20)]
	public Image imgBackground;
	public Color cBgActive;

	[Space(20)]
	public GameObject goNativeAds;
	public GameObject goTimeClose;

	public GameObject goAdIn;

	[Space(20)]
	[Header("TIME CLOSE")]
	public GameObject goTimeCloseBG;
	public Button btTimeClose;
	public Text txtTimeClose;

	[Space(20)]
	[Header("AD IN")]
	public Text txtAdInTime;
	/// <summary>
	/// Countdown lengths in seconds, set by Init; zero or less skips the matching countdown.
	/// </summary>
	float timeAdIn;
	float timeClose;

	System.Action actionShowAds;

    public override void StartLayer ()
	{
		base.StartLayer ();
	}

	public override void ShowLayer ()
	{
		base.ShowLayer ();
	}

	public override void ReloadLayer()
	{
		base.ReloadLayer ();
	}

    public override void EnableLayer ()
    {
        base.EnableLayer ();
		adNativeUI.Enable();
    }

	public override void DisableLayer ()
	{
		base.DisableLayer ();
		adNativeUI.Disable();
	}

	public override void HideLayer ()
	{
		base.HideLayer ();
		LeanTween.cancel(gameObject);
	}

	public void BtCancelClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		Close();
	}

	public void Init(float timeAdIn, float timeClose, System.Action actionShowAds)
	{
		this.timeAdIn = timeAdIn;
		this.timeClose = timeClose;
		this.actionShowAds = actionShowAds;
		if (timeAdIn > 0) {
			ShowAdIn();
		} else {
			ShowAd();
		}
	}

	void ShowAdIn() {
		txtAdInTime.text = timeAdIn.ToString ("F0");
		goAdIn.SetActive(true);
		// Tweens from timeAdIn down to 0 over timeAdIn seconds. The guard skips the first value,
		// which equals timeAdIn, so the label set just above stays until the value drops. The
		// completion callback shows "0", hides the countdown and moves on to ShowAd.
		LeanTween.value (gameObject, delegate(float value){
			if(value < timeAdIn){
				txtAdInTime.text = (value + 1).ToString ("F0");
			}
		}, timeAdIn, 0, timeAdIn).setOnComplete(delegate(){
			txtAdInTime.text = "0";
			goAdIn.SetActive(false);
			ShowAd();
		});
	}

	void ShowAd() {
		// When the ad cannot be shown, the layer closes before the callback, the close countdown
		// or any analytics, so none of these happen.
		if (!VKAdsManager.Instance.ShowAdNative(adNativeUI)) {
			Close ();
			return;
		}
		if (actionShowAds != null) {
			actionShowAds();
		}
		goTimeClose.SetActive(true);
		imgBackground.color = cBgActive;
		VKAnalytics.TrackFirst("first_show_nativeadpopup");
		VKAnalytics.TrackNoParam("show_nativeadpopup", "common");
		// The close button stays non-interactable until this second countdown finishes. The
		// translated text is a format string that receives the remaining seconds as its first
		// argument.
		if (timeClose > 0) {
			btTimeClose.interactable = false;
			string strRemaining = VKLanguage.GetI2LanguageTranslation ("0_Ads/TIME_REMAINING");
			txtTimeClose.text = string.Format (strRemaining, timeClose.ToString ("F0"));
			goTimeCloseBG.SetActive(true);
			txtTimeClose.gameObject.SetActive(true);
			LeanTween.value (gameObject, delegate(float value){
				if(value < timeClose){
					txtTimeClose.text = string.Format (strRemaining, (value + 1).ToString ("F0"));
				}
			}, timeClose, 0, timeClose).setOnComplete(delegate(){
				txtTimeClose.text = string.Format (strRemaining, "0");
				ShowCloseAd();
			});
		} else {
			ShowCloseAd();
		}
	}

	private void ShowCloseAd() {
		btTimeClose.interactable = true;
		goTimeCloseBG.SetActive(false);
		txtTimeClose.gameObject.SetActive(false);
	}

	/// <summary>
	/// Entry point for callers, with defaults of 3 seconds before the ad and 5 before closing. A
	/// second call while the layer is already open is ignored, and its arguments are dropped.
	/// </summary>
	public static void ShowNativeAds(float timeAdIn = 3f, float timeClose = 5f, System.Action actionShowAds = null) {
		if (VKLayerController.Instance.GetLayer<LNativeAds>() == null) {
			LNativeAds lNativeAds = (LNativeAds)VKLayerController.Instance.ShowLayer ("LNativeAds");
			lNativeAds.Init (timeAdIn, timeClose, actionShowAds);
		}
	}
}
