/*
 * Edits one server's settings, using an SFSObject passed in Args under "serverData" and read
 * through keys such as "sn", "si", "svcph", "scp", "sovc", "socp", "sp" and "sid".
 * CustomInitialize fills the name field, the image and both sliders from that object, then hooks
 * change listeners that set dataChanged. SaveChanges sends an "update_server" extension request to
 * the "Menu" room only when something changed, and starts an image upload whenever
 * newServerImagePath is set. Destroy asks for confirmation before sending "destroy_server".
 * OnExtensionResponse turns either reply into a one-button popup, and OnBack warns before leaving
 * while changes remain unsaved.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;

namespace Bravavia
{
    public class MyServerEdit : Screen
    {
        /// <summary>
        /// Placeholders are total, percentage and label; for example a total of 200 and a slider at
        /// 50 give "200 - (25% label)".
        /// </summary>
        private string vccpStringFormat = "{0} - ({1}% {2})";

        [SerializeField]
        private Text screenTitle;

        [Header("Panel 1")]
        [SerializeField]
        private Image panel1;
        [SerializeField]
        private Image nameContainer;
        [SerializeField]
        private InputField nameInputField;
        [SerializeField]
        private Button serverImageButton;
        [SerializeField]
        private Image serverImage;

        [SerializeField]
        private Image vcContainer;
        [SerializeField]
        private Slider vcSlider;
        [SerializeField]
        private Image vcIcon;
        [SerializeField]
        private Text vcTitle;
        [SerializeField]
        private Text vcMessage;

        [SerializeField]
        private Image cpContainer;
        [SerializeField]
        private Slider cpSlider;
        [SerializeField]
        private Image cpIcon;
        [SerializeField]
        private Text cpTitle;
        [SerializeField]
        private Text cpMessage;

        [Header("Panel 2")]
        [SerializeField]
        private Image panel2;
        [SerializeField]
        private Text selectArenaTitle;

        [Header("Panel 3")]
        [SerializeField]
        private Image panel3;
        [SerializeField]
        private Text viewLocationTitle;
        [SerializeField]
        private Button viewLocationButton;

        [Header("Extras")]
        [SerializeField]
        private Button destroyButton;
        [SerializeField]
        private Button saveChangesButton;

        /// <summary>
        /// Set once in CustomInitialize from Args and read by every handler afterwards, so the
        /// handlers assume CustomInitialize has already run.
        /// </summary>
        private SFSObject serverData;
        /// <summary>
        /// When this holds a non-empty path, SaveChanges uploads that file regardless of
        /// dataChanged.
        /// </summary>
        private string newServerImagePath;
        /// <summary>
        /// Set by any name or slider edit and cleared only by a successful "update_server" reply;
        /// it gates both the update request in SaveChanges and the leave warning in OnBack.
        /// </summary>
        private bool dataChanged;
        /// <summary>
        /// Becomes true after a successful update reply or a finished image upload, and is reset in
        /// CustomInitialize.
        /// </summary>
        private bool dataUpdated;

        /* ************** Screen's life cycle ************** */
        protected override void CustomInitialize()
        {
            // Let's get the serverData..
            if (this.Args != null)
            {
                serverData = (SFSObject)Args["serverData"];
                nameInputField.text = serverData.GetUtfString("sn");
                // The listener is added after the text is assigned, so filling in the stored name
                // does not count as an edit.
                nameInputField.onValueChanged.AddListener((a)=> {OnNameChanged();});

                // The default sprite stays in place when "si" is empty or the download fails.
                serverImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ImageDefault");
                DownloadServerImage();

                vcMessage.text = string.Format(vccpStringFormat, 0, 0, "Hacker");
                cpMessage.text = string.Format(vccpStringFormat, 0, 0, "Faction");

                // These listeners are attached before the stored values are assigned below, so
                // those assignments can fire them; this is why dataChanged is reset at the end.
                vcSlider.onValueChanged.AddListener((a)=> {OnVcSliderValueChanged();});
                cpSlider.onValueChanged.AddListener((a)=> {OnCpSliderValueChanged();});
                
                // The maximum is set before the value because the slider clamps its value into the
                // min and max range, and an old maximum could cut the stored value short.
                vcSlider.minValue = 0;
                Debug.Log("svcph " + serverData.GetLong("svcph"));
                vcSlider.maxValue = serverData.GetLong("svcph");

                cpSlider.minValue = 0;
                Debug.Log("scp " + serverData.GetLong("scp"));
                cpSlider.maxValue = serverData.GetLong("scp");

                Debug.Log("sovc " + serverData.GetLong("sovc"));
                // If the value differs from the current one, this fires OnVcSliderValueChanged,
                // which replaces the zero placeholder message; a stored value of 0 leaves the
                // placeholder in place.
                vcSlider.value = serverData.GetLong("sovc");
                Debug.Log("socp " + serverData.GetLong("socp"));
                cpSlider.value = serverData.GetLong("socp");

                // The single "sp" flag decides both whether the amounts can be edited and whether
                // the destroy button is shown.
                bool hasToBe = serverData.GetBool("sp");
                vcSlider.interactable = hasToBe;
                cpSlider.interactable = hasToBe;
                destroyButton.gameObject.SetActive(hasToBe);
            }
            else
            {
                throw new System.Exception("Error: Args cannot be null.");
            }

            // Clears the flag that the slider assignments above may have set, so a freshly opened
            // screen counts as unchanged.
            dataChanged = false;
            dataUpdated = false;
        }

        // Initialization
        private void Start()
        {
            screenTitle.gameObject.SetActive(false);

            // Caps the name sent as "sn" by SaveChanges at 30 characters.
            nameInputField.characterLimit = 30;

            panel1.sprite = Utils.AssetBundles.Panel01;
            panel1.type = Image.Type.Sliced;
            nameContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ContainerFieldB");

            serverImageButton.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ContainerStandard");

            vcContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ContainerFieldC");
            vcIcon.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconVirtcoinB");
            vcTitle.text = MLManager.GetString("virtcoinsPerHourTitle");

            cpContainer.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ContainerFieldC");
            cpIcon.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconPCB");
            cpTitle.text = MLManager.GetString("computePowerTitle");

            panel2.sprite = Utils.AssetBundles.Panel01;
            panel2.type = Image.Type.Sliced;
            selectArenaTitle.text = MLManager.GetString("selectArenaTitle");

            panel3.sprite = Utils.AssetBundles.Panel01;
            panel3.type = Image.Type.Sliced;
            viewLocationTitle.text = MLManager.GetString("viewLocationTitle");
            viewLocationButton.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonLocation");

            destroyButton.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonDelete");
            // The inactive art is the normal look and the active art is used only while pressed;
            // the new SpriteState replaces every other state sprite with its default.
            saveChangesButton.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "ButtonAInactive");
            saveChangesButton.GetComponentInChildren<Text>().text = MLManager.GetString("saveChangesButton");
            SpriteState ss = new SpriteState();
            ss.pressedSprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "ButtonAActive");
            saveChangesButton.spriteState = ss;
        }

        protected override void CustomFinalize()
        {
            // CustomInitialize adds listeners each time it runs, and removing them here stops them
            // from piling up when the screen is used again.
            nameInputField.onValueChanged.RemoveAllListeners();
            vcSlider.onValueChanged.RemoveAllListeners();
            cpSlider.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// With unsaved changes, normal back navigation is suppressed and the user chooses between
        /// cancel (no action) and leaving at once through BackImmediately. Without changes the
        /// method does nothing.
        /// </summary>
        public override void OnBack()
        {
            if(dataChanged)
            {
                BackButton.skipGoToPreviousScreen = true;
                string[] message = {MLManager.GetString("cancel"), MLManager.GetString("leaveButton")};
                UnityEngine.Events.UnityAction[] action = {null, delegate {BackButton.BackImmediately();}};
                new PopUp.Builder(PopUpType.TwoButtons)
                         .SetMessage(MLManager.GetString("leaveMyServerEditWarning"))
                         .SetButtons(message, action)
                         .Build();
            }
        }

        /// <summary>
        /// Each reply carries "cmd" and a "params" object whose "resp" flag tells success; on
        /// failure the integer "er" is used as the key for the localized message. Any exception,
        /// such as a missing key, is only logged, and then no popup appears.
        /// </summary>
        public override void OnExtensionResponse(BaseEvent evt)
        {
            try
            {
                string cmd = (string)evt.Params["cmd"];
                ISFSObject response = (SFSObject)evt.Params["params"];
                bool success = response.GetBool("resp");
                string message = null;
                UnityEngine.Events.UnityAction action = null;
                if(success)
                {
                    switch(cmd)
                    {
                        case "update_server":
                            message = MLManager.GetString("updateServerSuccess");
                            // Clearing the flag here, and not when the request is sent, keeps the
                            // leave warning active until the server confirms the save.
                            dataChanged = false;
                            dataUpdated = true;
                            break;

                        case "destroy_server":
                            message = MLManager.GetString("destroyServerSuccess");
                            // Navigation to MyServers happens only when the user accepts the
                            // popup.
                            action = delegate{ScreenManager.Instance.GoToScreen(ScreenId.MyServers, null, false);};
                            break;

                        // An unknown command leaves message null and still builds the popup.
                        default:
                            Debug.Log("You shouldn't be here dude, check your code.");
                            break;
                    }
                }
                else
                {
                    int errorCode = response.GetInt("er");
                    message = MLManager.GetString(errorCode);
                }
                new PopUp.Builder(PopUpType.OneButton)
                    .SetMessage(message)
                    .SetButton(MLManager.GetString("accept"), action)
                    .Build();
            }
            catch(System.Exception e)
            {
                Debug.Log("Exception handling response: " + e.Message + " >>> " + e.StackTrace);
            }
        }

        /* ************** NETWORKING ************** */
        IEnumerator UploadImage(string path)
        {
            // The upload URL adds the server context and this server's "sid". The coroutine does
            // not wait for the transfer to finish; completion is reported through
            // UploadFileCallback.
            WebClient wc = new WebClient();
            wc.UploadFileCompleted += new UploadFileCompletedEventHandler(UploadFileCallback);
            System.Uri uri = new System.Uri(SFSManager.Instance.MainConnection.HttpUploadURI + "&__context=server&__serverId=" + serverData.GetInt("sid"));
            wc.UploadFileAsync(uri, path);
            yield return wc;
            Debug.Log (wc);
        }
        /// <summary>
        /// On error or cancellation it only logs. Otherwise it decodes the response body as UTF-8,
        /// logs it and marks the data as updated.
        /// </summary>
        void UploadFileCallback(object sender, UploadFileCompletedEventArgs e)
		{
            if(e.Error != null || e.Cancelled)
            {
                Debug.Log("Error: " + (e.Error != null ? e.Error.Message : "") + " Cancelled: " + e.Cancelled);
            }
            else
            {
                string returnData = System.Text.Encoding.UTF8.GetString (e.Result);
                Debug.Log(returnData);
                dataUpdated = true;
            }
		}
        // Download server image
        IEnumerator ImageDown(string url)
		{
            Debug.Log("Server image url: " + url);
			WWW www = new WWW(url);
			
			yield return www;
            try
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    serverImage.sprite = Sprite.Create(www.texture, new Rect(0,0,www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                    serverImage.gameObject.SetActive(true);
                }
				else
				{			  
					Debug.Log("Error: "+ www.error);
				}
            }
            catch (System.Exception e)
            {
                Debug.Log(e.StackTrace);
            }
		}
        public void DownloadServerImage()
        {
            // "si" holds only the image file name, which is appended to serverImagesUrl.
            string serverImageName = serverData.GetUtfString("si");
            Debug.Log("Server image:" + serverImageName);
			if(!string.IsNullOrEmpty(serverImageName))
			{
				StartCoroutine(ImageDown(SFSManager.serverImagesUrl + serverImageName));
			}
        }


        /* ************** GUI ACTIONS ************** */
        private void OnVcSliderValueChanged()
        {
            // The percentage is the slider value times 100 divided by "svcph" in floating point,
            // so 1 out of 3 prints as 33.33333 rather than a rounded value.
            vcMessage.text = string.Format(vccpStringFormat, serverData.GetLong("svcph"), (vcSlider.value*100)/serverData.GetLong("svcph"), MLManager.GetString("serverHacker"));
            dataChanged = true;
        }

        private void OnCpSliderValueChanged()
        {
            // The same percentage calculation as above, based on "scp".
            cpMessage.text = string.Format(vccpStringFormat, serverData.GetLong("scp"), (cpSlider.value*100)/serverData.GetLong("scp"), MLManager.GetString("serverFaction"));
            dataChanged = true;
        }

        private void OnNameChanged()
        {
            // Any edit sets the flag, even one that restores the original text.
            dataChanged = true;
        }

        public void Destroy()
        {
            SoundGUIManager.Instance.playButtonAudio();
            string[] message = {MLManager.GetString("cancel"), MLManager.GetString("destroy")};
            // Only the second button sends the request, and its reply comes back to
            // OnExtensionResponse as "destroy_server".
            UnityEngine.Events.UnityAction[] action = {null, delegate
                {
                    SFSObject param = new SFSObject();
                    param.PutInt("sid", serverData.GetInt("sid"));
                    SFSManager.Instance.MainConnection.Send(new ExtensionRequest("destroy_server", param, SFSManager.Instance.MainConnection.GetRoomByName("Menu")));
                }
            };
            new PopUp.Builder(PopUpType.TwoButtons)
                     .SetMessage(MLManager.GetString("destroyServerConfirmation"))
                     .SetButtons(message, action)
                     .Build();
        }

        public void SaveChanges()
        {
            SoundGUIManager.Instance.playButtonAudio();
            // The update and the image upload are independent, so either can run without the other
            // and each reports on its own.
            if(dataChanged)
            {
                SFSObject param = new SFSObject();
                param.PutInt("sid", serverData.GetInt("sid"));
                param.PutUtfString("sn", nameInputField.text);
                // The cast truncates fractional slider values, so 12.7 is sent as 12.
                param.PutLong("sovc", (long)vcSlider.value);
                param.PutLong("socp", (long)cpSlider.value);
                SFSManager.Instance.MainConnection.Send(new ExtensionRequest("update_server", param, SFSManager.Instance.MainConnection.GetRoomByName("Menu")));
            }

            if(!string.IsNullOrEmpty(newServerImagePath))
            {
                StartCoroutine(UploadImage(newServerImagePath));
            }
        }
    }
}
