/*
 * Joins notification texts into one line for display.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class DNotiList
{
    public List<DNotiItem> data;

    /// <summary>
    /// Uses desc, else title, each followed by a space; items with neither are skipped, so desc "A"
    /// then title "B" gives "A B ", and a null or empty list gives "".
    /// </summary>
    public string GetNoti()
    {
        string str = "";
        if (data != null && data.Count > 0)
        {
            foreach (DNotiItem item in data)
            {
                if (!string.IsNullOrEmpty(item.desc))
                {
                    str += item.desc + " ";
                }
                else if (!string.IsNullOrEmpty(item.title))
                {
                    str += item.title + " ";
                }
            }
        }
        return str;
    }
}

public class DNotiItem
{
    public string title;
    public string desc;
}
