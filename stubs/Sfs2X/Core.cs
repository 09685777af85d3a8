// Stand-in for the SmartFoxServer 2X client API: events (BaseEvent, SFSEvent and its type names) and the
// listener delegate. Params is a Hashtable, so a key an event does not carry reads as null.
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public string Type { get; private set; }
        public IDictionary Params { get; private set; }

        public BaseEvent(string type, IDictionary args)
        {
            this.Type = type;
            this.Params = args ?? new Hashtable();
        }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string CONNECTION_RETRY = "connectionRetry";
        public const string CONNECTION_RESUME = "connectionResume";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string ROOM_ADD = "roomAdd";
        public const string ROOM_REMOVE = "roomRemove";
        public const string ROOM_CREATION_ERROR = "roomCreationError";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string ROOM_GROUP_SUBSCRIBE = "roomGroupSubscribe";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string PING_PONG = "pingPong";
        public const string UDP_INIT = "udpInit";

        // The room list and groups a LOGIN brings into the client's room manager.
        internal List<Room> Rooms;
        internal List<string> Groups;

        public SFSEvent(string type, IDictionary args) : base(type, args) { }
        public SFSEvent(string type) : base(type, null) { }
    }
}
