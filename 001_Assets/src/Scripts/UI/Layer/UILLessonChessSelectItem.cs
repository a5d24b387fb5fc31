/*
 * One slot in the chess-select panel. LGameLesson.ShowChessSelectUI loads it with a piece type and
 * player, and a tap passes the piece's server string to GameLessonManager.LessonChessUpMove.
 */
using LitJson;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using UnityEngine.UI;
using UnityEngine.Events;
using VKSdk.Notify;

public class UILLessonChessSelectItem : MonoBehaviour
{
    public Image imgChess;
    public Image imgText;
    public GameObject goCheck;
    LGameLesson uiLayer;
    public ChessType chessType;
    public ChessPlayer chessPlayer;
    public string strChessType;

    /// <summary>
    /// Each load turns the check mark off, so SetChecked must follow LoadItem to show it. The text
    /// image is optional; when assigned, it is placed at the chess resource's posText offset.
    /// </summary>
    public void LoadItem(string strChessType, ChessType type, ChessPlayer player, LGameLesson layer)
    {
        this.strChessType = strChessType;
        this.chessType = type;
        this.chessPlayer = player;
        this.uiLayer = layer;
        goCheck.SetActive(false);
        imgChess.sprite = GamePlayManager.Instance.chessResource.GetSpriteChess(player, type);
        imgChess.SetNativeSize();
        if (imgText != null)
        {
            imgText.sprite = GamePlayManager.Instance.chessTextResource.GetSpriteChessText(player, type);
            imgText.SetNativeSize();
            imgText.transform.localPosition = GamePlayManager.Instance.chessResource.posText;
        }
        gameObject.SetActive(true);
    }

    public void SetChecked(bool isChecked)
    {
        goCheck.SetActive(isChecked);
    }

    public void ButtonItemClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        GameLessonManager.Instance.LessonChessUpMove(strChessType);
    }
}
