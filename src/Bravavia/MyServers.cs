/*
 * Lists the player's hacked servers in a scrolling toggle list that is filled page by page from
 * the server. Entering the screen clears the list and requests the first page. Each servers_hacked
 * reply stores totals, tags every server with its owner and appends items, and scrolling near the
 * bottom asks for the next page using the current item count as the offset. The isFetching flag
 * blocks overlapping page requests and is cleared after any response. Buttons open the deploy map,
 * the location map or the edit screen for the switched-on item, and conquest errors are shown
 * here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Bravavia
{
    public class MyServers : Screen, IBeginDragHandler, IScrollHandler
    {

        #region "Tournament"
        /// <summary>
        /// Shows the user's tournament points, set once in Start.
        /// </summary>
        [Space(5)]
        [Header("Tournament")]
        [SerializeField] private Text tournamentPoints;
        #endregion

        #region "Private Properties"
        [SerializeField] Image serversContainer;
        [SerializeField] GameObject serversList;
        [SerializeField] Button deployServerButton;
        [SerializeField] Image smithButton;
        [SerializeField] ScrollRect serverScroll;
        [SerializeField] ServerInfo serverInfo;
        private Text noServersText;
        /// <summary>
        /// True from sending a page request until the next extension response, so scrolling does
        /// not send duplicate requests.
        /// </summary>
        private bool isFetching = false;
        /// <summary>
        /// Total number of hacked servers reported in nos; paging stops once the list holds this
        /// many items.
        /// </summary>
        private int hackedServersCount = 0;
        [SerializeField] GameObject serverItem;
        [SerializeField] GameObject InfoGralServer;
        [SerializeField] Image infoButton;
        #endregion

        #region Public Properties
        /// <summary>
        /// Totals from the latest servers_hacked reply; quantityServers mirrors hackedServersCount.
        /// </summary>
        public int quantityServers;
        public long totalearned;
        public long totalPC;
        public long totalearnedU;
        public long totalPCU;
        #endregion

        #region "Public Methods"
        public void UpdateServerInfo(SFSObject data)
        {
            serverInfo.UpdateData(data);
        }

        public override void OnExtensionResponse(BaseEvent evt)
        {
            try
            {

                // Base handling runs before this screen's own commands.
                base.OnExtensionResponse(evt);

                string cmd = (string)evt.Params["cmd"];
                ISFSObject data = (SFSObject)evt.Params["params"];
                bool hasRes = data.GetBool("resp");


                switch (cmd)
                {
                    case "servers_hacked":

                        if (hasRes)
                        {
                            SFSArray hackedServers = (SFSArray)data.GetSFSArray("data");
                            totalearned = data.GetLong("tvc");
                            totalearnedU = data.GetLong("tvcu");
                            totalPC = data.GetLong("tcp");
                            totalPCU = data.GetLong("tcpu");
                            hackedServersCount = data.GetInt("nos");

                            // Each server gets the reply's ts value and an owner tag: ot faction
                            // with the faction name when the user belongs to one, otherwise ot
                            // hacker with the nickname.
                            foreach (SFSObject serverData in hackedServers)
                            {
                                serverData.PutInt("ts", data.GetInt("ts"));
                                string owner = string.IsNullOrEmpty(UserManager.Instance.FactionName) ? "hacker" : "faction";
                                serverData.PutUtfString("ot", owner);
                                serverData.PutUtfString("on", owner.Equals("faction") ? UserManager.Instance.FactionName : UserManager.Instance.Nickname);
                            }

                            InitializeServers(hackedServers);
                            if (Args.Contains("serverId"))
                            {
                                for (int i = 0; i < hackedServers.Size(); i++)
                                {
                                    if (hackedServers.GetSFSObject(i).GetInt("sid").ToString() == Args["serverId"].ToString())
                                    {
                                    }
                                }
                                // Args is cleared after the first servers_hacked reply that
                                // carries serverId, so later pages no longer see it.
                                Args.Clear();
                            }
                        }
                        else
                        {
                            int code = data.GetInt("er");
                            PopUp.Builder popup = new PopUp.Builder(PopUpType.OneButton, "PopUp");
                            popup.BuildGenericOneButtonPopUp(MLManager.GetString(code));
                        }
                        break;
                    case "conquest":
                        if (!hasRes)
                        {
                            int code = data.GetInt("er");
                            // Error 20 opens the conquest match lobby only when a room in group
                            // conquestLobby is joined, and 203 adds the serverAlreadyLost text to
                            // its message.
                            switch (code)
                            {
                                case 20:
                                    if (Connection.JoinedRooms.Where(x => x.GroupId == "conquestLobby").FirstOrDefault() != null)
                                    {
                                        ScreenManager.Instance.GoToScreen(ScreenId.ConquestMatchLobby);
                                    }
                                    break;
                                case 203:
                                    new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(code) + "\n" + MLManager.GetString("serverAlreadyLost"));
                                    break;
                                default:
                                    new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(code));
                                    break;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message + " " + ex.StackTrace);
            }
            finally
            {
                // Cleared after every response, including unrelated commands and failures, so the
                // next scroll can request again.
                isFetching = false;
            }
        }

        public override void OnBack()
        {
            // Back clears the list so the next entry starts from an empty list.
            ResetScreen();
        }

        public void TournamentBtn()
        {
            PopUp.Builder popup = new PopUp.Builder(PopUpType.OneButton, "PopUp");
            popup.BuildGenericOneButtonPopUp(MLManager.GetString("TournamentIconDescription"));
        }

        public void DeployServer()
        {
            ScreenManager.Instance.GoToScreen(ScreenId.MyServerMap);
        }

        /// <summary>
        /// Passes the switched-on item's slat and slon as the lat and lon arguments of the location
        /// map screen.
        /// </summary>
        public void ViewServerLocation()
        {
            Toggle activeToggle = serversList.GetComponentsInChildren<Toggle>()
                .Where(x => x.isOn)
                .FirstOrDefault();

            ServerItem servData = activeToggle.GetComponent<ServerItem>();

            Hashtable args = new Hashtable();
            args.Add("lat", servData.Data.GetDouble("slat"));
            args.Add("lon", servData.Data.GetDouble("slon"));

            Debug.Log(servData.Data.GetUtfString("sn"));
            Debug.Log(servData.Data.GetDouble("slon"));
            Debug.Log(servData.Data.GetDouble("slat"));

            ScreenManager.Instance.GoToScreen(ScreenId.ViewServerLocationMap, args);
        }

        public void EditServer()
        {
            Toggle activeToggle = serversList.GetComponentsInChildren<Toggle>()
                .Where(x => x.isOn)
                .FirstOrDefault();

            ServerItem servData = activeToggle.GetComponent<ServerItem>();
            Hashtable args = new Hashtable();
            // The whole server data object is handed to the edit screen under serverData.
            args.Add("serverData", servData.Data);
            ScreenManager.Instance.GoToScreen(ScreenId.MyServerEdit, args);
        }

        public void OnBeginDrag(PointerEventData data)
        {
            Debug.Log("They started dragging " + name);
        }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Zeroing the total and resetting the list makes RequestHackedServers see no items, so it
        /// asks for offset 0.
        /// </summary>
        protected override void CustomInitialize()
        {
            hackedServersCount = 0;
            ResetScreen();
            RequestHackedServers();
        }

        protected override void CustomFinalize()
        {
            InfoGralServer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Besides setting sprites, this registers ItemScrolled on the scroll view, which drives
        /// paging.
        /// </summary>
        private void Start()
        {
            tournamentPoints.text = UserManager.Instance.TournamenPoints.ToString();

            deployServerButton.image.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonDeployServer");

            smithButton.sprite = Utils.AssetBundles.Panel03;
            smithButton.type = Image.Type.Sliced;
            smithButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.HelpIcon;

            infoButton.sprite = Utils.AssetBundles.Panel03;
            infoButton.type = Image.Type.Sliced;
            infoButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.InfoIcon;

            isFetching = false;
            serverScroll.onValueChanged.AddListener(ItemScrolled);

            serversContainer.sprite = Utils.AssetBundles.Panel01;
            serversContainer.type = Image.Type.Sliced;
        }

        /// <summary>
        /// value.y is the ScrollRect's normalized vertical position, 1 at the top and 0 at the
        /// bottom. At 0.4 or lower, with no request in flight, the next page is requested.
        /// </summary>
        private void ItemScrolled(Vector2 value)
        {
            double scroll = System.Math.Round((1f - value.y) * 10);
            if (value.y <= 0.4 && !isFetching)
            {
                RequestHackedServers();
            }
        }

        /// <summary>
        /// Removes the server items and the placeholder. DetachChildren then empties the list at
        /// once, because Destroy only takes effect at frame end and a count taken right after would
        /// still find the old items.
        /// </summary>
        private void ResetScreen()
        {
            ServerItem[] items = serversList.GetComponentsInChildren<ServerItem>();
            foreach (ServerItem item in items)
            {
                Destroy(item.gameObject);
            }
            if (noServersText != null)
            {
                Destroy(noServersText.gameObject);
                noServersText = null;
            }
            serversList.transform.DetachChildren();
        }

        /// <summary>
        /// Builds a centered text sized like a server item and keeps it in noServersText so a later
        /// page or ResetScreen can remove it.
        /// </summary>
        private void ShowNoServersMessage()
        {
            GameObject go = new GameObject("NoServersConqueredText", typeof(RectTransform));
            go.transform.SetParent(serversList.transform, false);
            go.GetComponent<RectTransform>().sizeDelta = serverItem.GetComponent<RectTransform>().sizeDelta;
            Text txt = go.AddComponent<Text>();
            txt.text = MLManager.GetString("noServersConquered");
            txt.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
            txt.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
            txt.GetComponent<RectTransform>().pivot = new Vector2(0, 0);
            txt.alignment = TextAnchor.MiddleCenter;
            txt.font = Resources.Load<Font>("Fonts/Squ721Rm");
            noServersText = txt;
        }

        /// <summary>
        /// The offset is the number of items already shown and the page size is 10. With a total of
        /// 23, it asks for of 10 when 10 items are shown and of 20 at 20, and sends nothing at 23.
        /// The count == 0 test lets the first request go out before any total is known.
        /// </summary>
        private void RequestHackedServers()
        {
            int count = serversList.GetComponentsInChildren<ServerItem>().Count();
            if (count == 0 || count < hackedServersCount)
            {
                isFetching = true;
                ISFSObject data = new SFSObject();
                data.PutInt("li", 10);
                data.PutInt("of", count);
                ExtensionRequest request = new ExtensionRequest("servers_hacked", data);
                Connection.Send(request);
            }
        }

        /// <summary>
        /// Clones the template and parents it without keeping its world position, so it takes the
        /// list's layout; it hands the item its data before setting the toggle.
        /// </summary>
        private ServerItem InstantiateServerItem(SFSObject data, bool isOn)
        {
            GameObject entry = Instantiate(serverItem);
            entry.SetActive(true);
            entry.transform.SetParent(serversList.transform, false);
            entry.GetComponent<ServerItem>().Initialize(this, data);
            entry.GetComponent<Toggle>().isOn = isOn;
            return entry.GetComponent<ServerItem>();
        }

        /// <summary>
        /// An empty page hides the info panel and shows the placeholder once; a non-empty page
        /// removes the placeholder, shows the panel and appends every server.
        /// </summary>
        private void InitializeServers(SFSArray hackedServers)
        {
            if (hackedServers.Size() == 0)
            {
                serverInfo.gameObject.SetActive(false);
                if (noServersText == null)
                {
                    ShowNoServersMessage();
                }
                quantityServers = hackedServersCount;
            }
            else
            {
                if (noServersText != null)
                {
                    Destroy(noServersText.gameObject);
                }
                serverInfo.gameObject.SetActive(true);
                List<SFSObject> hackedServerList = new List<SFSObject>();
                for (int i = 0; i < hackedServers.Size(); i++)
                {
                    hackedServerList.Add((SFSObject)hackedServers.GetSFSObject(i));
                }

                foreach (SFSObject server in hackedServerList)
                {
                    // Only the first server of each received page starts switched on.
                    ServerItem instance = InstantiateServerItem(server, hackedServerList.IndexOf(server) == 0);
                }

                quantityServers = hackedServersCount;
            }
        }

        /// <summary>
        /// Opens the general server info panel, which CustomFinalize hides again.
        /// </summary>
        public void InfoGralPopUp()
        {
            InfoGralServer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Forwards wheel scrolling to the ScrollRect so scrolling over this object still moves the
        /// list and can reach ItemScrolled.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            serverScroll.OnScroll(eventData);
        }

        #endregion
    }
}
