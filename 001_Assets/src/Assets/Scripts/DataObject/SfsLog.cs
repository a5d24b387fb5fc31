using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>One line of a room's log: who entered, left, got ready, started, won or lost, and when.</summary>
public class SfsLog
{
    public string displayName;
    public string action;
    public long time;

    private string msgLog;

    public SfsLog(SFSObject sfo)
    {
        displayName = sfo.GetUtfString("displayName");
        action = sfo.GetUtfString("action");
        time = sfo.GetLong("time");
    }

    public void LoadMsgLog(Dictionary<string, string> dictLogActions)
    {
        string strAction = dictLogActions.ContainsKey(action) ? dictLogActions[action] : action;
        msgLog = System.DateTimeOffset.FromUnixTimeMilliseconds(time).LocalDateTime.ToString("HH:mm:ss") + " " + displayName + " " + strAction;
    }

    public string GetMsgLog()
    {
        return msgLog;
    }
}
