// Stand-in for SmartFoxServer 2X's C# client (Sfs2X): the events the client hands out from ProcessEvents().
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public string Type { get; private set; }
        public Dictionary<string, object> Params { get; private set; }

        public BaseEvent(string type, Dictionary<string, object> args = null)
        {
            Type = type;
            Params = args ?? new Dictionary<string, object>();
        }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string ROOM_CREATION_ERROR = "roomCreationError";
        public const string ROOM_FIND_RESULT = "roomFindResult";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string USER_FIND_RESULT = "userFindResult";
        public const string INVITATION = "invitation";
        public const string INVITATION_REPLY_ERROR = "invitationReplyError";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string PING_PONG = "pingPong";

        public SFSEvent(string type, Dictionary<string, object> args = null) : base(type, args) { }
    }

    public class SFSBuddyEvent : BaseEvent
    {
        public const string BUDDY_LIST_INIT = "buddyListInit";

        public SFSBuddyEvent(string type, Dictionary<string, object> args = null) : base(type, args) { }
    }
}
