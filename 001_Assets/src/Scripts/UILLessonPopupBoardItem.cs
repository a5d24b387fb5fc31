/*
 * One row in the lesson popup's board list. It shows the board name, with its creation date when
 * one exists. A click opens the saved board in the lesson layer. Deleting asks for confirmation
 * first, then hands the row to LLessonPopup.DeleteBoard, which hides the row when the server
 * confirms.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class UILLessonPopupBoardItem : MonoBehaviour
{
    public Text txtName;
    public DLessonBoardServer dBoard;

    private LLessonPopup uiLayer;

    public void LoadItem(DLessonBoardServer board, LLessonPopup layer)
    {
        this.dBoard = board;
        this.uiLayer = layer;

        if (string.IsNullOrEmpty(board.created))
        {
            txtName.text = board.name;
        }
        else
        {
            // When created is set, the date from GetTime is appended in brackets in day/month/year
            // form.
            txtName.text = board.name + $" [{board.GetTime().ToString("dd/MM/yyyy")}]";
        }
        gameObject.SetActive(true);
    }

    public void BtItemClickListener()
    {
        // The board's stored data becomes the JSON that the lesson layer loads, and the popup is
        // closed before that layer is shown.
        GameLessonManager.jsonBoard = dBoard.data;
        uiLayer.Close();

        VKLayerController.Instance.ShowLayer("LGameLesson");
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtDeleteClickListener()
    {
        // The delete request is sent only if OK is chosen in the confirmation popup. Cancel does
        // nothing.
        LPopup.OpenPopup("REMOVE_BOARD", $"50_PopupContents/LS_REMOVE_BOARD_CONFIRM", "OK", "CANCEL", (isOk) =>
        {
            if (isOk)
            {
                uiLayer.DeleteBoard(this);
            }
        });
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }
}
