/*
 * Drives the main map menu screen: it skins its buttons and panels from asset bundles, locks
 * navigation behind the first-battle and first-map tutorials, and asks the SmartFox extension for
 * nearby servers to drop as pins on the map. RequestServers sends the location; it runs after a
 * short delay in Start, on CustomInitialize, and whenever the location moves more than 20 from the
 * last request. OnExtensionResponse turns the map_servers reply into pins and a list of premium
 * server transforms, which ShowIndicators reads every LateUpdate to place edge arrows for
 * off-camera servers. The same handler runs the daily reward chain: request, list popup, claim,
 * then a reward popup. CustomInitialize and CustomFinalize add and remove the matchmaking and
 * location handlers in pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;
using Sfs2X.Core;
using Sfs2X.Entities;
using System.Collections;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Linq;
using GoShared;
using UnityEngine.Events;
using UnityEngine.Analytics;
using Tapdaq;
using Newtonsoft.Json;
using Sfs2X.Entities.Variables;
using UnityEngine.Audio;
using Bravavia.Serializable;


namespace Bravavia
{
    public class NewMenu : Screen
    {
        [SerializeField] Image Background = null;
        [SerializeField] Image BackgroundMainMenu = null;
        [SerializeField] Image menuButton = null;
        [SerializeField] Image menuIcon = null;
        [SerializeField] Image panelMenu = null;
        [SerializeField] Image avatar = null;
        [SerializeField] Image faction = null;
        [SerializeField] Image server = null;
        [SerializeField] Image market = null;
        [SerializeField] Image battle = null;
        [SerializeField] Image infoContainer = null;
        [SerializeField] Image warningPanel = null;
        [SerializeField] Image warningIcon = null;

        [SerializeField] Button settingsButton = null;
        [SerializeField] Button deployServerButton = null;
        [SerializeField] Button smithButton = null;
        [SerializeField] Button infoButton = null;
        [SerializeField] Text avatarText = null;
        [SerializeField] Text factionText = null;
        [SerializeField] Text serverText = null;
        [SerializeField] Text marketText = null;
        [SerializeField] Text battleText = null;
        [SerializeField] Text warningText = null;
        [SerializeField] private GameObject tutorialScreen;
        [SerializeField] private GameObject pinItem;
        [SerializeField] private GameObject indicatorItem;
        [SerializeField] private GameObject deployServerHandTutorial;
        [SerializeField] private GameObject serverTutorial;
        [SerializeField] private GameObject infoCollider;
        [SerializeField] private GameObject deployMenu;
        [SerializeField] private ServerInfo serverInfo;
        [SerializeField] AudioMixerGroup Music;
        [SerializeField] AudioMixerGroup Sound;

        /// <summary>
        /// Cached from UserManager.Instance in Start; FactionsButtons and the consumable reward
        /// read it, so both depend on Start having run.
        /// </summary>
        private UserManager user = null;
        /// <summary>
        /// Panel visibility flag that HideShowPanels flips on every call; false means the side
        /// buttons and deploy menu are hidden.
        /// </summary>
        private bool showHide;
        private Camera camera;
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before this screen wakes, after it
        /// is destroyed, and when Awake bails out to the Splash scene.
        /// </summary>
        public static NewMenu Instance { get { return instance; } }
        /// <summary>
        /// Transforms of the pins flagged "sp" in the latest map_servers reply; the list is
        /// replaced on each reply and drives the off-screen indicators.
        /// </summary>
        private List<Transform> premiumServers = new List<Transform>();
        /// <summary>
        /// Pool of arrow objects cloned from indicatorItem, reused by position in premiumServers;
        /// it is only appended to, never trimmed.
        /// </summary>
        private List<GameObject> indicators = new List<GameObject>();
        private static NewMenu instance;
        private BravaviaGOMap goMap;
        /// <summary>
        /// Location sent with the last map_servers request, compared against each new location to
        /// decide when to refetch.
        /// </summary>
        private Coordinates lastLocationRequest = new Coordinates(0, 0, 0);
        /// <summary>
        /// Built once in Awake and kept, so CustomFinalize can remove the exact same delegate
        /// instance that CustomInitialize added; a fresh lambda would not match in RemoveListener.
        /// </summary>
        private UnityAction<Coordinates> onLocationChangedDelegate;
        /// <summary>
        /// Set when the deploy button is pressed during the map tutorial, which keeps OnBack from
        /// ending that tutorial through ActiveAllLater.
        /// </summary>
        private bool touchDeploy;
        private Animator panelMenuAmimator;
        /// <summary>
        /// Static, so the daily reward check in Start runs at most once per app process, even when
        /// this screen is recreated.
        /// </summary>
        private static bool dailyReward = false;

 


        // Awake is called when the script instance is being loaded.
        void Awake()
        {
            // Without a live connection no request here could be sent, so the Splash scene is
            // loaded and the rest of setup, including instance, is skipped.
            if (Connection == null)
            {
                SceneManager.LoadScene("Splash");
                return;
            }

            instance = this;

            goMap = FindObjectOfType<BravaviaGOMap>();
            // Wraps OnLocationChanged once so the same delegate reference can be added and removed
            // later.
            onLocationChangedDelegate = (c) => OnLocationChanged(c);
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Forwards the pause state to the ad manager so ads can react to the app going to or
            // coming from the background.
            AdManager.OnApplicationPause(pauseStatus);
        }

        void Start()
        {
            
            panelMenuAmimator = panelMenu.GetComponent<Animator>();
            // Forces landscape-left orientation whenever this menu starts.
            UnityEngine.Screen.orientation = ScreenOrientation.LandscapeLeft;
            user = UserManager.Instance;
            //Backgrounds 
            Background.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Background01");
            BackgroundMainMenu.sprite = Background.sprite;

            //Botones de panel principal
            menuButton.sprite = Utils.AssetBundles.Button01;
            menuIcon.sprite = Utils.AssetBundles.MenuIcon;

            panelMenu.sprite = Utils.AssetBundles.Panel01;
            warningPanel.sprite = Utils.AssetBundles.Panel01;
            warningIcon.sprite = Utils.AssetBundles.IconNoGPS;

            avatar.sprite = Utils.AssetBundles.AvatarMenuIcon;
            faction.sprite = Utils.AssetBundles.FactionMenuIcon;
            server.sprite = Utils.AssetBundles.ServersMenuIcon;
            market.sprite = Utils.AssetBundles.MarketMenuIcon;
            battle.sprite = Utils.AssetBundles.QuickMatchIcon;
            // GetComponentsInChildren includes the object's own Image at index 0, so index 1 is
            // the first child image, the icon drawn over the button.
            battle.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.QuickMatchIcon;


            infoContainer.sprite = Utils.AssetBundles.Panel03;
            infoContainer.type = Image.Type.Sliced;

            //Botonessss
            deployServerButton.image.sprite = Utils.AssetBundles.Panel03;
            // Same layout as the battle icon: the button's own image is the frame, and child image
            // index 1 takes the icon sprite.
            deployServerButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.ButtonDeployServer;
            smithButton.image.sprite = Utils.AssetBundles.Panel03;
            smithButton.image.type = Image.Type.Sliced;
            smithButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.HelpIcon;
            smithButton.onClick.AddListener(() =>
            {
                ScreenManager.Instance.ShowSmithMesage();
            });
            infoButton.image.sprite = Utils.AssetBundles.Panel03;
           infoButton.image.type = Image.Type.Sliced;
            infoButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.InfoIcon;
            settingsButton.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            settingsButton.GetComponent<Image>().type = Image.Type.Sliced;
            Image[] buttomImages = settingsButton.GetComponentsInChildren<Image>();
            buttomImages[1].sprite = Utils.AssetBundles.SettingsIcon;

           
                avatarText.text = MLManager.GetString("avatar");
            factionText.text = MLManager.GetString("menuButton4");
            serverText.text = MLManager.GetString("servers");
            marketText.text = MLManager.GetString("menuButton3");
            battleText.text = MLManager.GetString("menuButton1");
            warningText.text = MLManager.GetString("warning");

            if (Utils.Settings.musicFlag)
            {
                if(Utils.Settings.musicVol > 0)
                {
                    // Slider values are mapped to decibels as 20·log10(v). A value of 1 gives 0 dB
                    // and 0.1 gives -20 dB. Zero has no logarithm, so it is sent as -80 dB instead.
                    Music.audioMixer.SetFloat("MusicVol", 20 * Mathf.Log10(Utils.Settings.musicVol));
                }
                else
                {
                    Music.audioMixer.SetFloat("MusicVol", -80);
                }
                
                if (Utils.Settings.soundVol > 0)
                {
                    Sound.audioMixer.SetFloat("SoundVol", 20 * Mathf.Log10(Utils.Settings.soundVol));
                }
                else
                {
                    Sound.audioMixer.SetFloat("SoundVol", -80);
                }
            }
            else
            {

                // With the music flag off, both mixer groups are set to 0 dB, the same level a
                // slider value of 1 gives, rather than to the stored slider values.
                Music.audioMixer.SetFloat("MusicVol", 20 * Mathf.Log10(1));
                Sound.audioMixer.SetFloat("SoundVol", 20 * Mathf.Log10(1));
            }


            // The map camera lives under the avatar mover; ShowIndicators looks it up again if
            // this reference is lost.
            camera = FindObjectOfType<BravaviaMoveAvatar>().GetComponentInChildren<Camera>();

            // Until both tutorials are done, navigation is locked: the static bar buttons are
            // non-interactive and the back, smith, info, menu and settings buttons are hidden.
            if (!UserManager.Instance.firstBattleDone || !UserManager.Instance.firstMapDone ){
                StaticBar.Instance.SetAllButtonsInteractable(false);
                BackButton.Instance.gameObject.SetActive(false);
                smithButton.gameObject.SetActive(false);
                infoButton.gameObject.SetActive(false);
                menuButton.gameObject.SetActive(false);
                settingsButton.gameObject.SetActive(false);


                // If the first battle is still pending, the server tutorial pin is shown and the
                // deploy button hidden. Otherwise only the map tutorial is left, so the deploy
                // button appears with the pointing hand.
                if (!UserManager.Instance.firstBattleDone)
                {
                    Debug.Log("Holaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
                    serverTutorial.SetActive(true);
                    serverTutorial.GetComponent<InfoPin>().SetTutorial((NewMenu)ScreenManager.Instance.CurrentScreen);
                    deployServerButton.gameObject.SetActive(false);
                    Condor_01.Instance.gameObject.SetActive(true);
                    Condor_01.Instance.SetMessage1(MLManager.GetString("tutorial0101"));
                }
                else
                {
                    Debug.Log("Deployyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyyy");
                    deployServerButton.gameObject.SetActive(true);
                    deployServerHandTutorial.SetActive(true);
                    Condor_01.Instance.gameObject.SetActive(true);
                    Condor_01.Instance.SetMessage(MLManager.GetString("condor_Deploy_Server"));
                }
            } else
            {
                // Once both tutorials are done, the daily reward is requested once per process;
                // the reply arrives as daily_reward in OnExtensionResponse.
                if (!dailyReward)
                {
                    dailyReward = true;
                    CheckDailyReward();
                }

            }

            if (!AdManager.IsInitialised())
            {
                AdManager.Init();
            }

            // Before the first battle, servers are not fetched and the tutorial slides open
            // instead. After it, servers are fetched with a delay, and the deploy tutorial start
            // is logged if the map tutorial is still pending.
            if (!UserManager.Instance.firstBattleDone)
            {
               
                Analytics.CustomEvent("tutorialStart", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname },
                    {"user_facc", SFSManager.Instance.MainConnection.MySelf.GetVariable("facc_id").GetIntValue() }
                });
                Debug.Log("tutorialStart");
                Debug.Log("Goooooooooooooooooooooooooooooooooooooooooooooooooooooooo Tutorial 1");
                tutorialScreen.GetComponent<Tutorial>().SetActualSlide();
                tutorialScreen.gameObject.SetActive(true);

            }
            else
            {
                StartCoroutine(FindServers());
                if (!UserManager.Instance.firstMapDone)
                {
                    Analytics.CustomEvent("deployTutorialStart", new Dictionary<string, object>
                    {
                        { "user_name", UserManager.Instance.Nickname },
                    {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
                    });
                    Debug.Log("deployTutorialStart");
                    Debug.Log("Goooooooooooooooooooooooooooooooooooooooooooooooooooooooo Tutorial 2");
                }
            }

            // Fills the map legend: child index 0 to 3 maps to free, conquered, enemy and premium
            // server entries. Any further child leaves iconName and textName null and still passes
            // them to GetAsset and GetString.
            for (int i = 0; i < infoContainer.transform.childCount; i++)
            {
                string iconName = null;
                string textName = null;

                switch (i)
                {
                    case 0:
                        iconName = "IconFreeServer";
                        textName = "freeServer";
                        break;
                    case 1:
                        iconName = "IconConqueredServer";
                        textName = "conqueredServer";
                        break;
                    case 2:
                        iconName = "IconEnemyServer";
                        textName = "enemyServer";
                        break;
                    case 3:
                        iconName = "IconPremiumServer";
                        textName = "premiumServer";
                        break;
                    case 4:
                        break;
                    default:
                        break;
                }

                TextPic text = infoContainer.transform.GetChild(i).GetComponent<TextPic>();
                TextPic.IconName icon = new TextPic.IconName();
                icon.name = "icon";
                icon.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", iconName);
                // The text starts with the word icon, the same name given to the single entry in
                // inspectorIconList.
                text.text = "icon " + MLManager.GetString(textName);
                text.inspectorIconList = new TextPic.IconName[] { icon};
            }

            // A runtime listener is added only when no listener is wired in the inspector, so one
            // click does not run two toggles.
            if(infoButton.onClick.GetPersistentEventCount() == 0)
            {
                infoButton.onClick.AddListener(() =>
                {
                    ShowHideInfo();
                });
            }

            // The compass arrow template uses two sprites: its own Image gets the arrow, and child
            // Image index 1 gets the inner mark that ShowIndicators keeps upright.
            indicatorItem.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ServerMapCompassA");
            indicatorItem.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ServerMapCompassB");
        }

        private IEnumerator FindServers()
        {

            // Waits 0.35 seconds before the first server request. The GPS warning is only allowed
            // to show after that request, once isTime is set.
            yield return new WaitForSeconds(0.35f);
            RequestServers();
            isTime = true;
        }

        /// <summary>
        /// Gate for the location warning in LateUpdate; it stays false before the first battle
        /// because FindServers is not started then.
        /// </summary>
        public bool isTime = false;

        private void LateUpdate()
        {
            ShowIndicators();

            // The warning panel shows only after the first server request and while the user has
            // location services turned off; in every other case it is hidden.
            if (isTime && !Input.location.isEnabledByUser)
            {
                warningPanel.gameObject.SetActive(true);
            }
            else
            {
                warningPanel.gameObject.SetActive(false);
            }
        }

       
        /// <summary>
        /// map_servers and conquest are handled inside the try: map_servers when the response
        /// reports success, conquest when it reports a failure. The other commands are handled
        /// afterwards from the same params object.
        /// </summary>
        public override void OnExtensionResponse(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];

            try
            {
                // The params object is read inside the try, so a bad or missing map_servers or
                // conquest payload is logged instead of thrown. The code after the catch reads it
                // again without that guard.
                ISFSObject dataObj = (SFSObject)evt.Params["params"];
                List<string> cmds = new List<string>() { "map_servers", "conquest" };

                if (cmds.Contains(cmd) && dataObj.GetBool("resp") == cmd.Equals("map_servers"))
                {
                    if (cmd.Equals("map_servers"))
                    {
                        premiumServers = new List<Transform>();
                        SFSArray servers = (SFSArray)dataObj.GetSFSArray("data");
                        List<int> serverIds = new List<int>();

                        foreach (SFSObject server in servers)
                        {
                            // Copies the reply-level "ts" value into each server object before
                            // DropPin, so every pin gets the same value from the reply.
                            server.PutInt("ts", dataObj.GetInt("ts"));
                            Transform serverTransform = goMap.DropPin(this, pinItem, server);
                            int sid = server.GetInt("sid");
                            bool premium = server.GetBool("sp");

                            serverIds.Add(sid);

                            if (premium)
                            {
                                premiumServers.Add(serverTransform);
                            }
                        }

                        // Passes the full list of server ids just received, so ClearPins can
                        // compare existing pins against this reply.
                        goMap.ClearPins(serverIds);
                    }
                    else
                    {
                        new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(dataObj.GetInt("er")));
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Exception handling response: " + ex.Message + " >>> " + ex.StackTrace);
            }

            ISFSObject resObj = (SFSObject)evt.Params["params"];

            if (cmd. Equals("quick_battle"))
            {
                bool res = resObj.GetBool("resp");

                if (!res)
                {
                    ScreenManager.HideSpinner();
                    int error = resObj.GetInt("er");
                    // The "cd" value is divided by 1000 with integer division before it is
                    // formatted as seconds; 61500 gives 61.
                    int seconds = resObj.GetInt("cd") / 1000;
                    new PopUp.Builder(PopUpType.OneButton, "PopUp").SetMessage(MLManager.GetString(error, false, Utils.Time.Format(seconds))).SetButton(MLManager.GetString("accept"), () => { }).Build();

                }

            }

            if(cmd.Equals("daily_reward"))
            {
                bool res = resObj.GetBool("resp");
                

                if (res)
                {
                    int positionSelected = resObj.GetInt("day");
                    ISFSArray listItems = resObj.GetSFSArray("dailyRewards");

                    // Shows the reward list with the day's entry selected and scrolled into view.
                    // Its button sends consume_reward, whose reply is handled below.
                    new PopUp.Builder(PopUpType.ListContainer, "PopUp").SetMessage(MLManager.GetString("dailyreward")).SetItems(listItems, positionSelected).FocusInTheItem(positionSelected).SetButton(MLManager.GetString("getreward"), () => { 
                        ISFSObject consumeRewardRequest = new SFSObject();
                        SendExtensionRequest("consume_reward", consumeRewardRequest, "Menu");
                    
                    });

                }
            }

            if(cmd.Equals("daily_challenge"))
            {
                // Only logs the reply; nothing else is done with daily_challenge here.
                Debug.Log("Check Challenge " + evt.Params.Count + " " + resObj.ToJson());

            }

            if(cmd.Equals("consume_reward"))
            {
                bool res = resObj.GetBool("resp");
                if (res)
                {
                    // Only the first entry of dailyRewards is read. Its "type" picks the reward: 1
                    // virtcoins, 2 a consumable, 3 an armor set.
                    ISFSObject reward = resObj.GetSFSArray("dailyRewards").GetSFSObject(0);
                    switch (reward.GetInt("type"))
                    {
                        case 1:
                            int virtcoins = reward.GetInt("amount");

                            new PopUp.Builder(PopUpType.Details, "Daily rewards ok").SetTitle(virtcoins + " " + MLManager.GetString("virtcoinBtn")).SetMessage(MLManager.GetString("dailyRewardsVirtcoinsMessage")).SetButton(MLManager.GetString("accept"),null).SetIcon((int)PopUp.Builder.IconType.VC, 0).Build();

                            // The local virtcoin balance is raised by the same amount the popup
                            // shows.
                            UserManager.Instance.Virtcoins += virtcoins;

                            break;
                        case 2:
                            int boost = reward.GetInt("cons_id");
                            new PopUp.Builder(PopUpType.Details, "Daily rewards ok").SetTitle(MLManager.GetString("consumable" + boost)).SetMessage(MLManager.GetString("dailyRewardsBoostMessage")).SetButton(MLManager.GetString("accept"), null).SetIcon((int)PopUp.Builder.IconType.Boost, boost).Build();
                            Avatar.Consumable consumable = new Avatar.Consumable();
                            consumable.Id = boost;
                            consumable.Amount = 0;
                            user.CurrentAvatar.AddItem(consumable);
                            TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1);
                            int seconds = (int)span.TotalSeconds;
                            // LastUse is the current Unix time in seconds plus 86400, one day
                            // ahead; at time 1,000,000 it becomes 1,086,400. It is assigned after
                            // AddItem has been given the object.
                            consumable.LastUse = seconds + 86400;
                            break;
                        case 3:
                            int armor = reward.GetInt("armo_id");
                            new PopUp.Builder(PopUpType.Details, "Daily rewards ok").SetTitle(JsonAssets.GetArmor(armor).name ).SetMessage(MLManager.GetString("dailyRewardsArmorMessage")).SetButton(MLManager.GetString("accept"), null).SetIcon((int)PopUp.Builder.IconType.Armor, 0).Build();
                            // The loop runs for i = 1 to 4, adding four ArmorPiece items with
                            // PieceId 1, 2, 3 and 4 for the rewarded armor id.
                            for (int i = 1; i < 5; i++)
                            {
                                UserManager.Instance.CurrentAvatar.AddItem(new Avatar.ArmorPiece { ArmorId = armor, PieceId = i });
                            }
                            
                            break;
                        default:
                            Debug.Log("noting....");
                            break;
                    }

                }
            }
        }

        protected override void CustomInitialize()
        {
            if (MatchmakingManager.Instance != null)
            {
                MatchmakingManager.Instance.MatchmakingRoomJoined += OnMatchmakingRoomJoined;
            }
            // Flipping here and again inside HideShowPanels leaves showHide unchanged, so the
            // panels are re-applied in their current state. From the initial false they start
            // hidden.
            showHide = !showHide;
            HideShowPanels();
            RequestServers();
            // Location updates now trigger OnLocationChanged until CustomFinalize removes the same
            // delegate.
            goMap.locationManager.onLocationChanged.AddListener(onLocationChangedDelegate);

            infoCollider.SetActive(false);
        }

        public override void OnBack()
        {
            // Leaving the map during the deploy tutorial without having pressed deploy counts as
            // choosing "later": the tutorial is closed and navigation is unlocked.
            if (UserManager.Instance.firstBattleDone && !touchDeploy && !UserManager.Instance.firstMapDone)
            {

                Debug.Log("Salio del Mapaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
                ActiveAllLater();
            }
        }

        protected override void CustomFinalize()
        {
            if (MatchmakingManager.Instance != null)
            {
                // Unsubscribes the handler added in CustomInitialize, so a matchmaking join after
                // this screen closes does not navigate from it.
                MatchmakingManager.Instance.MatchmakingRoomJoined -= OnMatchmakingRoomJoined;
            }

            goMap.locationManager.onLocationChanged.RemoveListener(onLocationChangedDelegate);
        }
        /// <summary>
        /// The request carries an empty object; the reply is handled as daily_reward in
        /// OnExtensionResponse.
        /// </summary>
        private void CheckDailyReward()
        {
 
            ISFSObject dailyRewardRequest = new SFSObject();
            SendExtensionRequest("daily_reward", dailyRewardRequest, "Menu");
        }

        /// <summary>
        /// The reply comes back as daily_challenge and is only logged.
        /// </summary>
        public void CheckChallenge()
        {
           
            ISFSObject dailyChallengeRequest = new SFSObject();
            SendExtensionRequest("daily_challenge", dailyChallengeRequest, "Menu");
        }


        /// <summary>
        /// Raised after BattleButton asks matchmaking to join a room; the navigation happens only
        /// when the join completes.
        /// </summary>
        private void OnMatchmakingRoomJoined(object sender, EventArgs e)
        {
            ScreenManager.Instance.GoToScreen(ScreenId.Matchmaking);
        }

        /// <summary>
        /// While fewer indicators exist than premium servers, each call clones a new one and
        /// appends it, whatever the index. Only once the counts match is the index used to fetch
        /// and reactivate a pooled one.
        /// </summary>
        private GameObject GetIndicator(int index)
        {
            GameObject indicator = null;

            if (indicators.Count < premiumServers.Count)
            {
                indicator = Instantiate(indicatorItem);
                indicator.SetActive(true);
                indicator.transform.SetParent(this.transform, false);
                // Sibling index 0 draws the arrow behind the screen's other children.
                indicator.transform.SetSiblingIndex(0);
                indicators.Add(indicator);
            }
            else
            {
                indicator = indicators[index];

                if (!indicator.activeInHierarchy)
                {
                    indicator.SetActive(true);
                }
            }

            return indicator;
        }

        /// <summary>
        /// For each premium server outside the screen rectangle, places an arrow on an inner border
        /// at 80% of the half-screen size, pointing toward the server. Servers on screen have their
        /// arrow hidden.
        /// </summary>
        private void ShowIndicators()
        {
            foreach (Transform server in premiumServers)
            {
                // The camera is looked up again if it is lost; when none can be found, the whole
                // pass stops for this frame.
                if (camera == null)
                {
                    BravaviaMoveAvatar maa = FindObjectOfType<BravaviaMoveAvatar>();

                    if (maa != null)
                    {
                        camera = maa.GetComponentInChildren<Camera>();
                    }

                    if (camera == null)
                    {
                        return;
                    }
                }
                Vector3 screenPos = camera.WorldToScreenPoint(server.position);

                if (screenPos.x < 0 || screenPos.x > UnityEngine.Screen.width || screenPos.y < 0 || screenPos.y > UnityEngine.Screen.height)
                {
                    Vector3 screenCenter = new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 0) / 2;
                    screenPos -= screenCenter;

                    // A point behind the camera projects mirrored through the centre, so its
                    // offset is negated to point the arrow the right way.
                    if (screenPos.z < 0)
                    {
                        screenPos *= -1;
                    }

                    float angle = Mathf.Atan2(screenPos.y, screenPos.x);
                    // With θ the direction from the screen centre, angle = θ − 90°. So cos(angle)
                    // equals sin θ and −sin(angle) equals cos θ: "sin" below holds the x part and
                    // "cos" the y part of the unit direction, and m = cos/sin is the slope y/x.
                    angle -= 90 * Mathf.Deg2Rad;

                    float cos = Mathf.Cos(angle);
                    float sin = -Mathf.Sin(angle);

                    screenPos = screenCenter + new Vector3(sin * 150, cos * 150, 0);
                    float m = cos / sin;

                    Vector3 screenBounds = screenCenter * 0.8f;

                    // First the arrow is projected onto the top or bottom border at y = ±bounds.y.
                    // If that x runs past the side border, it is moved onto the side at x =
                    // ±bounds.x instead. A point straight above gives sin 0, infinite m, and x =
                    // 0.
                    if (cos > 0)
                    {
                        screenPos = new Vector3(screenBounds.y / m, screenBounds.y, 0);
                    }
                    else
                    {
                        screenPos = new Vector3(-screenBounds.y / m, -screenBounds.y, 0);
                    }

                    // Example on 1920×1080: centre (960,540), bounds (768,432), offset (2000,500)
                    // gives slope 0.25. The top line gives x = 1728, past 768, so the arrow lands
                    // at (768,192), or (1728,732) on screen.
                    if (screenPos.x > screenBounds.x)
                    {
                        screenPos = new Vector3(screenBounds.x, screenBounds.x * m, 0);
                    }
                    else if (screenPos.x < -screenBounds.x)
                    {
                        screenPos = new Vector3(-screenBounds.x, -screenBounds.x * m, 0);
                    }

                    screenPos += screenCenter;

                    GameObject indicator = GetIndicator(premiumServers.IndexOf(server));
                    indicator.transform.position = screenPos;
                    // The arrow turns by angle to face the server, and its inner child image turns
                    // by −angle so it stays upright.
                    indicator.GetComponent<Image>().transform.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
                    indicator.GetComponentsInChildren<Image>()[1].transform.localRotation = Quaternion.Euler(0, 0, -angle * Mathf.Rad2Deg);
                }
                else
                {
                    GameObject indicator = GetIndicator(premiumServers.IndexOf(server));
                    indicator.SetActive(false);
                }
            }
        }
        private void SendDoneTurorialM()
        {
            UserManager.Instance.firstMapDone = true;
            ISFSObject tuso = new SFSObject();
            SFSObject data = new SFSObject();
            data.PutBool("map", UserManager.Instance.firstMapDone);
            tuso.PutSFSObject("tu", data);
            SendExtensionRequest("update_hacker", tuso, "Menu");
        }

        /// <summary>
        /// A new server request is sent only after moving more than 20 from the location of the
        /// last request. That location is updated only when RequestServers actually sends, which
        /// needs the first battle done.
        /// </summary>
        private void OnLocationChanged(Coordinates currentLocation)
        {
            if (currentLocation.DistanceFromPoint(lastLocationRequest) > 20)
            {
                RequestServers();
            }
        }


        private void OnDestroy()
        {
            instance = null;
        }


        /// <summary>
        /// Ends the map tutorial without deploying: it marks and sends firstMapDone, restores every
        /// hidden button and the back button, and reopens the tutorial slides at their current
        /// slide.
        /// </summary>
        void ActiveAllLater(bool backimediati = false)
        {
            Analytics.CustomEvent("deployLaterTutorial", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname },
                    {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
                });
            Debug.Log("deployLaterTutorial");
            if (Chat.Instance != null)
            {
                Chat.Instance.gameObject.SetActive(true);
            }
            UserManager.Instance.firstMapDone = true;
            SendDoneTurorial();
            BackButton.Instance.gameObject.SetActive(true);
            tutorialScreen.gameObject.SetActive(true);
            Condor_01.Instance.gameObject.SetActive(false);
            tutorialScreen.GetComponent<Tutorial>().SetActualSlide();
            smithButton.gameObject.SetActive(true);
            infoButton.gameObject.SetActive(true);
            menuButton.gameObject.SetActive(true);
            settingsButton.gameObject.SetActive(true);
            StaticBar.Instance.SetAllButtonsInteractable(true);
            deployServerButton.gameObject.SetActive(true);

            deployServerHandTutorial.SetActive(false);

        }

        void SendDoneTurorial()
        {
            Analytics.CustomEvent("endTutorial");
            Debug.Log("endTutorial");
            // firstMapDone is set before being written, so the "map" flag sent inside "tu" is
            // always true.
            UserManager.Instance.firstMapDone = true;
            SFSObject data = new SFSObject();
            data.PutBool("map", UserManager.Instance.firstMapDone);
            ISFSObject tuso = new SFSObject();
            tuso.PutSFSObject("tu", data);
            SendExtensionRequest("update_hacker", tuso, "Menu");
        }

        #region Events

        /// <summary>
        /// Only asks matchmaking to join; the screen change happens in OnMatchmakingRoomJoined.
        /// </summary>
        public void BattleButton()
        {
            Analytics.CustomEvent("BattleButton", new Dictionary<string, object>
            {
                { "user_name", UserManager.Instance.Nickname },
                {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
            MatchmakingManager.Instance.JoinMatchmakingRoom();
        }

        public void FactionsButtons()
        {
             

            Analytics.CustomEvent("FactionsButtons", new Dictionary<string, object>
            {
                { "user_name", UserManager.Instance.Nickname },
            });

            // A null or empty faction name sends the player to create or join a faction; any other
            // name opens their own faction screen.
            if (string.IsNullOrEmpty(user.FactionName))
            {

                Analytics.CustomEvent("FactionCreateJoin", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname },
                });

                ScreenManager.Instance.GoToScreen(ScreenId.FactionCreateJoin);
            }
            else
            {
                Analytics.CustomEvent("ConquerButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname },
                    {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
                });
                ScreenManager.Instance.GoToScreen(ScreenId.MyFaction);
            }
             
        }

        public void ShopButton()
        {
            // Before opening the armor shop, sends a video_reward request with action check_vc
            // directly on the connection.
            ISFSObject video = new SFSObject();
            video.PutText("action", "check_vc");
            ExtensionRequest request = new ExtensionRequest("video_reward", video);
            Connection.Send(request);

            Analytics.CustomEvent("ShopButton", new Dictionary<string, object>
            {
                { "user_name", UserManager.Instance.Nickname },
                {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
            ScreenManager.Instance.GoToScreen(ScreenId.ShopArmor);
        }

        public void ServersButton()
        {
            Analytics.CustomEvent("ServersButton", new Dictionary<string, object>
            {
                { "user_name", UserManager.Instance.Nickname },
                {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
            ScreenManager.Instance.GoToScreen(ScreenId.MyServers);
        }

        public void CuentaButton()
        {
            Analytics.CustomEvent("CuentaButton", new Dictionary<string, object>
            {
                { "user_name", UserManager.Instance.Nickname },
                {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
            ScreenManager.Instance.GoToScreen(ScreenId.MyAccount);
        }

        public void SettingsButton()
        {
            Analytics.CustomEvent("SettingsButton", new Dictionary<string, object>
            {
                { "user_name", UserManager.Instance.Nickname },
                {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
            ScreenManager.Instance.GoToScreen(ScreenId.Settings);
        }

        public void AvatarButton()
        {
            Analytics.CustomEvent("AvatarButton", new Dictionary<string, object>
            {
                { "user_name", UserManager.Instance.Nickname },
                {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
            ScreenManager.Instance.GoToScreen(ScreenId.SelectAvatar);
        }

        public void HideShowPanels()
        {

            // The new value decides everything below: the side buttons and deploy menu follow it.
            // Child image index 2 of the menu button is hidden while the panels are shown and
            // visible while they are hidden.
            showHide = !showHide;
            if (showHide)
            {
                Analytics.CustomEvent("ShowPanelButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname },
                    {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
                });

                menuButton.GetComponentsInChildren<Image>()[2].enabled = false;

            }
            else
            {
                Analytics.CustomEvent("HidePanelButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname },
                    {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
                });

                menuButton.GetComponentsInChildren<Image>()[2].enabled = true;
            }

            settingsButton.gameObject.SetActive(showHide);
            infoButton.gameObject.SetActive(showHide);
            // During the map tutorial the deploy button keeps whatever state the tutorial gave it,
            // instead of following the panel toggle.
            if (UserManager.Instance.firstMapDone)
            {
                deployServerButton.gameObject.SetActive(showHide);
            }
            deployMenu.SetActive(showHide);
            smithButton.gameObject.SetActive(showHide);
            if (panelMenuAmimator != null)
            {
                panelMenuAmimator.SetBool("Deploy", showHide);
            }
            // The legend panel is closed on every toggle, whichever way the panels go.
            infoContainer.gameObject.SetActive(false);
        }

        public void ShowHideInfo()
        {
            Debug.Log("Show Info!");
            // Toggles from activeInHierarchy, so if a parent is inactive the container is set
            // active.
            infoContainer.gameObject.SetActive(!infoContainer.gameObject.activeInHierarchy);
        }

        public void ShowServerInfo(SFSObject data)
        {
            serverInfo.UpdateData(data);
            serverInfo.DeployInfo();
            infoCollider.SetActive(true);
            // Forcing true before the toggle makes HideShowPanels end with the panels hidden,
            // clearing the view for the server info.
            showHide = true;
            HideShowPanels();

        }
        public void CloseColider()
        {
            // Hides the collider that ShowServerInfo turns on.
            infoCollider.SetActive(false);

        }

        public void RequestServers()
        {
            // Before the first battle nothing is sent and lastLocationRequest stays as it was.
            if (UserManager.Instance.firstBattleDone == true)
            {

                lastLocationRequest = goMap.locationManager.currentLocation;

                Sfs2X.Entities.Room mRoom = Connection.GetRoomByName("Menu");

                ISFSObject coordinatesObject = new SFSObject();
                coordinatesObject.PutDouble("lat", lastLocationRequest.latitude);
                coordinatesObject.PutDouble("lon", lastLocationRequest.longitude);

                // The reply arrives as map_servers in OnExtensionResponse, where the pins and
                // premium list are rebuilt.
                ExtensionRequest request = new ExtensionRequest("map_servers", coordinatesObject);
                Connection.Send(request);


            }
        }

        public void DeployServer()
        {
            // During the map tutorial, deploying opens a two-button popup. The labels and actions
            // are paired by index: "deploy" unlocks the buttons and opens the server map, and
            // "later" runs ActiveAllLater.
            if (!UserManager.Instance.firstMapDone)
            {
                touchDeploy = true;

                Analytics.CustomEvent("deployButtonTutorial", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname },
                    {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
                });
                deployServerHandTutorial.SetActive(false);
                string[] buttons = new string[]
                {
                   MLManager.GetString("deploy"),
                   MLManager.GetString("later"),
                };

                UnityAction[] actions = new UnityAction[]
                {
                    () =>
                    {
                        smithButton.gameObject.SetActive(true);
                        infoButton.gameObject.SetActive(true);
                        menuButton.gameObject.SetActive(true);
                        deployServerButton.gameObject.SetActive(true);
                        settingsButton.gameObject.SetActive(true);
                        Condor_01.Instance.gameObject.SetActive(false);
                        ScreenManager.Instance.GoToScreen(ScreenId.MyServerMap);

                        Analytics.CustomEvent("deployScreenTutorial", new Dictionary<string, object>
                        {
                            { "user_name", UserManager.Instance.Nickname },
                    {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
                        });
                        Debug.Log("deployScreenTutorial");
                    },

                    () =>
                    {
                        ActiveAllLater(true);
                    }
                };

                new PopUp.Builder(PopUpType.TwoButtonsTitle, "PopUp").SetTitle(MLManager.GetString("DeployServer")).SetMessage(MLManager.GetString("firstServerDeploy")).SetButtons(buttons, actions).Build();

            }
            else
            {

                // Once the map tutorial is done, the button goes straight to the server map.
                ScreenManager.Instance.GoToScreen(ScreenId.MyServerMap);

            }
        }
    }
    #endregion
}
