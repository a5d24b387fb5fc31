/*
 * One selectable board entry: LoadItem binds the data and the owning layer and clears the tick.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILBoardDefaultItem : MonoBehaviour
{
	public GameObject goTick;
	public Image imgBoardIcon;
	public Text txtName;

	private LBoardDefault uiLayer;
	public DBagItem dItem;

	public void LoadItem(DBagItem dBagItem, LBoardDefault layer)
	{
		uiLayer = layer;
		dItem = dBagItem;

		goTick.SetActive(false);
		txtName.text = dItem.produc_name;
		imgBoardIcon.sprite = AssetManager.Instance.GetBoardById(dItem.img_id);
	}

	//========================================= __EVENT__ =========================================///
	public void BtItemClickListener()
	{
		// Saves this board for the user, shows the tick and closes the layer set in LoadItem, so
		// LoadItem must have run first.
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		VKAnalytics.TrackStringParam("boarddefault", "id", dItem.img_id);
		DatabaseManager.Instance.UpdateUserBoard(dItem.img_id);
		goTick.SetActive(true);
		uiLayer.Close();
	}

}
