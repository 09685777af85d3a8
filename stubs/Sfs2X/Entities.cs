// Stand-in for the SmartFoxServer 2X client API: users and rooms (User/SFSUser, Room/SFSRoom) and the client's
// room and user managers. The same classes serve the in-process server (stubs/Sfs2X/Server) for its own records.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    /// <summary>
    /// Unlike the library's User, this stub has no player, spectator or privilege information (such
    /// as IsPlayer, IsSpectator or PrivilegeId).
    /// </summary>
    public class User
    {
        internal Dictionary<string, UserVariable> variables = new Dictionary<string, UserVariable>();
        internal bool isGuest;

        public int Id { get; internal set; }
        public string Name { get; internal set; }
        public bool IsItMe { get; internal set; }

        public bool IsGuest() { return isGuest; }
        public UserVariable GetVariable(string name) { variables.TryGetValue(name, out UserVariable v); return v; }
        public bool ContainsVariable(string name) { return variables.ContainsKey(name); }
        public List<UserVariable> GetVariables() { return variables.Values.ToList(); }
        public override string ToString() { return "[User: " + Name + ", Id: " + Id + "]"; }

        internal User Copy()
        {
            User c = new SFSUser(Id, Name) { isGuest = isGuest };
            foreach (UserVariable v in variables.Values) c.variables[v.Name] = new SFSUserVariable(v.Name, Variable.Copy(v.Value));
            return c;
        }
    }

    public class SFSUser : User
    {
        public SFSUser(int id, string name) { this.Id = id; this.Name = name; }
    }

    /// <summary>
    /// Unlike the library's Room, this stub has no UserCount, SpectatorCount, PlayerList or
    /// SpectatorList.
    /// </summary>
    public class Room
    {
        internal Dictionary<string, RoomVariable> variables = new Dictionary<string, RoomVariable>();
        internal string password;
        internal bool removeWhenEmpty;

        public int Id { get; internal set; }
        public string Name { get; internal set; }
        public string GroupId { get; internal set; }
        public bool IsGame { get; internal set; }
        public bool IsPasswordProtected { get; internal set; }
        public int MaxUsers { get; internal set; }
        public bool IsJoined { get; internal set; }
        public List<User> UserList { get; internal set; } = new List<User>();

        public RoomVariable GetVariable(string name) { variables.TryGetValue(name, out RoomVariable v); return v; }
        public bool ContainsVariable(string name) { return variables.ContainsKey(name); }
        public List<RoomVariable> GetVariables() { return variables.Values.ToList(); }
        public User GetUserById(int id) { return UserList.FirstOrDefault(u => u.Id == id); }
        public User GetUserByName(string name) { return UserList.FirstOrDefault(u => u.Name == name); }
        public override string ToString() { return "[Room: " + Name + ", Id: " + Id + ", GroupId: " + GroupId + "]"; }

        /// <summary>A detached copy as the network would deliver it; the user list only when asked (else null).</summary>
        internal Room Copy(bool withUsers)
        {
            Room c = new SFSRoom(Id, Name, GroupId) { IsGame = IsGame, MaxUsers = MaxUsers, IsPasswordProtected = !string.IsNullOrEmpty(password) };
            foreach (RoomVariable v in variables.Values) c.variables[v.Name] = new SFSRoomVariable(v.Name, Variable.Copy(v.Value));
            c.UserList = withUsers ? UserList.Select(u => u.Copy()).ToList() : null;
            return c;
        }
    }

    public class SFSRoom : Room
    {
        public SFSRoom(int id, string name, string groupId = "default") { this.Id = id; this.Name = name; this.GroupId = groupId; }
    }
}

namespace Sfs2X.Entities.Managers
{
    public class SFSRoomManager
    {
        internal readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();
        internal readonly List<string> groups = new List<string>();

        /// <summary>True when the client has subscribed this room group.</summary>
        public bool ContainsGroup(string groupId) { return groups.Contains(groupId); }
        public Room GetRoomById(int id) { rooms.TryGetValue(id, out Room r); return r; }
        public Room GetRoomByName(string name) { return rooms.Values.FirstOrDefault(r => r.Name == name); }
    }

    public class SFSUserManager
    {
        internal readonly Dictionary<int, User> users = new Dictionary<int, User>();

        public User GetUserById(int id) { users.TryGetValue(id, out User u); return u; }
        public User GetUserByName(string name) { return users.Values.FirstOrDefault(u => u.Name == name); }
    }
}
