// Small replacement for the SmartFoxServer 2X client (Sfs2X.Core): the events the client hands to its listeners, their names and the listener delegate.
using System.Collections;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public string Type { get; private set; }
        /// <summary>The event's values by name; a name the event does not carry reads as null.</summary>
        public IDictionary Params { get; private set; }

        public BaseEvent(string type, IDictionary args = null)
        {
            Type = type;
            Params = args ?? new Hashtable();
        }
    }

    /// <summary>
    /// The client's events and what each carries in Params:
    /// CONNECTION success (bool); CONNECTION_LOST reason (string, see Util.ClientDisconnectionReason);
    /// LOGIN data (ISFSObject); LOGIN_ERROR errorCode (short), errorMessage (string); LOGOUT nothing;
    /// EXTENSION_RESPONSE cmd (string), params (SFSObject), room (Room, when the reply comes from a room);
    /// ROOM_JOIN room; USER_EXIT_ROOM room; PING_PONG lagValue (int, milliseconds).
    /// </summary>
    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string ROOM_JOIN = "roomJoin";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string PING_PONG = "pingPong";

        public SFSEvent(string type, IDictionary args) : base(type, args) { }
    }
}
