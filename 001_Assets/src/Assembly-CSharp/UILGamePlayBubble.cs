/*
 * Shows one chat message as a bubble that hides after timeHide seconds. A new message replaces the
 * text and restarts the timer, and OnAnimHideDone deactivates the bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILGamePlayBubble : MonoBehaviour
{
    public Animator anim;

    public Text txtChat;

    public Image imgEmo;

    public string[] strColorPlayers;

    public float timeHide;

    private SfsMessage sfsMessage;

    private bool isMe;

    private bool isHiding;

    public void LoadMessage(SfsMessage sfsMessage)
    {
        this.sfsMessage = sfsMessage;
        isMe = sfsMessage.displayName.Equals(DatabaseManager._user.display_name);
        // The name uses strColorPlayers[1] for the local user, matched by display name, and
        // strColorPlayers[0] otherwise, so the array needs at least two entries.
        string text = VKCommon.FillColorString(sfsMessage.displayName + ": ", strColorPlayers[isMe ? 1u : 0u]);
        Sprite spriteEmoFromMessage = ThisGameManager.Instance.GetEmoSpriteFromMessage(sfsMessage.message);
        txtChat.text = text;
        if (spriteEmoFromMessage != null)
        {
            imgEmo.gameObject.SetActive(value: true);
            // Blank padding after the name leaves room for the emoji image.
            txtChat.text = text + "         ";
            imgEmo.sprite = spriteEmoFromMessage;
        }
        else
        {
            imgEmo.gameObject.SetActive(value: false);
            txtChat.text = text + sfsMessage.message;
        }
        if (gameObject.activeSelf)
        {
            // A bubble that is still visible has its pending hide cancelled and, if it is already
            // hiding, is sent back to idle.
            LeanTween.cancel(gameObject);
            if (isHiding)
            {
                anim.SetTrigger("idle");
                isHiding = false;
            }
        }
        else
        {
            gameObject.SetActive(value: true);
            isHiding = false;
        }
        LeanTween.delayedCall(gameObject, timeHide, (System.Action)delegate
        {
            try
            {
                anim.SetTrigger("hide");
                isHiding = true;
            }
            catch
            {
            }
        });
    }

    public void OnAnimHideDone()
    {
        gameObject.SetActive(value: false);
        isHiding = false;
    }
}
