/*
 * Runs the game's settings screen. Start skins the widgets with asset-bundle sprites, fills the
 * labels with localized strings, builds the language dropdown and wires the buttons.
 * CustomInitialize loads stored volumes into the sliders, and CustomFinalize writes the slider,
 * toggle and zoom state back into Utils.Settings, sending push-notification changes to the server.
 * The volume methods turn linear slider values into decibels on the audio mixer. The story video
 * hides the canvases and soundtrack, and LateUpdate brings them back through SkipVideoIntro when
 * playback ends. The dropdown index depends on the order of the JSON languages list, both when the
 * list is shown and when a choice is read back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Sfs2X.Entities.Data;
using Bravavia;
using UnityEngine.Audio;
using UnityEngine.Analytics;
using Sfs2X.Requests;
using UnityEngine.SceneManagement;

namespace Bravavia
{
    /// <summary>
    /// Screen subclass whose CustomInitialize and CustomFinalize overrides load stored audio
    /// settings into the sliders and save the sliders and toggles back to Utils.Settings.
    /// </summary>
    public class Settings : Screen
    {
        [SerializeField]
        private GameObject soundTrack;

        [SerializeField]
        private GameObject canvasCamera;

        [SerializeField]
        private GameObject canvasOverlay;

        [SerializeField]
        private GameObject canvasSkip;
        
        [SerializeField]
        private Button skipButton;

        [SerializeField]
        private Text soundsText;
        [SerializeField]
        private Text musicText;
        [SerializeField]
        private Text notificationText;

        [SerializeField]
        private VideoPlayer unityVideoPlayer;
        [SerializeField]
        private Text attackNotificationText;
        [SerializeField]
        private Text notificationSoundText;
        [SerializeField]
        private Text battleText;
        [SerializeField]
        private Text generalText;
        [SerializeField]
        private Text langText;
        [SerializeField]
        private Text accountText;
        [SerializeField]
        private Image containerBox;
        [SerializeField]
        private Image handleSound;
        [SerializeField]
        private Image musicFill;
        [SerializeField]
        private Image soundFill;
        [SerializeField]
        private Image handleMusic;
        [SerializeField]
        private Image toggleBackground;
        [SerializeField]
        private Image toggleCheck;
        [SerializeField]
        private Image toggleAttackBackground;
        [SerializeField]
        private Image toggleAttackCheck;
        [SerializeField]
        private Image toggleCheckZoom;
        [SerializeField]
        private Text checkZoomText;
        [SerializeField]
        private Image toggleSoundNotificationBackground;
        [SerializeField]
        private Image toggleSoundNotificationCheck;
        [SerializeField]
        private Image toggleAutoZoon;
        [SerializeField]
        private Image battleButtonI;
        [SerializeField]
        private Image generalButtonI;
        [SerializeField]
        private Image accountButtonI;

        [SerializeField]
        private Slider musicVolume;
        [SerializeField]
        private Slider soundVolume;
        [SerializeField]
        private Toggle notificationToggle;
        [SerializeField]
        private Toggle attackNotificationToggle;
        [SerializeField]
        private Toggle soundNotificationToggle;
        [SerializeField]
        private Toggle autoZoon;

        [SerializeField]
        private AudioMixerGroup Music;
        [SerializeField]
        private AudioMixerGroup Sound;
        [SerializeField]
        private Button btnCredits;
        [SerializeField]
        private Button videoIntro;

        [SerializeField]
        private Button createMatchButton;
        [SerializeField]
        private Button joinMatchButton;
        [SerializeField]
        private Image joinMatchImage;
        [SerializeField]
        private Image createMatchImage;

        [SerializeField]
        private Text btnCreditsText;
        [SerializeField]
        private Button tutorialButton;

        [SerializeField]
        private GameObject battle;
        [SerializeField]
        private GameObject general;
        [SerializeField]
        private GameObject account;

        [SerializeField]
        private Dropdown languages;

        /// <summary>
        /// Localized language names, added in the same order as JsonAssets.Settings.languages, so
        /// dropdown index i always means the i-th entry of that list.
        /// </summary>
        List<string> m_DropOptions = new List<string>();
        /// <summary>
        /// Tab sprites for the selected and unselected states, loaded in Start and reused by the
        /// three Select methods.
        /// </summary>
        private Sprite Select;
        private Sprite deselect;

        /// <summary>
        /// Set by LateUpdate once the video has been seen playing, so the end of playback can be
        /// told apart from the frames before it starts.
        /// </summary>
        private bool isShowingVideo = false;

        // Use this for initialization
        void Start()
        {
            accountText.text = MLManager.GetString("Account");
            containerBox.sprite = Utils.AssetBundles.Panel01;
            handleMusic.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Slider");
            handleSound.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Slider");

            toggleBackground.sprite = Utils.AssetBundles.Panel03;
            toggleCheck.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "CheckIcon");
            toggleAttackBackground.sprite = Utils.AssetBundles.Panel03;
            toggleAttackCheck.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "CheckIcon");
            toggleCheckZoom.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "CheckIcon");
            toggleSoundNotificationBackground.sprite = Utils.AssetBundles.Panel03;
            toggleSoundNotificationCheck.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "CheckIcon");
            toggleAutoZoon.sprite = Utils.AssetBundles.Panel03;

            languages.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
            Select = Utils.AssetBundles.Tab02;
            deselect = Utils.AssetBundles.Tab01;
            // Start opens with the same tab sprites and panel states that SelectGeneral sets.
            generalButtonI.sprite = Select;
            battleButtonI.sprite = deselect;

            accountButtonI.sprite = deselect;
            general.SetActive(false);
            battle.SetActive(true);
            account.SetActive(false);

            // The options must exist before the value is assigned below, otherwise the index has
            // no entry to select.
            ChargueLangs();

            // Uses the stored language to pick the matching dropdown entry, keeping the dropdown
            // and Utils.Language in step when the screen opens.
            languages.value = SetTheValueLanguage();

            btnCredits.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            btnCredits.GetComponent<Image>().type = Image.Type.Sliced;
            tutorialButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            tutorialButton.GetComponent<Image>().type = Image.Type.Sliced;
            videoIntro.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            videoIntro.GetComponent<Image>().type = Image.Type.Sliced;
            videoIntro.GetComponentInChildren<Text>().text = MLManager.GetString("story", true);
            // GetComponentsInChildren includes the button's own Image at index 0, so index 1 is
            // the first Image found beneath it.
            tutorialButton.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "SmithImage01");

            btnCreditsText.text = MLManager.GetString("creditsButton");
            notificationText.text = MLManager.GetString("notificationSettings");
            attackNotificationText.text = MLManager.GetString("notificationAttackSettings");
            notificationSoundText.text = MLManager.GetString("notificationSoundSettings");
            musicText.text = MLManager.GetString("music");
            soundsText.text = MLManager.GetString("sound");
            battleText.text = MLManager.GetString("battleButtonText");
            generalText.text = MLManager.GetString("general");
            langText.text = MLManager.GetString("selectLag");
            checkZoomText.text = MLManager.GetString("autoZoom");

            createMatchButton.GetComponentInChildren<Text>().text = MLManager.GetString("createMatchButton");
            createMatchButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;

            joinMatchImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "JoinRoomIllustration");
            joinMatchButton.GetComponentInChildren<Text>().text = MLManager.GetString("joinMatchButton");
            joinMatchButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;

            createMatchImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "CreateRoomIllustration");

            // Fractional values are needed because the volume methods take log10 of the value;
            // with whole numbers only, the slider would jump between integer steps.
            musicVolume.wholeNumbers = false;
            soundVolume.wholeNumbers = false;
            musicVolume.onValueChanged.AddListener(delegate { ValueChangeCheck(); });
            soundVolume.onValueChanged.AddListener(delegate { ValueChangeCheck(); });

            // The toggles start from the stored flags, so CustomFinalize can spot a change by
            // comparing against these same fields.
            notificationToggle.isOn = Utils.Settings.pushNotification;
            attackNotificationToggle.isOn = Utils.Settings.attaclPushNotification;
            soundNotificationToggle.isOn = Utils.Settings.pushNotificationSound;
            autoZoon.isOn = Utils.Settings.autoZoon;

            tutorialButton.onClick.AddListener(() => ScreenManager.Instance.GoToScreen(ScreenId.Tutorial));
            createMatchButton.onClick.AddListener(() => CreateMatch());
            joinMatchButton.onClick.AddListener(() => JoinMatch());

            Utils.AdjustImageType(this);
        }
        /// <summary>
        /// Returns the position of Utils.Language in the JSON languages list, which matches the
        /// dropdown order built by ChargueLangs. For example, with the list English, French, German
        /// and the language German, it returns 2. If no entry matches, it returns 1.
        /// </summary>
        int SetTheValueLanguage()
        {
            string[] myArray = Bravavia.Serializable.JsonAssets.Settings.languages.ToArray();
            Debug.Log("lenguage  de este equipo................" + Utils.Language);
            for (var i = 0; i < myArray.Length; i++)
            {
                Debug.Log(myArray[i]);
                Debug.Log(MLManager.GetString(myArray[i]));
                if (Utils.Language.Equals(myArray[i]))
                {
                    Debug.Log("Este es el idiomaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa" + MLManager.GetString(myArray[i]));
                    return i;
                }
            }
            return 1;
        }

        /// <summary>
        /// Hides both main canvases and the soundtrack, shows the skip canvas and button, and
        /// starts the story video for the current language. SkipVideoIntro undoes each of these
        /// steps, either when called directly or when LateUpdate sees that playback has ended.
        /// </summary>
        public void ShowVideoStory()
        {
            canvasSkip.SetActive(true);
            skipButton.gameObject.SetActive(true);
            canvasCamera.GetComponent<Canvas>().enabled = false;
            canvasOverlay.GetComponent<Canvas>().enabled = false;

            var videos = new Dictionary<string, string>()
            {
                {"English", "y-_qtMGbwBw&t=2s"},
                {"French", "eVSqKX6_dGE"},
                {"German", "Gi7_7P_wNCg"},
                {"Italian","UbjPNPqthPM"},
                {"Portuguese", "ja2-gHZ1_IM&feature"},
                {"Russian", "o9_skp35M4w"},
                {"Spanish", "dJYT4W8Sq3M&t"},
                {"Indonesian", "yI8P9QPRJiM&feature"},
                {"Malay", "J6w1A-wGsDs"},
                {"Thai", "5JzbvE6goNA&feature"},
                {"Vietnamese", "Ys5lqRgaX_I&feature"}
            };

            // Any language missing from the table falls back to the "English" entry, so an
            // unlisted Utils.Language still plays a video instead of throwing on lookup.
            unityVideoPlayer.GetComponent<HighQualityPlayback>().videoId = videos.ContainsKey(Utils.Language) ? videos[Utils.Language] : videos["English"];

            unityVideoPlayer.gameObject.SetActive(true);
            soundTrack.SetActive(false);
            unityVideoPlayer.Play();
            // Index 0 of GetComponentsInChildren is the VideoPlayer on the object itself, so [1]
            // starts a second player found among its children at the same time.
            unityVideoPlayer.GetComponentsInChildren<VideoPlayer>()[1].Play();
        }

        /// <summary>
        /// Running after Update each frame, the first frame the player reports playing sets the
        /// flag. When the flag is set and playback has stopped, the UI is restored. Without the
        /// flag, the restore would fire on every frame before the video starts, since isPlaying is
        /// false then too.
        /// </summary>
        void LateUpdate()
        {

            if (unityVideoPlayer.isPlaying)
            {
                isShowingVideo = true;
            }

            if (isShowingVideo && !unityVideoPlayer.isPlaying)
            {
                SkipVideoIntro();
            }
        }

        /// <summary>
        /// Hide the video and restore all ui and sound
        /// </summary>
        public void SkipVideoIntro()
        {
            // Reports the analytics event whether the video was skipped or simply ended, because
            // LateUpdate routes both cases here.
            Analytics.CustomEvent("skipVideoIntro");
            Debug.Log("skipVideoIntro");
            unityVideoPlayer.gameObject.SetActive(false);
            canvasCamera.GetComponent<Canvas>().enabled = true;
            canvasOverlay.GetComponent<Canvas>().enabled = true;
            canvasSkip.SetActive(false);
            skipButton.gameObject.SetActive(false);
            soundTrack.SetActive(true);

            // Clearing the flag stops LateUpdate from calling this again on the next frame,
            // because the now inactive player no longer reports playing.
            isShowingVideo = false;
        }

        /// <summary>        
        /// Show all credits
        /// </summary>
        public void ShowCredits()
        {
            ScreenManager.Instance.GoToScreen(ScreenId.ScreenCredits);
        }

        public void ValueChangeCheck()
        {
        }

        /// <summary>
        /// Set a value sounds
        /// </summary>
        public void SetSfxLvl(float sfxLvl)
        {
            if (soundVolume.value > 0)
            {
                sfxLvl = 20 * Mathf.Log10(soundVolume.value);
            }
            else
            {
                sfxLvl = -80;
            }
            // Writes the exposed mixer parameter "SoundVol", and the fill image then follows the
            // slider position as a 0–1 amount.
            Sound.audioMixer.SetFloat("SoundVol", sfxLvl);
            soundFill.fillAmount = soundVolume.value;
            soundFill.color = new Color(0, 255, 255, 255);
        }
        /// <summary>
        /// Set a value to music
        /// </summary>
        public void SetMusicLvl(float musicLvl)
        {
            if (musicVolume.value > 0)
            {
                musicLvl = 20 * Mathf.Log10(musicVolume.value);
            }
            else
            {
                musicLvl = -80;
            }
            Music.audioMixer.SetFloat("MusicVol", musicLvl);
            musicFill.fillAmount = musicVolume.value;
            musicFill.color = new Color(0, 255, 255, 255);
        }

        /// <summary>
        /// musicFlag is only ever set true by CustomFinalize. Until a first save, both sliders
        /// start at their maximum; after that, they restore the stored linear values. The fill
        /// images are set directly so the bars match the sliders as soon as the screen opens.
        /// </summary>
        protected override void CustomInitialize()
        {     
            if (Utils.Settings.musicFlag)
            {
                musicVolume.value = Utils.Settings.musicVol;
                soundVolume.value = Utils.Settings.soundVol;
                //Fill the music
                musicFill.fillAmount = musicVolume.value;
                musicFill.color = new Color(0, 255, 255, 255);

                soundFill.fillAmount = soundVolume.value;
                soundFill.color = new Color(0, 255, 255, 255);
            }
            else
            {
                musicVolume.value = musicVolume.maxValue;
                soundVolume.value = soundVolume.maxValue;

                //Fill the music
                musicFill.fillAmount = musicVolume.value;
                musicFill.color = new Color(0, 255, 255, 255);

                soundFill.fillAmount = soundVolume.value;
                soundFill.color = new Color(0, 255, 255, 255);
            }                
        }

        /// <summary>
        /// Stores each volume both as its linear slider value and as decibels (-80 for zero), which
        /// matches what SetSfxLvl and SetMusicLvl send to the mixer. It then copies auto zoom,
        /// handles the notification toggles and saves everything in one call at the end.
        /// </summary>
        protected override void CustomFinalize()
        {
            // Save sound
            Utils.Settings.soundVol = soundVolume.value;
            if (soundVolume.value > 0)
            {
                Utils.Settings.soundVolLog = 20 * Mathf.Log10(soundVolume.value);
                Utils.Settings.musicFlag = true;
            }
            else
            {
                Utils.Settings.soundVolLog = -80;
            }

            // Save music
            Utils.Settings.musicVol = musicVolume.value;
            if (musicVolume.value > 0)
            {   
                Utils.Settings.musicVolLog = 20 * Mathf.Log10(musicVolume.value);
            }
            else
            {
                Utils.Settings.musicVolLog = -80;
            }

            // Once this is set, the next CustomInitialize reads the saved volumes instead of
            // resetting the sliders to maximum.
            Utils.Settings.musicFlag = true;
            
            // Autozoon
            if (Utils.Settings.autoZoon != autoZoon.isOn)
            {
                Utils.Settings.autoZoon = autoZoon.isOn;
            }

            // The server is only contacted when at least one of the three toggles differs from its
            // stored flag. All three are then written and sent together, so the server always gets
            // a complete set.
            if (Utils.Settings.pushNotification != notificationToggle.isOn ||
                Utils.Settings.pushNotificationSound != soundNotificationToggle.isOn ||
                Utils.Settings.attaclPushNotification != attackNotificationToggle.isOn)
            {
                Utils.Settings.pushNotification = notificationToggle.isOn;
                Utils.Settings.pushNotificationSound = soundNotificationToggle.isOn;
                Utils.Settings.attaclPushNotification = attackNotificationToggle.isOn;
                SendPushNotificationConfig();
            }

            Utils.Settings.Save();
        }

        /// <summary>
        /// Packs the three stored notification flags into one SFSObject and sends it as the
        /// "push_config" extension request, passing "Menu" along. It must run after the flags are
        /// updated, as CustomFinalize does.
        /// </summary>
        private void SendPushNotificationConfig()
        {
            SFSObject requestObject = new SFSObject();
            requestObject.PutBool("notification", Utils.Settings.pushNotification);
            requestObject.PutBool("sound", Utils.Settings.pushNotificationSound);
            requestObject.PutBool("notificacion_ataque", Utils.Settings.attaclPushNotification);
            SendExtensionRequest("push_config", requestObject, "Menu");
        }

        /// <summary>
        /// Charge a languages
        /// </summary>
        private void ChargueLangs()
        {
            string[] myArray = Bravavia.Serializable.JsonAssets.Settings.languages.ToArray();
            for (var i = 0; i < myArray.Length; i++)
            {
                Debug.Log("idioooooooooooooooooooooooooooooomas: " + MLManager.GetString(myArray[i]) + "                          " + myArray[i]);
                m_DropOptions.Add(MLManager.GetString(myArray[i]));
            }
            //Clear the old options of the Dropdown menu
            languages.ClearOptions();
            //Add the options created in the List above
            languages.AddOptions(m_DropOptions);
        }

        /// <summary>
        /// Marks the general tab button as selected and shows the battle panel, which is the same
        /// layout Start opens with.
        /// </summary>
        public void SelectGeneral()
        {
            generalButtonI.sprite = Select;
            battleButtonI.sprite = deselect;
            accountButtonI.sprite = deselect;
            general.SetActive(false);
            battle.SetActive(true);
            account.SetActive(false);
        }

        /// <summary>
        /// Marks the battle tab button as selected and shows the general panel, hiding the others.
        /// </summary>
        public void SelectBattle()
        {
            generalButtonI.sprite = deselect;
            battleButtonI.sprite = Select;
            accountButtonI.sprite = deselect;
            general.SetActive(true);
            battle.SetActive(false);
            account.SetActive(false);
        }

        /// <summary>
        /// Marks the account tab button as selected and shows only the account panel.
        /// </summary>
        public void SelectAccount()
        {
            generalButtonI.sprite = deselect;
            battleButtonI.sprite = deselect;
            accountButtonI.sprite = Select;
            general.SetActive(false);
            battle.SetActive(false);
            account.SetActive(true);
        }

        /// <summary>
        /// Logs an analytics event with the player's nickname and the integer "facc_id" user
        /// variable, and subscribes to the "privateLobby" room group. It then opens the screen for
        /// creating a private match.
        /// </summary>
        public void CreateMatch()
        {
            Analytics.CustomEvent("CreateMatchButton", new Dictionary<string, object> {
                { "user_name", UserManager.Instance.Nickname                           },
                { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()  }
            });
            ListenToGroup("privateLobby");
            ScreenManager.Instance.GoToScreen(ScreenId.CreatePrivateMatch);
        }

        /// <summary>
        /// Same steps as CreateMatch with its own analytics event name, ending on the screen for
        /// joining a private match.
        /// </summary>
        public void JoinMatch()
        {
            Analytics.CustomEvent("JoinMatchButton", new Dictionary<string, object> {
                { "user_name", UserManager.Instance.Nickname                          },
                { "user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue() }
            });
            ListenToGroup("privateLobby");
            ScreenManager.Instance.GoToScreen(ScreenId.JoinPrivateMatch);
        }

        /// <summary>
        /// Sends SubscribeRoomGroupRequest only when the room manager does not already hold the
        /// group, so opening both match screens in turn sends a single subscription.
        /// </summary>
        private void ListenToGroup(string id)
        {
            if (!Connection.RoomManager.ContainsGroup(id))
            {
                Connection.Send(new SubscribeRoomGroupRequest(id));
            }
        }

        /// <summary>
        /// Method that changes language
        /// </summary>
        public void ChangeLanguageValue()
        {
            string word;
            int value = this.languages.value;
            word = Bravavia.Serializable.JsonAssets.Settings.languages[value];

            Debug.Log("Changed language!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! " + word + "          " + this.languages.value + "             "+ Utils.Language);
            if (!word.Equals(Utils.Language))
            {
                Debug.Log("Changeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeee");
                MLManager.ChangeLanguage(word);
                Utils.Settings.language = word;
                SceneManager.LoadScene("Menu");
            }
        }
    }
}
