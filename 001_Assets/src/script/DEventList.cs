/*
 * Holds event records as plain public fields and works out display text and timing from them.
 * DEventList wraps a list of DEventItem. SortEvent orders that list with DEventItem.CompareTo, and
 * RemoveEventSpecialPack drops type "7" entries that have no matching unbought DEventSpecialPack.
 * CountInTime and GetSpecialPackFirst then check the remaining items against a server time
 * supplied by the caller. DEventItem reads start_day and end_day in the fixed "yyyy-MM-dd
 * HH:mm:ss" format and treats a missing or unparseable value as absent. DEventPigGold decides
 * whether a notice is due from its point thresholds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using System.Linq;

public class DEventList 
{
    /// <summary>
    /// Null until it is set through the list constructor or directly. Every method except SortEvent
    /// checks it for null before use.
    /// </summary>
    public List<DEventItem> events;

    public DEventList()
    {

    }

    public DEventList(List<DEventItem> data)
    {
        this.events = data;
    }

    public void SortEvent()
    {
        // Relies on DEventItem.CompareTo, so type "7" items come first and the rest follow by
        // numeric type, highest first. List.Sort does not keep the relative order of items that
        // compare equal.
        events.Sort(delegate (DEventItem c1, DEventItem c2)
        {
           return c1.CompareTo(c2);
        });
    }

    public void RemoveEventSpecialPack(List<DEventSpecialPack> specialPacks)
    {
        if (events == null)
            return;

        // With no packs to match against, every type "7" event is removed.
        if(specialPacks == null || specialPacks.Count <= 0)
        {
            events.RemoveAll(a => a.type.Equals("7"));
            return;
        }

        // Entries are set to null in place instead of being removed inside the loop, so the index
        // stays valid. The nulls are cleared in one pass afterwards.
        for(int i = 0; i < events.Count; i++)
        {
            if (events[i].type == "7")
            {
                // A type "7" event survives only if some pack has the same id as its
                // id_even_config and is_buyed is still false.
                var spe = specialPacks.FirstOrDefault(a => a.id_event.Equals(events[i].id_even_config) 
                                && a.is_buyed == false);
                if (spe == null)
                {
                    events[i] = null;
                }
            }
        }

        events.RemoveAll(a => a == null);
    }

    public int CountInTime(DateTime serverTime)
    {
        if (events == null)
            return 0;

        // Counts the items whose window contains serverTime, using IsInTime's strict comparisons.
        return events.Count(a => a.IsInTime(serverTime));
    }

    /// <summary>
    /// Returns null when there are no events or no type "7" event. Otherwise it returns a
    /// two-element array holding the countdown in seconds (a double) and the chosen item.
    /// </summary>
    public object[] GetSpecialPackFirst(DateTime serverTime)
    {
        if(events != null)
        {
            List<DEventItem> specialPack = events.Where(a => (!String.IsNullOrEmpty(a.type) && a.type.Equals("7"))).ToList();
            if(specialPack != null && specialPack.Count > 0)
            {
                double time = 0;
                // Falls back to the first special pack, with time 0, when none of the packs is
                // currently running.
                DEventItem eventView = specialPack[0];
                foreach(var item in specialPack)
                {
                    var countTime = item.CountdownTime(serverTime);
                    if(countTime > 0)
                    {
                        // Because time starts at 0, the first running pack always wins, and after
                        // that a pack with a shorter countdown replaces it. Example: countdowns 0,
                        // 500 and 120 give time 120 and the third pack.
                        if (time < 1 || countTime < time)
                        {
                            eventView = item;
                            time = countTime;
                        }
                    }
                }

                return new object[] { time, eventView };
            }
        }

        return null;
    }
}

public class DEventItem
{
    public string id_even_config;
    public string even_name;
    public string item;
    public string gold;
    public string status;
    public string type;
    public string img;
    public string start_day;
    public string end_day;
    public string link;
    
    /// <summary>
    /// Builds a "HH:mm dd/MM - HH:mm dd/MM" label. A missing or unparseable bound is left out of
    /// the label, and with neither bound the result is empty.
    /// </summary>
    public string GetTime()
    {
        string startTime = "";
        try
        {
            if (!String.IsNullOrEmpty(start_day))
            {
                startTime = DateTime.ParseExact(start_day, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString("HH:mm dd/MM");
            }
        }
        catch
        {

        }

        string endTime = "";
        try
        {
            if (!String.IsNullOrEmpty(end_day))
            {
                endTime = DateTime.ParseExact(end_day, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString("HH:mm dd/MM");
            }
        }
        catch
        {

        }

        if (!string.IsNullOrEmpty(endTime))
        {
            if (!String.IsNullOrEmpty(startTime))
                startTime = startTime + " - " + endTime;
            else
                startTime = endTime;
        }

        return startTime;
    }

    /// <summary>
    /// Missing or unparseable bounds keep the MaxValue/MinValue sentinels and count as open ends.
    /// Both comparisons are strict, so a serverTime equal to a bound is outside. With neither bound
    /// the event is never in time.
    /// </summary>
    public bool IsInTime(DateTime serverTime)
    {
        DateTime startTime = DateTime.MaxValue;
        DateTime endTime = DateTime.MinValue;
        try
        {
            if (!String.IsNullOrEmpty(start_day))
            {
                startTime = DateTime.ParseExact(start_day, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        catch
        {

        }

        try
        {
            if (!String.IsNullOrEmpty(end_day))
            {
                endTime = DateTime.ParseExact(end_day, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        catch
        {

        }

        if(startTime != DateTime.MaxValue && endTime != DateTime.MinValue)
        {
            return serverTime > startTime && serverTime < endTime;
        }
        else if(startTime != DateTime.MaxValue)
        {
            return serverTime > startTime;
        }
        else if(endTime != DateTime.MinValue)
        {
            return serverTime < endTime;
        }

        return false;
    }

    /// <summary>
    /// Returns the seconds from serverTime to end_day, but only when both bounds parse and
    /// serverTime lies strictly between them. Otherwise it returns 0, which GetSpecialPackFirst
    /// treats as not running.
    /// </summary>
    public double CountdownTime(DateTime serverTime)
    {
        DateTime startTime = DateTime.MaxValue;
        DateTime endTime = DateTime.MinValue;
        try
        {
            if (!String.IsNullOrEmpty(start_day))
            {
                startTime = DateTime.ParseExact(start_day, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        catch
        {

        }

        try
        {
            if (!String.IsNullOrEmpty(end_day))
            {
                endTime = DateTime.ParseExact(end_day, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        catch
        {

        }

        if (startTime != DateTime.MaxValue && endTime != DateTime.MinValue)
        {
            if(serverTime > startTime && serverTime < endTime)
            {
                return (endTime - serverTime).TotalSeconds;
            }
                
        }
       

        return 0;
    }

    /// <summary>
    /// A negative result places this item first. Type "7" items come before all others. Other types
    /// compare as integers in descending order, with non-numeric types counting as 0. Example: this
    /// "2" against "5" returns 1, so "5" sorts ahead.
    /// </summary>
    public int CompareTo(DEventItem item)
    {
        int nReturn = 0;

        if (item.type.Equals("7") && this.type.Equals("7"))
        {
            nReturn = 0;
        }    
        else if(item.type.Equals("7") && !this.type.Equals("7"))
        {
            nReturn = 1; 
        }
        else if (!item.type.Equals("7") && this.type.Equals("7"))
        {
            nReturn = -1;
        }
        else
        {
            int value = 0, value1 = 0;
            int.TryParse(item.type, out value);
            int.TryParse(this.type, out value1);
            if(value > value1)
            {
                nReturn = 1;
            }
            else if(value < value1)
            {
                nReturn = -1;
            }
        }


        return nReturn;
    }
}

public class DEventFisrtPurchase
{
    public bool isReceived;
    public bool isFirstPurchase;
}

public class DEventDailyReward
{
    public string item;
    public int current;
    public bool received;
}

public class DEventPigGold
{
    public bool is_buy;
    public int current_point;
    public List<DEventPigGoldItem> item;

    /// <summary>
    /// True while the pack is unbought. Once it is bought, true only when some reward tier has a
    /// point at or below current_point and has not yet been received.
    /// </summary>
    public bool IsNotice()
    {
        if(is_buy == false)
        {
            return true;
        }
        else
        {
            bool isNotice = false;
            foreach(var getItem in item)
            {
                if(getItem.point <= current_point && !getItem.received)
                {
                    isNotice = true;
                }
            }

            return isNotice;
        }
    }
}

public class DEventPigGoldItem
{
    public int point;
    public int gold;
    public bool received;
}

public class DEventSpecialPack
{
    public string id_event;
    public bool is_buyed;
    public bool received;
}
