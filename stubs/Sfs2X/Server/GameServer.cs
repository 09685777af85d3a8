// Stand-in for the SmartFoxServer 2X server: a plain in-process game server that SmartFox clients of this process
// reach by host and port. It does the server's generic work and no game rules: accounts, login into the zone,
// users, rooms and room groups, joins and leaves, user and room variables, public messages. Extension commands
// reach the handlers that whoever started the server registers; they and the server push extension responses.
//
//   GameServer server = GameServer.Start("127.0.0.1", 9933);
//   server.AddAccount("ana", "secret");                        // as sign-up would
//   server.LoginHandler = (name, pass, inData, outData) => { outData.PutInt("lvl", 1); return null; };
//   server.CreateRoom(new RoomSettings("Menu"));
//   server.AddExtensionHandler("map_servers", (user, data, room) => server.Send("map_servers", new SFSObject(), user));
//   server.Stop();
//
// Accounts keep the MD5 hex digest of the password (PasswordUtil.MD5Password). A login's password matches when it
// is that digest or when its own digest is (so clients may send the password in clear or hashed). An empty user
// name logs in a guest named "Guest#<id>". A name that is not an account is refused (errorCode 2) unless a
// LoginHandler is set, which then decides. The LoginHandler runs after the server's own checks; it returns null to
// accept (what it puts in outData reaches the client as the LOGIN "data") or an error message to refuse (the
// errorCode is outData's int "errorCode" if it put one, else 2).
// Error codes: login 2 unknown user, 3 wrong password, 6 already logged in; room creation 12 name taken or empty;
// join 19 already joined, 20 full, 21 wrong password, 22 no such room (as JoinPrivateMatch reads them).
// Rooms that clients create are removed once empty; rooms the server creates stay unless asked otherwise.
// A room keeps the extension it was created with (GetRoomExtension); RoomCreated runs when a client creates a room.
// Requests are handled at once, on the sender's thread; the events go to the clients' queues.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X.Server
{
    /// <summary>Returns null to accept the login, or the error message that refuses it.</summary>
    public delegate string LoginHandler(string userName, string password, ISFSObject inData, ISFSObject outData);

    /// <summary>Handles an extension command; room is null for a zone-level request.</summary>
    public delegate void ExtensionHandler(User sender, ISFSObject parameters, Room room);

    public class GameServer
    {
        private class Session
        {
            public SmartFox Client;
            public User User;
            public List<string> Groups = new List<string>();
        }

        private static readonly Dictionary<string, GameServer> registry = new Dictionary<string, GameServer>();

        private readonly object sync = new object();
        private readonly List<Session> sessions = new List<Session>();
        private readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
        private readonly Dictionary<string, ExtensionHandler> handlers = new Dictionary<string, ExtensionHandler>();
        private readonly List<Room> rooms = new List<Room>();
        private readonly Dictionary<int, RoomExtension> roomExtensions = new Dictionary<int, RoomExtension>();
        private int nextUserId = 1, nextRoomId = 1;

        public string Host { get; private set; }
        public int Port { get; private set; }
        /// <summary>The room groups every user is subscribed to at login.</summary>
        public List<string> DefaultGroups { get; private set; } = new List<string> { "default" };
        public LoginHandler LoginHandler { get; set; }

        /// <summary>Runs after each login, as a zone's join handler would (to set the user's variables, say).</summary>
        public Action<User> UserLoggedIn { get; set; }

        /// <summary>Runs when a user creates a room, before the user joins it, as the room's extension would start (to set its variables, say).</summary>
        public Action<Room, User> RoomCreated { get; set; }

        /// <summary>The outgoing login data key under which a login handler gives the user another name.</summary>
        public const string NewLoginName = "$FS_NEW_LOGIN_NAME";
        /// <summary>The sign-up service's commands.</summary>
        public const string SignUpCommand = "$SignUp.Submit", RecoverCommand = "$SignUp.Recover";

        #region start and stop

        /// <summary>Starts a server on host:port of this process; throws if one runs there already.</summary>
        public static GameServer Start(string host, int port)
        {
            GameServer server = new GameServer { Host = host, Port = port };
            lock (registry)
            {
                if (registry.ContainsKey(Key(host, port))) throw new InvalidOperationException("A game server already runs on " + host + ":" + port);
                registry[Key(host, port)] = server;
            }
            return server;
        }

        /// <summary>Unregisters the server; its clients lose their connection (CONNECTION_LOST, reason "unknown").</summary>
        public void Stop()
        {
            lock (registry) if (Find(Host, Port) == this) registry.Remove(Key(Host, Port));
            lock (sync)
            {
                foreach (Session s in sessions.ToList()) Disconnect(s.Client, "unknown");
                rooms.Clear();
            }
        }

        internal static GameServer Find(string host, int port)
        {
            lock (registry) { registry.TryGetValue(Key(host, port), out GameServer server); return server; }
        }

        private static string Key(string host, int port)
        {
            host = (host ?? "").Trim().ToLowerInvariant();
            return (host == "localhost" ? "127.0.0.1" : host) + ":" + port;
        }

        #endregion

        #region accounts, handlers, look-ups

        /// <summary>Adds an account as sign-up would; false when the name is taken or empty.</summary>
        public bool AddAccount(string name, string password)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(name) || accounts.ContainsKey(name)) return false;
                accounts[name] = PasswordUtil.MD5Password(password);
                return true;
            }
        }

        /// <summary>Registers the handler of an extension command (one per command; a new one replaces it).</summary>
        public void AddExtensionHandler(string cmd, ExtensionHandler handler) { lock (sync) handlers[cmd] = handler; }

        public List<User> Users { get { lock (sync) return sessions.Where(s => s.User != null).Select(s => s.User).ToList(); } }
        public List<Room> Rooms { get { lock (sync) return rooms.ToList(); } }
        public User GetUserById(int id) { return Users.FirstOrDefault(u => u.Id == id); }
        public User GetUserByName(string name) { return Users.FirstOrDefault(u => u.Name == name); }
        public Room GetRoomById(int id) { return Rooms.FirstOrDefault(r => r.Id == id); }
        public Room GetRoomByName(string name) { return Rooms.FirstOrDefault(r => r.Name == name); }
        /// <summary>The extension the room was created with (the handlers registered here play it); null when none.</summary>
        public RoomExtension GetRoomExtension(Room room) { lock (sync) { roomExtensions.TryGetValue(room.Id, out RoomExtension x); return x; } }

        #endregion

        #region rooms, variables and messages (for handlers and tests)

        /// <summary>Creates a room (null when the name is taken) and raises ROOM_ADD to its group's subscribers.</summary>
        public Room CreateRoom(RoomSettings settings, bool removeWhenEmpty = false) { return AddRoom(settings, removeWhenEmpty, null); }

        /// <summary>Removes a room: its users leave it (USER_EXIT_ROOM), its group's subscribers get ROOM_REMOVE.</summary>
        public void RemoveRoom(Room room)
        {
            lock (sync)
            {
                if (!rooms.Remove(room)) return;
                foreach (User u in room.UserList.ToList()) LeaveRoom(u, room);
                foreach (Session s in sessions.Where(s => s.Groups.Contains(room.GroupId)).ToList()) Post(s, SFSEvent.ROOM_REMOVE, "room", room);
            }
        }

        /// <summary>Joins a user to a room without checks: ROOM_JOIN to the user, USER_ENTER_ROOM to the others.</summary>
        public void JoinRoom(User user, Room room, Room roomToLeave = null)
        {
            lock (sync)
            {
                if (roomToLeave != null && roomToLeave != room) LeaveRoom(user, roomToLeave);
                if (room.UserList.Contains(user)) return;
                room.UserList.Add(user);
                Post(Of(user), SFSEvent.ROOM_JOIN, "room", room);
                foreach (User other in room.UserList.Where(u => u != user).ToList()) Post(Of(other), SFSEvent.USER_ENTER_ROOM, "user", user, "room", room);
            }
        }

        /// <summary>USER_EXIT_ROOM to the room's users and to the one who leaves.</summary>
        public void LeaveRoom(User user, Room room)
        {
            lock (sync)
            {
                if (!room.UserList.Remove(user)) return;
                foreach (User u in room.UserList.Append(user).ToList()) Post(Of(u), SFSEvent.USER_EXIT_ROOM, "user", user, "room", room);
                if (room.removeWhenEmpty && room.UserList.Count == 0) RemoveRoom(room);
            }
        }

        /// <summary>Sets (null value: deletes) user variables; USER_VARIABLES_UPDATE to the user and to those who share a room.</summary>
        public void SetUserVariables(User user, params UserVariable[] variables)
        {
            lock (sync)
            {
                ArrayList changed = SetVariables(user.variables, variables, (n, v) => new SFSUserVariable(n, v));
                IEnumerable<User> to = rooms.Where(r => r.UserList.Contains(user)).SelectMany(r => r.UserList).Append(user).Distinct();
                foreach (User u in to.ToList()) Post(Of(u), SFSEvent.USER_VARIABLES_UPDATE, "user", user, "changedVars", changed);
            }
        }

        /// <summary>Sets (null value: deletes) room variables; ROOM_VARIABLES_UPDATE to the room's users.</summary>
        public void SetRoomVariables(Room room, params RoomVariable[] variables)
        {
            lock (sync)
            {
                ArrayList changed = SetVariables(room.variables, variables, (n, v) => new SFSRoomVariable(n, v));
                foreach (User u in room.UserList.ToList()) Post(Of(u), SFSEvent.ROOM_VARIABLES_UPDATE, "room", room, "changedVars", changed);
            }
        }

        /// <summary>Pushes an extension response (EXTENSION_RESPONSE with "cmd", "params" and "room") to one user.</summary>
        public void Send(string cmd, ISFSObject data, User to, Room room = null)
        {
            lock (sync) Post(Of(to), SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", data ?? new SFSObject(), "room", room);
        }

        /// <summary>Pushes an extension response to every user in the room.</summary>
        public void Send(string cmd, ISFSObject data, Room toRoom)
        {
            lock (sync) foreach (User u in toRoom.UserList.ToList()) Send(cmd, data, u, toRoom);
        }

        #endregion

        #region connections and requests (called by SmartFox)

        internal void Connect(SmartFox client)
        {
            lock (sync)
            {
                sessions.Add(new Session { Client = client });
                client.server = this;
                client.Post(new SFSEvent(SFSEvent.CONNECTION, new Hashtable { { "success", true } }));
            }
        }

        internal void Disconnect(SmartFox client, string reason)
        {
            lock (sync)
            {
                Session s = sessions.FirstOrDefault(x => x.Client == client);
                if (s == null) return;
                sessions.Remove(s);
                DropUser(s);
                client.server = null;
                client.Post(new SFSEvent(SFSEvent.CONNECTION_LOST, new Hashtable { { "reason", reason } }));
            }
        }

        internal void Handle(SmartFox client, IRequest request)
        {
            lock (sync)
            {
                Session s = sessions.FirstOrDefault(x => x.Client == client);
                if (s == null) return;
                if (request is LoginRequest login) { Login(s, login); return; }
                if (s.User == null) return;
                switch (request)
                {
                    case LogoutRequest _:
                        DropUser(s);
                        Post(s, SFSEvent.LOGOUT, "zoneName", client.CurrentZone);
                        break;
                    case ExtensionRequest x when x.extCmd == SignUpCommand || x.extCmd == RecoverCommand:
                        SignUp(s, x.extCmd, x.parameters ?? new SFSObject());
                        break;
                    case ExtensionRequest x:
                        Room xRoom = x.room == null ? null : GetRoomById(x.room.Id);
                        if ((x.room != null && xRoom == null) || !handlers.TryGetValue(x.extCmd, out ExtensionHandler handler)) break;
                        try { handler(s.User, (ISFSObject)SFSObject.Copy(x.parameters), xRoom); }
                        catch (Exception e) { Console.Error.WriteLine("GameServer: extension handler '" + x.extCmd + "' failed: " + e); }
                        break;
                    case JoinRoomRequest j:
                        Join(s, j);
                        break;
                    case LeaveRoomRequest l:
                        Room left = Resolve(s, l.room);
                        if (left != null) LeaveRoom(s.User, left);
                        break;
                    case CreateRoomRequest c:
                        if (string.IsNullOrEmpty(c.settings.Name) || GetRoomByName(c.settings.Name) != null)
                        {
                            Post(s, SFSEvent.ROOM_CREATION_ERROR, "errorMessage", "Room name is empty or already in use: " + c.settings.Name, "errorCode", (short)12);
                            break;
                        }
                        Room created = AddRoom(c.settings, true, s);
                        RoomCreated?.Invoke(created, s.User);
                        if (c.autoJoin) JoinRoom(s.User, created, c.roomToLeave == null ? null : GetRoomById(c.roomToLeave.Id));
                        break;
                    case SubscribeRoomGroupRequest g:
                        if (!s.Groups.Contains(g.groupId)) s.Groups.Add(g.groupId);
                        Post(s, SFSEvent.ROOM_GROUP_SUBSCRIBE, "groupId", g.groupId, "newRooms", rooms.Where(r => r.GroupId == g.groupId).ToList());
                        break;
                    case SetUserVariablesRequest uv:
                        SetUserVariables(s.User, uv.userVariables.ToArray());
                        break;
                    case SetRoomVariablesRequest rv:
                        Room varRoom = Resolve(s, rv.room);
                        if (varRoom != null) SetRoomVariables(varRoom, rv.roomVariables.ToArray());
                        break;
                    case PublicMessageRequest m:
                        Room msgRoom = Resolve(s, m.room);
                        if (msgRoom == null || !msgRoom.UserList.Contains(s.User)) break;
                        foreach (User u in msgRoom.UserList.ToList())
                            Post(Of(u), SFSEvent.PUBLIC_MESSAGE, "room", msgRoom, "sender", s.User, "message", m.message, "data", m.parameters ?? new SFSObject());
                        break;
                }
            }
        }

        #endregion

        #region generic work

        private void Login(Session s, LoginRequest r)
        {
            string name = r.userName.Trim(), error = null;
            short code = 0;
            bool guest = name.Length == 0;
            if (s.User != null) { error = "Already logged in"; code = 6; }
            else if (!guest && GetUserByName(name) != null) { error = "User already logged in: " + name; code = 6; }
            else if (!guest && accounts.TryGetValue(name, out string md5))
            {
                if (!string.Equals(r.password, md5, StringComparison.OrdinalIgnoreCase) && PasswordUtil.MD5Password(r.password) != md5) { error = "Wrong password"; code = 3; }
            }
            else if (!guest && LoginHandler == null) { error = "Unknown user: " + name; code = 2; }

            int id = nextUserId;
            if (guest) name = "Guest#" + id;
            SFSObject outData = new SFSObject();
            if (error == null && LoginHandler != null)
            {
                try { error = LoginHandler(name, r.password, (ISFSObject)SFSObject.Copy(r.parameters) ?? new SFSObject(), outData); }
                catch (Exception e) { error = "Login handler failed: " + e.Message; Console.Error.WriteLine("GameServer: login handler failed: " + e); }
                if (error != null) code = outData.ContainsKey("errorCode") ? (short)outData.GetInt("errorCode") : (short)2;
                // As a zone's login handler may, it can give the user another name.
                else if (outData.ContainsKey(NewLoginName))
                {
                    name = outData.GetUtfString(NewLoginName);
                    guest = false;
                    if (GetUserByName(name) != null) { error = "User already logged in: " + name; code = 6; }
                }
            }
            if (error != null)
            {
                Post(s, SFSEvent.LOGIN_ERROR, "errorMessage", error, "errorCode", code);
                return;
            }

            nextUserId++;
            s.User = new SFSUser(id, name) { isGuest = guest };
            s.Groups = DefaultGroups.ToList();
            SFSEvent evt = Event(SFSEvent.LOGIN, "user", s.User, "data", outData, "zone", r.zoneName ?? "");
            evt.Rooms = rooms.Where(x => s.Groups.Contains(x.GroupId)).Select(x => x.Copy(false)).ToList();
            evt.Groups = s.Groups.ToList();
            s.Client.Post(evt);
            UserLoggedIn?.Invoke(s.User);
        }

        /// <summary>
        /// The sign-up service: SignUpCommand makes an account from "username", "password" and
        /// "email"; RecoverCommand answers whether "username" has an account (no mail is sent
        /// here). Replies carry "success", and on failure "errorMessage" and the code "er".
        /// </summary>
        private void SignUp(Session s, string cmd, ISFSObject p)
        {
            string name = (p.GetUtfString("username") ?? "").Trim(), error = null;
            SFSObject reply = new SFSObject();
            if (cmd == RecoverCommand)
            {
                if (!accounts.ContainsKey(name)) { error = "Unknown user: " + name; reply.PutInt("er", 2); }
            }
            else if (name.Length == 0 || string.IsNullOrEmpty(p.GetUtfString("password"))) { error = "A username and a password are needed"; reply.PutInt("er", 1); }
            else if (!AddAccount(name, p.GetUtfString("password"))) { error = "The username is taken: " + name; reply.PutInt("er", 2); }
            reply.PutBool("success", error == null);
            if (error != null) reply.PutUtfString("errorMessage", error);
            Post(s, SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", reply);
        }

        // Logs the session's user out: it leaves its rooms, and the others see it go.
        private void DropUser(Session s)
        {
            User user = s.User;
            if (user == null) return;
            s.User = null;
            s.Groups.Clear();
            foreach (Room room in rooms.Where(x => x.UserList.Contains(user)).ToList()) LeaveRoom(user, room);
        }

        private void Join(Session s, JoinRoomRequest j)
        {
            Room room = j.id is Room asked ? GetRoomById(asked.Id) : j.id is int id ? GetRoomById(id) : GetRoomByName(Convert.ToString(j.id));
            string error = null;
            short code = 0;
            if (room == null) { error = "Room not found: " + j.id; code = 22; }
            else if (room.UserList.Contains(s.User)) { error = "Room already joined: " + room.Name; code = 19; }
            else if (room.UserList.Count >= room.MaxUsers) { error = "Room is full: " + room.Name; code = 20; }
            else if (!string.IsNullOrEmpty(room.password) && room.password != j.pass) { error = "Wrong room password: " + room.Name; code = 21; }
            if (error != null)
            {
                Post(s, SFSEvent.ROOM_JOIN_ERROR, "errorMessage", error, "errorCode", code);
                return;
            }
            Room leave = j.roomIdToLeave == null ? Resolve(s, null) : j.roomIdToLeave < 0 ? null : GetRoomById(j.roomIdToLeave.Value);
            JoinRoom(s.User, room, leave);
        }

        private Room AddRoom(RoomSettings settings, bool removeWhenEmpty, Session creator)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(settings.Name) || GetRoomByName(settings.Name) != null) return null;
                Room room = new SFSRoom(nextRoomId++, settings.Name, settings.GroupId ?? "default")
                {
                    IsGame = settings.IsGame, MaxUsers = settings.MaxUsers, password = settings.Password, removeWhenEmpty = removeWhenEmpty
                };
                room.IsPasswordProtected = !string.IsNullOrEmpty(settings.Password);
                if (settings.Extension != null) roomExtensions[room.Id] = settings.Extension;
                SetVariables(room.variables, settings.Variables ?? new List<RoomVariable>(), (n, v) => new SFSRoomVariable(n, v));
                rooms.Add(room);
                foreach (Session s in sessions.Where(x => x == creator || (x.User != null && x.Groups.Contains(room.GroupId))).ToList())
                    Post(s, SFSEvent.ROOM_ADD, "room", room);
                return room;
            }
        }

        private static ArrayList SetVariables<T>(Dictionary<string, T> store, IEnumerable<T> variables, Func<string, object, T> make) where T : Variable
        {
            ArrayList changed = new ArrayList();
            foreach (T v in variables)
            {
                if (v.Value == null) store.Remove(v.Name);
                else store[v.Name] = make(v.Name, SFSObject.Copy(v.Value));
                changed.Add(v.Name);
            }
            return changed;
        }

        // The server's room for a room of the client's view; null means the client's last joined room.
        private Room Resolve(Session s, Room clientRoom)
        {
            Room room = clientRoom ?? s.Client.LastJoinedRoom;
            return room == null ? null : GetRoomById(room.Id);
        }

        private Session Of(User user) { return user == null ? null : sessions.FirstOrDefault(s => s.User == user); }

        private void Post(Session s, string type, params object[] keysAndValues)
        {
            if (s != null) s.Client.Post(Event(type, keysAndValues));
        }

        // Builds an event whose users, rooms and data are copies, as they would arrive over the network.
        private static SFSEvent Event(string type, params object[] keysAndValues)
        {
            Hashtable args = new Hashtable();
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                object v = keysAndValues[i + 1];
                if (v is Room room) v = room.Copy(type == SFSEvent.ROOM_JOIN);
                else if (v is User user) v = user.Copy();
                else if (v is ArrayList list) v = new ArrayList(list);
                else if (v is List<Room> roomList) v = roomList.Select(x => x.Copy(false)).ToList();
                else v = SFSObject.Copy(v);
                args[keysAndValues[i]] = v;
            }
            return new SFSEvent(type, args);
        }

        #endregion
    }
}
