// Small replacement for the SmartFoxServer 2X client (Sfs2X.Requests): the requests the game sends, carrying their parameters to the server.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public class LoginRequest : IRequest
    {
        internal readonly string UserName, Password, ZoneName;
        internal readonly ISFSObject Params;

        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters = null)
        {
            UserName = userName;
            Password = password;
            ZoneName = zoneName;
            Params = parameters;
        }
    }

    public class LogoutRequest : IRequest { }

    public class ExtensionRequest : IRequest
    {
        internal readonly string Command;
        internal readonly ISFSObject Params;
        /// <summary>Null sends the request to the zone's extension rather than a room's.</summary>
        internal readonly Room Room;

        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room = null)
        {
            Command = extCmd;
            Params = parameters;
            Room = room;
        }
    }

    /// <summary>Joining a room leaves the room joined last, as the real request does by default.</summary>
    public class JoinRoomRequest : IRequest
    {
        internal readonly string RoomName;

        public JoinRoomRequest(string roomName) { RoomName = roomName; }
    }

    /// <summary>Leaves the room joined last.</summary>
    public class LeaveRoomRequest : IRequest { }
}
