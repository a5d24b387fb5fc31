/*
 * One row in the chess-up list. LGameLesson.ShowChessUpUI loads it with a move's rank and
 * position. Tapping it deletes that position when delete mode is showing, and otherwise sends the
 * rank to GameLessonManager.LessonChessUpMove.
 */
using LitJson;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using UnityEngine.UI;
using UnityEngine.Events;
using VKSdk.Notify;

public class UILLessonChessUpItem : MonoBehaviour
{
    public Image imgChess;
    public Image imgText;
    public GameObject goDelete;
    LGameLesson uiLayer;
    public int chessUpIndex;
    public ChessType chessType;
    public ChessPlayer chessPlayer;
    public string strChessType;

    /// <summary>
    /// The ChessType comes from the rank string through ThisGameManager.GetChessType and picks the
    /// sprites, while the string itself is kept for LessonChessUpMove.
    /// </summary>
    public void LoadItem(int index, string type, ChessPlayer player, LGameLesson layer)
    {
        this.chessUpIndex = index;
        this.strChessType = type;
        this.chessType = ThisGameManager.GetChessType(type);
        this.chessPlayer = player;
        this.uiLayer = layer;
        goDelete.SetActive(false);
        imgChess.sprite = GamePlayManager.Instance.chessResource.GetSpriteChess(player, chessType);
        imgChess.SetNativeSize();
        if (imgText != null)
        {
            imgText.sprite = GamePlayManager.Instance.chessTextResource.GetSpriteChessText(player, chessType);
            imgText.SetNativeSize();
            imgText.transform.localPosition = GamePlayManager.Instance.chessResource.posText;
        }
        gameObject.SetActive(true);
    }

    public void ButtonItemClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // Delete mode is read from the delete mark's own active state, set by
        // LGameLesson.ShowChessUpDeleteUI; after deleting, the row hides itself but stays in the
        // pool.
        if (goDelete.activeSelf)
        {
            GameLessonManager.Instance.LessonEditChessUpDelete(chessUpIndex);
            gameObject.SetActive(false);
        }
        else
        {
            GameLessonManager.Instance.LessonChessUpMove(strChessType);
        }
    }
}
