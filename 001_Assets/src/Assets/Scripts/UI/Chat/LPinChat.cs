/*
 * Lets the user edit a pinned chat message made of a text part and a link part, kept as one string
 * joined by a fixed separator literal. Init splits an existing pin back into the two input fields.
 * The update button joins them and sends the result through the chess server manager, then closes
 * the layer.
 */
using System;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using UnityEngine.UI;

public class LPinChat : VKLayer {

	[Space(20)]
	[Header("===========================================================")]

	public InputField inpPinContent, inpPinLink;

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

	public void BtCloseClickListener()
	{
		Close ();
		VKAudioController.Instance.PlaySound("buttonclick_1");
	}

	public void BtUpdateClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		// The content text passes through the bad-message filter after trimming; the link is only
		// trimmed.
		string strContent = VKCommon.ReplaceBadMessage (inpPinContent.text.Trim ());
		string strLink = inpPinLink.text.Trim ();
		string strPin = "";
		// If either field is empty after trimming, strPin stays empty and that empty string is the
		// value sent.
		if (!string.IsNullOrEmpty (strContent) && !string.IsNullOrEmpty (strLink)) {
			strPin = strContent + "@大公@" + strLink;
		}
		SfsChessManager.Instance.SendPinChat (strPin);
		Close ();
	}

	public void Init(string strPin)
	{
		if (string.IsNullOrEmpty (strPin)) {
			inpPinContent.text = "";
			inpPinLink.text = "";
			return;
		}
		// Any pin that does not split into exactly two parts leaves both fields empty. This covers
		// a string with no separator (one part) and one with two separators (three parts).
		string [] split = strPin.Split(new string[]{ "@大公@" }, StringSplitOptions.None);
		if (split == null || split.Length != 2) {
			inpPinContent.text = "";
			inpPinLink.text = "";
			return;
		}
		inpPinContent.text = split[0];
		inpPinLink.text = split[1];
	}
}
