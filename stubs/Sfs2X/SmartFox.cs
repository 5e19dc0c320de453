// Small replacement for the SmartFoxServer 2X client (Sfs2X.SmartFox): connects to the in-process stand-in server listening on the host and port; its events wait in a queue until ProcessEvents().
using System.Collections;
using System.Collections.Generic;
using GameServer;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    /// <summary>
    /// As with the real client, the connection's state (IsConnected, CurrentZone, JoinedRooms) changes as
    /// soon as the server answers, while the events reach the listeners only inside ProcessEvents().
    /// </summary>
    public class SmartFox
    {
        readonly List<BaseEvent> queue = new List<BaseEvent>();
        readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
        readonly Logger log = new Logger();
        StandInServer server;

        /// <summary>
        /// A fixed version string in this stub; the real client reports the version of its own API.
        /// </summary>
        public string Version { get { return "1.7.16"; } }
        /// <summary>
        /// Always "socket" in this stub, whereas the real client reports the mode it actually
        /// connected with, such as HTTP tunnelling.
        /// </summary>
        public string ConnectionMode { get { return "socket"; } }
        public bool IsConnected { get { return server != null; } }
        /// <summary>The zone logged in to; null when not logged in.</summary>
        public string CurrentZone { get; private set; }
        public Room LastJoinedRoom { get; private set; }
        public List<Room> JoinedRooms { get; } = new List<Room>();

        public void Connect(string host, int port)
        {
            if (IsConnected)
            {
                log.Warn("Already connected");
                return;
            }
            server = StandInServer.Find(host, port);
            if (server != null) server.Accept(this);
            Raise(SFSEvent.CONNECTION, "success", server != null);
        }

        public void Disconnect()
        {
            if (!IsConnected) return;
            server.Release(this);
            ConnectionLost(ClientDisconnectionReason.MANUAL);
        }

        /// <summary>
        /// An empty body in this stub: no lag monitor runs, so no PING_PONG event is ever queued.
        /// The real client pings the server at the given interval and reports the lag through
        /// PING_PONG events.
        /// </summary>
        public void EnableLagMonitor(bool enabled, int interval) { }

        public void Send(IRequest request)
        {
            string refused = null;
            if (!IsConnected) refused = "not connected";
            else if (request is LoginRequest && CurrentZone != null) refused = "already logged in, log out first";
            else if (request is LogoutRequest && CurrentZone == null) refused = "not logged in";
            else if (request is LeaveRoomRequest && LastJoinedRoom == null) refused = "no room joined";
            if (refused != null)
            {
                log.Warn(request.GetType().Name + " not sent: " + refused);
                return;
            }
            server.Receive(this, request);
        }

        /// <summary>Hands the events queued so far to their listeners; events raised meanwhile wait for the next call.</summary>
        public void ProcessEvents()
        {
            if (queue.Count == 0) return;
            var events = queue.ToArray();
            queue.Clear();
            foreach (var evt in events)
                if (listeners.TryGetValue(evt.Type, out var listener) && listener != null) listener(evt);
        }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            listeners.TryGetValue(eventType, out var current);
            listeners[eventType] = current + listener;
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            if (listeners.TryGetValue(eventType, out var current)) listeners[eventType] = current - listener;
        }

        public void RemoveAllEventListeners() { listeners.Clear(); }

        // ---- what the server's answers do on the client ----

        void Raise(string type, params object[] keysAndValues)
        {
            var args = new Hashtable();
            for (int i = 0; i < keysAndValues.Length; i += 2) args[keysAndValues[i]] = keysAndValues[i + 1];
            queue.Add(new SFSEvent(type, args));
        }

        internal void LoggedIn(string zone, ISFSObject data)
        {
            CurrentZone = zone;
            Raise(SFSEvent.LOGIN, "data", data);
        }

        internal void LoginRefused(short errorCode, string[] errorParams)
        {
            Raise(SFSEvent.LOGIN_ERROR, "errorCode", errorCode, "errorMessage", SFSErrorCodes.GetErrorMessage(errorCode, errorParams));
        }

        internal void LoggedOut()
        {
            ClearSession();
            Raise(SFSEvent.LOGOUT);
        }

        internal void RoomJoined(string roomName)
        {
            if (LastJoinedRoom != null) RoomLeft(LastJoinedRoom);
            var room = new Room(roomName);
            JoinedRooms.Add(room);
            LastJoinedRoom = room;
            Raise(SFSEvent.ROOM_JOIN, "room", room);
        }

        internal void RoomLeft(Room room)
        {
            JoinedRooms.Remove(room);
            if (LastJoinedRoom == room) LastJoinedRoom = null;
            Raise(SFSEvent.USER_EXIT_ROOM, "room", room);
        }

        internal void ExtensionResponse(string cmd, ISFSObject parameters, Room room)
        {
            if (room != null) Raise(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", parameters, "room", room);
            else Raise(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", parameters);
        }

        internal void ConnectionLost(string reason)
        {
            server = null;
            ClearSession();
            Raise(SFSEvent.CONNECTION_LOST, "reason", reason);
        }

        /// <summary>The engine reset: the connection is gone without a word, and nothing queued is delivered.</summary>
        internal void Detach()
        {
            server = null;
            ClearSession();
            queue.Clear();
        }

        void ClearSession()
        {
            CurrentZone = null;
            JoinedRooms.Clear();
            LastJoinedRoom = null;
        }
    }
}
