// Stand-in for SmartFoxServer 2X's C# client (Sfs2X): the requests a client sends, each with what the in-memory server does on it.
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Match;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
    public abstract class BaseRequest
    {
        internal abstract void Execute(SmartFox sfs);

        internal static Dictionary<string, object> Args(params object[] keysAndValues)
        {
            var args = new Dictionary<string, object>();
            for (int i = 0; i < keysAndValues.Length; i += 2) args[(string)keysAndValues[i]] = keysAndValues[i + 1];
            return args;
        }
    }

    /// <summary>The lag monitor's ping, timed from its making: the server answers it at once.</summary>
    internal class PingPongRequest : BaseRequest
    {
        internal readonly System.Diagnostics.Stopwatch sent = System.Diagnostics.Stopwatch.StartNew();

        internal override void Execute(SmartFox sfs) { sfs.Dispatch(new SFSEvent(SFSEvent.PING_PONG, Args("request", this))); }
    }

    public class LoginRequest : BaseRequest
    {
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string ZoneName { get; private set; }

        public LoginRequest(string userName, string password, string zoneName)
        {
            UserName = userName;
            Password = password;
            ZoneName = zoneName;
        }

        internal override void Execute(SmartFox sfs)
        {
            if (sfs.MySelf != null || string.IsNullOrEmpty(UserName))
            {
                string error = sfs.MySelf != null ? "Already logged in" : "Guest users are not allowed in this zone";
                sfs.Dispatch(new SFSEvent(SFSEvent.LOGIN_ERROR, Args("errorMessage", error, "errorCode", (short)(sfs.MySelf != null ? 6 : 5))));
                return;
            }
            sfs.MySelf = SmartFoxServer.Login(UserName);
            sfs.MySelf.IsItMe = true;
            sfs.Dispatch(new SFSEvent(SFSEvent.LOGIN, Args("user", sfs.MySelf, "zone", ZoneName)));
        }
    }

    public class JoinRoomRequest : BaseRequest
    {
        public object Room { get; private set; }
        public string Password { get; private set; }
        public int? RoomIdToLeave { get; private set; }
        public bool AsSpectator { get; private set; }

        /// <summary>room: its id or name. By default the room last joined is left; a negative roomIdToLeave leaves none.</summary>
        public JoinRoomRequest(object room, string password = null, int? roomIdToLeave = null, bool asSpectator = false)
        {
            Room = room;
            Password = password;
            RoomIdToLeave = roomIdToLeave;
            AsSpectator = asSpectator;
        }

        internal override void Execute(SmartFox sfs)
        {
            Room room = Room is string name ? sfs.GetRoomByName(name) : sfs.GetRoomById((int)Room);
            Room toLeave = RoomIdToLeave == null ? sfs.LastJoinedRoom : sfs.GetRoomById(RoomIdToLeave.Value);
            short error = room == null ? SmartFoxServer.ERROR_ROOM_MISSING : SmartFoxServer.JoinRoom(sfs.MySelf, room, AsSpectator, Password);
            if (error != 0)
            {
                sfs.Dispatch(new SFSEvent(SFSEvent.ROOM_JOIN_ERROR, Args("errorMessage", "Can't join room " + Room, "errorCode", error)));
                return;
            }
            if (toLeave != null && toLeave != room) SmartFoxServer.LeaveRoom(sfs.MySelf, toLeave);
            sfs.Dispatch(new SFSEvent(SFSEvent.ROOM_JOIN, Args("room", room)));
        }
    }

    public class RoomExtension
    {
        public string Id { get; private set; }
        public string ClassName { get; private set; }

        public RoomExtension(string id, string className)
        {
            Id = id;
            ClassName = className;
        }
    }

    public class RoomSettings
    {
        public string Name;
        public string GroupId = "default";
        public string Password = "";
        public bool IsGame;
        public int MaxUsers = 10;
        public int MaxSpectators;
        public List<RoomVariable> Variables = new List<RoomVariable>();
        public RoomExtension Extension;

        public RoomSettings(string name) { Name = name; }
    }

    public class CreateRoomRequest : BaseRequest
    {
        public RoomSettings Settings { get; private set; }
        public bool AutoJoin { get; private set; }
        public Room RoomToLeave { get; private set; }

        public CreateRoomRequest(RoomSettings settings, bool autoJoin = false, Room roomToLeave = null)
        {
            Settings = settings;
            AutoJoin = autoJoin;
            RoomToLeave = roomToLeave;
        }

        internal override void Execute(SmartFox sfs)
        {
            if (sfs.GetRoomByName(Settings.Name) != null)
            {
                sfs.Dispatch(new SFSEvent(SFSEvent.ROOM_CREATION_ERROR, Args("errorMessage", "A room named " + Settings.Name + " already exists", "errorCode", (short)12)));
                return;
            }
            Room room = SmartFoxServer.CreateRoom(Settings);
            if (AutoJoin) new JoinRoomRequest(room.Id, Settings.Password, RoomToLeave == null ? -1 : RoomToLeave.Id).Execute(sfs);
        }
    }

    public class LeaveRoomRequest : BaseRequest
    {
        public Room Room { get; private set; }

        public LeaveRoomRequest(Room room = null) { Room = room; }

        internal override void Execute(SmartFox sfs)
        {
            Room room = Room ?? sfs.LastJoinedRoom;
            if (room != null) SmartFoxServer.LeaveRoom(sfs.MySelf, room);
        }
    }

    /// <summary>A command to the game's server extension (of the zone, or of a room): recorded; its answer comes from whoever runs the server.</summary>
    public class ExtensionRequest : BaseRequest
    {
        public string Command { get; private set; }
        public ISFSObject Params { get; private set; }
        public Room Room { get; private set; }

        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room = null)
        {
            Command = extCmd;
            Params = parameters;
            Room = room;
        }

        internal override void Execute(SmartFox sfs) { }
    }

    public class FindRoomsRequest : BaseRequest
    {
        public MatchExpression Expression { get; private set; }
        public string GroupId { get; private set; }

        /// <summary>Rooms of the group (every group when null) whose variables match the expression (all when null).</summary>
        public FindRoomsRequest(MatchExpression expr, string groupId = null)
        {
            Expression = expr;
            GroupId = groupId;
        }

        internal override void Execute(SmartFox sfs)
        {
            List<Room> rooms = SmartFoxServer.Rooms.FindAll(r => (GroupId == null || r.GroupId == GroupId) && (Expression == null || Expression.Matches(r.GetVariable)));
            sfs.Dispatch(new SFSEvent(SFSEvent.ROOM_FIND_RESULT, Args("rooms", rooms)));
        }
    }

    public class FindUsersRequest : BaseRequest
    {
        public MatchExpression Expression { get; private set; }
        public Room Target { get; private set; }

        /// <summary>Users of the room whose variables match the expression.</summary>
        public FindUsersRequest(MatchExpression expr, Room target)
        {
            Expression = expr;
            Target = target;
        }

        internal override void Execute(SmartFox sfs)
        {
            List<User> users = Target == null ? new List<User>() : Target.users.FindAll(u => Expression == null || Expression.Matches(u.GetVariable));
            sfs.Dispatch(new SFSEvent(SFSEvent.USER_FIND_RESULT, Args("users", users)));
        }
    }

    public class InviteUsersRequest : BaseRequest
    {
        public List<object> InvitedUsers { get; private set; }
        public int SecondsForAnswer { get; private set; }
        public ISFSObject Params { get; private set; }

        public InviteUsersRequest(List<object> invitedUsers, int secondsForAnswer, ISFSObject parameters)
        {
            InvitedUsers = invitedUsers;
            SecondsForAnswer = secondsForAnswer;
            Params = parameters;
        }

        internal override void Execute(SmartFox sfs)
        {
            foreach (object invited in InvitedUsers)
            {
                SmartFox client = invited is User user ? SmartFoxServer.ClientOf(user) : null;
                client?.Dispatch(new SFSEvent(SFSEvent.INVITATION, Args("invitation", new Sfs2X.Entities.Invitation.Invitation(sfs.MySelf, (User)invited, SecondsForAnswer, Params))));
            }
        }
    }

    public class SetUserVariablesRequest : BaseRequest
    {
        public List<UserVariable> Variables { get; private set; }

        public SetUserVariablesRequest(List<UserVariable> variables) { Variables = variables; }

        internal override void Execute(SmartFox sfs) { if (sfs.MySelf != null) SmartFoxServer.SetUserVariables(sfs.MySelf, Variables); }
    }
}

