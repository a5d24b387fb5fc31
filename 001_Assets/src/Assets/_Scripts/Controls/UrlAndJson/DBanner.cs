/*
 * Holds the banner list parsed from a server JSON response and prepares it for display. Init
 * should run after parsing: it drops banners with no thumbnail, then turns each remaining item's
 * numeric type string into an action type. CheckSame compares a newer list with this one by ids in
 * the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class DBannerList
{
    public List<DBannerItem> data;

    public DBannerList()
    {
        data = new List<DBannerItem>();
    }

    public void Init()
    {
        data.RemoveAll(a => string.IsNullOrEmpty(a.thumb));

        data.ForEach(a => { a.LoadActionType(); });
    }

    public List<string> GetThumbUrls()
    {
        return (from a in data select a.thumb).ToList();
    }

    /// <summary>
    /// Order matters, so ids A,B against B,A are not the same. A null argument, null data or a
    /// different count is never the same. Only ids are compared, so other field changes go
    /// unnoticed.
    /// </summary>
    public bool CheckSame(DBannerList dBanner)
    {
        bool isSame = true;

        if (dBanner == null || dBanner.data == null || dBanner.data.Count != data.Count)
            isSame = false;
        else
        {
            for (int i = 0; i < data.Count; i++)
            {
                if (dBanner.data[i].id.Equals(data[i].id)) continue;
                isSame = false;
                break;
            }
        }

        return isSame;
    }
}

[Serializable]
public class DBannerItem
{
    public string id;
    public string name;
    public string order;
    public string link;
    public string status;
    public string thumb;
    public string type;
    [NonSerialized]
    public AutoActionType actionType;

    /// <summary>
    /// NONE is set before the parse, so a null, empty or non-numeric type keeps NONE once the
    /// exception is swallowed.
    /// </summary>
    public void LoadActionType()
    {
        actionType = AutoActionType.NONE;
        try
        {
            actionType = (AutoActionType)int.Parse(type);
        }
        catch
        { }
    }
}
