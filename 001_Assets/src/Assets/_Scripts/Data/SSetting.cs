/*
 * Stores the player's local settings, including remembered sign-in fields.
 */
using System;
using UnityEngine;

[Serializable]
public class SSetting
{
    public bool soundOn;
    public bool musicOn;
    public bool vibrationOn;
    public bool bubbleOn;
    public bool suggetChessOn;

    public bool savePasswordOn;
    public bool effectAttackOff;
    public bool openHiddenChessOff;
    public string username;
    public string password;
    public int signinType;

    public string ignoreInviteDate;

    /// <summary>
    /// The defaults turn sound, music, vibration, bubbles and password saving on, set suggetChessOn
    /// and both Off flags false, and leave the credentials empty with signinType -2.
    /// </summary>
    public SSetting()
    {
        soundOn = true;
        musicOn = true;
        vibrationOn = true;
        bubbleOn = true;
        savePasswordOn = true;
        suggetChessOn = false;
        effectAttackOff = false;
        openHiddenChessOff = false;
        username = "";
        password = "";
        signinType = -2;
        ignoreInviteDate = "";
    }
}
