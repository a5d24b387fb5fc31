using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UITabClanMenuItem : MonoBehaviour
{
	public UnityEngine.UI.Text txtClanName;
	public UnityEngine.UI.Text txtClanId;
	public UnityEngine.UI.Text txtClanDesc;
	public UnityEngine.UI.Text txtUser;
	public UnityEngine.UI.Image imgBackground;
	public UnityEngine.UI.Image imgBorder;
	public UnityEngine.UI.Image imgLogo;
	public GameObject goJoined;
	public List<GameObject> goActions;
	public TMPro.TMP_Text txtAction;
	private DClanItem dItem;
	private Texture2D texLogo;

	private void OnDestroy()
	{
		DestroyTexture();
	}

	public void LoadItem(DClanItem dItem, bool isJoined)
	{
		string filename;
		this.dItem = dItem;
		DestroyTexture();
		if (dItem.userid.Equals(DatabaseManager._user.userid))
		{
			txtClanName.text = dItem.clan_name + "  [" + VKSdk.VKLanguage.GetI2LanguageTranslation("CLAN_MASTER") + "]";
		}
		else
		{
			txtClanName.text = dItem.clan_name;
		}
		txtClanId.text = "ID: " + dItem.code;
		txtClanDesc.text = (string.IsNullOrEmpty(dItem.noti_out) ? "" : dItem.noti_out);
		txtUser.text = dItem.number_member;
		if (!string.IsNullOrEmpty(dItem.logo) && dItem.logo.Contains("http"))
		{
			string[] array = dItem.logo.Split(new char[1]
			{
				'/'
			});
			filename = array[array.Length - 1];
			if (!string.IsNullOrEmpty(filename) && VKSdk.FileHelper.CheckFileExists(filename))
			{
				texLogo = VKSdk.FileHelper.LoadTexture(filename);
			}
			if (texLogo == null)
			{
				StartCoroutine(VKSdk.VKCommon.DownloadImageFromURL(dItem.logo, delegate(Texture2D texture2DNew)
				{
					if (texture2DNew != null)
					{
						VKSdk.FileHelper.SaveTextureToFile(texture2DNew, filename);
						imgLogo.sprite = VKSdk.VKCommon.ConvertTexture2DSprite(texture2DNew);
						texLogo = texture2DNew;
					}
				}));
			}
			else
			{
				imgLogo.sprite = VKSdk.VKCommon.ConvertTexture2DSprite(texLogo);
			}
		}
		else
		{
			imgLogo.sprite = AssetManager.Instance.GetClanLogo(dItem.logo);
		}
		if (string.IsNullOrEmpty(dItem.event_name))
		{
			HideAction();
		}
		else
		{
			ShowAction(dItem.event_name);
		}
		goJoined.SetActive(isJoined);
	}

	public void ShowAction(string key)
	{
		goActions.ForEach(delegate(GameObject a)
		{
			a.SetActive(value: true);
		});
		txtAction.text = VKSdk.VKLanguage.GetI2LanguageTranslation(key);
	}

	public void HideAction()
	{
		goActions.ForEach(delegate(GameObject a)
		{
			a.SetActive(value: false);
		});
	}

	private void DestroyTexture()
	{
		if (texLogo != null)
		{
			try
			{
				UnityEngine.Object.Destroy(texLogo);
			}
			catch
			{
			}
			texLogo = null;
		}
	}

	public void BtItemClickListener()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		VKSdk.UI.VKLayerController.Instance.ShowLoading();
		GameWebService.SendClanInfo(dItem.clan_id);
	}
}
