using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// Shows the attack notifications the game server sends as "notification" {id, type, attacker,
    /// server}: the menu's under-attack pop-up while the menu is open, the battle one elsewhere. It
    /// lives with the connection, so a notification reaches any scene.
    /// </summary>
    public class NotificationManager : SFSEventListener
    {
        public static NotificationManager Instance { get; private set; }

        [SerializeField] private GameObject underAttackMenuPopUp;
        [SerializeField] private GameObject underAttackPopUpBattle;

        void Awake()
        {
            if (Instance != null && Instance != this) return;
            Instance = this;
            AddListeners();
        }

        public override void OnExtensionResponse(BaseEvent evt)
        {
            if ((string)evt.Params["cmd"] != "notification") return;
            ISFSObject notification = (SFSObject)evt.Params["params"];
            ISFSObject server = notification.GetSFSObject("server");
            GameObject canvas = GameObject.Find("CanvasOverlay");
            if (ScreenManager.Instance != null)
            {
                GameObject go = Instantiate(underAttackMenuPopUp);
                go.transform.SetParent(canvas != null ? canvas.transform : null, false);
                UnderAttackMenuPopUp popUp = go.GetComponent<UnderAttackMenuPopUp>();
                popUp.data = server;
                popUp.server_Id = server.GetInt("sid");
                popUp.notificationId = notification.GetInt("id");
                popUp.notificationType = notification.GetInt("type");
                popUp.attackerName = notification.GetUtfString("attacker");
                popUp.ServerName.text = server.GetUtfString("sn").ToUpper();
                StartCoroutine(Utils.DownloadImage(SFSManager.serverImagesUrl + server.GetUtfString("si"), popUp.ServerPhoto, popUp.ServerPhoto.sprite));
            }
            else
            {
                GameObject go = Instantiate(underAttackPopUpBattle);
                go.transform.SetParent(canvas != null ? canvas.transform : null, false);
                UnderAttackPopUpBattle popUp = go.GetComponent<UnderAttackPopUpBattle>();
                popUp.data = server;
                popUp.server_Id = server.GetInt("sid");
                popUp.notificationId = notification.GetInt("id");
                popUp.notificationType = notification.GetInt("type");
                popUp.attackerName = notification.GetUtfString("attacker");
                popUp.TitleText.text = server.GetUtfString("sn").ToUpper();
            }
        }

        /// <summary>
        /// Tells the server the player has seen the notification, so it is not sent again.
        /// </summary>
        public void MarkAsRead(int notificationId)
        {
            ISFSObject data = new SFSObject();
            data.PutInt("id", notificationId);
            SendExtensionRequest("notification_read", data);
        }
    }
}
