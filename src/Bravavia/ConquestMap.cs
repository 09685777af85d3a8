using Bravavia;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Events;
using Sfs2X.Requests;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using GoShared;
using Sfs2X.Util;
using UnityEngine.Analytics;
using Sfs2X.Entities.Variables;

namespace Bravavia
{
    /// <summary>
    /// Map screen with a legend, server details, off-screen indicators and the first-server deploy
    /// step of the tutorial. Only one instance is reachable at a time through Instance.
    /// </summary>
    public class ConquestMap : Screen
    {
        #region Variables
        private static ConquestMap instance;
		[SerializeField] private Button deployServerButton = null;
		[SerializeField] private Text deployServerText = null;
		[SerializeField] private Image containerText = null;
        [SerializeField] private Button smithButton = null;
        [SerializeField] private Button infoButton = null;
		[SerializeField] private Image infoContainer = null;
		[SerializeField] private ServerInfo serverInfo = null;
        [SerializeField] private GameObject pinItem = null;
		[SerializeField] private GameObject indicatorItem = null;
        [SerializeField] private GameObject deployServerHandTutorial = null;
        [SerializeField] private Text levelText = null;
        [SerializeField] private GameObject tutorialScreen = null;

        private List<UnityEngine.Transform> premiumServers = new List<UnityEngine.Transform>();
		private List<GameObject> indicators = new List<GameObject>();
        private BravaviaGOMap goMap;
		private Camera camera;
		/// <summary>
		/// Starts at 0,0,0 so the first real fix is far enough away to trigger a request;
		/// RequestServers skips zero coordinates.
		/// </summary>
		private Coordinates lastLocationRequest = new Coordinates(0, 0, 0);
        private UnityAction<Coordinates> onLocationChangedDelegate;
        private bool touchDeploy = false;
		#endregion

		#region Properties

		public static ConquestMap Instance { get { return instance; } }
		#endregion

		/// <summary>
		/// Before firstMapDone it shows a two-button popup instead of opening the deploy screen
		/// directly. touchDeploy is set so OnBack does not also end the tutorial.
		/// </summary>
		public void DeployServer()
        {     
            if(!UserManager.Instance.firstMapDone)
            {
                touchDeploy = true;
                
                Analytics.CustomEvent("deployButtonTutorial", new Dictionary<string, object>
                {
                ["user_name"] = UserManager.Instance.Nickname,
                ["user_facc"] = Connection.MySelf.GetVariable("facc_id").GetIntValue()
                });
                Debug.Log("deployButtonTutorial");
                deployServerHandTutorial.SetActive(false);

                string[] n = new string[] { MLManager.GetString("deploy"),  MLManager.GetString("later") };
                UnityAction[] ac = new UnityAction[] { delegate {

                    // Without location permission the deploy screen cannot place a server, so the
                    // tutorial ends as if "later" had been chosen and a warning is shown.
                    if (Input.location.isEnabledByUser)
                    {
                        ScreenManager.Instance.GoToScreen(ScreenId.MyServerMap, null, true);
                        Analytics.CustomEvent("deployScreenTutorial", new Dictionary<string, object>
                        {
                        ["user_name"] = UserManager.Instance.Nickname,
                        ["user_facc"] = Connection.MySelf.GetVariable("facc_id").GetIntValue()
                        });
                        Debug.Log("deployScreenTutorial");
                    }
                    else
                    {
                       ActiveAllLater(true);
                       new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString("warning"));
                    }

                    }, delegate  {
                    ActiveAllLater(true);
                } };
                new PopUp.Builder(PopUpType.TwoButtonsTitle, "PopUp").SetTitle(MLManager.GetString("DeployServer")).SetMessage(MLManager.GetString("firstServerDeploy")).SetButtons(n, ac).Build();
                
            }
            else
            {
                ScreenManager.Instance.GoToScreen(ScreenId.MyServerMap, null, true);
            }
        }

