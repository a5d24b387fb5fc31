/*
 * One selectable logo cell whose tick marks the clan's current logo; taps are forwarded to the
 * owning LClanInfoEdit, which decides whether to send a change.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILClanInfoEditItem : MonoBehaviour
{
	public Image imgLogo;

	public GameObject goTick;

	private LClanInfoEdit lLayer;

	public void LoadItem(Sprite spr, LClanInfoEdit layer)
	{
		lLayer = layer;
		imgLogo.sprite = spr;
	}

	public void SetTick(bool isActive)
	{
		goTick.SetActive(isActive);
	}

	public void BtItemClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		lLayer.FlagSelect(this);
	}
}
