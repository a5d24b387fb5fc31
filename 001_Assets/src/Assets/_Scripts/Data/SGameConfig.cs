/*
 * Game-wide settings: timings, limits, links, zones, elo tiers and notices, each given a default
 * in the constructor. GetEloIndex and GetEloInfo map an elo to a tier in elos, which they expect
 * sorted by ascending min. GetRankConfig picks room1 or room2 using only room2's eloMin.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class SGameConfig
{
    public int coNhanhGameTime;
    public int coNhanhTurnTime;
    public int coChamGameTime;
    public int coChamTurnTime;
    public int coNhanhAddTime;
    public int coChamAddTime;
    public int maxViewer;
    public int maxEmoEquip;
    public int maxAdInters;
    public int maxRankMatch;

    public string gameName;
    public string linkWebsite;
    public string linkFanpage;
    public string linkSupport;
    public string linkNews;
    public string linkPurchase;
    public string linkPolicyCallania;
    public string dynamicLink;
    public string storageLink;
    public string linkStoreAndroid;
    public string linkStoreIos;
    public bool allowBoardDefault;
    public bool allowSigninUI;
    public bool isEvent;
    public bool isAds;

    public SGameAdsConfig ads;

    public SGameZoneConfig rank;
    public SGameZoneConfig top;
    public SGameZoneConfig room1;
    public SGameZoneConfig room2;

    public SLuckyNumberConfig luckyNumberConfig;

    /// <summary>
    /// The order of this list decides which tier the elo lookups return.
    /// </summary>
    public List<SGameConfigElo> elos;
    public List<SGameConfigSystemNotify> systemNotifies;
    public List<string> defaultEmos;
    public List<string> defaultAvatars;
    public List<string> defaultBorders;
    public List<string> defaultBoards;

    /// <summary>
    /// Lists start empty rather than null, so Count works on a fresh instance; isEvent is left
    /// false.
    /// </summary>
    public SGameConfig()
    {
        coNhanhGameTime = 600;
        coNhanhTurnTime = 120;
        coChamGameTime = 900;
        coChamTurnTime = 120;
        coNhanhAddTime = 3;
        coChamAddTime = 0;
        maxViewer = 100;
        maxEmoEquip = 10;
        maxAdInters = 30;
        maxRankMatch = 1;
        gameName = "chessonline.example";
        linkWebsite = "https://chessonline.example/";
        linkFanpage = "https://www.google.com.vn/search?q=tuong+ky+callania";
        linkNews = "https://www.google.com.vn/search?q=tuong+ky+callania";
        linkPurchase = "https://www.google.com.vn/search?q=tuong+ky+callania";
        linkPolicyCallania = "https://www.google.com.vn/search?q=callania+id+policy";
        dynamicLink = "https://links.chessonline.example/";
        storageLink = "https://s3.ap-southeast-1.amazonaws.com/config.chessonline.example/";
        linkStoreAndroid = "https://play.google.com/store/apps/details?id=com.example.chessonline";
        linkStoreIos = "https://apps.apple.com/us/app/chess-online/id0000000000";
        allowBoardDefault = false;
        allowSigninUI = false;
        isAds = true;
        ads = new SGameAdsConfig();
        rank = new SGameZoneConfig();
        top = new SGameZoneConfig();
        room1 = new SGameZoneConfig();
        room2 = new SGameZoneConfig();
        elos = new List<SGameConfigElo>();
        systemNotifies = new List<SGameConfigSystemNotify>();
        defaultEmos = new List<string>();
        defaultAvatars = new List<string>();
        defaultBorders = new List<string>();
        defaultBoards = new List<string>();
        luckyNumberConfig = new SLuckyNumberConfig
        {
            price = 5000,
            turn1 = 12,
            turn2 = 20
        };
    }

    /// <summary>
    /// Scans from the last tier down and returns the first index whose min is at most elo; with
    /// mins 0, 1000 and 1500, elo 1200 gives 1, and an elo below every min or an empty list gives
    /// 0.
    /// </summary>
    public int GetEloIndex(int elo)
    {
        for(int i = elos.Count - 1; i >= 0; i--)
        {
            if(elo >= elos[i].min)
            {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// Same scan as GetEloIndex, but it returns the tier; an elo below every min falls back to
    /// elos[0], so the list needs at least one entry.
    /// </summary>
    public SGameConfigElo GetEloInfo(int elo)
    {
        for (int i = elos.Count - 1; i >= 0; i--)
        {
            if (elo >= elos[i].min)
            {                
                return elos[i];
            }
        }
        return elos[0];
    }

    public SGameZoneConfig GetRankConfig(int elo)
    {
        // With the constructor's zone defaults eloMin is 0, so any elo of 0 or more picks room2
        // until other values are assigned; rank and top are never chosen here.
        if(elo >= room2.eloMin)
        {
            return room2;
        }
        return room1;
    }
    
}

[Serializable]
public class SGameAdsConfig
{
    public int dailyGift;
    public int minAdsGold;

    public SGameAdsConfig()
    {
        dailyGift = 10000;
        minAdsGold = 5000;
    }
}

[Serializable]
public class SGameZoneConfig
{
    public int gameTime;
    public int turnTime;
    public int addTime;
    public int endGameTime;

    public int goldMin;
    public int goldMax;
    public int eloMin;
    public int eloMax;
    public int icon;

    /// <summary>
    /// goldMax, eloMin, eloMax and icon are not set here and stay 0.
    /// </summary>
    public SGameZoneConfig()
    {
        gameTime = 900;
        turnTime = 120;
        addTime = 0;
        endGameTime = 0;
        goldMin = 500;
    }
}

[Serializable]
public class SGameConfigElo
{
    public string name;
    public int icon;
    public int star;
    /// <summary>
    /// The lower bound read by the elo lookups; max is not used by them.
    /// </summary>
    public int min;
    public int max;
}

[Serializable]
public class SGameConfigSystemNotify
{
    public string key;
    public string title;
    public string sub;
    public string content;
    public double time;
}