        /// <summary>
        /// Ends the map tutorial: it marks firstMapDone locally, reports it to the server and
        /// restores the buttons hidden in Awake. backimediati also closes the current screen at
        /// once; it is true only on the popup paths, not when called from OnBack.
        /// </summary>
        private void ActiveAllLater(bool backimediati = false)
        {
            Analytics.CustomEvent("deployLaterTutorial", new Dictionary<string, object>
            {
            ["user_name"] = UserManager.Instance.Nickname,
            ["user_facc"] = Connection.MySelf.GetVariable("facc_id").GetIntValue()
            });

            ScreenManager.Instance.GoToScreen(ScreenId.MatchMenu, null, true);
            Debug.Log("deployLaterTutorial");
            if (Chat.Instance != null) {
                Chat.Instance.gameObject.SetActive(true);
            }

            // Set before SendDoneTurorial so OnBack and the pin taps stop treating the player as
            // mid-tutorial, even if the request fails.
            UserManager.Instance.firstMapDone = true;
            SendDoneTurorial();
            tutorialScreen.GetComponent<Tutorial>().SetActualSlide();
            tutorialScreen.gameObject.SetActive(true);
            Condor_01.Instance.gameObject.SetActive(false);
            smithButton.gameObject.SetActive(true);
            infoButton.gameObject.SetActive(true);
            deployServerButton.gameObject.SetActive(true);
            deployServerHandTutorial.SetActive(false);
            if (backimediati)
            {
                BackButton.BackImmediately();
            }
        }

        /// <summary>
        /// Sends {"tu": {"map": true}} as an update_hacker request to the Menu room.
        /// </summary>
        private void SendDoneTurorial()
        {
            Analytics.CustomEvent("endTutorial");
            Debug.Log("endTutorial");
            UserManager.Instance.firstMapDone = true;
            SFSObject bu = new SFSObject();
            bu.PutBool("map", UserManager.Instance.firstMapDone);
            ISFSObject response = new SFSObject();
            response.PutSFSObject("tu", bu);
            SendExtensionRequest("update_hacker", response, "Menu");
        }

        public void ShowHideInfo()
        {
            Debug.Log("Show Info!");
            infoContainer.gameObject.SetActive(!infoContainer.gameObject.activeInHierarchy);
        }

        public void ShowServerInfo(SFSObject data)
        {
            serverInfo.gameObject.SetActive(true);
            serverInfo.UpdateData(data);
        }

