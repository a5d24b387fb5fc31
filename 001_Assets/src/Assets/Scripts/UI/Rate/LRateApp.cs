/*
 * Rate prompt with three buttons, each of which closes the layer first. OK and No thanks both call
 * IgnoreRate, and OK also opens the Android store link from the game config. Later calls
 * ShowRateSuccess with -3. The first open and the first OK and No thanks clicks are tracked.
 */
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class LRateApp : VKLayer {

	public override void StartLayer ()
	{
		base.StartLayer ();
	}

	public override void ShowLayer ()
	{
		base.ShowLayer ();
		VKAnalytics.TrackFirst("first_open_ratepopup");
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
	}

	public void BtOkClickListener()
	{
		Close();
		VKRateAppController.Instance.IgnoreRate();
		VKAudioController.Instance.PlaySound("buttonclick_1");
		VKAnalytics.TrackFirst ("first_rate_ok_click");
		VKCommon.OpenLink(DatabaseManager._gameConfig.linkStoreAndroid);
	}

	public void BtLateClickListener()
	{
		Close();
		VKRateAppController.Instance.ShowRateSuccess(-3);
		VKAudioController.Instance.PlaySound("buttonclick_1");
	}

	public void BtNoThankClickListener()
	{
		Close();
		VKRateAppController.Instance.IgnoreRate();
		VKAudioController.Instance.PlaySound("buttonclick_1");
		VKAnalytics.TrackFirst ("first_rate_no_click");
	}
}
