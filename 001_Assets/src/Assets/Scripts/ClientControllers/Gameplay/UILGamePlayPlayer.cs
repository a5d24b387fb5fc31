/*
 * Shows one player's seat in a match: the player's info, a turn countdown with a shrinking ring
 * fill, the total game countdown, chat bubbles, time bonuses and end-of-game gold and elo changes.
 * InitPlayer binds a GamePlayer, and any method that reads `player` must run after it and before
 * ClearUI, which sets it back to null and shows the invite button. StartCountDown and
 * ReloadTimeCountDown start the turn timer, its tween and the total timer, while StopCountDown and
 * ClearTime stop them. The turn timer's special callback starts a looping tick sound kept in
 * vkAudioItem, and RemoveAudio releases it before every start or stop and when the turn ends.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class UILGamePlayPlayer : MonoBehaviour
{
    public UIPlayerInfo uiPlayerInfo;
    public VKCountDown turnCountDown;
    public VKCountDownLite totalCountDown;
    public Image imgTurnCountDown;
    public Image imgTurnCountDown2;
    public GameObject goBtInvite;
    public GameObject goTotalCountDown;
    public GameObject goTurnCountDown;

    [Space(10)]
    public TMPro.TMP_Text txtScore;

    [Space(10)]
    public GameObject goChatText;
    public GameObject goChatEmo;
    public Text txtChatText;
    public Image imgChatEmo;

    [Space(10)]
    public GameObject goGoldAdd;
    public GameObject goEloAdd;
    public TMPro.TMP_Text txtGoldAdd;
    public TMPro.TMP_Text txtEloAdd;
    public Color cWin;
    public Color cLose;
    public Color cCountdown;

    [Space(10)]
    public GameObject goTimeAdd;
    public TMPro.TMP_Text txtTimeAdd;

    [Space(10)]
    public bool isMe;

    [HideInInspector]
    public GamePlayer player;
    private VKAudioItem vkAudioItem;

    /// <summary>
    /// Registers the turn callbacks, which Destroy removes. When the total timer reaches zero, a
    /// positive countdown from SfsChessManager restarts it in the countdown colour; otherwise it
    /// stays at zero.
    /// </summary>
    public void Start()
    {
        vkAudioItem = null;
        
        //turn time
        turnCountDown.AddListener(OnTurnDone, OnTurnSpecial);

        //game time
        totalCountDown.OnCountDownComplete = () =>
        {
            int gameCountDown = SfsChessManager.Instance.GetGameCountDown();
            if (gameCountDown > 0)
            {
                totalCountDown.SetSeconds(gameCountDown);
                totalCountDown.StartCountDown();
                totalCountDown.SetColor(cCountdown);
            }
        };
    }

    /// <summary>
    /// This is an ordinary public method, not Unity's OnDestroy, so the owner has to call it to
    /// unregister the turn callbacks.
    /// </summary>
    public void Destroy()
    {
        turnCountDown.RemoveListener(OnTurnDone, OnTurnSpecial);
    }

    public void InitPlayer(GamePlayer player)
    {
        this.player = player;

        // If the uid or the current user is null, the thrown exception is caught and the seat is
        // treated as not belonging to the local player.
        try
        {
            isMe = player.uid.Equals(DatabaseManager._user.userid);
        }
        catch (Exception ex)
        {
            isMe = false;
        }

        uiPlayerInfo.gameObject.SetActive(true);
        goTotalCountDown.SetActive(true);
        goBtInvite.SetActive(false);
        //time
        totalCountDown.SetSeconds(player.gameTime);
        // With no game time left, the server's countdown is shown in the countdown colour but is
        // not started here.
        if(player.gameTime <= 0)
        {
            int gameCountDown = SfsChessManager.Instance.GetGameCountDown();
            if (gameCountDown > 0)
            {
                totalCountDown.SetSeconds(gameCountDown);
                totalCountDown.SetColor(cCountdown);
            }
        }

        //user info
        bool isCoUp = GamePlayManager.gameType == GamePlayType.CO_UP;
        uiPlayerInfo.LoadUserInfo(
            player.info.displayName,
            player.info.money,
            isCoUp ? -1 : player.info.eloCoNgua,
            isCoUp ? player.info.eloCoUp : -1,
            player.info.avatar,
            player.info.border,
            player.info.IsVip());

        // The second ring copies the border sprite that LoadUserInfo has just set, so this step
        // has to come after that call.
        if(imgTurnCountDown2 != null)
        {
            imgTurnCountDown2.sprite = uiPlayerInfo.imgBorder.sprite;
        }
    }

    /// <summary>
    /// Money is always overwritten. A negative elo leaves the stored elo as it was, and a valid elo
    /// is cast to int before it is stored.
    /// </summary>
    public void UpdatePlayerInfo(long gold, long elo)
    {
        bool isCoUp = GamePlayManager.gameType == GamePlayType.CO_UP;

        player.info.money = gold;

        if (elo >= 0)
        {
            if (isCoUp)
            {
                player.info.eloCoUp = (int)elo;
            }
            else
            {
                player.info.eloCoNgua = (int)elo;
            }
        }

        uiPlayerInfo.LoadUserInfo(
            player.info.displayName,
            player.info.money,
            isCoUp ? -1 : player.info.eloCoNgua,
            isCoUp ? player.info.eloCoUp : -1,
            player.info.avatar,
            player.info.border,
            player.info.IsVip());

        if (imgTurnCountDown2 != null)
        {
            imgTurnCountDown2.sprite = uiPlayerInfo.imgBorder.sprite;
        }
    }

    public void ReloadPlayerAvatar()
    {
        uiPlayerInfo.UpdateAvatar(player.info.displayName, player.info.avatar);
    }

    /// <summary>
    /// The ring starts partly empty when the remaining turn time is below turnTimeMax. For example,
    /// turnTime 20 with a maximum of 60 starts the fill at 0.333 and tweens it to 0 over 20
    /// seconds. Without a maximum, or with turnTime at or above it, the fill starts full.
    /// </summary>
    public void StartCountDown(float turnTimeMax = -1)
    {
        RemoveAudio();

        //turn
        if(player.turnTime > 0)
        {
            goTurnCountDown.SetActive(true);

            float valueStart = 1;
            if(turnTimeMax > 0 && player.turnTime < turnTimeMax)
            {
                valueStart = player.turnTime / turnTimeMax;
            }
            LeanTween.value(imgTurnCountDown.gameObject, value =>
            {
                imgTurnCountDown.fillAmount = value;
                if (imgTurnCountDown2 != null)
                {
                    imgTurnCountDown2.fillAmount = value;
                }
            }, valueStart, 0, player.turnTime);

            turnCountDown.SetSeconds(player.turnTime);
            turnCountDown.StartCountDown();
        }
        else
        {
            turnCountDown.SetSeconds(0);
        }

        //game
        if(player.gameTime > 0)
        {
            totalCountDown.SetSeconds(player.gameTime);
            totalCountDown.StartCountDown();
        }
        else
        {
            // With no game time left, the overtime countdown runs only while a turn is active, and
            // it is capped at the turn time. For example, a countdown of 30 with turnTime 20 shows
            // 20.
            totalCountDown.SetSeconds(player.gameTime);
            if(player.turnTime > 0)
            {
                float gameCountDown = SfsChessManager.Instance.GetGameCountDown();
                if (gameCountDown > 0)
                {
                    if (player.turnTime < gameCountDown)
                    {
                        gameCountDown = player.turnTime;
                    }
                    totalCountDown.SetSeconds(gameCountDown);
                    totalCountDown.StartCountDown();
                    totalCountDown.SetColor(cCountdown);
                }
            }
        }
    }

    /// <summary>
    /// The times array uses the GetTimes layout: [0] is the turn seconds and [1] is the total
    /// seconds. The fill starts at times[0] divided by player.turnTime, so 15 of 30 gives 0.5. When
    /// not running, only the total timer and its colour change.
    /// </summary>
    public void ReloadTimeCountDown(float[] times, Color timecolor, bool running)
    {
        if (running)
        {
            goTurnCountDown.SetActive(true);

            float valueStart = times[0] / player.turnTime;
            LeanTween.value(imgTurnCountDown.gameObject, value =>
            {
                imgTurnCountDown.fillAmount = value;
                if (imgTurnCountDown2 != null)
                {
                    imgTurnCountDown2.fillAmount = value;
                }
            }, valueStart, 0, times[0]);

            turnCountDown.SetSeconds(times[0]);
            turnCountDown.StartCountDown();

            totalCountDown.SetSeconds(times[1]);
            totalCountDown.StartCountDown();
            totalCountDown.SetColor(timecolor);
        }
        else
        {
            totalCountDown.SetSeconds(times[1]);
            totalCountDown.SetColor(timecolor);
        }
    }

    /// <summary>
    /// Unlike ClearTime, this keeps the remaining seconds on both timers so they can be read or
    /// resumed later.
    /// </summary>
    public void StopCountDown()
    {
        RemoveAudio();
        turnCountDown.StopCountDown();
        totalCountDown.StopCountDown();

        LeanTween.cancel(imgTurnCountDown.gameObject);
        goTurnCountDown.SetActive(false);
    }

    public void FakeGameTimeNone()
    {
        totalCountDown.SetSeconds(0);
    }
    /// <summary>
    /// Above 300 the special display threshold becomes 120. Exactly 300 or less gives 60.
    /// </summary>
    public void SetGameTimeSpecial(int gameTime)
    {
        if(gameTime > 300)
        {
            totalCountDown.timeShowSpecial = 120;
        }
        else
        {
            totalCountDown.timeShowSpecial = 60;
        }
    }

    public float[] GetTimes()
    {
        return new float[] { turnCountDown.GetSeconds(), totalCountDown.GetSeconds() };
    }

    public void ClearTime()
    {
        RemoveAudio();
        turnCountDown.StopCountDown();
        totalCountDown.StopCountDown();
        turnCountDown.SetSeconds(0);
        totalCountDown.SetSeconds(0);

        LeanTween.cancel(imgTurnCountDown.gameObject);
        goTurnCountDown.SetActive(false);
    }

    /// <summary>
    /// A message that maps to an emote sprite shows the emote bubble, and anything else shows the
    /// text. Turning the object off and on again re-enables it even if the bubble is already
    /// visible.
    /// </summary>
    public void ShowChat(string msg)
    {
        Sprite emoSprite = ThisGameManager.Instance.GetEmoSpriteFromMessage(msg);
        if(emoSprite != null)
        {
            goChatEmo.SetActive(false);
            imgChatEmo.sprite = emoSprite;
            goChatEmo.SetActive(true);
        }
        else
        {
            goChatText.SetActive(false);
            txtChatText.text = msg;
            goChatText.SetActive(true);
        }
    }

    /// <summary>
    /// Zero or negative bonuses are ignored, as is a seat with no bonus object. The bonus is added
    /// to the seconds still remaining, so 45 plus 10 gives 55.
    /// </summary>
    public void ShowTimeAdd(int timeAdd)
    {
        if (goTimeAdd != null && timeAdd > 0)
        {
            goTimeAdd.SetActive(false);
            txtTimeAdd.text = "+" + timeAdd.ToString();
            goTimeAdd.SetActive(true);

            //add time
            totalCountDown.SetSeconds(totalCountDown.GetSeconds() + timeAdd);
        }
    }

    public void ShowOverTimeReload(int overTime)
    {
        totalCountDown.SetSeconds(overTime);
        totalCountDown.SetColor(cCountdown);
    }

    /// <summary>
    /// A zero change leaves its label hidden. Gains get a "+" and the win colour, and losses use
    /// the lose colour; a negative elo prints its own minus sign.
    /// </summary>
    public void ShowGameOver(long goldAdd, long eloAdd)
    {
        if(goldAdd != 0)
        {
            goGoldAdd.SetActive(true);
            txtGoldAdd.text = (goldAdd > 0 ? "+" : "") + VKCommon.ConvertStringMoney(goldAdd);
            txtGoldAdd.color = goldAdd > 0 ? cWin : cLose;
        }

        if(eloAdd != 0)
        {
            goEloAdd.SetActive(true);
            txtEloAdd.text = (eloAdd > 0 ? "+" : "") + eloAdd;
            txtEloAdd.color = eloAdd > 0 ? cWin : cLose;
        }
    }
    
    public void ShowHideTimeTotal(bool isShow)
    {
        goTotalCountDown.SetActive(isShow);
    }

    public void ClearGameOver()
    {
        goGoldAdd.SetActive(false);
        goEloAdd.SetActive(false);
    }

    /// <summary>
    /// After this call `player` is null, so InitPlayer must run again before any method that reads
    /// it.
    /// </summary>
    public void ClearUI()
    {
        ClearTime();
        ClearGameOver();
        uiPlayerInfo.gameObject.SetActive(false);
        goTurnCountDown.SetActive(false);
        goTotalCountDown.SetActive(false);
        goBtInvite.SetActive(true);
        player = null;
    }

    /// <summary>
    /// Runs when the turn countdown expires. It stops the tick sound and asks SfsChessManager to
    /// start waiting for a reconnect.
    /// </summary>
    public void OnTurnDone()
    {
        RemoveAudio();
        SfsChessManager.Instance.StartWaitReconnect();
    }

    /// <summary>
    /// The looping sound is kept so that RemoveAudio can stop it on the next start, stop or turn
    /// end.
    /// </summary>
    public void OnTurnSpecial()
    {
        vkAudioItem = VKAudioController.Instance.PlaySound("ticktock_1", true);
    }
    
    private void RemoveAudio()
    {
        if(vkAudioItem != null)
        {
            vkAudioItem.RemoveAudio();
            vkAudioItem = null;
        }
    }
}
