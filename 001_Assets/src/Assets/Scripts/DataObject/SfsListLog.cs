using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>A room's log, as the server sends it on getLogUserEnterExit.</summary>
public class SfsListLog
{
    public List<SfsLog> logs = new List<SfsLog>();

    public SfsListLog(SFSObject sfo)
    {
        ISFSArray array = sfo.GetSFSArray("logs");
        for (int i = 0; array != null && i < array.Count; i++)
        {
            logs.Add(new SfsLog((SFSObject)array.GetSFSObject(i)));
        }
    }
}
