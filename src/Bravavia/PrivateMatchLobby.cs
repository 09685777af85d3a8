/*
 * Shows a private-match lobby as three lists of player items (spectators, team 1, team 2) and
 * keeps them in step with SmartFoxServer events. CustomInitialize finds the joined room in the
 * "privateLobby" group. It then picks watch or normal mode from the "ongoingMatch" room variable
 * and fills the lists. The event handlers add, move, restyle or destroy PlayerItem objects,
 * matching each item's Id against the user id, so the list fields set in Awake are read by nearly
 * every method. Button handlers send "joinTeam", "leaveTeam", "startMatch" or "watchMatch"
 * extension requests to the lobby room, and the UI changes only when the resulting variable
 * updates arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Bravavia
{
    public class PrivateMatchLobby : Screen
    {
        [SerializeField] private GameObject spectatorContainer;
        [SerializeField] private GameObject team1Container;
        [SerializeField] private GameObject team2Container;
        [SerializeField] private Text team1Text;
        [SerializeField] private Text team2Text;
        [SerializeField] private Button changeAvatarButton;
        [SerializeField] private Button startButton;
        [SerializeField] private Button team1Button;
        [SerializeField] private Button team2Button;
        [SerializeField] private GameObject playerItemPrefab;
        [SerializeField] private GameObject playersContainer;

        /// <summary>
        /// Layout-group objects that parent the PlayerItem objects; which of the three holds an
        /// item is how a player's team is shown.
        /// </summary>
        private GameObject spectatorUIList;
        private GameObject team1UIList;
        private GameObject team2UIList;
        /// <summary>
        /// Joins the upper-cased localized "team" word with the team name; a localized "Team" gives
        /// "TEAM ALPHA".
        /// </summary>
        private const string teamLabelStringFormat = "{0} {1}";
        /// <summary>
        /// Stays null until CustomInitialize finds the lobby; the enter and leave handlers compare
        /// event rooms against it by reference.
        /// </summary>
        private Room lobbyRoom = null;

        /// <summary>
        /// Group used to pick the lobby out of all rooms the connection has joined.
        /// </summary>
        public const string GroupId = "privateLobby";
        // MonoBehaviour lifecycle.

        protected override void CustomInitialize()
        {
            // If several joined rooms share the group the first is taken; if none does, the result
            // is null.
            lobbyRoom = Connection.JoinedRooms.Where(r => r.GroupId == GroupId).FirstOrDefault();
            if (lobbyRoom == null) {
                Debug.Log("Okay... wrong move, get out of here.");
                // Without a lobby the screen is left at once and no lists are filled.
                BackButton.BackImmediately();
            } else {
                Debug.Log("Lobby name: " + lobbyRoom.Name);
                Debug.Log("Owner id: " + lobbyRoom.GetVariable("ownerId"));

                // Any value of "ongoingMatch", not a particular one, selects watch mode.
                if (lobbyRoom.GetVariable("ongoingMatch") != null) {
                    WatchMode();
                } else {
                    NormalMode();
                }

                // Lists are filled in both modes, after the buttons are set up.
                FillAllLists();
            }

        }

        private void Awake()
        {
            // Each container must have a VerticalLayoutGroup on itself or a child; the first one
            // found becomes the list parent.
            spectatorUIList = spectatorContainer.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            team1UIList = team1Container.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            team2UIList = team2Container.GetComponentInChildren<VerticalLayoutGroup>().gameObject;

		    team1Text.text = String.Format(teamLabelStringFormat, MLManager.GetString("team").ToUpper(), "ALPHA");
		    team2Text.text = String.Format(teamLabelStringFormat, MLManager.GetString("team").ToUpper(), "OMEGA");

            changeAvatarButton.GetComponentInChildren<Text>().text = MLManager.GetString("changeAvatarButton");
            startButton.GetComponentInChildren<Text>().text = MLManager.GetString("startButton");
		    team1Button.GetComponentInChildren<Text>().text = MLManager.GetString("joinButton");
		    team2Button.GetComponentInChildren<Text>().text = MLManager.GetString("joinButton");

            spectatorContainer.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
            spectatorContainer.GetComponent<Image>().type = Image.Type.Sliced;

            playersContainer.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
            playersContainer.GetComponent<Image>().type = Image.Type.Sliced;

            // Sets the third Image found in the team container's hierarchy, so this depends on the
            // prefab's child order.
            team1Container.GetComponentsInChildren<Image>()[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
            team2Container.GetComponentsInChildren<Image>()[2].sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");

            changeAvatarButton.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
            changeAvatarButton.GetComponent<Image>().type = Image.Type.Sliced;

            team1Button.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
            team1Button.GetComponent<Image>().type = Image.Type.Sliced;
            team2Button.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
            team2Button.GetComponent<Image>().type = Image.Type.Sliced;
            startButton.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
            startButton.GetComponent<Image>().type = Image.Type.Sliced;
        }

        protected override void CustomFinalize()
        {
            CleanAllPlayerItems();
        }

        public override void OnBack()
        {
            // Leaving the room is sent to the server and the return to the previous screen waits
            // for the player's own leave to arrive (OnUserLeaveRoom).
            Connection.Send(new LeaveRoomRequest(lobbyRoom));

            BackButton.skipGoToPreviousScreen = true;
        }

        public override void OnUserVariablesUpdate(BaseEvent evt)
        {
            // Handles a change to any user's variables; the "team" and "avatarType" changes are
            // applied to the UI.
            User user = (User) evt.Params["user"];

            Debug.Log("User variable changed: " + user.Name);
            foreach (UserVariable var in user.GetVariables()) {
                Debug.Log("Var: " + var.Name);
            }
            
            // Names of the variables changed by this update, checked with Contains below.
            ArrayList changedVars = (ArrayList) evt.Params["changedVars"];
            if (changedVars.Contains("team")) {
                Debug.Log("Team: " + user.GetVariable("team"));
                if (user.GetVariable("team") != null) {
                    int team = user.GetVariable("team").GetIntValue();
                    // Team 1 maps to the first list and every other value maps to the second, so a
                    // team of 3 would land in team 2.
                    GameObject teamAreaObject = team == 1 ? team1UIList : team2UIList;

                    
                    // The user may be listed in any of the three lists, so all are searched.
                    var hostObjects = spectatorUIList.GetComponentsInChildren<PlayerItem>().Concat(team1UIList.GetComponentsInChildren<PlayerItem>()).Concat(team2UIList.GetComponentsInChildren<PlayerItem>());
                    PlayerItem hostObject = hostObjects.Where(x => x.Id == user.Id).FirstOrDefault();

                    if (hostObject != null) {
                        // Passing false keeps the item's local layout values when it changes
                        // parent.
                        hostObject.transform.SetParent(teamAreaObject.transform, false);
                    }

                    // Only the local player's own buttons change: their team button turns into a
                    // leave button, the other team button is disabled, and avatar change and the
                    // static bar are locked while in a team.
                    if (user.IsItMe) {
                        if (team == 1) {
                       	    team1Button.GetComponentInChildren<Text>().text = MLManager.GetString("leaveButton");
                            team2Button.interactable = false;
                            // Old listeners are cleared first so a click never runs both JoinTeam
                            // and LeaveTeam; this also drops any listeners set in the inspector.
                            team1Button.onClick.RemoveAllListeners();
                            team1Button.onClick.AddListener(() => {
                                LeaveTeam();
                            });
                        } else {
                            team2Button.GetComponentInChildren<Text>().text = MLManager.GetString("leaveButton");
                            team1Button.interactable = false;
                            team2Button.onClick.RemoveAllListeners();
                            team2Button.onClick.AddListener(() => {
                                LeaveTeam();
                            });
                        }

                        changeAvatarButton.interactable = false;
                        StaticBar.Instance.SetAllButtonsInteractable(false);
                    }
                } else {
                    // A removed team variable means the user left a team, so only the two team
                    // lists are searched.
                    var hostObjects = team1UIList.GetComponentsInChildren<PlayerItem>().Concat(team2UIList.GetComponentsInChildren<PlayerItem>());
                    PlayerItem hostObject = hostObjects.Where(x => x.Id == user.Id).FirstOrDefault();
                    if (hostObject != null) {
                        hostObject.transform.SetParent(spectatorUIList.transform);

                        // The local player's buttons are reset only when their item was found in a
                        // team list.
                        if (user.IsItMe) {
                            team1Button.GetComponentInChildren<Text>().text = MLManager.GetString("joinButton");
                            team2Button.GetComponentInChildren<Text>().text = MLManager.GetString("joinButton");
                            team1Button.interactable = true;
                            team2Button.interactable = true;
                            team1Button.onClick.RemoveAllListeners();
                            team2Button.onClick.RemoveAllListeners();
                            team1Button.onClick.AddListener(() => {
                                JoinTeam(1);
                            });
                            team2Button.onClick.AddListener(() => {
                                JoinTeam(2);
                            });

                            changeAvatarButton.interactable = true;
                            StaticBar.Instance.SetAllButtonsInteractable(true);
                        }
                    }
                }
            }

            // Only the spectator list is searched here; for a user in a team, UpdatePlayerItemUI
            // receives null and returns after logging.
            if (changedVars.Contains("avatarType")) {
                Debug.Log("The avatar has changed, update the UI.");
                PlayerItem itemToChange = spectatorUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == user.Id).FirstOrDefault();
                // isOwner is left null, so only the avatar image and level are refreshed, not the
                // name or Id.
                UpdatePlayerItemUI(user, itemToChange);
            }
        }

        public override void OnRoomVariablesUpdate(BaseEvent evt)
        {
            // Handles room variable changes; owner changes restyle the owner's item and match
            // changes switch the mode.
            Room room = (Room) evt.Params["room"];
            
            Debug.Log("Room variable changed: " + room.Name);
            ArrayList changedVars = (ArrayList) evt.Params["changedVars"];
            foreach (object var in changedVars) {
                Debug.Log("Changed var: " + var);
            }

            if (changedVars.Contains("ownerId")) {
                // The owner id is read from the lobby room and resolved to a User in that room's
                // user list.
                User owner = lobbyRoom.GetUserById(lobbyRoom.GetVariable("ownerId").GetIntValue());

                var allPlayerObjects = spectatorUIList.GetComponentsInChildren<PlayerItem>().Concat(team1UIList.GetComponentsInChildren<PlayerItem>()).Concat(team2UIList.GetComponentsInChildren<PlayerItem>());
                PlayerItem requiredObject = allPlayerObjects.Where(x => x.Id == owner.Id).FirstOrDefault();
                // Passing true gives the new owner's item the owner styling; only that item is
                // restyled here.
                UpdatePlayerItemUI(owner, requiredObject, true);

                // Only a local player who becomes owner gets the start button and the new-leader
                // popup.
                if (room.GetVariable("ownerId").GetIntValue() == Connection.MySelf.Id) {
                    startButton.gameObject.SetActive(true);
                    new PopUp.Builder(PopUpType.OneButton, "PopUp").SetMessage(MLManager.GetString("roomNewLeader")).SetButton(MLManager.GetString("accept"), null).Build();
                }
            }

            // A match starting or ending switches between watch mode and normal mode.
            if (changedVars.Contains("ongoingMatch")) {
                if (room.GetVariable("ongoingMatch") != null) {
                    WatchMode();
                } else {
                    NormalMode();
                }
            }
        }

        public override void OnRoomJoin(BaseEvent evt)
        {
            SFSRoom room = (SFSRoom) evt.Params["room"];

            Debug.Log("Joined to room: " + room.Name);

            // Any joined room flagged as a game loads the ChargeArena scene; other rooms are only
            // logged.
            if (room.IsGame) {
                SceneManager.LoadScene("ChargeArena");
            } else {
                Debug.Log("Sure, get me a game room and we will talk.");
            }
        }

        public override void OnUserEnterRoom(BaseEvent evt)
        {
            // Enter events from other joined rooms are ignored.
            if ((Room) evt.Params["room"] == lobbyRoom) {
                InstantiatePlayerItem((User) evt.Params["user"]);
            }
        }

        public override void OnUserLeaveRoom(BaseEvent evt)
        {
            User user = (User) evt.Params["user"];
            if ((Room) evt.Params["room"] != lobbyRoom) {
                return;
            }

            // The player's own leave ends the lobby; another user's leave drops that user's item.
            if (user.IsItMe) {
                BackButton.BackImmediately();
            } else {
                var allPlayerObjects = spectatorUIList.GetComponentsInChildren<PlayerItem>().Concat(team1UIList.GetComponentsInChildren<PlayerItem>()).Concat(team2UIList.GetComponentsInChildren<PlayerItem>());
                PlayerItem requiredObject = allPlayerObjects.Where(x => x.Id == user.Id).FirstOrDefault();
                if (requiredObject != null) {
                    // Destroy takes effect at the end of the frame, so the item may still be found
                    // by lookups made later in the same frame.
                    Destroy(requiredObject.gameObject);
                }
            }
        }

        public override void OnRoomJoinError(BaseEvent evt)
        {
            Debug.Log("Join failed: " + evt.Params["errorMessage"]);
            // The error code, converted to a string, is used as the localization key for the popup
            // text.
            new PopUp.Builder(PopUpType.OneButton, "PopUp").SetMessage(MLManager.GetString(evt.Params["errorCode"].ToString())).SetButton(MLManager.GetString("accept"), null).Build();
        }

        public override void OnExtensionResponse(BaseEvent evt)
        {
            string cmd = (string) evt.Params["cmd"];
            // "resp" and "er" are read from every extension response before the command is
            // checked.
            ISFSObject parameters = (SFSObject)evt.Params["params"];
            bool resp = parameters.GetBool("resp");
            int er = parameters.GetInt("er");
            
            // Only failed "joinTeam" responses are shown to the player; all other responses are
            // ignored here.
            if (cmd.Equals("joinTeam") && !resp) { 
                Debug.Log(er + "ERROR PRIVATE MATCH");
                new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(er));
            }
        }
        
        // Methods.
        
        private void FillAllLists()
        {
            // Each user passes through InstantiatePlayerItem, which skips users already listed, so
            // a repeated fill adds no duplicates.
            List<User> userList = lobbyRoom.UserList;

            foreach (User user in userList) {
                InstantiatePlayerItem(user);
            }
        }

        private void InstantiatePlayerItem(User user)
        {
            // Check if exist.

            var allPlayerObjects = spectatorUIList.GetComponentsInChildren<PlayerItem>().Concat(team1UIList.GetComponentsInChildren<PlayerItem>()).Concat(team2UIList.GetComponentsInChildren<PlayerItem>());
            // Lookup by Id across all lists; this works because every new item gets its Id from
            // UpdatePlayerItemUI below.
            PlayerItem requiredObject = allPlayerObjects.Where(x => x.Id == user.Id).FirstOrDefault();

            if (requiredObject != null) {
                Debug.Log("The player " + user.Name + " was already added.");
                return;
            }

            GameObject listItem = Instantiate(playerItemPrefab);
            // Activated explicitly so the copy shows even if the prefab is stored inactive.
            listItem.SetActive(true);

            GameObject targetList;

            if (user.GetVariable("team") != null) {
                // Same mapping as the update handler: team 1 to the first list, any other value to
                // the second.
                targetList = user.GetVariable("team").GetIntValue() == 1 ? team1UIList : team2UIList;
            } else {
                targetList = spectatorUIList;
            }
            
            listItem.transform.SetParent(targetList.transform, false);
            PlayerItem playerItem = listItem.GetComponent<PlayerItem>();
            // Always passes a non-null flag, so the new item's name and Id are set; this needs the
            // "ownerId" room variable.
            bool isOwner = lobbyRoom.GetVariable("ownerId").GetIntValue() == user.Id;
            UpdatePlayerItemUI(user, playerItem, isOwner);
        }

        /// <summary>
        /// Called on finalize so the next visit to the screen starts with empty lists.
        /// </summary>
        private void CleanAllPlayerItems()
        {
            var allPlayerObjects = spectatorUIList.GetComponentsInChildren<PlayerItem>().Concat(team1UIList.GetComponentsInChildren<PlayerItem>()).Concat(team2UIList.GetComponentsInChildren<PlayerItem>());
            foreach (PlayerItem child in allPlayerObjects) {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// A null isOwner refreshes only the avatar and level and leaves the name and Id unchanged;
        /// true or false also sets the name style and the Id.
        /// </summary>
        private void UpdatePlayerItemUI(User user, PlayerItem item, bool? isOwner = null)
        {
            Debug.Log("Updating UI stuff.");
            // Reads "avatarType" before the null check on the item, so the variable must exist
            // even when there is no item.
            Debug.Log("Avatar: " + user.GetVariable("avatarType").GetIntValue());

            if (item == null) {
                Debug.Log("Can't work with no player item dude. Abort!");
                return;
            }

            string avatarImageName = null;

            // A value that matches no case leaves the name null, and null is then passed to
            // GetAsset.
            switch (user.GetVariable("avatarType").GetIntValue()) {
                case (int)AvatarType.Striker:
                    avatarImageName = "IconAvatarStrikerSmall";
                    break;

                case (int)AvatarType.Fixer:
                    avatarImageName = "IconAvatarFixerSmall";
                    break;

                case (int)AvatarType.Gunner:
                    avatarImageName = "IconAvatarGunnerSmall";
                    break;

                case (int)AvatarType.Guardian:
                    avatarImageName = "IconAvatarGuardianSmall";
                    break;
            }

            if (isOwner != null) {
                string normalFormat = "{0}";
                // The owner's name is bold and colored; ToUpper runs after formatting, so "ann"
                // becomes "<COLOR=#19B5FEFF><B>ANN</B></COLOR>".
                string ownerFormat = "<color=#19B5FEff><b>{0}</b></color>";

                string format = (bool) isOwner ? ownerFormat : normalFormat;
                item.playerName.text  = String.Format(format, user.Name).ToUpper();

                // The only place an item's Id is set; items that never pass through here with a
                // non-null flag cannot be found by id.
                item.Id = user.Id;
            }

            item.playerImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", avatarImageName);
            item.playerLevel.text = user.GetVariable("avatarLevel").GetIntValue().ToString();
        }

        /// <summary>
        /// Locks all lobby actions while a match runs; the existing button listeners are kept.
        /// </summary>
        private void WatchMode()
        {
            team1Button.interactable = false;
            team2Button.interactable = false;
            changeAvatarButton.interactable = false;
            startButton.gameObject.SetActive(false);

            StaticBar.Instance.SetAllButtonsInteractable(false);
        }

        /// <summary>
        /// Rebuilds every button from the local player's own variables, so it can be called again
        /// after a match ends.
        /// </summary>
        private void NormalMode()
        {
            startButton.GetComponentInChildren<Text>().text = MLManager.GetString("startButton");
            startButton.onClick.RemoveAllListeners();
            startButton.onClick.AddListener(() => {
                StartMatch();
            });

            bool imOwner = lobbyRoom.GetVariable("ownerId").GetIntValue() == Connection.MySelf.Id;
            // Only the room owner sees the start button.
            startButton.gameObject.SetActive(imOwner);

            // Without a team the player gets two join buttons and free avatar change; with a team
            // the player gets one leave button and locked avatar change and bar.
            if (Connection.MySelf.GetVariable("team") == null) {
                team1Button.GetComponentInChildren<Text>().text = MLManager.GetString("joinButton");
                team2Button.GetComponentInChildren<Text>().text = MLManager.GetString("joinButton");
                
                team1Button.onClick.RemoveAllListeners();
                team2Button.onClick.RemoveAllListeners();
                team1Button.onClick.AddListener(() => {
                    JoinTeam(1);
                });
                team2Button.onClick.AddListener(() => {
                    JoinTeam(2);
                });
                
                team1Button.interactable = true;
                team2Button.interactable = true;
                changeAvatarButton.interactable = true;
                StaticBar.Instance.SetAllButtonsInteractable(true);
            } else {
                int team = Connection.MySelf.GetVariable("team").GetIntValue();

                // Any team other than 1 is treated as team 2.
                if (team == 1) {
                    team1Button.GetComponentInChildren<Text>().text = MLManager.GetString("leaveButton");
                    
                    team1Button.interactable = true;
                    team2Button.interactable = false;
                    
                    team1Button.onClick.RemoveAllListeners();
                    team1Button.onClick.AddListener(() => {
                        LeaveTeam();
                    });
                } else {
                    team2Button.GetComponentInChildren<Text>().text = MLManager.GetString("leaveButton");

                    team2Button.interactable = true;
                    team1Button.interactable = false;
                    
                    team2Button.onClick.RemoveAllListeners();
                    team2Button.onClick.AddListener(() => {
                        LeaveTeam();
                    });
                }
                
                changeAvatarButton.interactable = false;
                StaticBar.Instance.SetAllButtonsInteractable(false);
            }
        }


        // Buttons' methods.

        public void ChangeAvatar()
        {
            Hashtable hashtable = new Hashtable();
            // Flag passed to the avatar screen with the "toEditOnly" key.
            hashtable.Add("toEditOnly", true);
            ScreenManager.Instance.GoToScreen(ScreenId.SelectAvatar, hashtable);
        }

        public void JoinTeam(int team)
        {
            SoundGUIManager.Instance.playButtonAudio();
            GameObject targetTeam = team == 1 ? team1UIList : team2UIList;
            // Fullness is judged on the client by counting listed items; exactly 12 counts as
            // full, and the server's own refusal comes back through OnExtensionResponse.
            bool teamIsFull = targetTeam.GetComponentsInChildren<PlayerItem>().Length == 12;
			if (!teamIsFull) {
                SFSObject parameters = new SFSObject();
                // The team number is sent under the key "t".
                parameters.PutInt("t", team);
                Connection.Send(new ExtensionRequest("joinTeam", parameters, lobbyRoom));
            } else {
                new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString("teamIsFull"));
            }
        }

        public void LeaveTeam()
        {
            SoundGUIManager.Instance.playButtonAudio();
            Connection.Send(new ExtensionRequest("leaveTeam", new SFSObject(), lobbyRoom));
        }

        public void StartMatch()
        {
            SoundGUIManager.Instance.playButtonAudio();
            // Each team list needs at least one item; 3 players against 0 shows the empty-team
            // popup instead of sending the request.
            bool anyTeamIsEmtpy = team1UIList.GetComponentsInChildren<PlayerItem>().Length < 1 || team2UIList.GetComponentsInChildren<PlayerItem>().Length < 1;
            if (!anyTeamIsEmtpy) {
                SFSObject parameters = new SFSObject();
                Connection.Send(new ExtensionRequest("startMatch", new SFSObject(), lobbyRoom));
            } else {
                new PopUp.Builder(PopUpType.OneButton, "PopUp").SetMessage(MLManager.GetString("teamIsEmpty")).SetButton(MLManager.GetString("accept"), null).Build();
            }
        }

        public void WatchMatch() 
        {
            SoundGUIManager.Instance.playButtonAudio();
            SFSObject parameters = new SFSObject();

            // Sent with empty parameters; only the target room identifies the match.
            Connection.Send(new ExtensionRequest("watchMatch", new SFSObject(), lobbyRoom));
        }
    }
}
