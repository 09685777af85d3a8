/*
 * A menu pop-up for a server notification. notificationType 1 gets the defend texts and
 * DefenseIcon; any other type gets the formatted remote_attack_notif text with the upper-cased
 * name field and AttackIcon. SmartFox listeners are added in OnEnable and removed in OnDisable.
 * Defend leaves the lobby rooms the client has joined and sends a "conquest" extension request
 * carrying server_Id. Any "conquest" response destroys the pop-up. Joining a "conquestLobby" room
 * opens ConquestMatchLobby with details built from data.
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

public class UnderAttackMenuPopUp : SFSEventListener
{
    [SerializeField] private Image BackImage;
    [SerializeField] private Image ContainerImage;
    [SerializeField] private Image mask;
    [SerializeField] public Image ServerPhoto; //el fondo en si es el planeta
    [SerializeField] private GameObject BtnDefend;
    [SerializeField] private GameObject BtnIgnore;
    [SerializeField] private SpriteState state;
    [SerializeField] private Text DefendTxt;
    [SerializeField] private Text IgnoreTxt;
    [SerializeField] public Text ServerName;
    [SerializeField] private Text BodyTxt;
    public ISFSObject data;
    public int server_Id;
    public int notificationId;
    public int notificationType;
    public string attackerName;
    GameObject _ScriptPrincipal;

    private void Start()
    {
        BackImage.sprite = Bravavia.Utils.AssetBundles.Panel01;
        BackImage.type = Image.Type.Sliced;

        ContainerImage.sprite = Bravavia.Utils.AssetBundles.Panel03;

        BtnDefend.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
        BtnIgnore.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");

        // Start reads these public fields, so whoever creates the pop-up must set notificationType
        // and the name before Start runs.
        if (notificationType == 1)
        {
            BodyTxt.text = MLManager.GetString("Attack");
            DefendTxt.text = MLManager.GetString("Defend");
            IgnoreTxt.text = MLManager.GetString("Ignore");
            mask.sprite = Resources.Load<Sprite>("DefenseIcon");
        }
        else
        {
            string remoteattackText = MLManager.GetString("remote_attack_notif");
            BodyTxt.text = string.Format(remoteattackText, attackerName.ToUpper());
            DefendTxt.text = MLManager.GetString("attack_title");
            IgnoreTxt.text = MLManager.GetString("Ignore");
            mask.sprite = Resources.Load<Sprite>("AttackIcon");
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
        // Every joined room in the "lobby" or "conquestLobby" group gets a LeaveRoomRequest before
        // the conquest request goes out.
        var domeRooms = Connection.JoinedRooms.Where(r => r.GroupId == "lobby" || r.GroupId == "conquestLobby" 
        || r.GroupId == "conquestLobby").ToList();

        if (domeRooms.Count > 0)
        {
            foreach (var domeRoom in domeRooms)
            {
                Debug.Log($"Room name {domeRoom.Name}");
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
        if (room.GroupId == "conquestLobby")
        {
            Hashtable sSelected = new Hashtable();

            // With sn "Alpha", sbl 5, stl 10, mp 3 and a localized Level string "Lv", the label
            // becomes "Alpha (Lv: 5-10) 3vs3 ". The mp value fills both sides and is also stored
            // as maxPlayers, and stl is stored as level.
            sSelected.Add("serverName", data.GetUtfString("sn") + " (" + MLManager.GetString("Level") 
                + ": " + data.GetInt("sbl") + "-" + data.GetInt("stl") + ") "
                + data.GetInt("mp") + "vs" + data.GetInt("mp"));
            sSelected.Add("maxPlayers", data.GetInt("mp"));
            sSelected.Add("level", data.GetInt("stl"));

            ScreenManager.Instance.GoToScreen(ScreenId.ConquestMatchLobby, sSelected, true);
        }
    }


    //Aqui podemos recibir la respuesta de la extension
    public override void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject param = (SFSObject)evt.Params["params"];

        // Any "conquest" reply closes the pop-up whatever its params; destroying the object also
        // runs OnDisable, which removes the listeners.
        if (cmd.Equals("conquest"))
        {
            Ignore();
        }
        
    }

    public void Ignore()
    {
        Destroy(this.gameObject);
    }
}
