// Stand-in for the SmartFoxServer 2X client API: the requests a client sends with SmartFox.Send, and the room
// settings of CreateRoomRequest. They only carry their arguments; the in-process server reads them.
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public class LoginRequest : IRequest
    {
        internal string userName, password, zoneName;
        internal ISFSObject parameters;

        public LoginRequest(string userName, string password = "", string zoneName = null, ISFSObject parameters = null)
        {
            this.userName = userName ?? ""; this.password = password ?? ""; this.zoneName = zoneName; this.parameters = parameters;
        }
    }

    public class LogoutRequest : IRequest { }

    public class ExtensionRequest : IRequest
    {
        internal string extCmd;
        internal ISFSObject parameters;
        internal Room room;

        /// <summary>A null room sends the command at zone level.</summary>
        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room = null)
        {
            this.extCmd = extCmd; this.parameters = parameters ?? new SFSObject(); this.room = room;
        }
    }

    public class JoinRoomRequest : IRequest
    {
        internal object id;
        internal string pass;
        internal int? roomIdToLeave;

        /// <summary>id is a room name, id or Room. roomIdToLeave null leaves the last joined room; a negative id leaves none.</summary>
        public JoinRoomRequest(object id, string pass = null, int? roomIdToLeave = null, bool asSpect = false)
        {
            this.id = id; this.pass = pass; this.roomIdToLeave = roomIdToLeave;
        }
    }

    public class LeaveRoomRequest : IRequest
    {
        internal Room room;

        /// <summary>A null room leaves the last joined room.</summary>
        public LeaveRoomRequest(Room room = null) { this.room = room; }
    }

    public class RoomExtension
    {
        public string Id { get; private set; }
        public string ClassName { get; private set; }

        public RoomExtension(string id, string className) { this.Id = id; this.ClassName = className; }
    }

    public class RoomSettings
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public string GroupId { get; set; } = "default";
        public bool IsGame { get; set; }
        public short MaxUsers { get; set; } = 10;
        public RoomExtension Extension { get; set; }
        public List<RoomVariable> Variables { get; set; } = new List<RoomVariable>();

        public RoomSettings(string name) { this.Name = name; }
    }

    public class CreateRoomRequest : IRequest
    {
        internal RoomSettings settings;
        internal bool autoJoin;
        internal Room roomToLeave;

        public CreateRoomRequest(RoomSettings settings, bool autoJoin = false, Room roomToLeave = null)
        {
            this.settings = settings; this.autoJoin = autoJoin; this.roomToLeave = roomToLeave;
        }
    }

    public class SubscribeRoomGroupRequest : IRequest
    {
        internal string groupId;

        public SubscribeRoomGroupRequest(string groupId) { this.groupId = groupId; }
    }

    public class SetUserVariablesRequest : IRequest
    {
        internal ICollection<UserVariable> userVariables;

        public SetUserVariablesRequest(ICollection<UserVariable> userVariables) { this.userVariables = userVariables; }
    }

    public class SetRoomVariablesRequest : IRequest
    {
        internal ICollection<RoomVariable> roomVariables;
        internal Room room;

        /// <summary>A null room sets the variables of the last joined room.</summary>
        public SetRoomVariablesRequest(ICollection<RoomVariable> roomVariables, Room room = null)
        {
            this.roomVariables = roomVariables; this.room = room;
        }
    }

    public class PublicMessageRequest : IRequest
    {
        internal string message;
        internal ISFSObject parameters;
        internal Room room;

        /// <summary>A null room sends the message to the last joined room.</summary>
        public PublicMessageRequest(string message, ISFSObject parameters = null, Room targetRoom = null)
        {
            this.message = message; this.parameters = parameters; this.room = targetRoom;
        }
    }
}
