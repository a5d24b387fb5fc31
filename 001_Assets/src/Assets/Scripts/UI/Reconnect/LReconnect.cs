/*
 * A layer with no behaviour of its own: every lifecycle override only calls the VKLayer base
 * method.
 */
using UnityEngine;
using VKSdk.UI;

public class LReconnect : VKLayer {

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
    }

	public override void DisableLayer ()
	{
		base.DisableLayer ();
	}

	public override void HideLayer ()
	{
		base.HideLayer ();
	}
}
