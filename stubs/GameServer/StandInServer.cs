// Stand-in for the game server (SmartFoxServer 2X with the game's extension): an in-process server with no game rules and no game data; it answers with what its starter gives it.
//
// Data file (LoadFile), JSON:
//   {
//     "login":     { ... },                  login data for every zone: the LOGIN event's "data"
//     "zoneLogin": { "<zone>": { ... } },     optional: login data for one zone, used before "login"
//     "replies":   { "<command>": { ... } }   optional: the fixed reply to each extension command
//   }
// Objects become SFSObjects, arrays SFSArrays, whole numbers int (long when too big), other numbers
// double (see SFSObject.NewFromJsonData). Every key is optional.
using System;
using System.Collections.Generic;
using System.IO;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace GameServer
{
    /// <summary>One request the server received, as it arrived.</summary>
    public class ReceivedRequest
    {
        /// <summary>The extension command, or StandInServer.Login / Logout / JoinRoom / LeaveRoom.</summary>
        public string Command;
        /// <summary>The request's parameters (the login parameters for a login); never null.</summary>
        public ISFSObject Params;
        /// <summary>The room an extension request was sent to, or the room joined or left; null for the zone.</summary>
        public string RoomName;
        /// <summary>The zone the client was logged in to, or the zone a login asked for.</summary>
        public string Zone;
        /// <summary>Logins only.</summary>
        public string UserName, Password;
    }

    public class StandInServer
    {
        public const string Login = "$Login", Logout = "$Logout", JoinRoom = "$JoinRoom", LeaveRoom = "$LeaveRoom";

        static readonly Dictionary<string, StandInServer> listening = new Dictionary<string, StandInServer>();

        static StandInServer() { UnityEngine.Engine.Resetting += Reset; }

        static void Reset()
        {
            foreach (var server in listening.Values)
            {
                foreach (var client in server.clients) client.Detach();
                server.clients.Clear();
            }
            listening.Clear();
        }

        readonly List<SmartFox> clients = new List<SmartFox>();
        readonly Dictionary<string, Func<ISFSObject, ISFSObject>> replies = new Dictionary<string, Func<ISFSObject, ISFSObject>>();
        readonly Dictionary<string, ISFSObject> zoneLogin = new Dictionary<string, ISFSObject>();
        readonly List<ReceivedRequest> requests = new List<ReceivedRequest>();
        short refusalCode;
        string[] refusalParams;

        public string Host { get; private set; }
        public int Port { get; private set; }
        /// <summary>Login data for every zone without its own (SetLoginData); null answers an empty object.</summary>
        public ISFSObject LoginData { get; set; }
        /// <summary>Writes each request received to the console.</summary>
        public bool LogRequests { get; set; }
        public IReadOnlyList<ReceivedRequest> Requests { get { return requests; } }

        public StandInServer(string host, int port)
        {
            Host = host;
            Port = port;
        }

        static string Address(string host, int port) { return host + ":" + port; }

        /// <summary>Starts listening on the host and port; clients connecting there reach this server.</summary>
        public void Start()
        {
            string address = Address(Host, Port);
            if (listening.TryGetValue(address, out var other) && other != this)
                throw new InvalidOperationException("Another server already listens on " + address);
            listening[address] = this;
        }

        /// <summary>Stops listening; connected clients lose their connection.</summary>
        public void Stop()
        {
            string address = Address(Host, Port);
            if (listening.TryGetValue(address, out var current) && current == this) listening.Remove(address);
            DropConnection();
        }

        public void SetLoginData(string zone, ISFSObject data) { zoneLogin[zone] = data; }

        /// <summary>Refuses every login from now on with this error code (LOGIN_ERROR errorCode) and parameters (the {0}, {1}... of its errorMessage).</summary>
        public void RefuseLogin(int errorCode, params string[] errorParams)
        {
            refusalCode = (short)errorCode;
            refusalParams = errorParams;
        }

        /// <summary>Accepts logins again after RefuseLogin.</summary>
        public void AcceptLogin()
        {
            refusalCode = 0;
            refusalParams = null;
        }

        /// <summary>Answers the command with this object from now on; null: no answer.</summary>
        public void Reply(string command, ISFSObject reply)
        {
            if (reply == null) replies.Remove(command);
            else replies[command] = request => reply;
        }

        /// <summary>Answers the command with what the function returns for the request's parameters; null returned: no answer.</summary>
        public void Reply(string command, Func<ISFSObject, ISFSObject> answer)
        {
            if (answer == null) replies.Remove(command);
            else replies[command] = answer;
        }

        /// <summary>Sends the command to every connected client, as an extension response.</summary>
        public void Push(string command, ISFSObject parameters)
        {
            foreach (var client in clients.ToArray()) client.ExtensionResponse(command, SFSObject.Copy(parameters ?? new SFSObject()), null);
        }

        /// <summary>Cuts every client off: each gets CONNECTION_LOST.</summary>
        public void DropConnection()
        {
            foreach (var client in clients.ToArray())
            {
                clients.Remove(client);
                client.ConnectionLost(Sfs2X.Util.ClientDisconnectionReason.UNKNOWN);
            }
        }

        /// <summary>The last request received with this command (an extension command or Login, Logout, JoinRoom, LeaveRoom), or null.</summary>
        public ReceivedRequest LastRequest(string command)
        {
            for (int i = requests.Count - 1; i >= 0; i--) if (requests[i].Command == command) return requests[i];
            return null;
        }

        /// <summary>Takes the login data and replies from a JSON file (format at the top of this file).</summary>
        public void LoadFile(string path)
        {
            ISFSObject root = SFSObject.NewFromJsonData(File.ReadAllText(path));
            if (root.ContainsKey("login")) LoginData = root.GetSFSObject("login");
            ISFSObject zones = root.GetSFSObject("zoneLogin");
            if (zones != null) foreach (string zone in zones.GetKeys()) SetLoginData(zone, zones.GetSFSObject(zone));
            ISFSObject fixedReplies = root.GetSFSObject("replies");
            if (fixedReplies != null) foreach (string command in fixedReplies.GetKeys()) Reply(command, fixedReplies.GetSFSObject(command));
        }

        // ---- the client side's calls ----

        internal static StandInServer Find(string host, int port)
        {
            listening.TryGetValue(Address(host, port), out var server);
            return server;
        }

        internal void Accept(SmartFox client) { clients.Add(client); }

        internal void Release(SmartFox client) { clients.Remove(client); }

        internal void Receive(SmartFox client, IRequest request)
        {
            var received = new ReceivedRequest { Zone = client.CurrentZone };
            ISFSObject parameters = null;
            switch (request)
            {
                case LoginRequest login:
                    received.Command = Login;
                    received.Zone = login.ZoneName;
                    received.UserName = login.UserName;
                    received.Password = login.Password;
                    parameters = login.Params;
                    break;
                case LogoutRequest _:
                    received.Command = Logout;
                    break;
                case JoinRoomRequest join:
                    received.Command = JoinRoom;
                    received.RoomName = join.RoomName;
                    break;
                case LeaveRoomRequest _:
                    received.Command = LeaveRoom;
                    received.RoomName = client.LastJoinedRoom.Name;
                    break;
                case ExtensionRequest extension:
                    received.Command = extension.Command;
                    received.RoomName = extension.Room == null ? null : extension.Room.Name;
                    parameters = extension.Params;
                    break;
                default:
                    throw new NotSupportedException(request.GetType().Name);
            }
            received.Params = SFSObject.Copy(parameters ?? new SFSObject());
            requests.Add(received);
            if (LogRequests) UnityEngine.Debug.Log("[server] " + received.Command + (received.RoomName != null ? " in " + received.RoomName : "") + (received.Command == Login ? " to " + received.Zone : ""));

            if (received.Command != Login && client.CurrentZone == null)
            {
                UnityEngine.Debug.LogWarning("[server] " + received.Command + " from a client that is not logged in: not answered");
                return;
            }
            switch (request)
            {
                case LoginRequest login:
                    if (refusalCode != 0) client.LoginRefused(refusalCode, refusalParams);
                    else
                    {
                        zoneLogin.TryGetValue(login.ZoneName, out var data);
                        client.LoggedIn(login.ZoneName, SFSObject.Copy(data ?? LoginData ?? new SFSObject()));
                    }
                    break;
                case LogoutRequest _:
                    client.LoggedOut();
                    break;
                case JoinRoomRequest join:
                    client.RoomJoined(join.RoomName);
                    break;
                case LeaveRoomRequest _:
                    client.RoomLeft(client.LastJoinedRoom);
                    break;
                case ExtensionRequest extension:
                    if (replies.TryGetValue(extension.Command, out var answer))
                    {
                        ISFSObject reply = answer(SFSObject.Copy(received.Params));
                        if (reply != null) client.ExtensionResponse(extension.Command, SFSObject.Copy(reply), extension.Room);
                    }
                    break;
            }
        }
    }
}
