/*
 * Holds one clan row from a list reply and keeps its event name valid for the current server time.
 * UpdateInfo copies the editable fields from a DClanInfo and re-arms the event check. The next
 * RecheckAction then clears event_name unless the event window is open.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DClanList
{
    public List<DClanItem> data;
}

[Serializable]
public class DClanItem
{
    public string clan_id;
    public string userid;
    public string clan_name;
    public string code;
    public string noti_in;
    public string noti_out;
    public string max_table;
    public string avatar;
    public string logo;
    public string boder;
    public string note;
    public string date_creat;
    public string status;
    public string display_name;
    public string number_member;
    public string event_name;
    public string event_start;
    public string event_end;

    /// <summary>
    /// Makes RecheckAction run once per UpdateInfo; later calls do nothing until this is reset.
    /// </summary>
    bool isEventCheck = false;
    /// <summary>
    /// clan_id, userid, code, max_table, note, date_creat, status and display_name are left
    /// unchanged.
    /// </summary>
    public void UpdateInfo(DClanInfo dClanInfo)
    {
        clan_name = dClanInfo.clan_name;
        number_member = dClanInfo.number_member;
        noti_in = dClanInfo.noti_in;
        noti_out = dClanInfo.noti_out;
        avatar = dClanInfo.avatar;
        logo = dClanInfo.logo;
        boder = dClanInfo.boder;

        event_name = dClanInfo.event_name;
        event_start = dClanInfo.event_start;
        event_end = dClanInfo.event_end;
        isEventCheck = false;
    }

    public void RecheckAction(DateTime serverTime)
    {
        if (!isEventCheck)
        {
            isEventCheck = true;
            // Missing dates, dates not in "yyyy-MM-dd HH:mm:ss" form, or a server time before
            // start or after end all blank event_name; both ends count as inside.
            if (!string.IsNullOrEmpty(event_start) && !string.IsNullOrEmpty(event_end))
            {
                try
                {
                    DateTime startTime = DateTime.ParseExact(event_start, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    DateTime endTime = DateTime.ParseExact(event_end, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    if(startTime > serverTime || endTime < serverTime)
                    {
                        event_name = "";
                    }
                }
                catch
                {
                    event_name = "";
                }
            }
            else
            {
                event_name = "";
            }
        }
    }
}
