// Stand-in for SmartFoxServer 2X's C# client (Sfs2X): Rooms, Users, Buddies and Invitations, kept by the in-memory server (SmartFoxServer).
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;

namespace Sfs2X.Entities
{
    public class Room
    {
        public int Id { get; private set; }
        public string Name { get; private set; }
        public string GroupId { get; private set; }
        public bool IsGame { get; private set; }
        public int MaxUsers { get; private set; }
        public int MaxSpectators { get; private set; }
        internal readonly string password;
        internal readonly List<User> users = new List<User>();
        internal readonly Dictionary<string, RoomVariable> variables = new Dictionary<string, RoomVariable>();

        internal Room(int id, RoomSettings settings)
        {
            Id = id;
            Name = settings.Name;
            GroupId = settings.GroupId;
            IsGame = settings.IsGame;
            MaxUsers = settings.MaxUsers;
            MaxSpectators = settings.MaxSpectators;
            password = settings.Password;
            settings.Variables.ForEach(v => variables[v.Name] = v);
        }

        public bool IsPasswordProtected { get { return !string.IsNullOrEmpty(password); } }
        public List<User> UserList { get { return new List<User>(users); } }
        public List<User> PlayerList { get { return users.FindAll(u => u.IsPlayer); } }
        public List<User> SpectatorList { get { return users.FindAll(u => u.IsSpectator); } }
        /// <summary>In a game room, the players; else everyone in it.</summary>
        public int UserCount { get { return IsGame ? PlayerList.Count : users.Count; } }
        public int SpectatorCount { get { return SpectatorList.Count; } }

        public bool ContainsVariable(string name) { return variables.ContainsKey(name); }
        public RoomVariable GetVariable(string name) { return variables.TryGetValue(name, out RoomVariable v) ? v : null; }
    }

    public class User
    {
        public int Id { get; private set; }
        public string Name { get; private set; }
        /// <summary>Logged in by a client of this program (the others are pushed in by whoever runs the server).</summary>
        public bool IsItMe { get; internal set; }
        /// <summary>Above 0: a player of the game room last joined; below 0: a spectator there.</summary>
        public int PlayerId { get; internal set; }
        internal readonly Dictionary<string, UserVariable> variables = new Dictionary<string, UserVariable>();
        internal readonly Dictionary<string, SFSBuddyVariable> buddyVariables = new Dictionary<string, SFSBuddyVariable>();

        internal User(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public bool IsPlayer { get { return PlayerId > 0; } }
        public bool IsSpectator { get { return PlayerId < 0; } }

        public bool ContainsVariable(string name) { return variables.ContainsKey(name); }
        public UserVariable GetVariable(string name) { return variables.TryGetValue(name, out UserVariable v) ? v : null; }
    }

    public class Buddy
    {
        public string Name { get; private set; }

        public Buddy(string name) { Name = name; }

        private User User { get { return SmartFoxServer.GetUser(Name); } }
        public bool IsOnline { get { return User != null; } }

        public bool ContainsVariable(string name) { return User != null && User.buddyVariables.ContainsKey(name); }
        public SFSBuddyVariable GetVariable(string name) { return ContainsVariable(name) ? User.buddyVariables[name] : null; }
    }

    public class UserManager
    {
        private readonly SmartFox sfs;

        internal UserManager(SmartFox sfs) { this.sfs = sfs; }

        /// <summary>A user of one of the rooms this client is in.</summary>
        public User GetUserByName(string name)
        {
            foreach (Room room in sfs.joinedRooms)
            {
                User user = room.users.Find(u => u.Name == name);
                if (user != null) return user;
            }
            return null;
        }
    }

    public class BuddyManager
    {
        private readonly SmartFox sfs;

        internal BuddyManager(SmartFox sfs) { this.sfs = sfs; }

        public List<Buddy> BuddyList { get { return sfs.MySelf == null ? new List<Buddy>() : SmartFoxServer.BuddyListOf(sfs.MySelf.Name); } }
        public Buddy GetBuddyByName(string name) { return BuddyList.Find(b => b.Name == name); }
        public bool ContainsBuddy(string name) { return GetBuddyByName(name) != null; }
    }
}

namespace Sfs2X.Entities.Invitation
{
    public class Invitation
    {
        public User Inviter { get; private set; }
        public User Invitee { get; private set; }
        public int SecondsForAnswer { get; private set; }
        public ISFSObject Params { get; private set; }

        public Invitation(User inviter, User invitee, int secondsForAnswer, ISFSObject parameters)
        {
            Inviter = inviter;
            Invitee = invitee;
            SecondsForAnswer = secondsForAnswer;
            Params = parameters;
        }
    }
}