        /// <summary>
        /// Skipped until the location manager has a non-zero fix. lastLocationRequest is updated
        /// before sending, so OnLocationChanged measures distance from the last request and not
        /// from the last reply.
        /// </summary>
        public void RequestServers()
        {
            if (goMap.locationManager.currentLocation.isZeroCoordinates())
                return;
            lastLocationRequest = goMap.locationManager.currentLocation;
            Room room = Connection.GetRoomByName("Menu");
            SFSObject data = new SFSObject();
            data.PutDouble("lat", lastLocationRequest.latitude);
            data.PutDouble("lon", lastLocationRequest.longitude);
            ExtensionRequest request = new ExtensionRequest("map_servers", data);
            Connection.Send(request);
        }
        /// <summary>
        /// Handles only map_servers and conquest replies with resp true. A false resp is ignored
        /// silently, and any exception is only logged, so a bad reply leaves the pins as they were.
        /// </summary>
        public override void OnExtensionResponse(BaseEvent evt)
        {
            try
            {
                string cmd = (string)evt.Params["cmd"];
                ISFSObject paramAll = (SFSObject)evt.Params["params"];
        
                List<string> commands = new List<string>() { "map_servers", "conquest" };
                if (commands.Contains(cmd))
                {
                    if (paramAll.GetBool("resp"))
                    {
                        if (cmd.Equals("map_servers"))
                        {
                            // Reset on each reply, so indicators no longer track servers from the
                            // previous area. Nothing in this handler adds to it again.
                            premiumServers = new List<UnityEngine.Transform>();

                            SFSArray data = (SFSArray)paramAll.GetSFSArray("data");
                            List<int> listaPins = new List<int>();

                            foreach (SFSObject serverData in data)
                            {

                                // Copies the reply's shared timestamp into each server entry, so
                                // later readers of a single entry still have it.
                                serverData.PutInt("ts", paramAll.GetInt("ts"));

                                int id = serverData.GetInt("sid");
                                bool premium = serverData.GetBool("sp");
                                listaPins.Add(id);
                            }
                            // Passes every sid in the reply. An empty array passes an empty list.
                            goMap.ClearPins(listaPins);


                        }
                        else
                        {
                            // Any other reply in the list (conquest) is shown as a popup with the
                            // localized text for error code "er".
                            new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(paramAll.GetInt("er")));
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Debug.Log("Exception handling response: " + e.Message + " >>> " + e.StackTrace);
            }
        }

        #region Screen methods
        /// <summary>
        /// RequestServers runs before the listener is added, so the first load does not depend on
        /// the player moving.
        /// </summary>
        protected override void CustomInitialize()
        {
            StaticBar.Instance.gameObject.SetActive(false);
            RequestServers();
            // The same delegate instance is kept in a field so RemoveListener in CustomFinalize
            // can match it. A new lambda would not be removed.
            goMap.locationManager.onLocationChanged.AddListener(onLocationChangedDelegate);
        }

        protected override void CustomFinalize()
        {
     
            // Null-checked because the bar may already be destroyed when this screen closes during
            // teardown.
            if (StaticBar.Instance != null)
            {
                StaticBar.Instance.gameObject.SetActive(true);
            }

            goMap.locationManager.onLocationChanged.RemoveListener(onLocationChangedDelegate);
        }

        public override void OnBack()
        {
            // Leaving the map after the first battle without ever pressing deploy still ends the
            // map tutorial, so the player is not kept in it.
            if (UserManager.Instance.firstBattleDone && !touchDeploy && !UserManager.Instance.firstMapDone)
            {
                Debug.Log("Salio del Mapaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
                ActiveAllLater();
            }                
        }
        #endregion

        #region Unity methods
        private void Awake()
		{
			instance = this;
			camera = FindObjectOfType<BravaviaMoveAvatar>().GetComponentInChildren<Camera>();
            goMap = FindObjectOfType<BravaviaGOMap>();

            onLocationChangedDelegate = delegate (Coordinates c)
            {
                OnLocationChanged(c);
            };

            // Tutorial stages: before the first battle all buttons are hidden. After it, deploy is
            // shown with the hand hint until firstMapDone.
            if (!UserManager.Instance.firstBattleDone || !UserManager.Instance.firstMapDone)
            {
                smithButton.gameObject.SetActive(false);
                infoButton.gameObject.SetActive(false);
  
                if(!UserManager.Instance.firstBattleDone)
                {
                    deployServerButton.gameObject.SetActive(false);
                    Condor_01.Instance.gameObject.SetActive(true);
                    Condor_01.Instance.SetMessage1(MLManager.GetString("tutorial0101"));
                }
                else
                {
                    deployServerHandTutorial.SetActive(true);
                    Condor_01.Instance.gameObject.SetActive(true);
                    Condor_01.Instance.SetMessage(MLManager.GetString("condor_Deploy_Server"));
                }
            }

            deployServerButton.image.sprite = Utils.AssetBundles.Panel03;
			// Index 1 takes the first child Image. Index 0 is the button's own Image, because
			// GetComponentsInChildren includes the root.
			deployServerButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.ButtonDeployServer;

			infoButton.image.sprite = Utils.AssetBundles.Panel03;
			infoButton.image.type = Image.Type.Sliced;
			infoButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.InfoIcon;

            smithButton.image.sprite = Utils.AssetBundles.Panel03;
            smithButton.image.type = Image.Type.Sliced;
            smithButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.HelpIcon;

            smithButton.onClick.AddListener(() =>
            {
                ScreenManager.Instance.ShowSmithMesage();
            });

            infoContainer.sprite = Utils.AssetBundles.Panel03;
			infoContainer.type = Image.Type.Sliced;

            containerText.sprite = Utils.AssetBundles.Panel03;
            containerText.type = Image.Type.Sliced;

            deployServerText.text = MLManager.GetString("deploy");

			// Legend rows are matched by child order: 0 free, 1 conquered, 2 enemy, 3 premium.
			// Extra children fall to default with null names.
			for (int i = 0; i < infoContainer.transform.childCount; i++)
			{
				string iconSpriteName = null;
				string text = null;
				switch(i)
				{
					case 0:
						iconSpriteName = "IconFreeServer";
						text = "freeServer";
						break;
					case 1:
						iconSpriteName = "IconConqueredServer";
						text = "conqueredServer";
						break;
					case 2:
						iconSpriteName = "IconEnemyServer";
						text = "enemyServer";
						break;
					case 3:
						iconSpriteName = "IconPremiumServer";
						text = "premiumServer";
						break;
					default:
						break;
				}
				TextPic textPic = infoContainer.transform.GetChild(i).GetComponent<TextPic>();
				TextPic.IconName icon = new TextPic.IconName();
				icon.name = "icon";
				icon.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", iconSpriteName);
				// The leading "icon " word is the placeholder that TextPic replaces with the
				// sprite named "icon" below.
				textPic.text = "icon " + MLManager.GetString(text);
				textPic.inspectorIconList = new TextPic.IconName[] { icon };
			}

			// Only adds the toggle when none is wired in the Inspector, so one tap does not toggle
			// twice and cancel itself.
			if (infoButton.onClick.GetPersistentEventCount() == 0)
			{
				infoButton.onClick.AddListener(() =>
				{
					ShowHideInfo();
				});
			}

			indicatorItem.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ServerMapCompassA");
			indicatorItem.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ServerMapCompassB");
		}

        void LateUpdate()
        {
            ShowIndicators();
        }

        void OnDestroy()
        {
            instance = null;
        }

        #endregion

        private void ShowIndicators()
		{
			foreach (UnityEngine.Transform serverPos in premiumServers)
			{
				// The camera may be missing or destroyed after Awake, so it is looked up again.
				// Without one, no indicator is drawn this frame.
				if (camera == null)
				{
					BravaviaMoveAvatar avatar = GameObject.FindObjectOfType<BravaviaMoveAvatar>();
					if (avatar != null)
					{
						camera = avatar.GetComponentInChildren<Camera>();
					}
					if (camera == null)
					{
						return;
					}
				}
				Vector3 screenPos = camera.WorldToScreenPoint(serverPos.position);
				if (screenPos.x < 0 || screenPos.x > UnityEngine.Screen.width || screenPos.y < 0 || screenPos.y > UnityEngine.Screen.height)
				{
					Vector3 screenCenter = new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 0) / 2;
					screenPos -= screenCenter;
					// Points behind the camera project mirrored, so they are flipped to point the
					// arrow the correct way.
					if (screenPos.z < 0)
					{
						screenPos *= -1;
					}

					float angle = Mathf.Atan2(screenPos.y, screenPos.x);
					// Rotates the angle by -90° so 0 means straight up, matching the arrow
					// sprite's rotation.
					angle -= 90 * Mathf.Deg2Rad;

					float cos = Mathf.Cos(angle);
					float sin = -Mathf.Sin(angle);

					screenPos = screenCenter + new Vector3(sin * 150f, cos * 150f, 0);

					// Slope of the direction, used to clamp the indicator onto a rectangle at 80%
					// of the half-screen. Example on 1000x800: bounds are 400x320, and a direction
					// with m=1 hits the top at (320,320).
					float m = cos / sin;

					Vector3 screenBounds = screenCenter * 0.8f;

					if (cos > 0)
					{
						screenPos = new Vector3(screenBounds.y / m, screenBounds.y, 0);
					}
					else
					{
						screenPos = new Vector3(-screenBounds.y / m, -screenBounds.y, 0);
					}

					// If the top or bottom hit lies past the side edge, the point is clamped to
					// the side instead.
					if (screenPos.x > screenBounds.x)
					{
						screenPos = new Vector3(screenBounds.x, screenBounds.x * m, 0);
					}
					else if (screenPos.x < -screenBounds.x)
					{
						screenPos = new Vector3(-screenBounds.x, -screenBounds.x * m, 0);
					}


					screenPos += screenCenter;

					GameObject indicator = GetIndicator(premiumServers.IndexOf(serverPos));
					indicator.transform.position = screenPos;
					indicator.GetComponent<Image>().transform.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
					// Counter-rotates the child so its icon stays upright while the frame points
					// at the server.
					indicator.GetComponentsInChildren<Image>()[1].transform.localRotation = Quaternion.Euler(0, 0, -angle * Mathf.Rad2Deg);
				}
				else
				{
					GameObject indicator = GetIndicator(premiumServers.IndexOf(serverPos));
					indicator.SetActive(false);
				}
			}
		}

        private void SendDoneTurorialM()
        {
            UserManager.Instance.firstMapDone = true;
            SFSObject bu = new SFSObject();
            bu.PutBool("map", UserManager.Instance.firstMapDone);
            ISFSObject response = new SFSObject();
            response.PutSFSObject("tu", bu);
            SendExtensionRequest("update_hacker", response, "Menu");
        }

        /// <summary>
        /// Creates a new indicator whenever there are fewer than premiumServers. The new one is
        /// appended, so it lines up with index only when servers are visited in order. Existing
        /// ones are re-enabled.
        /// </summary>
        private GameObject GetIndicator(int index)
		{
			GameObject newGO = null;
			if (indicators.Count < premiumServers.Count)
			{
				newGO = GameObject.Instantiate(indicatorItem);
				newGO.SetActive(true);
				// Sibling index 0 draws indicators behind the other UI on the canvas.
				newGO.transform.SetParent(GetComponentInChildren<Canvas>().transform, false);
				newGO.transform.SetSiblingIndex(0);
				indicators.Add(newGO);
			}
			else
			{
				newGO = indicators[index];
				if (!newGO.activeInHierarchy)
				{
					newGO.SetActive(true);
				}
			}
			return newGO;
		}

        private void OnLocationChanged(Coordinates currentLocation)
        {
            // Distance threshold of 20 in DistanceFromPoint's units. Smaller moves do not re-query
            // the server.
            if (currentLocation.DistanceFromPoint(lastLocationRequest) > 20)
            {
                RequestServers();
            }
        }
	}
}
