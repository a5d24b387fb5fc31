// Stand-in for the SmartFoxServer 2X server, which can't be had: a plain in-memory zone of this program. It keeps rooms, users,
// buddy lists and variables, records each request, and answers what a bare server answers (login, rooms joined, found,
// created, left). What only the game's server extension computes is pushed in by whoever runs it (SendExtensionResponse,
// SmartFox.Dispatch); other users are brought in with Login and JoinRoom.
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;

namespace Sfs2X
{
    public static class SmartFoxServer
    {
        public const short ERROR_ROOM_MISSING = 19, ERROR_ROOM_FULL = 20, ERROR_WRONG_PASSWORD = 21;

        /// <summary>Every request that a client sent, in order.</summary>
        public static readonly List<BaseRequest> Requests = new List<BaseRequest>();
        public static readonly List<Room> Rooms = new List<Room>();
        /// <summary>The game server's accounts: the user info a user carries from login (its "userInfo" user variable), by user
        /// name. The web API stand-in puts in each account its sign-in answers give, as both servers read one database.</summary>
        public static readonly Dictionary<string, SFSObject> Accounts = new Dictionary<string, SFSObject>();
        internal static readonly List<SmartFox> clients = new List<SmartFox>();
        private static readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private static readonly Dictionary<string, List<Buddy>> buddyLists = new Dictionary<string, List<Buddy>>();
        private static int lastRoomId, lastUserId;

        static SmartFoxServer() { Reset(); }

        /// <summary>A fresh zone, holding only its static room "Lobby".</summary>
        public static void Reset()
        {
            Requests.Clear();
            Rooms.Clear();
            clients.Clear();
            users.Clear();
            buddyLists.Clear();
            lock (Accounts) Accounts.Clear();
            lastRoomId = lastUserId = 0;
            CreateRoom(new RoomSettings("Lobby") { MaxUsers = 10000 });
        }

        public static Room CreateRoom(RoomSettings settings)
        {
            var room = new Room(++lastRoomId, settings);
            Rooms.Add(room);
            return room;
        }

        public static User Login(string name)
        {
            var user = new User(++lastUserId, name);
            SFSObject info;
            lock (Accounts) Accounts.TryGetValue(name, out info);
            if (info == null)
            {
                info = new SFSObject();
                info.PutUtfString("userName", name);
                info.PutUtfString("displayName", name);
            }
            user.variables["userInfo"] = new SFSUserVariable("userInfo", info);
            users[name] = user;
            return user;
        }

        public static User GetUser(string name) { return users.TryGetValue(name, out User user) ? user : null; }

        public static void SetUserVariables(User user, List<UserVariable> variables) { variables.ForEach(v => user.variables[v.Name] = v); }

        /// <summary>Puts a user in a room, as a player (the first free seat) or a spectator of a game room, telling the clients there. Returns 0 or the error code.</summary>
        public static short JoinRoom(User user, Room room, bool asSpectator = false, string password = null)
        {
            if (room.IsPasswordProtected && password != room.password) return ERROR_WRONG_PASSWORD;
            if (room.IsGame ? (asSpectator ? room.SpectatorCount >= room.MaxSpectators : room.UserCount >= room.MaxUsers) : room.users.Count >= room.MaxUsers)
            {
                return ERROR_ROOM_FULL;
            }
            int seat = 1;
            while (room.PlayerList.Exists(u => u.PlayerId == seat)) seat++;
            user.PlayerId = !room.IsGame ? 0 : asSpectator ? -1 : seat;
            room.users.Add(user);
            ClientOf(user)?.joinedRooms.Add(room);
            ToClientsIn(room, user, SFSEvent.USER_ENTER_ROOM);
            return 0;
        }

        /// <summary>Takes a user out of a room, telling the clients there (the user's own too); a game room left empty is removed.</summary>
        public static void LeaveRoom(User user, Room room)
        {
            if (!room.users.Contains(user)) return;
            ToClientsIn(room, user, SFSEvent.USER_EXIT_ROOM);
            room.users.Remove(user);
            ClientOf(user)?.joinedRooms.Remove(room);
            if (room.IsGame && room.users.Count == 0) Rooms.Remove(room);
        }

        /// <summary>What the game's server extension sends: an answer to the clients in a room, or to every client when no room is given.</summary>
        public static void SendExtensionResponse(string cmd, ISFSObject parameters, Room room = null)
        {
            foreach (SmartFox client in clients)
            {
                if (room != null && !client.joinedRooms.Contains(room)) continue;
                var args = new Dictionary<string, object> { { "cmd", cmd }, { "params", parameters } };
                if (room != null) args["room"] = room;
                client.Dispatch(new SFSEvent(SFSEvent.EXTENSION_RESPONSE, args));
            }
        }

        public static List<Buddy> BuddyListOf(string userName)
        {
            if (!buddyLists.ContainsKey(userName)) buddyLists[userName] = new List<Buddy>();
            return buddyLists[userName];
        }

        internal static SmartFox ClientOf(User user) { return clients.Find(c => c.MySelf == user); }

        internal static void Disconnect(SmartFox client)
        {
            if (client.MySelf != null)
            {
                Rooms.FindAll(r => r.users.Contains(client.MySelf)).ForEach(r => LeaveRoom(client.MySelf, r));
                users.Remove(client.MySelf.Name);
            }
            clients.Remove(client);
        }

        private static void ToClientsIn(Room room, User user, string eventType)
        {
            foreach (SmartFox client in clients)
            {
                if (client.joinedRooms.Contains(room) && (client.MySelf != user || eventType == SFSEvent.USER_EXIT_ROOM))
                {
                    client.Dispatch(new SFSEvent(eventType, new Dictionary<string, object> { { "room", room }, { "user", user } }));
                }
            }
        }
    }
}
