/*
 * One numbered turn row. LGameLesson.ShowTurnUI loads it with its index. A tap deletes that turn
 * when the delete mark from ShowTurnDeleteUI is active, and otherwise jumps the lesson to it
 * through LessonNext.
 */
using LitJson;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using UnityEngine.UI;
using UnityEngine.Events;
using VKSdk.Notify;

public class UILLessonTurnItem : MonoBehaviour
{
    public Image imgChess;
    public Text txtNumber;
    public GameObject goDelete;
    LGameLesson uiLayer;
    int index;

    public void LoadItem(int index, Sprite sprChess, LGameLesson layer)
    {
        this.index = index;
        this.uiLayer = layer;
        goDelete.SetActive(false);
        // The displayed number is 1-based (index 0 shows 1), while the stored index stays 0-based
        // for both manager calls.
        txtNumber.text = (index + 1).ToString();
        imgChess.sprite = sprChess;
        imgChess.SetNativeSize();
        gameObject.SetActive(true);
    }

    public void ButtonItemClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        if(goDelete.activeSelf)
        {
            GameLessonManager.Instance.LessonEditTurnDelete(index);
            gameObject.SetActive(false);
        }
        else
        {
            GameLessonManager.Instance.LessonNext(index);
        }
    }
}