namespace Sfs2X.Requests.Buddylist
{
    public class InitBuddyListRequest : BaseRequest
    {
        internal override void Execute(SmartFox sfs)
        {
            sfs.Dispatch(new SFSBuddyEvent(SFSBuddyEvent.BUDDY_LIST_INIT, Args("buddyList", sfs.BuddyManager.BuddyList)));
        }
    }

    public class AddBuddyRequest : BaseRequest
    {
        public string BuddyName { get; private set; }

        public AddBuddyRequest(string buddyName) { BuddyName = buddyName; }

        internal override void Execute(SmartFox sfs)
        {
            if (BuddyName != sfs.MySelf.Name && !sfs.BuddyManager.ContainsBuddy(BuddyName))
            {
                SmartFoxServer.BuddyListOf(sfs.MySelf.Name).Add(new Buddy(BuddyName));
            }
        }
    }

    public class RemoveBuddyRequest : BaseRequest
    {
        public string BuddyName { get; private set; }

        public RemoveBuddyRequest(string buddyName) { BuddyName = buddyName; }

        internal override void Execute(SmartFox sfs) { SmartFoxServer.BuddyListOf(sfs.MySelf.Name).RemoveAll(b => b.Name == BuddyName); }
    }

    public class SetBuddyVariablesRequest : BaseRequest
    {
        public List<SFSBuddyVariable> Variables { get; private set; }

        public SetBuddyVariablesRequest(List<SFSBuddyVariable> variables) { Variables = variables; }

        internal override void Execute(SmartFox sfs) { Variables.ForEach(v => sfs.MySelf.buddyVariables[v.Name] = v); }
    }
}

namespace Sfs2X.Entities.Match
{
    public class StringMatch
    {
        public static readonly StringMatch EQUALS = new StringMatch((a, b) => a == b);
        public static readonly StringMatch STARTS_WITH = new StringMatch((a, b) => a.StartsWith(b));

        internal readonly Func<string, string, bool> test;

        private StringMatch(Func<string, string, bool> test) { this.test = test; }
    }

    /// <summary>Conditions on string variables, joined by And.</summary>
    public class MatchExpression
    {
        private readonly string varName;
        private readonly StringMatch condition;
        private readonly string value;
        private MatchExpression next;

        public MatchExpression(string varName, StringMatch condition, string value)
        {
            this.varName = varName;
            this.condition = condition;
            this.value = value;
        }

        public MatchExpression And(string varName, StringMatch condition, string value)
        {
            MatchExpression last = this;
            while (last.next != null) last = last.next;
            last.next = new MatchExpression(varName, condition, value);
            return this;
        }

        internal bool Matches<T>(Func<string, T> variableOf) where T : Variable
        {
            for (MatchExpression e = this; e != null; e = e.next)
            {
                if (!(variableOf(e.varName)?.Value is string s) || !e.condition.test(s, e.value)) return false;
            }
            return true;
        }
    }
}
