/*
 * Creates a private lobby room on a SmartFoxServer connection and moves to the private lobby
 * screen once the room is joined. CustomInitialize can create the room at once from passed
 * arguments. CreateMatch builds room settings from the two input fields, saves the typed values in
 * Utils.Settings and sends a create request that also joins the room. The server's join and error
 * events come back through the overridden callbacks, which either change screen or show a
 * localized popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Core;
using Sfs2X.Requests;

namespace Bravavia
{
    public class CreatePrivateMatch : Screen
    {
        [SerializeField] private Image containerImage;
        [SerializeField] private InputField nameInputField;
        [SerializeField] private InputField passwordInputField;
        [SerializeField] private Button createMatchButton;
        RoomSettings settings;
        protected override void CustomInitialize()
        {

            // When the arguments name a room, the room is created at once. Args is emptied first,
            // so a later initialization with the same Args finds no roomName.
            if (Args.Contains("roomName"))
            {
                nameInputField.text = Args["roomName"].ToString();
                if(Args.Contains("roomPassword")) passwordInputField.text = Args["roomPassword"].ToString();
                Args.Clear();
                CreateMatch();
            }
            // This runs in both cases. After CreateMatch, these settings already hold the field
            // text, so the argument values stay on screen.
            nameInputField.text = Utils.Settings.namePrivateMatch;
            passwordInputField.text = Utils.Settings.passPrivateMatch;
        }
        private void Awake()
        {
            nameInputField.characterLimit = 10;
            passwordInputField.characterLimit = 10;
            nameInputField.placeholder.GetComponent<Text>().text = MLManager.GetString("roomNamePlaceholder");
            passwordInputField.placeholder.GetComponent<Text>().text = MLManager.GetString("passwordPlaceholder");
            createMatchButton.GetComponentInChildren<Text>().text = MLManager.GetString("createMatchButton");

            containerImage.sprite = Utils.AssetBundles.Panel01;
            containerImage.type = Image.Type.Sliced;
            nameInputField.GetComponent<Image>().sprite = Utils.AssetBundles.TextBox;
            nameInputField.GetComponent<Image>().type = Image.Type.Sliced;
            passwordInputField.GetComponent<Image>().sprite = Utils.AssetBundles.TextBox;
            passwordInputField.GetComponent<Image>().type = Image.Type.Sliced;
            createMatchButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            createMatchButton.GetComponent<Image>().type = Image.Type.Sliced;
        }

        #region Callbacks
        public override void OnRoomJoin(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            Debug.Log("Joined to room: " + room.Name);
            // Only rooms in the privateLobby group, the group that CreateMatch assigns, lead to
            // the lobby screen. Joins to rooms in other groups are only logged.
            if (room.GroupId.Equals("privateLobby")) {

                ScreenManager.Instance.GoToScreen(ScreenId.PrivateMatchLobby, null, true);
            }
        }
        public override void OnRoomJoinError(BaseEvent evt)
        {
            Debug.Log("Join failed: " + evt.Params["errorMessage"]);
            // The server's errorCode is used as the localization key for the popup message.
            new PopUp.Builder(PopUpType.OneButton, "PopUp")
           .SetMessage(MLManager.GetString(evt.Params["errorCode"].ToString()))
           .SetButton(MLManager.GetString("accept")).Build();
        }
        public override void OnRoomCreationError(BaseEvent evt)
        {
            Debug.Log("Error: " + evt.Params["errorMessage"]);
            new PopUp.Builder(PopUpType.OneButton, "PopUp")
                   .SetMessage(MLManager.GetString(evt.Params["errorCode"].ToString()))
                   .SetButton(MLManager.GetString("accept")).Build();
        }
        #endregion

        public void CreateMatch()
        {
            // The matchmaking search is cancelled first, even when the name later turns out to be
            // empty.
            MatchmakingManager.Instance.CancelSearch(false);//Cancel previous search;
            //Get room's setting from the UI       
            string roomName = nameInputField.text.Trim();
            string roomPass = passwordInputField.text.Trim();
            // The untrimmed text is saved before the empty-name check. For example, "  Lobby "
            // creates the room "Lobby" but is saved as "  Lobby ".
            Utils.Settings.namePrivateMatch = nameInputField.text;
            Utils.Settings.passPrivateMatch = passwordInputField.text;
            // A blank or whitespace-only name returns here without a request or a message.
            if (string.IsNullOrEmpty(roomName))
            {
                return;
            }
            //Create a settings object
            settings = new RoomSettings(roomName);
            //Set a password if the user has specified one
            if (!string.IsNullOrEmpty(roomPass))
            {
                settings.Password = roomPass;
            }
            settings.GroupId = "privateLobby";
            settings.MaxUsers = (short)10;
            settings.Extension = new RoomExtension("PrivateMatchLobbyExtension", "com.bravavia.lobby.PrivateMatchLobbyExtension");
            // With autoJoin, a successful creation also joins the room, which leads to OnRoomJoin.
            settings.IsGame = false;
            //Create a room creation request
            Connection.Send(new CreateRoomRequest(settings, autoJoin: true));
        }
    }
}
