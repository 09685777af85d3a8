/*
 * Builds modal UI pop-ups from prefabs and lets callers fill them in through a chained builder.
 * The Builder constructor loads a prefab chosen by PopUpType, instantiates it and adds a PopUp
 * component. That component's Awake finds the title, message, icon, list container, buttons and
 * input fields by child name or component type. The constructor then parents the instance under an
 * overlay canvas. Every Set call afterwards works through those cached references, so the
 * constructor must finish first. Build returns a GameObject that is already live in the scene. A
 * button or the dimmed backdrop destroys it when set up to.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Bravavia
{

    // Pop Up class
    public class PopUp : MonoBehaviour
    {
        // Container to place all the components of the PopUp
        [SerializeField]
        private Image container;

        // Title of the PopUp
        [SerializeField]
        private Text title;

        // Message of the PopUp
        [SerializeField]
        private Text message;

        // Icon of the PopUp
        private Image iconD;

        // Horizontal list container group
        [SerializeField]
        private Transform listContainer;

        // List of buttons for the PopUp
        private List<Button> buttons;

        /// <summary>
        /// Input fields found under the pop-up in Awake, in hierarchy order; GetInputField indexes
        /// into this list.
        /// </summary>
        private List<InputField> inputFields;

        /// <summary>
        /// Read when the backdrop is clicked, not when its listener is added, so SetDismissible can
        /// still change it after Awake; false keeps the pop-up open on backdrop clicks.
        /// </summary>
        private bool isDismissible = false;

        /// <summary>
        /// Returns the button at its position in Awake's depth-first child search, or null when the
        /// index is at or past the count; a two-button prefab gives null for index 2. The generated
        /// backdrop button is not in this list.
        /// </summary>
        public Button GetButton(int index)
        {
            if (buttons.Count > index)
            {
                return buttons[index];
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetButton, over the input fields.
        /// </summary>
        public InputField GetInputField(int index)
        {
            if (inputFields.Count > index)
            {
                return inputFields[index];
            }

            return null;
        }

        /// <summary>
        /// Runs as soon as the Builder adds this component, before the pop-up is parented to the
        /// overlay canvas, so every reference the Set methods rely on is filled here.
        /// </summary>
        void Awake()
        {            
            // Setting correct camera reference
            Camera camera = Camera.main != null && Camera.main.gameObject.activeInHierarchy ? Camera.main : Camera.current;

            this.gameObject.transform.position = camera.ScreenToViewportPoint(new Vector3(UnityEngine.Screen.width/2, UnityEngine.Screen.width/2, 0));
            // Replaces the position set just above; the zero local position survives the later
            // SetParent call with worldPositionStays false, so the pop-up sits on its canvas's
            // pivot.
            this.gameObject.transform.localPosition = new Vector3(0, 0, 0);

            // Assigning the PopUp components
            Transform t = transform.Find("Container");
            
            if (t != null)
            {
                container = t.GetComponent<Image>();
            }

            Text text = t.GetComponentsInChildren<Text>().Where(x => x.name.Equals("Title")).FirstOrDefault();
            if (text != null)
            {
                title = text.GetComponent<Text>();
            }

            text = t.GetComponentsInChildren<Text>().Where(x => x.name.Equals("Message")).FirstOrDefault();
            if (text != null)
            {
                message = text.GetComponent<Text>();
            }

            Image image = t.GetComponentsInChildren<Image>().Where(x => x.name.Equals("Icon")).FirstOrDefault();
            if (image != null)
            {
                iconD = image;
            }

            // The first horizontal layout group under the pop-up becomes the target of SetItems
            // and FocusInTheItem; without one, listContainer stays unset and both methods do
            // nothing.
            if (this.gameObject.GetComponentInChildren<HorizontalLayoutGroup>() != null)
            {
                listContainer = this.gameObject.GetComponentInChildren<HorizontalLayoutGroup>().transform;
            }
            
            // Collected before the backdrop is created, so the backdrop's own Button stays out of
            // the indexed list and index 0 is the prefab's first button.
            Button[] buttonsList = this.transform.GetComponentsInChildren<Button>();
            buttons = new List<Button>();
            buttons.AddRange(buttonsList);

            var inputFieldList = this.transform.GetComponentsInChildren<InputField>();
            inputFields = new List<InputField>();
            inputFields.AddRange(inputFieldList);
            
            GameObject background = new GameObject("Background");
            background.transform.SetParent(this.transform, false);
            // The first sibling draws first, so the backdrop sits behind every prefab element and
            // only catches clicks outside them.
            background.transform.SetAsFirstSibling();
            background.AddComponent<RectTransform>();
            background.AddComponent<Image>();

            var butn = background.AddComponent<Button>();
            // Black at alpha 130 of 255, about half opacity, sized to the whole screen in pixels.
            butn.image.color = new Color32(0,0,0, 130);
            butn.image.rectTransform.sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
            butn.onClick.AddListener(() =>
            {
                if (isDismissible)
                {
                    Destroy(this.gameObject);
                }
            });
        }

        IEnumerator FocusLater(int number)
        {
            yield return new WaitForSeconds(0.25f);

            Debug.Log("set the Numbert: "+ number / 30F);

            this.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition = number/ 30F;
        }

        void Wait(int number)
        {
            StartCoroutine(FocusLater(number));
        }

        /// <summary>
        /// Builder class for instanciating and setting up a PopUp.
        /// Here all stylized elemnts that will compose the PopUp 
        /// are setup.
        /// </summary>
        public class Builder
        {
            // The PopUp instance to modify
            private GameObject popUpInstance;

            // Constructor
            public Builder(PopUpType type = PopUpType.OneButton, string name = "PopUp")
            {

                GameObject popUpGameObject = null;

                var splashPopups = "general/popups";

                // Every type except ListContainer loads from the splash pop-up path; ListContainer
                // loads from the menu path.
                switch (type)
                {
                    case PopUpType.NoButton:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>(splashPopups, "PopUp");
                        break;
                    case PopUpType.OneButton:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>(splashPopups, "PopUp1Button");
                        break;
                    case PopUpType.TwoButtons:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>(splashPopups, "PopUp2Button");
                        break;
                    case PopUpType.ThreeButtons:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>(splashPopups, "PopUp3Button");
                        break;
                    case PopUpType.FourButtons:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>(splashPopups, "PopUp4Button");
                        break;
                    case PopUpType.ListContainer:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>("menu/popups", "PopUpList");
                        break;
                    case PopUpType.Details:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>(splashPopups, "PopUpDetails");
                        break;
                    case PopUpType.SmithMessage:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>(splashPopups, "PopUpSmith");
                        break;
                    case PopUpType.OneInputFieldTwoButtons:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>(splashPopups, "PopUp1InputField2Buttons");
                        break;
                    case PopUpType.TwoButtonsTitle:
                        popUpGameObject = AssetBundlesManager.GetAsset<GameObject>(splashPopups, "PopUp2ButtonTitle");
                        break;
                    default:
                        break;
                }

                popUpInstance = GameObject.Instantiate(popUpGameObject);
                if (!name.ToLowerInvariant().Contains(name.ToLowerInvariant())) {
                    name = "PopUp" + name;
                }

                popUpInstance.name = name;

                // Adding the component to the active instance runs PopUp.Awake at once, caching
                // the prefab's parts and building the backdrop.
                popUpInstance.AddComponent<PopUp>();

                GameObject canvasOverlay = null;
                // FindGameObjectWithTag throws when the tag is not defined in the project, so that
                // case is caught and handled like no object found.
                try
                {
                    canvasOverlay = GameObject.FindGameObjectWithTag("CanvasOverlay");
                }
                catch (Exception)
                {
                    Debug.Log("Tag CanvasOverlay not declared.");
                }

                // With no tagged canvas, a screen-space overlay canvas is created with sorting
                // order 10 so it draws over canvases with lower orders. It is tagged so that later
                // pop-ups reuse it.
                if (canvasOverlay == null)
                {
                    canvasOverlay = new GameObject("CanvasOverlayPopUp");
                    canvasOverlay.AddComponent<RectTransform>();
                    canvasOverlay.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                    canvasOverlay.GetComponent<Canvas>().sortingOrder = 10;
                    canvasOverlay.AddComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                    canvasOverlay.AddComponent<GraphicRaycaster>();
                    canvasOverlay.tag = "CanvasOverlay";
                }

                popUpInstance.transform.SetParent(canvasOverlay.transform, false);
            }

            /// <summary>
            /// Exposes the PopUp component rather than the GameObject, so callers can reach
            /// GetButton and GetInputField.
            /// </summary>
            public PopUp PopUpInstance {
                get {
                    return popUpInstance.GetComponent<PopUp>();
                }
            }

            /// <summary>
            /// Null or empty names are ignored, keeping the name set by the constructor.
            /// </summary>
            [Obsolete("SetName is deprecated, please use the constructor instead.")]
            public Builder SetName(string name)
            {
                if (name != null && !name.Equals(""))
                {
                    popUpInstance.name = name;
                }

                return this;
            }

            // Changes the title of the PopUp
            public Builder SetTitle(string title)
            {
                // A null or empty title, or a prefab without a Title child, leaves the prefab's
                // own text in place.
                PopUp popUpInstanceComponent = popUpInstance.GetComponent<PopUp>();
                if (popUpInstanceComponent.title != null && title != null && !title.Equals(""))
                {
                    popUpInstanceComponent.title.text = title;
                }

                return this;
            }

            // Changes the message of the PopUp
            public Builder SetMessage(string message)
            {
                // Same rule as SetTitle, for the Message child.
                PopUp popUpInstanceComponent = popUpInstance.GetComponent<PopUp>();
                if (popUpInstanceComponent.message != null && message != null && !message.Equals(""))
                {
                    popUpInstanceComponent.message.text = message;
                }

                return this;
            }

            // Modifies a List of Buttons with its labels, actions and if 
            // the PopUp has to dissapear when the button is pressed
            public Builder SetButton(string label, UnityAction action = null, int index = 0, bool dimissOnClick = true)
            {
                 // Labels are upper-cased. Listeners are appended in call order: the caller's
                 // action is added before the destroy listener, so it runs while the pop-up still
                 // exists. Calling again for the same index adds more listeners and does not
                 // replace the old ones. Nothing happens when the prefab has no buttons.
                 PopUp popUpInstanceComponent = popUpInstance.GetComponent<PopUp>();
                if (popUpInstanceComponent.buttons.Count > 0)
                {
                    popUpInstanceComponent.buttons[index].GetComponentInChildren<Text>().text = label.ToUpper();
                    popUpInstanceComponent.buttons[index].ApplyAnimation1();
                    if (action != null)
                    {
                        popUpInstanceComponent.buttons[index].onClick.AddListener(action);
                    }

                    if (dimissOnClick)
                    {
                        popUpInstanceComponent.buttons[index].onClick.AddListener(() => { Destroy(popUpInstanceComponent.gameObject); });
                    }
                }

                return this;
            }

            // Modifies a List of Buttons with its labels, actions and if 
            // the PopUp has to dissapear when the button is pressed
            public Builder SetButtons(string[] labels, UnityAction[] actions)
            {
                // Each label pairs with the action at the same position and with the button at
                // that index, all dismissing on click; labels Yes and No fill buttons 0 and 1.
                // Mismatched lengths throw before any button changes.
                if (labels.Length != actions.Length)
                {
                    throw new System.ArgumentException("Both parameters labels and actions must have the same length.");
                }

                for (int i = 0; i < labels.Length; i++)
                {
                    SetButton(labels[i], actions[i], i);
                }

                return this;
            }

            public Builder SetDismissible(bool dismissible = true)
            {
                PopUp popUpInstanceComponent = popUpInstance.GetComponent<PopUp>();
                // Only sets the flag; the backdrop listener made in Awake reads it at click time.
                popUpInstanceComponent.isDismissible = dismissible;

                return this;
            }

            // Build the final instance of the PopUp for the outside world to see
            public GameObject Build()
            {
                // Nothing is created here: the constructor already placed the instance in the
                // scene, so it shows whether or not Build is called.
                return popUpInstance;
            }

            // Build the final instance of the PopUp for the outside world to see
            public GameObject BuildGenericOneButtonPopUp(string message)
            {
                // Fills the message and makes button 0 show the localized accept label and close
                // the pop-up when pressed.
                this.SetMessage(message);
                this.SetButton(MLManager.GetString("accept"));

                return this.Build();
            }

            /// <summary>
            /// Adds one tile under the list container for each array entry, reading its day, amount
            /// and type integers. Tiles are styled against currentDay. With currentDay 3, days 1
            /// and 2 are tinted to quarter brightness, day 3 gets the highlight frame, and day 4
            /// and later show the padlock. Title shows the amount and Message the localized day
            /// word plus the number. The tile prefab needs ConIcon, padlock, Message, Title and
            /// icon children.
            /// </summary>
            public Builder SetItems(ISFSArray itemsSprites, int currentDay)
            {
                PopUp popUpInstanceComponent = popUpInstance.GetComponent<PopUp>();
                if (popUpInstanceComponent.listContainer != null)
                {
                    GameObject itemPrefab = AssetBundlesManager.GetAsset<GameObject>("general/popups", "ItemContainer");
                    foreach (ISFSObject item in itemsSprites)
                    {
                        GameObject itemPrefabInstance = GameObject.Instantiate(itemPrefab);
                        

                        int day = item.GetInt("day");
                        int amount = item.GetInt("amount");

                        if (day == currentDay)
                        {
                            itemPrefabInstance.transform.Find("ConIcon").GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Container01Highlight");
                        }

                        if (day > currentDay)
                        {
                            itemPrefabInstance.transform.Find("padlock").gameObject.SetActive(true);
                        }

                        String title = MLManager.GetString("day") + " " + day;
                        itemPrefabInstance.transform.Find("Message").GetComponent<Text>().text = title;

                        itemPrefabInstance.transform.Find("Title").GetComponent<Text>().text = "" + amount;

                        Sprite iconImage;

                        // Types 1, 2 and 3 pick the virtcoins, software and armor illustrations;
                        // any other value also gets armor.
                        switch (item.GetInt("type"))
                        {
                            case 1:
                                iconImage = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "VirtcoinsShopIllustration");
                                break;
                            case 2:
                                iconImage = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "SoftwareShopIllustration");
                                break;
                            case 3:
                                iconImage = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ArmorShopIllustration");
                                break;
                            default:
                                iconImage = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ArmorShopIllustration");
                                break;
                        }

                        Image iconUi = itemPrefabInstance.transform.Find("icon").GetComponent<Image>();
                        iconUi.sprite = iconImage;

                        if (currentDay > day)
                        {
                            iconUi.color = new Color(0.25f, 0.25f, 0.25f, 1f);
                            itemPrefabInstance.transform.Find("ConIcon").GetComponent<Image>().color = new Color(0.25f, 0.25f, 0.25f, 1f);
                        }

                        // Parented with worldPositionStays false to keep the prefab's local scale;
                        // the layout group positions items.
                        itemPrefabInstance.transform.SetParent(popUpInstanceComponent.listContainer, false);
                    }
                }

                return this;
            }

            // The icon kinds SetIcon switches on.
            public enum IconType
            {
                /// <summary>
                /// VirtCoin and VC share value 1, so either name selects the same icon.
                /// </summary>
                VirtCoin = 1,
                VC = 1,
                Boost = 2,
                Armor = 3
            }

            /// <summary>
            /// Casts the enum to its number and defers to the integer overload.
            /// </summary>
            public Builder SetIcon(IconType type, int consumible = 0)
            {
                return SetIcon((int)type, consumible);
            }

            /// <summary>
            /// Type 2 builds the sprite name from consumible: consumible 5 loads consumable5 from
            /// the general sprite path. Unlike SetItems, type 2 here is not the software
            /// illustration. Any type other than 1, 2 or 3 falls back to armor. Needs the Icon
            /// child found in Awake.
            /// </summary>
            public Builder SetIcon(int type, int consumible = 0)
            {
                PopUp popUpInstanceComponent = popUpInstance.GetComponent<PopUp>();
                if (popUpInstanceComponent != null)
                {
                    Sprite iconImage;
                    switch (type)
                    {
                        case 1:
                            iconImage = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "VirtcoinsShopIllustration");
                            break;
                        case 2:
                            iconImage = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "consumable" + consumible);
                            break;
                        case 3:
                            iconImage = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ArmorShopIllustration");
                            break;
                        default:
                            iconImage = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ArmorShopIllustration");
                            break;
                    }

                    popUpInstanceComponent.iconD.sprite = iconImage;
                }

                return this;
            }

            /// <summary>
            /// Maps an item number to a horizontal scroll position from 0 to 1. Numbers below 4
            /// keep the list at its start, 27 and up jump to the end, and those between use (number
            /// - 2.5) / 30. For example, 10 gives 7.5 / 30 = 0.25 and 26 gives about 0.78. The
            /// first ScrollRect under the pop-up is moved.
            /// </summary>
            public Builder FocusInTheItem(int number)
            {
                PopUp popUpInstanceComponent = popUpInstance.GetComponent<PopUp>();
                if (popUpInstanceComponent.listContainer != null)
                {
                    float numberF = 0;
                    if (number < 4)
                    {
                        numberF = 0;
                    }
                    else if (number > 3 && number < 27)
                    {
                        numberF = (number - 2.5f) / 30f;
                    }
                    else {
                        numberF = 1f;
                    }

                    popUpInstanceComponent.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition = numberF ;
                }

                return this;
            }

            /// <summary>
            /// Sets the minimum height that layout gives the Message text; a message without a
            /// LayoutElement is left unchanged.
            /// </summary>
            public Builder SetTheHeightOfMessage(int height)
            {
                PopUp popUpInstanceComponent = popUpInstance.GetComponent<PopUp>();
                if (popUpInstanceComponent.message.GetComponent<LayoutElement>() != null)
                {
                    popUpInstanceComponent.message.GetComponent<LayoutElement>().minHeight = height;
                }
                return this;
            }
        }
    }
}
