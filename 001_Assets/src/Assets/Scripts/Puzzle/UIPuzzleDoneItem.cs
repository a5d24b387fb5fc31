/*
 * One row of the done-puzzle infinite scroll. The scroll calls UpdateItemData with a
 * DPuzzleDoneItem and skips the redraw when this active row already shows that same object. A
 * placeholder item (IsNone) borrows the list tab's shared goTextMore object, and clicking it loads
 * the next page. A real item shows name, time and moves, and clicking it replays that puzzle when
 * energy is available.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VKSdk;
using VKSdk.WebService;
using VKSdk.UI;
using Scrmizu;

[RequireComponent(typeof(RectTransform))]
public class UIPuzzleDoneItem : MonoBehaviour, IInfiniteScrollItem
{
	public Image imgBackground;
	public TMP_Text txtName;
    public TMP_Text txtMove;
	public TMP_Text txtTime;
	public GameObject goLine;

    public DPuzzleDoneItem dDone;
    private GameObject goBtReload;

	//================================================

	public void UpdateItemData(object data)
	{
		DPuzzleDoneItem dTemp = (DPuzzleDoneItem) data;
		// Reference equality: only the same object instance is skipped.
		if (this.gameObject.activeSelf && dDone != null && dDone == dTemp) {
			return;
		}
		this.gameObject.SetActive(true);
		LoadDone(dTemp);
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
		HideBtReload();
	}
	
	private void HideBtReload()
	{
		// Only drops this row's reference and hides the object. It stays under this row's
		// transform until the list tab moves it back.
		if (goBtReload != null) {
			goBtReload.SetActive(false);
			goBtReload = null;
		}		
	}

    //================================================

	private void LoadDone(DPuzzleDoneItem dTemp)
	{
		dDone = dTemp;
		if (dTemp.IsNone()) {
			LPuzzleLobby lobby = VKLayerController.Instance.GetLayer<LPuzzleLobby>();
			// One shared object, moved into whichever row shows the placeholder.
			goBtReload = lobby.tabList.goTextMore;
			goBtReload.transform.SetParent(this.transform);
			goBtReload.SetActive(true);
			goLine.gameObject.SetActive(false);
			txtName.text = "";
			txtTime.text = "";
			txtMove.text = "";
			return;
		}

        // Lets go of the shared button if this row is being reused for a real item.
        HideBtReload();
		goLine.gameObject.SetActive(true);
		// A time_play that cannot be parsed is shown as 0.
		int nTime = 0; int.TryParse(dDone.time_play, out nTime);
		txtName.text 		= VKLanguage.GetI2LanguageTranslation("2_Puzzle/PZ_TITLENAME") + " " + dDone.id_data;
		txtTime.text 		= VKLanguage.GetI2LanguageTranslation("TIME") + ": " + VKCommon.ConvertIntegerToTime(nTime);
		txtMove.text 		= VKLanguage.GetI2LanguageTranslation("2_Puzzle/PZ_MOVES") + ": " + dDone.numberMoves;
	}

	public void BtItemClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		if (dDone.IsNone()) {
			VKLayerController.Instance.GetLayer<LPuzzleLobby>().tabList.LoadMorePuzzle();
		}
		else {
			DBagItem dBagItem = DatabaseManager.Instance.GetBagItemContain(ProductType.PUZZLE, "energie");
			// With no energy this goes straight to the package layer, with no ad fallback as the
			// menu tab has.
			if (dBagItem == null || dBagItem.GetNumber() <= 0) {
				VKLayerController.Instance.ShowLayer("LPuzzlePackage");
			}
			else {
				LGamePuzzle._puzzleId = dDone.id_data; 
				LGamePuzzle._isDaily = false;
        		VKLayerController.Instance.ShowLayer("LGamePuzzle");
			}
		}
	}
}
