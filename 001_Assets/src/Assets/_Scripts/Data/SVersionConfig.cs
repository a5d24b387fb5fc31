/*
 * Loads per-platform version entries together with game, asset, room-creation and clan settings,
 * and derives a clan variant of the room-creation choices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VKSdk;

[Serializable]
public class SCreateRoomConfig
{
    public List<int> gameTimes;
    public List<int> turnTimes;
    public List<int> addTimes;
    public List<int> overTimes;

    /// <summary>
    /// The cached clan copy; it is non-public, so Unity serialization skips it.
    /// </summary>
    SCreateRoomConfig clanConfig;
    public SCreateRoomConfig GetClanConfig()
    {
        if(clanConfig != null)
        {
            return clanConfig;
        }
        // Built once from copies of the current lists, with turn times 10 and 5 appended; later
        // edits to the source lists do not reach the cached copy.
        clanConfig = new SCreateRoomConfig();
        clanConfig.gameTimes = new List<int>(gameTimes);
        clanConfig.turnTimes = new List<int>(turnTimes);
        clanConfig.addTimes = new List<int>(addTimes);
        clanConfig.overTimes = new List<int>(overTimes);
        clanConfig.turnTimes.Add(10);
        clanConfig.turnTimes.Add(5);
        return clanConfig;
    }
}

[Serializable]
public class SClanConfig
{
    public int cardReg;
    public List<int> tablePrices;
    public List<string> logos;
    public List<string> borders;
}

[Serializable]
public class SVersionConfig
{
    public SVersionItem android;
    public SVersionItem ios;
    public SVersionItem window;
    public SVersionItem macos;
    public SVersionItem webgl;


    public SGameConfig gameConfig;
    public VKAssetBundleConfig assetConfig;
    public SCreateRoomConfig createRoomConfig;
    public SClanConfig clanConfig;

    public SVersionItem GetVersion()
    {
        // Always the window entry, whatever platform is running.
        return this.window;
    }
}

public class SVersionItem
{
    public string version;
    public string link;
    public string linkApi;
    public string maintain;
    public bool isAds;
}
