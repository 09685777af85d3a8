/*
 * Drives the panel that describes one map site and lets the player hack it, defend it or claim a
 * reward there, using extension requests to the game server. UpdateData takes the site object sent
 * by the server and stores it with its id. It then fills every label, colours the status bar and
 * starts a once-per-second cooldown tick that keeps the hack button locked until the tick reaches
 * zero. Hack sends the player into the tutorial, straight into a conquest request, or through a
 * proximity check whose successful "server_near" reply opens avatar selection. OnExtensionResponse
 * handles the site data, proximity and reward replies, and OnEnable and OnDisable add and remove
 * the listeners as a pair.
 */
using Bravavia.Serializable;
using GoShared;
using Newtonsoft.Json;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Bravavia
{
    public class ServerInfo : SFSEventListener
    {
        /// <summary>
        /// Values match the integer sent under "st". The cast in UpdateData does not check it, so
        /// any other value skips every colour case and still builds a "statusText" key from its
        /// number.
        /// </summary>
        internal enum ServerStatus
        {
            InBattle = 1,
            Hacked = 2,
            Free = 3,
        }

        [SerializeField]
        private GameObject serverInfoContainer;

        [SerializeField]
        private Text serverNameText;

        [SerializeField]
        private Text serverHackedByText;

        [SerializeField]
        private Image serverMask;

        [SerializeField]
        private Image serverImage;

        [SerializeField]
        private Image statusBar;

        [SerializeField]
        private Text statusText;

        [SerializeField]
        private Image vcIcon;

        [SerializeField]
        private Text vcText;

        [SerializeField]
        private Image pcIcon;

        [SerializeField]
        private Text pcText;

        [SerializeField]
        private Image avatIcon;

        [SerializeField]
        private Text playersQuantity;

        [SerializeField]
        private Button hackButton;

        [SerializeField]
        private Button playersButton;

        [SerializeField]
        private Button giftButton;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Image playersCountBackground;

        [SerializeField]
        private Text playersCountText;

        [SerializeField]
        private Text levelText;

        [SerializeField]
        private GameObject serverRewardButton;

        [SerializeField]
        private GameObject touchtutorial;

        [SerializeField]
        private Text maxinVsPlayer;

        private Animator anim;

        /// <summary>
        /// The last site object given to UpdateData. OnRoomJoin, EnterServer and GoToSelectAvatar
        /// read it, so they need UpdateData to have run first.
        /// </summary>
        private ISFSObject data;

        /// <summary>
        /// The site id taken from "sid". It stays 0 until UpdateData runs, and both reward methods
        /// return early while it is 0.
        /// </summary>
        private int lastServerID;

        /// <summary>
        /// The base address; the site's "si" value is appended to it to download the site image.
        /// </summary>
        private string url = SFSManager.serverImagesUrl;

        /// <summary>
        /// Seconds left before the site can be hacked. UpdateData sets it and UpdateCooldown counts
        /// it down.
        /// </summary>
        private long serverCooldown;

        private int remainingSeconds;

        private bool serverDataCalled = false;

        /// <summary>
        /// serverStatus, ownerType and ownerName are kept from UpdateData because Hack and
        /// ChangeHackButtonLabel read them later.
        /// </summary>
        private ServerStatus serverStatus;

        private string ownerType;

        private string ownerName;

        private void Awake()
        {
            // The labels start blank until the first UpdateData fills them.
            serverHackedByText.text = string.Empty;
            serverNameText.text = string.Empty;
            pcText.text = string.Empty;
            vcText.text = string.Empty;
        }

        public void UpdateData(ISFSObject data)
        {
            this.data = data;
            lastServerID = data.GetInt("sid");
            Debug.Log("SERVERINFO " + data.ToJson());
            // Stops the tick started for a previously shown site. Without this, two repeating
            // invokes would each decrement serverCooldown, so it would count down twice per
            // second.
            base.CancelInvoke("UpdateCooldown");
            serverStatus = (ServerStatus)data.GetInt("st");
            ownerType = data.GetUtfString("ot");
            ownerName = data.GetUtfString("on");
            string title = data.GetUtfString("sn");
            string src = data.GetUtfString("si");
            long lastCaptureEarning = data.GetLong("scp");
            long vcPerHour = data.GetLong("svcph");
            int lowestLevel = data.GetInt("sbl");
            int highestLevel = data.GetInt("stl");
            int maxPlayers = data.GetInt("mp");
            // For example, mp 5 shows "5vs5".
            maxinVsPlayer.text = maxPlayers + "vs" + maxPlayers;

            // Shows the allowed level range. For example, sbl 3 and stl 7 give "Level: 3-7", with
            // the label localized.
            levelText.text = MLManager.GetString("Level") + ": " + lowestLevel + "-" + highestLevel;
            Debug.Log("Server color!" + serverStatus);
            switch (serverStatus)
            {
                case ServerStatus.InBattle:
                    statusBar.color = new Color32(255, 60, 60, 255);
                    Debug.Log("ReD");
                    break;
                case ServerInfo.ServerStatus.Hacked:
                    statusBar.color = new Color32(60, 199, 255, 255);
                    {
                        Debug.Log("blue");
                    }
                    break;
                case ServerStatus.Free:
                    statusBar.color = new Color32(50, 193, 74, 250);
                    break;
            }
            Sprite sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ImageServerDefault");
            // The image address is url followed by the "si" value. The default sprite from the
            // menu bundle is passed along with the target image.
            StartCoroutine(Utils.DownloadImage(url + src, serverImage, sprite));
            // Copied into static DataUser fields, which outlive this panel.
            DataUser.serverPC = lastCaptureEarning.ToString();
            DataUser.serverName = title;
            serverNameText.text = title.ToUpper();
            // The status label key is built from the enum number; for example, Hacked gives
            // "statusText2".
            statusText.text = MLManager.GetString("statusText" + (int)serverStatus);
            serverHackedByText.gameObject.SetActive(true);

            if (string.IsNullOrEmpty(ownerType))
            {
                serverHackedByText.gameObject.SetActive(false);
            }
            else
            {
                // An owner type of "hacker" gets the hacker label, and any other non-empty type is
                // labelled as a faction.
                string text = "hacker".Equals(ownerType) ? MLManager.GetString("hacker") : MLManager.GetString("faction");
                serverHackedByText.text = (text + ": " + ownerName).ToUpper();
            }
            vcText.text = vcPerHour + " " + MLManager.GetString("vc");
            pcText.text = lastCaptureEarning + " " + MLManager.GetString("cp");
            serverCooldown = data.GetInt("sc");
            Debug.Log("serverLastBattle sec--" + serverCooldown);
            // The remaining cooldown is the server's "sc" seconds minus the time passed since its
            // "ts" timestamp, clamped to the range 0 to sc. For example, sc 300 with ts 120
            // seconds ago gives 180. A ts ahead of the local clock would give more than sc and is
            // cut back to 300, and a ts far in the past gives 0.
            serverCooldown = (int)Mathf.Clamp(serverCooldown - (Utils.Time.CurrentUnixTime - data.GetInt("ts")), 0f, (float)serverCooldown);
            Debug.Log("serverLastBattle " + serverCooldown);
            // A positive remainder locks the button with the formatted time and starts the
            // one-second tick. At 0, the label is set right away from ownership and status.
            if (serverCooldown > 0)
            {
                ChangeHackButtonStatus(true, Utils.Time.Format((int)serverCooldown));
                base.InvokeRepeating("UpdateCooldown", 0f, 1f);
            }
            else
            {
                ChangeHackButtonLabel();
            }

            // Every site update also asks the server whether a reward is available at this site.
            CheckServerReward();
        }

        public void Hack()
        {
            // The emulator check runs only when this panel is the current screen and both
            // first-time flags are set. If the settings ask for the check and the device is an
            // emulator, the method returns without sending anything.
            if (ScreenManager.Instance.CurrentScreen.Id == ScreenId.ServerInfo)
            {
                if (UserManager.Instance.firstAvatarsDone && UserManager.Instance.firstMapDone)
                {
                    var setting = JsonConvert.DeserializeObject<Serializable.Settings>(AssetBundlesManager.GetAsset<TextAsset>("jsons", "settings.json").text);
                    if (setting.checkEmulator == true)
                    {
                        if (Utils.IsEmulator() == true)
                        {
                            Debug.Log("Es emulador !!!!!!!!!!!!!!");
                            return;
                        }
                        else
                        {
                            Debug.Log("No Es emulador !!!!!!!!!!!!!!!!!!!!!!");
                        }
                    }
                }
            }
            // Before the first battle, pressing hack only logs an analytics event and sends the
            // "tutorial" request.
            if (!UserManager.Instance.firstBattleDone)
            {
                Analytics.CustomEvent("hackButtonTutorial", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname },
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
                });
                Debug.Log("hackButtonTutorial");
                ISFSObject inputData = new SFSObject();
                SendExtensionRequest("tutorial", inputData, "Menu");

            }
            else
            {
                // When the first battle is done but firstMapDone is false, pressing hack does
                // nothing.
                if (UserManager.Instance.firstMapDone)
                {
                    // && binds tighter than ||, so this condition reads: owned by the player's
                    // faction, or owned by the player as hacker. An owned site is entered
                    // directly, and any other site first goes through the "server_near" proximity
                    // check. ChangeHackButtonLabel locks the button on owned sites unless they are
                    // in battle, so from the button this direct path is reached only for owned
                    // sites in battle.
                    if (ownerType == "faction" && ownerName == UserManager.Instance.FactionName ||
                    ownerType == "hacker" && ownerName == UserManager.Instance.Nickname)
                    {
                        EnterServer();
                    }
                    else
                    {
                        IsNear();
                    }
                }
            }

        }

        public override void OnRoomJoin(BaseEvent evt)
        {
            // Only joining a room of the "conquestLobby" group opens the match lobby, and only once
            // UpdateData has given this panel a site; other joins are left to their own callers.
            Room room = (Room)evt.Params["room"];
            if (room.GroupId == "conquestLobby" && data != null)
            {
                Hashtable parameters = new Hashtable();
                // The lobby title is built from the stored site data.
                parameters.Add("serverName", data.GetUtfString("sn") + " (" + MLManager.GetString("Level") +
                    ": " + data.GetInt("sbl") + "-" + data.GetInt("stl") + ") " + data.GetInt("mp") +
                    "vs" + data.GetInt("mp"));
                // With sn "North", sbl 3, stl 7 and mp 5, the title is "North (Level: 3-7) 5vs5",
                // which matches what UpdateData shows.
                ScreenManager.Instance.GoToScreen(ScreenId.ConquestMatchLobby, parameters, true);
            }
        }

        public override void OnExtensionResponse(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            SFSObject resObj = (SFSObject)evt.Params["params"];
            var resp = resObj.GetBool("resp");
            // Replies to any other command, such as "conquest" or "tutorial", are ignored here.
            List<string> responseValid = new List<string> { "server_data", "server_near", "server_reward" };

            if (responseValid.Contains(cmd))
            {
                if (resp)
                {
                    switch (cmd)
                    {
                        case "server_data":
                            // A server_data reply is used only while serverDataCalled is set.
                            // Clearing the flag makes later server_data replies be ignored until
                            // it is set again. The nested "data" object then goes through
                            // UpdateData like any other site update.
                            if (serverDataCalled == true)
                            {
                                CheckServerReward();
                                serverDataCalled = false;
                                data = ((SFSObject)evt.Params["params"]).GetSFSObject("data");
                                UpdateData(data);
                            }

                            break;
                        case "server_near":
                            // A successful proximity check sent by IsNear opens avatar selection
                            // for this site.
                            GoToSelectAvatar();
                            break;
                        case "server_reward":
                            string action = resObj.GetUtfString("ac");
                            // A successful "consume" shows the amount and adds it to the local
                            // Virtcoins total. A successful "check" shows the reward button.
                            if (action.Equals("consume"))
                            {
                                var amount = resObj.GetInt("amount");

                                var popUp = new PopUp.Builder(PopUpType.OneButton, "PopUp");
                                popUp.BuildGenericOneButtonPopUp(MLManager.GetString("serverReward") + ": " + amount + " Virtcoins");
                                UserManager.Instance.Virtcoins += amount;
                            }
                            else
                            {
                                if (serverRewardButton != null)
                                    serverRewardButton.SetActive(true);
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // On failure, the "er" code picks the reaction: 227 hides the reward button,
                    // 226 is handled below, and any other code shows its localized message in a
                    // popup.
                    var errorCode = resObj.GetInt("er");
                    switch (errorCode)
                    {
                        case 227:
                            if (serverRewardButton != null)
                                serverRewardButton.SetActive(false);
                            break;
                        case 226:
                            string action = resObj.GetUtfString("ac");
                            // For a "check" request, 226 still shows the reward button and stops
                            // there.
                            if (action.Equals("check"))
                            {
                                if (serverRewardButton != null)
                                    serverRewardButton.SetActive(true);
                                return;
                            }

                            // For "consume", 226 shows how long remains. "ts" is compared as
                            // milliseconds since the Unix epoch against the current time converted
                            // the same way, and the difference is divided by 1000 with the
                            // remainder dropped. For example, a ts 90,500 ms ahead shows 90
                            // seconds.
                            var currentTimeDT = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
                            var ts = StaticBar.DateTimeHelpers.ToMillisecondsSinceUnixEpoch(currentTimeDT);
                            var timeLeft = Utils.Time.Format((int)((resObj.GetLong("ts") - ts) / 1000));

                            string totalText = MLManager.GetString(errorCode) + ": " + timeLeft;
                            var popUp = new PopUp.Builder(PopUpType.OneButton, "PopUp");
                            popUp.BuildGenericOneButtonPopUp(totalText);
                            break;
                        default:
                            var popUpDefault = new PopUp.Builder(PopUpType.OneButton, "PopUp");
                            popUpDefault.BuildGenericOneButtonPopUp(MLManager.GetString(resObj.GetInt("er")));
                            break;
                    }
                }
            }

        }

        private void IsNear()
        {
            // Without a LocationManager in the scene the request sends 0,0 as coordinates. The
            // same fallback appears in every method here that reads the location.
            LocationManager location = FindObjectOfType<LocationManager>();
            double latitude = 0, longitude = 0;

            if (location != null)
            {
                latitude = location.currentLocation.latitude;
                longitude = location.currentLocation.longitude;
            }

            ISFSObject inputData = new SFSObject();
            inputData.PutDouble("lat", latitude);
            inputData.PutDouble("lon", longitude);
            // The reply arrives in OnExtensionResponse as "server_near", which opens avatar
            // selection only when resp is true.
            inputData.PutInt("server_id", lastServerID);

            Debug.Log("Server:   " + inputData.ToJson());
            SendExtensionRequest("server_near", inputData, null);
        }

        public void PlayersInside()
        {
        }

        public void GetServerReward()
        {
            // 0 means UpdateData has not yet given a site id, so no request is sent.
            if (lastServerID == 0)
                return;

            LocationManager location = FindObjectOfType<LocationManager>();
            double latitude = 0, longitude = 0;

            if (location != null)
            {
                latitude = location.currentLocation.latitude;
                longitude = location.currentLocation.longitude;
            }

            ISFSObject inputData = new SFSObject();
            inputData.PutDouble("lat", latitude);
            inputData.PutDouble("lon", longitude);
            // The "consume" action claims the reward. OnExtensionResponse then shows either the
            // amount or the time left.
            inputData.PutUtfString("ac", "consume");
            inputData.PutInt("server_id", lastServerID);

            Debug.Log("Server Reward:   " + inputData.ToJson());
            SendExtensionRequest("server_reward", inputData, "Menu");
        }

        public void CheckServerReward()
        {
            // No check is sent before the first map is done, nor before a site id is known.
            if (!UserManager.Instance.firstMapDone)
                return;

            if (lastServerID == 0)
                return;

            LocationManager location = FindObjectOfType<LocationManager>();
            double latitude = 0, longitude = 0;

            if (location != null)
            {
                latitude = location.currentLocation.latitude;
                longitude = location.currentLocation.longitude;
            }

            ISFSObject inputData = new SFSObject();
            inputData.PutDouble("lat", latitude);
            inputData.PutDouble("lon", longitude);
            // The "check" action only asks whether a reward exists, and the reply shows or hides
            // serverRewardButton.
            inputData.PutUtfString("ac", "check");
            inputData.PutInt("server_id", lastServerID);

            Debug.Log("Check Server Reward:   " + inputData.ToJson());
            SendExtensionRequest("server_reward", inputData, "Menu");
        }

        public void Close()
        {
            if (serverRewardButton != null)
                serverRewardButton.SetActive(false);
            // anim is assigned in Start, so Close and DeployInfo need Start to have run.
            anim.SetBool("Deploy", false);
            touchtutorial.gameObject.SetActive(false);
            NewMenu.Instance.CloseColider();
        }

        public void DeployInfo()
        {
            anim.SetBool("Deploy", true);
            // The touch hint shows only before the first battle.
            touchtutorial.gameObject.SetActive(!UserManager.Instance.firstBattleDone);

        }

        /// <summary>
        /// Called once per second by the InvokeRepeating in UpdateData. For example, with 2 seconds
        /// left, the first tick shows 1 and the next tick reaches 0, stops the repeat and sets the
        /// final label.
        /// </summary>
        private void UpdateCooldown()
        {
            serverCooldown--;
            if (serverCooldown > 0)
            {
                ChangeHackButtonStatus(true, Utils.Time.Format((int)serverCooldown));
            }
            else
            {
                base.CancelInvoke("UpdateCooldown");
                ChangeHackButtonLabel();
            }
        }

        private void ChangeHackButtonStatus(bool blocked, string text)
        {
            hackButton.interactable = !blocked;
            // Index 1 of the button's images, inactive ones included, is the overlay that Start
            // skins with Panel03, and index 2 carries the lock icon. Changing the button's
            // hierarchy shifts these indices.
            hackButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(blocked);
            hackButton.GetComponentInChildren<Text>().text = text;
        }

        private void OnEnable()
        {
            // Paired with RemoveListeners in OnDisable, so each enable adds the listeners once.
            AddListeners();
            // Every enable starts with a disabled "hack" button and a hidden overlay until
            // UpdateData sets the real state.
            hackButton.interactable = false;
            hackButton.GetComponentInChildren<Text>().text = MLManager.GetString("hack");
            hackButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(false);
        }

        private void Start()
        {
            anim = GetComponent<Animator>();

            // For each icon holder, its own Image gets a panel sprite and the second Image in its
            // hierarchy gets the icon.
            serverInfoContainer.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
            serverInfoContainer.GetComponent<Image>().type = Image.Type.Sliced;

            vcIcon.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            vcIcon.GetComponent<Image>().type = Image.Type.Sliced;
            vcIcon.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.VCIcon;

            pcIcon.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            pcIcon.GetComponent<Image>().type = Image.Type.Sliced;
            pcIcon.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.PCIcon;

            giftButton.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            giftButton.GetComponent<Image>().type = Image.Type.Sliced;
            var referencedImages = giftButton.GetComponentsInChildren<Image>();
            // The gift and close buttons get an icon only when they have a second Image.
            if (referencedImages.Length > 1)
                referencedImages[1].sprite = Utils.AssetBundles.IconReward;

            closeButton.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            closeButton.GetComponent<Image>().type = Image.Type.Sliced;
            referencedImages = closeButton.GetComponentsInChildren<Image>();
            if (referencedImages.Length > 1)
                referencedImages[1].sprite = Utils.AssetBundles.CloseIcon;

            hackButton.image.sprite = Utils.AssetBundles.Button01;
            hackButton.image.type = Image.Type.Sliced;

            avatIcon.sprite = Utils.AssetBundles.Panel03;
            avatIcon.type = Image.Type.Sliced;
            avatIcon.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.AvatarLimitIcon;

            hackButton.GetComponentsInChildren<Image>(true)[1].sprite = Utils.AssetBundles.Panel03;
            hackButton.GetComponentsInChildren<Image>(true)[1].type = Image.Type.Simple;

            hackButton.GetComponentsInChildren<Image>(true)[2].sprite = Utils.AssetBundles.LockIcon;

            // Before the first battle, an analytics event is logged and the gift button is hidden.
            if (!UserManager.Instance.firstBattleDone)
            {
                Analytics.CustomEvent("serverSelectedTutorial", new Dictionary<string, object>
                {
                { "user_name", UserManager.Instance.Nickname },
                { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
                giftButton.gameObject.SetActive(false);
                Debug.Log("SERVER PRESSED");
            }

        }

        private void OnDisable()
        {
            RemoveListeners();
            // Stops the cooldown tick; the next UpdateData restarts it from the server values.
            base.CancelInvoke("UpdateCooldown");
        }

        private void EnterServer()
        {
            // Any running matchmaking search is cancelled before the conquest request is sent.
            MatchmakingManager.Instance.CancelSearch(false);
            ISFSObject inputData = new SFSObject();

            LocationManager location = FindObjectOfType<LocationManager>();
            double latitude = 0, longitude = 0;

            if (location != null)
            {
                latitude = location.currentLocation.latitude;
                longitude = location.currentLocation.longitude;
            }

            inputData.PutDouble("lat", latitude);
            inputData.PutDouble("lon", longitude);
            // Uses the id from the stored data, so UpdateData must have run first.
            inputData.PutInt("server_id", data.GetInt("sid"));

            SendExtensionRequest("conquest", inputData, "Menu");
        }

        private void GoToSelectAvatar()
        {
            LocationManager location = FindObjectOfType<LocationManager>();
            double latitude = 0, longitude = 0;

            if (location != null)
            {
                latitude = location.currentLocation.latitude;
                longitude = location.currentLocation.longitude;
            }
            Hashtable parameters = new Hashtable();
            // SelectAvatar receives the site id and the current position, which is 0,0 without a
            // LocationManager.
            parameters.Add("toConquer", true);
            parameters.Add("serverId", data.GetInt("sid"));
            parameters.Add("lat", latitude);
            parameters.Add("lon", longitude);
            ScreenManager.Instance.GoToScreen(ScreenId.SelectAvatar, parameters, true);
        }

        private void ChangeHackButtonLabel()
        {
            // blocked means the player owns the site, either through their faction or as the named
            // hacker. Owned sites get the "Defend" label and others get "hack". The button locks
            // only for an owned site that is not in battle: owned and InBattle gives an active
            // Defend button, owned and Hacked or Free gives a locked one, and any unowned site
            // gives an active hack button.
            bool blocked = ("faction".Equals(ownerType) && ownerName.Equals(UserManager.Instance.FactionName)) ||
                ("hacker".Equals(ownerType) && ownerName.Equals(UserManager.Instance.Nickname));
            string text = blocked ? "Defend" : "hack";
            bool mustBlocked = blocked && serverStatus != ServerStatus.InBattle;
            ChangeHackButtonStatus(mustBlocked, MLManager.GetString(text));
        }
    }
}
