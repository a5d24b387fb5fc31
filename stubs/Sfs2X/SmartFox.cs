// Stand-in for SmartFoxServer 2X's C# client (Sfs2X): the SmartFox client. It talks to the in-memory SmartFoxServer of this
// program, reached on this machine only (127.0.0.1 / localhost); events are queued and handed out by ProcessEvents().
// Its lag monitor pings that server and measures each round trip, as the real client does.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;

namespace Sfs2X
{
    public class SmartFox
    {
        private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly Queue<BaseEvent> events = new Queue<BaseEvent>();
        internal readonly List<Room> joinedRooms = new List<Room>();
        private readonly Queue<int> lags = new Queue<int>();
        private Stopwatch lagClock;

        public bool IsConnected { get; private set; }
        public User MySelf { get; internal set; }
        public Room LastJoinedRoom { get { return joinedRooms.Count > 0 ? joinedRooms[joinedRooms.Count - 1] : null; } }
        public UserManager UserManager { get; private set; }
        public BuddyManager BuddyManager { get; private set; }

        public SmartFox()
        {
            UserManager = new UserManager(this);
            BuddyManager = new BuddyManager(this);
        }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (!listeners.ContainsKey(eventType)) listeners[eventType] = new List<EventListenerDelegate>();
            listeners[eventType].Add(listener);
        }

        public void RemoveAllEventListeners() { listeners.Clear(); }

        /// <summary>There is no network: only the server on this machine answers.</summary>
        public void Connect(string host, int port)
        {
            if (IsConnected) return;
            IsConnected = host == "127.0.0.1" || host == "localhost";
            if (IsConnected) SmartFoxServer.clients.Add(this);
            var args = new Dictionary<string, object> { { "success", IsConnected } };
            if (!IsConnected) args["errorMessage"] = "No route to " + host + ":" + port;
            Dispatch(new SFSEvent(SFSEvent.CONNECTION, args));
        }

        public void Disconnect()
        {
            if (!IsConnected) return;
            SmartFoxServer.Disconnect(this);
            IsConnected = false;
            Dispatch(new SFSEvent(SFSEvent.CONNECTION_LOST, new Dictionary<string, object> { { "reason", "manual" } }));
        }

        /// <summary>The lag monitor (after login): every 4 seconds a ping of the client's own (not recorded), whose
        /// answer is handed out as PING_PONG with lagValue, the average in ms of the last 10 round trips, each
        /// measured from the ping sent to its answer handed out.</summary>
        public void EnableLagMonitor(bool enabled)
        {
            lagClock = enabled ? Stopwatch.StartNew() : null;
            lags.Clear();
        }

        /// <summary>Sends a request to the server, which records it and answers with events; as a zone does, it answers a
        /// session that has not logged in only its login.</summary>
        public void Send(BaseRequest request)
        {
            if (!IsConnected) return;
            SmartFoxServer.Requests.Add(request);
            if (MySelf == null && !(request is LoginRequest)) return;
            request.Execute(this);
        }

        /// <summary>Queues an event for the next ProcessEvents(): the way the server's answers, and those pushed in by a run or a test, arrive.</summary>
        public void Dispatch(BaseEvent evt) { events.Enqueue(evt); }

        /// <summary>Hands the events that have arrived to their listeners (those that arrive meanwhile wait for the next call).</summary>
        public void ProcessEvents()
        {
            for (int n = events.Count; n > 0; n--)
            {
                BaseEvent evt = events.Dequeue();
                if (evt.Type == SFSEvent.PING_PONG)
                {
                    lags.Enqueue((int)((PingPongRequest)evt.Params["request"]).sent.ElapsedMilliseconds);
                    if (lags.Count > 10) lags.Dequeue();
                    evt.Params["lagValue"] = (int)lags.Average();
                }
                if (listeners.TryGetValue(evt.Type, out List<EventListenerDelegate> list))
                {
                    new List<EventListenerDelegate>(list).ForEach(l => l(evt));
                }
            }
            if (lagClock != null && IsConnected && lagClock.Elapsed.TotalSeconds >= 4)
            {
                lagClock.Restart();
                new PingPongRequest().Execute(this);
            }
        }

        public Room GetRoomById(int id) { return SmartFoxServer.Rooms.Find(r => r.Id == id); }
        public Room GetRoomByName(string name) { return SmartFoxServer.Rooms.Find(r => r.Name == name); }
    }
}
