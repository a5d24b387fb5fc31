using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace SmartFoxClientAPI.Data
{
    /// <summary>The chat history that the server sends on getInfoChat, getInfoChatSpectator and getInfoChatClan.</summary>
    public class SfsListMessage
    {
        public List<SfsMessage> messages = new List<SfsMessage>();

        public SfsListMessage(SFSObject sfo)
        {
            ISFSArray array = sfo.GetSFSArray("messages");
            for (int i = 0; array != null && i < array.Count; i++)
            {
                messages.Add(new SfsMessage((SFSObject)array.GetSFSObject(i)));
            }
        }
    }
}
