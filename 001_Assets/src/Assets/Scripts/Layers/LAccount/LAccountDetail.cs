/*
 * Read-only view of the player's profile: Init copies name, sex, address, birthday, email and
 * phone from a user record into text fields. It keeps no state of its own and sends no requests.
 * Nothing in the layer's lifecycle calls Init, so the texts show whatever was last passed in.
 */
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine;
using TMPro;

using VKSdk;
using VKSdk.UI;
using VKSdk.Notify;
using VKSdk.WebService;

public class LAccountDetail : VKLayer
{
	//===========================================================//
	[Space(20)]
	[Header("===========================================================")]
	public Text txtName;

	public Text txtSex;
	public Text txtAddress;
	public Text txtBirthday;
	public Text txtCMT;
	public Text txtNgayCap;
	public Text txtNoiCap;

	public Text txtEmail;
	public Text txtPhone;

	//========================================= __LAYER__ =========================================///

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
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
	}

	public void BtCloseClickListener()
	{
		Close();
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
	}

	public void Init(DUserInfo dUserInfo)
	{
		// Null or empty values become an empty string, so fields missing from an incomplete
		// profile appear blank.
		txtName.text = !string.IsNullOrEmpty(dUserInfo.fullname) ? dUserInfo.fullname : "";
		txtSex.text = !string.IsNullOrEmpty(dUserInfo.sex) ? dUserInfo.sex : "";
		txtAddress.text = !string.IsNullOrEmpty(dUserInfo.address) ? dUserInfo.address : "";
		txtBirthday.text = !string.IsNullOrEmpty(dUserInfo.birthday) ? dUserInfo.birthday : "";
		txtEmail.text = !string.IsNullOrEmpty(dUserInfo.email) ? dUserInfo.email : "";
		txtPhone.text = !string.IsNullOrEmpty(dUserInfo.phone) ? dUserInfo.phone : "";
	}

	public void ClearUI()
	{

	}


}
