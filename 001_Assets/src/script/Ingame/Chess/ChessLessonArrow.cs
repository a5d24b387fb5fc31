/*
 * Draws one numbered move arrow between two board cells for a lesson or a puzzle. LoadArrow places
 * it on the source cell and picks one of three shapes. Two are knight L-shapes, mirrored by scale;
 * the third is a straight arrow stretched to the cell distance and rotated toward the target. The
 * chosen number label is moved under a shared parent so it stays upright, so OnEnable and
 * OnDisable drive its visibility by hand. OnPoolGiveBack puts the label back under the arrow. A
 * click either passes turnIndex to the lesson manager or triggers the puzzle move.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class ChessLessonArrow : MonoBehaviour
{
    public RectTransform       rectArrow3;
    public List<GameObject>    goArrows;
    public List<GameObject>    goNumbers;
    public List<GameObject>    goButtons;
    public List<Text>          txtNumbers;
    public  Transform          tranNumberParent;
    public  ChessArrowAction   arrowAction;
    /// <summary>
    /// Zero-based; the label shows turnIndex + 1, and a negative value keeps the label hidden on
    /// enable.
    /// </summary>
    [HideInInspector] public int turnIndex;

    private Transform tranParent;
    private Transform tranArrow;
    private Transform tranNumber;
    public void LoadArrow(int colFrom, int rowFrom, int colTo, int rowTo, bool isKnight, int index, bool isViewOnly, ChessArrowAction aAction)
    {
        this.turnIndex = index;
        index++;
        this.arrowAction = aAction;
        tranParent = transform.parent;
        // Resets all three shapes before one is chosen, since a pooled arrow may still show an
        // earlier one.
        goArrows.ForEach( a=> a.SetActive(false));
        goNumbers.ForEach( a => a.transform.localEulerAngles = Vector3.zero);
        txtNumbers.ForEach( a => a.text = index.ToString());
        goButtons.ForEach(a => a.SetActive(isViewOnly));
        TableItem tableItemFrom = GamePlayManager.Instance.GetTableItem(colFrom, rowFrom);
        TableItem tableItemTo   = GamePlayManager.Instance.GetTableItem(colTo, rowTo);
        // Parenting to the source cell and zeroing the local position, then restoring the old
        // parent, leaves the arrow at the cell's position under its usual parent.
        transform.SetParent(tableItemFrom.transform);
        transform.localPosition = Vector3.zero;
        transform.SetParent(tranParent);
        tranArrow   = goArrows[0].transform;
        tranNumber  = goNumbers[0].transform;
        if (isKnight)
        {
            int x = colTo - colFrom;
            int y = rowTo - rowFrom;
            // A column change above one picks arrows[1], otherwise arrows[0]. Example: (3,3) to
            // (1,4) gives x=-2, y=1, so arrows[1] with scale (1,1,1).
            if (Mathf.Abs(x) > 1)
            {
                tranArrow   = goArrows[1].transform;
                tranNumber  = goNumbers[1].transform;
                goArrows[1].SetActive(true);
                tranArrow.localScale = new Vector3(x < 0 ? 1 : -1, y < 0 ? -1 : 1, 1);
            }
            else
            {
                tranArrow   = goArrows[0].transform;
                tranNumber  = goNumbers[0].transform;
                goArrows[0].SetActive(true);
                tranArrow.localScale = new Vector3(x < 0 ? 1 : -1, y < 0 ? -1 : 1, 1);
            }
        }
        else
        {
            tranArrow   = goArrows[2].transform;
            tranNumber  = goNumbers[2].transform;
            goArrows[2].SetActive(true);
            // The distance is measured between local positions and becomes rectArrow3's height.
            float dis = Vector3.Distance(tableItemFrom.transform.localPosition, tableItemTo.transform.localPosition);
            rectArrow3.sizeDelta = new Vector2(rectArrow3.sizeDelta.x, dis);
            Vector3 dir    = tableItemTo.transform.localPosition - tableItemFrom.transform.localPosition;
            float   angleZ = Mathf.Atan2(dir.y, dir.x) * 180f / Mathf.PI;
            // Adding 270 is the same as subtracting 90, so the arrow's local up axis points from
            // source to target; for dir (1,0) the z angle is 270.
            tranArrow.eulerAngles = new Vector3(0, 0, 270 + angleZ);
        }
        // Under the shared parent with zero rotation and unit scale, the label is not flipped or
        // turned by the arrow.
        tranNumber.SetParent(tranNumberParent);
        tranNumber.localEulerAngles = Vector3.zero;
        tranNumber.localScale = Vector3.one;
        gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        if (tranNumber != null)
        {
            tranNumber.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        if (tranNumber != null)
        {
            tranNumber.gameObject.SetActive(turnIndex >= 0);
        }
    }

    /// <summary>
    /// Clearing both references stops OnEnable and OnDisable from touching the label until the next
    /// LoadArrow.
    /// </summary>
    public void OnPoolGiveBack()
    {
        if (tranNumber != null)
        {
            tranNumber.gameObject.SetActive(true);
            tranNumber.SetParent(tranArrow);
            tranNumber.localEulerAngles = Vector3.zero;
            tranNumber = null;
            tranArrow = null;
        }
    }

    public void ButtonArrowClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Any other action only plays the click sound.
        switch (arrowAction)
        {
            case ChessArrowAction.LESSON :
                GameLessonManager.Instance.LessonNext(turnIndex);
                break;
            case ChessArrowAction.PUZZLE:
                GamePuzzleManager.Instance.PuzzleArrowMove();
                break;
        }
    }
}
