global using SmartFoxClientAPI.Data;
using Sfs2X.Entities.Data;

namespace SmartFoxClientAPI.Data
{
    /// <summary>A chat message (lobby, room, spectators, clan), as the game's server extension sends it.</summary>
    public class SfsMessage
    {
        public string userId;
        public string displayName;
        public string message;

        public SfsMessage(SFSObject sfo)
        {
            userId = sfo.GetUtfString("userId");
            displayName = sfo.GetUtfString("displayName");
            message = sfo.GetUtfString("message");
        }
    }
}
