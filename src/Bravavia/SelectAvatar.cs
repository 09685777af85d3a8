/*
 * Drives the avatar selection screen: it shows the current avatar's stats, its skill slots and its
 * consumables, and it starts battles, conquest requests, deletion and a health purchase through
 * server extension requests. Awake does the one-time skinning, text and listener setup.
 * CustomInitialize subscribes to avatar-change and matchmaking events, and CustomFinalize removes
 * those subscriptions again. Each avatar change reruns UpdateStats and both fill coroutines.
 * OnExtensionResponse is where every request's reply lands. An error reply can offer BuyHealth,
 * whose successful "store_buy_item" reply then continues into GoToBattle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bravavia.Serializable;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Bravavia
{
	/// <summary>
	/// The Args keys this screen reads are "toEditOnly", "toConquer", "serverId", "lat" and "lon".
	/// </summary>
	public class SelectAvatar : Screen
	{
        // Serialized Fields

        [SerializeField] private Image leftContainer;
        [SerializeField] private Image middleContainer;
        [SerializeField] private Image rightContainer;
        [SerializeField] private Toggle skillsTab;
        [SerializeField] private Toggle itemsTab;
        [SerializeField] private Image newItemIcon;
        [SerializeField] private Image newArmorOrWeaponIcon;
        [SerializeField] private GameObject skillsTable;
        [SerializeField] private GameObject itemsList;
        [SerializeField] private Button changeUseButton;
        [SerializeField] private Button customizeButton;
        [SerializeField] private Button battleButton;
        [SerializeField] private Button deleteAvatarButton;
        [SerializeField] private Button smithButton;
        [SerializeField] private Text statsTitle;
        [SerializeField] private Text statsText;
        /// <summary>
        /// skillItem and consumableItem are templates; clones of them are parented under
        /// skillsTable and itemsList whenever those lists need more entries.
        /// </summary>
        [SerializeField] private GameObject skillItem;
        [SerializeField] private GameObject consumableItem;
        [SerializeField] private Button leftArrow;
        [SerializeField] private Button rigthArrow;

        // Private Fields

        private GameObject skillsTableContainer;
        private GameObject itemsListContainer;
        private UserManager user;
        private Avatar avatarGUISound;
        /// <summary>
        /// Treated as the XP at which each level starts, indexed by level minus one; UpdateStats
        /// derives the in-level XP progress from it.
        /// </summary>
        private static readonly int[] NIVELES = Arena.UIManager.NIVELES;

        #region Event Handlers

        /// <summary>
        /// A game room loads the "ChargeArena" scene, and a room in group "conquestLobby" opens the
        /// conquest lobby screen. Any other room join is ignored here.
        /// </summary>
        public override void OnRoomJoin(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            if (room.IsGame)
            {
                SceneManager.LoadScene("ChargeArena");
            }
            else if (room.GroupId == "conquestLobby")
            {
                ScreenManager.Instance.GoToScreen(ScreenId.ConquestMatchLobby);
            }
        }

        /// <summary>
        /// This only asks for confirmation. The "delete_avatar" request goes out from the first
        /// button's action, and the cancel button has a null action. The local removal happens when
        /// the response arrives in OnExtensionResponse.
        /// </summary>
        public void DeleteAvatar()
        {
            String[] textButtons = { MLManager.GetString("delete"), MLManager.GetString("cancel") };

            UnityEngine.Events.UnityAction[] actions = 
            { 
                () => 
                {
                    SendExtensionRequest("delete_avatar", new SFSObject(), "Menu");
                },
                null 
            };

            PopUp.Builder popUpBuilder = new PopUp.Builder(PopUpType.TwoButtons, "PopUp");
            popUpBuilder.SetMessage(MLManager.GetString("deleteAvatarWarning"))
                .SetButtons(textButtons, actions).Build();
        }

        /// <summary>
        /// The spinner is hidden, and "resp" and "er" are read, before the command is checked.
        /// Replies to commands outside approvedRequests change nothing else.
        /// </summary>
        public override void OnExtensionResponse(BaseEvent evt)
        {
            ScreenManager.HideSpinner();
            String cmd = (String)evt.Params["cmd"];
            ISFSObject parameters = (SFSObject)evt.Params["params"];
            bool resp = parameters.GetBool("resp");
            int error = parameters.GetInt("er");

            List<String> approvedRequests = new List<String>
            {
                "store_buy_item",
                "conquest",
                "delete_avatar",
                "quick_battle",
            };

            if (approvedRequests.Contains(cmd))
            {
                if (resp)
                {
                    switch (cmd)
                    {
                        case "store_buy_item":
                            // This branch handles the reply to BuyHealth. Health is restored
                            // locally, and the store consumable 1 price times the avatar level is
                            // deducted; for example price 100 at level 3 takes 300 Virtcoins.
                            // Battle then resumes, because the purchase was offered after a failed
                            // battle attempt.
                            user.CurrentAvatar.Health = user.CurrentAvatar.MaxHealth;
                            StaticBar.Instance.UpdateValues();
                            StaticBar.Instance.UpdateHealth();
                            UserManager.Instance.Virtcoins -= JsonAssets.GetStoreConsumable(1).price * UserManager.Instance.CurrentAvatar.Level;
                            SoundGUIManager.Instance.purchasedItem();
                            GoToBattle();
                            break;
                        case "conquest":
                            break;
                        case "delete_avatar":
                            // The avatar is removed before the button check, so Count already
                            // excludes it. The button is hidden when one avatar remains, which
                            // leaves that last avatar impossible to delete from here.
                            user.RemoveAvatar(user.CurrentAvatar);

                            // Show/Hide Delete Avatar Button
                            deleteAvatarButton.gameObject.SetActive(user.Avatars.Count > 1);

                            // Go to another Avatar
                            AvatarManager.Instance.Next();
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (error)
                    {
                        // Faccion muy cambiada
                        case 234:
                            // Integer division truncates the value, so "cd" 7,200,500 formats as
                            // 7200.
                            int hours = parameters.GetInt("cd") / 1000;
                            PopUp.Builder popUpBuilder = new PopUp.Builder(PopUpType.OneButton, "ErrorNombreFaccion");
                            popUpBuilder.SetMessage(MLManager.GetString(error, false, Utils.Time.Format(hours)))
                                .SetButton(MLManager.GetString("accept"), () => { }).Build();
                            break;
                        // The button texts and actions pair by index, so cancel does nothing and
                        // accept calls BuyHealth. The message is formatted with 300 times the
                        // level; at level 5 that is 1500.
                        case 220:
                            String[] buttons = { MLManager.GetString("cancel"), MLManager.GetString("accept") };

                            UnityEngine.Events.UnityAction[] actions = {
                                () => { },
                                () => { BuyHealth(); }
                            };

                            String message = MLManager.GetString(error, false, 300 * UserManager.Instance.CurrentAvatar.Level);

                            GameObject popUp = new PopUp.Builder(PopUpType.TwoButtons, "Error")
                                .SetMessage(message)
                                .SetButtons(buttons, actions)
                                .Build();
                            break;
                        // Any other error code plays the error sound and shows its localized text
                        // in a generic one-button popup.
                        default:
                            SoundGUIManager.Instance.playErrorButtonAudio();
                            new PopUp.Builder(PopUpType.OneButton, "PopUp")
                                .BuildGenericOneButtonPopUp(MLManager.GetString(error));
                            break;
                    }
                }
            }
        }

        #endregion

        #region Button Handlers

        /// <summary>
        /// Item and item-type ids are both 1. The spinner stays up until OnExtensionResponse hides
        /// it when the reply arrives.
        /// </summary>
        public void BuyHealth()
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutInt("iid", 1);
            parameters.PutInt("itid", 1);
            SendExtensionRequest("store_buy_item", parameters, "Menu");
            ScreenManager.ShowSpinner();
        }

        public void ChangeSkills()
        {
            ScreenManager.Instance.GoToScreen(ScreenId.SelectAbilities);
        }

        public void CustomizeAvatar()
        {
            // Clearing the flag before leaving means CustomInitialize will no longer show the
            // armor/weapon alert for this avatar.
            user.CurrentAvatar.HasNewArmorOrWeapon = false;
            ScreenManager.Instance.GoToScreen(ScreenId.Customize);
        }

        public void Battle()
        {
            GoToBattle();
        }

        public void Next()
        {
            // The manager picks the next avatar; the returned Avatar is stored in avatarGUISound.
            avatarGUISound = AvatarManager.Instance.Next();
        }

        public void Previous()
        {
            avatarGUISound = AvatarManager.Instance.Previous();
        }

        #endregion

        #region ScreenInterface

        /// <summary>
        /// Each time the screen opens, this shows or hides the battle button, refills the skills,
        /// recomputes the stats, places the avatars, subscribes to events and resets the tabs.
        /// </summary>
        protected override void CustomInitialize()
        {
            Debug.Log("Avatares?!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" + Args.ToString());
            
            // Campaign History, no "battle" button.
            battleButton.gameObject.SetActive(!Args.Contains("toEditOnly"));

            // Fill Skills Table
            StartCoroutine(FillSkillsTable());

            // Update Stats
            UpdateStats();

            // Adjust avatar to the left
            Vector3 pos = Camera.main.ScreenToWorldPoint(
                new Vector3(UnityEngine.Screen.width / 1.935f, UnityEngine.Screen.height / 1.9f, 4));
            // The anchor is the screen point (width/1.935, height/1.9) at depth 4, converted to
            // world space; on a 1920x1080 screen that is about (992, 568). All three avatar slots
            // get the same position.
            AvatarManager.Instance.SetPosition(0, pos, true);
            AvatarManager.Instance.SetPosition(1, pos, true);
            AvatarManager.Instance.SetPosition(2, pos, true);
            
            // These subscriptions must be removed again in CustomFinalize. Otherwise handlers
            // would run after the screen closes, and they would pile up each time the screen is
            // initialized.
            user.CurrentAvatarChanged += OnCurrentAvatarChanged;
            MatchmakingManager.Instance.MatchmakingRoomJoined += OnMatchmakingRoomJoined;

            StartCoroutine(ResetTabs());

            // The alert icons mirror the current avatar's "new" flags. ShowItemsList and
            // CustomizeAvatar clear those flags.
            newItemIcon.gameObject.SetActive(user.CurrentAvatar.HasNewConsumable);
            newArmorOrWeaponIcon.gameObject.SetActive(user.CurrentAvatar.HasNewArmorOrWeapon);

            SoundGUIManager.Instance.PlayAvatarSelectedSound(user.CurrentAvatar.Type);
        }

        protected override void CustomFinalize()
        {
            // The user subscription is removed unconditionally. The matchmaking one is removed
            // only when MatchmakingManager.Instance still exists.
            user.CurrentAvatarChanged -= OnCurrentAvatarChanged;

            if (MatchmakingManager.Instance != null)
            {
                MatchmakingManager.Instance.MatchmakingRoomJoined -= OnMatchmakingRoomJoined;
            }
        }

        #endregion

        /// <summary>
        /// After waiting for the end of the frame, every toggle in the group is switched off and
        /// the skills toggle on. Because the skills toggle's value changes, its listener runs
        /// ShowSkillsTable, so each opening starts on the skills tab.
        /// </summary>
        private IEnumerator ResetTabs()
        {
            yield return new WaitForEndOfFrame();
            
            skillsTab.GetComponentInParent<ToggleGroup>().SetAllTogglesOff();
            skillsTab.isOn = true;
        }

        #region Setup

        private void Awake()
        {
            // canDisplayAvatar is an inherited member.
            canDisplayAvatar = true;

            user = UserManager.Instance;

            leftContainer.sprite = Utils.AssetBundles.Panel01;
            middleContainer.sprite = Utils.AssetBundles.Panel01;
            rightContainer.sprite = Utils.AssetBundles.Panel01;

            #region SkillsItemsTabs

            skillsTab.image.sprite = Utils.AssetBundles.Tab01;
            itemsTab.image.sprite = Utils.AssetBundles.Tab01;

            ((Image)skillsTab.graphic).sprite = Utils.AssetBundles.Tab02;
            ((Image)itemsTab.graphic).sprite = Utils.AssetBundles.Tab02;

            Sprite alertIcon = Utils.AssetBundles.AlertIcon;

            newItemIcon.sprite = alertIcon;
            newArmorOrWeaponIcon.sprite = alertIcon;

            #endregion

            #region Buttons

            changeUseButton.image.sprite = Utils.AssetBundles.Button01;
            customizeButton.image.sprite = Utils.AssetBundles.Button01;
            battleButton.image.sprite = Utils.AssetBundles.Button01;
            smithButton.image.sprite = Utils.AssetBundles.Button01;

            // GetComponentsInChildren includes the button's own Image at index 0, so index 1 is
            // the first child image, the icon. The arrow buttons below rely on the same layout.
            smithButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.HelpIcon;
            smithButton.onClick.AddListener(() =>
            {
                ScreenManager.Instance.ShowSmithMesage();
            });

            #endregion

            #region Texts

            skillsTab.GetComponentInChildren<Text>().text = MLManager.GetString("textButtonSkills");
            itemsTab.GetComponentInChildren<Text>().text = MLManager.GetString("Software");
            changeUseButton.GetComponentInChildren<Text>().text = MLManager.GetString("change");
            customizeButton.GetComponentInChildren<Text>().text = MLManager.GetString("customizeButtonText");
            battleButton.GetComponentInChildren<Text>().text = MLManager.GetString("battleButtonText");
            #endregion

            #region Listeners

            // Add listeners to toggles
            skillsTab.onValueChanged.AddListener(delegate (Boolean isOn)
            {
                if (isOn)
                {
                    ShowSkillsTable();
                }
            });

            itemsTab.onValueChanged.AddListener(delegate (Boolean isOn)
            {
                if (isOn)
                {
                    ShowItemsList();
                }
            });

            // The tab listeners toggle these parent objects, not the tables themselves.
            skillsTableContainer = skillsTable.transform.parent.gameObject;
            itemsListContainer = itemsList.transform.parent.gameObject;

            // A runtime listener is added only when no persistent listener was set in the
            // Inspector. This keeps the handler from running twice per click.
            if (customizeButton.onClick.GetPersistentEventCount() == 0)
            {
                customizeButton.onClick.AddListener(() => { CustomizeAvatar(); });
            }

            if (battleButton.onClick.GetPersistentEventCount() == 0)
            {
                battleButton.onClick.AddListener(() => { Battle(); });
            }

            changeUseButton.onClick.AddListener(() => { ChangeSkills(); });

            #endregion

            // Fill Skills Table first
            if (skillsTab.isOn)
            {
                ShowSkillsTable();
            }

            Utils.AdjustImageType(this);
            if (!UserManager.Instance.firstAvatarsDone)
            {
                UserManager.Instance.firstAvatarsDone = true;
            }

            leftArrow.image.sprite = Utils.AssetBundles.Button01;
            rigthArrow.image.sprite = Utils.AssetBundles.Button01;
            leftArrow.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.ArrowIcon;
            rigthArrow.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.ArrowIcon;
        }

        /// <summary>
        /// Both lists are refilled even if their tab is hidden, so switching tabs later shows the
        /// new avatar's data.
        /// </summary>
        private void OnCurrentAvatarChanged(System.Object sender, EventArgs e)
        {
            // new avatar sound
            SoundGUIManager.Instance.PlayAvatarSelectedSound(user.CurrentAvatar.Type);

            UpdateStats();
            StartCoroutine(FillSkillsTable());
            StartCoroutine(FillItemsList());
        }

        private void OnMatchmakingRoomJoined(System.Object sender, EventArgs e)
        {
            // JoinMatchmakingRoom in GoToBattle leads here once the room is joined.
            ScreenManager.Instance.GoToScreen(ScreenId.Matchmaking);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// With "toConquer" in Args, a conquest request is sent to the server. Otherwise the
        /// matchmaking room is joined, and OnMatchmakingRoomJoined then moves to the matchmaking
        /// screen.
        /// </summary>
        private void GoToBattle()
        {
            if (Args.Contains("toConquer"))
            {
                ConquestBattleRequet();
            }
            else
            {
                MatchmakingManager.Instance.JoinMatchmakingRoom();
            }
        }

        private void ConquestBattleRequet()
        {
            // Any matchmaking search is cancelled first. Args["serverId"] must hold a boxed int,
            // or the cast throws.
            MatchmakingManager.Instance.CancelSearch(false);
            ISFSObject parameters = new SFSObject();
            parameters.PutInt("server_id", (int)Args["serverId"]);
            // Coordinates are sent only when both keys exist, and each must hold a boxed double.
            if (Args.Contains("lat") && Args.Contains("lon"))
            {
                parameters.PutDouble("lat", (double)Args["lat"]);
                parameters.PutDouble("lon", (double)Args["lon"]);
            }
            ScreenManager.ShowSpinner();
            SendExtensionRequest("conquest", parameters, "Menu");
        }

        /// <summary>
        /// The table's child count is matched to MaxAbilitySlots, then children are filled in
        /// order: activated active abilities, activated passives, empty unlocked slots up to
        /// AbilitySlots, and locked slots up to MaxAbilitySlots. For example, with MaxAbilitySlots
        /// 6, AbilitySlots 4, two actives and one passive, children 0-1 are actives, child 2 is the
        /// passive, child 3 is empty and children 4-5 are locked.
        /// </summary>
        private IEnumerator FillSkillsTable()
        {
            Avatar avatar = user.CurrentAvatar;
            int tableSlots = skillsTable.transform.childCount;

            // Si no tenemos fichas, calcularlo
            if (tableSlots == 0)
            {
                for (int f = 0; f < avatar.MaxAbilitySlots; f++)
                {
                    GameObject item = Instantiate(skillItem);
                    item.transform.SetParent(skillsTable.transform, false);
                    item.SetActive(true);
                }
            }
            // if we already have fichas, check if we have the right number
            else if (tableSlots != avatar.MaxAbilitySlots)
            {
                // we need to add fichas
                if (tableSlots < avatar.MaxAbilitySlots)
                {
                    int missing = avatar.MaxAbilitySlots - tableSlots;
                    while (missing > 0)
                    {
                        GameObject item = Instantiate(skillItem);
                        item.transform.SetParent(skillsTable.transform, false);
                        item.SetActive(true);
                        missing--;
                    }
                }
                // Remove the ones we don't need
                else
                {
                    int remaining = tableSlots - avatar.MaxAbilitySlots;
                    while (remaining > 0)
                    {
                        // Destroy takes effect at the end of the frame, so the coroutine yields
                        // after each one. childCount is not updated within this loop.
                        Destroy(skillsTable.transform.GetChild(remaining--).GetComponent<Image>().gameObject);
                        yield return remaining;
                    }
                }
            }

            int last = 0;
            string label = string.Empty;

            // The label picks the asset bundle path; a type not listed keeps the empty label.
            switch (avatar.Type)
            {
                case AvatarType.Striker:
                    label = "avatar/striker/sprites";
                    break;
                case AvatarType.Fixer:
                    label = "avatar/fixer/sprites";
                    break;
                case AvatarType.Gunner:
                    label = "avatar/gunner/sprites";
                    break;
                case AvatarType.Guardian:
                    label = "avatar/guardian/icons";
                    break;
                case AvatarType.Tactic:
                    label = "avatar/tactic/icons";
                    break;
            }

            // Use abilities
            foreach (Avatar.Ability ability in avatar.Abilities.Where(x => x.IsActivated))
            {
                Image icon = skillsTable.transform.GetChild(last++).GetComponent<Image>();
                // Sprite names are "a" or "p" plus the ability Id, so active ability 7 loads "a7".
                icon.sprite = (Sprite)AssetBundlesManager.GetAsset<Sprite>(label, "a" + ability.Id);
                Image[] imgs = icon.GetComponentsInChildren<Image>(true);
                // The first child image of each slot is the lock overlay, and it is hidden for
                // filled slots.
                imgs[1].gameObject.SetActive(false);
            }

            // Passive abilities
            foreach (Avatar.Ability passive in avatar.PassiveAbilities.Where(x => x.IsActivated))
            {
                Image icon = skillsTable.transform.GetChild(last++).GetComponent<Image>();
                icon.sprite = (Sprite)AssetBundlesManager.GetAsset<Sprite>(label, "p" + passive.Id);
                Image[] imgs = icon.GetComponentsInChildren<Image>(true);
                imgs[1].gameObject.SetActive(false);
            }

            // Empty slots
            int lastEmptySlotIndex = avatar.AbilitySlots - 1;
            while (last <= lastEmptySlotIndex)
            {
                Image icon = skillsTable.transform.GetChild(last++).GetComponent<Image>();
                icon.sprite = Utils.AssetBundles.Panel03;
                icon.type = Image.Type.Simple;
                icon.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(false);
            }

            // slot not unlocked
            while (last < avatar.MaxAbilitySlots)
            {
                // The remaining slots up to MaxAbilitySlots are locked, so the overlay is enabled
                // with the sliced lock icon.
                Image bg = skillsTable.transform.GetChild(last).GetComponent<Image>();
                bg.sprite = Utils.AssetBundles.Panel03;
                Image[] imgs = skillsTable.transform.GetChild(last).GetComponentsInChildren<Image>(true);
                imgs[1].gameObject.SetActive(true);
                imgs[1].sprite = Utils.AssetBundles.LockIcon;
                imgs[1].type = Image.Type.Sliced;
                last++;
            }

            // Scroll to top
            if (skillsTableContainer != null)
            {
                // Waiting one frame lets the layout update before the ScrollRect scrolls to the
                // top.
                yield return 0;
                skillsTableContainer.GetComponent<ScrollRect>().ScrollToTop();
            }
        }

        /// <summary>
        /// The number of ConsumableItem children, inactive ones included, is matched to the
        /// avatar's consumables. Each child i is then initialized with consumable i.
        /// </summary>
        private IEnumerator FillItemsList()
        {
            Avatar avatar = user.CurrentAvatar;
            var avatarConsumables = avatar.Consumables;
            List<ConsumableItem> listConsumables = new List<ConsumableItem>(itemsList.GetComponentsInChildren<ConsumableItem>(true));

            // First time, calculate fichas
            if (listConsumables.Count == 0)
            {
                foreach (Avatar.Consumable consumable in avatarConsumables)
                {
                    GameObject item = Instantiate(consumableItem);
                    item.transform.SetParent(itemsList.transform, false);
                    item.SetActive(true);
                }
            }
            // if we already have fichas, check if we have the right number
            else if (avatarConsumables.Count != listConsumables.Count)
            {
                // we need to add fichas
                if (listConsumables.Count < avatarConsumables.Count)
                {
                    int missing = avatarConsumables.Count - listConsumables.Count;
                    while (missing > 0)
                    {
                        GameObject item = Instantiate(consumableItem);
                        item.transform.SetParent(itemsList.transform, false);
                        item.SetActive(true);
                        missing--;
                    }
                }

                // Remove the ones we don't need
                else
                {
                    // When the avatar has no consumables, every existing entry is destroyed, with
                    // one yield per entry.
                    if (avatarConsumables.Count == 0)
                    {
                        foreach (ConsumableItem item in listConsumables)
                        {
                            Destroy(item.gameObject);
                            yield return 0;
                        }
                    }
                    else
                    {
                        int remaining = listConsumables.Count - avatarConsumables.Count;
                        while (remaining > 0)
                        {
                            Destroy(listConsumables[remaining--].gameObject);
                            yield return remaining;
                        }
                    }
                }
            }

            // The list is read again so that clones created above are included before the
            // index-by-index pairing with avatar.Consumables.
            listConsumables = new List<ConsumableItem>(itemsList.GetComponentsInChildren<ConsumableItem>(true));

            // Iterate the list and update the info
            for (int i = 0; i < avatar.Consumables.Count; i++)
            {
                listConsumables[i].Initialize(avatar.Consumables[i]);
            }
        }

        /// <summary>
        /// Consumable Id 1 restores health to MaxHealth. Stats and the static bar are then
        /// refreshed for any consumable.
        /// </summary>
        private void UpdateUIAffectedByConsumable(Avatar.Consumable consumable)
        {
            // heal consumable
            if (consumable.Id == 1)
            {
                user.CurrentAvatar.Health = user.CurrentAvatar.MaxHealth;
            }

            UpdateStats();
            StaticBar.Instance.UpdateValues();
            StaticBar.Instance.UpdateHealth();
        }

        /// <summary>
        /// The colour depends on the avatar type: Striker, Fixer and Gunner get their own colours,
        /// while Guardian, Tactic and any other type show white. Each line is built as rich text
        /// with a coloured label.
        /// </summary>
        private void UpdateStats()
        {
            Avatar avatar = user.CurrentAvatar;

            string statsColor = "FFFFFF";

            switch (avatar.Type)
            {
                case AvatarType.Striker:
                    statsColor = "19B5FEff";
                    break;
                case AvatarType.Fixer:
                    statsColor = "87D37Cff";
                    break;
                case AvatarType.Gunner:
                    statsColor = "F07000";
                    break;
                case AvatarType.Guardian:
                    statsColor = "FFFFFF";
                    break;
                case AvatarType.Tactic:
                    statsColor = "FFFFFF";
                    break;
            }

            statsTitle.text = "<color=#" + statsColor + ">STATS</color>\n";

            string basicInfoFormat = "<color=#{0}>{1}:</color> {2}\n";
            string healthFormat = "<color=#{0}>{1}:</color> {2}/{3}\n";
            string xPFormat = "<color=#{0}>{1}:</color> {2}/{3}\n";
            string statFormat = "<color=#{0}>{1}:</color> {2}\n";
            string rangeSpeedCritEvasionFormat = "<color=#{0}>{1}:</color> {2} <color=#{3}>{4}</color>\n";
            // The last two placeholders get null, which string.Format writes as empty text, so the
            // trailing color tag is left empty.
            string rangeString = string.Format(rangeSpeedCritEvasionFormat, statsColor, MLManager.GetString("range"), Mathf.Floor(avatar.Range), null, null);
            string speedString = string.Format(rangeSpeedCritEvasionFormat, statsColor, MLManager.GetString("Speed"), avatar.Speed, null, null);
            string critChanceString = string.Format(rangeSpeedCritEvasionFormat, statsColor, MLManager.GetString("Critical Hit Chance"), avatar.CriticPossibility, null, null);
            // With thresholds [0, 100, 250], level 2 and Xp 180 give 80 achieved out of 150 (250 -
            // 100).
            float XPachieved = Mathf.Floor(avatar.Xp) - NIVELES[avatar.Level - 1];
            // At the last level there is no next threshold, so the span is fixed at 50.
            int XPtoMaxLevel = avatar.Level <= NIVELES.Length - 1 ? NIVELES[avatar.Level] - NIVELES[avatar.Level - 1] : 50;


            statsText.text = string.Format(basicInfoFormat, statsColor, MLManager.GetString("avatarlevelup"), avatar.Level) +
                             string.Format(xPFormat, statsColor, MLManager.GetString("xp"), XPachieved, XPtoMaxLevel) +
                             string.Format(healthFormat, statsColor, MLManager.GetString("Health"), Mathf.Floor(avatar.Health), Mathf.Floor(avatar.MaxHealth)) +
                             string.Format(statFormat, statsColor, MLManager.GetString("Shields"), Mathf.Floor(avatar.MaxShield)) +
                             string.Format(statFormat, statsColor, MLManager.GetString("Damage"), Mathf.Floor(avatar.Damage)) +
                             rangeString + speedString + critChanceString;
        }

        /// <summary>
        /// The change button is shown only with the skills tab. Its label is reset here because it
        /// is shared with the tab logic.
        /// </summary>
        private void ShowSkillsTable()
        {
            skillsTableContainer.SetActive(true);
            itemsListContainer.SetActive(false);

            StartCoroutine(FillSkillsTable());

            changeUseButton.gameObject.SetActive(true);
            changeUseButton.GetComponentInChildren<Text>().text = MLManager.GetString("change");
        }

        /// <summary>
        /// The change button is hidden on this tab. The first time this tab opens while the alert
        /// is visible, both the icon and the avatar's HasNewConsumable flag are cleared.
        /// </summary>
        private void ShowItemsList()
        {
            skillsTableContainer.SetActive(false);
            itemsListContainer.SetActive(true);

            StartCoroutine(FillItemsList());

            changeUseButton.gameObject.SetActive(false);

            if (newItemIcon.gameObject.activeInHierarchy)
            {
                newItemIcon.gameObject.SetActive(false);
                user.CurrentAvatar.HasNewConsumable = false;
            }
        }
        #endregion
    }
}
