/*
 * Holds clan details, table data and per-room settings that are stored as escaped JSON strings.
 * GetRoomConfigById finds the room entry for an id, unescapes its data with
 * VKCommon.UnescapeString and maps it into a DClanRoomConfig with LitJson. CloneNew makes a
 * field-by-field copy of the info.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using VKSdk;

[SerializeField]
public class FClanTable
{
    public string money;
    public string money_add;
    public string number_card;
    public DClanInfo clan_info;
}

[System.Serializable]
public class FInfoClan
{
    public string logo_link;
    public string boder_link;
}

[System.Serializable]
public class DClanInfo
{
    public string clan_id;
    public string userid;
    public string clan_name;
    public string code;
    public string max_table;
    public string avatar;
    public string logo;
    public string boder;
    public string note;
    public string date_creat;
    public string status;
    public string noti_in;
    public string noti_out;
    public string number_member;
    
    public string event_name;
    public string event_start;
    public string event_end;

    // list room
    public List<DClanRoom> clan_config;

    public DClanRoomConfig GetRoomConfigById(int id)
    {
        if(clan_config != null)
        {
            // Matches on the id's decimal text, so 3 finds "3" but not "03"; errors from a
            // malformed data string are not caught here.
            DClanRoom room = clan_config.FirstOrDefault(a => a.id_room.Equals(id.ToString()));
            if (room != null)
            {
                return JsonMapper.ToObject<DClanRoomConfig>(VKCommon.UnescapeString(room.data));
            }
        }
        // Null when the list is missing or no room has that id.
        return null;
    }

    public DClanInfo CloneNew()
    {
        // Shallow: the new object shares the same clan_config list, so changes to that list show
        // in both.
        return new DClanInfo
        {
            clan_id = clan_id,
            userid = userid,
            clan_name = clan_name,
            code = code,
            max_table = max_table,
            avatar = avatar,
            logo = logo,
            boder = boder,
            note = note,
            date_creat = date_creat,
            status = status,
            noti_in = noti_in,
            noti_out = noti_out,
            number_member = number_member,
            clan_config = clan_config,
            event_name = event_name,
            event_start = event_start,
            event_end = event_end
        };
    }
}

[System.Serializable]
public class DClanRoom
{
    public string id_room;
    public string data;
}

[System.Serializable]
public class DClanRoomConfig
{
    public string roomPass;
    public int roomBet;
    public int gameTime;
    public int turnTime;
    public int addTime;
    public int addEndGameTime;
    public bool isRankMatch;
    public bool isMasterRed;
    public bool isCoUp;
    // clan
    public int clanId;
    public bool isClan;
}
