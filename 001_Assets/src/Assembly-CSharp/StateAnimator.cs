/*
 * Plays the match-state animations and their sounds (ready, start, draw, win, lose, capture,
 * checkmate) on one animated object. PlayAnim restarts the object for each state, and
 * OnAnimationDone hides it again.
 */
using UnityEngine;
using VKSdk;

public class StateAnimator : MonoBehaviour
{
    public Animator animator;

    public void PlayAnim(StateAnimKey key)
    {
        // With attack effects turned off in settings, capture and checkmate only play their sound,
        // and the object is left untouched.
        if (DatabaseManager._setting.effectAttackOff && (key == StateAnimKey.ATTACK || key == StateAnimKey.ATTACKKING))
        {
            switch (key)
            {
                case StateAnimKey.ATTACK:
                    VKAudioController.Instance.PlaySound("capture");
                    break;
                case StateAnimKey.ATTACKKING:
                    VKAudioController.Instance.PlaySound("checkmate");
                    break;
            }
            return;
        }
        else if (gameObject.activeSelf && key == StateAnimKey.ATTACK && animator.GetCurrentAnimatorClipInfo(0) is AnimatorClipInfo[] animatorClipInfo && animatorClipInfo.Length > 0 && (animatorClipInfo[0].clip.name.Equals("AttackKing") || animatorClipInfo[0].clip.name.Equals("Draw") || animatorClipInfo[0].clip.name.Equals("Win") || animatorClipInfo[0].clip.name.Equals("Lose")))
        {
            return;
        }
        
        // Turning the object off and on again resets the Animator before the trigger is set; the
        // scale is restored because ATTACKKING shrinks it.
        gameObject.SetActive(value: false);
        gameObject.transform.localScale = Vector3.one;
        gameObject.SetActive(value: true);
        switch (key)
        {
            case StateAnimKey.READY:
                animator.SetTrigger("Ready");
                VKAudioController.Instance.PlaySound("ready");
                break;
            case StateAnimKey.START:
                animator.SetTrigger("Start");
                VKAudioController.Instance.PlaySound("start");
                break;
            case StateAnimKey.DRAW:
                animator.SetTrigger("Draw");
                VKAudioController.Instance.PlaySound("draw");
                break;
            case StateAnimKey.WIN:
                animator.SetTrigger("Win");
                VKAudioController.Instance.PlaySound("win");
                break;
            case StateAnimKey.LOSE:
                animator.SetTrigger("Lose");
                VKAudioController.Instance.PlaySound("lose");
                break;
            case StateAnimKey.ATTACK:
                // A capture shows no animation: the object stays hidden and only the sound plays.
                gameObject.SetActive(value: false);
                VKAudioController.Instance.PlaySound("capture");
                break;
            case StateAnimKey.ATTACKKING:
                gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                animator.SetTrigger("AttackKing");
                VKAudioController.Instance.PlaySound("checkmate");
                break;
        }
    }

    public void OnAnimationDone()
    {
        gameObject.SetActive(value: false);
    }
}
