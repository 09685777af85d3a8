/*
 * Base Unity component for objects that react to SmartFoxServer events on one connection, chosen
 * by ConnectionToListen from the SFSManager singleton. Subclasses override only the virtual
 * handlers they need, and every handler not overridden does nothing. AddListeners and
 * RemoveListeners register and unregister this object with the SFSManager singleton.
 * SendExtensionRequest uses the same selected connection, so the listener and its outgoing
 * requests always refer to the same server link.
 */
using UnityEngine;

using Bravavia;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Bravavia
{
    public class SFSEventListener : MonoBehaviour
    {
        /// <summary>
        /// Selects which SFSManager connection Connection and SendExtensionRequest resolve to; the
        /// setter is internal, so only code in this assembly can retarget a listener.
        /// </summary>
        private SFSConnectionType connectionToListen;

        public SFSConnectionType ConnectionToListen
        {
            get { return connectionToListen; }
            internal set { connectionToListen = value; }
        }

        public SmartFox Connection
        {
            // Looked up on every read rather than cached, and yields null when no manager instance
            // exists.
            get { return SFSManager.Instance ? SFSManager.Instance.GetConnection(this.connectionToListen) : null; }
        }


        /// <summary>
        /// Allows extension management regardless of the connection
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="data"></param>
        /// <param name="roomName"></param>
        public virtual void SendExtensionRequest(string cmd, ISFSObject data, string roomName = null)
        {
            SmartFox connection = SFSManager.Instance.GetConnection(this.connectionToListen);
            // A missing or disconnected connection drops the request silently, and the caller gets
            // no indication that nothing was sent.
            if (connection == null || !connection.IsConnected) return;

            // With no roomName the request carries a null room, which SmartFox treats as a
            // zone-level extension call; otherwise the room is looked up by name on this
            // connection.
            Room room = roomName != null ? connection.GetRoomByName(roomName) : null;
            ExtensionRequest request = new ExtensionRequest(cmd, data, room);
            connection.Send(request);
        }

        #region SFS events

        /// <summary>
        /// Every handler below is an empty hook; overriding one is the only way to react to that
        /// event.
        /// </summary>
        public virtual void OnConnection(BaseEvent evt) { }

        public virtual void OnConnectionRetry(BaseEvent evt) { }

        public virtual void OnConnectionResume(BaseEvent evt) { }

        public virtual void OnConnectionLost(BaseEvent evt) { }

        public virtual void OnLogin(BaseEvent evt) { }

        public virtual void OnLoginError(BaseEvent evt) { }

        public virtual void OnLogout(BaseEvent evt) { }

        public virtual void OnRoomJoin(BaseEvent evt) { }

        public virtual void OnRoomJoinError(BaseEvent evt) { }

        public virtual void OnRoomAdded(BaseEvent evt) { }

        public virtual void OnRoomCreationError(BaseEvent evt) { }

        public virtual void OnExtensionResponse(BaseEvent evt) { }

        public virtual void OnUserLeaveRoom(BaseEvent evt) { }

        public virtual void OnUserEnterRoom(BaseEvent evt) { }

        public virtual void OnUserVariablesUpdate(BaseEvent evt) { }

        public virtual void OnRoomVariablesUpdate(BaseEvent evt) { }

        public virtual void OnUdpInit(BaseEvent evt) { }

        public virtual void OnPublicMessage(BaseEvent evt) { }

        #endregion

        /// <summary>
        /// Same empty-hook pattern as the handlers above, although it sits outside their region.
        /// </summary>
        public virtual void OnPingPong(BaseEvent evt) { }

        #region management
        /// <summary>
        /// Does nothing when no manager instance exists, so calling it too early leaves this
        /// listener unregistered.
        /// </summary>
        public void AddListeners()
        {
            if (SFSManager.Instance != null) SFSManager.Instance.AddEventListener(this);
        }

        /// <summary>
        /// Counterpart of AddListeners, and likewise a no-op without a manager instance.
        /// </summary>
        public void RemoveListeners()
        {
            if (SFSManager.Instance != null) SFSManager.Instance.RemoveEventListener(this);
        }
        #endregion
    }

}
