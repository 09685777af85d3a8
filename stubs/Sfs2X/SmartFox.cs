// Stand-in for the SmartFoxServer 2X client API: the SmartFox client. Connect finds the in-process GameServer
// (stubs/Sfs2X/Server) started on that host and port; Send hands the request to it at once. The events that come
// back wait in a queue and reach the listeners only inside ProcessEvents, on the caller's thread, each one after
// the client's own view (MySelf, joined rooms, rooms of subscribed groups, user lists, variables) has taken it in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Managers;
using Sfs2X.Requests;
using Sfs2X.Server;

namespace Sfs2X
{
    public class SmartFox
    {
        private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly Queue<SFSEvent> queue = new Queue<SFSEvent>();
        private readonly List<Room> joined = new List<Room>();
        private string host;
        private int myId = -1;
        private bool lagMonitor;
        internal GameServer server;

        public SmartFox()
        {
            this.RoomManager = new SFSRoomManager();
            this.UserManager = new SFSUserManager();
        }

        public bool IsConnected { get { return server != null; } }
        public User MySelf { get; private set; }
        public Room LastJoinedRoom { get; private set; }
        public List<Room> JoinedRooms { get { return new List<Room>(joined); } }
        public SFSRoomManager RoomManager { get; private set; }
        public SFSUserManager UserManager { get; private set; }
        public string CurrentZone { get; private set; }
        public string HttpUploadURI { get { return "http://" + host + ":8080/BlueBox/SFS2XFileUpload?sessHashId=" + myId; } }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (!listeners.TryGetValue(eventType, out List<EventListenerDelegate> list)) listeners[eventType] = list = new List<EventListenerDelegate>();
            list.Add(listener);
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            if (listeners.TryGetValue(eventType, out List<EventListenerDelegate> list)) list.Remove(listener);
        }

        public void RemoveAllEventListeners() { listeners.Clear(); }

        public void Connect(string host, int port)
        {
            if (IsConnected) return;
            this.host = host;
            GameServer found = GameServer.Find(host, port);
            if (found != null) found.Connect(this);
            else Post(new SFSEvent(SFSEvent.CONNECTION, new Hashtable { { "success", false }, { "errorMessage", "Connection failed: no server on " + host + ":" + port } }));
        }

        /// <summary>Closes the connection; CONNECTION_LOST with reason "manual" follows.</summary>
        public void Disconnect() { if (IsConnected) server.Disconnect(this, "manual"); }

        /// <summary>Requests sent while disconnected are dropped.</summary>
        public void Send(IRequest request) { if (IsConnected) server.Handle(this, request); }

        /// <summary>Only remembered: no PING_PONG events are raised.</summary>
        public void EnableLagMonitor(bool enabled, int interval = 4, int queueSize = 10) { lagMonitor = enabled; }

        public Room GetRoomByName(string name) { return RoomManager.GetRoomByName(name); }
        public Room GetRoomById(int id) { return RoomManager.GetRoomById(id); }

        internal void Post(SFSEvent evt) { lock (queue) queue.Enqueue(evt); }

        /// <summary>Delivers the events queued so far; events raised meanwhile wait for the next call. A listener's
        /// exception is written to the error output and the delivery goes on.</summary>
        public void ProcessEvents()
        {
            SFSEvent[] events;
            lock (queue) { events = queue.ToArray(); queue.Clear(); }
            foreach (SFSEvent evt in events)
            {
                Apply(evt);
                if (!listeners.TryGetValue(evt.Type, out List<EventListenerDelegate> list)) continue;
                foreach (EventListenerDelegate listener in list.ToArray())
                {
                    try { listener(evt); }
                    catch (Exception e) { Console.Error.WriteLine("SmartFox: a listener of " + evt.Type + " failed: " + e); }
                }
            }
        }

        // Takes an event into the client's view, swapping the server's copies of users and rooms for the view's own.
        private void Apply(SFSEvent evt)
        {
            IDictionary p = evt.Params;
            bool keepRoom = evt.Type == SFSEvent.ROOM_ADD || evt.Type == SFSEvent.ROOM_JOIN;
            if (evt.Type == SFSEvent.LOGIN) myId = ((User)p["user"]).Id;
            if (p["user"] is User user) p["user"] = View(user);
            if (p["sender"] is User sender) p["sender"] = View(sender);
            Room room = p["room"] is Room r ? View(r, keepRoom) : null;
            if (room != null) p["room"] = room;
            switch (evt.Type)
            {
                case SFSEvent.LOGIN:
                    MySelf = (User)p["user"];
                    CurrentZone = (string)p["zone"];
                    RoomManager.groups.AddRange(evt.Groups);
                    foreach (Room listed in evt.Rooms) View(listed, true);
                    break;
                case SFSEvent.LOGOUT:
                case SFSEvent.CONNECTION_LOST:
                    MySelf = null; LastJoinedRoom = null; CurrentZone = null; myId = -1;
                    joined.Clear(); RoomManager.rooms.Clear(); RoomManager.groups.Clear(); UserManager.users.Clear();
                    break;
                case SFSEvent.ROOM_GROUP_SUBSCRIBE:
                    if (!RoomManager.groups.Contains((string)p["groupId"])) RoomManager.groups.Add((string)p["groupId"]);
                    p["newRooms"] = ((List<Room>)p["newRooms"]).Select(x => View(x, true)).ToList();
                    break;
                case SFSEvent.ROOM_REMOVE:
                    Unjoin(room);
                    RoomManager.rooms.Remove(room.Id);
                    break;
                case SFSEvent.ROOM_JOIN:
                    room.IsJoined = true;
                    joined.Remove(room);
                    joined.Add(room);
                    LastJoinedRoom = room;
                    break;
                case SFSEvent.USER_ENTER_ROOM:
                    if (!room.UserList.Contains((User)p["user"])) room.UserList.Add((User)p["user"]);
                    break;
                case SFSEvent.USER_EXIT_ROOM:
                    room.UserList.Remove((User)p["user"]);
                    if (((User)p["user"]).IsItMe)
                    {
                        Unjoin(room);
                        if (!RoomManager.groups.Contains(room.GroupId)) RoomManager.rooms.Remove(room.Id);
                    }
                    break;
            }
        }

        private void Unjoin(Room room)
        {
            room.IsJoined = false;
            joined.Remove(room);
            if (LastJoinedRoom == room) LastJoinedRoom = joined.LastOrDefault();
        }

        private User View(User copy)
        {
            User user = UserManager.GetUserById(copy.Id);
            if (user == null) UserManager.users[copy.Id] = user = copy;
            user.Name = copy.Name;
            user.isGuest = copy.isGuest;
            user.variables = copy.variables;
            user.IsItMe = user.Id == myId;
            return user;
        }

        // A room the view does not hold is added only when keep is true; otherwise the copy itself is answered.
        private Room View(Room copy, bool keep)
        {
            Room room = RoomManager.GetRoomById(copy.Id);
            List<User> users = copy.UserList;
            if (room == null)
            {
                room = copy;
                room.UserList = new List<User>();
                if (keep) RoomManager.rooms[room.Id] = room;
            }
            room.variables = copy.variables;
            if (users != null)
            {
                room.UserList.Clear();
                room.UserList.AddRange(users.Select(View));
            }
            return room;
        }
    }
}
