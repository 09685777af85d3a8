/*
 * Runs the faction screen. When it opens, it either asks the server to create a faction for a user
 * with none, or fetches the user's existing faction. The replies then fill the labels, the XP bar
 * and the member list. Requests go out as SmartFoxServer extension requests to the "Menu" room.
 * Replies arrive in OnExtensionResponse, which dispatches on the command and the "ac" action and
 * often chains a further request, such as fetching members after the faction data. The lider
 * field, set from those replies, decides which leader-only controls appear and which actions go
 * ahead. Member rows are created under the players list and picked through PosicionActual, and
 * kickTrans, set when the kick or transfer popup opens, tells KickTransferUserRequest which
 * command to send.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Net;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Util;





namespace Bravavia
{
    /// <summary>
    /// Screen subclass whose CustomInitialize and CustomFinalize hooks start and tear down the
    /// faction view; the private SerializeField references below are assigned in the Inspector.
    /// </summary>
    public class MyFaction : Screen
    {
        #region Inspector propiertes
        //FONDOS
        [Header("Images"), SerializeField]
        private Image ContainerFactionData;

        [SerializeField] private Image ContainerNameFaction;
        [SerializeField] private Image ContainerFactionImage;
        [SerializeField] private Image MaskMemberFaction;
        [SerializeField] private Image smithButton;
        /// <summary>
        /// XPContainer and XPCurrent form the experience bar, and XPCurrent's fillAmount is set to
        /// the share of the current level's XP span already earned. DeleteTextContainer is shown or
        /// hidden together with the erase button according to leadership.
        /// </summary>
        [SerializeField] private Image ImageVC, ImagePC, ImageFaction, DeleteTextContainer, XPContainer, XPCurrent;

        //-------------------------------------------

        //MINI-CANVAS-PREFABS
        [Header("MiniCanvas y Prefabs"), SerializeField] private GameObject PlayersPanel;
        /// <summary>
        /// Prefabs cloned on demand and parented under the object named CanvasOverlay; the clones
        /// are kept in AprovalsReject, LiderOptions, BannearTransfer and Donate so that the ToClose
        /// methods can destroy them.
        /// </summary>
        [SerializeField] private GameObject PopUpAprovalsInvites;
        [SerializeField] private GameObject PopUpDonate;
        [SerializeField] private GameObject PopUpOptionsLider, PopUpBannearTransfer;
        /// <summary>
        /// Template for one member row; RefreshMiniCanvasNewFaction clones it once per member and
        /// expects a Btn_Member_NewFaction component on it.
        /// </summary>
        [SerializeField] private GameObject PlayerItemPrefab;

        //-------------------------------------------

        //BOTONES
        [Header("Botones"), SerializeField] private GameObject BtnInvites, BtnServers, BtnLeave;
        /// <summary>
        /// upgradeButton and BtnErase are shown only when the current user is the leader, as set by
        /// the getUserFaction and createFaction handlers, and they are hidden again after a
        /// successful transfer.
        /// </summary>
        [SerializeField] private GameObject BtnDonate, BtnErase, upgradeButton;

        //---------------------

        //TEXTOS
        [Header("Textos"), SerializeField] private Text TextBtnServers;
        [SerializeField] private Text TextBtnLeave, TextBtnDonate, TextBtnErase, TextBtnInvites;
        [SerializeField] private Text NameFaction, LevelFaction, TextVC, TextPC;
        [SerializeField] private Text PlaceHolderFactionName, EnterFactionName;
        /// <summary>
        /// Shows the localized members word followed by current/max, built by setMemberCount and
        /// redrawn after getUserFaction and faction_members replies.
        /// </summary>
        [SerializeField] private Text factionMembersMM;
        /// <summary>
        /// Text typed here is copied into EnterFactionName just before an updateFaction request,
        /// and the rename handler later reads the name back from EnterFactionName.
        /// </summary>
        [SerializeField] private InputField FactionsInputField;
        [SerializeField] private Text expText;
        [SerializeField] private Image VCContainer, PCContainer, TPContainer;





        [Space(5)]
        [Header("Tournament")]
        [SerializeField] private Text tournamentPoints;

        #endregion

        //variables
        private string urlphoto = SFSManager.factionImagesUrl;
        private UserManager user;
        /// <summary>
        /// Leader nickname as received from the server, compared with user.Nickname to gate
        /// leader-only actions and to mark the leader's row. PopUpLiderOptionsClick and
        /// RefreshMiniCanvasNewFaction call lider.Equals, so they rely on a faction reply having
        /// set it first.
        /// </summary>
        private string lider;
        private Texture2D texture;

        private float HeightContainer, HeightContainer2;
        /// <summary>
        /// Child is reset to 0 whenever members are requested or the screen closes, and it is
        /// decremented after a successful kick.
        /// </summary>
        private int Child, ChildUserInvite;
        private bool BandPopUpInvites;
        private int ChildAprovals;

        private float HeightContainer3;

        /// <summary>
        /// PosicionActual is the index of the selected member row, set by
        /// desactivarButtonNewFaction; the leader-options, kick and transfer code read the row at
        /// that index in the current child order.
        /// </summary>
        private int PosicionClick, PosicionActual;

        private GameObject AprovalsReject, LiderOptions, BannearTransfer, Donate;
        /// <summary>
        /// maxUser comes from "fmm" in the faction data and in upgrade replies, and currentUser is
        /// the size of the last member list; factionLevel mirrors UserManager's level and prices
        /// the upgrade.
        /// </summary>
        private int maxUser, factionLevel, currentUser;
        /// <summary>
        /// Holds the "fuc" value from the faction data, which is formatted through
        /// Utils.Time.Format into the message for upgrade error 233.
        /// </summary>
        private int currentTimeToUpg;
        /// <summary>
        /// True after btn_bannMemberClick and false after btn_TransferFactionClick, so the last
        /// popup opened decides whether KickTransferUserRequest builds a kick or a transfer.
        /// </summary>
        private bool kickTrans;
        /// <summary>
        /// Kept when a transfer is sent and copied into lider only once the faction_transfer reply
        /// reports success.
        /// </summary>
        private string newLider;

        /// <summary>
        /// The VerticalLayoutGroup object inside PlayersPanel, found in Start; every member-row
        /// lookup and every new row goes through its children.
        /// </summary>
        private GameObject PlayersUIList;
        private void Awake()
        {
            // Caches the UserManager singleton before Start or the screen hooks read from it.
            user = UserManager.Instance;
        }

        /// <summary>
        /// Gives buttons and panels their sprites from Utils.AssetBundles and sets their localized
        /// labels; the Sliced type stretches the centre of each sprite while keeping its borders.
        /// </summary>
        void Start()
        {
            BtnInvites.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            BtnInvites.GetComponent<Image>().type = Image.Type.Sliced;

            BtnServers.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            BtnServers.GetComponent<Image>().type = Image.Type.Sliced;

            BtnLeave.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            BtnLeave.GetComponent<Image>().type = Image.Type.Sliced;

            BtnDonate.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            BtnDonate.GetComponent<Image>().type = Image.Type.Sliced;

            BtnErase.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;

            // GetComponentsInChildren returns the button's own Image first, and the true flag also
            // includes inactive children, so index 1, when present, is the first child Image and
            // receives the delete icon.
            Image[] er = BtnErase.GetComponentsInChildren<Image>(true);
            Debug.Log("Hello........... gods          " + er.Length);

            if (er.Length > 1)
            {
                er[1].sprite = Utils.AssetBundles.DeleteIcon;
            }

            TextBtnInvites.text = MLManager.GetString("Invites");
            TextBtnServers.text = MLManager.GetString("servers");
            TextBtnLeave.text = MLManager.GetString("Leave");
            TextBtnDonate.text = MLManager.GetString("donate");
            TextBtnErase.text = MLManager.GetString("erase");

            ContainerFactionData.sprite = Utils.AssetBundles.Panel01;
            ContainerFactionData.type = Image.Type.Sliced;

            smithButton.sprite = Utils.AssetBundles.Panel03;
            smithButton.type = Image.Type.Sliced;
            // Index 0 is the button's own Image, so index 1 is its first active child Image, which
            // gets the info icon; the VC and PC images below follow the same pattern.
            smithButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.InfoIcon;

            smithButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                ScreenManager.Instance.ShowSmithMesage();
            });


            ImageVC.sprite = Utils.AssetBundles.VCIcon;
            ImageVC.type = Image.Type.Sliced;
            ImageVC.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.VCIcon;

            ImagePC.sprite = Utils.AssetBundles.PCIcon;
            ImagePC.type = Image.Type.Sliced;
            ImagePC.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.PCIcon;

            VCContainer.sprite = Utils.AssetBundles.Panel03;
            VCContainer.type = Image.Type.Sliced;

            PCContainer.sprite = Utils.AssetBundles.Panel03;
            PCContainer.type = Image.Type.Sliced;

            DeleteTextContainer.sprite = Utils.AssetBundles.TextBox;
            DeleteTextContainer.type = Image.Type.Sliced;

            XPContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "BarASmall");
            XPCurrent.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "BarASmallFill");

            // Tournament points are read once here, so the label does not change while the screen
            // stays loaded.
            tournamentPoints.text = UserManager.Instance.TournamenPoints.ToString();
            // Resolved here, so every method that uses PlayersUIList needs Start to have run
            // first.
            PlayersUIList = PlayersPanel.GetComponentInChildren<VerticalLayoutGroup>().gameObject;

            upgradeButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            upgradeButton.GetComponent<Image>().type = Image.Type.Sliced;
            upgradeButton.GetComponentInChildren<Text>().text = MLManager.GetString("upgradeFactionButton");
        }

        /// <summary>
        /// An empty or null FactionName sends createFaction, and otherwise getUserFaction is sent;
        /// either reply fills the screen and then requests the member list.
        /// </summary>
        public void First()
        {

            if (string.IsNullOrEmpty(user.FactionName))
            {
                CreateFaction();
            }
            else
            {
                AskFactionsData();
            }
        }
        public void TournamentBtn()
        {
            // Shows a one-button popup with the localized tournament description.
            new PopUp.Builder(PopUpType.OneButton, "PopUp")
                    .BuildGenericOneButtonPopUp(MLManager.GetString("TournamentIconDescription"));
        }

        static UnityEngine.Events.UnityAction vc;
        static UnityEngine.Events.UnityAction vd;
        static UnityEngine.Events.UnityAction ve;

        static UnityEngine.Events.UnityAction vf;
        static UnityEngine.Events.UnityAction vg;
        static UnityEngine.Events.UnityAction vi;
        static UnityEngine.Events.UnityAction vj;
        static UnityEngine.Events.UnityAction vk;
        static UnityEngine.Events.UnityAction vl;

        public void DonateBtn()
        {
            // Each call creates a new donate popup and overwrites Donate, so ToCloseDonationPopup
            // destroys only the latest one.
            Donate = Instantiate(PopUpDonate);
            var can = GameObject.Find("CanvasOverlay");
            Donate.transform.SetParent(can.transform, false);
        }

        public void UpgradeFaction()
        {
            // Cost scales linearly with the current level, for example level 3 costs 300000 VC.
            // factionLevel is set by a getUserFaction or createFaction response, so before one
            // arrives this is 0.
            var cost = 100000 * factionLevel;

            // The first button gets a null action, and the second sends upgrade_faction to the
            // Menu room with an empty payload; the reply is handled in the upgrade_faction case.
            var labels = new string[] { MLManager.GetString("cancel"), MLManager.GetString("upgradeFactionButton") };
            var actions = new UnityEngine.Events.UnityAction[] {
            null,
            () => {
                Room room = Connection.GetRoomByName("Menu");
                ISFSObject objOut= new SFSObject();
                ExtensionRequest request = new ExtensionRequest("upgrade_faction", objOut, room);
                Connection.Send (request);
            }

        };

            // The quoted cost is only shown to the user, because the request carries no amount.
            new PopUp.Builder(PopUpType.TwoButtons, "PopUp")
                    .SetMessage($"{MLManager.GetString("upgradeFaction")} {cost} VC.")
                    .SetButtons(labels, actions)
                    .Build();
        }
        public void ServersBtn()
        {
            ScreenManager.Instance.GoToScreen(ScreenId.MyServers, null, true);
        }
        public void ShowDeleteFactionPopUp()
        {
            // Only the second button calls DeleteFaction, so cancelling sends nothing.
            new PopUp.Builder(PopUpType.TwoButtons, "PopUp")
                .SetMessage(MLManager.GetString("sureErase"))
                .SetButtons(new string[] { MLManager.GetString("cancel"), MLManager.GetString("delete") }, new UnityEngine.Events.UnityAction[] { null, () => { DeleteFaction(); } })
                .Build();
        }
        void DeleteFaction()
        {
            // Sends removeFaction, and the screen changes only when the reply's resp flag is true.
            Room room = Connection.GetRoomByName("Menu");
            ISFSObject objOut = new SFSObject();
            objOut.PutUtfString("ac", "removeFaction");
            ExtensionRequest request = new ExtensionRequest("faction", objOut, room);
            Connection.Send(request);
        }
        public void UpdateFactionName()
        {
            // Upper-cases the name held in UserManager, which the updateFaction and createFaction
            // handlers keep current.
            PlaceHolderFactionName.text = user.FactionName.ToUpper();
        }
        public void AskFactionsData()
        {
            // Requests the user's faction; the getUserFaction case reads the reply and then asks
            // for its members.
            Room room = Connection.GetRoomByName("Menu");
            ISFSObject objOut = new SFSObject();
            objOut.PutUtfString("ac", "getUserFaction");
            ExtensionRequest request = new ExtensionRequest("faction", objOut, room);
            Connection.Send(request);
        }
        public void CreateFaction()
        {
            Room room = Connection.GetRoomByName("Menu");
            ISFSObject objOut = new SFSObject();
            objOut.PutUtfString("ac", "createFaction");
            ExtensionRequest request = new ExtensionRequest("faction", objOut, room);
            Connection.Send(request);
        }
        public void AskForUsersFaction(string faccion)
        {
            // Resets Child and requests the members with "of" set to 0. The faction_members case
            // adds one row per entry and keeps any rows already present, so rows are removed
            // through DestroyMembers or CustomFinalize.
            Child = 0;
            Room room = Connection.GetRoomByName("Menu");
            ISFSObject objOut = new SFSObject();
            objOut.PutUtfString("fn", faccion);
            objOut.PutInt("of", 0);
            ExtensionRequest request = new ExtensionRequest("faction_members", objOut, room);
            Connection.Send(request);

        }
        public void KickTransferUserRequest(string utk)
        {
            // Builds faction_kick with key "utk" when kickTrans is true, or otherwise
            // faction_transfer with key "utt". For a transfer the target is also kept in newLider,
            // so the reply handler can make that user the leader.
            string request = string.Empty;
            Room room;

            ISFSObject objOut = new SFSObject();
            if (kickTrans)
            {
                request = "faction_kick";
                objOut.PutUtfString("utk", utk);
            }
            else
            {
                request = "faction_transfer";
                objOut.PutUtfString("utt", utk);
                newLider = utk;
            }

            room = Connection.GetRoomByName("Menu");
            ExtensionRequest extensionRequest = new ExtensionRequest(request, objOut, room);

            Connection.Send(extensionRequest);
        }
        public void LeaveBtn()
        {
            string[] labels = { MLManager.GetString("cancel"), MLManager.GetString("leaveButton") };
            // The cancel action is an empty lambda, and the leave action sends leaveFaction
            // through AbandonarFactionRequest.
            UnityEngine.Events.UnityAction[] actions = {
            () => { },
            AbandonarFactionRequest
        };

            var g = new PopUp.Builder(PopUpType.TwoButtons, "IrseFaccion")
                .SetMessage(MLManager.GetString("sureGo"))
                .SetButtons(labels, actions)
                .Build();
        }
        public void AbandonarFactionRequest()
        {
            // When the leaveFaction reply has resp true, the handler clears the faction name and
            // the leader and then moves to the create/join screen.
            Room room = Connection.GetRoomByName("Menu");
            ISFSObject objOut = new SFSObject();
            objOut.PutUtfString("ac", "leaveFaction");
            ExtensionRequest request = new ExtensionRequest("faction", objOut, room);
            Connection.Send(request);
        }
        public void ChangeNameF()
        {
            // Non-leaders get a popup and their typed name is cleared, while for the leader this
            // does nothing and leaves the text for ChangeFactionNameReq.
            if (!user.Nickname.Equals(lider))
            {
                var popUpFactionNetPlayChange = new PopUp.Builder(PopUpType.OneButton, "PopUpFactionNameChange")
                    .SetMessage(MLManager.GetString("CambiarNombreFaccion"))
                    .SetButton(MLManager.GetString("accept"), () => { }, 0, true)
                                      .Build();

                FactionsInputField.text = String.Empty;
                EnterFactionName.text = String.Empty;
            }
        }
        public void ChangeFactionNameReq()
        {
            // Only the leader may rename. An empty field shows an error popup, and otherwise the
            // name is sent as "nfn" with the current name as "cfn".
            if (user.Nickname.Equals(lider))
            {
                if (string.IsNullOrEmpty(FactionsInputField.text))
                {
                    var popUpFactionNetPlayChange = new PopUp.Builder(PopUpType.OneButton, "ErrorVacio")
                        .SetMessage(MLManager.GetString("NombreFaccionVacio"))
                        .SetButton(MLManager.GetString("accept"), () => { }, 0, true)
                                          .Build();
                }
                else
                {
                    Room room = Connection.GetRoomByName("Menu");
                    ISFSObject objOut = new SFSObject();
                    // EnterFactionName holds the pending name until the reply arrives, because the
                    // updateFaction case reads it back to confirm the rename.
                    EnterFactionName.text = FactionsInputField.text;

                    objOut.PutUtfString("ac", "updateFaction");
                    objOut.PutUtfString("cfn", user.FactionName);
                    objOut.PutUtfString("nfn", EnterFactionName.text);
                    ExtensionRequest request = new ExtensionRequest("faction", objOut, room);
                    Connection.Send(request);
                }
            }
            else
            {
                // Same refusal as in ChangeNameF: non-leaders see the popup and both name fields
                // are cleared.
                var popUpFactionNetPlayChange = new PopUp.Builder(PopUpType.OneButton, "PopUpFactionNameChange")
                        .SetMessage(MLManager.GetString("CambiarNombreFaccion"))
                        .SetButton(MLManager.GetString("accept"), () => { }, 0, true)
                                          .Build();

                FactionsInputField.text = String.Empty;
                EnterFactionName.text = String.Empty;
            }
        }

        /// <summary>
        /// Dispatches server replies. The outer switch uses the command, and for "faction" the
        /// inner switch uses the "ac" action returned in the payload. Any exception, such as a
        /// failed cast or a missing key, is caught and logged, so a bad reply can leave the screen
        /// partly updated.
        /// </summary>
        public override void OnExtensionResponse(Sfs2X.Core.BaseEvent evt)
        {
            try
            {
                // The base Screen handling runs before this screen's own dispatch.
                base.OnExtensionResponse(evt);
                string Command = (string)evt.Params["cmd"];
                ISFSObject dataObj = (SFSObject)evt.Params["params"];
                // Read for every reply but used only by the inner "faction" switch.
                string ac = dataObj.GetUtfString("ac");
                bool respBool = false;
                int error = 0;

                Debug.Log($"MyFaction {dataObj.ToJson()}");

                switch (Command)
                {
                    case "faction":
                        switch (ac)
                        {
                            case "getUserFaction":
                                error = dataObj.GetInt("er");
                                respBool = dataObj.GetBool("resp");

                                // When resp is false the reply is dropped without any message.
                                if (respBool)
                                {
                                    SFSObject Data = (SFSObject)dataObj.GetSFSObject("data");
                                    string nombre = Data.GetUtfString("fn");
                                    lider = Data.GetUtfString("un");
                                    UserManager.Instance.FacctionXP = Data.GetLong("fxp");
                                    // The bar shows progress between FaccionLevels[level-1] and
                                    // FaccionLevels[level]. For example, if those were 1000 and
                                    // 2500 and XP were 1600, the label would read "Exp: 600/1500"
                                    // and the fill would be 0.4. CalculateFLevel must return at
                                    // least 1 and less than the array length for these indexes to
                                    // be valid.
                                    UserManager.Instance.FacctionLevel = Utils.CalculateFLevel((int)UserManager.Instance.FacctionXP);
                                    // A local with the same name hides the field, so
                                    // this.factionLevel is set explicitly to keep UpgradeFaction's
                                    // cost in step.
                                    int factionLevel = UserManager.Instance.FacctionLevel;
                                    this.factionLevel = factionLevel;
                                    int currentFactionExp = (int)UserManager.Instance.FacctionXP - Utils.FaccionLevels[factionLevel - 1];
                                    expText.text = "Exp: " + (currentFactionExp) + "/" + (Utils.FaccionLevels[factionLevel] - Utils.FaccionLevels[factionLevel - 1]);
                                    // Same fraction as expText, but it reads "fxp" from the reply
                                    // again; the int cast truncates the long XP.
                                    XPCurrent.fillAmount = (float)((int)Data.GetLong("fxp") - Utils.FaccionLevels[factionLevel - 1]) / (float)(Utils.FaccionLevels[factionLevel] - Utils.FaccionLevels[factionLevel - 1]);
                                    long vc = Data.GetLong("fv");
                                    int pc = Data.GetInt("fc");
                                    maxUser = Data.GetInt("fmm");
                                    currentTimeToUpg = Data.GetInt("fuc");

                                    PlaceHolderFactionName.text = nombre.ToUpper();
                                    factionMembersMM.text = setMemberCount();
                                    LevelFaction.text = "Lv. " + factionLevel;
                                    TextVC.text = vc.ToString();
                                    TextPC.text = pc.ToString();
                                    // Leader controls follow lider. For non-leaders the
                                    // NameFaction text is hidden too, and only the createFaction
                                    // handler shows it again.
                                    if (lider.Equals(user.Nickname))
                                    {
                                        upgradeButton.SetActive(true);
                                        BtnErase.GetComponent<Image>().gameObject.SetActive(true);
                                        DeleteTextContainer.gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        upgradeButton.SetActive(false);
                                        BtnErase.GetComponent<Image>().gameObject.SetActive(false);
                                        DeleteTextContainer.gameObject.SetActive(false);
                                        NameFaction.gameObject.SetActive(false);
                                    }

                                    // An empty image name loads the default FactionIcon sprite,
                                    // and any other name is downloaded.
                                    BajarImagen(Data.GetUtfString("fi"));
                                    // Members are fetched only after lider is set, because
                                    // RefreshMiniCanvasNewFaction uses it to mark the leader's
                                    // row.
                                    AskForUsersFaction(nombre);
                                }
                                break;

                            case "leaveFaction":
                                error = dataObj.GetInt("er");
                                respBool = dataObj.GetBool("resp");
                                if (respBool)
                                {
                                    // Clears the faction text on the shared StaticBar and the
                                    // cached faction state before moving to the create/join
                                    // screen.
                                    StaticBar.Instance.hackerFaction.text = string.Empty;
                                    lider = string.Empty;
                                    error = 0;
                                    respBool = false;
                                    user.FactionName = string.Empty;
                                    ScreenManager.Instance.GoToScreen(ScreenId.FactionCreateJoin, null, false);
                                }
                                else
                                {
                                    // Only error 213 gets a popup, with the localized text keyed
                                    // by that code, and other failures show nothing.
                                    if (error == 213)
                                    {
                                        var popUpAbandonar = new PopUp.Builder(PopUpType.OneButton, "PopUpAbandonar")
                                            .SetMessage(MLManager.GetString("213"))
                                            .SetButton(MLManager.GetString("accept"), () => { }, 0, true)
                                            .Build();
                                    }
                                }
                                break;
                            case "removeFaction":
                                error = dataObj.GetInt("er");
                                respBool = dataObj.GetBool("resp");
                                if (respBool)
                                {
                                    lider = string.Empty;
                                    EnterFactionName.text = string.Empty;
                                    user.FactionName = String.Empty;
                                    StaticBar.Instance.hackerFaction.text = String.Empty;
                                    ScreenManager.Instance.GoToScreen(ScreenId.FactionCreateJoin, null, false);
                                }
                                else
                                {
                                    // Failures here are only logged, using the localized message
                                    // for the error code.
                                    Debug.Log(MLManager.GetString(error));
                                }
                                break;
                            case "updateFaction":
                                error = dataObj.GetInt("er");
                                respBool = dataObj.GetBool("resp");
                                if (respBool)
                                {
                                    // The confirmed name is the one stored in EnterFactionName
                                    // when the request was sent, not whatever the input field
                                    // holds now.
                                    PlaceHolderFactionName.text = EnterFactionName.text.ToUpper();
                                    user.FactionName = EnterFactionName.text;
                                    FactionsInputField.text = string.Empty;
                                }
                                else
                                {
                                    // Errors 205 and 217 each show their own localized text, and
                                    // any other code shows nothing.
                                    if (error == 205)
                                    {
                                        var popUpFactionNetPlayChange = new PopUp.Builder(PopUpType.OneButton, "ErrorNombreFaccion")
                                            .SetMessage(MLManager.GetString("205"))
                                            .SetButton(MLManager.GetString("accept"), () => { }, 0, true)
                                            .Build();
                                    }
                                    else if (error == 217)
                                    {
                                        var popUpFactionNetPlayChange = new PopUp.Builder(PopUpType.OneButton, "NombreNoDisponible")
                                            .SetMessage(MLManager.GetString("217"))
                                            .SetButton(MLManager.GetString("accept"), () => { }, 0, true)
                                            .Build();
                                    }
                                }
                                break;
                            case "createFaction":
                                error = dataObj.GetInt("er");
                                respBool = dataObj.GetBool("resp");
                                if (respBool)
                                {
                                    SFSObject data = (SFSObject)dataObj.GetSFSObject("data");

                                    string name = data.GetUtfString("fn");
                                    // A new faction starts at 0 XP, so the level and label are
                                    // computed from 0 rather than read from the reply; only the
                                    // fill reads "fxp".
                                    UserManager.Instance.FacctionXP = 0;
                                    UserManager.Instance.FacctionLevel = Utils.CalculateFLevel((int)UserManager.Instance.FacctionXP);
                                    int factionLevel = UserManager.Instance.FacctionLevel;
                                    this.factionLevel = factionLevel;
                                    int currentFactionExp = (int)UserManager.Instance.FacctionXP - Utils.FaccionLevels[factionLevel - 1];
                                    expText.text = "Exp: " + (currentFactionExp) + "/" + (Utils.FaccionLevels[factionLevel] - Utils.FaccionLevels[factionLevel - 1]);
                                    XPCurrent.fillAmount = (float)((int)data.GetLong("fxp") - Utils.FaccionLevels[factionLevel - 1]) / (float)(Utils.FaccionLevels[factionLevel] - Utils.FaccionLevels[factionLevel - 1]);
                                    long vc = data.GetLong("fv");
                                    FactionsInputField.gameObject.SetActive(true);
                                    NameFaction.gameObject.SetActive(true);
                                    int pc = data.GetInt("fc");
                                    // The creator becomes the leader, so all leader controls are
                                    // shown and the image falls back to the default icon.
                                    lider = user.Nickname;
                                    upgradeButton.SetActive(true);
                                    BtnErase.gameObject.SetActive(true);
                                    DeleteTextContainer.gameObject.SetActive(true);
                                    LevelFaction.text = "Lv. " + factionLevel.ToString();
                                    TextVC.text = vc.ToString();
                                    TextPC.text = pc.ToString();
                                    PlaceHolderFactionName.text = name.ToUpper();
                                    EnterFactionName.text = name.ToUpper();
                                    BajarImagen(string.Empty);
                                    // FactionName is stored before the members are requested, so
                                    // later kick or transfer refreshes use this name.
                                    user.FactionName = name;
                                    AskForUsersFaction(name);

                                }
                                else
                                {
                                    // On error 225 the popup's accept button sends the user to the
                                    // create/join screen, and other codes are silent.
                                    if (error == 225)
                                    {
                                        var popUpError = new PopUp.Builder(PopUpType.OneButton, "PopUpErrorJoinFaction")
                                            .SetMessage(MLManager.GetString(error))
                                            .SetButton(MLManager.GetString("accept"), () => { ScreenManager.Instance.GoToScreen(ScreenId.FactionCreateJoin, null, false); }, 0, true)
                                            .Build();
                                    }
                                }
                                break;
                        }
                        break;
                    // On success, shows a localized message and updates maxUser. The member-count
                    // label keeps its old text until the next members or faction reply redraws it.
                    case "upgrade_faction":
                        var upgradeSuccess = dataObj.GetBool("resp");
                        if (upgradeSuccess)
                        {
                            var message = MLManager.GetString("upgradeSuccessfu");
                            new PopUp.Builder(PopUpType.OneButton, "PopUp")
                                .SetMessage(message)
                                .SetButton(MLManager.GetString("accept"), null, 0, true)
                                .Build();
                            maxUser = dataObj.GetInt("fmm");
                        }
                        else
                        {
                            error = dataObj.GetInt("er");
                            // Error 233 formats currentTimeToUpg into its localized message, and
                            // other codes use their plain localized text.
                            var message = error == 233 ?
                                MLManager.GetString(error, false, Utils.Time.Format(currentTimeToUpg)) :
                                MLManager.GetString(error);

                            new PopUp.Builder(PopUpType.OneButton, "PopUp")
                                .SetMessage(message)
                                .SetButton(MLManager.GetString("accept"), null, 0, true)
                                .Build();
                        }

                        break;
                    case "faction_members":
                        // Each entry becomes a new row whose pos is its index in the array, and
                        // currentUser then takes the array size. For example, 7 entries give rows
                        // with pos 0 to 6 and currentUser 7.
                        ISFSArray array = (SFSArray)dataObj.GetSFSArray("data");
                        for (int i = 0; i < array.Size(); i++)
                        {
                            ISFSObject myDataStruct = (SFSObject)array.GetSFSObject(i);
                            string usernickname = array.GetSFSObject(i).GetUtfString("un");
                            int userlevel = array.GetSFSObject(i).GetInt("ul");
                            string photoName = array.GetSFSObject(i).GetUtfString("ui");
                            RefreshMiniCanvasNewFaction(usernickname, userlevel, photoName, i);
                        }
                        currentUser = array.Size();
                        factionMembersMM.text = setMemberCount();
                        break;
                    case "faction_kick":
                    // Both commands share one success path: the confirm popup is destroyed, the
                    // old rows are removed and the list is requested again under the stored
                    // faction name. A failed reply changes nothing.
                    case "faction_transfer":
                        error = dataObj.GetInt("er");
                        respBool = dataObj.GetBool("resp");
                        if (respBool)
                        {
                            if (Command.Equals("faction_kick"))
                            {
                                Child--;
                            }
                            if (Command.Equals("faction_transfer"))
                            {
                                // After a transfer the current user is no longer the leader, so
                                // the leader controls are hidden and lider becomes the stored
                                // target.
                                BtnErase.gameObject.SetActive(false);
                                DeleteTextContainer.gameObject.SetActive(false);
                                upgradeButton.SetActive(false);
                                lider = newLider;
                            }
                            Destroy(BannearTransfer);
                            // Old rows are destroyed before the fresh list is requested, so the
                            // new rows replace the old ones instead of adding to them.
                            DestroyMembers();
                            AskForUsersFaction(user.FactionName);
                        }
                        break;
                }

            }
            catch (System.Exception ex)
            {
                Debug.Log("Exception handling response: " + ex.Message + " >>> " + ex.StackTrace);
            }
        }

        public void DestroyMembers()
        {
            // GetComponentsInChildren skips inactive rows by default, so only active rows are
            // destroyed here.
            Btn_Member_NewFaction[] arrayMembersFactions = PlayersUIList.GetComponentsInChildren<Btn_Member_NewFaction>();

            Debug.Log("arrayMembersFactions.Length " + arrayMembersFactions.Length);
            for (int j = 0; j < arrayMembersFactions.Length; j++)
            {
                Destroy(arrayMembersFactions[j].gameObject);
            }
        }
        public void PopUpLiderOptionsClick()
        {
            // Opens the options popup for the selected row, and only for the leader. The popup is
            // created before the loop but parented to CanvasOverlay only when a row sits at
            // PosicionActual. Setting k to the array length ends the loop after that match.
            if (lider.Equals(user.Nickname))
            {
                Btn_Member_NewFaction[] arrayMembersFactions = PlayersUIList.GetComponentsInChildren<Btn_Member_NewFaction>();

                NameFaction.text = user.FactionName;
                LiderOptions = Instantiate(PopUpOptionsLider);

                for (int k = 0; k < arrayMembersFactions.Length; k++)
                {
                    if (k == PosicionActual)
                    {
                        var can = GameObject.Find("CanvasOverlay");
                        LiderOptions.transform.SetParent(can.transform, false);

                        // Level, name and photo name are copied from the selected row into the
                        // popup.
                        LiderOptions.GetComponent<LiderOptionsPopUp>().Lvl.text = arrayMembersFactions[k].LevelMember.text;
                        LiderOptions.GetComponent<LiderOptionsPopUp>().LiderName.text = arrayMembersFactions[k].NameMember.text.ToUpper();
                        LiderOptions.GetComponent<LiderOptionsPopUp>().NameFaction.text = user.FactionName.ToUpper();
                        LiderOptions.GetComponent<LiderOptionsPopUp>().hackerphotoname = arrayMembersFactions[k].PhotoName;

                        k = arrayMembersFactions.Length;
                    }
                }
                LiderOptions.SetActive(true);
            }
        }
        public void desactivarButtonNewFaction(int posi)
        {
            // Called with a row's pos: it records that value as PosicionActual and calls
            // desactivar_btn on every other row. The kick, transfer and options code later use
            // PosicionActual as an index into the child array, which lines up with pos while rows
            // keep the order in which they were added.
            Btn_Member_NewFaction[] arrayMembersFactions = PlayersUIList.GetComponentsInChildren<Btn_Member_NewFaction>();
            foreach (Btn_Member_NewFaction btn in arrayMembersFactions)
            {
                if (btn.pos == posi)
                {
                    PosicionActual = posi;
                }
                else
                {
                    btn.desactivar_btn();
                }
            }
        }
        public void ClickBtnInvites()
        {
            // This local string hides the user field inside this method.
            string user = UserManager.Instance.Nickname;
            AprovalsReject = Instantiate(PopUpAprovalsInvites);
            AprovalsReject.SetActive(true);
            var can = GameObject.Find("CanvasOverlay");
            AprovalsReject.transform.SetParent(can.transform, false);

            var popUpAprovalsReject = AprovalsReject.GetComponent<PopUp_AprovalsReject>();
            // The popup's invites are cleared first. The leader then gets UserLider and
            // AskForFactionsRequest, and anyone else gets UserNotLider.
            popUpAprovalsReject.DestroyInvites();

            if (user.Equals(lider))
            {
                popUpAprovalsReject.UserLider(lider);
                popUpAprovalsReject.AskForFactionsRequest();
            }
            else
            {
                popUpAprovalsReject.UserNotLider(lider); //cuando no es lider solo muestra las invitaciones 
            }
        }
        public void btn_TransferFactionClick()
        {
            // kickTrans false makes a later AceptBannMemberClick send faction_transfer.
            kickTrans = false;
            PopUpOptionsLider.SetActive(false);
            BannearTransfer = Instantiate(PopUpBannearTransfer);
            string hackerphotoname;
            var can = GameObject.Find("CanvasOverlay");
            BannearTransfer.transform.SetParent(can.transform, false);
            BannearTransfer.GetComponent<BannTransPopUp>().TextTitle.text = MLManager.GetString("Transfer");
            BannearTransfer.GetComponent<BannTransPopUp>().NameFaction.text = user.FactionName;
            BannearTransfer.GetComponent<BannTransPopUp>().Acep.text = MLManager.GetString("TransferOkButton");
            Btn_Member_NewFaction[] arrayMembers = PlayersUIList.GetComponentsInChildren<Btn_Member_NewFaction>();

            // Fills the confirm popup from the row at PosicionActual and starts its photo
            // download; the options popup is destroyed afterwards.
            for (int k = 0; k < arrayMembers.Length; k++)
            {
                if (k == PosicionActual)
                {
                    BannearTransfer.GetComponent<BannTransPopUp>().TextLvl.text = "Lv. " + arrayMembers[k].LevelMember.text;

                    BannearTransfer.GetComponent<BannTransPopUp>().TextHackerName.text = arrayMembers[k].NameMember.text.ToUpper();
                    hackerphotoname = arrayMembers[k].PhotoName;
                    BannearTransfer.GetComponent<BannTransPopUp>().BajarImagenHacker(hackerphotoname);
                }
            }
            Destroy(LiderOptions);
            BannearTransfer.SetActive(true);
        }

        public void btn_bannMemberClick()
        {
            // Same flow as the transfer popup but with kickTrans true and the ban labels, so
            // confirming sends faction_kick; here the faction name is upper-cased.
            kickTrans = true;
            PopUpOptionsLider.SetActive(false);
            BannearTransfer = Instantiate(PopUpBannearTransfer);
            string hackerphotoname;
            var can = GameObject.Find("CanvasOverlay");
            BannearTransfer.transform.SetParent(can.transform, false);
            BannearTransfer.GetComponent<BannTransPopUp>().TextTitle.text = MLManager.GetString("BanMember");
            BannearTransfer.GetComponent<BannTransPopUp>().NameFaction.text = user.FactionName.ToUpper();
            BannearTransfer.GetComponent<BannTransPopUp>().Acep.text = MLManager.GetString("BanMemberOkButton");
            Btn_Member_NewFaction[] arrayMembers = PlayersUIList.GetComponentsInChildren<Btn_Member_NewFaction>();

            for (int k = 0; k < arrayMembers.Length; k++)
            {
                if (k == PosicionActual)
                {
                    BannearTransfer.GetComponent<BannTransPopUp>().TextLvl.text = "Lv. " + arrayMembers[k].LevelMember.text;
                    BannearTransfer.GetComponent<BannTransPopUp>().TextHackerName.text = arrayMembers[k].NameMember.text.ToUpper();
                    hackerphotoname = arrayMembers[k].PhotoName;
                    BannearTransfer.GetComponent<BannTransPopUp>().BajarImagenHacker(hackerphotoname);
                }
            }
            Destroy(LiderOptions);
            BannearTransfer.SetActive(true);
        }
        public void CancelBannMemberClick()
        {
            // Closes the confirm popup without sending anything; kickTrans keeps its value until
            // the next popup opens.
            Destroy(BannearTransfer);
        }
        public void AceptBannMemberClick()
        {
            string myname = string.Empty;
            // Looks up the row at PosicionActual and sends its object name; if no row sits at that
            // index, myname stays empty and nothing is sent.
            Btn_Member_NewFaction[] arrayMembers = PlayersUIList.GetComponentsInChildren<Btn_Member_NewFaction>();

            for (int k = 0; k < arrayMembers.Length; k++)
            {
                if (k == PosicionActual)
                {
                    // The name is read back from the row object's name, which
                    // RefreshMiniCanvasNewFaction set to the nickname as received.
                    myname = arrayMembers[k].gameObject.name;
                    break;
                }
            }
            if (myname.Length > 0)
            {
                KickTransferUserRequest(myname);
            }
        }
        public void RefreshMiniCanvasNewFaction(string usernickname, int userlevel, string photoname, int i)
        {
            // Creates one member row under PlayersUIList. The object is named with the raw
            // nickname for AceptBannMemberClick, while the visible label is upper-cased. The row
            // whose nickname equals lider, compared case-sensitively, gets the leader mark.
            GameObject PlayerItem;
            PlayerItem = Instantiate(PlayerItemPrefab);
            PlayerItem.name = usernickname;
            PlayerItem.SetActive(true);
            PlayerItem.transform.SetParent(PlayersUIList.transform, false);
            Btn_Member_NewFaction c = PlayerItem.GetComponent<Btn_Member_NewFaction>();
            c.pos = i;
            c.NameMember.text = usernickname.ToUpper();
            c.LevelMember.text = "Lv. " + userlevel.ToString();
            c.PhotoName = photoname;
            if (lider.Equals(usernickname))
            {
                c.lider = true;
                c.activar_liderMark();
            }
            else
            {
                c.lider = false;
                c.desactivar_liderMark();
            }
        }

        public void BajarImagen(string faccion)
        {
            // A null or empty name shows the bundled FactionIcon. Any other name starts ImageDown
            // on urlphoto plus the name as a coroutine, so the sprite changes only after the
            // download finishes.
            if (string.IsNullOrEmpty(faccion))
            {
                ImageFaction.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "FactionIcon");
                ImageFaction.GetComponent<Image>().gameObject.SetActive(true);
            }
            else
            {
                StartCoroutine(ImageDown(urlphoto + faccion));
            }
        }//BajarImagen
        IEnumerator ImageDown(string url)
        {
            // Waits for the WWW download, then builds a sprite over the whole texture with a
            // centred pivot. A non-empty error leaves the previous sprite, and exceptions while
            // building the sprite are logged.
            WWW www = new WWW(url);
            yield return www;
            try
            {
                if ((www.error == null) || (www.error.Equals(string.Empty)))
                {
                    ImageFaction.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(.5f, .5f));
                    ImageFaction.gameObject.SetActive(true);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.StackTrace);
            }
        }
        protected override void CustomInitialize()
        {
            // Runs when the screen opens: shows the faction name on StaticBar, then starts the
            // create-or-load flow in First.
            StaticBar.Instance.hackerFaction.text = user.FactionName;
            First();
        }
        protected override void CustomFinalize()
        {
            // Runs when the screen closes: destroys the active rows, resets Child and clears both
            // name fields so the next opening starts empty.
            Btn_Member_NewFaction[] arrayMembersFactions = PlayersUIList.GetComponentsInChildren<Btn_Member_NewFaction>();
            for (int j = 0; j < arrayMembersFactions.Length; j++)
            {
                Destroy(arrayMembersFactions[j].gameObject);
            }
            Child = 0;
            FactionsInputField.text = string.Empty;
            EnterFactionName.text = string.Empty;
        }

        IEnumerator up(string imgPath)
        {
            // Starts an asynchronous upload of imgPath to Connection.HttpUploadURI with a faction
            // context added, and UploadFileCallback prints the reply. Yielding the WebClient waits
            // only a frame, not until the upload completes.
            WebClient wc = new WebClient();

            wc.UploadFileCompleted += new UploadFileCompletedEventHandler(UploadFileCallback);

            Uri srv = new Uri((Connection.HttpUploadURI + "&__context=faction"));

            wc.UploadFileAsync(srv, imgPath);
            yield return wc;
        }

        public void UpdateImage(Texture2D tex, string imgPath)
        {
            // Replaces the shown faction image with a sprite that covers the whole given texture
            // and has a centred pivot.
            ImageFaction.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f));
        }

        private void UploadFileCallback(object sender, UploadFileCompletedEventArgs e)
        {
            // Decodes the upload reply bytes as UTF-8 and writes them to the console.
            string result = System.Text.Encoding.UTF8.GetString(e.Result);
            Console.WriteLine(result);
        }
        /// <summary>
        /// Close handlers for the popups this screen creates; each one destroys only the instance
        /// last stored in its field.
        /// </summary>
        public void ToCloseBannearTransfer()
        {
            Destroy(BannearTransfer);
        }
        public void ToCloseAprovalsReject()
        {
            Destroy(AprovalsReject);
        }
        public void ToCloseLiderOptions()
        {
            Destroy(LiderOptions);
        }
        public void ToCloseDonationPopup()
        {
            Destroy(Donate);
        }
        string setMemberCount()
        {
            // Joins the localized members word with current/max; for example, 7 rows and a maximum
            // of 20 give the word followed by "7/20".
            return MLManager.GetString("members") + " " + currentUser + "/" + maxUser;
        }
    }
}
