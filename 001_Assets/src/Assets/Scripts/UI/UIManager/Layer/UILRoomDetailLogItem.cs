/*
 * Log row in the room detail scroll; shows the entry's prebuilt message.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILRoomDetailLogItem : MonoBehaviour
{
    public Text txtLog;

    public void LoadLog(SfsLog sfsLog)
    {
        txtLog.text = sfsLog.GetMsgLog();
    }
}
