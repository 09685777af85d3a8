/*
 * Runs a customization screen where the player swaps armor pieces, weapon and body color on the
 * current avatar. CustomInitialize places the avatars, subscribes to avatar changes and opens the
 * head category. Each category handler restarts AskForMyArmo, which fills a scrolling list of
 * CustomizeBtn items that are pooled in itemsCache, and records the mode in CustomizeType.
 * TouchChangeButton then reads CustomizeType to decide which field of user.CurrentAvatar and which
 * IAvatar method receive the chosen id. OnBack moves the avatars to fixed positions and sends the
 * edited avatar through Utils.Avatar.UpdateAvatar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;
using Bravavia.Serializable;
using System.Linq;

namespace Bravavia
{
    /// <summary>
    /// Screen subclass whose category buttons, list rebuilding and item selection all share
    /// CustomizeType and itemsCache, so they must stay in step with each other.
    /// </summary>
    public class CustomizeAvatar : Screen
    {
        [SerializeField]
        private GameObject screenCustomize;
        [SerializeField]
        private GameObject screenCustomizeButtons;

        /// <summary>
        /// The pair of toggle buttons shown only in the weapon category; one switches
        /// TouchChangeButton to "weapon" mode and the other to "weaponColor" mode.
        /// </summary>
        [SerializeField]
        private Button weaponColorButton;
        [SerializeField]
        private Button colorWeaponButton;

        /// <summary>
        /// Swapped onto weaponColorButton and colorWeaponButton to mark which of the two weapon
        /// modes is selected.
        /// </summary>
        [SerializeField]
        private Sprite activeSprite;
        [SerializeField]
        private Sprite nonActiveSprite;

        [SerializeField]
        private Text Title;

        [SerializeField]
        private Text weaponColorText;
        [SerializeField]
        private Text colorWeaponText;

        [SerializeField]
        private Text avatarNameText;

        [SerializeField]
        private Button headButton;
        [SerializeField]
        private Button weaponButton;
        [SerializeField]
        private Button legsButton;
        [SerializeField]
        private Button torsoButton;
        [SerializeField]
        private Button handsButton;
        [SerializeField]
        private Button bodyColorButton;

        [SerializeField]
        private Image AvatarCanvas;
        [SerializeField]
        private Image ItemCanvas;

        /// <summary>
        /// Selects the branch in TouchChangeButton. The category handlers and weapon toggles set it
        /// to "helmet", "weapon", "legs", "torso", "arms", "bodyColor" or "weaponColor", and these
        /// strings must match the case labels exactly.
        /// </summary>
        private string CustomizeType;

        [SerializeField]
        private GameObject content;
        [SerializeField]
        private GameObject ItemBtnContainer;
        [SerializeField]
        private GameObject ItemBtnPrefab;

        [SerializeField]
        private FixerAvatar fixerCustom;
        private Animator strikerCustomAnim;
        private Animator fixerCustomAnim;


        private UserManager user;

        /// <summary>
        /// Pool of every item button created so far, keyed in CreateItemBtn by item id, avatar type
        /// and category. Entries are hidden and reused, never removed, so the pool grows to cover
        /// every combination shown.
        /// </summary>
        private List<GameObject> itemsCache;



        private IEnumerator coroutine;



        /// <summary>
        /// Needs user to be set already, which Awake does. The point is 3.8 world units in front of
        /// the main camera, at x = width / 3.5 and half the height; on a 1920x1080 screen that is
        /// pixel (548.57, 540). All three avatars get the same position.
        /// </summary>
        protected override void CustomInitialize()
        {
            hideWeaponColorButtons();


            var position = Camera.main.ScreenToWorldPoint(new Vector3(UnityEngine.Screen.width / 3.5f, UnityEngine.Screen.height / 2, 3.8f));
            AvatarManager.Instance.SetPosition(0, position, true);
            AvatarManager.Instance.SetPosition(1, position, true);
            AvatarManager.Instance.SetPosition(2, position, true);

            // Paired with the removal in CustomFinalize. Each call here adds a subscription, so
            // without that removal a reopened screen would run the handler more than once per
            // change.
            user.CurrentAvatarChanged += OnCurrentAvatarChanged;

        // Opening the head category builds the first item list and highlights the head button
        // before refreshButtons sets the icons.
        HeadButton();
        refreshButtons();
    }

        /// <summary>
        /// Caches the UserManager singleton and creates the empty button pool, and also sets the
        /// inherited canDisplayAvatar flag.
        /// </summary>
        private void Awake()
        {
            canDisplayAvatar = true;
            user = UserManager.Instance;
            itemsCache = new List<GameObject>();
        }

        /// <summary>
        /// Loads the inactive icon set that matches the current avatar type into child Image index
        /// 2 of each category button. Guardian, Tactic and any other type leave the icons as they
        /// are. For Gunner, the head icon object is also switched on first.
        /// </summary>
        private void refreshButtons()
        {
            switch (user.CurrentAvatar.Type)
            {
                case AvatarType.Striker:

                    headButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerHeadInactive");
                    weaponButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerWeaponInactive");
                    legsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerLegInactive");
                    torsoButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerTorsoInactive");
                    handsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerArmInactive");
                    bodyColorButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerBodyInactive");






                        break;
                    case AvatarType.Fixer:


                    headButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerHeadInactive");
                    weaponButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerWeaponInactive");
                    legsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerLegsInactive");
                    torsoButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerTorsoInactive");
                    handsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerWingsInactive");
                    bodyColorButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerBodyInactive");






                        
                        break;
                    case AvatarType.Gunner:

                    headButton.GetComponentsInChildren<Image>(true)[2].gameObject.SetActive(true);
                    headButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerHeadInactive");
                    weaponButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerWeaponInactive");
                    legsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerWheelInactive");
                    torsoButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerTorsoInactive");
                    handsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerMortarInactive");
                    bodyColorButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerBodyInactive");

                        break;
                case AvatarType.Guardian:
                    break;
                case AvatarType.Tactic:
                    break;
                default:
                        break;
                }
        }








        /// <summary>
        /// Applies localized labels and shared panel sprites once. The panels use tiled mode, so
        /// the sprite repeats instead of stretching. Child Image index 1 of each category button
        /// gets the highlight sprite, and the category handlers later show or hide that index as
        /// the selection marker.
        /// </summary>
        void Start()
        {
            Title.text = MLManager.GetString("titleHead");
            weaponColorText.text = MLManager.GetString("titleWeapon");
            colorWeaponText.text = MLManager.GetString("titleColor");
            AvatarCanvas.sprite = Utils.AssetBundles.Panel01;
            AvatarCanvas.type = Image.Type.Tiled;
            ItemCanvas.sprite = Utils.AssetBundles.Panel01;
            ItemCanvas.type = Image.Type.Tiled;

            headButton.image.sprite = Utils.AssetBundles.Panel03;
            weaponButton.image.sprite = Utils.AssetBundles.Panel03;
            legsButton.image.sprite = Utils.AssetBundles.Panel03;
            torsoButton.image.sprite = Utils.AssetBundles.Panel03;
            handsButton.image.sprite = Utils.AssetBundles.Panel03;
            bodyColorButton.image.sprite = Utils.AssetBundles.Panel03;

            // GetComponentsInChildren is called with includeInactive true so that hidden
            // highlights are still counted. Without it, the index positions would shift whenever a
            // highlight is turned off.
            headButton.GetComponentsInChildren<Image>(true)[1].sprite = Utils.AssetBundles.Container01Highlight;
            weaponButton.GetComponentsInChildren<Image>(true)[1].sprite = Utils.AssetBundles.Container01Highlight;
            handsButton.GetComponentsInChildren<Image>(true)[1].sprite = Utils.AssetBundles.Container01Highlight;
            torsoButton.GetComponentsInChildren<Image>(true)[1].sprite = Utils.AssetBundles.Container01Highlight;
            legsButton.GetComponentsInChildren<Image>(true)[1].sprite = Utils.AssetBundles.Container01Highlight;
            bodyColorButton.GetComponentsInChildren<Image>(true)[1].sprite = Utils.AssetBundles.Container01Highlight;
        }

        protected override void CustomFinalize()
        {


            user.CurrentAvatarChanged -= OnCurrentAvatarChanged;
        }

        /// <summary>
        /// Puts the three avatars back at fixed world positions: avatars 0 and 2 share one, and
        /// avatar 1 is offset to x 0.15. It then saves the edits, so leaving through OnBack is the
        /// step that persists changes.
        /// </summary>
        public override void OnBack()
        {
            AvatarManager.Instance.Avatars[0].transform.position = new Vector3(0.06f, -0.42f, -5.72f);
            AvatarManager.Instance.Avatars[1].transform.position = new Vector3(0.15f, -0.42f, -5.72f);
            AvatarManager.Instance.Avatars[2].transform.position = new Vector3(0.06f, -0.42f, -5.72f);
            SendChangesToServer();
            
        }

        /// <summary>
        /// When the selected avatar changes, the head category is reopened so the list is rebuilt
        /// for the new avatar, and the name label is updated.
        /// </summary>
        void OnCurrentAvatarChanged(object sender, System.EventArgs e)
        {
            Avatar avatar = user.CurrentAvatar;

            HeadButton();
            avatarNameText.text = avatar.Name;
        }

        /// <summary>
        /// A cached button is reused only if itemId, tiav_id and itemType all match. For example,
        /// item 3 shown in category 1 and item 3 shown in category 4 become two separate buttons.
        /// New buttons are parented with worldPositionStays false, so they keep the prefab's local
        /// layout inside the container.
        /// </summary>
        private void CreateItemBtn(int itemId, int tiav_id, int itemType)
        {
            GameObject o = itemsCache.Where(x => x.GetComponent<CustomizeBtn>().itemId == itemId && x.GetComponent<CustomizeBtn>().tiav_id == tiav_id && x.GetComponent<CustomizeBtn>().itemType == itemType).FirstOrDefault();
            if (o == null)
            {
                o = Instantiate(ItemBtnPrefab);
                o.GetComponent<CustomizeBtn>().Initialize(itemId, tiav_id, itemType);
                o.transform.SetParent(ItemBtnContainer.transform, false);
                o.SetActive(true);
                itemsCache.Add(o);
                
            }
            else
            {
                o.SetActive(true);
            }
        }

      

        /// <summary>
        /// Rebuilds the item list for one category code: 5 lists JsonAssets.BodyColors, 6 lists the
        /// avatar's weapons, and any other code lists the armor pieces whose PieceId equals it. The
        /// category handlers pass 1 for head, 2 for torso, 3 for arms and 4 for legs. The avatar
        /// type is passed as tiav_id, so each avatar type gets its own pooled buttons.
        /// </summary>
        private IEnumerator AskForMyArmo(int arpi_id)
        {
            ItemBtnContainer.GetComponentInParent<ScrollRect>().ScrollToTop();

            try
            {
                // Without includeInactive, this finds only the buttons that are currently visible,
                // and hiding them empties the list before it is refilled. Any exception is logged
                // and does not stop the rebuild.
                CustomizeBtn[] a = ItemBtnContainer.GetComponentsInChildren<CustomizeBtn>();
                foreach (CustomizeBtn obj in a)
                {
                    obj.gameObject.SetActive(false);
                }
                
            }
            catch (System.Exception e)
            {
                Debug.Log(e.StackTrace);
            }
            Avatar avatar = user.CurrentAvatar;
            if (arpi_id == 5)
            {
                foreach (BodyColor body in JsonAssets.BodyColors)
                {
                    CreateItemBtn(body.id, (int)avatar.Type, arpi_id);
                    // After each button is created, the coroutine yields for one frame, so long
                    // lists appear gradually. This is also why callers stop the previous run
                    // before starting a new one, otherwise two lists would fill into the same
                    // container.
                    yield return null;

                }
            }
            else if(arpi_id == 6)
            {
                foreach (Avatar.Weapon weapon in avatar.Weapons)
                {
                    CreateItemBtn(weapon.Id, (int)avatar.Type, arpi_id);
                    yield return null;
                }
            }
            else
            {

                // Armor categories always get an id-0 button first, created before the first
                // yield. TouchChangeButton applies id 0 but skips the part animation for it.
                CreateItemBtn(0, (int)avatar.Type, arpi_id);

                foreach (Avatar.ArmorPiece armorPiece in avatar.ArmorPieces)
                {
                    if (armorPiece.PieceId == arpi_id)
                    {
                        CreateItemBtn(armorPiece.ArmorId, (int)avatar.Type, arpi_id);
                        yield return null;
                    }
                }
            }


        }
        /// <summary>
        /// Hides the highlight on all six category buttons and resets their icons to the inactive
        /// sprites of the current avatar type, with preserveAspect on. The calling handler then
        /// re-enables the highlight of the chosen button. For Guardian, Tactic and other types,
        /// only the highlights are hidden.
        /// </summary>
        private void desActivateAllCustomizeButton()
        {
            
                headButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(false);
                weaponButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(false);
                legsButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(false);
                torsoButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(false);
                handsButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(false);
                bodyColorButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(false);

            switch (user.CurrentAvatar.Type)
            {
                case AvatarType.Striker:

                    headButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerHeadInactive");
                    headButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    weaponButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerWeaponInactive");
                    weaponButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    legsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerLegInactive");
                    legsButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    torsoButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerTorsoInactive");
                    torsoButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    handsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerArmInactive");
                    handsButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    bodyColorButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconStrikerBodyInactive");
                    bodyColorButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;


                    break;
                case AvatarType.Fixer:


                    
                    headButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerHeadInactive");
                    headButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    weaponButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerWeaponInactive");
                    weaponButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    legsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerLegsInactive");
                    legsButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    torsoButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerTorsoInactive");
                    torsoButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    handsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerWingsInactive");
                    handsButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    bodyColorButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconFixerBodyInactive");
                    bodyColorButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;

                    break;
                    case AvatarType.Gunner:
                    
                    headButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerHeadInactive");
                    headButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    weaponButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerWeaponInactive");
                    weaponButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    legsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerWheelInactive");
                    legsButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    torsoButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerTorsoInactive");
                    torsoButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    handsButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerMortarInactive");
                    handsButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;
                    bodyColorButton.GetComponentsInChildren<Image>(true)[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconGunnerBodyInactive");
                    bodyColorButton.GetComponentsInChildren<Image>(true)[2].preserveAspect = true;

                    break;
                case AvatarType.Guardian:
                    break;
                case AvatarType.Tactic:
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Calls DeselectBtn on every visible item button in the list. Hidden pooled buttons are
        /// skipped because includeInactive is false.
        /// </summary>
        public void desActivateAllArmorWeaponBtn()
        {

            CustomizeBtn[] a = ItemBtnContainer.GetComponentsInChildren<CustomizeBtn>();
            foreach (CustomizeBtn obj in a)
            {
                obj.DeselectBtn();
            }

        }



        #region Customize Buttons

        /// <summary>
        /// Category handlers follow a fixed order. StopAllCoroutines halts any list that is still
        /// filling. StartCoroutine runs AskForMyArmo right away up to its first yield, so the old
        /// buttons are hidden in the same call. The layout and highlights are reset, and the chosen
        /// highlight is switched on only after the reset. Finally, CustomizeType and the title are
        /// set for TouchChangeButton.
        /// </summary>
        public void HeadButton()
        {
            StopAllCoroutines();
            StartCoroutine(AskForMyArmo(1));
            NormalizeContent();
            desActivateAllCustomizeButton();
            headButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(true);
            CustomizeType = "helmet";
            Title.text = MLManager.GetString("titleHead");
            hideWeaponColorButtons();
        }

        public void WeaponButton()
        {
            StopAllCoroutines();
            // Only the weapon category shows the weapon/color toggle pair, and it always opens
            // with the weapon side marked active.
            StartCoroutine(AskForMyArmo(6));
            NormalizeContent();
            desActivateAllCustomizeButton();
            weaponButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(true);
            CustomizeType = "weapon";
            Title.text = MLManager.GetString("titleWeapon");
            showWeponColorButtons();

            weaponColorButton.image.sprite = activeSprite;
            colorWeaponButton.image.sprite = nonActiveSprite;
        }

        public void LegsButton()
        {
            StopAllCoroutines();
            StartCoroutine(AskForMyArmo(4));
            NormalizeContent();
            desActivateAllCustomizeButton();
            legsButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(true);
            CustomizeType = "legs";
            Title.text = MLManager.GetString("titleLegs");
            hideWeaponColorButtons();
        }

        public void TorsoButton()
        {
            StopAllCoroutines();
            StartCoroutine(AskForMyArmo(2));
            NormalizeContent();
            desActivateAllCustomizeButton();
            torsoButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(true);
            CustomizeType = "torso";
            Title.text = MLManager.GetString("titleTorso");
            hideWeaponColorButtons();
        }

        public void ArmsButton()
        {
            StopAllCoroutines();
            StartCoroutine(AskForMyArmo(3));
            NormalizeContent();
            desActivateAllCustomizeButton();
            handsButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(true);
            CustomizeType = "arms";
            Title.text = MLManager.GetString("titleArms");
            hideWeaponColorButtons();
        }

        public void BodyColorButton()
        {
            StopAllCoroutines();
            StartCoroutine(AskForMyArmo(5));
            NormalizeContent();
            desActivateAllCustomizeButton();
            bodyColorButton.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(true);
            CustomizeType = "bodyColor";
            Title.text = MLManager.GetString("titleColor");
            hideWeaponColorButtons();
        }
        #endregion

        /// <summary>
        /// Keeps the horizontal offsets and places the list content's bottom edge 300 units below
        /// its lower anchor and its top edge on its upper anchor, so each category starts from the
        /// same content rectangle.
        /// </summary>
        void NormalizeContent()
        {
            content.GetComponent<RectTransform>().offsetMin = new Vector2(content.GetComponent<RectTransform>().offsetMin.x, -300);
            content.GetComponent<RectTransform>().offsetMax = new Vector2(content.GetComponent<RectTransform>().offsetMax.x, 0);
        }

        /// <summary>
        /// Applies a chosen item id to both the saved avatar data and the displayed model, based on
        /// the current CustomizeType. The name pairs are: helmet to HeadArmorId and ChangeHead,
        /// torso to TorsoArmorId and ChangeBody, arms to ArmArmorId and ChangeArms, legs to
        /// FeetArmorId and ChangeLegs. For "weaponColor" and any unmatched value, only the sound
        /// and log run.
        /// </summary>
        public void TouchChangeButton(int id)
        {
            SoundGUIManager.Instance.avatarSelectOrCustomizeSound();
            Debug.Log("Customize: " + CustomizeType + ", Id: " + id);
            IAvatar o = AvatarManager.Instance.IAvatar;
            switch (CustomizeType)
            {
                case "helmet":
                {
                    this.user.CurrentAvatar.HeadArmorId = id;
                    o.ChangeHead(id);
                    // Id 0 changes the part without playing its animation; the weapon case below
                    // plays its animation for every id.
                    if (id != 0)
                    {
                        o.PlayAnimation("Head");
                    }
                    
                    break;
                }
                case "bodyColor":
                {
                    // Body color is the only part change that never plays an animation.
                    this.user.CurrentAvatar.BodyColorId = id;
                    o.ChangeBodyColor (id);
                    break;
                }

                case "torso":
                {
                    this.user.CurrentAvatar.TorsoArmorId = id;
                    o.ChangeBody(id);
                    if (id != 0)
                    {
                        o.PlayAnimation("Chest");
                    }
                    break;
                }
                case "arms":
                {
                    this.user.CurrentAvatar.ArmArmorId = id;
                    o.ChangeArms(id);
                    if (id != 0)
                    {
                        o.PlayAnimation("Arms");
                    }
                    break;
                }
                case "legs":
                {
                    this.user.CurrentAvatar.FeetArmorId = id;
                    o.ChangeLegs(id);
                    if (id != 0)
                    {
                        o.PlayAnimation("Legs");
                    }
                    break;
                }
                case "weapon":
                {
                    this.user.CurrentAvatar.WeaponId = id;
                    o.ChangeWeapon(id);
                    o.PlayAnimation("Weapon");
                    break;
                }
                case "weaponColor":
                {

                    break;
                }

                default:
                {
                    break;
                }
            }
        }
        #region WeaponColor Buttons
        /// <summary>
        /// Goes back to weapon mode without restarting the list coroutine, so the weapon buttons
        /// already listed stay in place.
        /// </summary>
        public void WeponColorButton()
        {
            NormalizeContent();
            CustomizeType = "weapon";
            weaponColorButton.image.sprite = activeSprite;
            colorWeaponButton.image.sprite = nonActiveSprite;
        }

        /// <summary>
        /// Changes only the mode and the toggle sprites. The list is not rebuilt, so the same
        /// weapon buttons now send their ids to the "weaponColor" branch of TouchChangeButton.
        /// </summary>
        public void ColorWeaponButton()
        {

            CustomizeType = "weaponColor";
            weaponColorButton.image.sprite = nonActiveSprite;
            colorWeaponButton.image.sprite = activeSprite;
        }

        #endregion

        /// <summary>
        /// The category handlers other than weapon call this, so the toggle pair is visible only
        /// while the weapon category is open.
        /// </summary>
        private void hideWeaponColorButtons()
        {
            weaponColorButton.gameObject.SetActive(false);
            colorWeaponButton.gameObject.SetActive(false);
        }

        private void showWeponColorButtons()
        {
            weaponColorButton.gameObject.SetActive(true);
            colorWeaponButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Passes the whole current avatar, including every change TouchChangeButton wrote to it,
        /// to Utils.Avatar.UpdateAvatar. In this class only OnBack calls it.
        /// </summary>
        private void SendChangesToServer()
        {
     
                Utils.Avatar.UpdateAvatar(user.CurrentAvatar, null, false);
     
        }

    }
}
