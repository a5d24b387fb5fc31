/*
 * Caches per-user local state: seen tutorials, first sign-in day, per-event popup and claim days,
 * VIP reward claim days, board and emote choices, and saved room setups. Event and sign-in stamps
 * are "ddMMyyyy" text taken from a passed-in server time. VIP stamps are "dd/MM/yyyy" text from
 * the device clock. Every check compares these strings for equality, so a stamp matches only the
 * exact day and format it was written in.
 */
using System.Globalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SUserCache
{
    public string userId;
    public string avatarLocal;
    public string board;
    public bool allowShareBoard;
    public List<string> emos;
    public List<string> lessonDone;

    public string vip7LastTime;
    public string vip30LastTime;
    public string vip60LastTime;

    public string freeSpinLastTime;
    public string firstSignInTime;

    public List<string> tutorials;

    /// <summary>
    /// The constructor creates none of these, so each can be null.
    /// </summary>
    public SUserCacheRoomConfig roomClan;
    public SUserCacheRoomConfig roomClanSetting;
    public SUserCacheRoomConfig roomNormal;

    public List<SUserCacheEvent> events;

    public SUserCache()
    {
        userId = "";
        avatarLocal = "";
        board = "default1";
        vip7LastTime = "";
        vip30LastTime = "";
        vip60LastTime = "";
        allowShareBoard = true;
        events = new List<SUserCacheEvent>();
        tutorials = new List<string>();
        emos = new List<string>();
        lessonDone = new List<string>();
    }

    public void AddTutorial(string tut)
    {
        // Created if null; a tutorial already present is not added again.
        if (tutorials == null)
        {
            tutorials = new List<string>();
        }
        if (!tutorials.Contains(tut))
        {
            tutorials.Add(tut);
        }
    }

    public bool IsTutorialShowed(string tut)
    {
        if (tutorials != null)
        {
            return tutorials.Contains(tut);
        }
        return false;
    }

    public void AddFirstSignInTime(DateTime timeServer)
    {
        // Written only once, so later sign-ins keep the first day.
        if(string.IsNullOrEmpty(firstSignInTime))
        {
            firstSignInTime = timeServer.ToString("ddMMyyyy");
        }
    }

    public bool CheckSignInTimeEnough(DateTime timeServer, int day)
    {
        if (string.IsNullOrEmpty(firstSignInTime))
        {
            return false;
        }
        DateTime dFirst = DateTime.ParseExact(firstSignInTime, "ddMMyyyy", CultureInfo.InvariantCulture);
        // Counts whole days, truncated: a server time 2.9 days after midnight of the stored day
        // gives 2, so day 3 is not yet enough; with no stored day the result is false.
        return (int)((timeServer - dFirst).TotalDays) >= day;
    }

    public SUserCacheEvent GetEventById(string eventId, string eventType)
    {
        // Matches on eventId only; a miss appends a new entry with the given type and empty
        // stamps, so this lookup also grows events.
        SUserCacheEvent cacheEvent = events.FirstOrDefault(a => a.eventId.Equals(eventId));
        if (cacheEvent == null)
        {
            cacheEvent = new SUserCacheEvent
            {
                eventId = eventId,
                eventType = eventType,
                lastShowPopup = "",
                lastReceived = ""
            };
            events.Add(cacheEvent);
        }
        return cacheEvent;
    }

    public SUserCacheEvent GetEventByType(string eventType)
    {
        // Matches the first entry of that type; entries created here have an empty eventId, so a
        // later GetEventById with a real id adds a second entry.
        SUserCacheEvent cacheEvent = events.FirstOrDefault(a => a.eventType.Equals(eventType));
        if (cacheEvent == null)
        {
            cacheEvent = new SUserCacheEvent
            {
                eventId = "",
                eventType = eventType,
                lastShowPopup = "",
                lastReceived = ""
            };
            events.Add(cacheEvent);
        }
        return cacheEvent;
    }

    public void SetEventReceivedByType(string eventType, DateTime timeServer)
    {
        var evt = GetEventByType(eventType);
        // Creates the type's entry if needed, then stamps the server day.
        evt.lastReceived = timeServer.ToString("ddMMyyyy");
    }

    public void SetEventShowPopupedByType(string eventType, DateTime timeServer)
    {
        var evt = GetEventByType(eventType);
        evt.lastShowPopup = timeServer.ToString("ddMMyyyy");
    }

    public void SetVipReceived(string key)
    {
        // Separate ifs, so a key holding more than one tag stamps each; IsVipReceived instead
        // checks vip7, vip30 and vip60 in that order and stops at the first.
        if (key.Contains("vip7"))
        {
            vip7LastTime = DateTime.Now.ToString("dd/MM/yyyy");
        }
        if (key.Contains("vip30"))
        {
            vip30LastTime = DateTime.Now.ToString("dd/MM/yyyy");
        }
        if (key.Contains("vip60"))
        {
            vip60LastTime = DateTime.Now.ToString("dd/MM/yyyy");
        }
    }

    public bool IsVipReceived(string key)
    {
        if (key.Contains("vip7"))
        {
            return IsToDay(vip7LastTime);
        }

        else if (key.Contains("vip30"))
        {
            return IsToDay(vip30LastTime);
        }

        else if (key.Contains("vip60"))
        {
            return IsToDay(vip60LastTime);
        }
        return false;
    }

    private bool IsToDay(string lastTime)
    {
        if (string.IsNullOrEmpty(lastTime))
            return false;

        // True only when the stamp equals today's device date in "dd/MM/yyyy".
        return DateTime.Now.ToString("dd/MM/yyyy").Equals(lastTime);
    }
}

[Serializable]
public class SUserCacheEvent
{
    public string eventId;
    public string eventType;
    public string lastShowPopup;
    public string lastReceived;

    /// <summary>
    /// With checkDay the stamp must equal timeServer's day; without it, any non-empty stamp counts
    /// as received.
    /// </summary>
    public bool IsReceived(DateTime timeServer, bool checkDay = false)
    {
        if (checkDay)
        {
            string str = timeServer.ToString("ddMMyyyy");
            return !string.IsNullOrEmpty(lastReceived) && lastReceived.Equals(str);
        }
        else
        {
            return !string.IsNullOrEmpty(lastReceived);
        }
    }

    public bool IsShowPopuped(DateTime timeServer)
    {
        string str = timeServer.ToString("ddMMyyyy");
        return !string.IsNullOrEmpty(lastShowPopup) && lastShowPopup.Equals(str);
    }

    public bool IsReceivedOrShowPopuped(DateTime timeServer, bool checkDay = false)
    {
        // A popup counts only when stamped on timeServer's day; a claim needs that day only with
        // checkDay, so with checkDay false any earlier claim makes this true.
        string str = timeServer.ToString("ddMMyyyy");
        if (checkDay)
        {
            return (!string.IsNullOrEmpty(lastShowPopup) && lastShowPopup.Equals(str)) || (!string.IsNullOrEmpty(lastReceived) && lastReceived.Equals(str));
        }
        else
        {
            return (!string.IsNullOrEmpty(lastShowPopup) && lastShowPopup.Equals(str)) || !string.IsNullOrEmpty(lastReceived);
        }
    }
}

[Serializable]
public class SUserCacheRoomConfig
{
    public int roomBet;
    public int gameTime;
    public int turnTime;
    public int addTime;
    public int addEndGameTime;
    public bool isCoUp;
}
