/*
 * Drives the arena's in-battle HUD and its end-of-battle screen from a single scene-wide
 * component. It covers minimap icons, skill buttons with cooldown fills, the match clock,
 * low-health effects, checkpoints and turrets, quick team messages, the reward popup, an animated
 * XP bar and the ally/enemy info lists. Awake publishes the static instance and Start computes the
 * screen-based minimap scale that every world-to-minimap conversion uses. Game code pushes state
 * in through the public methods. Update then does the per-frame work: cooldown fills, tracking the
 * local player's icon, camera zoom and the XP bar animation. Timed behaviour runs on
 * InvokeRepeating callbacks and coroutines, several of them started and stopped by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;

using Bravavia.Serializable;

namespace Bravavia.Arena
{
    /// <summary>
    /// Public methods receive battle events and write them into inspector-assigned UI objects.
    /// Skill methods mostly take one-based skill numbers and convert them to array indices. Private
    /// fields hold the state that Update and the timers read back on later frames.
    /// </summary>
    public sealed class UIManager : MonoBehaviour
    {
        [SerializeField]
        public Image facebookShare;

        [SerializeField]
        public Image buttonMainMenuImg;

        [SerializeField]
        public Image videoAdButton;

        /// <summary>
        /// When blocked is true the button stops taking input, and its child label is set to the
        /// given text either way. Unlike setAdButtonInteractable, it leaves the colours and the
        /// overlay image as they are.
        /// </summary>
        public void ChangeVideoAdButtonStatus(bool blocked, string text)
        {
            videoAdButton.GetComponent<Button>().interactable = !blocked;
            videoAdButton.GetComponent<Button>().GetComponentInChildren<Text>().text = text;
        }

        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy, so Instance is null before this component
        /// wakes and after it is destroyed.
        /// </summary>
        private static UIManager instance;

        [SerializeField]
        private Canvas myCanvas;
        [SerializeField]
        private Canvas mSecunadaryCanvas;

        /// <summary>
        /// Highlight objects for the quick-message buttons. SelectMessage and DeselectMessage index
        /// them by message type minus one.
        /// </summary>
        [Space(5)]
        [Header("message  Buttons")]
        [SerializeField]
        private GameObject[] selectButtonMessage;
        [SerializeField]
        private Image[] buttonsMessage;

        /// <summary>
        /// One image per skill, indexed by skill number minus one. fillAmount carries two meanings:
        /// during a cooldown it is the progress from 0 to 1, and outside one it is 0 for a blocked
        /// skill and 1 for a ready one.
        /// </summary>
        [Space(5)]
        [Header("Skills  Buttons")]
        [SerializeField]
        private Image[] skillsButon;
        /// <summary>
        /// Remaining-seconds labels, parallel to skillsButon. They are blank whenever the skill is
        /// not cooling down.
        /// </summary>
        [SerializeField]
        private Text[] numberCD;
        [SerializeField]
        private Image[] skillsButonShadow;
        /// <summary>
        /// Per-skill cancel buttons, parallel to skillsButon. They are moved to the same slot as
        /// their skill and shown or hidden by ActiveCancelButton and DesactiveCancelButton.
        /// </summary>
        [SerializeField]
        private GameObject[] cancelButton;

        [Space(5)]
        [Header("Exit Bar")]
        [SerializeField]
        private Image exitPanel;
        [SerializeField]
        private Image warnigTextConatainer;
        [SerializeField]
        private GameObject exitPopUP;
        /// <summary>
        /// Progress bar of the exit popup. WaitForExit fills it in 30 equal steps before leaving
        /// the battle.
        /// </summary>
        [SerializeField]
        private Image filledBar;
        [SerializeField]
        private Text exitText;
        [SerializeField]
        private Text quitBattleWarningText;

        [Space(5)]
        [Header("Tutorial")]
        [SerializeField]
        private Image tutorialContainer;
        [SerializeField]
        private Image smithImage;
        [SerializeField]
        private Text tutorialText;

        [Space(5)]
        [Header("General")]
        [SerializeField]
        Animator feedBackMSMAnimator;

        [Space(5)]
        [Header("Time")]
        [SerializeField]
        private GameObject timeBattle;
        [SerializeField]
        private Text timeMEnu;
        [SerializeField]
        private AudioSource countDown;
        [SerializeField]
        Text feedBackMSMText;

        [SerializeField]
        Text lagInfo;
        [SerializeField]
        Image LAGIcon;

        [SerializeField]
        Transform miniMap;

        [SerializeField]
        GameObject playerMinimapa;
        [SerializeField]
        GameObject allyMiniMap;
        [SerializeField]
        GameObject othersPlayersMiniMap;

        [SerializeField]
        GameObject popUpVictory;
        [SerializeField]
        GameObject respawnMessage;
        [SerializeField]
        GameObject WaitingForPlayrsSpiner;

        [SerializeField]
        private Animator shieldBreak;    
                      
        [SerializeField]
        private GameObject AfkCanvas;

        bool reduceShield;

        /// <summary>
        /// True while the low-health overlay and the critical audio snapshot are on. ShieldManager
        /// and HealthManager set it, and ShieldManager and ShowBattleEnded clear it.
        /// </summary>
        private bool activarCritico;

        [SerializeField]
        private GameObject critical;

        [SerializeField]
        Animator criticalSoundAnim;

        bool reduceLife;

        /// <summary>
        /// Cached in Awake. The end screen reads the current avatar's name, type and abilities from
        /// it, and writes the new level back to it.
        /// </summary>
        UserManager user;

        /// <summary>
        /// World transform of the local player, set by SpawMy. Until the battle ends, Update
        /// converts its position into minimap coordinates every frame.
        /// </summary>
        Transform playerPosi;

        /// <summary>
        /// Minimap icon instance of the local player. Its child Image has its sprite swapped for
        /// the healing and OK messages, and INeedH restores it.
        /// </summary>
        Transform player;
        /// <summary>
        /// Maps network player ids to their minimap icon transforms. SpawAllied and SpawOthers add
        /// entries and KillNetPlayer removes them. TransformICON, Invisible and Visible index the
        /// dictionary directly, so an unknown id throws there, while the message helpers check
        /// ContainsKey first.
        /// </summary>
        Dictionary<int, Transform> playersIcon = new Dictionary<int, Transform>();
        /// <summary>
        /// Minimap scale factors computed in Start. dY comes from the screen width and scales the
        /// icon's x, and dX comes from the screen height and scales its y. On a 1080 x 1920 screen
        /// at 400 dpi, dY = 2.7 * 0.285 = 0.7695 and dX = 4.8 * 0.285 = 1.368.
        /// </summary>
        float dX;
        float dY;
        float dpy;

        int xpWon;

        int lvS;

        /// <summary>
        /// Eighteen cooldown slots, one per skill button index. timeSkillCD holds the total
        /// duration, numberTimeCD counts down for the label, and itime counts up so that itime /
        /// timeSkillCD gives the fill ratio.
        /// </summary>
        float[] timeSkillCD = new float[18];
        float[] numberTimeCD = new float[18];
        float[] itime = new float[18];

        /// <summary>
        /// Base respawn seconds. RespawnTime multiplies it by the player's death count.
        /// </summary>
        int respawT = 5;
        public bool isAutoZoon = true;

        /// <summary>
        /// skillCD is true while a cooldown runs. skillBlock is true after DeseceltTheSkill until
        /// the skill is unblocked or its cooldown ends. Either flag, or isblockAll, makes
        /// IsCoolDownF report the skill as unavailable.
        /// </summary>
        bool[] skillCD = new bool[18];
        bool[] skillBlock = new bool[18];

        /// <summary>
        /// Ordered slot anchors on screen. The n-th shown skill's button, shadow, selection
        /// highlight and cancel button are all moved to slot n.
        /// </summary>
        [SerializeField]
        Transform[] skillsButonPosition;
        [SerializeField]
        GameObject[] selectionsSkills;

        [SerializeField]
        private Image lostBatle;
        [SerializeField]
        private Sprite winBatle;

        /// <summary>
        /// Number of skill buttons placed in slots, set by ShowHabilityButton and
        /// ButtonsSelectedSkills.
        /// </summary>
        public int NumberOfSkills
        {
            get;
            set;
        }

        float startTime;

        /// <summary>
        /// Write-only. ShowBattleEnded recomputes myAvatarLevel from XP and overwrites whatever was
        /// set here.
        /// </summary>
        public int AvatarLevel
        {
            set
            {
                myAvatarLevel = value;
            }
        }

        /// <summary>
        /// Stored in avatarT and compared against AvatarType values. It picks the armor sprite
        /// folder and the portrait on the end screen.
        /// </summary>
        public int AvatarTipe
        {
            set
            {
                avatarT = value;
            }
        }

        /// <summary>
        /// Message markers, one per checkpoint and indexed by checkpoint id minus one.
        /// FocusCheckpoint shows a marker and hides it again after timeMessage.
        /// </summary>
        [SerializeField]
        Image[] checkpointsMSM;
        /// <summary>
        /// checkpoints and turrets are parallel arrays indexed by id minus one. Each slot shows
        /// either the checkpoint or the turret, and ActiveCheckpoint and SetTurrets swap between
        /// them.
        /// </summary>
        [SerializeField]
        private Image[] checkpoints;
        [SerializeField]
        private Image[] turrets;
        [SerializeField]
        private Sprite myChacpoint;
        [SerializeField]
        private Sprite othersChacpoint;
        [SerializeField]
        private Sprite freeCheckpoint;
        [SerializeField]
        private Sprite myturrets;
        [SerializeField]
        private Sprite othersTurrets;

        [SerializeField]
        SkillButtons butonManager;

        /// <summary>
        /// Level-up popup. The XP animation in Update triggers it and TouchScreen dismisses it.
        /// </summary>
        [SerializeField]
        Animator avatarLevelUPPopUp;
        [SerializeField]
        Text avatarLevelUpTextTitle;
        [SerializeField]
        Text avatarLevelUpTextTitleShadow;
        [SerializeField]
        Text avatarLevelUpText;

        [SerializeField]
        private Animator rewardPopUP;

        [SerializeField]
        private Text fPsCount;
        double deltaTime = 0.0;

        [SerializeField]
        private Image waitingForPlayerPanel;
        [SerializeField]
        private Image spinerWaitingForPlayer;
        [SerializeField]
        private Text texWaitingForPlayer;

        [SerializeField]
        private GameObject sniper;

        [Space(5)]
        [Header("End Battle Screen")]

        [SerializeField]
        GameObject mobaCamera;

        /// <summary>
        /// Exposes the serialized camera object so other components can read or replace it.
        /// </summary>
        public GameObject MobaCamera
        {
            get { return mobaCamera; }
            set { mobaCamera = value; }
        }

        [SerializeField]
        private GameObject finalScreen;
        [SerializeField]
        private Text serverNameText;
        [SerializeField]
        private Text battleXP;
        [SerializeField]
        private Text victory;
        [SerializeField]
        private Text avataresDestruidos;
        [SerializeField]
        private Text victimaFavorita;
        [SerializeField]
        private Text facebookButtonText;

        [SerializeField]
        public Image logoPelvilio;
        [SerializeField]
        public Image shareDescription;
        [SerializeField]
        public Image storeImage;

        /// <summary>
        /// End-screen checkpoint sprites: index 0 for a checkpoint not held by the local team,
        /// index 1 for one it holds.
        /// </summary>
        [SerializeField]
        private Sprite[] checkpointsStad;
        [SerializeField]
        private GameObject shareVirtcoinsIcon;

        /// <summary>
        /// Grows linearly with deaths: with respawT 5 and a death count of 3 it yields 15 seconds.
        /// </summary>
        int RespawnTime
        {
            get { return respawT * PlayersManager.Instance.deathCount; }
        }

        [Header("Quick Battle")]
        [SerializeField]
        private GameObject quickBattle;
        [SerializeField]
        private Image[] checkpointsEnd;
        [SerializeField]
        private Text timeXP;

        [Header("Conquer")]
        [SerializeField]
        private GameObject conquer;
        [SerializeField]
        private Image[] checkpointsEndConqquer;
        [SerializeField]
        private Text takeName;
        [SerializeField]
        private Text myName;
        [SerializeField]
        private Text serverPC;
        [SerializeField]
        private GameObject pcIcon;
        [SerializeField]
        private Text newOwner;
        [SerializeField]
        private Text takenFrom;

        [SerializeField]
        private Text avatarName;
        [SerializeField]
        private Text avatarLevel;
        [SerializeField]
        private Text quickBattleText;
        [SerializeField]
        private Text statusText;
        [SerializeField]
        private Text battleResult;
        [SerializeField]
        public Text earndXPText;
        [SerializeField]
        private Text mainMenuButtonText;
        [SerializeField]
        private Text factionName;
        [SerializeField]
        private Text factionsLevel;

        [SerializeField]
        private Image finalBackground;
        [SerializeField]
        private Image hPContainer;
        [SerializeField]
        private Image healContainer;
        [SerializeField]
        private Image finalheal;
        [SerializeField]
        private Image finalBatleDateContainer;
        [SerializeField]
        private Image statusContainer;
        [SerializeField]
        private Image[] imageContainer;
        
        [SerializeField]
        private Image avatarImage;
        [SerializeField]
        private Image BravaviaImage;
        
        [SerializeField]
        private Image[] xpContainer;
        [SerializeField]
        private Image[] xpFillImage;
        [SerializeField]
        private Image[] lastXPFillImage;

        [SerializeField]
        private Image healFill;
        [SerializeField]
        Transform avatarPosition;

        [SerializeField]
        private Image battleRewardSrpite;

        [SerializeField]
        private Image rewaardType;

        /// <summary>
        /// Shared SpriteState. Only pressedSprite is set, and the same state is assigned to the
        /// main menu, share and video ad buttons.
        /// </summary>
        SpriteState st;

        /// <summary>
        /// State of the end-screen XP animation. xpAvatarMoveTo is the fill target, moveXPVar
        /// starts the animation, howLevels counts level-ups still to show, myXP is the total XP
        /// after the battle, wayEndPopUP pauses while the level-up popup is open, and
        /// isBatlleReward stops the animation.
        /// </summary>
        private bool isNewLevel;
        private float xpAvatarMoveTo;

        bool moveXPVar = false;

        private int howLevels;
        private int myAvatarLevel;
        private int myXP;
        private bool wayEndPopUP;
        private bool isBatlleReward;
        private bool isEndBatle;
        private int avatarT;

        // skin of the avatar
        private int tipoAvatar;
        /// <summary>
        /// Appearance ids stored by SpawnPlayer. ShowBattleEnded applies them to the avatar model
        /// it builds for the end screen.
        /// </summary>
        private int armoIdCabeza;
        private int armoIdTorso;
        private int armoIdBrazos;
        private int armoIdPies;
        private int weapId;
        private int bocoId;
        private int wecoId;


        /// <summary>
        /// When true, every skill reads as unavailable and finished cooldowns leave their button
        /// empty. BlockSkillsButton sets it, and DesBlockSkillsButton and ResetAll clear it.
        /// </summary>
        private bool isblockAll;

        /// <summary>
        /// One flag per checkpoint, true when the local team holds it. SetCheckpoint keeps it
        /// current and the end screen paints checkpoint icons from it.
        /// </summary>
        [SerializeField]
        bool[] myCheckpoints = new bool[5];


        [Space(5)]
        [Header("Message in Game")]
        [SerializeField]
        private Image[] messageButtons;
        [SerializeField]
        private Image messageInGame;
        [SerializeField]
        private Image messageInGameMiniMAp;

        [SerializeField]
        private Sprite groupUp;
        [SerializeField]
        private Sprite focus;
        [SerializeField]
        private Sprite iNeedHealing;
        [SerializeField]
        private Sprite ok;

        [SerializeField]
        private Sprite playerIcon;
        [SerializeField]
        private Sprite ennemyIcon;
        [SerializeField]
        private Sprite allyIcon;

        [SerializeField]
        private Text[] coolDownMessageText;

        /// <summary>
        /// World position of the latest group-up or focus marker. While isShoowMesage is true,
        /// Update re-projects it to the screen each frame so the marker follows the camera.
        /// </summary>
        Vector3 messageposition;
        bool isShoowMesage;

        /// <summary>
        /// Seconds every message coroutine waits before hiding or restoring its marker. The
        /// inspector can change it.
        /// </summary>
        [SerializeField]
        float timeMessage = 5f;

        /// <summary>
        /// Seconds left before the quick-message buttons unlock. CoolDownProcessingMessage counts
        /// it down.
        /// </summary>
        int coolDowndMessage;

        [Header("Reward")]
        [SerializeField]
        private Image rewardContainer;
        [SerializeField]
        private Image rewardImageContainer;
        [SerializeField]
        private Image rewardTypeImageContainer;
        [SerializeField]
        private Button rewardAcceptButton;
        [SerializeField]
        private Text rewardTitleText;
        [SerializeField]
        private Text rewardNameText;
        [SerializeField]
        private Text rewardTypeText;
        [SerializeField]
        private Text rewardDescriptionText;

        [Header("Battle Info")]
        [SerializeField]
        private Button battleInfoButton;
        [SerializeField]
        private GameObject battleInfoCanvas;
        [SerializeField]
        private GameObject AllyList;
        [SerializeField]
        private GameObject EnemyList;
        [SerializeField]
        private GameObject battleInfoItem;
        [SerializeField]
        private Text yourAlliesText;
        [SerializeField]
        private Text yourEnemiesText;

        /// <summary>
        /// Seconds shown on the AFK warning. UpdateAFKTime decrements it once per second.
        /// </summary>
        int timerAFK;
        bool showPopupAFK;


        /// <summary>
        /// Returns the live instance, or null before Awake and after OnDestroy.
        /// </summary>
        public static UIManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Awake runs before any Start in the scene, so other components can reach Instance from
        /// their own Start.
        /// </summary>
        void Awake()
        {
            instance = this;
            user = UserManager.Instance;
        }

        // Use this for initialization
        void Start()
        {
            // Screen size in inches, taken from the pixel size and dpi, times 0.285 gives the
            // minimap scale. The width factor goes to dY and the height factor to dX, matching how
            // positions are scaled later.
            dY = UnityEngine.Screen.width / UnityEngine.Screen.dpi;
            dX = UnityEngine.Screen.height / UnityEngine.Screen.dpi;
            dX = dX * 0.285f;
            dY = dY * 0.285f;

            startTime = Time.time;

            // Clears the cooldown and block flags for all 18 slots.
            for (int i = 0; i < skillCD.Length; i++)
            {
                skillCD[i] = false;
                skillBlock[i] = false;
            }

            exitText.text = MLManager.GetString("quitButton");

            // The quit warning appears only in ordinary matches, not in conquest or private
            // matches.
            if (!(ArenaNetManager.Instance.IsConquest || ArenaNetManager.Instance.isPrivateMatch))
            {
                warnigTextConatainer.gameObject.SetActive(true);
                quitBattleWarningText.text = MLManager.GetString("quitBattleWarning");
            }

            // The tutorial panel uses a sliced panel sprite so it can stretch to its rect.
            if (ArenaNetManager.Instance.IsTutorial)
            {
                tutorialContainer.gameObject.SetActive(true);

                tutorialContainer.sprite = Utils.AssetBundles.Panel03;
                tutorialContainer.type = Image.Type.Sliced;
                smithImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "CondorSmall");
            }

            // reward popup panel
            rewardContainer.sprite = Utils.AssetBundles.Panel01;
            rewardAcceptButton.image.sprite = Utils.AssetBundles.Button01;

            rewardImageContainer.sprite = Utils.AssetBundles.Panel03;
            rewardTypeImageContainer.sprite = Utils.AssetBundles.Panel03;

            rewardAcceptButton.GetComponentInChildren<Text>().text = MLManager.GetString("accept", true);

            // Accepting the reward only hides the panel.
            rewardAcceptButton.onClick.AddListener(delegate ()
            {
                rewardContainer.gameObject.SetActive(false);
            });

            rewardTitleText.text = MLManager.GetString("reward", true);
            
            // A single accent colour, parsed from a hex string, is shared by the title outline and
            // the reward name and type texts. If parsing fails, accentColor keeps its default
            // value.
            Color accentColor;
            ColorUtility.TryParseHtmlString("#19B5FEff", out accentColor);

            rewardTitleText.color = Color.white;
            Outline rewardTitleOutline = rewardTitleText.gameObject.GetComponent<Outline>();
            rewardTitleOutline.effectColor = accentColor;
            rewardTitleOutline.effectDistance = new Vector2(1.5f, -1.5f);

            rewardNameText.color = accentColor;
            rewardTypeText.color = accentColor;
            rewardDescriptionText.color = Color.white;

            // The image type is adjusted before the panel is hidden. ShowBattleEnded activates the
            // panel when a reward exists.
            Utils.AdjustImageType(rewardContainer);

            rewardContainer.gameObject.SetActive(false);

            // battle info panel
            battleInfoButton.image.sprite = Utils.AssetBundles.Panel03;
            // GetComponentsInChildren includes the button's own Image at index 0, so index 1 is
            // the first child image, which gets the info icon.
            battleInfoButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.InfoIcon;

            yourAlliesText.text = MLManager.GetString("infoBattleAlly");
            yourEnemiesText.text = MLManager.GetString("infoBattleEnemy");
        }

        /// <summary>
        /// Applies sprites from the loaded asset bundles to the exit, warning, waiting and respawn
        /// panels, and sets the waiting text. Only Image.Type.Sliced lets the cream panel sprite
        /// stretch without distortion.
        /// </summary>
        public void ChargeSprite()
        {
            Sprite creamSprite = Utils.AssetBundles.Panel01;

            warnigTextConatainer.sprite = Utils.AssetBundles.Panel03;
            warnigTextConatainer.type = Image.Type.Sliced;

            exitPanel.sprite = creamSprite;
            exitPanel.type = Image.Type.Sliced;

            spinerWaitingForPlayer.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Spinner");

            waitingForPlayerPanel.sprite = creamSprite;
            waitingForPlayerPanel.type = Image.Type.Sliced;

            respawnMessage.GetComponent<Image>().sprite = creamSprite;
            respawnMessage.GetComponent<Image>().type = Image.Type.Sliced;


            texWaitingForPlayer.text = MLManager.GetString("WaitingForThePlayers");
        }

        /// <summary>
        /// Creates the local player's minimap icon under miniMap and remembers the world transform
        /// it tracks. Each call replaces the stored icon reference, and DestroyMy removes whichever
        /// icon is stored at that time.
        /// </summary>
        public void SpawMy(Transform the_Player)
        {
            playerPosi = the_Player;
            GameObject a = Instantiate(playerMinimapa) as GameObject;
            a.transform.SetParent(miniMap);
            player = a.transform;
        }

        /// <summary>
        /// Requires an earlier SpawMy call, since it destroys the icon stored in player.
        /// </summary>
        public void DestroyMy()
        {
            Destroy(player.gameObject);
        }

        /// <summary>
        /// Loads the skill icons for the avatar class. Striker loads a1 to a11 into indices 0 to
        /// 10, Fixer loads a21 to a38 into 0 to 17, and Gunner loads a41 to a58 into 0 to 17. These
        /// are the same offsets ButtonsSelectedSkills uses to map ability ids to buttons.
        /// </summary>
        public void ShowAvatarIconSkill(int tipeAvatar)
        {
            switch (tipeAvatar)
            {
                case (int)AvatarType.Striker:
                    for (int i = 0; i < 11; i++)
                    {
                        skillsButon[i].sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/striker/sprites", "a" + (i + 1));
                        skillsButonShadow[i].sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/striker/sprites", "a" + (i + 1));
                    }
                    break;

                case (int)AvatarType.Fixer:
                    for (int i = 0; i < 18; i++)
                    {
                        skillsButon[i].sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/fixer/sprites", "a" + (i + 21));
                        skillsButonShadow[i].sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/fixer/sprites", "a" + (i + 21));
                    }
                    break;
                case (int)AvatarType.Gunner:
                    for (int i = 0; i < 18; i++)
                    {
                        skillsButon[i].sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/gunner/sprites", "a" + (i + 41));
                        skillsButonShadow[i].sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/gunner/sprites", "a" + (i + 41));
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Assigning through the indexer replaces any entry already stored for the id.
        /// TransformICON scales only x and y, so posXZ must already be in minimap axes, as Visible
        /// builds them with (-z, x).
        /// </summary>
        public void SpawAllied(Vector3 posXZ, int id)
        {
            GameObject a = Instantiate(allyMiniMap) as GameObject;
            a.transform.parent = miniMap;
            playersIcon[id] = a.transform;
            TransformICON(posXZ, id);
        }

        /// <summary>
        /// Same as SpawAllied, but it instantiates the enemy icon prefab.
        /// </summary>
        public void SpawOthers(Vector3 posXZ, int id)
        {
            GameObject a = Instantiate(othersPlayersMiniMap) as GameObject;
            a.transform.parent = miniMap;
            playersIcon[id] = a.transform;
            TransformICON(posXZ, id);
        }

        public void SetMyTransform(Vector3 myPosition)
        {
        }

        /// <summary>
        /// The icon is destroyed after 0.5 seconds but leaves the dictionary at once, so lookups in
        /// that half second already treat the player as gone. An unknown id throws.
        /// </summary>
        public void KillNetPlayer(int deathID)
        {
            Destroy(playersIcon[deathID].gameObject, 0.5f);
            playersIcon.Remove(deathID);
        }

        /// <summary>
        /// State 0 resets the slot's tint to white. Other states leave the image unchanged.
        /// </summary>
        public void SetCheckpointColor(int iD, int st)
        {
            switch (st)
            {
                case 0:
                    checkpoints[iD - 1].color = Color.white;
                    break;
                case 1:

                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Scales an already-rotated minimap position. With dY 0.7695 and dX 1.368, an input of
        /// (10, 5) becomes local position (7.695, 6.84).
        /// </summary>
        public void TransformICON(Vector3 position, int id)
        {
            Vector3 pos = position;
            pos.x *= dY;
            pos.y *= dX;

            playersIcon[id].localPosition = pos;
        }

        /// <summary>
        /// Hides the icon without removing it, so Visible can show it again.
        /// </summary>
        public void Invisible(int id)
        {
            playersIcon[id].gameObject.SetActive(false);
        }

        /// <summary>
        /// Reads the player's current world position from PlayersManager and rotates world (x, z)
        /// into minimap (-z, x) before scaling, so the icon reappears where the player is now.
        /// </summary>
        public void Visible(int id)
        {
            playersIcon[id].gameObject.SetActive(true);
            Vector2 a = new Vector3(-PlayersManager.Instance.GetRecipient(id).transform.position.z, PlayersManager.Instance.GetRecipient(id).transform.position.x, 0);
            Vector3 pos = a;
            pos.x *= dY;
            pos.y *= dX;
            playersIcon[id].localPosition = pos;
        }


        /// <summary>
        /// The skill is one-based, and numbers outside 1 to 18 are ignored. For skill 3 and 7.6
        /// seconds, slot 2 gets duration 7.6, the label shows 8 by rounding, the button turns grey
        /// and the block flag clears. CoolDownProcessing then advances the fill each frame. Unless
        /// isDeselect is true, all skill selections are also cleared.
        /// </summary>
        public void CoolDownShow(int skill, float timetoEndCD, bool isDeselect = false)
        {
            if (skill < 1 || skill > timeSkillCD.Length)
            {
                return;
            }
            timeSkillCD[skill - 1] = timetoEndCD;

            numberTimeCD[skill - 1] = timetoEndCD;

            skillCD[skill - 1] = true;

            numberCD[skill - 1].text = "" + Mathf.RoundToInt(timetoEndCD);

            skillBlock[skill - 1] = false;
            skillsButon[skill - 1].color = new Color32(100, 100, 100, 255);
            if (!isDeselect)
            {
                DeselectSkills(2);
            }
        }

        /// <summary>
        /// One-based. It empties the button and marks the skill blocked until DesblocTheSkill or
        /// the end of a cooldown clears it.
        /// </summary>
        public void DeseceltTheSkill(int skill)
        {

            skillsButon[skill - 1].fillAmount = 0;
            skillBlock[skill - 1] = true;
            DeselectSkills(2);
        }

        /// <summary>
        /// Takes a zero-based index, unlike CoolDownShow and SelectSkills.
        /// </summary>
        public bool IsCoolDownF(int skill)
        {
            return skillCD[skill] || skillBlock[skill] || isblockAll;
        }
        /// <summary>
        /// Acts only when isAll is true. It empties every skill fill and raises isblockAll.
        /// </summary>
        public void BlockSkillsButton(bool isAll = false)
        {
            if (isAll)
            {
                isblockAll = true;
                foreach (Image s in skillsButon)
                {
                    s.fillAmount = 0;
                }
            }

        }

        /// <summary>
        /// Refills only skills that are neither cooling down nor blocked, so running cooldowns keep
        /// their partial fill. The index a runs in step with the foreach, so it must advance on
        /// both paths.
        /// </summary>
        public void DesBlockSkillsButton(bool isAll = false)
        {
            if (isAll)
            {
                isblockAll = false;
                int a = 0;
                foreach (Image s in skillsButon)
                {
                    if (skillCD[a] || skillBlock[a])
                    {
                        a++;
                        continue;
                    }
                    s.fillAmount = 1;
                    a++;
                }
            }

        }

        /// <summary>
        /// Takes a zero-based index. It refills the button and clears its block flag.
        /// </summary>
        public void DesblocTheSkill(int skill)
        {
            skillsButon[skill].fillAmount = 1;
            skillBlock[skill] = false;
        }

        public void ShowFeedbackMessage(string msm, bool isBad = false)
        {
        }


        /// <summary>
        /// Values above 300 ms turn the icon red, 201 to 300 turn it yellow, and anything lower
        /// turns it green. A ping of 250 shows yellow with the text "[250ms]".
        /// </summary>
        public void LagUI(int mesurePING)
        {
            if (mesurePING > 300)
            {
                LAGIcon.color = Color.red;
            }
            else if (mesurePING > 200)
            {
                LAGIcon.color = Color.yellow;
            }
            else
            {
                LAGIcon.color = Color.green;
            }

            lagInfo.text = "[" + mesurePING + "ms]";
        }

        /// <summary>
        /// Takes the shield as a fraction. Critical mode ends once the shield is above 0.15. It
        /// starts when life is below 0.15 and the shield from the previous call was below 0.1.
        /// Because lastShield is updated only at the end, the break trigger fires only on a drop
        /// from non-zero to zero: 0.3 then 0 triggers it, while 0 then 0 does not.
        /// </summary>
        public void ShieldManager(float shields)
        {
            if (currenShield != shields)
            {
                reduceShield = true;
            }

            if (activarCritico && shields > 0.15f)
            {
                activarCritico = false;
                critical.SetActive(activarCritico);
                AudioMixerManager.Instance.SnapshotToSnapshot(0.25f);
                criticalSoundAnim.SetBool("isCritical", activarCritico);
            }

            if (currenLife < 0.15f && lastShield < 0.1f && !activarCritico)
            {
                activarCritico = true;
                critical.SetActive(activarCritico);
                AudioMixerManager.Instance.SnapshotToCriticalHeal(0.25f);
                criticalSoundAnim.SetBool("isCritical", activarCritico);
            }

            if (Mathf.Approximately(shields, 0) && !Mathf.Approximately(lastShield, 0))
            {
                Debug.Log("shield Breake");
                shieldBreak.SetTrigger("ShieldBreake");
            }
            lastShield = shields;
        }

        /// <summary>
        /// Takes life as a fraction and stores the drop in reduceLifeDelta. Going from 0.5 to 0.1
        /// gives a delta of 0.4. The critical check does not test activarCritico, so while life
        /// stays under 0.15 with a low shield, each call reapplies the overlay and the audio
        /// snapshot.
        /// </summary>
        public void HealthManager(float decreased)
        {
            if (currenLife != decreased)
            {
                reduceLife = true;
                reduceLifeDelta = currenLife - decreased;
                currenLife = decreased;
            }

            if (currenLife < 0.15f && lastShield < 0.1f)
            {
                activarCritico = true;
                critical.SetActive(activarCritico);
                criticalSoundAnim.SetBool("isCritical", activarCritico);
                AudioMixerManager.Instance.SnapshotToCriticalHeal(0.25f);
            }
        }

        /// <summary>
        /// Shield and life fractions start full at 1. The end screen uses currenLife for its health
        /// fill.
        /// </summary>
        float currenShield = 1f;
        float lastShield = 1f;
        float currenLife = 1f;
        float reduceLifeDelta = 1f;

        string nameH = "noooo";
        /// <summary>
        /// Stores the name and level in nameH and lvS.
        /// </summary>
        public void SetName(string name, int lv)
        {
            nameH = name;
            lvS = lv;
        }

        /// <summary>
        /// Takes a one-based id. State 0 marks the checkpoint neutral. Any other state gives it to
        /// the local team when isally is true and to the enemy otherwise. myCheckpoints follows the
        /// same outcome for the end screen.
        /// </summary>
        public void SetCheckpoint(int id, bool isally, int st)
        {
            if (st == 0)
            {
                checkpoints[id - 1].sprite = freeCheckpoint;
                myCheckpoints[id - 1] = false;
            }
            else if (isally)
            {
                checkpoints[id - 1].sprite = myChacpoint;
                myCheckpoints[id - 1] = true;
            }
            else
            {
                checkpoints[id - 1].sprite = othersChacpoint;
                myCheckpoints[id - 1] = false;
            }
        }

        /// <summary>
        /// Drives the capture animation through the Animator bool "Load". Passing false, the
        /// default, stops it.
        /// </summary>
        public void TakeCheckpoint(int id, bool take = false)
        {
            checkpoints[id - 1].GetComponent<Animator>().SetBool("Load", take);
        }

        /// <summary>
        /// Ids above 5 are ignored. Otherwise the slot switches back from turret to checkpoint.
        /// </summary>
        public void ActiveCheckpoint(int id)
        {
            if (id > 5)
            {
                return;
            }

            checkpoints[id - 1].gameObject.SetActive(true);
            turrets[id - 1].gameObject.SetActive(false);
        }

        /// <summary>
        /// The turret takes over the slot: it is shown with the ally or enemy sprite and the
        /// checkpoint image in the same slot is hidden.
        /// </summary>
        public void SetTurrets(int id, bool isally)
        {
            Debug.Log("set turrets minimap");
            turrets[id - 1].gameObject.SetActive(true);

            if (isally)
            {
                turrets[id - 1].sprite = myturrets;
            }
            else
            {
                turrets[id - 1].sprite = othersTurrets;
            }

            checkpoints[id - 1].gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets "Load" on the Animator of the checkpoint image in the given slot.
        /// </summary>
        public void TurretUnderAttack(int id)
        {
            checkpoints[id - 1].GetComponent<Animator>().SetBool("Load", true);
        }

        /// <summary>
        /// One-based. It ignores numbers beyond the highlight array and skills in cooldown.
        /// </summary>
        public void SelectSkills(int skill)
        {
            if (skill > selectionsSkills.Length)
            {
                return;
            }

            if (skillCD[skill - 1])
            {
                return;
            }

            selectionsSkills[skill - 1].SetActive(true);
        }

        /// <summary>
        /// The argument is not read. It hides every highlight, resets SkillButtons.currentSkill to
        /// 1 and deselects all buttons in butonManager.
        /// </summary>
        public void DeselectSkills(int skill)
        {
            for (int i = 0; i < selectionsSkills.Length; i++)
            {
                selectionsSkills[i].SetActive(false);
            }

            SkillButtons.currentSkill = 1;
            butonManager.DeselectAll();
        }

        /// <summary>
        /// One-based. Types beyond the array are ignored.
        /// </summary>
        public void SelectMessage(int type)
        {
            if (type > selectButtonMessage.Length)
            {
                return;
            }

            selectButtonMessage[type - 1].SetActive(true);
        }

        public void DeselectMessage()
        {
            for (int i = 0; i < selectButtonMessage.Length; i++)
            {
                selectButtonMessage[i].SetActive(false);
            }
        }

        /// <summary>
        /// Match clock, showing 10:00 until setTime sets it.
        /// </summary>
        int minute = 10;
        int seconts = 0;
        bool isFirstB;

        /// <summary>
        /// Splits seconds into minutes and seconds, so 605 becomes 10:05. The first call starts
        /// CountL every second. Later calls only move the clock, because isFirstB stays true.
        /// </summary>
        public void setTime(int time)
        {
            int min = time / 60;
            int sec = time - (min * 60);
            minute = min;
            seconts = sec;

            if (!isFirstB)
            {
                isFirstB = true;
                InvokeRepeating("CountL", 1.0f, 1.0f);
            }
        }

        int iDKiller = -1;

        public int IDKiller
        {
            set
            {
                iDKiller = value;
            }
        }

        /// <summary>
        /// Shows the current time, then counts down one second. At 0:00 the plain CancelInvoke()
        /// stops every InvokeRepeating on this component, including the message cooldown and AFK
        /// timers. In the final minute the text turns red and the action soundtrack is requested
        /// every tick. The countdown sound plays once the remaining seconds drop below 11, so
        /// showing 0:11 moves to 10 and plays it.
        /// </summary>
        void CountL()
        {
            timeMEnu.text = minute + ":" + ((seconts < 10) ? "0" + seconts : "" + seconts);

            if (seconts == 0)
            {
                if (minute == 0)
                {
                    CancelInvoke();
                    return;
                }
                else
                {
                    seconts = 59;
                    minute--;
                }
            }
            else
            {
                seconts--;
            }

            if (minute == 0)
            {
                ArenaSoundTrack.Instance.ActionSoundtrackOn();
                timeMEnu.color = Color.red;

                if (seconts < 11)
                {
                    countDown.Play();
                }
            }
        }

        /// <summary>
        /// Only stores the appearance ids. ShowBattleEnded builds the end-screen model from them.
        /// </summary>
        public void SpawnPlayer(int tipoAvatar,
                                int armo_id_cabeza,
                                int armo_id_torso,
                                int armo_id_brazos,
                                int armo_id_pies,
                                int weap_id,
                                int weco_id,
                                int boco_id)
        {

            this.tipoAvatar = tipoAvatar;
            this.armoIdCabeza = armo_id_cabeza;
            this.armoIdTorso = armo_id_torso;
            this.armoIdBrazos = armo_id_brazos;
            this.armoIdPies = armo_id_pies;
            this.weapId = weap_id;
            this.wecoId = weco_id;
            this.bocoId = boco_id;
        }

        /// <summary>
		/// Enables or greys out the video ad button. 
		/// </summary>
		/// <param name="status">If set to <c>true</c> the button can be used.</param>
        public void setAdButtonInteractable(bool status)
        {
            // The button component is always re-enabled. Child image index 0 is the button's own
            // Image, index 1 is its icon, and index 2 is an overlay that is shown only while the
            // button is unavailable.
            Button adButton = videoAdButton.GetComponent<Button>();
            adButton.enabled = true;
            if (status)
            {
                videoAdButton.GetComponentInChildren<Text>().color = Color.white;
                videoAdButton.GetComponentsInChildren<Image>()[1].color = Color.white;
                videoAdButton.GetComponentsInChildren<Image>()[2].enabled = false;
                adButton.interactable = status;
            }
            else
            {
                adButton.interactable = status;
                videoAdButton.GetComponentInChildren<Text>().color = Color.gray;
                videoAdButton.GetComponentsInChildren<Image>()[1].color = Color.gray;
                videoAdButton.GetComponentsInChildren<Image>()[2].enabled = true;
            }
        }

        /// <summary>
        /// id is the result code and is also cast to EventState, with 1 meaning victory. xpi is the
        /// avatar XP before the battle and xp is the XP earned, of which xpV is the victory bonus
        /// and xpT the time bonus. The method hides both HUD canvases, fills in the reward popup,
        /// texts, sprites and result, optionally builds a 3D avatar, and sets up the XP bar
        /// animation that Update plays.
        /// </summary>
        public void ShowBattleEnded(int id, int xp, int xpi, string rewardTipe, int consumibleId, int idArmadura,
                                    int idPieza, bool isSpaw, int xpV, int xpT, string favoriteVictim, bool fShar)
        {
            if (fShar)
            {
                shareVirtcoinsIcon.SetActive(true);
            }

            isEndBatle = true;

            myCanvas.gameObject.SetActive(false);
            mSecunadaryCanvas.gameObject.SetActive(false);

            finalScreen.SetActive(true);

            // Critical mode is turned off so its overlay and audio snapshot do not continue on the
            // end screen.
            if (activarCritico)
            {
                activarCritico = false;
                critical.SetActive(activarCritico);
                criticalSoundAnim.SetBool("isCritical", activarCritico);
                AudioMixerManager.Instance.SnapshotToSnapshot(1f);
            }

            // Outside the tutorial a reward appears only when rewardTipe is not "nop". The
            // tutorial always shows the server reward.
            if (!ArenaNetManager.Instance.IsTutorial)
            { // tutorial
                // GetRewardName returns "consumable" plus the id for consumables, and an armor
                // piece name otherwise. Whether that name contains "consumable" decides which
                // branch fills the popup.
                if (!rewardTipe.Equals("nop"))
                {
                    // set the name
                    string rewardName = GetRewardName(rewardTipe, consumibleId, idArmadura, idPieza);

                    // is consumable
                    if (rewardName.Contains("consumable"))
                    {
                        rewardImageContainer.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", rewardName);
                        rewardTypeImageContainer.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "SoftwareIcon01");

                        rewardNameText.text = MLManager.GetString(rewardName, true);
                        rewardTypeText.text = MLManager.GetString("consumable", true);
                        rewardDescriptionText.text = MLManager.GetString("consumableDescription" + consumibleId);
                    }
                    else
                    {
                        // The armor sprite folder follows avatarT. Any class without its own
                        // folder uses the striker folder.
                        string typeString = null;

                        switch (avatarT)
                        {
                            case (int)AvatarType.Striker:
                                typeString = "general/striker/armor";
                                break;
                            case (int)AvatarType.Fixer:
                                typeString = "general/fixer/armor";
                                break;
                            case (int)AvatarType.Gunner:
                                typeString = "general/gunner/armor";
                                break;
                            default:
                                typeString = "general/striker/armor";
                                break;
                        }

                        rewardImageContainer.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>(typeString, rewardName);
                        rewardTypeImageContainer.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ArmorIcon01");

                        rewardNameText.text = JsonAssets.GetArmor(idArmadura).name.ToUpper();
                        rewardTypeText.text = MLManager.GetString("armor", true);
                        rewardDescriptionText.text = MLManager.GetString("armorDescription");
                    }

                    rewardContainer.gameObject.SetActive(true);
                    UIFXManager.Instance.PlayGlitchAnimation(rewardContainer.gameObject);
                }
            }
            else
            {
                rewardImageContainer.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "ServerInstallIcon");
                rewardTypeImageContainer.GetComponentsInChildren<Image>()[1].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "SoftwareIcon01");

                rewardNameText.text = MLManager.GetString("servers") + " " + MLManager.GetString("tier1");
                rewardTypeText.text = MLManager.GetString("consumable", true);
                rewardDescriptionText.text = MLManager.GetString("serverDeployDescription");

                rewardContainer.gameObject.SetActive(true);
                UIFXManager.Instance.PlayGlitchAnimation(rewardContainer.gameObject);
            }

            // Placeholder or empty avatar names are replaced by the class name in capitals. An
            // unlisted type leaves the label as it was.
            if (user.CurrentAvatar.Name.Equals("EnterName") || user.CurrentAvatar.Name.Equals("NoName") || user.CurrentAvatar.Name.Equals(""))
            {
                switch (user.CurrentAvatar.Type)
                {
                    case AvatarType.Striker:
                        avatarName.text = "STRIKER";
                        break;
                    case AvatarType.Fixer:
                        avatarName.text = "FIXER";
                        break;
                    case AvatarType.Gunner:
                        avatarName.text = "GUNNER";
                        break;
                    case AvatarType.Guardian:
                        avatarName.text = "GUARDIAN";
                        break;
                    case AvatarType.Tactic:
                        avatarName.text = "TACTIC";
                        break;
                    default:
                        break;

                }
            }
            else
            {
                avatarName.text = user.CurrentAvatar.Name;
            }
            // myXP is the total XP after the battle, which the XP animation uses for its final
            // target. The displayed level starts from the pre-battle XP.
            myXP = xp + xpi;
            myAvatarLevel = Levels(xpi);
            avatarLevel.text = "Lv. " + myAvatarLevel;
            statusText.text = MLManager.GetString("statusbattle");
            earndXPText.text = MLManager.GetString("xpearndbattle");
            mainMenuButtonText.text = MLManager.GetString("return", true);
            factionName.text = UserManager.Instance.FactionName;
            factionsLevel.text = "" + UserManager.Instance.FacctionLevel;
            quickBattleText.text = MLManager.GetString("quickbattle");
            avataresDestruidos.text = MLManager.GetString("enemykilledbattle") + " " + PlayersManager.Instance.totalKiller;
            earndXPText.text = MLManager.GetString("xpearndbattle") + " +" + xp;
            // Battle-only XP is what remains after the bonuses: xp 500 with xpV 200 and xpT 100
            // shows +200.
            battleXP.text = MLManager.GetString("battle") + ": +" + (xp - xpV - xpT);
            if (id == 1)
            {
                victory.text = MLManager.GetString("victorybattle") + ": +" + xpV;
            }

            victimaFavorita.text = MLManager.GetString("favoriteVictim") + " " + favoriteVictim;

            finalBackground.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Background01");
            hPContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "ContainerLifeBar");
            healContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "ContainerLifeBar");
            finalheal.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "LifeBar");

            finalBatleDateContainer.sprite = Utils.AssetBundles.Panel01;
            finalBatleDateContainer.type = Image.Type.Sliced;

            // Null entries in these inspector arrays are skipped, here and in the XP bar loops
            // below.
            foreach (Image a in imageContainer)
            {
                if (a == null)
                {
                    continue;
                }

                a.sprite = Utils.AssetBundles.Panel03;
            }

            switch (avatarT)
            {
                case (int)AvatarType.Striker:
                    avatarImage.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "IconStrikerA");
                    break;
                case (int)AvatarType.Fixer:
                    avatarImage.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "IconFixerA");
                    break;
                case (int)AvatarType.Gunner:
                    avatarImage.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "IconGunnerA");
                    break;
                default:
                    break;
            }

            BravaviaImage.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "FactionIcon");

            foreach (Image a in xpContainer)
            {
                if (a == null)
                {
                    continue;
                }

                a.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "BarASmall");
            }

            foreach (Image a in xpFillImage)
            {
                if (a == null)
                {
                    continue;
                }

                a.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "BarASmallFill");
            }

            foreach (Image a in lastXPFillImage)
            {
                if (a == null)
                {
                    continue;
                }

                a.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "BarASmallFill");
            }

            // main menu button
            buttonMainMenuImg.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
            buttonMainMenuImg.type = Image.Type.Sliced;

            st.pressedSprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "ButtonAActive");
            buttonMainMenuImg.GetComponent<Button>().spriteState = st;

            // facebook button
            facebookShare.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
            facebookShare.type = Image.Type.Sliced;

            facebookShare.GetComponent<Button>().spriteState = st;
            facebookButtonText.text = MLManager.GetString("txtFacebookShare").ToUpper();

            // videoad button
            videoAdButton.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
            videoAdButton.type = Image.Type.Sliced;

            videoAdButton.GetComponent<Button>().spriteState = st;
            videoAdButton.GetComponentInChildren<Text>().text = MLManager.GetString("txtVideoAdXp").ToUpper();

            // Localization key for the result text. If no case sets it, it stays empty.
            string mIc = string.Empty;

            // In non-conquest matches the result key comes from the id: 1 victory, 3 defeat, 4
            // quit, 10 AFK, 18 draw. Any other id leaves mIc empty.
            if (!ArenaNetManager.Instance.IsConquest2)
            {
                serverPC.gameObject.SetActive(false);
                serverNameText.gameObject.SetActive(false);

                quickBattleText.gameObject.SetActive(true);

                pcIcon.SetActive(false);

                quickBattle.SetActive(true);

                if (id == 1)
                {
                    timeXP.text = MLManager.GetString("battletimebattle") + " +" + xpT;
                }

                for (int i = 0; i < myCheckpoints.Length; i++)
                {
                    if (myCheckpoints[i])
                    {
                        checkpointsEnd[i].sprite = checkpointsStad[1];
                    }
                    else
                    {
                        checkpointsEnd[i].sprite = checkpointsStad[0];
                    }
                }
                Debug.Log("id battle " + id);

                switch (id)
                {
                    case 1:
                        mIc = "victorybattle";
                        break;
                    case 3:
                        mIc = "defeatbattle";
                        break;
                    case 4:
                        mIc = "evquit";
                        break;
                    case 10:
                        mIc = "evafk";
                        break;
                    case 18:
                        mIc = "qbdraw";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Conquest matches show the server details and the ownership change.
                serverPC.gameObject.SetActive(true);
                serverNameText.gameObject.SetActive(true);

                quickBattleText.gameObject.SetActive(false);

                serverPC.text = DataUser.serverPC;
                serverNameText.text = DataUser.serverName;

                // On a win the text says the server was taken from its previous owner. If that
                // owner is blank or is already the local faction, or the player's nickname when
                // the player has no faction, the result becomes "defendedServer" and the
                // taken-from labels are hidden.
                if (id == 1)
                {
                    takeName.text = DataUser.serverOwner + "";
                    newOwner.text = MLManager.GetString("newOwner");
                    takenFrom.text = MLManager.GetString("takeFrom");

                    myName.text = ((string.IsNullOrEmpty(user.FactionName)) ? user.Nickname : user.FactionName) + "";

                    if (takeName.text.Equals(myName.text) || string.IsNullOrEmpty(takeName.text))
                    {
                        newOwner.text = MLManager.GetString("owner");
                        takenFrom.gameObject.SetActive(false);
                        takeName.gameObject.SetActive(false);
                        mIc = "defendedServer";
                    }
                }
                else
                {
                    newOwner.text = MLManager.GetString("owner");
                    myName.text = DataUser.serverOwner;
                }

                conquer.SetActive(true);

                for (int i = 0; i < myCheckpoints.Length; i++)
                {
                    if (myCheckpoints[i])
                    {
                        checkpointsEndConqquer[i].sprite = checkpointsStad[1];
                    }
                    else
                    {
                        checkpointsEndConqquer[i].sprite = checkpointsStad[0];
                    }
                }

                // When the key is still empty, a conquest win reads as conquered and any other id
                // as a lost server.
                if (string.IsNullOrEmpty(mIc))
                {
                    switch (id)
                    {
                        case 1:
                            mIc = "conqueredbattle";
                            break;
                        default:
                            mIc = "serverlostbattle";
                            break;
                    }
                }
            }

            Debug.Log("isSpawn " + isSpaw);

            battleResult.text = MLManager.GetString(mIc);
            // When isSpaw is true, the method instantiates the avatar model, dresses it with the
            // stored ids and turns off its arena behaviour, navigation and UI images. It then
            // parents it to the final screen at avatarPosition with a Rotate component and moves
            // all its renderers to the "3DUI" layer. Victory plays the EndBattle trigger, loss
            // states play disconnect, and a draw plays no trigger.
            if (isSpaw)
            {
                switch ((EventState)id)
                {
                    case EventState.VICTORIA:

                        statusContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "StatusBarA");

                        // If the avatar type has no prefab, InatanceAvatar returns null and the
                        // model step is skipped.
                        GameObject playerVI = InatanceAvatar(tipoAvatar);
                        if (playerVI == null)
                        {
                            break;
                        }

                        var avatarIvi = playerVI.GetComponent<IAvatar>();
                        avatarIvi.ChangeHead(armoIdCabeza);
                        avatarIvi.ChangeBody(armoIdTorso);
                        avatarIvi.ChangeArms(armoIdBrazos);
                        avatarIvi.ChangeLegs(armoIdPies);
                        avatarIvi.ChangeWeapon(weapId);
                        avatarIvi.ChangeBodyColor(bocoId);

                        playerVI.GetComponent<AvatarArena>().enabled = false;
                        playerVI.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
                        playerVI.GetComponent<CapsuleCollider>().radius = 1.25f;
                        playerVI.GetComponent<Animator>().SetTrigger(HashIDs.Instance.EndBattle);

                        playerVI.AddComponent<Rotate>();

                        playerVI.transform.parent = finalScreen.transform;
                        playerVI.transform.rotation = avatarPosition.rotation;
                        playerVI.transform.position = avatarPosition.position;

                        // The health fill reflects currenLife at the end of the battle. Only this
                        // branch sets it.
                        healFill.fillAmount = this.currenLife;

                        Image[] iaV = playerVI.GetComponentsInChildren<Image>();
                        foreach (Image i in iaV)
                        {
                            i.gameObject.SetActive(false);
                        }

                        Renderer[] rendV = playerVI.GetComponentsInChildren<Renderer>();
                        foreach (Renderer r in rendV)
                        {
                            r.gameObject.layer = LayerMask.NameToLayer("3DUI");
                        }
                        break;

                    case EventState.MUERTE: // death                                      
                    case EventState.PERDIDA: // lost                                       
                    case EventState.ABANDONO: // quit

                        statusContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "StatusBarB");

                        GameObject player3 = InatanceAvatar(tipoAvatar);
                        if (player3 == null)
                        {
                            break;
                        }

                        var avatarI3 = player3.GetComponent<IAvatar>();
                        avatarI3.ChangeHead(armoIdCabeza);
                        avatarI3.ChangeBody(armoIdTorso);
                        avatarI3.ChangeArms(armoIdBrazos);
                        avatarI3.ChangeLegs(armoIdPies);
                        avatarI3.ChangeWeapon(weapId);
                        avatarI3.ChangeBodyColor(bocoId);

                        player3.GetComponent<AvatarArena>().enabled = false;
                        player3.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
                        player3.GetComponent<CapsuleCollider>().radius = 1.25f;
                        player3.GetComponent<Animator>().SetTrigger(HashIDs.Instance.disconnect);

                        player3.AddComponent<Rotate>();

                        player3.transform.parent = finalScreen.transform;
                        player3.transform.rotation = avatarPosition.rotation;
                        player3.transform.position = avatarPosition.position;

                        Image[] ia3 = player3.GetComponentsInChildren<Image>();

                        foreach (Image i in ia3)
                        {
                            i.gameObject.SetActive(false);
                        }

                        Renderer[] renderers3 = player3.GetComponentsInChildren<Renderer>();
                        foreach (Renderer r in renderers3)
                        {
                            r.gameObject.layer = LayerMask.NameToLayer("3DUI");
                        }
                        break;

                    case EventState.EMPATE: // draw                                  
                        statusContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "StatusBarB");

                        GameObject player5 = InatanceAvatar(tipoAvatar);
                        if (player5 == null)
                        {
                            break;
                        }

                        var avatarI5 = player5.GetComponent<IAvatar>();
                        avatarI5.ChangeHead(armoIdCabeza);
                        avatarI5.ChangeBody(armoIdTorso);
                        avatarI5.ChangeArms(armoIdBrazos);
                        avatarI5.ChangeLegs(armoIdPies);
                        avatarI5.ChangeWeapon(weapId);
                        avatarI5.ChangeBodyColor(bocoId);

                        player5.GetComponent<AvatarArena>().enabled = false;
                        player5.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
                        player5.GetComponent<CapsuleCollider>().radius = 1.25f;

                        player5.AddComponent<Rotate>();

                        player5.transform.parent = finalScreen.transform;
                        player5.transform.rotation = avatarPosition.rotation;
                        player5.transform.position = avatarPosition.position;

                        Image[] ia5 = player5.GetComponentsInChildren<Image>();
                        foreach (Image i in ia5)
                        {
                            i.gameObject.SetActive(false);
                        }

                        Renderer[] renderers5 = player5.GetComponentsInChildren<Renderer>();
                        foreach (Renderer r in renderers5)
                        {
                            r.gameObject.layer = LayerMask.NameToLayer("3DUI");
                        }
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Without a model, only the status bar and result text are set: StatusBarA for id
                // 1, StatusBarB for 2 to 4.
                switch (id)
                {
                    case 1:
                        statusContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "StatusBarA");
                        battleResult.text = MLManager.GetString(mIc);
                        break;
                    case 2:
                    case 3:
                    case 4:
                        statusContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "StatusBarB");
                        battleResult.text = MLManager.GetString(mIc);
                        break;
                    default:
                        break;
                }
            }

            // Levels returns a one-based level, so xpi 3000 sits above NIVELES[2] = 2300 and gives
            // level 3. At level 50 the method returns here, because NIVELES has 50 entries and
            // NIVELES[50] used below would be out of range.
            myAvatarLevel = Levels(xpi);
            if (myAvatarLevel == 50)
            {
                return;
            }

            if (xpi != 0)
            {
                Debug.Log("Xpppppppppppppppppppppppppppppppppppppppppppppppppppppppppppppppppppp " + myAvatarLevel);
                // Fill of the pre-battle bar within the current level. For xpi 3000 at level 3 it
                // is (3000 - 2300) / (5300 - 2300), about 0.233.
                float lxpRatio = (float)(xpi - NIVELES[myAvatarLevel - 1]) / (float)(NIVELES[myAvatarLevel] - NIVELES[myAvatarLevel - 1]);
                lastXPFillImage[1].fillAmount = lxpRatio;
            }
            xpFillImage[2].fillAmount = 0;
            lastXPFillImage[2].fillAmount = 0;

            if (!string.IsNullOrEmpty(UserManager.Instance.FactionName))
            {
                // Earned XP counts toward the faction only in conquest matches. The new faction
                // level is written back to UserManager before its bar ratio is computed from
                // Utils.FaccionLevels.
                int tmpXPi = ArenaNetManager.Instance.IsConquest2 ? xp : 0;
                int flvl = Utils.CalculateFLevel(tmpXPi + (int)UserManager.Instance.FacctionXP);
                factionsLevel.text = "Lv. " + flvl;
                factionName.text = UserManager.Instance.FactionName;
                UserManager.Instance.FacctionLevel = flvl;
                float lxpRatio = (float)(tmpXPi + (int)UserManager.Instance.FacctionXP - Utils.FaccionLevels[UserManager.Instance.FacctionLevel - 1]) / (float)(Utils.FaccionLevels[UserManager.Instance.FacctionLevel] - Utils.FaccionLevels[UserManager.Instance.FacctionLevel - 1]);
                lastXPFillImage[2].fillAmount = lxpRatio;
            }

            // NIVELES[level] is the XP needed for the next level. With xpi 3000 and xp 2500 the
            // total is 5500, which reaches 5300, so the bar animates to full and a level-up
            // follows.
            isNewLevel = NIVELES[myAvatarLevel] <= xpi + xp;
            xpFillImage[1].fillAmount = (float)(xpi - NIVELES[myAvatarLevel - 1]) / (float)(NIVELES[myAvatarLevel] - NIVELES[myAvatarLevel - 1]);
            xpAvatarMoveTo = isNewLevel ? 1 : ((float)(xpi + xp - NIVELES[myAvatarLevel - 1]) / (float)(NIVELES[myAvatarLevel] - NIVELES[myAvatarLevel - 1]));

            // HowLevels(5500, 3) finds 5500 > NIVELES[3] and returns 0, so the +1 gives one
            // level-up. With a total of 3500 it returns 2 - 3 = -1, so the count is 0 and no
            // level-up plays.
            howLevels = HowLevels(xpi + xp, myAvatarLevel) + 1;


            // Starts the XP bar animation that Update runs.
            moveXPVar = true;

            if (myAvatarLevel > 49)
            {
                return;
            }

            // Stores the new level on the current avatar from the total XP, then clears the arena
            // players through PlayersManager.
            user.CurrentAvatar.Level = Levels(xpi + xp);

            PlayersManager.Instance.DestroyAll();
        }

        /// <summary>
        /// The marker's world position is kept for Update to re-project each frame. StopCoroutine
        /// by name only stops coroutines started by name, which is why HideMessage is started with
        /// a string, so a new message restarts its timer.
        /// </summary>
        public void GroupUP(float x, float z)
        {
            messageposition = new Vector3(x, 0, z);
            isShoowMesage = true;

            StopCoroutine("HideMessage");

            messageInGame.gameObject.SetActive(true);
            messageInGameMiniMAp.gameObject.SetActive(true);

            messageInGame.gameObject.transform.position = Camera.main.WorldToScreenPoint(messageposition);

            // The minimap position uses the same (-z, x) rotation and dY/dX scaling as the player
            // icons.
            Vector3 posMinimap = new Vector3(-messageposition.z, messageposition.x, 0);
            posMinimap.x *= dY;
            posMinimap.y *= dX;

            messageInGameMiniMAp.transform.localPosition = posMinimap;

            messageInGame.sprite = groupUp;
            messageInGameMiniMAp.sprite = groupUp;

            StartCoroutine("HideMessage");
        }

        /// <summary>
        /// Same flow as GroupUP, with the focus sprite.
        /// </summary>
        public void Focus(float x, float z)
        {
            messageposition = new Vector3(x, 0, z);
            isShoowMesage = true;

            StopCoroutine("HideMessage");

            messageInGame.gameObject.SetActive(true);
            messageInGameMiniMAp.gameObject.SetActive(true);

            messageInGame.gameObject.transform.position = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));

            Vector3 posMinimap = new Vector3(-z, x, 0);
            posMinimap.x *= dY;
            posMinimap.y *= dX;

            messageInGameMiniMAp.transform.localPosition = posMinimap;

            messageInGame.sprite = focus;
            messageInGameMiniMAp.sprite = focus;

            StartCoroutine("HideMessage");
        }

        /// <summary>
        /// Changes the icon sprite only. HideNetPLayerMessage or HideNetEnemyPlayer restores it.
        /// </summary>
        public void FocusNetplayer(int oid)
        {
            if (!playersIcon.ContainsKey(oid))
            {
                return;
            }

            playersIcon[oid].GetComponentInChildren<Image>().sprite = focus;
        }

        /// <summary>
        /// Takes a one-based checkpoint id. Each call starts its own hide timer, so an earlier
        /// timer can hide a marker that a later call showed.
        /// </summary>
        public void FocusCheckpoint(int oid)
        {
            checkpointsMSM[oid - 1].gameObject.SetActive(true);
            checkpointsMSM[oid - 1].sprite = focus;

            StartCoroutine(EndMessageCheckpoint(oid));
        }

        /// <summary>
        /// The local icon shows the healing sprite, and INeedH restores the player sprite after
        /// timeMessage. Stopping INeedH by name first restarts the timer.
        /// </summary>
        public void INeedHealing()
        {
            if (player == null)
            {
                return;
            }

            StopCoroutine("INeedH");

            player.GetComponentInChildren<Image>().sprite = iNeedHealing;

            StartCoroutine("INeedH");
        }

        /// <summary>
        /// Shares the INeedH timer with INeedHealing, so a newer message of either kind restarts
        /// it.
        /// </summary>
        public void OkMessage()
        {
            if (player == null)
            {
                return;
            }

            StopCoroutine("INeedH");

            player.GetComponentInChildren<Image>().sprite = ok;

            StartCoroutine("INeedH");
        }

        /// <summary>
        /// No timer here: the sprite stays until a Hide method resets it.
        /// </summary>
        public void PlayerNeedHealing(int oid)
        {
            if (!playersIcon.ContainsKey(oid))
            {
                return;
            }

            playersIcon[oid].GetComponentInChildren<Image>().sprite = iNeedHealing;
        }

        public void HideNetPLayerMessage(int oid)
        {
            if (!playersIcon.ContainsKey(oid))
            {
                return;
            }

            playersIcon[oid].GetComponentInChildren<Image>().sprite = allyIcon;
        }

        public void HideNetEnemyPlayer(int oid)
        {
            if (!playersIcon.ContainsKey(oid))
            {
                return;
            }

            playersIcon[oid].GetComponentInChildren<Image>().sprite = ennemyIcon;
        }

        /// <summary>
        /// Runs after GroupUP or Focus. It ends the per-frame re-projection and hides both markers.
        /// </summary>
        private IEnumerator HideMessage()
        {
            yield return new WaitForSeconds(timeMessage);
            isShoowMesage = false;
            messageInGame.gameObject.SetActive(false);
            messageInGameMiniMAp.gameObject.SetActive(false);
        }

        /// <summary>
        /// After timeMessage it restores the enemy sprite, if the player still has an icon.
        /// </summary>
        private IEnumerator EndMessage(int oid)
        {
            yield return new WaitForSeconds(timeMessage);

            if (!playersIcon.ContainsKey(oid))
            {
                yield break;
            }

            playersIcon[oid].GetComponentInChildren<Image>().sprite = ennemyIcon;
        }

        private IEnumerator EndMessageCheckpoint(int oid)
        {
            yield return new WaitForSeconds(timeMessage);
            checkpointsMSM[oid - 1].gameObject.SetActive(false);
        }

        /// <summary>
        /// Checks player for null because the icon may be destroyed during the wait.
        /// </summary>
        private IEnumerator INeedH()
        {
            yield return new WaitForSeconds(timeMessage);

            if (player == null)
            {
                yield break;
            }

            player.GetComponentInChildren<Image>().sprite = playerIcon;
        }

        private IEnumerator EndMessageAlly(int oid)
        {
            yield return new WaitForSeconds(timeMessage);

            if (!playersIcon.ContainsKey(oid))
            {
                yield break;
            }

            playersIcon[oid].GetComponentInChildren<Image>().sprite = allyIcon;
        }

        /// <summary>
        /// Sets the OK sprite on another player's icon and does not start a timer.
        /// </summary>
        public void OkPlayer(int id)
        {
            if (!playersIcon.ContainsKey(id))
            {
                return;
            }

            playersIcon[id].GetComponentInChildren<Image>().sprite = ok;
        }

        /// <summary>
        /// Locks and greys the message buttons, then ticks once per second starting one second
        /// later. With cd 3 the labels read 3, 2, 1, and the buttons unlock on the fourth tick.
        /// </summary>
        public void ShowCoolDowndMessage(int cd)
        {
            MessageInGameButton.Instance.block = true;
            // block
            coolDowndMessage = cd;
            foreach (Image b in messageButtons)
            {
                b.color = new Color32(100, 100, 100, 255);
            }
            InvokeRepeating("CoolDownProcessingMessage", 1, 1);
        }

        /// <summary>
        /// At zero it unlocks the buttons, restores their colour, clears the labels and cancels
        /// only its own repeating call.
        /// </summary>
        private void CoolDownProcessingMessage()
        {
            if (coolDowndMessage == 0)
            {
                MessageInGameButton.Instance.block = false;

                foreach (Image b in messageButtons)
                {
                    b.color = Color.white;
                }

                foreach (Text t in coolDownMessageText)
                {
                    t.text = "";
                }

                CancelInvoke("CoolDownProcessingMessage");
                return;
            }

            foreach (Text t in coolDownMessageText)
            {
                t.text = coolDowndMessage + "";
            }

            coolDowndMessage--;
        }

        /// <summary>
        /// Cumulative XP thresholds. Entry i is the XP needed to reach level i + 1, so level 2
        /// needs 800 and level 50, the last, needs 53470300.
        /// </summary>
        public static readonly int[] NIVELES =
        {
    0, //level 1
    800,
    2300,
    5300,
    10300,
    20300,
    40300,
    80300,
    170300,
    295300,
    446550,
    626550,
    837800,
    1082800,
    1364050,
    1684050,
    2045300,
    2450300,
    2901550,
    3401550,
    3952800,
    4557800,
    5219050,
    5939050,
    6720300,
    7565300,
    8476550,
    9456550,
    10507800,
    11632800,
    12834050,
    14114050,
    15475300,
    16920300,
    18451550,
    20071550,
    21782800,
    23587800,
    25489050,
    27489050,
    29590300,
    31795300,
    34106550,
    36526550,
    39057800,
    41702800,
    44464050,
    47344050,
    50345300,
    53470300
};

        /// <summary>
        /// hab holds one-based skill numbers in slot order. Slot index receives that skill's
        /// button, shadow, highlight and cancel button, and SkillButtons gets the number plus one.
        /// For hab {3, 5}, skill 3 goes to slot 0 with value 4 stored, and skill 5 to slot 1.
        /// </summary>
        public void ShowHabilityButton(int[] hab)
        {
            int index = 0;
            NumberOfSkills = hab.Length;
            foreach (int i in hab)
            {
                SkillButtons.Intance.abilitysButtons[index] = i + 1;
                skillsButon[i - 1].gameObject.SetActive(true);
                skillsButonShadow[i - 1].gameObject.SetActive(true);

                skillsButon[i - 1].transform.position = skillsButonPosition[index].position;
                skillsButonShadow[i - 1].transform.position = skillsButonPosition[index].position;

                selectionsSkills[i - 1].transform.position = skillsButonPosition[index].position;
                cancelButton[i - 1].transform.position = skillsButonPosition[index].position;

                index++;
            }
        }

        /// <summary>
        /// Maps ability ids to button indices with the class offset, so Striker id 1, Fixer id 21
        /// and Gunner id 41 all land on index 0. abilityCount counts every ability and
        /// positionIndex only activated ones, which are placed in consecutive slots. For Striker
        /// the method stops after 11 abilities.
        /// </summary>
        private void ButtonsSelectedSkills(int avatarTipe)
        {
            int abilityCount = 0;
            int positionIndex = 0;
            int offset = 0;

            switch (avatarTipe)
            {
                case (int)AvatarType.Striker:
                    offset = -1;
                    break;
                case (int)AvatarType.Fixer:
                    offset = -21;
                    break;
                case (int)AvatarType.Gunner:
                    offset = -41;
                    break;
                default:
                    break;
            }

            foreach (Avatar.Ability ability in user.CurrentAvatar.Abilities)
            {
                if (avatarTipe == (int)AvatarType.Striker && abilityCount > 10)
                {
                    return;
                }

                if (ability.IsActivated)
                {
                    if (abilityCount >= skillsButon.Length)
                    {
                        return;
                    }

                    int buttonIndex = ability.Id + offset;

                    skillsButon[buttonIndex].gameObject.SetActive(true);
                    skillsButonShadow[buttonIndex].gameObject.SetActive(true);

                    skillsButon[buttonIndex].transform.position = skillsButonPosition[positionIndex].position;
                    skillsButonShadow[buttonIndex].transform.position = skillsButonPosition[positionIndex].position;

                    selectionsSkills[buttonIndex].transform.position = skillsButonPosition[positionIndex].position;
                    cancelButton[buttonIndex].transform.position = skillsButonPosition[positionIndex].position;

                    positionIndex++;
                }

                abilityCount++;
            }

            NumberOfSkills = positionIndex;
        }

        /// <summary>
        /// Shows the respawn panel and starts the countdown coroutine that hides it.
        /// </summary>
        public void ShowRespawnMessage()
        {
            respawnMessage.SetActive(true);
            StartCoroutine(SpawnCount());
        }

        public void ShowWaitingForPlayers()
        {
            WaitingForPlayrsSpiner.SetActive(true);
        }

        public void HideWaitingForPlayers()
        {
            WaitingForPlayrsSpiner.SetActive(false);
        }

        public void ShowSniper()
        {
            sniper.SetActive(true);
        }

        public void HidenSniper()
        {
            sniper.SetActive(false);
        }

        public void ActiveCancelButton(int skill)
        {
            butonManager.ActiveButoonIni();
            cancelButton[skill - 1].SetActive(true);
        }

        public void DesactiveCancelButton(int skill)
        {
            cancelButton[skill - 1].SetActive(false);
        }

        /// <summary>
        /// Clears isblockAll, all highlights, the button manager's selection and every cancel
        /// button. Skills with a running cooldown or a block are skipped, so only idle skills are
        /// refilled and reset.
        /// </summary>
        public void ResetAll()
        {
            isblockAll = false;
            for (int i = 0; i < selectionsSkills.Length; i++)
            {
                selectionsSkills[i].SetActive(false);
            }
            butonManager.DeselectAll();
            for (int i = 0; i < skillCD.Length; i++)
            {
                if (skillCD[i] || skillBlock[i])
                {
                    continue;
                }

                skillCD[i] = false;
                skillBlock[i] = false;

                skillsButon[i].fillAmount = 1;
                itime[i] = 0;
                timeSkillCD[i] = 0;
            }

            for (int i = 0; i < cancelButton.Length; i++)
            {
                cancelButton[i].SetActive(false);
            }
        }

        /// <summary>
        /// Called every frame from Update. For each cooling skill it adds the frame time to itime,
        /// sets fill to itime / duration, and shows the remaining seconds rounded up. A 4 s
        /// cooldown at 60 fps fills by about 0.004 per frame and shows 4 until 3 s remain. The
        /// cooldown ends when the countdown goes negative or the fill ratio passes 1, and if
        /// isblockAll is on the finished button is left empty.
        /// </summary>
        void CoolDownProcessing()
        {
            float f = 0.0f;
            int a = 0;
            foreach (bool s in skillCD)
            {
                if (!s)
                {
                    a++;
                    continue;
                }

                if (numberTimeCD[a] < 0)
                {
                    itime[a] = 0;
                    skillCD[a] = false;
                    skillBlock[a] = false;
                    skillsButon[a].fillAmount = 1;
                    numberCD[a].text = "";
                    skillsButon[a].color = new Color32(255, 255, 255, 255);
                    // The index a advances on every path because the foreach gives only values,
                    // not positions.
                    a++;
                    continue;
                }

                itime[a] += Time.deltaTime;

                f = itime[a] / timeSkillCD[a];

                numberTimeCD[a] -= Time.deltaTime;

                numberCD[a].text = "" + Mathf.CeilToInt(numberTimeCD[a]);

                skillsButon[a].fillAmount = f;

                if (f > 1)
                {
                    itime[a] = 0;
                    skillCD[a] = false;
                    skillBlock[a] = false;
                    skillsButon[a].fillAmount = 1;
                    numberCD[a].text = "";
                    skillsButon[a].color = new Color32(255, 255, 255, 255);
                    if (isblockAll)
                    {
                        skillsButon[a].fillAmount = 0;
                    }
                }
                a++;
            }
        }

        bool exitBattle = false;
        /// <summary>
        /// The player must keep the popup open for 30 steps of 0.1 s, about 3 seconds, before the
        /// battle is left. DesactiveExit clears exitBattle, which the coroutine checks at each
        /// step.
        /// </summary>
        public void ShowExitPopUp()
        {
            exitPopUP.SetActive(true);
            exitBattle = true;
            filledBar.fillAmount = 0;
            StartCoroutine(WaitForExit());
        }

        IEnumerator WaitForExit()
        {
            for (int i = 0; i < 30; i++)
            {
                if (!exitBattle)
                {
                    yield break;
                }

                filledBar.fillAmount += (1f / 30f);
                yield return new WaitForSeconds(0.1f);
            }

            // Only a run of all 30 steps with exitBattle still true reaches this call.
            ArenaNetManager.Instance.GoToMenu(1);
        }

        public void DesactiveExit()
        {
            exitBattle = false;
            exitPopUP.SetActive(false);
        }

        void Update()
        {
            // With no local avatar, the main camera's orthographic size eases toward 9 when
            // SkillButtons reports zoom and toward 6 otherwise. A lerp factor of 10 times the
            // frame time closes most of the gap within a fraction of a second.
            if (PlayersManager.Instance.Avatar == null)
            {
                if (SkillButtons.Intance.isZoon)
                {
                    if (Camera.main != null)
                    {
                        Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, 9, 10 * Time.deltaTime);
                    }
                }
                else
                {
                    if (Camera.main != null)
                    {
                        Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, 6, 10 * Time.deltaTime);
                    }
                }
            }

            if (isShoowMesage)
            {
                messageInGame.gameObject.transform.position = Camera.main.WorldToScreenPoint(messageposition);
            }

            CoolDownProcessing();

            // The local icon follows the player until the end screen opens, using the same (-z, x)
            // rotation and scaling as the other icons.
            if (!isEndBatle && playerPosi != null)
            {
                Vector3 pos = new Vector3(-playerPosi.position.z, playerPosi.position.x, 0);
                pos.x *= dY;
                pos.y *= dX;
                if (player != null)
                {
                    player.transform.localPosition = pos;
                }
            }

            // Once a reward popup is flagged, the XP animation does not advance until TouchScreen
            // clears the flag.
            if (isBatlleReward)
            {
                return;
            }

            if (moveXPVar)
            {
                // For each level gained, the bar eases toward full. A lerp by the frame time only
                // approaches its target, so passing 0.9 counts as full. The bar then resets to 0,
                // the level goes up and the popup opens. wayEndPopUP holds the animation until the
                // player touches the screen.
                if (howLevels > 0 && isNewLevel)
                {
                    if (wayEndPopUP)
                    {
                        return;
                    }

                    xpFillImage[1].fillAmount = Mathf.Lerp(xpFillImage[1].fillAmount, xpAvatarMoveTo, Time.deltaTime);

                    if (xpFillImage[1].fillAmount > 0.9f)
                    {
                        xpFillImage[1].fillAmount = 0;
                        howLevels--;
                        myAvatarLevel++;
                        avatarLevel.text = "Lv. " + myAvatarLevel;
                        // Further level-ups aim at a full bar again. After the last one, the
                        // old-XP bar is made transparent and the target becomes the total XP's
                        // share of the new level.
                        if (howLevels != 0)
                        {
                            xpAvatarMoveTo = 1;
                        }
                        else
                        {
                            lastXPFillImage[1].color = new Color(1, 1, 1, 0);
                            xpAvatarMoveTo = (float)(myXP - NIVELES[myAvatarLevel - 1]) / (float)(NIVELES[myAvatarLevel] - NIVELES[myAvatarLevel - 1]);
                        }

                        Debug.Log("Setting levelup text");
                        avatarLevelUPPopUp.SetTrigger("ShowPopUp");
                        avatarLevelUpTextTitle.text = MLManager.GetString("avatarleveluptitle");
                        avatarLevelUpTextTitleShadow.text = MLManager.GetString("avatarleveluptitle");
                        avatarLevelUpText.text = MLManager.GetString("avatarlevelup") + " " + myAvatarLevel;
                        avatarLevelUPPopUp.GetComponent<AudioSource>().Play();
                        wayEndPopUP = true;
                    }
                }
                else
                {
                    // Without a level-up the bar eases toward the in-level ratio computed by
                    // ShowBattleEnded, and still waits while a popup is open.
                    if (wayEndPopUP)
                    {
                        return;
                    }
                    xpFillImage[1].fillAmount = Mathf.Lerp(xpFillImage[1].fillAmount, xpAvatarMoveTo, Time.deltaTime);
                }
            }
        }

        /// <summary>
        /// Takes a zero-based index.
        /// </summary>
        public GameObject GetSkillButton(int skill)
        {
            return skillsButon[skill].gameObject;
        }

        /// <summary>
        /// Casts ev to EventState and shows the matching text and Animator trigger: Victory for a
        /// win and Defeat for every other listed state. In conquest a loss reads as a lost server.
        /// The respawn message is hidden as well.
        /// </summary>
        public void ShowVictoryPopUp(int ev)
        {
            EventState e = (EventState)ev;
            Text tactPopUp = popUpVictory.GetComponentInChildren<Text>(true);
            popUpVictory.SetActive(true);
            Debug.Log("eeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeev in popup " + ev);

            switch (e)
            {
                case EventState.VICTORIA:
                    tactPopUp.text = MLManager.GetString("victorybattle");
                    popUpVictory.GetComponent<Animator>().SetTrigger("Victory");
                    break;

                case EventState.MUERTE: // death
                    Debug.Log("Muerte");
                    tactPopUp.text = MLManager.GetString("serverlostbattle");
                    popUpVictory.GetComponent<Animator>().SetTrigger("Defeat");
                    break;

                case EventState.PERDIDA: // lost
                    string keyText = "defeatbattle";
                    if (ArenaNetManager.Instance.IsConquest2)
                    {
                        keyText = "serverlostbattle";
                    }

                    tactPopUp.text = MLManager.GetString(keyText);
                    popUpVictory.GetComponent<Animator>().SetTrigger("Defeat");
                    break;

                case EventState.ABANDONO: // quit
                    tactPopUp.text = MLManager.GetString("evquit");
                    popUpVictory.GetComponent<Animator>().SetTrigger("Defeat");
                    break;

                case EventState.AFK: // afk
                    tactPopUp.text = MLManager.GetString("evafk");
                    popUpVictory.GetComponent<Animator>().SetTrigger("Defeat");
                    break;

                case EventState.EMPATE: // draw
                    tactPopUp.text = MLManager.GetString("qbdraw");
                    popUpVictory.GetComponent<Animator>().SetTrigger("Defeat");
                    break;
                default:
                    break;
            }

            respawnMessage.SetActive(false);

            StopCoroutine(SpawnCount());
        }

        /// <summary>
        /// Counts down ArenaNetManager's respawn time once per second, so 5 shows 5, 4, 3, 2, 1,
        /// then hides the panel. A time of 0 or less hides it at once.
        /// </summary>
        IEnumerator SpawnCount()
        {
            string iniTex = MLManager.GetString("respawn");
            string texfinish = MLManager.GetString("respawn2");
            Text respawnT = respawnMessage.GetComponentInChildren<Text>();
            int time = ArenaNetManager.Instance.MyRespawnTime;
            for (int i = 0; i < time; i++)
            {
                respawnT.text = "    " + iniTex + " " + (time - i) + " " + texfinish + "    ";
                yield return new WaitForSeconds(1);
            }
            respawnMessage.SetActive(false);
        }

        /// <summary>
        /// Dismisses whichever popups are open. Clearing wayEndPopUP and isBatlleReward lets the XP
        /// animation in Update continue.
        /// </summary>
        public void TouchScreen()
        {
            if (wayEndPopUP)
            {
                wayEndPopUP = false;
                avatarLevelUPPopUp.SetTrigger("EndPopUP");
            }

            if (isBatlleReward)
            {
                isBatlleReward = false;
                rewardPopUP.SetTrigger("EndPopUP");
            }
        }

        /// <summary>
        /// "AR" with piece 2 and armor 7 gives "cuerpo_7", and "CO" with id 3 gives "consumable3".
        /// Any other type or piece gives "nop".
        /// </summary>
        private string GetRewardName(string rewardTipe, int consumableId, int idArmadura, int idPieza)
        {
            switch (rewardTipe)
            {
                case "AR":
                    switch (idPieza)
                    {
                        case 1:
                            return "casco_" + idArmadura;
                        case 2:
                            return "cuerpo_" + idArmadura;
                        case 3:
                            return "brazo_" + idArmadura;
                        case 4:
                            return "pierna_" + idArmadura;
                        default:
                            return "nop";
					}
                case "CO":
                    return "consumable" + consumableId;
                default:
                    return "nop";
            }
        }

        /// <summary>
        /// Returns the index of the highest threshold above index 0 that xp strictly exceeds, minus
        /// currentLevel. The result can be negative, and ShowBattleEnded adds 1 to it. It returns 0
        /// when xp exceeds no threshold.
        /// </summary>
        private int HowLevels(int xp, int currentLevel)
        {
            for (int i = NIVELES.Length - 1; i > 0; i--)
            {
                if (xp > NIVELES[i])
                {
                    return i - currentLevel;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the one-based level for xp, found by scanning from the top threshold down.
        /// Exactly 800 gives level 2, and a negative xp gives 0.
        /// </summary>
        private int Levels(int xp)
        {
            for (int i = NIVELES.Length - 1; i >= 0; i--)
            {
                if (xp >= NIVELES[i])
                {
                    return i + 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Vibrates the device every 0.1 s for the duration, about ten pulses per second.
        /// </summary>
        IEnumerator Shake(float duration)
        {
            for (float i = 0; i < duration; i += 0.1f)
            {
                Handheld.Vibrate();
                yield return new WaitForSeconds(0.1f);
            }
        }

        void OnDestroy()
        {
            instance = null;
        }

        /// <summary>
        /// Loads the class prefab from Resources and instantiates it. Types without a prefab return
        /// null.
        /// </summary>
        GameObject InatanceAvatar(int tipeAvatar)
        {

            switch (tipeAvatar)
            {
                case (int)AvatarType.Striker:
                    return Instantiate(Resources.Load<GameObject>("Avatar/Striker/StrikerPlayer"));
                case (int)AvatarType.Fixer:
                    return Instantiate(Resources.Load<GameObject>("Avatar/Fixer/FixerPlayer"));
                case (int)AvatarType.Gunner:
                    return Instantiate(Resources.Load<GameObject>("Avatar/Gunner/Gunner Player"));
            }
            return null;
        }

        /// <summary>
        /// Matches by display name across both lists.
        /// </summary>
        bool playerExists(string playerName) {
            BattleInfoItem[] alliesList = AllyList.GetComponentsInChildren<BattleInfoItem>();
            BattleInfoItem[] enemiesList = EnemyList.GetComponentsInChildren<BattleInfoItem>();

            for (int i = 0; i < alliesList.Length; i++)
            {
                if (alliesList[i].getAvatarName().Equals(playerName))
                {
                    return true;
                }
            }

            for (int j = 0; j < enemiesList.Length; j++)
            {
                if (enemiesList[j].getAvatarName().Equals(playerName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A name already listed counts as the player returning: the entry found by id is marked
        /// alive and nothing is added. A new entry goes under the ally list, with ability icons
        /// from each "tiha_id", when its faction matches the local one, and under the enemy list
        /// otherwise. SetParent keeps the layout's local placement, and the final purge removes
        /// entries flagged deletable.
        /// </summary>
        public void AddPlayerToBattleInfo(int idPlayer, string playerName, int faccion, int avatarType, ISFSArray abilities, ISFSArray passiveAbilities) {
            if (playerExists(playerName))
            {
                markPlayerAsDead(idPlayer, false);
                return;
            }
            GameObject item = (GameObject)Instantiate(battleInfoItem);
            item.gameObject.SetActive(true);
            item.GetComponent<BattleInfoItem>().setAvatarName(playerName);
            item.GetComponent<BattleInfoItem>().setAvatarIcon(avatarType);
            item.GetComponent<BattleInfoItem>().setFaction(faccion);

            item.GetComponent<BattleInfoItem>().setIdPlayer(idPlayer);

            if (ArenaNetManager.Instance.myFaction == faccion)
            {
                foreach (ISFSObject ability in abilities) {
                    int idAbilidad = ability.GetInt("tiha_id");
                    item.GetComponent<BattleInfoItem>().ShowAvatarIconSkill(avatarType , idAbilidad);
                }
                item.transform.SetParent(AllyList.transform, false);
            }
            else { 
                item.transform.SetParent(EnemyList.transform, false);
            }
            deleteMarkedPlayer();
        }

        /// <summary>
        /// Flags every entry with that name in both lists and then purges them.
        /// </summary>
        public void RemovePlayerFromBattleInfo(string playerName) {
            BattleInfoItem[] alliesList = AllyList.GetComponentsInChildren<BattleInfoItem>();
            for (int i = 0; i < alliesList.Length; i++) {
                if (alliesList[i].getAvatarName().Equals(playerName))
                {
                    alliesList[i].deletable = true;
                }
            }
            BattleInfoItem[] enemiesList = EnemyList.GetComponentsInChildren<BattleInfoItem>();
            for (int j = 0; j < enemiesList.Length; j++)
            {
                if (enemiesList[j].getAvatarName().Equals(playerName))
                {
                    enemiesList[j].deletable = true;
                }
            }
            deleteMarkedPlayer();
        }

        /// <summary>
        /// Updates only the first entry whose id matches, searching allies before enemies.
        /// isDeadNow picks dead or revived.
        /// </summary>
        public void markPlayerAsDead(int idUser, bool isDeadNow) {
            BattleInfoItem[] alliesList = AllyList.GetComponentsInChildren<BattleInfoItem>();
            for (int i = 0; i < alliesList.Length; i ++) {
                if (alliesList[i].getIdPlayer() == idUser) {
                    if (isDeadNow)
                    {
                        alliesList[i].markPlayerAsDead();
                    }
                    else {
                        alliesList[i].markPlayerAsRes();
                    }
                    return;
                }
            }

            BattleInfoItem[] enemyList = EnemyList.GetComponentsInChildren<BattleInfoItem>();
            for (int i =0; i < enemyList.Length; i++) {
                if (enemyList[i].getIdPlayer() == idUser)
                {
                    if (isDeadNow)
                    {
                        enemyList[i].markPlayerAsDead();
                    }
                    else
                    {
                        enemyList[i].markPlayerAsRes();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Relabels the first matching entry as left, strips its ability icons and flags it. The
        /// next AddPlayerToBattleInfo or RemovePlayerFromBattleInfo call removes it.
        /// </summary>
        public void playerLeaveRoom(int idPlayer) {
            BattleInfoItem[] alliesList = AllyList.GetComponentsInChildren<BattleInfoItem>();
            for (int i = 0; i < alliesList.Length; i++)
            {
                if (alliesList[i].getIdPlayer() == idPlayer)
                {
                    alliesList[i].setAvatarName(MLManager.GetString("infoBattleLeft"));
                    // remove icons
                    alliesList[i].removeAbilityItems();
                    alliesList[i].deletable = true;
                    return;
                }
            }

            BattleInfoItem[] enemyList = EnemyList.GetComponentsInChildren<BattleInfoItem>();
            for (int i = 0; i < enemyList.Length; i++)
            {
                if (enemyList[i].getIdPlayer() == idPlayer)
                {
                    enemyList[i].setAvatarName(MLManager.GetString("infoBattleLeft"));
                    enemyList[i].removeAbilityItems();
                    enemyList[i].deletable = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so in the same frame
        /// GetComponentsInChildren and playerExists still see the flagged entries.
        /// </summary>
        private void deleteMarkedPlayer()
        {
            BattleInfoItem[] alliesList = AllyList.GetComponentsInChildren<BattleInfoItem>();
            for (int i = 0; i < alliesList.Length; i++)
            {
                if (alliesList[i].deletable)
                {
                    GameObject.Destroy(alliesList[i].gameObject);
                }
            }
            BattleInfoItem[] enemiesList = EnemyList.GetComponentsInChildren<BattleInfoItem>();
            for (int j = 0; j < enemiesList.Length; j++)
            {
                if (enemiesList[j].deletable)
                {
                    GameObject.Destroy(enemiesList[j].gameObject);
                }
            }
        }

        public void ShowHideInfo(bool isShow) {
            battleInfoCanvas.SetActive(isShow);
        }

        /// <summary>
        /// data must be supplied when isGoingAFK is true, since secondsLeft is read from it. The
        /// repeating call starts with no delay, so the first tick already decrements and 10 seconds
        /// left shows 9.
        /// </summary>
        public void ShowAFKWarning(bool isGoingAFK, ISFSObject data = null)
        {
            showPopupAFK = isGoingAFK;
            if (showPopupAFK)
            {
                int timeLeft = data.GetInt("secondsLeft");
                timerAFK = timeLeft;
                AfkCanvas.SetActive(true);
                InvokeRepeating("UpdateAFKTime", 0, 1);
            }
            else {
                timerAFK = 0;
                AfkCanvas.SetActive(false);
                CancelInvoke("UpdateAFKTime");
            }
        }

        /// <summary>
        /// Writes the countdown into the Text component on the AFK canvas's root object.
        /// </summary>
        private void UpdateAFKTime()
        {
            timerAFK--;
            AfkCanvas.GetComponent<Text>().text = MLManager.GetString("AFKWarning ") + " " + timerAFK;
        }
    }
}
