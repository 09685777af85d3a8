/*
 * Lets the player deploy a free or purchased server at their current map location and keeps the
 * map pins and the purchased-server list in step with the server. CustomInitialize requests the
 * purchased servers, and the reply fills a toggle list. The deploy button asks for a name through
 * a popup, then sends a deploy command with the current latitude and longitude.
 * OnExtensionResponse hides the spinner and dispatches every reply by command: a successful deploy
 * re-requests map servers and either refreshes the list or closes the first-map tutorial.
 * UserManager's firstMapDone flag gates tutorial hints, analytics events and the closing steps.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using UnityEngine.Analytics;

namespace Bravavia
{
    public class MyServerMap : Screen
    {

        #region "Static Fields"
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so Instance is null whenever no map screen is
        /// alive.
        /// </summary>
        static MyServerMap instance;
        #endregion

        #region "Public Properties"
        public static MyServerMap Instance
        {
            get { return instance; }
        }
        #endregion

        #region "Private Properties"
        [SerializeField] Image itemsContainer;
        [SerializeField] Button deployButton;
        [SerializeField] Button shopButton;
        [SerializeField] GameObject purchasedServersList;
        [SerializeField] GameObject purchasedServerItem;
        [SerializeField] GameObject pinItem;

        /// <summary>
        /// Tutorial hints: the item hint is shown at Start while the first map is unfinished. The
        /// deploy hint appears when a listed item's toggle changes and is hidden again once a
        /// deploy is sent.
        /// </summary>
        [SerializeField] GameObject touchTutorialItem;
        [SerializeField] GameObject touchTutorialDeploy;

        /// <summary>
        /// Found in the scene during Awake; its location manager supplies the coordinates for both
        /// deploying and requesting map servers.
        /// </summary>
        private BravaviaGOMap goMap;

        [SerializeField] GameObject tutorialScreen;

        #endregion

        #region "Private Methods"
        /// <summary>
        /// Runs in two passes. Called with no name, it opens a name popup, and that popup's deploy
        /// button calls back in with the typed text. An empty entry therefore just reopens the
        /// popup, while a non-empty one sends the deploy request for the selected list item.
        /// </summary>
        private void DeployServer(string name = null)
        {
            // Nothing is sent until an item in the purchased list is selected; the user only gets
            // a one-button notice.
            if (!purchasedServersList.GetComponent<ToggleGroup>().AnyTogglesOn())
            {
                PopUp.Builder popup1 = new PopUp.Builder(PopUpType.OneButton, "PopUp");
                popup1.BuildGenericOneButtonPopUp(MLManager.GetString("selectAnItem"));
            }
            else
            {
                if (string.IsNullOrEmpty(name))
                {
                    PopUp.Builder popup = new PopUp.Builder(PopUpType.OneInputFieldTwoButtons, "PopUp");
                    ((Text)popup.PopUpInstance.GetInputField(PopUpConstants.InputFieldNumbers.InputFieldOne).placeholder).text = MLManager.GetString("enterText");

                    popup.SetTitle(MLManager.GetString("insertServerName"))
                        .SetButtons(new string[] { MLManager.GetString("cancel"), MLManager.GetString("deploy") },
                        new UnityAction[] {
                        null,
                        delegate
                        {
                            // The input field is read when the button is pressed, so the text
                            // typed at that moment is used; the tutorial analytics event fires
                            // after this call returns.
                            DeployServer(popup.PopUpInstance.GetInputField(PopUpConstants.InputFieldNumbers.InputFieldOne).text);
                            if (!UserManager.Instance.firstMapDone)
                            {
                                Analytics.CustomEvent("installServerPopupButoonTutorial");
                                Debug.Log("installServerPopupButoonTutorial");
                            }
                        } }
                    )
                        .Build();
                }
                else
                {
                    ISFSObject PSer = null;

                    // Takes the first switched-on toggle among the list's children and relies on
                    // the AnyTogglesOn check above to find one.
                    PSer = purchasedServersList.GetComponentsInChildren<Toggle>().Where(x => x.isOn).FirstOrDefault().GetComponent<PurchasedServerItem>().Data;

                    double lat = goMap.locationManager.currentLocation.latitude;
                    double lon = goMap.locationManager.currentLocation.longitude;

                    ISFSObject data = new SFSObject();
                    data.PutUtfString("name", name);
                    data.PutDouble("lat", lat);
                    data.PutDouble("lon", lon);

                    string cmd = null;

                    // A server type id above 1 marks a purchased server that also needs its psid.
                    // For example, stid 1 goes out as deploy_free_server carrying only name, lat
                    // and lon.
                    if (PSer.GetInt("stid") > 1)
                    {
                        data.PutInt("purchasedServerId", PSer.GetInt("psid"));
                        cmd = "deploy_purchased_server";
                    }
                    else
                    {
                        cmd = "deploy_free_server";
                    }

                    // Hides the tutorial deploy hint and shows the spinner, which the next
                    // OnExtensionResponse call hides.
                    touchTutorialDeploy.SetActive(false);

                    ScreenManager.ShowSpinner();

                    Connection.Send(new ExtensionRequest(cmd, data, Connection.GetRoomByName("Menu")));
                }

            }
        }

        /// <summary>
        /// Asks the server for the servers around the current location; the map_servers case in
        /// OnExtensionResponse handles the reply.
        /// </summary>
        public void RequestServers()
        {

            double lat = goMap.locationManager.currentLocation.latitude;
            double lon = goMap.locationManager.currentLocation.longitude;

            Debug.Log(lat + " " + lon);

            Room room = Connection.GetRoomByName("Menu");
            // Send request
            ISFSObject param = new SFSObject();
            param.PutDouble("lat", lat);
            param.PutDouble("lon", lon);

            ExtensionRequest request = new ExtensionRequest("map_servers", param);
            Connection.Send(request);
        }


        public override void OnExtensionResponse(BaseEvent evt)
        {
            // The spinner is hidden before any filtering, so every extension response clears it,
            // including commands this screen ignores.
            ScreenManager.HideSpinner();

            try
            {
                string _cmd = (string)evt.Params["cmd"];
                ISFSObject _paramOut = (SFSObject)evt.Params["params"];

                // Only these four commands are handled; any other command has no effect here
                // beyond hiding the spinner.
                List<string> cmds = new List<string> { "map_servers", "deploy_free_server", "deploy_purchased_server", "purchased_servers" };

                if (cmds.Contains(_cmd))
                {
                    // A false resp carries an error code in er, which is turned into a localized
                    // message popup.
                    if (_paramOut.GetBool("resp"))
                    {
                        switch (_cmd)
                        {
                            case "map_servers":
                                ISFSArray pins = _paramOut.GetSFSArray("data");
                                List<int> ids = new List<int>();

                                // Each pin's sid is collected so the full id list from this reply
                                // can be handed to goMap.ClearPins.
                                foreach (SFSObject _serv in pins)
                                {
                                    string sn = _serv.GetUtfString("sn");
                                    float slat = _serv.GetFloat("slat");
                                    float slon = _serv.GetFloat("slon");
                                    int sid = _serv.GetInt("sid");
                                    int status = _serv.GetInt("st");
                                    bool premium = _serv.GetBool("sp");
                                    int star = _serv.GetInt("sty");
                                    string shf = _serv.GetUtfString("shf");
                                    string shu = _serv.GetUtfString("shu");


                                    bool itsme = string.IsNullOrEmpty(shf) == false && shf.Equals(UserManager.Instance.FactionName) || string.IsNullOrEmpty(shu) == false && shu.Equals(UserManager.Instance.Nickname);
                                    ids.Add(sid);
                                }

                                goMap.ClearPins(ids);
                                break;
                            case "deploy_free_server":
                            case "deploy_purchased_server":
                                // After either kind of deploy succeeds, the map servers are
                                // requested again so the map reflects the new server.
                                RequestServers();
                                // A first deploy during the tutorial marks the tutorial done on
                                // the server, and accepting the success popup runs ActiveAllLater
                                // to restore the regular interface.
                                if (!UserManager.Instance.firstMapDone)
                                {
                                    SendDoneTurorial();

                                    UnityAction action = () =>
                                    {
                                        ActiveAllLater();
                                    };
                                    PopUp.Builder popUp = new PopUp.Builder(PopUpType.OneButton, "PopUp").SetMessage(MLManager.GetString("serverDeploymentSucceded")).SetButton(MLManager.GetString("accept"), action);
                                }
                                else
                                {
                                    PopUp.Builder popup = new PopUp.Builder(PopUpType.OneButton, "PopUp");
                                    popup.BuildGenericOneButtonPopUp(MLManager.GetString("serverDeploymentSucceded"));
                                    // Outside the tutorial, the purchased list is reloaded so it
                                    // reflects the deploy.
                                    RequestPurchasedServers();
                                }
                                break;
                            case "purchased_servers":
                                ISFSArray list = _paramOut.GetSFSArray("data");

                                // Old entries are destroyed before the list is rebuilt; Destroy
                                // takes effect at the end of the frame, so childCount stays fixed
                                // while the loop runs.
                                for (int i = 0; i < purchasedServersList.transform.childCount; i++)
                                {
                                    Destroy(purchasedServersList.transform.GetChild(i).gameObject);
                                }

                                // An empty list gets a centered placeholder text sized like a
                                // purchased-server item instead of entries.
                                if (list.Count == 0)
                                {
                                    GameObject txtGO = new GameObject("NothingToDeployText", typeof(Text));
                                    txtGO.transform.SetParent(purchasedServersList.transform, false);
                                    Text txtNoServs = txtGO.GetComponent<Text>();

                                    RectTransform txtRT = txtGO.GetComponent<RectTransform>();

                                    txtNoServs.alignment = TextAnchor.MiddleCenter;
                                    txtRT.sizeDelta = purchasedServerItem.GetComponent<RectTransform>().sizeDelta;

                                    txtRT.anchorMin = new Vector2(1, 0);
                                    txtRT.anchorMax = new Vector2(0, 1);
                                    txtRT.pivot = new Vector2(0, 0);
                                    txtNoServs.font = Resources.Load<Font>("Fonts/Squ721Rm");
                                    txtNoServs.text = MLManager.GetString("nothingToDeploy");

                                    // With nothing to deploy during the tutorial, the tutorial is
                                    // marked done and closed the same way OnBack does it.
                                    if (!UserManager.Instance.firstMapDone)
                                    {
                                        SendDoneTurorial();
                                        ActiveAllLater();
                                        Analytics.CustomEvent("endTutorial");
                                        Debug.Log("endTutorial");

                                    }
                                }
                                else
                                {
                                    foreach (SFSObject _purchServ in list)
                                    {
                                        GameObject go = Instantiate(purchasedServerItem);
                                        go.SetActive(true);
                                        go.transform.SetParent(purchasedServersList.transform, false);
                                        // Each entry holds its server data through
                                        // PurchasedServerItem, which DeployServer later reads back
                                        // from the selected toggle.
                                        go.GetComponent<PurchasedServerItem>().Initialize(this, _purchServ);

                                        if (!UserManager.Instance.firstMapDone)
                                        {

                                            // During the tutorial, any change of an item's toggle
                                            // reveals the deploy hint.
                                            go.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool a) { ActiveTouch(); });

                                        }
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        // A failure in any of the four commands shows the localized text for its
                        // numeric code.
                        int code = _paramOut.GetInt("er");
                        PopUp.Builder popup = new PopUp.Builder(PopUpType.OneButton, "PopUp");
                        popup.BuildGenericOneButtonPopUp(MLManager.GetString(code));

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed cast of the params, is only logged; the spinner
                // has already been hidden by then.
                Debug.Log("Exception handling response: " + ex.Message + " >>> " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Restores the normal interface after the first-map tutorial. Chat, the static bar buttons
        /// and the back button come back, firstMapDone is set and the tutorial screen is shown at
        /// its current slide. Condor_01 is hidden, and the screen is left at once through
        /// BackButton.BackImmediately.
        /// </summary>
        private void ActiveAllLater()
        {
            if (Chat.Instance != null)
            {
                Chat.Instance.gameObject.SetActive(true);
            }

            StaticBar.Instance.SetAllButtonsInteractable(true);
            BackButton.Instance.gameObject.SetActive(true);
            UserManager.Instance.firstMapDone = true;
            tutorialScreen.GetComponent<Tutorial>().SetActualSlide();
            tutorialScreen.gameObject.SetActive(true);

            Condor_01.Instance.gameObject.SetActive(false);

            BackButton.BackImmediately();
        }

        /// <summary>
        /// The flag is set before it is read, so the update_hacker request, sent to the Menu room,
        /// always reports map as true inside the tu object.
        /// </summary>
        private void SendDoneTurorial()
        {
            UserManager.Instance.firstMapDone = true;

            SFSObject _paramTutorial = new SFSObject();
            _paramTutorial.PutBool("map", UserManager.Instance.firstMapDone);
            ISFSObject _param = new SFSObject();
            _param.PutSFSObject("tu", _paramTutorial);

            SendExtensionRequest("update_hacker", _param, "Menu");
        }

        private void ActiveTouch()
        {
            touchTutorialDeploy.SetActive(true);
        }

        private void OnDestroy()
        {
            instance = null;
        }

        /// <summary>
        /// Registers the singleton and finds scene objects early; the orbit camera follows the
        /// avatar only when one exists in the scene.
        /// </summary>
        private void Awake()
        {
            instance = this;
            goMap = FindObjectOfType<BravaviaGOMap>();
            BravaviaMoveAvatar avatar = FindObjectOfType<BravaviaMoveAvatar>();
            if (avatar != null)
            {
                GetComponentInChildren<Camera>().GetComponent<GoShared.GOOrbit>().target = avatar.transform;
            }
        }

        /// <summary>
        /// Applies shared sprites and localized text, and wires the shop button to open the premium
        /// shop on its servers tab.
        /// </summary>
        private void Start()
        {
            itemsContainer.sprite = Utils.AssetBundles.Panel01;
            shopButton.image.sprite = Utils.AssetBundles.Panel03;
            shopButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.ShopMiniIcon;
            deployButton.image.sprite = Utils.AssetBundles.Button01;
            deployButton.GetComponentInChildren<Text>().text = MLManager.GetString("deploy", true);

            Hashtable args = new Hashtable();
            args.Add("tab", "servers");

            shopButton.onClick.AddListener(delegate { ScreenManager.Instance.GoToScreen(ScreenId.ShopPremium, args); });
            // While the tutorial is unfinished, the item hint and the back button are shown.
            if (!UserManager.Instance.firstMapDone)
            {
                touchTutorialItem.SetActive(true);
                BackButton.Instance.gameObject.SetActive(true);
            }
            deployButton.onClick.AddListener(delegate
            {
                if (!UserManager.Instance.firstMapDone)
                {
                    Analytics.CustomEvent("installServerTutorial");
                    Debug.Log("installServerTutorial");
                }
                // Called without a name, so it either asks for a selection or opens the name
                // popup.
                DeployServer();
            });
        }

        /// <summary>
        /// The reply arrives in the purchased_servers case of OnExtensionResponse.
        /// </summary>
        private void RequestPurchasedServers()
        {
            SendExtensionRequest("purchased_servers", new SFSObject(), "Menu");
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Runs on entering the screen. It hides the static bar, loads the purchased list and shows
        /// the shop button only once the tutorial is done.
        /// </summary>
        protected override void CustomInitialize()
        {
            Debug.Log("Finalizaaaaaaaaaaaaaaaaaaar ");
            StaticBar.Instance.gameObject.SetActive(false);

            RequestPurchasedServers();

            shopButton.gameObject.SetActive(UserManager.Instance.firstMapDone);
        }

        /// <summary>
        /// Brings the static bar back, checking for null since the bar may already be gone when
        /// this screen closes.
        /// </summary>
        protected override void CustomFinalize()
        {
            if(StaticBar.Instance != null)
            {
                StaticBar.Instance.gameObject.SetActive(true);
            }
            Debug.Log("Finalizaaaaaaaaaaaaaaaaaaar ");
        }

        /// <summary>
        /// Leaving during the tutorial marks it done on the server and restores the interface;
        /// outside the tutorial, Back adds nothing here.
        /// </summary>
        public override void OnBack()
        {
            if (!UserManager.Instance.firstMapDone)
            {
                SendDoneTurorial();
                ActiveAllLater();
                Analytics.CustomEvent("endTutorial");
                Debug.Log("endTutorial");
            }          
        }
        #endregion
    }
}
