/*
 * Holds the player's bag of owned items together with the server time of the response. LoadData
 * must run after parsing: it reads the server time, records the local time at that moment and
 * converts each item's type id to ProductType. UpdateServerTime then moves the stored server time
 * forward by the local time elapsed. That lets GetSecondsExpire work without a new request. An
 * item's time_expire is read either as a date or as a plain number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

[Serializable]
public class DBagList
{
    public List<DBagItem> data;
    public string time_server;
    public DateTime timeServer;
    public DateTime timeLocal;

    public void LoadData()
    {
        timeServer = DateTime.ParseExact(time_server, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        timeLocal = DateTime.Now;

        // Throws if any product_type_id is not an integer, which leaves the later items
        // unconverted.
        data.ForEach(a => { a.productType = (ProductType) int.Parse(a.product_type_id); });
    }

    public void UpdateServerTime()
    {
        // Example: the server time 12:00:00 was stored when the local clock read 08:00:00. A call
        // at local 08:00:30 makes it 12:00:30 and moves the local mark to 08:00:30, so repeated
        // calls never add the same interval twice.
        timeServer = timeServer.AddSeconds((DateTime.Now - timeLocal).TotalSeconds);
        timeLocal = DateTime.Now;
    }
}

[Serializable]
public class DBagItem
{
    public string id;
    public string userid;
    public string shopid;
    public string active;
    public string time_expire;
    public string product_type;
    public string display_name;
    public string produc_name;
    public string product_type_id;
    public string img_id;
    public string is_expire;
    public ProductType productType;
    public bool isDefault = false;

    /// <summary>
    /// Positive means seconds left and negative means already expired. Pass the advanced time from
    /// the list, and expect a throw on a non-date time_expire.
    /// </summary>
    public double GetSecondsExpire(DateTime timeServer)
    {
        var dateExpire = DateTime.ParseExact(time_expire, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        return (dateExpire - timeServer).TotalSeconds;
    }

    /// <summary>
    /// Non-numeric text such as a date yields 0, and negative numbers are clamped to 0.
    /// </summary>
    public int GetNumber()
    {
        try
        {
            int number = int.Parse(time_expire);
            return number < 0 ? 0 : number;
        }
        catch
        {
            return 0;
        }
    }

    public void SetNumber(string number)
    {
        if (number != null)
            time_expire = number;
    }
}

[Serializable]
public class DRewardItem
{
    public string id;
    public string shopid;
    public string value;
    public string time_expire;
    public string produc_name;
    public string img_id;
    public ProductType productType;
}
