/*
 * Keeps one SmartFox client per connection type and turns its events into listener calls. Connect
 * wires each event type to Dispatch. Update pumps ProcessEvents on every open connection each
 * frame, and Dispatch calls the matching method on each registered listener whose
 * ConnectionToListen is that type. Listeners join and leave through AddEventListener and
 * RemoveEventListener. The first instance persists across scenes. Static file addresses for
 * bundles and images are built once from the application folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Bravavia.Serializable;

namespace Bravavia
{
    /// <summary>
    /// Owns the game-server connections and survives scene changes. Each frame it processes the
    /// queued events of every connection and hands each event to the registered listeners of that
    /// connection; destroyed listeners are skipped.
    /// </summary>
    public class SFSManager : MonoBehaviour
    {
        // Addresses of this machine: the copied data folder, as file:// addresses.
        public static string assetBundlesUrl = DataUrl("AssetBundles");
        public static string hackerImagesUrl = DataUrl("Images/hackers");
        public static string factionImagesUrl = DataUrl("Images/factions");
        public static string serverImagesUrl = DataUrl("Images/servers");

        public static SFSManager Instance { get; private set; }

        /// <summary>
        /// There is at most one client per type: Connect replaces the entry and Disconnect removes
        /// it.
        /// </summary>
        private readonly Dictionary<SFSConnectionType, SmartFox> connections = new Dictionary<SFSConnectionType, SmartFox>();
        /// <summary>
        /// One list is shared by all connections; Dispatch filters it by each listener's
        /// ConnectionToListen.
        /// </summary>
        private readonly List<SFSEventListener> listeners = new List<SFSEventListener>();

        public SmartFox MainConnection
        {
            get { return GetConnection(SFSConnectionType.Main); }
        }

        static string DataUrl(string folder)
        {
            // The trailing slash makes names appended later land inside the folder, as
            // NotificationManager does with a server image name. AbsoluteUri escapes characters
            // such as spaces.
            return new Uri(Path.Combine(AppContext.BaseDirectory, "data", folder) + "/").AbsoluteUri;
        }

        void Awake()
        {
            // A second manager, from loading the Splash scene again, gives way to the first.
            if (Instance != null && Instance != this)
            {
                // The duplicate's whole object is destroyed, and Instance stays on the first.
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            // Copied first because handlers run inside ProcessEvents and may Connect or
            // Disconnect, which changes the dictionary during the loop.
            foreach (var connection in connections.Values.ToList())
            {
                connection.ProcessEvents();
            }
        }

        public SmartFox GetConnection(SFSConnectionType type)
        {
            SmartFox connection;
            // Null when that type has no open connection.
            connections.TryGetValue(type, out connection);
            return connection;
        }

        /// <summary>
        /// Opens a connection to the game server named in settings.json; the result arrives as
        /// OnConnection on the listeners.
        /// </summary>
        public SmartFox Connect(SFSConnectionType type = SFSConnectionType.Main)
        {
            // Any old client of this type is shut down first, with its handlers removed, so its
            // late events reach no listener.
            Disconnect(type);
            SmartFox connection = new SmartFox();
            // Each handler captures the type, so the event goes only to listeners of this
            // connection type.
            connection.AddEventListener(SFSEvent.CONNECTION, e => Dispatch(type, l => l.OnConnection(e)));
            connection.AddEventListener(SFSEvent.CONNECTION_RETRY, e => Dispatch(type, l => l.OnConnectionRetry(e)));
            connection.AddEventListener(SFSEvent.CONNECTION_RESUME, e => Dispatch(type, l => l.OnConnectionResume(e)));
            connection.AddEventListener(SFSEvent.CONNECTION_LOST, e => Dispatch(type, l => l.OnConnectionLost(e)));
            connection.AddEventListener(SFSEvent.LOGIN, e => Dispatch(type, l => l.OnLogin(e)));
            connection.AddEventListener(SFSEvent.LOGIN_ERROR, e => Dispatch(type, l => l.OnLoginError(e)));
            connection.AddEventListener(SFSEvent.LOGOUT, e => Dispatch(type, l => l.OnLogout(e)));
            connection.AddEventListener(SFSEvent.ROOM_JOIN, e => Dispatch(type, l => l.OnRoomJoin(e)));
            connection.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, e => Dispatch(type, l => l.OnRoomJoinError(e)));
            connection.AddEventListener(SFSEvent.ROOM_ADD, e => Dispatch(type, l => l.OnRoomAdded(e)));
            connection.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, e => Dispatch(type, l => l.OnRoomCreationError(e)));
            connection.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => Dispatch(type, l => l.OnExtensionResponse(e)));
            connection.AddEventListener(SFSEvent.USER_EXIT_ROOM, e => Dispatch(type, l => l.OnUserLeaveRoom(e)));
            connection.AddEventListener(SFSEvent.USER_ENTER_ROOM, e => Dispatch(type, l => l.OnUserEnterRoom(e)));
            connection.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, e => Dispatch(type, l => l.OnUserVariablesUpdate(e)));
            connection.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, e => Dispatch(type, l => l.OnRoomVariablesUpdate(e)));
            connection.AddEventListener(SFSEvent.UDP_INIT, e => Dispatch(type, l => l.OnUdpInit(e)));
            connection.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e => Dispatch(type, l => l.OnPublicMessage(e)));
            connection.AddEventListener(SFSEvent.PING_PONG, e => Dispatch(type, l => l.OnPingPong(e)));
            connections[type] = connection;
            Serializable.Settings settings = JsonAssets.Settings;
            // The outcome arrives as a CONNECTION event, which Update's ProcessEvents dispatches
            // later.
            connection.Connect(settings.host, settings.port);
            return connection;
        }

        public void Disconnect(SFSConnectionType type = SFSConnectionType.Main)
        {
            SmartFox connection = GetConnection(type);
            if (connection == null) return;
            connections.Remove(type);
            // Handlers are removed before Disconnect, so a deliberate close raises no
            // CONNECTION_LOST to the listeners.
            connection.RemoveAllEventListeners();
            connection.Disconnect();
        }

        private void Dispatch(SFSConnectionType type, Action<SFSEventListener> call)
        {
            // A snapshot, because a handler can add or remove listeners during this loop.
            foreach (SFSEventListener listener in listeners.ToList())
            {
                // The null check uses Unity's comparison, which skips destroyed listeners.
                // Contains skips any listener removed earlier in the same dispatch.
                if (listener != null && listeners.Contains(listener) && listener.ConnectionToListen == type)
                {
                    call(listener);
                }
            }
        }

        public void AddEventListener(SFSEventListener listener)
        {
            // Adding the same listener twice has no effect, so it gets each event once.
            if (!listeners.Contains(listener)) listeners.Add(listener);
        }

        public void RemoveEventListener(SFSEventListener listener)
        {
            listeners.Remove(listener);
        }
    }
}
