/*
 * Holds one lobby list entry: a title, a size, the SmartFox room it refers to and its position.
 */
using System;
using Sfs2X.Entities;

[System.Serializable]
public class LobbyData
{
    public string strTitle;
    public int size;
    public SfsRoom sfsRoom;
    public int index;
}
