/*
 * A Unity main-menu screen skins its buttons from asset bundles, fills their labels with
 * translated strings and sets the audio mixer volumes from stored settings in Awake. In Start it
 * asks the server once per process for the daily reward and sends players who have not finished
 * the tutorial to the conquest screen. Server replies arrive in OnExtensionResponse, which shows
 * popups and applies daily rewards to the local user and avatar. Button handlers log an analytics
 * event and change screens, except quick battle, which joins matchmaking and waits for
 * MatchmakingRoomJoined before moving on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;

namespace Bravavia
{
    public class MainMenu : Screen
    {
        [SerializeField]
        private Image Background;
        [SerializeField]
        private Button quickBattleButton;
        [SerializeField]
        private Button conquestButton;
        [SerializeField]
        private Button shopButton;
        [SerializeField]
        private Button factionButton;
        [SerializeField]
        private Button serversButton;
        [SerializeField]
        private Button accountButton;
        [SerializeField]
        private Button settingsButton;
        [SerializeField]
        private Button avatarButton;
        [SerializeField]
        private Image AvatarImage;
        /// <summary>
        /// Labels for the five main buttons; Awake fills them from the keys "menuButton1" to
        /// "menuButton5" in that order.
        /// </summary>
        [SerializeField]
        private Text textButton1;
        [SerializeField]
        private Text textButton2;
        [SerializeField]
        private Text textButton3;
        [SerializeField]
        private Text textButton4;
        [SerializeField]
        private Text textButton5;
        [SerializeField]
        private Text textButtonAvatar;

        /// <summary>
        /// Mixer groups whose mixers expose the "MusicVol" and "SoundVol" parameters that Awake
        /// writes in decibels.
        /// </summary>
        [SerializeField]
        private UnityEngine.Audio.AudioMixerGroup Music;
        [SerializeField]
        private UnityEngine.Audio.AudioMixerGroup Sound;

        
        /// <summary>
        /// Cached UserManager singleton, set in Awake and read again by the reward and faction
        /// code.
        /// </summary>
        private UserManager user;       
        /// <summary>
        /// Static, so it outlives this screen and any reload of it: once Start has requested the
        /// daily reward, later menu instances in the same process skip the request.
        /// </summary>
        private static bool dailyReward = false;

        /// <summary>
        /// Object that carries the Tutorial component; Start shows it only when the first battle is
        /// not done.
        /// </summary>
        [SerializeField]
        private GameObject tutorialScreen;

        /// <summary>
        /// Subscribes to the matchmaking singleton so that joining a room moves this screen to
        /// matchmaking; the null check covers a run where no matchmaking manager exists.
        /// </summary>
        protected override void CustomInitialize()
        {
     
            if (MatchmakingManager.Instance != null)
            {
                MatchmakingManager.Instance.MatchmakingRoomJoined += OnMatchmakingRoomJoined;
            }
        }

        /// <summary>
        /// Removes the handler added in CustomInitialize, so that a room joined after this screen
        /// closes does not call back into it.
        /// </summary>
        protected override void CustomFinalize()
        {
     
            if (MatchmakingManager.Instance != null)
            {
                MatchmakingManager.Instance.MatchmakingRoomJoined -= OnMatchmakingRoomJoined;
            }
        }

        void Awake()
        {
            //Only used when testing from editor and the game was started from another scene, this is why there is no transition.
            if (Connection == null)
            {
                // The scene load happens later, not at once, so the rest of Awake still runs after
                // this call.
                SceneManager.LoadScene("Splash");
            }

            UnityEngine.Screen.orientation = ScreenOrientation.LandscapeLeft; //For mobile devices.
            user = UserManager.Instance;

            Background.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Background01");

            // The button's own Image comes first in GetComponentsInChildren because that call
            // includes the object itself, which is why the icon on the next line is taken at index
            // 1, the first child image.
            quickBattleButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            quickBattleButton.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "QuickMatchIcon01"); 

            conquestButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            conquestButton.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ConquestIcon01");

            shopButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            factionButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            serversButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;

            accountButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            avatarButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;

            // The settings button uses a panel sprite with Sliced type, so it stretches by its
            // nine-slice borders.
            settingsButton.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            settingsButton.GetComponent<Image>().type = Image.Type.Sliced;
            Image[] imagesChild = settingsButton.GetComponentsInChildren<Image>();
            // As with the other buttons, index 0 is the button's background and index 1 is the
            // icon child.
            imagesChild[1].sprite = Utils.AssetBundles.SettingsIcon;

            AvatarImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "StrikerFeatured");

            //Translation
            textButtonAvatar.text = MLManager.GetString("avatarBtn");        
            textButton1.text = MLManager.GetString("menuButton1");
            textButton2.text = MLManager.GetString("menuButton2");
            textButton3.text = MLManager.GetString("menuButton3");
            textButton4.text = MLManager.GetString("menuButton4");
            textButton5.text = MLManager.GetString("menuButton5"); 
            accountButton.GetComponentInChildren<Text>().text = MLManager.GetString("menuButton6");

            Utils.AdjustImageType(this);
            //Check the version of game
            CheckVersion();

            //Old audio
            if (Utils.Settings.musicFlag)
            {

                if (Utils.Settings.musicVol > 0)
                {
                    // Maps the stored volume to decibels as 20*log10(v), so a stored 0.1 gives -20
                    // dB and 1 gives 0 dB. Log10 of zero is negative infinity, which is why the
                    // zero case is handled separately.
                    Music.audioMixer.SetFloat("MusicVol", 20 * Mathf.Log10(Utils.Settings.musicVol));
                }
                else
                {
                    // Zero volume is set straight to -80 dB because the log formula above cannot
                    // take 0.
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
                // With music turned off in settings both groups are set to 20*log10(1), which is 0
                // dB, not muted.
                Music.audioMixer.SetFloat("MusicVol", 20 * Mathf.Log10(1));
                Sound.audioMixer.SetFloat("SoundVol", 20 * Mathf.Log10(1));
            }
        }

        void Start()
        {
            //Check the daily reward earned
            if (!dailyReward)
            {
                // The flag is set before the request goes out, so the request is sent at most once
                // even if no reply comes.
                dailyReward = true;
                CheckDailyReward();
            }

            // Init TapDaq ADS
            if (!Tapdaq.AdManager.IsInitialised())
            {
                // The ad SDK is started only on the first menu visit; later visits find it already
                // started.
                Tapdaq.AdManager.Init();
            }
            #region Tutorial
            // A new player with no first battle gets the tutorial screen on its current slide and
            // goes to conquest; a player who has fought but not finished the first map goes to
            // conquest without that screen.
            if (!UserManager.Instance.firstBattleDone)
            {
                // Both tutorial events tag the user with the nickname and the "facc_id" variable
                // on the server-side user, read as an int.
                Analytics.CustomEvent("tutorialStart", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname},
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
                Debug.Log("tutorialStart");
                Debug.Log("Goooooooooooooooooooooooooooooooooooooooooooooooooooooooo Tutorial 1");
                tutorialScreen.GetComponent<Tutorial>().SetActualSlide();
                tutorialScreen.gameObject.SetActive(true);
                ScreenManager.Instance.GoToScreen(ScreenId.Conquest);
            }
            else if (!UserManager.Instance.firstMapDone)
            {
                Analytics.CustomEvent("deployTutorialStart", new Dictionary<string, object>
                {
                { "user_name", UserManager.Instance.Nickname},
                { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
                Debug.Log("deployTutorialStart");
                Debug.Log("Goooooooooooooooooooooooooooooooooooooooooooooooooooooooo Tutorial 2");
                ScreenManager.Instance.GoToScreen(ScreenId.Conquest);
            }
            #endregion
        }

        /// <summary>
        /// Forwards app pause and resume to the ad SDK.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            Tapdaq.AdManager.OnApplicationPause(pauseStatus);
        }

        /// <summary>
        /// Handles server replies by their "cmd" string; each command is checked in its own if, and
        /// a command matched by none of them is ignored.
        /// </summary>
        public override void OnExtensionResponse(Sfs2X.Core.BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            ISFSObject dt = (SFSObject)evt.Params["params"];

            // Only a refusal is handled here; a quick battle that succeeds is followed by
            // OnMatchmakingRoomJoined.
            if (cmd.Equals("quick_battle"))
            {
                bool resp = dt.GetBool("resp");
                if (!resp)
                {
                    ScreenManager.HideSpinner();
                    int error = dt.GetInt("er");
                    // Integer division drops the fraction, so a "cd" of 90500 milliseconds becomes
                    // 90 seconds before formatting.
                    int time = (dt.GetInt("cd") / 1000); //seconds remaining to enter in the queue
                    // The error code picks the localized message, and the formatted wait time is
                    // passed as its argument; the accept button's callback is empty.
                    new PopUp.Builder(PopUpType.OneButton, "PopUp")
                                    .SetMessage(MLManager.GetString(error, false, new object[] { Utils.Time.Format(time) }))
                                    .SetButton(MLManager.GetString("accept"),
                                        () =>
                                        {
                                        })
                                    .Build();
                }
            }

            if (cmd.Equals("daily_reward"))
            {
                bool resp = dt.GetBool("resp");
                if (resp)
                {
                    // "day" is the index of today's entry in the rewards list, used both to mark
                    // it and to scroll the list to it.
                    int num = dt.GetInt("day");
                    ISFSArray dailyRewards = dt.GetSFSArray("dailyRewards");
                    new PopUp.Builder(PopUpType.ListContainer, "PopUp")
                        .SetMessage(MLManager.GetString("dailyreward"))
                        .SetItems(dailyRewards, num)
                        .FocusInTheItem(num)
                        .SetButton(MLManager.GetString("getreward"),
                        () =>
                        {
                            // Claiming sends an empty object with "consume_reward" in the "Menu"
                            // group; the result comes back into this method under that command.
                            ISFSObject ob = new SFSObject();
                            SendExtensionRequest("consume_reward", ob, "Menu");
                        });
                }
            }

            if (cmd.Equals("consume_reward"))
            {
                bool resp = dt.GetBool("resp");
                if (resp)
                {
                    // Only the first entry of the returned array is read, and its "type" decides
                    // the reward: 1 coins, 2 a boost, 3 an armor set.
                    ISFSArray reward = dt.GetSFSArray("dailyRewards");
                    ISFSObject ob = reward.GetSFSObject(0);
                    switch (ob.GetInt("type"))
                    {
                        case 1:
                            int money = ob.GetInt("amount");
                            new PopUp.Builder(PopUpType.Details, "Daily rewards ok")
                            .SetTitle(money + " " + MLManager.GetString("virtcoinBtn"))
                            .SetMessage(MLManager.GetString("dailyRewardsVirtcoinsMessage"))
                            .SetButton(MLManager.GetString("accept"))
                            .SetIcon(PopUp.Builder.IconType.VirtCoin)
                            .Build();
                            // Coins are added to the local balance after the popup is built, so
                            // the client total follows the server grant without a refresh.
                            UserManager.Instance.Virtcoins += money;
                            break;
                        case 2:
                            int cons_id = ob.GetInt("cons_id");
                            new PopUp.Builder(PopUpType.Details, "Daily rewards ok")
                            .SetTitle(MLManager.GetString("consumable" + cons_id))
                            .SetMessage(MLManager.GetString("dailyRewardsBoostMessage"))
                            .SetButton(MLManager.GetString("accept"))
                            .SetIcon(PopUp.Builder.IconType.Boost, cons_id)
                            .Build();
                            Avatar.Consumable newBoost = new Avatar.Consumable();
                            newBoost.Id = cons_id;
                            newBoost.Amount = 0;
                            user.CurrentAvatar.AddItem(newBoost);
                            // Current Unix time in seconds, counted from 1970-01-01 UTC.
                            TimeSpan time = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                            int val = (int)time.TotalSeconds;
                            // LastUse is set 86400 seconds, one day, ahead of now; for example a
                            // grant at 1,000,000 stores 1,086,400.
                            newBoost.LastUse = val + 86400;
                            break;
                        case 3:
                            int armor = ob.GetInt("armo_id");
                            new PopUp.Builder(PopUpType.Details, "Daily rewards ok")
                            .SetTitle(Serializable.JsonAssets.GetArmor(armor).name)
                            .SetMessage(MLManager.GetString("dailyRewardsArmorMessage"))
                            .SetButton(MLManager.GetString("accept"))
                            .SetIcon(PopUp.Builder.IconType.Armor)
                            .Build();
                            // The loop runs for i from 1 to 4, adding four armor pieces with
                            // PieceId 1, 2, 3 and 4, all of the armor id granted.
                            for (int i = 1; i < 5; i++)
                            {
                                UserManager.Instance.CurrentAvatar.AddItem(new Avatar.ArmorPiece { ArmorId = armor, PieceId = i });
                            }              
                            break;
                        default: Debug.Log("noting...."); break;
                    }
             
                }
            }            
        }

        #region Checkers       
        /// <summary>
        /// Send a request to the server to check the last version of game for clients
        /// </summary>
        private void CheckVersion()
        {
            SFSObject ob = new SFSObject();
            // The version request carries an empty object and, unlike the daily reward request, is
            // sent with no group argument.
            SendExtensionRequest("supported_versions", ob);
        }

        /// <summary>
        /// Send a request to the server to get the daily reward 
        /// </summary>
        private void CheckDailyReward()
        {
            SFSObject ob = new SFSObject();
            // Sent in the "Menu" group, like the claim request in OnExtensionResponse.
            SendExtensionRequest("daily_reward", ob, "Menu");
        }
        #endregion Checkers

        #region Button functions
        /// <summary>
        /// Called when the server allow the client to match in a room, whenever the player
        /// find a match or create a match thanks to it, the command will be called
        /// to select the next screen to go with the battle.
        /// </summary>
        /// <param name="sender">Who i call this event</param>
        /// <param name="e">Null</param>
        private void OnMatchmakingRoomJoined(object sender, System.EventArgs e)
        {
            // Moves to the matchmaking screen once the matchmaking manager has joined a room,
            // whether the room was found or created.
            ScreenManager.Instance.GoToScreen(ScreenId.Matchmaking);
        }

        /// <summary>
        /// Called when the player press the 'Quick battle' button
        /// </summary>
        public void BattleButton()
        {
            Analytics.CustomEvent("QuickBattleButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname},
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
            // The lobby group is subscribed before matchmaking starts, so its rooms reach the
            // client.
            ListenToGroup("lobby");
            // The screen does not change here; the move to matchmaking waits for the
            // MatchmakingRoomJoined event.
            MatchmakingManager.Instance.JoinMatchmakingRoom(false, true);
        }

        /// <summary>
        /// Manage the groups to sent the current rooms, friend list or members.
        /// </summary>
        /// <param name="id">The group id</param>
        void ListenToGroup(string id)
        {
            // The group check means a second press of quick battle does not send a second
            // subscription request.
            if (!Connection.RoomManager.ContainsGroup(id))
            {
                Connection.Send(new Sfs2X.Requests.SubscribeRoomGroupRequest(id));
            }
        }

        /// <summary>
        /// Button to enter in the conquest mode
        /// </summary>
        public void ConquerButton()
        {
            Analytics.CustomEvent("ConquerButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname},
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
            ScreenManager.Instance.GoToScreen(ScreenId.Conquest); 
        }

        /// <summary>
        /// Button to enter in the faction screen, or to create or join a faction
        /// </summary>
        public void FactionsButtons()
        {
            
            // The first event carries only the nickname, not the faction account id.
            Analytics.CustomEvent("FactionsButtons", new Dictionary<string, object>
            {
                { "user_name", UserManager.Instance.Nickname},
            });
            
            // check if has faction or not
            if (string.IsNullOrEmpty(user.FactionName))
            {
              
                Analytics.CustomEvent("FactionCreateJoin", new Dictionary<string, object>
                    {
                        { "user_name", UserManager.Instance.Nickname},
                    }); 

                ScreenManager.Instance.GoToScreen(ScreenId.FactionCreateJoin);
            }
            else
            {
                
                Analytics.CustomEvent("ConquerButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname},
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
                ScreenManager.Instance.GoToScreen(ScreenId.MyFaction);

            }
           
        }

        public void ShopButton()
        {
            // Sends the "video_reward" request with the "check_vc" action straight through
            // Connection, then opens the armor shop at once without waiting for the reply.
            SFSObject ob = new SFSObject();
            ob.PutText("action", "check_vc");
            ExtensionRequest request = new ExtensionRequest("video_reward", ob);
            Connection.Send(request);
            Analytics.CustomEvent("ShopButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname},
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
            ScreenManager.Instance.GoToScreen(ScreenId.ShopArmor);
        }

        public void ServersButton()
        {
            Analytics.CustomEvent("ServersButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname},
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
            // Opens the servers screen after logging the press with nickname and faction account
            // id.
            ScreenManager.Instance.GoToScreen(ScreenId.MyServers);
        }

        /// <summary>
        /// Button to enter in the account screen
        /// </summary>
        public void CuentaButton()
        {
            Analytics.CustomEvent("CuentaButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname},
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
            // Opens the account screen; the button's label is set in Awake from "menuButton6".
            ScreenManager.Instance.GoToScreen(ScreenId.MyAccount); 
        }

        /// <summary>
        /// Button to enter in the settings screen
        /// </summary>
        public void SettingsButton()
        {
            Analytics.CustomEvent("SettingsButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname},
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
            // Opens the settings screen, which holds the music and sound values that Awake reads.
            ScreenManager.Instance.GoToScreen(ScreenId.Settings); 
        }

        /// <summary>
        /// Button to enter in the avatar selection screen
        /// </summary>
        public void AvatarButton()
        {
            Analytics.CustomEvent("AvatarButton", new Dictionary<string, object>
                {
                    { "user_name", UserManager.Instance.Nickname },
                    { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                });
            // Opens avatar selection; the avatar button's image and label are set in Awake.
            ScreenManager.Instance.GoToScreen(ScreenId.SelectAvatar);
        }
        #endregion
    }
}
