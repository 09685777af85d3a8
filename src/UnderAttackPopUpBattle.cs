/*
 * A pop-up for a server notification. It gives both buttons a sliced Button01 sprite.
 * notificationType 1 gets the defend texts and DefenseIcon; any other type gets the formatted
 * remote_attack_notif text and AttackIcon. SmartFox listeners live between OnEnable and OnDisable.
 * Defend leaves lobby rooms and sends "conquest" with server_Id. A "conquest" reply calls Ignore,
 * which marks notificationId read through NotificationManager and destroys the object. Joining any
 * non-game room opens ConquestMatchLobby with a label built from data.
 */
using System;
using System.Collections;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;


using Bravavia;
using UnityEngine.SceneManagement;
public class UnderAttackPopUpBattle : SFSEventListener
{
    [SerializeField] private Image BoxContainer;
    [SerializeField] private GameObject DefendBtn;
    [SerializeField] private GameObject IgnoreBtn;
    [SerializeField] public Text TitleText;
    [SerializeField] private Text BodyText;
    [SerializeField] private Text DefendText;
    [SerializeField] private Text IgnoreText;
    [SerializeField] private SpriteState state;
    GameObject _ScriptPrincipal;
    public string attackerName;
    public ISFSObject data;
    public int server_Id;
    public int notificationId;
    public int notificationType;

    private void Start()
    {
        DefendBtn.GetComponent<Image>().sprite = Bravavia.Utils.AssetBundles.Button01;
        DefendBtn.GetComponent<Image>().type = Image.Type.Sliced;
        IgnoreBtn.GetComponent<Image>().sprite = Bravavia.Utils.AssetBundles.Button01;
        IgnoreBtn.GetComponent<Image>().type = Image.Type.Sliced;

        if (notificationType == 1)
        {
            DefendText.text = MLManager.GetString("Defend");
            IgnoreText.text = MLManager.GetString("reject");
            BodyText.text = MLManager.GetString("Attack");
            // overrideSprite changes what the Image draws while leaving its assigned sprite in
            // place.
            BoxContainer.overrideSprite = Resources.Load<Sprite>("DefenseIcon");
        }
        else
        {
            string remoteattackText = MLManager.GetString("remote_attack_notif");
            BodyText.text = string.Format(remoteattackText, attackerName.ToUpper());
            DefendText.text = MLManager.GetString("attack_title");
            IgnoreText.text = MLManager.GetString("Ignore");
            BoxContainer.overrideSprite = Resources.Load<Sprite>("AttackIcon");
        }

    }

    public void OnEnable()
    {
        AddListeners();
    }

    public void OnDisable()
    {
        RemoveListeners();
    }

    public void Defend()
    {
        // Every joined room in the "lobby" or "conquestLobby" group is left before the conquest
        // request is sent.
        var domeRooms = Connection.JoinedRooms.Where(r => r.GroupId == "lobby" || r.GroupId == "conquestLobby"
        || r.GroupId == "conquestLobby").ToList();

        if (domeRooms.Count > 0)
        {
            foreach (var domeRoom in domeRooms)
            {
                Connection.Send(new LeaveRoomRequest(domeRoom));
            }
        }


        ISFSObject param = new SFSObject();
        param.PutInt("server_id", this.server_Id);

        SendExtensionRequest("conquest", param, "Menu");

    }

    public override void OnRoomJoin(BaseEvent evt)
    {
        var room = (Sfs2X.Entities.Room)evt.Params["room"];
        Debug.Log(room + "ESTE ES EL ROOM");
        // This handler reacts to any room whose IsGame is false, not just one group, and passes
        // only serverName to the lobby screen.
        if (!room.IsGame)
        {
            Debug.Log("ENTRE !IS GAME");
            Hashtable sSelected = new Hashtable();
            Debug.Log("");
            Debug.Log("serverName " + data.GetUtfString("sn") + "(" + MLManager.GetString("Level") + ": " + data.GetInt("sbl") + "-" + data.GetInt("stl") + ") " + data.GetInt("mp") + "vs" + data.GetInt("mp"));
            // No space comes before "(" here, so with sn "Alpha", sbl 5, stl 10, mp 3 and a Level
            // string "Lv" the label is "Alpha(Lv: 5-10) 3vs3 ".
            sSelected.Add("serverName", data.GetUtfString("sn") + "(" + MLManager.GetString("Level") + ": "
                + data.GetInt("sbl") + "-" + data.GetInt("stl") + ") " + data.GetInt("mp") + "vs" + data.GetInt("mp"));

            ScreenManager.Instance.GoToScreen(ScreenId.ConquestMatchLobby, sSelected, true);
        }
    }


    //Aqui podemos recibir la respuesta de la extension
    public override void OnExtensionResponse(BaseEvent evt)
    {

        string cmd = (string)evt.Params["cmd"];
        ISFSObject param = (SFSObject)evt.Params["params"];
        if (cmd.Equals("conquest"))
        {

            // Ignore also marks the notification read, so a conquest reply clears it as well as
            // closing the pop-up.
            Ignore();
        }

    }

    public void Ignore()
    {
        NotificationManager.Instance.MarkAsRead(notificationId);
        Destroy(this.gameObject);
    }

}
