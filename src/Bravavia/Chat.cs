/*
 * Runs the in-game chat panel, with tab containers for the general room ("Menu"), the faction room
 * and a log. idActive holds the room name of the tab on show. Start styles the widgets, maps
 * "Menu" to the first container and, if the player has a faction, sends a chat_room extension
 * request. OnRoomJoin then maps the joined "chat_" room to the second container, replays history
 * from ChatManager and lists the room's members. Incoming public messages and global_log responses
 * create rows, are stored in ChatManager's lists and light new-message markers on tabs that are
 * not on show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using System;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using Facebook.Unity;



namespace Bravavia
{
    /// <summary>
    /// Start calls AddListeners and OnDestroy calls RemoveListeners. The overrides below handle
    /// SmartFox extension responses, public messages, room joins and join or creation errors.
    /// </summary>
    public class Chat : SFSEventListener
    {
        
        //Asset bundles.
        [Header("Image Assets bundles")]
        [SerializeField]
        private Image OnlineMemberContainer;
        [SerializeField]
        private Image deployButton;
        [SerializeField]
        private Image chatContainer;
        [SerializeField]
        private Image hidenChat;
        [SerializeField]
        private Image inputMessage;
        /// <summary>
        /// TogleChat, HiddenChat and OnPublicMessage find a child named NewMSMIcon under these
        /// buttons with Transform.Find, so each tab button needs a child with exactly that name.
        /// </summary>
        [SerializeField]
        private Image[] chatButton; // 0 general chat, 1 faction, 2 log.
        [SerializeField]
        private Image sendButton;
        [SerializeField]
        private Image newGeneralMSM;
        [SerializeField]
        private Image newFacktionMSM;
        [SerializeField]
        private Image reportButton;

        //Text
        [Header("Text")]
        [SerializeField]
        private Text textGeneral;
        [SerializeField]
        private Text textFacion;
        [SerializeField]
        private Text textLog;
        [SerializeField]
        private Text memberOnlineTex;

        //Default chat gameObjects.
        [Header("Default chat")]
        [SerializeField]
        private GameObject[] ChatContainer;//0 General, 1 Faction, 2 Log.
        [SerializeField]
        private GameObject membersBuild;
        /// <summary>
        /// Template cloned for every row. It needs Text children named Name and Time, a
        /// TextMeshProUGUI named Message, a Button named ReportButton and a LayoutElement on its
        /// root, because the rows look these up by name or type.
        /// </summary>
        [SerializeField]
        private GameObject standarMessage;
        [SerializeField]
        private GameObject pivotMember;
        [SerializeField]
        private Text hideMessage;
        [SerializeField]
        private TMP_InputField messageSend;
        [SerializeField]
        private GameObject chatContainerPivot;

        //Chat attributes.
        private GameObject hideChatPivot;
        private Sprite active;
        private Sprite selected;
        /// <summary>
        /// Maps a room name to its container. "Menu" is added in Start and the faction room on its
        /// first join. "Log" is never stored here, because GetRecipient handles it before looking
        /// in this map.
        /// </summary>
        private Dictionary<string, GameObject> recipient = new Dictionary<string, GameObject>();
        private Dictionary<string, GameObject> buttonR = new Dictionary<string, GameObject>();
        /// <summary>
        /// Both member maps are keyed by SmartFox user Id and filled only in OnRoomJoin. Nothing in
        /// this class removes entries from them.
        /// </summary>
        private Dictionary<int, GameObject> memberOnline = new Dictionary<int, GameObject>();
        private Dictionary<int, User> userMemberOnline = new Dictionary<int, User>();
        /// <summary>
        /// "Menu" is both the general room's name and the default tab, so room names and tab ids
        /// can be compared directly.
        /// </summary>
        private string idActive = "Menu";
        /// <summary>
        /// Stays "Menu" until a faction room name is set in Start or OnRoomJoin. HiddenChat uses
        /// that value to tell whether the player has a faction room.
        /// </summary>
        private string factionChatRoom = "Menu";
        /// <summary>
        /// True while the panel is collapsed. HiddenChat flips it, and OnPublicMessage shows the
        /// short preview only while it is true.
        /// </summary>
        private bool isHidden = true;

        public static Chat Instance
        {
            get { return instance; }
        }
        
        private static Chat instance;
        private bool updateN = false;

        // Use this for initialization
        void Awake()
        {
            // The first Chat to wake becomes the instance, and later ones leave it unchanged.
            if (instance == null)
            {
                instance = this;
            }
            // If either first-play flag is still false, the object is deactivated here, so Start
            // and the listener setup don't run until it is activated again.
            if (!UserManager.Instance.firstBattleDone || !UserManager.Instance.firstMapDone) {
                gameObject.SetActive(false);
                return;
            }
        }

        void Start()
        {
            hideChatPivot = hidenChat.gameObject;
            deployButton.sprite = Utils.AssetBundles.Panel03;
            // GetComponentsInChildren includes the button's own Image at index 0, so index 1 is
            // the first child Image, which receives the icon.
            deployButton.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.ChatIcon;
            chatContainer.sprite = Utils.AssetBundles.Panel01;
            OnlineMemberContainer.sprite = Utils.AssetBundles.Panel01;
            hidenChat.sprite = Utils.AssetBundles.ChatBoxA;
            inputMessage.sprite = Utils.AssetBundles.TextBox;
            active = Utils.AssetBundles.Tab01;
            selected = Utils.AssetBundles.Tab02;
            newGeneralMSM.sprite = Utils.AssetBundles.AlertIcon;
            newFacktionMSM.sprite = Utils.AssetBundles.AlertIcon;
            // The general tab starts selected, matching idActive set to "Menu" below.
            chatButton[1].sprite = active;//facttion
            chatButton[2].sprite = active;//Log
            chatButton[0].sprite = selected;//General
            sendButton.sprite = Utils.AssetBundles.ButtonEnter;
            reportButton.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ReportButton");
            textGeneral.text = MLManager.GetString("general");
            textFacion.text = MLManager.GetString("faction");
            textLog.text = MLManager.GetString("log");
            memberOnlineTex.text = MLManager.GetString("memberOnline");
            messageSend.placeholder.GetComponent<TextMeshProUGUI>().text = MLManager.GetString("enterText");
            idActive = "Menu";
            // Dictionary.Add throws on a duplicate key, so the entry is added only when missing.
            if (!recipient.ContainsKey("Menu"))
            {
                recipient.Add("Menu", ChatContainer[0]);
            }
            else
            {
                Debug.Log("ya tiene Menu?");
            }
            AddListeners();
            // A verticalNormalizedPosition of 0 is the bottom of the scroll view, so the newest
            // messages are shown.
            ScrollRect scroll = ChatContainer[0].GetComponent<ScrollRect>();
            scroll.verticalNormalizedPosition = 0f;
            isHidden = true;
            hideChatPivot.SetActive(false);
            // The faction room name is built before the join, for example faction Wolves gives
            // "chat_Wolves", so tab comparisons in TogleChat and OnPublicMessage work right away.
            if (!string.IsNullOrEmpty(UserManager.Instance.FactionName))
            {
                factionChatRoom = "chat_" + UserManager.Instance.FactionName;
                ISFSObject dataSent = new SFSObject();
                dataSent.PutUtfString("faction", UserManager.Instance.FactionName);
                SendExtensionRequest("chat_room", dataSent, null);
            }
            else
            {
                // Without a faction the faction tab stays disabled. OnRoomJoin enables it again
                // when a "chat_" room is joined.
                chatButton[1].GetComponent<Button>().interactable = false;
            }

            // Reads the facc_id user variable from the local SmartFox user for the analytics
            // payload.
            UnityEngine.Analytics.Analytics.CustomEvent("OpenChat", new Dictionary<string,object>{
                                                            {"user_name", UserManager.Instance.Nickname},
                                                            {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                                                        }); 


        }

        /// <summary>
        /// Called from OnRoomJoin. It replays ChatManager's stored chat and log entries into the
        /// UI. AddChatItem doesn't store items, and log items pass recargar false, so replaying
        /// doesn't grow the stored lists.
        /// </summary>
        void LoadOldMessages()
        {
            Debug.Log("Load old messages.....");
            //Load old messages.
            if (ChatManager.Instance.chatList != null)
            {
                for (int i = 0; i < ChatManager.Instance.chatList.Count; i++)
                {
                    ChatItem item = ChatManager.Instance.chatList[i];
                    Room room = Connection.GetRoomByName(item.room);
                    string user = item.userNick;
                    string message = item.chat;
                    string time = item.time;
                    AddChatItem(user, message, time, room);
                }
            }
            if (ChatManager.Instance.logList != null)
            {
                for (int i = 0; i < ChatManager.Instance.logList.Count; i++)
                {
                    ChatItem item = ChatManager.Instance.logList[i];
                    string message = item.chat;
                    string time = item.time;
                    SetItemLog(message, time, true, false);
                }
            }

        }

        /// <summary>
        /// Adiciona un item al chat segun el recipient.
        /// </summary>
        private void AddChatItem(string user, string message, string messageTime, Room room)
        {
            // The target container is picked by room name through GetRecipient, so the room must
            // be "Menu" or a faction room already mapped in recipient.
            ScrollRect scroll = GetRecipient(room.Name).GetComponent<ScrollRect>();
            // The scroll is pinned to the bottom before and after the row is added. lastNormalize,
            // started by the callers, does it again after a short delay.
            scroll.verticalNormalizedPosition = 0f;
            GameObject messge = Instantiate(standarMessage);
            messge.SetActive(true);
            messge.GetComponentsInChildren<Text>().Where(x => x.gameObject.name.Equals("Name")).FirstOrDefault().text = user;
            messge.GetComponentsInChildren<TextMeshProUGUI>().Where(x => x.gameObject.name.Equals("Message")).FirstOrDefault().text = message;
            messge.GetComponentsInChildren<Text>().Where(x => x.gameObject.name.Equals("Time")).FirstOrDefault().text = messageTime;
            Transform pivot = GetRecipient(room.Name).GetComponentInChildren<VerticalLayoutGroup>().transform;
            // The row height comes from the rough size bands in MessageLine.
            messge.GetComponent<LayoutElement>().minHeight = MessageLine(message);
            messge.transform.SetParent(pivot);
            // SetParent keeps world transforms by default, so the scale is reset to one after
            // re-parenting.
            messge.transform.localScale = Vector3.one;
            updateN = true;
            scroll.verticalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Writes a debug line for each known member: "in batle" when the user has a gameType
        /// variable, otherwise "in Menu".
        /// </summary>
        private void MemmerOnlineStatus()
        {
            foreach (User user in userMemberOnline.Values)
            {
                if (user.ContainsVariable("gameType"))
                {
                    Debug.Log("User " + user.Name + " in batle");
                }
                else
                {
                    Debug.Log("User " + user.Name + " in Menu");
                }
            }
        }

        /// <summary>
        /// Hides the current container, shows the one for chatID, marks only the matching tab
        /// sprite as selected and records the new tab in idActive. Any chatID other than "Menu" or
        /// "Log" falls to the default case, which treats it as the faction tab.
        /// </summary>
        public void TogleChat(string chatID)
        {
            GetRecipient(idActive).SetActive(false);
            GetRecipient(chatID).SetActive(true);
            chatButton[0].sprite = chatID.Equals("Menu") ? selected : active;
            chatButton[1].sprite = chatID.Equals(factionChatRoom) ? selected : active;
            chatButton[2].sprite = chatID.Equals("Log") ? selected : active;
            idActive = chatID;
            // Pins the newly shown container to the bottom after a short delay.
            StartCoroutine(lastNormalize());

            switch (chatID)
            {
                case "Menu":
                    
            UnityEngine.Analytics.Analytics.CustomEvent("chatGeneral", new Dictionary<string,object>{
                                                            {"user_name", UserManager.Instance.Nickname},
                                                            {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                                                        }); 
                    chatButton[0].transform.Find("NewMSMIcon").gameObject.SetActive(false);
                    break;
                case "Log":
            UnityEngine.Analytics.Analytics.CustomEvent("chatLog", new Dictionary<string,object>{
                                                            {"user_name", UserManager.Instance.Nickname},
                                                            {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                                                        }); 
                    chatButton[2].transform.Find("NewMSMIcon").gameObject.SetActive(false);
                    break;
                default:
            UnityEngine.Analytics.Analytics.CustomEvent("chatFaction", new Dictionary<string,object>{
                                                            {"user_name", UserManager.Instance.Nickname},
                                                            {"user_facc", Connection.MySelf.GetVariable("facc_id").GetIntValue()}
                                                        }); 
                    chatButton[1].transform.Find("NewMSMIcon").gameObject.SetActive(false);
                    break;
            }
        }
        
        /// <summary>
        /// chatContainerPivot is set to the old isHidden value before the flip. Opening from hidden
        /// shows the panel and leaves isHidden false, and only then are markers cleared.
        /// </summary>
        public void HiddenChat()
        {
            chatContainerPivot.SetActive(isHidden);
            isHidden = !isHidden;
            if (!isHidden)
            {
                // While factionChatRoom is still "Menu" the general marker is cleared. Otherwise
                // the faction marker is cleared.
                if (!string.IsNullOrEmpty(factionChatRoom) && factionChatRoom.Equals("Menu"))
                {
                    chatButton[0].transform.Find("NewMSMIcon").gameObject.SetActive(false);
                }
                else
                {
                    chatButton[1].transform.Find("NewMSMIcon").gameObject.SetActive(false);
                }

            }

        }


        /// <summary>
        /// "Log" always resolves to the third container. Any other id not in recipient writes the
        /// known keys to the debug log and returns null.
        /// </summary>
        private GameObject GetRecipient(string chatID)
        {
            if (chatID.Equals("Log"))
            {
                return ChatContainer[2];
            }

            if (!recipient.ContainsKey(chatID))
            {
                foreach (string item in recipient.Keys)
                {
                    Debug.Log("Keys: " + item);
                }
                return null;
            }
            return recipient[chatID];
        }

        /// <summary>
        /// Opens a two-button popup. Cancel has no action. The report action reads the Name and
        /// Message texts of the given row when pressed and sends them to the "report" extension on
        /// the "Menu" room. The reply is shown in OnExtensionResponse.
        /// </summary>
        public void ReportUser(GameObject theReported)
        {
            string[] buttonsText = new string[] { MLManager.GetString("cancel"), MLManager.GetString("reportThis") };
            UnityAction[] buttonsDelegate = new UnityAction[] { null, (() =>
            {
                ISFSObject dataSent = new SFSObject();
                dataSent.PutUtfString("reported", theReported.GetComponentsInChildren<Text>().Where(x => x.name.Equals("Name")).FirstOrDefault().text);
                dataSent.PutUtfString("report", theReported.GetComponentsInChildren<TextMeshProUGUI>().Where(x => x.name.Equals("Message")).FirstOrDefault().text);
                dataSent.PutUtfString("report_motive", "chat_report");
                SendExtensionRequest("report", dataSent, "Menu");
            }) };
            new PopUp.Builder(PopUpType.TwoButtons, "PopUp").SetMessage(MLManager.GetString("report")).SetButtons(buttonsText, buttonsDelegate).Build();
        }

        /// <summary>
        /// Does nothing for empty input. Otherwise it sends the text to the room named by idActive,
        /// with the sender's nickname in an attached SFSObject, and clears the input.
        /// </summary>
        public void OnSendMessageButtonClick()
        {
            //Check if message is null.
            if (!string.IsNullOrEmpty(messageSend.text))
            {
                Room room = Connection.GetRoomByName(idActive);

                // Send message to all users in this room, see IPublicMessageRequest class
                ISFSObject dataSent = new SFSObject();
                dataSent.PutUtfString("name", UserManager.Instance.Nickname);
                Connection.Send(new PublicMessageRequest(messageSend.text, dataSent, room));

                //Reset the textBox.
                messageSend.text = string.Empty;
            }
        }

        /// <summary>
        /// Handles "report" by showing success or failure from the resp bool. Handles "global_log"
        /// by turning each array entry into a log row. Other commands are ignored.
        /// </summary>
        public override void OnExtensionResponse(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            ISFSObject data = (SFSObject)evt.Params["params"];

            if (cmd.Equals("report"))
            {
                bool respues = data.GetBool("resp");
                string message = respues ? MLManager.GetString("successfulReport") : MLManager.GetString("usuccessfulReport");
                new PopUp.Builder(PopUpType.OneButton, "PopUp")
                    .BuildGenericOneButtonPopUp(message);
            }else if (cmd.Equals("global_log"))
            {
                foreach (SFSObject item in data.GetSFSArray("data"))
                {
                    int id = item.GetInt("glid");
                    // The localized template key is "globalLog" plus the id, for example id 2
                    // gives "globalLog2". Cases 1, 2 and 3 fill four, two and one upper-cased
                    // fields. Any other id uses the template unformatted.
                    string messageLog = MLManager.GetString("globalLog" + id);
                    // The time is the local clock when the response is handled, not a value sent
                    // by the server.
                    string time = System.DateTime.Now.ToString("HH:mm");
                    switch (id)
                    {
                        case 1:
                            string attacker = item.GetUtfString("an").ToUpper();
                            string attackerFaction = item.GetUtfString("af").ToUpper();
                            string destroyTower = item.GetUtfString("sn").ToUpper();
                            string owner = item.GetUtfString("on").ToUpper();
                            messageLog = string.Format(messageLog, attacker, attackerFaction, destroyTower, owner);
                            break;
                        case 2:
                            destroyTower = item.GetUtfString("sn").ToUpper();
                            owner = item.GetUtfString("on").ToUpper();
                            messageLog = string.Format(messageLog, destroyTower, owner);
                            break;
                        case 3:
                            destroyTower = item.GetUtfString("sn").ToUpper();
                            messageLog = string.Format(messageLog, destroyTower);
                            break;
                        default:
                            
                            break;
                    }
                    // Log rows from the server get no report button and are stored in
                    // ChatManager.logList, so LoadOldMessages can rebuild them.
                    SetItemLog(messageLog, time, false, true);
                }
            }
        }

        /// <summary>
        /// Adds the incoming message as a row in its room's container, stores it in
        /// ChatManager.chatList, shows a short preview while the panel is collapsed and lights the
        /// marker of the message's tab if another tab is on show.
        /// </summary>
        public override void OnPublicMessage(BaseEvent evt)
        {
            base.OnConnection(evt);
            Room room = (Room)evt.Params["room"];
            string message = (string)evt.Params["message"];
            User sender = (User)evt.Params["sender"];
            string user = sender.Name;
            string messageTime = DateTime.Now.ToString("HH:mm");
            ChatItem newChat = new ChatItem();
            newChat.room = room.Name;
            newChat.userNick = user;
            newChat.chat = message;
            newChat.time = messageTime;
            AddChatItem(user, message, messageTime, room);

            StartCoroutine(lastNormalize());

            // Names longer than 8 characters keep 5 plus "...", for example "Commander12" becomes
            // "Comma...". Messages longer than 35 keep 32 plus "...", so the message part is at
            // most 35 characters.
            string us = user.Length > 8 ? user.Substring(0, 5) + "..." : user;
            string ms = message.Length > 35 ? message.Substring(0, 32) + "..." : message;

            hideMessage.text = us + ": " + ms;
            ChatManager.Instance.chatList.Add(newChat);
            if (isHidden)
            {
                // The coroutine is started by name, so StopCoroutine with the same string can stop
                // a running preview. A new message restarts the 4-second timer.
                StopCoroutine("ShowHidenChat");
                StartCoroutine("ShowHidenChat");
            }
            if (room.Name.Equals("Menu"))
            {
                if (!idActive.Equals("Menu"))
                {
                    chatButton[0].transform.Find("NewMSMIcon").gameObject.SetActive(true);
                }
            }
            else
            {
                // Any room other than "Menu" is treated as the faction room for the marker.
                if (!idActive.Equals(factionChatRoom))
                {
                    chatButton[1].transform.Find("NewMSMIcon").gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Only rooms whose name contains "chat_" are handled. Each such join sets factionChatRoom,
        /// enables the faction tab, replays stored history and adds member rows.
        /// </summary>
        public override void OnRoomJoin(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            if (room.Name.Contains("chat_"))
            {
                factionChatRoom = room.Name;
                // The listener and recipient entry are added only on the first join of this room.
                if (!recipient.ContainsKey(factionChatRoom))
                {
                    chatButton[1].GetComponent<Button>().onClick.AddListener(() =>
                    {
                        TogleChat(factionChatRoom);
                    });
                    recipient.Add(factionChatRoom, ChatContainer[1]);
                }
                chatButton[1].GetComponent<Button>().interactable = true;
                LoadOldMessages();
                // Member rows and user records are added once per user Id, so joining again
                // doesn't duplicate them.
                foreach (User member in room.UserList)
                {
                    if (!memberOnline.ContainsKey(member.Id))
                    {
                        GameObject memberItem = Instantiate(membersBuild);
                        memberItem.SetActive(true);
                        memberItem.GetComponentInChildren<TextMeshProUGUI>().text = member.Name;
                        // Member rows go under the VerticalLayoutGroup inside
                        // OnlineMemberContainer, with scale reset after SetParent.
                        Transform pivot = OnlineMemberContainer.GetComponentInChildren<VerticalLayoutGroup>().transform;
                        memberItem.transform.SetParent(pivot);
                        memberItem.transform.localScale = Vector3.one;
                        memberOnline[member.Id] = memberItem;
                    }
                    if (!userMemberOnline.ContainsKey(member.Id))
                    {
                        userMemberOnline[member.Id] = member;
                    }

                }

            }
        }

        public override void OnRoomJoinError(BaseEvent evt)
        {
            Debug.Log("Join failed: " + evt.Params["errorMessage"]);
        }

        public override void OnRoomCreationError(BaseEvent evt)
        {
            Debug.Log("Error: " + evt.Params["errorMessage"]);
        }

        void OnDestroy()
        {
            // Clears the static reference so a later Chat can register itself in Awake.
            instance = null;
            RemoveListeners();
        }

        /// <summary>
        /// Returns the row minimum height in rough bands. More than one newline, or more than 100
        /// characters, gives 62. Exactly one newline, or 51 to 100 characters, gives 45. Anything
        /// else gives 32. The checks run in that order, so a 120-character message with one newline
        /// gives 62, and a 60-character message with no newline gives 45.
        /// </summary>
        private int MessageLine(string msm)
        {
            var saltosLinea = msm.Where(c => c == '\n').Count();
            if (saltosLinea > 1)
                return 62;

            if (msm.Length > 100)
                return 62;

            if (saltosLinea == 1)
                return 45;

            if (msm.Length > 50)
                return 45;

            return 32;

        }

        /// <summary>
        /// After 0.05 seconds it pins the ScrollRect of whatever tab idActive names at that point
        /// to the bottom, repeating the immediate reset done when the row was added.
        /// </summary>
        private IEnumerator lastNormalize()
        {
            yield return new WaitForSeconds(.05f);
            ScrollRect scroll = GetRecipient(idActive).GetComponent<ScrollRect>();
            scroll.verticalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Shows the collapsed-panel preview for 4 seconds and then hides it.
        /// </summary>
        private IEnumerator ShowHidenChat()
        {
            hideChatPivot.SetActive(true);
            yield return new WaitForSeconds(4f);
            hideChatPivot.SetActive(false);
        }

        public void ValueChangeCheck()
        {
        }

        /// <summary>
        /// Replaces one typed code with a TextMeshPro sprite tag. "&amp;)" is checked before "=)",
        /// so when both are present only "&amp;)" is replaced in this call, though Replace swaps
        /// every occurrence of the code it found.
        /// </summary>
        public void findEmojis()
        {
            string number = string.Empty;
            string foundCode = string.Empty;
            if (messageSend.text.Contains("&)"))
            {
                number = "3";
                foundCode = "&)";
            }
            else if (messageSend.text.Contains("=)"))
            {
                number = "8";
                foundCode = "=)";
            }
            if (!foundCode.Equals(string.Empty))//si ubo un emoji
            {
                string value = string.Format("<sprite={0}> ", number);
                messageSend.text = messageSend.text.Replace(foundCode, value);
                // Moves the caret to the end without selecting, because replacing the text changes
                // its length.
                messageSend.MoveTextEnd(false);
            }
        }
        
        /// <summary>
        /// Builds a log row in the third container. reportButton toggles the row's ReportButton.
        /// recargar decides whether the entry is also stored in ChatManager.logList, and it is
        /// false when LoadOldMessages replays stored entries, so they aren't added twice. The Name
        /// text is left blank.
        /// </summary>
        public void SetItemLog(string message, string messageTime, bool reportButton = true, bool recargar = true)
        {
            ChatItem newChat = new ChatItem();
            newChat.userNick = string.Empty;
            newChat.chat = message;
            newChat.time = messageTime;
            if (recargar)
            {
                ChatManager.Instance.logList.Add(newChat);
            }
            GameObject messge = Instantiate(standarMessage);
            messge.SetActive(true);
            messge.GetComponentsInChildren<Button>().Where(x => x.name.Equals("ReportButton")).FirstOrDefault().gameObject.SetActive(reportButton);
            messge.GetComponentsInChildren<TextMeshProUGUI>().Where(x => x.gameObject.name.Equals("Message")).FirstOrDefault().text = message;
            messge.GetComponentsInChildren<Text>().Where(x => x.gameObject.name.Equals("Name")).FirstOrDefault().text = string.Empty;
            messge.GetComponentsInChildren<Text>().Where(x => x.gameObject.name.Equals("Time")).FirstOrDefault().text = messageTime;
            Transform pivot = ChatContainer[2].GetComponentInChildren<VerticalLayoutGroup>().transform;
            messge.GetComponent<LayoutElement>().minHeight = MessageLine(message);
            messge.transform.SetParent(pivot);
            messge.transform.localScale = Vector3.one;

        }

    }
}

/// <summary>
/// One stored chat or log line. room holds the room name used to find the room again on replay. Log
/// entries leave room unset and userNick empty.
/// </summary>
public class ChatItem
{
    public String room;
    public int idChat;
    public string userNick;
    public string chat;
    public string time;
}
