/*
 * Mirrors the state of a SmartFoxServer conquest lobby room into a Unity screen of player lists,
 * checkpoint icons and a start button. CustomInitialize reads the "serverData" room variable into
 * the title, then FillAllList places each room user into the left or right spectator list by side
 * and draws the team, alternate and checkpoint lists. Update repeats the checkpoint and team
 * redraw every frame from the room variables and applies life values from "ppHp". Server events
 * refresh avatars, show the match result and handle responses to enterMatch and store purchases.
 * Every side decision goes through isUserDefensor, and the child lists cached in Awake are used by
 * all fill methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bravavia;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Bravavia.Utils;

namespace Bravavia
{
    /// <summary>
    /// Overrides the Screen hooks for initialise, finalise, back and the room join, room variable,
    /// user variable and extension response events; all row lists are built from playerItemPrefab
    /// clones parented under cached layout groups.
    /// </summary>
    public class ConquestMatchLobby : Screen
    {
        /// <summary>
        /// Set in CustomInitialize to the upper-cased server name plus a coloured level range and
        /// team size, and cleared in CustomFinalize.
        /// </summary>
        [SerializeField]
        private Text titleText;

        [SerializeField]
        private GameObject teamAttackerContainer;

        /// <summary>
        /// Prefab cloned by FillPopUp under the "CanvasOverlay" object each time a player's details
        /// are shown.
        /// </summary>
        [SerializeField]
        private GameObject PopUpInfoServerUnderAttack;

        [SerializeField]
        private GameObject teamDefenderContainer;

        /// <summary>
        /// Only styled here: Awake gives it the sliced Panel01 sprite.
        /// </summary>
        [SerializeField]
        private GameObject inBattleContainer;
        
        [SerializeField]
        private Text teamAttackerText;
        
        [SerializeField]
        private Text teamDefenderText;
        
        /// <summary>
        /// Spectator panel whose first VerticalLayoutGroup child becomes leftUIList; spectatorRight
        /// feeds rightUIList the same way.
        /// </summary>
        [SerializeField]
        private GameObject spectatorLeft;

        [SerializeField]
        private GameObject spectatorRight;

        /// <summary>
        /// Cloned for every row on the screen: spectators, main team members, alternates and
        /// free-slot placeholders.
        /// </summary>
        [SerializeField]
        private GameObject playerItemPrefab;
        /// <summary>
        /// Cloned once per checkpoint icon, five icons in the normal case.
        /// </summary>
        [SerializeField]
        private GameObject checkPointPrefab;

        [SerializeField]
        private Text VersusText;
        /// <summary>
        /// Heading of the left spectator list, set in FillAllList to the defend or attack caption
        /// according to the local user's side; RightContainerText gets the other caption.
        /// </summary>
        [SerializeField]
        private Text LeftContainerText;
        [SerializeField]
        private Text RightContainerText;


        [SerializeField]
        private Button changeAvatarButton;

        [SerializeField]
        private Button startButton;

        /// <summary>
        /// Cached in Awake: the main attacker rows live in the first VerticalLayoutGroup under
        /// teamAttackerContainer, the alternate rows in the second; the defender fields follow the
        /// same pattern.
        /// </summary>
        private GameObject attackerUIList;
        private GameObject defenderUIList;
        private GameObject alternateAttackerUIList;
        private GameObject alternateDefenderUIList;
        /// <summary>
        /// Left list holds the local user and the players of the local user's side; right list
        /// holds the opposing side, as routed by leftInPanelContent.
        /// </summary>
        private GameObject leftUIList;
        private GameObject rightUIList;
        
        
        /// <summary>
        /// Its HorizontalLayoutGroup child receives the checkpoint icons.
        /// </summary>
        [SerializeField] private GameObject checkpointPanel = null;

        [SerializeField] private Image iconLobby = null;
        [SerializeField] private Text TextAlternate = null;
        /// <summary>
        /// The Image of this line and of lineAlternateDefender is shown only when the server allows
        /// alternates ("mpa" non-zero).
        /// </summary>
        [SerializeField]
        private GameObject lineAlternateAttacker = null;

        [SerializeField]
        private GameObject lineAlternateDefender = null;


        private GameObject checkPointsUIList;

        /// <summary>
        /// The most recent popup built by FillPopUp; closePopUp destroys whatever it references.
        /// </summary>
        private GameObject popUpUnderAttack;


        private UserManager user;
        
        /// <summary>
        /// Local user name, set in FillAllList and used with currentUserFacc to decide which side
        /// the local user is on.
        /// </summary>
        private string currentUserName;

        private string currentFaccName;

        /// <summary>
        /// Local "facc_id"; refreshed in Update, OnRoomVariablesUpdate and OnUserVariablesUpdate
        /// before it is compared, so level labels and side checks follow a faction change.
        /// </summary>
        private int currentUserFacc;

        private string owner_type;

        /// <summary>
        /// True while the two team containers have swapped positions for a defender; lets
        /// FillAllList swap once and swap back once.
        /// </summary>
        private bool panelPositionChange;

        /// <summary>
        /// "mp" from serverData: cap on main rows per side and the N in the NVSN title.
        /// </summary>
        private int maxPlayers;
        
        private int serverLevel;

        /// <summary>
        /// "mpa" from serverData: cap on alternate rows per side; zero hides the alternate lines
        /// and caption.
        /// </summary>
        private int maxPlayersAlternate;

        /// <summary>
        /// Free attacker slot rows added in the latest FillDefendersAttackers pass, plus any
        /// alternate attacker slots; a remote non-defender with zero here gets the start button
        /// disabled.
        /// </summary>
        private int slots;

        /// <summary>
        /// Either "DEFENDERS" or "ATTACKERS", chosen from the local user's side; the routing code
        /// compares against these exact strings to pick leftUIList or rightUIList.
        /// </summary>
        private string leftInPanelContent;

        private string rightPanelContent;

        /// <summary>
        /// Read from "stpid", "stpdes" and "sn" in serverData; serverName is upper-cased into the
        /// title.
        /// </summary>
        private int serverType;
        private string serverTypeName;
        private string serverName;
        /// <summary>
        /// Copied from the local user's "avatarLevel" variable when buying a remote attack.
        /// </summary>
        private int avatarLevel;
        /// <summary>
        /// Set once "matchResult" arrives; from then on OnRoomJoin no longer loads the arena for a
        /// game room.
        /// </summary>
        private bool isBattleFinished;
        /// <summary>
        /// Set in FillAllList when the local user is a defender; combined with serverHasNoOwner to
        /// choose the result message.
        /// </summary>
        private bool amIDefensor;
        /// <summary>
        /// Set by isUserDefensor whenever "ownerName" is null; nothing in this class sets it back
        /// to false.
        /// </summary>
        private bool serverHasNoOwner;


        /// <summary>
        /// Room group that marks the lobby room among all joined rooms.
        /// </summary>
        public const string GroupId = "conquestLobby";

        /// <summary>
        /// Raised by OnBack just before the leave request is sent.
        /// </summary>
        private bool BackPressed;

        /// <summary>
        /// Recomputed on every access: of the joined rooms in the lobby group, the one with the
        /// highest Id, or null when none is joined. With lobby rooms of Id 12 and 15 joined, 15 is
        /// returned.
        /// </summary>
        private Room ConquestlobbyRoom
        {
            get
            {
                return Connection.JoinedRooms.Where(r => r.GroupId == GroupId).OrderByDescending(x => x.Id).FirstOrDefault();
            }
        }
        protected override void CustomInitialize()
        {
            // Without a lobby room nothing can be drawn, so the screen leaves at once.
            if (ConquestlobbyRoom == null) {
                BackButton.BackImmediately();
                return;
            }

            // Null when the room lacks "serverData"; the branch below tests the same condition, so
            // the object is only read when present.
            ISFSObject serverData = ConquestlobbyRoom.ContainsVariable("serverData") ? ConquestlobbyRoom.GetVariable("serverData").GetSFSObjectValue() : null; 

           
            if (ConquestlobbyRoom.ContainsVariable("serverData")) {

                maxPlayers = serverData.GetInt("mp");
                maxPlayersAlternate = serverData.GetInt("mpa");
			
                Debug.Log("maxPlayersAlternate-->" + maxPlayersAlternate);
                serverLevel = serverData.GetInt("slvl");

                serverType = serverData.GetInt("stpid");
                serverTypeName = serverData.GetUtfString("stpdes");
                serverName = serverData.GetUtfString("sn");
				
                string format = "{0}<color='#99FFFF'>{1}</color>";
                // With name alpha, level text L, "slvl" 10 and "mp" 3 the title reads ALPHA
                // followed by the coloured span " (L: 1-10) 3VS3"; the lower level bound is always
                // 1.
                titleText.text = string.Format(format,serverName.ToUpper(), " (" + MLManager.GetString("Level").ToUpper() + ": " + 1 + "-" + serverLevel + ") " + maxPlayers + "VS" + maxPlayers);
			
			
                // No alternates allowed, so both alternate divider lines and their caption are
                // hidden; otherwise they are shown again, which matters when the screen is reused
                // for another server.
                if (maxPlayersAlternate==0) {
                    lineAlternateAttacker.GetComponent<Image>().enabled = false;
                    lineAlternateDefender.GetComponent<Image>().enabled = false;
                    TextAlternate.enabled = false;
                }
                else {
                    lineAlternateAttacker.GetComponent<Image>().enabled = true;
                    lineAlternateDefender.GetComponent<Image>().enabled = true;
                    TextAlternate.enabled = true;
                }
            } else {
                // Fallback title when the room carries no server settings; maxPlayers and
                // maxPlayersAlternate keep their previous values in that case.
                titleText.text = MLManager.GetString("ServerAttack"); 
            }
            // Runs after the settings are read because the slot and alternate logic inside depends
            // on maxPlayers and maxPlayersAlternate.
            FillAllList(); 
        }

        /// <summary>
        /// Caches the list containers and applies sprites and localized captions once per
        /// component.
        /// </summary>
        void Awake()
        {
            leftUIList = spectatorLeft.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            rightUIList = spectatorRight.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            // GetComponentsInChildren also searches the container itself, so the hierarchy must
            // yield the main list first and the alternate list second, and at least two groups
            // must exist or indexing throws.
            attackerUIList = teamAttackerContainer.GetComponentsInChildren<VerticalLayoutGroup>()[0].gameObject;
            defenderUIList = teamDefenderContainer.GetComponentsInChildren<VerticalLayoutGroup>()[0].gameObject;
            alternateAttackerUIList = teamAttackerContainer.GetComponentsInChildren<VerticalLayoutGroup>()[1].gameObject;
            alternateDefenderUIList = teamDefenderContainer.GetComponentsInChildren<VerticalLayoutGroup>()[1].gameObject;
            
            // Sliced image type lets the shared button sprite stretch to each button's size by
            // nine-slice scaling.
            changeAvatarButton.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
            changeAvatarButton.GetComponent<Image>().type = Image.Type.Sliced;
            startButton.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Button01");
            startButton.GetComponent<Image>().type = Image.Type.Sliced;

            // Checkpoint icons are parented to this horizontal group by the checkpoint fill
            // methods.
            checkPointsUIList = checkpointPanel.GetComponentInChildren<HorizontalLayoutGroup>().gameObject;
            
            spectatorLeft.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
            spectatorLeft.GetComponent<Image>().type = Image.Type.Sliced;
            spectatorRight.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
            spectatorRight.GetComponent<Image>().type = Image.Type.Sliced;
            inBattleContainer.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
            inBattleContainer.GetComponent<Image>().type = Image.Type.Sliced;
            
            startButton.GetComponentInChildren<Text>().text = MLManager.GetString("startButton");
            changeAvatarButton.GetComponentInChildren<Text>().text = MLManager.GetString("changeAvatarButton");
            TextAlternate.GetComponentInChildren<Text>().text = MLManager.GetString("textAlternate");
            teamAttackerText.GetComponentInChildren<Text>().text = MLManager.GetString("attackers");
            teamDefenderText.GetComponentInChildren<Text>().text = MLManager.GetString("defenders");
            
        }

        /// <summary>
        /// Builds the checkpoint icons only when none exist yet; later colour changes are handled
        /// by FillCheckPointsConquersUpdate. The first "lost" icons take one colour and the rest up
        /// to five take the other, and the colours swap with the viewer's side. With lost 2, a
        /// defender sees red, red, cyan, cyan, cyan and an attacker sees cyan, cyan, red, red, red.
        /// With lost above five, that many first-colour icons are made and no second-colour ones.
        /// </summary>
        public void FillCheckPoint(ISFSObject checks)
        {
            int lost = checks.GetInt("lost");
            int total = checks.GetInt("total");
            CheckItem[] checks2 = checkPointsUIList.GetComponentsInChildren<CheckItem>();
            if (checks2.Length == 0) {
                for (int i = 0; i < lost; i++) {
                    GameObject newPlayer = Instantiate(checkPointPrefab) as GameObject;
                    newPlayer.SetActive(true);
                    newPlayer.transform.SetParent(checkPointsUIList.transform, false);
                    CheckItem item = newPlayer.GetComponent<CheckItem>();
                    if (isUserDefensor(currentUserName, currentUserFacc)) {
                        item.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerRed");
                    }
                    else {
                        item.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerCyan");
                    }
                }
                for (int i = lost; i < 5; i++) {
                    GameObject newPlayer = Instantiate(checkPointPrefab) as GameObject;
                    newPlayer.SetActive(true);
                    newPlayer.transform.SetParent(checkPointsUIList.transform, false);
                    CheckItem item = newPlayer.GetComponent<CheckItem>();
                    if (isUserDefensor(currentUserName, currentUserFacc)) {
                        item.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerCyan");
                    }
                    else {
                        item.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerRed");
                    }
                }
            }
        }
        
        /// <summary>
        /// Polls the lobby room every frame instead of waiting for events, redrawing checkpoints,
        /// team lists and life bars; any exception is logged and the rest of that frame's work is
        /// skipped.
        /// </summary>
        public void Update() {
            
            Debug.Log("UPDATE RUNNIG");
            try  {
                if (ConquestlobbyRoom != null)
                {
                    // Refreshed first because isUserDefensor, the level labels and the checkpoint
                    // colours below all depend on the local faction.
                    currentUserFacc =  Connection.MySelf.GetVariable("facc_id").GetIntValue();
                    if (ConquestlobbyRoom.GetVariable("checkpoints") != null)
                    {
                        ISFSObject checks = ConquestlobbyRoom.GetVariable("checkpoints").GetSFSObjectValue();
                        // Safe to call each frame: it creates icons only when the list is empty
                        // and otherwise just recolours.
                        FillCheckPointsConquersUpdate(checks);
                    }
                    if (ConquestlobbyRoom.GetVariable("players") != null)
                    {
                        ISFSArray players = ConquestlobbyRoom.GetVariable("players").GetSFSArrayValue();
                        // Rebuilds the team, alternate and free-slot rows from the "players" array
                        // and the slot variables.
                        FillDefendersAttackers(players);
                    }
                
                    // Runs after FillDefendersAttackers in the same frame, so for every row listed
                    // here the hp-based colour and visible bar override the white or red set by
                    // the disable methods.
                    if (ConquestlobbyRoom.ContainsVariable("ppHp"))
                    {
                        ISFSArray pHp = ConquestlobbyRoom.GetVariable("ppHp").GetSFSArrayValue();
                        if (pHp.Size() == 0)
                        {
                            Debug.Log("ppHp Empty");
                        }
                    
                        // Each entry carries "id" and "hp"; the row with that Id is looked up in
                        // all four team lists independently, so a player in more than one list is
                        // updated in each.
                        foreach (ISFSObject data in pHp)
                        {
                            PlayerItem item = attackerUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == data.GetInt("id")).FirstOrDefault();
                            if (item != null)  {
                                item.barContainer.enabled = true;
                                item.lifeBar.enabled = true;
                                // fillAmount is clamped by Unity to 0..1, so hp 0.35 fills 35% of
                                // the bar and white stays on the name; an hp within float.Epsilon
                                // of zero turns the name red.
                                item.lifeBar.fillAmount = data.GetFloat("hp");
                                if (Math.Abs(data.GetFloat("hp")) < float.Epsilon) {
                                    item.playerName.color = Color.red;
                                } else {
                                    item.playerName.color = Color.white;    
                                }
                            }
                        
                            PlayerItem item2 = defenderUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == data.GetInt("id")).FirstOrDefault();
                            if (item2 != null)
                            {
                                item2.barContainer.enabled = true;
                                item2.lifeBar.enabled = true;
                                item2.lifeBar.fillAmount = data.GetFloat("hp");
                                if (Math.Abs(data.GetFloat("hp")) < float.Epsilon)   {
                                    item2.playerName.color = Color.red;
                                } else {
                                    item2.playerName.color = Color.white;    
                                }
                                
                            }
                            
                            PlayerItem item3 = alternateAttackerUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id  == data.GetInt("id")).FirstOrDefault();
                            if (item3 != null)
                            {
                                item3.barContainer.enabled = true;
                                item3.lifeBar.enabled = true;
                                item3.lifeBar.fillAmount = data.GetFloat("hp");
                                if (Math.Abs(data.GetFloat("hp")) < float.Epsilon)  {
                                    item3.playerName.color = Color.red;
                                } else {
                                    item3.playerName.color = Color.white;    
                                }
                            }
                        
                            PlayerItem item4 = alternateDefenderUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == data.GetInt("id")).FirstOrDefault();
                            if (item4 != null) {
                                item4.barContainer.enabled = true;
                                item4.lifeBar.enabled = true;
                                item4.lifeBar.fillAmount = data.GetFloat("hp");
                                if (Math.Abs(data.GetFloat("hp")) < float.Epsilon) {
                                    item4.playerName.color = Color.red;
                                } else {
                                    item4.playerName.color = Color.white;    
                                }
                            }
                        }
                    
                    }
                    
                    
                }
                else {
                    // The lobby room is gone, so the screen shows the spinner for a second and
                    // backs out.
                    StartCoroutine(DelayToBack());
                }



            } catch (Exception ex) {
                Debug.Log("ERROR OnUpdate " + ex.Message);
            }

        }
        /// <summary>
        /// Joining a game room before a result has arrived moves the player into the arena scene;
        /// joining another lobby-group room changes nothing.
        /// </summary>
        public override void OnRoomJoin(BaseEvent evt)
        {
            Room newRoom = (SFSRoom) evt.Params["room"];
            if (newRoom.IsGame && !isBattleFinished) {
                SceneManager.LoadScene("ChargeArena");
            } else {
                if (newRoom.GroupId == GroupId) {
                }
            }
        }

        /// <summary>
        /// Same layout rule as FillCheckPoint for the first build; once icons exist it recolours
        /// them in place by index, so a changed "lost" count moves the colour boundary. Recolouring
        /// reads indexes 0 to 4 and beyond "lost", so it expects at least five icons, which the
        /// first build makes whenever lost is at most five.
        /// </summary>
        public void FillCheckPointsConquersUpdate(ISFSObject checks)
        {
            int lost = checks.GetInt("lost");
            int total = checks.GetInt("total");
            CheckItem[] checks2 = checkPointsUIList.GetComponentsInChildren<CheckItem>();
            if (checks2.Length == 0)
            {
                for (int i = 0; i < lost; i++)
                {
                    GameObject newPlayer = Instantiate(checkPointPrefab) as GameObject;
                    newPlayer.SetActive(true);
                    newPlayer.transform.SetParent(checkPointsUIList.transform, false);
                    CheckItem item = newPlayer.GetComponent<CheckItem>();
                    if (isUserDefensor(currentUserName, currentUserFacc))
                    {
                        item.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerRed");
                    }
                    else
                    {
                        item.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerCyan");
                    }
                }
                for (int i = lost; i < 5; i++)
                {
                    GameObject newPlayer = Instantiate(checkPointPrefab) as GameObject;
                    newPlayer.SetActive(true);
                    newPlayer.transform.SetParent(checkPointsUIList.transform, false);
                    CheckItem item = newPlayer.GetComponent<CheckItem>();

                    if (isUserDefensor(currentUserName, currentUserFacc))
                    {
                        item.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerCyan");
                    }
                    else
                    {
                        item.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerRed");
                    }
                }
            }
            else
            {
                // Icons below "lost" get the lost colour for the viewer's side, red for a defender
                // and cyan for an attacker.
                for (int i = 0; i < lost; i++)
                {
                    if (isUserDefensor(currentUserName, currentUserFacc))
                    {
                        checks2[i].checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerRed");
                    }
                    else
                    {
                        checks2[i].checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerCyan");
                    }
                }
                for (int i = lost; i < 5; i++)
                {
                    if (isUserDefensor(currentUserName, currentUserFacc))
                    {
                        checks2[i].checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerCyan");
                    }
                    else
                    {
                        checks2[i].checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconServerRed");
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every generated row and checkpoint icon so the next opening of the screen
        /// starts from empty lists; errors are logged and stop the clean-up.
        /// </summary>
        private void CleanAllPlayerItems()
        {
            try {

            // Each sequence joins one spectator panel with all four team lists; the arrays are
            // collected now, before any Destroy runs, and Destroy itself is deferred to the end of
            // the frame.
            IEnumerable<PlayerItem> spectatorLeftPlayerItems = spectatorLeft.GetComponentsInChildren<PlayerItem>().Concat(attackerUIList.GetComponentsInChildren<PlayerItem>()).Concat(defenderUIList.GetComponentsInChildren<PlayerItem>()).Concat(alternateAttackerUIList.GetComponentsInChildren<PlayerItem>()).Concat(alternateDefenderUIList.GetComponentsInChildren<PlayerItem>());
            IEnumerable<PlayerItem> spectatorRightPlayerItems = spectatorRight.GetComponentsInChildren<PlayerItem>().Concat(attackerUIList.GetComponentsInChildren<PlayerItem>()).Concat(defenderUIList.GetComponentsInChildren<PlayerItem>()).Concat(alternateAttackerUIList.GetComponentsInChildren<PlayerItem>()).Concat(alternateDefenderUIList.GetComponentsInChildren<PlayerItem>());

                CheckItem[] checkItem = checkPointsUIList.GetComponentsInChildren<CheckItem>();
                
            if (checkItem != null)
            {
                foreach (CheckItem item in checkItem)
                {
                    Destroy(item.gameObject);
                }
            }
            if (spectatorLeftPlayerItems != null)
            {
                foreach (PlayerItem playerItem in spectatorLeftPlayerItems)
                {
                    Destroy(playerItem.gameObject);
                }
            }
            if (spectatorRightPlayerItems != null)
            {
                foreach (PlayerItem playerItem in spectatorRightPlayerItems)
                {
                    Destroy(playerItem.gameObject);
                }
                }

            }
            catch (Exception ex)
            {
                Debug.Log("ERROR Cleaning items-->" + ex.Message);

            }

           }

        /// <summary>
        /// Greys the name of every spectator row, left or right, whose Id equals playerId; the row
        /// is kept, only its colour changes.
        /// </summary>
        private void hideUserThatEnterBattle(int playerId, ISFSArray playerData)
        {
            PlayerItem[] spectatorLeftPlayerItems = spectatorLeft.GetComponentsInChildren<PlayerItem>();
            PlayerItem[] spectatorRightPlayerItems = spectatorRight.GetComponentsInChildren<PlayerItem>();

          
            if (spectatorLeftPlayerItems != null)
            {
                foreach (PlayerItem playerItem in spectatorLeftPlayerItems)
                {
                    if (playerItem.Id == playerId)
                    {
                        playerItem.playerName.color = Color.gray;
                    }

                }
            }
            if (spectatorRightPlayerItems != null)
            {
                foreach (PlayerItem playerItem in spectatorRightPlayerItems)
                {
                    if (playerItem.Id == playerId)
                    {
                        playerItem.playerName.color = Color.gray;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a grey spectator row for a player coming back from battle, unless a row with that
        /// Id or name is already in either spectator list. The side from isUserDefensor, compared
        /// with leftInPanelContent, picks the list.
        /// </summary>
        private void showUserThatLeftBattle(ISFSObject user)
        {

           if (!isUserOnPanel2(user.GetInt("id"), user.GetUtfString("name")))
            {
                Debug.Log("ADDING TO PANEL USER THAT DIED-->" + user.GetUtfString("name"));

                GameObject newPlayer = Instantiate(playerItemPrefab) as GameObject;
                if (isUserDefensor(user.GetUtfString("name"), user.GetInt("factionId")))
                {
                    if (leftInPanelContent.Equals("DEFENDERS")){
                        newPlayer.transform.SetParent(leftUIList.transform, false);
                    }else{
                        newPlayer.transform.SetParent(rightUIList.transform, false);
                    }
                }
                else
                {
                    if (leftInPanelContent.Equals("ATTACKERS"))
                    {
                        newPlayer.transform.SetParent(leftUIList.transform, false);
                    }
                    else
                    {
                        newPlayer.transform.SetParent(rightUIList.transform, false);

                    }
                }
                newPlayer.SetActive(true);
                PlayerItem item = newPlayer.GetComponent<PlayerItem>();
                item.playerName.text = user.GetUtfString("name").ToUpper();

                item.Id = user.GetInt("id");
                item.remotePlayerImage.enabled = false;
                item.playerName.color = Color.gray;
                item.barContainer.enabled = false;
                item.lifeBar.enabled = false;
                // Runs after the grey colour is set; UpdatePlayerItemUI does not touch the colour,
                // but it does re-decide the remote icon, so a remote attacker still gets it shown.
                UpdatePlayerItemUI(user, item);
            }

        }

        /// <summary>
        /// Scans every entry and returns true if any "id" equals playerId; an empty array gives
        /// false.
        /// </summary>
        private bool isUserInBattle(ISFSArray playerData, int playerId)
        {
            bool isUser = false;

            foreach (ISFSObject user in playerData)
            {
                if (playerId == user.GetInt("id"))
                {
                    isUser = true;
                }
            }
            return isUser;
        }
        /// <summary>
        /// True when a row with this Id is in either spectator panel; each loop stops at its first
        /// match.
        /// </summary>
        private bool isUserOnPanelList(int userId)
        {
            
            PlayerItem[] spectatorRightPlayers = spectatorRight.GetComponentsInChildren<PlayerItem>();
            PlayerItem[] spectatorLeftPlayers = spectatorLeft.GetComponentsInChildren<PlayerItem>();
            bool isInPanel = false;
            foreach (PlayerItem user in spectatorRightPlayers)
            {
                if (userId == user.Id)
                {
                   
                    isInPanel = true;
                    break;
                }
            }

            foreach (PlayerItem user in spectatorLeftPlayers)
            {
                if (userId == user.Id)
                {
                    
                    isInPanel = true;
                    break;
                }
            }

            return isInPanel;
        }

        /// <summary>
        /// Leaves the lobby room on the server; this method performs no navigation itself.
        /// </summary>
        public override void OnBack()
        {
            BackPressed = true;
            
            Connection.Send(new LeaveRoomRequest(ConquestlobbyRoom));
        }

        /// <summary>
        /// Clearing here means a later CustomInitialize rebuilds every list from fresh room data
        /// instead of stacking rows on old ones.
        /// </summary>
        protected override void CustomFinalize()
        {
            titleText.text = string.Empty;
            CleanAllPlayerItems();		
        }

        /// <summary>
        /// Reacts only to "matchResult". A "win" shows serverDefended to a defender of an owned
        /// server and serverLost to everyone else; any other value shows serverLost to defenders or
        /// on an ownerless server and server_hacked to attackers of an owned server.
        /// </summary>
        public override void OnRoomVariablesUpdate(BaseEvent evt) {
            currentUserFacc =  Connection.MySelf.GetVariable("facc_id").GetIntValue();
            Room room = (Room)evt.Params["room"];
            ArrayList changedVars = (ArrayList)evt.Params["changedVars"];
            if (changedVars.Contains("matchResult")) {
                // Set before the popup so that a game room joined meanwhile no longer triggers the
                // arena load in OnRoomJoin.
                isBattleFinished = true;
                string matchResult = room.GetVariable("matchResult").GetStringValue();
                String Message = String.Empty;
                if (matchResult.Equals("win")) {
                    if (amIDefensor && !serverHasNoOwner) {
                        Message = MLManager.GetString("serverDefended");
                    }
                    else {
                        Message = MLManager.GetString("serverLost");
                    }
                }
                else {
                    if (amIDefensor || serverHasNoOwner) {
                        Message = MLManager.GetString("serverLost");
                    }
                    else {
                        Message = MLManager.GetString("server_hacked");
                    }
                }

                GameObject matchButton = new PopUp.Builder(PopUpType.OneButton, "MatchResult")
                    .SetMessage(Message).SetButton(MLManager.GetString("accept"), delegate {
                        // Leaving waits until the player accepts the result popup.
                        StartCoroutine(DelayToBack());
                    }).Build();
            }
        }
        /// <summary>
        /// Counts entries whose "userName" and "factionId" isUserDefensor classifies as attackers;
        /// an empty array gives 0.
        /// </summary>
        private int countAttackerOnBattle(ISFSArray dataArray)
        {
            int attackerNumber = 0;

            foreach (ISFSObject data in dataArray)
            {
                if (!isUserDefensor(data.GetUtfString("userName"), data.GetInt("factionId")))
                {
                    attackerNumber++;
                }
            }
            return attackerNumber;
        }

        /// <summary>
        /// Rebuilds the main, alternate and free-slot rows for both sides and sets the start
        /// button; called every frame from Update and once from FillAllList. "players" entries are
        /// split by side first; the room's slot arrays then drive the row counts and contents, and
        /// room user counts decide how many free slots are drawn.
        /// </summary>
        public void FillDefendersAttackers(ISFSArray dataArray)
        {
           ISFSArray attackersData = new SFSArray();
           ISFSArray defendersData = new SFSArray();
           int attackerNumber = 0;
          int defendersNumber = 0;

           // Split by "userName" and "factionId"; attackersData and defendersData later decide
           // which battle rows stay white or turn red.
           foreach (ISFSObject data in dataArray)
           {
               if (isUserDefensor(data.GetUtfString("userName"), data.GetInt("factionId")))
               {
                   defendersData.AddSFSObject(data);
               }
               else
               {
                   attackersData.AddSFSObject(data);
               }

           }

           // Snapshot taken before any resizing, used only to decide whether the lists need to be
           // resized.
           PlayerItem[] attackers = attackerUIList.GetComponentsInChildren<PlayerItem>();
           PlayerItem[] defenders = defenderUIList.GetComponentsInChildren<PlayerItem>();
           PlayerItem[] alternateAttackers = alternateAttackerUIList.GetComponentsInChildren<PlayerItem>();
           PlayerItem[] alternateDefenders = alternateDefenderUIList.GetComponentsInChildren<PlayerItem>();
           if (ConquestlobbyRoom == null)
           {
               StartCoroutine(DelayToBack());

           }
          ISFSArray attackersInBattle = new SFSArray();
           ISFSArray defendersInBattle = new SFSArray();
           // When "slotsTakenAttackers" holds a value both slot arrays are read together;
           // otherwise both stay empty and every main row is trimmed away.
           if (!ConquestlobbyRoom.GetVariable("slotsTakenAttackers").IsNull())
           {
               attackersInBattle = ConquestlobbyRoom.GetVariable("slotsTakenAttackers").GetSFSArrayValue();
               defendersInBattle = ConquestlobbyRoom.GetVariable("slotsTakenDefenders").GetSFSArrayValue();
           }
          ISFSArray alternateAttackersData = new SFSArray();
           ISFSArray alternateDefendersData = new SFSArray();
           if (!ConquestlobbyRoom.GetVariable("alternatePlayersAttacker").IsNull())
           {
               alternateAttackersData = ConquestlobbyRoom.GetVariable("alternatePlayersAttacker").GetSFSArrayValue();
               alternateDefendersData = ConquestlobbyRoom.GetVariable("alternatePlayersDefender").GetSFSArrayValue();
           }
           // A size mismatch resizes the main attacker list to the battle count, capped at
           // maxPlayers; free-slot rows left from the previous frame also cause this, so the list
           // is trimmed back each frame before slots are added again.
           if (attackers.Length != attackersInBattle.Size())
           {
               Debug.Log("FIRST TIME ATTACKERS");

               attackerNumber = 1;
               FillPlayers(attackersInBattle, attackerNumber);
           }
           // Resizes the alternate attacker list only when no existing alternate row label matches
           // any alternate's upper-cased name.
           if (!isAlternateUserOnPanel(alternateAttackersData,1) && alternateAttackersData.Size() > 0)
           {
               Debug.Log("alternatePlayersAttacker enter-->" + alternateAttackers.Length);

               FillPlayersAlternate(alternateAttackersData, 1);
           }

           if (alternateAttackersData.Size() > 0)
           {

               // Re-read after resizing; rows destroyed this frame were detached from the list, so
               // only live rows are counted, and the fill runs only when there is exactly one row
               // per alternate.
               alternateAttackers = alternateAttackerUIList.GetComponentsInChildren<PlayerItem>().Where(x => x != null && x.isActiveAndEnabled).ToArray();
               if (alternateAttackers.Length == alternateAttackersData.Size()) {
                   for (int i = 0; i < alternateAttackersData.Size(); i++) {
                       Debug.Log("UpdatePlayerAlternateItemUI");
                       hideUserThatEnterBattle(alternateAttackersData.GetSFSObject(i).GetInt("id"), dataArray);
                       int index = attackersData.Size() - maxPlayers;
                       // Row i receives alternate entry i, so row order follows the server array
                       // order.
                       UpdatePlayerAlternateItemUI((ISFSObject)alternateAttackersData.GetSFSObject(i), alternateAttackers[i]);

                   }

                   // Colours alternate rows by whether each alternate is still among the attackers
                   // in "players".
                   disableAlternateAttacker(attackersData);

               }
           }

           // Same pattern for the main attacker list: re-read live rows and fill only when the row
           // count equals the battle count.
           attackers = attackerUIList.GetComponentsInChildren<PlayerItem>().Where(x => x != null && x.isActiveAndEnabled).ToArray();
           if (attackers.Length == attackersInBattle.Size())
                   {
                       for (int i = 0; i < attackersInBattle.Size(); i++)
                       {
                    Debug.Log("slotsTakenAttackers--" + attackersInBattle.GetSFSObject(i).GetUtfString("name"));

                   hideUserThatEnterBattle(attackersInBattle.GetSFSObject(i).GetInt("id"), dataArray);
                          
                           UpdatePlayerItemUI(attackersInBattle.GetSFSObject(i), attackers[i]);

                       }

                       disableAttackersThatDead(attackersData);

                   }
           // Defender side repeats the attacker steps with the defender lists and slot arrays.
           if (defenders.Length != defendersInBattle.Size())
           {
               Debug.Log("FIRST TIME DEFENDERS");
               attackerNumber = 2;

               FillPlayers(defendersInBattle, attackerNumber);
           }
           if (!isAlternateUserOnPanel(alternateDefendersData, 2) && alternateDefendersData.Size() >0)
           {
               Debug.Log("alternatePlayersAttacker enter");
               FillPlayersAlternate(alternateDefendersData, 2);
           }

           if (alternateDefendersData.Size() > 0)
           {
               alternateDefenders = alternateDefenderUIList.GetComponentsInChildren<PlayerItem>().Where(x => x != null && x.isActiveAndEnabled).ToArray();
               Debug.Log("alternatePlayersDefender enter");

               if (alternateDefendersData.Size() == alternateDefenders.Length)
               {
                   for (int i = 0; i < alternateDefendersData.Size(); i++)
                   {

                       hideUserThatEnterBattle(alternateDefendersData.GetSFSObject(i).GetInt("id"), dataArray);
                       int index = attackersData.Size() - maxPlayers; ;
                       UpdatePlayerAlternateItemUI((ISFSObject)alternateDefendersData.GetSFSObject(i), alternateDefenders[i]);

                   }

                   disableAlternateDefender(defendersData);
               }
           }
           defenders = defenderUIList.GetComponentsInChildren<PlayerItem>().Where(x => x != null && x.isActiveAndEnabled).ToArray();

           if (defendersInBattle.Size() == defenders.Length)
           {
               for (int i = 0; i < defendersInBattle.Size(); i++)
               {
                   Debug.Log("slotsTakenDefenders enter");

                   // The remote icon is hidden first, and UpdatePlayerItemUI then hides it again
                   // for entries that isUserDefensor treats as defenders.
                   defenders[i].remotePlayerImage.enabled = false;
                   hideUserThatEnterBattle(defendersInBattle.GetSFSObject(i).GetInt("id"), dataArray);

                   UpdatePlayerItemUI(defendersInBattle.GetSFSObject(i), defenders[i]);

               }
               disableDefendersThatDead(defendersData);

           }
           string serverOwnerName = string.Empty;
           if (ConquestlobbyRoom == null)
           {
               StartCoroutine(DelayToBack());

           }
           // Owner faction and owner name define who counts as a defender among the room's users;
           // a user matching either is a defender, every other user an attacker.
           int serverOwner = ConquestlobbyRoom.GetVariable("serverOwner").GetIntValue();
           if (!ConquestlobbyRoom.GetVariable("ownerName").IsNull()) {
               serverOwnerName = ConquestlobbyRoom.GetVariable("ownerName").GetStringValue();
           }
           defendersNumber = ConquestlobbyRoom.UserList.Where(x => x.GetVariable("facc_id").GetIntValue() == serverOwner || x.Name.Equals(serverOwnerName)).Count();
           attackerNumber = ConquestlobbyRoom.UserList.Where(x => x.GetVariable("facc_id").GetIntValue() != serverOwner && !x.Name.Equals(serverOwnerName)).Count();
           int minUsers = defendersNumber;
           int remoteUsers = getRemoteUserQuatity();
          
               if (minUsers >= 1)
               {
                   // Simplifies to the number of attackers in battle, so free slots are appended
                   // after the filled rows.
                   int index = maxPlayers- (maxPlayers- attackersInBattle.Size());
                   // Free attacker slots run from the filled count up to defenders present plus
                   // one, capped at maxPlayers. With maxPlayers 3, two defenders in the room and
                   // one attacker in battle, slots 1 and 2 are added with Ids 101 and 102, and
                   // slots becomes 2. With no defenders in the room, slots keeps its previous
                   // value.
                   slots = addSlots(1, minUsers + 1, index);
               }
               // Enough defenders present for the remote users means the button is always enabled.
               if (minUsers >= remoteUsers)
               {
                   startButton.interactable = true;

               }
               else
               {
                   Debug.Log("Slots "+ slots);
                   int totalSlots = maxPlayers + maxPlayersAlternate;
                   int roomSlots = attackersInBattle.Size() + alternateAttackersData.Size();
                   // A remote non-defender with no free slot who is not already in any battle list
                   // may start only when main attacker slots are full, the "players" data lists
                   // fewer than maxPlayers attackers, and main plus alternate attackers in battle
                   // are below the total. With mp 3, mpa 2, 3 attackers in battle, 1 alternate and
                   // 2 attackers in "players": 3>=3, 2<3 and 4<5, so the button is enabled.
                   if(!isUserDefensor(currentUserName, currentUserFacc) && IsRemoteUser(currentUserName) && slots==0 && !wasUserOnBattle()) {
                       if (attackersInBattle.Size() >=maxPlayers && attackersData.Size()< maxPlayers && roomSlots < totalSlots) {
                           startButton.interactable = true;
                       } else {
                           startButton.interactable = false;   
                       }
                   
                   }
                   else {
                       startButton.interactable = true;
                   }
               }

           // Both branches fill the defender list with free slots from the filled count up to
           // maxPlayers, since an empty battle gives an index of 0 either way.
           if (defendersInBattle.Size() > 0)
           {
               int index = maxPlayers- (maxPlayers- defendersInBattle.Size());
               addSlots(2, maxPlayers  , index );
           }
           else
           {
               addSlots(2, maxPlayers, 0);
           }
           // Alternate attacker slots open only once every main attacker slot is taken.
           if (attackersInBattle.Size()>=maxPlayers ) {
				int currentSlots=0;
			
               // Exactly maxPlayers defenders and no alternates yet gives a single alternate slot.
               if (defendersNumber==maxPlayers && alternateAttackersData.Size()==0)  {
				
                   currentSlots = addSlotsAlternate(1, 1 ,0);
                   slots =slots+ currentSlots;	 
               		Debug.Log("ADD 1 SLOT ALTERNATE");
               } else if (defendersNumber > maxPlayers) {
                   // Simplifies to the current alternate count. With mp 3, mpa 2, five defenders
                   // and no alternates, the limit is 5-3+1=3, capped to 2, so two alternate slots
                   // are added and counted into slots.
                   int index = maxPlayersAlternate - (maxPlayersAlternate - alternateAttackersData.Size());
                   int minUsersAlternate = defendersNumber - maxPlayers;
                   currentSlots = addSlotsAlternate(1, minUsersAlternate + 1, index);
                   slots = slots + currentSlots;
                   Debug.Log("ADD MORE SLOTS ALTERNATE");
               }
           }
           // Defender alternates always get free slots up to maxPlayersAlternate after the
           // existing ones.
           if (defendersInBattle.Size() > 0)
           {
               int index = maxPlayersAlternate - (maxPlayersAlternate - alternateDefendersData.Size());

               addSlotsAlternate(2, maxPlayersAlternate, index);
           }
           else
           {
               addSlotsAlternate(2, maxPlayersAlternate, 0);
           }
        }

        /// <summary>
        /// Resizes the main attacker list (type 1) or defender list (any other type) to the player
        /// count capped at maxPlayers; new rows are blank clones that the caller fills. Growth
        /// parents rows only for types 1 and 2.
        /// </summary>
        public void FillPlayers(ISFSArray players, int type)
        {
            PlayerItem[] playersUI;
            if (type == 1)
            {
                playersUI = attackerUIList.GetComponentsInChildren<PlayerItem>();

            }
            else
            {
                playersUI = defenderUIList.GetComponentsInChildren<PlayerItem>();

            }
            int playerSize = players.Size();
            if (players.Size() > maxPlayers)
            {
                playerSize = maxPlayers;
            }
            if (playersUI.Length > playerSize)
            {
                // Removal walks from index Length-playerSize-1 down to 0, so the first rows are
                // destroyed and the last playerSize rows survive: with 5 rows and 2 players, rows
                // 0 to 2 go and rows 3 and 4 stay.
                int index = playersUI.Length - playerSize;
                while (index > 0)
                {
                    GameObject current = playersUI[--index].gameObject;
                    if (current != null)
                    {
                        Destroy(current);
                        // Destroy only takes effect at the end of the frame, so detaching the row
                        // at once keeps it out of the GetComponentsInChildren calls that follow in
                        // the same frame.
                        current.gameObject.transform.SetParent(null, false);
                    }

                }
            }
            else
            {
                // draw
                for (int i = playerSize - playersUI.Length; i > 0; i--)
                {
                    GameObject newPlayer = Instantiate(playerItemPrefab) as GameObject;
                    newPlayer.SetActive(true);

                    if (type == 1)
                    {
                        newPlayer.transform.SetParent(attackerUIList.transform, false);

                    }
                    if (type == 2)
                    {
                        newPlayer.transform.SetParent(defenderUIList.transform, false);

                    }
                }
            }
        }
        /// <summary>
        /// True as soon as any alternate row label equals any player's upper-cased "name"; empty
        /// arrays or no rows give false. The inner for loop has no braces and wraps only the if.
        /// </summary>
        public bool isAlternateUserOnPanel(ISFSArray players, int type)
        {
            PlayerItem[] playersUI;

            if (type == 1)
            {
                playersUI = alternateAttackerUIList.GetComponentsInChildren<PlayerItem>();

            }
            else
            {
                playersUI = alternateDefenderUIList.GetComponentsInChildren<PlayerItem>();

            }
            if (playersUI != null)
            {
                foreach (PlayerItem a in playersUI)
                {
                    for(int i = 0; i < players.Size(); i++)
                    if (a.playerName.text.Equals(players.GetSFSObject(i).GetUtfString("name").ToUpper()))
                    {
                           return true;
                        }
                }
            }
            return false;
        }

        /// <summary>
        /// Alternate-list counterpart of FillPlayers, capped at maxPlayersAlternate, with the same
        /// front-first removal and immediate detaching of destroyed rows.
        /// </summary>
        public void FillPlayersAlternate(ISFSArray players, int type)
        {
            PlayerItem[] playersUI;

            if (type == 1)
            {
                playersUI = alternateAttackerUIList.GetComponentsInChildren<PlayerItem>();

            }
            else
            {
                playersUI = alternateDefenderUIList.GetComponentsInChildren<PlayerItem>();

            }
            int playerSize = players.Size();
            if (players.Size() > maxPlayersAlternate)
            {
                playerSize = maxPlayersAlternate;
            }
            if (playersUI.Length > playerSize)
            {
                int index = playersUI.Length - playerSize;
                while (index > 0)
                {
                    GameObject current = playersUI[--index].gameObject;
                    if (current != null)
                    {
                        Destroy(current);
                        current.gameObject.transform.SetParent(null, false);
                    }

                }
            }
            else
            {
                // draw
                for (int i = playerSize - playersUI.Length; i > 0; i--)
                {
                    GameObject newPlayer = Instantiate(playerItemPrefab) as GameObject;
                    newPlayer.SetActive(true);

                    if (type == 1)
                    {
                        newPlayer.transform.SetParent(alternateAttackerUIList.transform, false);
                        Debug.Log("creating alternate item");
                    }
                    if (type == 2)
                    {
                        newPlayer.transform.SetParent(alternateDefenderUIList.transform, false);

                    }
                }

            }

        }
        /// <summary>
        /// Writes a battle entry into a row: upper-cased name, Id, avatar type and faction, then
        /// the remote icon, level label and avatar icon; a null row is ignored.
        /// </summary>
        public void UpdatePlayerItemUI(ISFSObject data, PlayerItem item)
        {
            if (item == null)
            {

                return;
            }
                item.playerName.text = data.GetUtfString("name").ToUpper();
            item.Id = data.GetInt("id");
            item.avatarType = data.GetInt("avatarType");
            item.facId = data.GetInt("factionId");
                // Shown when a room user with this exact "name" has "remoteUser" true, then hidden
                // again for defenders; the defender check reads "userName" rather than "name".
                if (IsRemoteUser(data.GetUtfString("name")))
                {
                    item.remotePlayerImage.enabled = true;
                }
                else
                {
                    item.remotePlayerImage.enabled = false;
                }
                if (isUserDefensor(data.GetUtfString("userName"), data.GetInt("factionId")))
                {
                    item.remotePlayerImage.enabled = false;
                }
                // Levels are visible only for players of the local faction, and a faction of 0
                // never shows one.
                if (data.GetInt("factionId") != 0 && currentUserFacc == data.GetInt("factionId"))
                {
                    item.playerLevel.enabled = true;
                    item.playerLevel.text = data.GetInt("avatarLevel").ToString();

                }
                else
                {
                    item.playerLevel.enabled = false;
                }
                UpdatePlayerItemIcon(item);
            }

        /// <summary>
        /// Same steps as UpdatePlayerItemUI for alternate rows, with logging of a null row and of
        /// the entry name.
        /// </summary>
        public void UpdatePlayerAlternateItemUI(ISFSObject data, PlayerItem item)
        {
            if (item == null) {
                Debug.Log("item alternate null");
                return;
            }
            item.playerName.text = data.GetUtfString("name").ToUpper();
            item.Id = data.GetInt("id");
            item.avatarType = data.GetInt("avatarType");
            item.facId = data.GetInt("factionId");
            Debug.Log("DATA ALTERNATE-->" + data.GetUtfString("name"));

            if (IsRemoteUser(data.GetUtfString("name"))) {
                item.remotePlayerImage.enabled = true;
            } else {
                item.remotePlayerImage.enabled = false;
                }
            if (isUserDefensor(data.GetUtfString("userName"), data.GetInt("factionId"))) {
                item.remotePlayerImage.enabled = false;
                }
            if (data.GetInt("factionId") != 0 && currentUserFacc == data.GetInt("factionId")) {
                item.playerLevel.enabled = true;
                item.playerLevel.text = data.GetInt("avatarLevel").ToString();
            } else {
                item.playerLevel.enabled = false;
            }
            UpdatePlayerItemIcon(item);
        }


        /// <summary>
        /// Colours attacker rows by whether their taken slot is still in the list of attackers in
        /// the battle. With an empty list every slot turns red. Otherwise a row turns red only when
        /// no entry of the list has its name.
        /// </summary>
        public void disableAttackersThatDead(ISFSArray attackers)  {
            Debug.Log("INICIO disableAttackersThatDead " + attackers.ToJson());
            // Read fresh from the room so rows are checked against the current slot holders rather
            // than the snapshot taken by the caller.
            ISFSArray attTaked =  ConquestlobbyRoom.GetVariable("slotsTakenAttackers").GetSFSArrayValue();
            
            if (attackers.Size() == 0) {
                Debug.Log("ATTACKERS IN BATTLE EMPTY");
                foreach (ISFSObject slotTaked in attTaked) {
					// A row matches by Id or by its Unity object name against the upper-cased slot
					// name; the first match is used and unmatched slots are skipped.
					PlayerItem current = attackerUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == slotTaked.GetInt("id") || x.name == slotTaked.GetUtfString("name").ToUpper()).FirstOrDefault();
						 
                    if (current != null) {
                        current.playerName.color = Color.red;
                        current.barContainer.enabled = false;
                        current.lifeBar.enabled = false;
                    }
                }
            }
            else {
                    // The inner pass does not depend on a, so each repetition writes the same
                    // colours and the end state equals a single pass.
                    for (int a = 0; a < attackers.Size(); a++)  {
                        Debug.Log(" disableAttackersThatDead FOR ");

                        foreach (ISFSObject slotTaked in attTaked) {
                        PlayerItem current = attackerUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == slotTaked.GetInt("id") || x.name == slotTaked.GetUtfString("name").ToUpper()).FirstOrDefault();

                        // Names are compared exactly against the "name" field of the attacker
                        // entries; absent slot holders turn red with bars hidden, present ones
                        // turn white with bars shown.
                        if (!attackers.Cast<ISFSObject>().Any(x => x.GetUtfString("name").Equals(slotTaked.GetUtfString("name")))) { 
                            if (current != null) {
                                current.playerName.color = Color.red;
                                current.barContainer.enabled = false;
                                current.lifeBar.enabled = false;
                            }
                        } else {
                            if (current != null)  {
                                current.playerName.color = Color.white;
                                current.barContainer.enabled = true;
                                current.lifeBar.enabled = true;
                            }
                        }
                                  
                    }
                        Debug.Log("FIN FOR-->");
                }
            }
            Debug.Log("FIN disableAttackersThatDead ");
        }

        /// <summary>
        /// Defender counterpart of disableAttackersThatDead: each holder of "slotsTakenDefenders"
        /// turns red with bars hidden unless named in the defender entries, and an empty defender
        /// array turns every holder red.
        /// </summary>
        public void disableDefendersThatDead(ISFSArray defender) {
             ISFSArray attTaked =  ConquestlobbyRoom.GetVariable("slotsTakenDefenders").GetSFSArrayValue();
            if (defender.Size() == 0) {
                Debug.Log("DEFENDERS IN BATTLE EMPTY");
                foreach (ISFSObject slotTaked in attTaked) {
					PlayerItem current = defenderUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == slotTaked.GetInt("id") || x.name == slotTaked.GetUtfString("name").ToUpper()).FirstOrDefault(); 
                    if (current != null)
                    {
                        current.playerName.color = Color.red;
                        current.barContainer.enabled = false;
                        current.lifeBar.enabled = false;
                    }
                }
            } else {
                for (int a = 0; a < defender.Size(); a++) {
                    Debug.Log(" disableAttackersThatDead FOR ");

                    foreach (ISFSObject slotTaked in attTaked)                    {
                        PlayerItem current = defenderUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == slotTaked.GetInt("id") || x.name == slotTaked.GetUtfString("name").ToUpper()).FirstOrDefault();

                        if (!defender.Cast<ISFSObject>().Any(x => x.GetUtfString("name").Equals(slotTaked.GetUtfString("name")))) {                           
                            if (current != null) {
                                current.playerName.color = Color.red;
                                current.barContainer.enabled = false;
                                current.lifeBar.enabled = false;
                            }
                        } else {
                            if (current != null) {
                                current.playerName.color = Color.white;
                                current.barContainer.enabled = true;
                                current.lifeBar.enabled = true;
                            }
                        }

                    }
                    Debug.Log("FIN FOR-->");
                }
            }
            
        }
        /// <summary>
        /// Applies the same red or white rule to the alternate attacker rows, using the holders of
        /// "alternatePlayersAttacker" and the attacker entries from "players".
        /// </summary>
        public void disableAlternateAttacker(ISFSArray attackers)
        {
            Debug.Log("INICIO disableAttackersThatDead " + attackers.ToJson());
            ISFSArray attTaked = ConquestlobbyRoom.GetVariable("alternatePlayersAttacker").GetSFSArrayValue();


            if (attackers.Size() == 0) {
                Debug.Log("ATTACKERS IN BATTLE EMPTY");
                foreach (ISFSObject slotTaked in attTaked) {
                    PlayerItem current = alternateAttackerUIList.GetComponentsInChildren<PlayerItem>().Where(x => (x.Id == slotTaked.GetInt("id") || x.name == slotTaked.GetUtfString("name").ToUpper())).FirstOrDefault(); ;
                    if (current != null) {
                        current.playerName.color = Color.red;
                        current.barContainer.enabled = false;
                        current.lifeBar.enabled = false;
                    }
                }
            } else {
                for (int a = 0; a < attackers.Size(); a++) {
                    Debug.Log(" disableAttackersThatDead FOR ");

                    foreach (ISFSObject slotTaked in attTaked) {
                        PlayerItem current = alternateAttackerUIList.GetComponentsInChildren<PlayerItem>().Where(x =>( x.Id == slotTaked.GetInt("id") ||x.name == slotTaked.GetUtfString("name").ToUpper())).FirstOrDefault(); ;
                        
                        if (!attackers.Cast<ISFSObject>().Any(x => x.GetUtfString("name").Equals(slotTaked.GetUtfString("name")))) {

                            if (current != null) {
                                current.playerName.color = Color.red;
                                current.barContainer.enabled = false;
                                current.lifeBar.enabled = false;
                                Debug.Log(slotTaked.GetUtfString("name") + " no esta en la lista de atacantes-->" + current.playerName);
                            }
                     } else {
                            if (current != null) {
                                Debug.Log(slotTaked.GetUtfString("name") + " si esta en la lista de atacantes" + current.playerName);
                                current.playerName.color = Color.white;
                                current.barContainer.enabled = true;
                                current.lifeBar.enabled = true;
                            }
                        }

                    }
                    Debug.Log("FIN FOR-->");
                }
            }
            Debug.Log("FIN disableAttackersThatDead ");
        }

        /// <summary>
        /// Applies the same red or white rule to the alternate defender rows, using the holders of
        /// "alternatePlayersDefender" and the defender entries from "players".
        /// </summary>
        public void disableAlternateDefender(ISFSArray defender)
        {
            Debug.Log("INICIO disableAttackersThatDead " + defender.ToJson());
            ISFSArray attTaked = ConquestlobbyRoom.GetVariable("alternatePlayersDefender").GetSFSArrayValue();


            if (defender.Size() == 0) {
                Debug.Log("ATTACKERS IN BATTLE EMPTY");
                foreach (ISFSObject slotTaked in attTaked) {
                    PlayerItem current = alternateDefenderUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == slotTaked.GetInt("id") || x.name == slotTaked.GetUtfString("name").ToUpper()).FirstOrDefault(); ;
                    if (current != null) {
                        current.playerName.color = Color.red;
                        current.barContainer.enabled = false;
                        current.lifeBar.enabled = false;
                    }
                }
            } else {
                for (int a = 0; a < defender.Size(); a++) {
                    Debug.Log(" disableAttackersThatDead FOR ");

                    foreach (ISFSObject slotTaked in attTaked) {
                        PlayerItem current = alternateDefenderUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == slotTaked.GetInt("id") || x.name == slotTaked.GetUtfString("name").ToUpper()).FirstOrDefault(); ;

                        if (!defender.Cast<ISFSObject>().Any(x => x.GetUtfString("name").Equals(slotTaked.GetUtfString("name")))) {
                            if (current != null) {
                                current.playerName.color = Color.red;
                                current.barContainer.enabled = false;
                                current.lifeBar.enabled = false;
                                Debug.Log(slotTaked.GetUtfString("name") + " no esta en la lista de atacantes-->" + current.playerName);
                            }
                        } else {
                            if (current != null) {
                                Debug.Log(slotTaked.GetUtfString("name") + " si esta en la lista de atacantes" + current.playerName);
                                current.playerName.color = Color.white;
                                current.barContainer.enabled = true;
                                current.lifeBar.enabled = true;
                            }
                        }

                    }
                    Debug.Log("FIN FOR-->");
                }
            }
            Debug.Log("FIN disableAttackersThatDead ");
        }
        /// <summary>
        /// Appends free-slot rows to the main attacker (type 1) or defender (type 2) list for
        /// positions index up to slots_allowed-1, capped at maxPlayers, and returns how many were
        /// added; when index is not below the limit nothing is added and 0 is returned.
        /// </summary>
        public int addSlots(int type,  int slots_allowed, int index)
        {
            if (slots_allowed > maxPlayers)
            {
                slots_allowed = maxPlayers;
            }
            int currentSlots = 0;
            for (int i = index; i < slots_allowed; i++) {
				
                GameObject newPlayer = Instantiate(playerItemPrefab) as GameObject;
                newPlayer.SetActive(true);
				
                if (type == 1) {

                    newPlayer.transform.SetParent(attackerUIList.transform, false);
                    // The appended row is found by position i, which is the new row only while the
                    // list held exactly i rows before the append; the caller passes the filled row
                    // count as index to keep this true.
                    PlayerItem adPlayerItem = attackerUIList.GetComponentsInChildren<PlayerItem>()[i];
                    adPlayerItem.playerName.text = MLManager.GetString("slot_available");
                    // Placeholder Ids start at 100 plus the position, while addSlotsAlternate uses
                    // 1000 plus the position.
                    adPlayerItem.Id = (100 + i);
                    adPlayerItem.barContainer.enabled = false;
                    adPlayerItem.lifeBar.enabled = false;
                    adPlayerItem.avatarType = 4;
                    adPlayerItem.playerLevel.enabled = false;
                    adPlayerItem.remotePlayerImage.enabled = false;
                }
                if (type == 2) {
                    newPlayer.transform.SetParent(defenderUIList.transform, false);
                    PlayerItem adPlayerItem = defenderUIList.GetComponentsInChildren<PlayerItem>()[i];
                    adPlayerItem.playerName.text = MLManager.GetString("slot_available");
                    adPlayerItem.Id = 100 + i;
                    adPlayerItem.barContainer.enabled = false;
                    adPlayerItem.lifeBar.enabled = false;
                    adPlayerItem.avatarType = 4;
                    adPlayerItem.playerLevel.enabled = false;
                    adPlayerItem.remotePlayerImage.enabled = false;
                }
                currentSlots++;
            }
            return (currentSlots);
        }
        /// <summary>
        /// Clears old free-slot rows from position index onward, then appends fresh ones up to
        /// slots_allowed capped at maxPlayersAlternate, returning the count added.
        /// </summary>
        private int addSlotsAlternate(int type, int slots_allowed, int index)
        {

            if (slots_allowed > maxPlayersAlternate) {
                slots_allowed = maxPlayersAlternate;
            }

            PlayerItem[] playersUI;
            if (type == 1) {
                playersUI = alternateAttackerUIList.GetComponentsInChildren<PlayerItem>();
            } else {
                playersUI = alternateDefenderUIList.GetComponentsInChildren<PlayerItem>();
            }

            if (playersUI.Length > 0) {
                for (int i = index; i < playersUI.Length; i++) {
                    GameObject current = playersUI[i].gameObject;
                    // Only rows whose label equals the localized slot_available text are removed,
                    // so alternate rows holding players stay; each is detached at once for the
                    // same-frame lookups below.
                    if (current != null && playersUI[i].playerName.text.Equals(MLManager.GetString("slot_available"))) {
                        Destroy(current);
                        current.gameObject.transform.SetParent(null, false);
                    }
                }
            }
            int currentSlots = 0;
            for (int i = index; i < slots_allowed; i++) {
				
                GameObject newPlayer = Instantiate(playerItemPrefab) as GameObject;
                newPlayer.SetActive(true);
				
                if (type == 1) {
                    newPlayer.transform.SetParent(alternateAttackerUIList.transform, false);
                    // As in addSlots, position i picks the new row only when the list held exactly
                    // i rows before the append.
                    PlayerItem adPlayerItem = alternateAttackerUIList.GetComponentsInChildren<PlayerItem>()[i];
                    if (adPlayerItem != null) {
                        adPlayerItem.playerName.text = MLManager.GetString("slot_available");
                        adPlayerItem.Id = 1000 + i;
                        adPlayerItem.barContainer.enabled = false;
                        adPlayerItem.lifeBar.enabled = false;
                        adPlayerItem.avatarType = 4;
                        adPlayerItem.playerLevel.enabled = false;
                        adPlayerItem.remotePlayerImage.enabled = false;
                    }
                }
                if (type == 2) {
                    newPlayer.transform.SetParent(alternateDefenderUIList.transform, false);
                    PlayerItem adPlayerItem = alternateDefenderUIList.GetComponentsInChildren<PlayerItem>()[i];
                    if (adPlayerItem != null) {
                        adPlayerItem.playerName.text = MLManager.GetString("slot_available");
                        adPlayerItem.Id = 1000+ i;
                        adPlayerItem.barContainer.enabled = false;
                        adPlayerItem.lifeBar.enabled = false;
                        adPlayerItem.avatarType = 4;
                        adPlayerItem.playerLevel.enabled = false;                        
                        adPlayerItem.remotePlayerImage.enabled = false;
                    }
                   
                }
                    currentSlots++;
            }
            return currentSlots;
        }

        /// <summary>
        /// Maps avatar types 1 to 4 to their small icon; any other value passes a null key to the
        /// asset lookup.
        /// </summary>
        private void UpdatePlayerItemIcon(PlayerItem item)
        {
            string spriteKey = null;
            switch (item.avatarType)
            {
                case 1:
                    spriteKey = "IconAvatarStrikerSmall";
                    break;
                case 2:
                    spriteKey = "IconAvatarFixerSmall";
                    break;
                case 3:
                    spriteKey = "IconAvatarGunnerSmall";
                    break;
                case 4:
                    spriteKey = "IconAvatarGuardianSmall";
                    break;
            }

            item.playerImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", spriteKey);
        }

        /// <summary>
        /// Shows the spinner for one second before backing out.
        /// </summary>
        private IEnumerator DelayToBack()
        {
            ScreenManager.ShowSpinner();
            yield return new WaitForSeconds(1);
            ScreenManager.HideSpinner();
            BackButton.BackImmediately();
        }

        /// <summary>
        /// Allowed rows get a bold name in a custom colour; others go back to a white,
        /// normal-weight name.
        /// </summary>
        private void DrawWithAllowedLook(PlayerItem item, bool allowed)
        {
            if (allowed)
            {
                item.playerName.color = new Color32((byte)52, (byte)204, (byte)103, (byte)255);
                item.playerName.fontStyle = FontStyle.Bold;
            }
            else
            {
                item.playerName.color = Color.white;
                item.playerName.fontStyle = FontStyle.Normal;
            }
        }
        /// <summary>
        /// Builds a new info popup for a row under "CanvasOverlay": the row's label, the local
        /// user's faction name, the avatar image and name from avatarType, and a grid of ten skill
        /// cells. Each call creates another popup and only the last is kept in popUpUnderAttack.
        /// </summary>
        public void FillPopUp(PlayerItem item)
        {

            popUpUnderAttack = Instantiate(PopUpInfoServerUnderAttack) as GameObject;
            GameObject Canvas = GameObject.Find("CanvasOverlay");
            popUpUnderAttack.transform.SetParent(Canvas.transform, false);
            popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().hackerName.text = item.playerName.text;
            popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().factionName.text = UserManager.Instance.FactionName;

            string sprintKeyImage = null;
            string avatarName = null;
            string avatarnameLower = null;
            switch (item.avatarType)
            {
                case 1:
                    sprintKeyImage = "IconAvatarStrikerSmall";
                    avatarName = "Striker";
                    avatarnameLower = "striker";
                    break;
                case 2:
                    sprintKeyImage = "IconAvatarFixerSmall";
                    avatarName = "Fixer";
                    avatarnameLower = "fixer";
                    break;
                case 3:
                    sprintKeyImage = "IconAvatarGunnerSmall";
                    avatarName = "Gunner";
                    avatarnameLower = "gunner";
                    break;
                case 4:
                    sprintKeyImage = "IconAvatarGuardianSmall";
                    avatarName = "Guardian";
                    avatarnameLower = "guardian";
                    break;
            }

            popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().avatarPhoto.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", sprintKeyImage);
            popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().avatarName.text = avatarName;
            

            // Active skills come first with sprite keys "a" plus the skill value from the avatar's
            // own bundle path; passive skills follow with "p" plus the value, and the remaining
            // cells up to ten show ImageDefault. With 3 active and 2 passive skills, cells 0 to 2
            // are active, 3 and 4 passive, 5 to 9 default; more than ten skills leaves no default
            // cell.
            for (int i = 0;i< item.activeSkill.Count; i++)
                        {
                GameObject newSkills = Instantiate(popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().skillPrefab) as GameObject;
                newSkills.SetActive(true);
                newSkills.transform.SetParent(popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().skillsUIList.transform, false);
                SkillItemsUA skillItems = newSkills.GetComponent<SkillItemsUA>();

                string skillName = "a" + item.activeSkill[i];
                skillItems.skillImage.sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/" + avatarnameLower + "/sprites", skillName);

            }
            for (int i = item.activeSkill.Count; i < item.pasiveSkill.Count+ item.activeSkill.Count; i++)
            {
                GameObject newSkills = Instantiate(popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().skillPrefab) as GameObject;
                newSkills.SetActive(true);
                newSkills.transform.SetParent(popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().skillsUIList.transform, false);
                SkillItemsUA skillItems = newSkills.GetComponent<SkillItemsUA>();
                skillItems.skillImage.sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/"+avatarnameLower+"/sprites", "p"+ item.pasiveSkill[i - item.activeSkill.Count]);

            }
            for (int i = item.pasiveSkill.Count+ item.activeSkill.Count; i < 10; i++)
            {
                GameObject newSkills = Instantiate(popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().skillPrefab) as GameObject;
                newSkills.SetActive(true);
                newSkills.transform.SetParent(popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack>().skillsUIList.transform, false);
                SkillItemsUA skillItems = newSkills.GetComponent<SkillItemsUA>();
                skillItems.skillImage.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ImageDefault");

            }

        }

        /// <summary>
        /// Destroys only the popup made by the latest FillPopUp call.
        /// </summary>
        public void closePopUp()
        {
            Destroy(popUpUnderAttack);
        }

        /// <summary>
        /// Hides the spinner for every response, then handles only enterMatch,
        /// buy_item_remote_attack and store_buy_item, branching on the "resp" flag and, when it is
        /// false, on the "er" error code.
        /// </summary>
        public override void OnExtensionResponse(BaseEvent evt) {
            ScreenManager.HideSpinner();
            string cmd = (string) evt.Params["cmd"];
            SFSObject dataObj = (SFSObject) evt.Params["params"];
            List<string> datToCheck = new List<string>(){"enterMatch", "buy_item_remote_attack", "store_buy_item"};
            if (datToCheck.Contains(cmd)) {
                if (dataObj.GetBool("resp")) {
                    switch (cmd) {
                        // Success needs no action here; this screen changes only through
                        // OnRoomJoin.
                        case "enterMatch":
                            break;
                        case "buy_item_remote_attack":
                            // The 5000 coin charge is also taken off the local balance before
                            // entering.
                            UserManager.Instance.Virtcoins -= 5000L;
                            EnterMatch();
                            break;
                        case "store_buy_item":
                            // Restores full health locally and charges the price of store
                            // consumable 1 times the avatar level, so a price P at level 4 deducts
                            // 4P, before entering the match.
                            UserManager.Instance.CurrentAvatar.Health = UserManager.Instance.CurrentAvatar.MaxHealth;
                            StaticBar.Instance.UpdateValues();
                            StaticBar.Instance.UpdateHealth();
                            UserManager.Instance.Virtcoins -=
                                Serializable.JsonAssets.GetStoreConsumable(1).price *
                                UserManager.Instance.CurrentAvatar.Level;
                            SoundGUIManager.Instance.purchasedItem();
                            EnterMatch();
                            break;
                    }
                }
				else {
					int errorCode = dataObj.GetInt("er");
					switch (errorCode) {
					// Offers a health purchase; the localized message takes 300 times the avatar
					// level as its argument, 1200 at level 4, and accepting calls BuyHealth.
					case 220:
						
						string[] lines1 = { MLManager.GetString("cancel"),
										  MLManager.GetString("accept") };
						UnityAction[] actions1 = { delegate {
													   return;
												   },
												   delegate {
													   BuyHealth();
													   return;
												   } };
						string res1 = MLManager.GetString(errorCode, false, 300*UserManager.Instance.CurrentAvatar.Level);
						GameObject popUp_alertBuy1 = new PopUp.Builder(PopUpType.TwoButtons, "Error").SetMessage(res1)
							.SetButtons(lines1, actions1).Build();
						break;
					// Offers a remote attack for 5000 VC; accepting sends enterMatch with the
					// purchase flag through buyRemoteAttackAndEnterMatch.
					case 307:
						int remoteAttackCost = 5000;
						string joinAttack =
							MLManager.GetString(
								"remote_attack_buy_popup").ToUpper() + "\n \n" + remoteAttackCost+" VC";

						string[] lines = { MLManager.GetString("cancel"),
													   MLManager.GetString("accept") };
						UnityAction[] actions = { delegate {
													   return;
												   },
												   delegate {
													   buyRemoteAttackAndEnterMatch();
													   return;
												   } };
						GameObject popUp_alertBuy = new PopUp.Builder(PopUpType.TwoButtons, "Error").SetMessage(joinAttack)
							.SetButtons(lines, actions).Build();
						break;
						// This code also disables the start button before showing its message;
						// every other code only shows its localized message.
						case  20:
						startButton.interactable = false;
						new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(errorCode));
						break;
					default:
						new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(errorCode));
						break;
					}
				}
            }
        }
        

        /// <summary>
        /// True when either spectator list has a row with this user's Id or whose Unity object name
        /// equals the upper-cased user name.
        /// </summary>
        private bool isUserOnPanel(User user)
        {
            PlayerItem leftItemAttacker = leftUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == user.Id || x.name == user.Name.ToUpper()).FirstOrDefault();
            PlayerItem rightItemAttacker = rightUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == user.Id || x.name == user.Name.ToUpper()).FirstOrDefault();
            if (leftItemAttacker != null || rightItemAttacker != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Same check as isUserOnPanel, taking the Id and name directly.
        /// </summary>
        private bool isUserOnPanel2(int userId, string userName)
        {
            PlayerItem leftItemAttacker = leftUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == userId || x.name == userName.ToUpper()).FirstOrDefault();
            PlayerItem rightItemAttacker = rightUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == userId || x.name == userName.ToUpper()).FirstOrDefault();
            if (leftItemAttacker != null || rightItemAttacker != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Fills the spectator lists and then the team lists. The local user goes into the left
        /// list first, then the side decision sets leftInPanelContent, which the second loop needs
        /// in order to route everyone else. Users already in either list are skipped, so repeated
        /// calls do not duplicate rows.
        /// </summary>
        private void FillAllList()
        {
             IList<User> users = ConquestlobbyRoom.UserList;
            // Fill users list
            currentUserName = Connection.MySelf.Name;
            currentFaccName = Connection.MySelf.GetVariable("factionName").GetStringValue();
            currentUserFacc = Connection.MySelf.GetVariable("facc_id").GetIntValue();

            foreach (User user in users)  {
                if (!isUserOnPanel(user)) {
                    GameObject newPlayer = Instantiate(playerItemPrefab) as GameObject;

                    newPlayer.SetActive(true);
                    if (user.IsItMe) {
                        newPlayer.transform.SetParent(leftUIList.transform, false);
                        PlayerItem item = newPlayer.GetComponent<PlayerItem>();
                        addUsersOnPanel(item, user);
                    }
               
                }
           
            }
          
            if (isUserDefensor(currentUserName, currentUserFacc)) {
                amIDefensor = true;
                leftInPanelContent = "DEFENDERS";
                rightPanelContent = "ATTACKERS";
                LeftContainerText.GetComponentInChildren<Text>().text = MLManager.GetString("ready_to_defend");
                RightContainerText.GetComponentInChildren<Text>().text = MLManager.GetString("ready_to_attack");
                        iconLobby.overrideSprite = Resources.Load<Sprite>("DefenseIcon");
            } else {
                leftInPanelContent = "ATTACKERS";
                rightPanelContent = "DEFENDERS";
                LeftContainerText.GetComponentInChildren<Text>().text = MLManager.GetString("ready_to_attack");
                RightContainerText.GetComponentInChildren<Text>().text = MLManager.GetString("ready_to_defend");
                        iconLobby.overrideSprite = Resources.Load<Sprite>("AttackIcon");
                    }
                    // On first opening slots is still 0, so a remote non-defender starts with the
                    // button disabled until FillDefendersAttackers finds a free slot.
                    if (!isUserDefensor(currentUserName, currentUserFacc) && IsRemoteUser(currentUserName) && slots==0) {
                startButton.interactable = false;
            } else {
                   startButton.interactable = true;
            }
            foreach (User user in users) {
                if (!user.IsItMe  && !isUserOnPanel(user)) {

                            GameObject newPlayer = Instantiate(playerItemPrefab) as GameObject;

                            newPlayer.SetActive(true);
                            // Same faction as the local user always goes left; other users go to
                            // the list holding their side as decided by isUserDefensor.
                            if (Connection.MySelf.GetVariable("facc_id").GetIntValue() == user.GetVariable("facc_id").GetIntValue())  {
                                newPlayer.transform.SetParent(leftUIList.transform, false);
                            } else if (isUserDefensor(user.Name, user.GetVariable("facc_id").GetIntValue())) {
                                if (leftInPanelContent.Equals("DEFENDERS"))
                                {
                                    newPlayer.transform.SetParent(leftUIList.transform, false);
                                }
                                else
                                {
                                    newPlayer.transform.SetParent(rightUIList.transform, false);
                                }
                            } else {
                                if (leftInPanelContent.Equals("ATTACKERS"))
                                {
                                    newPlayer.transform.SetParent(leftUIList.transform, false);
                                }
                                else
                                {
                                    newPlayer.transform.SetParent(rightUIList.transform, false);

                                }
                            }
                            PlayerItem item = newPlayer.GetComponent<PlayerItem>();
                            addUsersOnPanel(item, user);
                    
                    
                }
            }

            // A defender sees the two team containers exchange world positions; the flag makes the
            // swap happen once and be undone when the same screen later opens for an attacker.
            if (isUserDefensor(currentUserName, currentUserFacc))
            {
                if (!panelPositionChange)
                {
                    Vector3 tempPositionDefender = teamDefenderContainer.transform.position;
                    teamDefenderContainer.transform.position = teamAttackerContainer.transform.position;
                    teamAttackerContainer.transform.position = tempPositionDefender;
                    panelPositionChange = true;

                }

            }
            else
            {
                if (panelPositionChange)
                {
                    Vector3 tempPositionAttacker = teamAttackerContainer.transform.position;
                    teamAttackerContainer.transform.position = teamDefenderContainer.transform.position;
                    teamDefenderContainer.transform.position = tempPositionAttacker;
                    panelPositionChange = false;

                }
            }
            // Team lists are drawn only when the room has a "players" variable.
            if (ConquestlobbyRoom.ContainsVariable("players") && ConquestlobbyRoom.GetVariable("players") != null) {
                ISFSArray players = ConquestlobbyRoom.GetVariable("players").GetSFSArrayValue();
                FillDefendersAttackers(players);
            }

            // Checkpoints are drawn only when the variable exists and holds a value.
            if (ConquestlobbyRoom.ContainsVariable("checkpoints")
                && ConquestlobbyRoom.GetVariable("checkpoints") != null && !ConquestlobbyRoom.GetVariable("checkpoints").IsNull()) {
				ISFSObject checks = ConquestlobbyRoom.GetVariable("checkpoints").GetSFSObjectValue();
				FillCheckPoint(checks);
			}
			
			
        }
        /// <summary>
        /// Fills a spectator row from a room user: upper-cased name, Id, hidden remote icon and
        /// bars, a grey name when the user appears in any battle list, then avatar and level
        /// through UpdatePlayerItemUI.
        /// </summary>
        private void addUsersOnPanel(PlayerItem item, User user)
        {
            if (item != null)  {
                item.playerName.text = user.Name.ToUpper();
                item.Id = user.Id;
                item.remotePlayerImage.enabled = false;
                item.barContainer.enabled = false;
                item.lifeBar.enabled = false;

                if (wasUserOnBattleRoom(user.Name))  {
                    item.playerName.color = Color.gray;
                }


                UpdatePlayerItemUI(user, item);
            } }
        /// <summary>
        /// Spectator-row counterpart of the battle-entry overload, reading "avatarType", "facc_id"
        /// and "avatarLevel" from the user's variables; the name colour is left unchanged.
        /// </summary>
        private void UpdatePlayerItemUI(User user, PlayerItem item)
        {
            if (item == null) {
                return;
            }
            item.avatarType = user.GetVariable("avatarType").GetIntValue();
            item.remotePlayerImage.enabled = false;
            item.barContainer.enabled = false;
            item.lifeBar.enabled = false;
            if (user.GetVariable("facc_id").GetIntValue() != 0 && currentUserFacc == user.GetVariable("facc_id").GetIntValue()) {
                item.playerLevel.enabled=true;
                item.playerLevel.text = user.GetVariable("avatarLevel").GetIntValue().ToString();

            } else {
                item.playerLevel.enabled=false;
                item.playerLevel.enabled = false;
            }
            UpdatePlayerItemIcon(item);
           }

        /// <summary>
        /// Refreshes a spectator row when a user who is not in any battle list changes
        /// "avatarType". The row is searched by Id in the left list for the local user's faction
        /// and in the right list otherwise; a missing row is only logged, and any exception is
        /// logged.
        /// </summary>
        public override void OnUserVariablesUpdate(BaseEvent evt)
        {
            try
            {
                User user = (User)evt.Params["user"];
				if (!wasUserOnBattleRoom(user.Name)) {
					ArrayList changedVars = (ArrayList)evt.Params["changedVars"];
					currentUserFacc =  Connection.MySelf.GetVariable("facc_id").GetIntValue();
					if (changedVars.Contains("avatarType")){
						if (currentUserFacc == user.GetVariable("facc_id").GetIntValue())
						{
							PlayerItem item = leftUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == user.Id).FirstOrDefault();
                          
							if (item != null)
							{
								item.remotePlayerImage.enabled = false;
								item.barContainer.enabled = false;

                                UpdatePlayerItemUI(user, item);

                            }
							else
							{
								Debug.Log("playerItem null");
                            }
                        }
                        else
                        {
                            PlayerItem item = rightUIList.GetComponentsInChildren<PlayerItem>().Where(x => x.Id == user.Id).FirstOrDefault();
                           
                            if (item != null)
                            {
                                item.remotePlayerImage.enabled = false;
                                item.barContainer.enabled = false;

                                UpdatePlayerItemUI(user, item);

                            }
                            else
                            {
                                Debug.Log("playerItem null");
                            }
                        }
                     }
				}
				

            }
            catch (Exception ex)
            {
                Debug.Log("ERROR " + ex.Message);
            }

        }
      
        /// <summary>
        /// Opens the avatar selection screen in edit-only mode after the button sound.
        /// </summary>
        public void ChangeAvatar()
        {
			SoundGUIManager.Instance.playButtonAudio ();
			ScreenManager.Instance.GoToScreen(ScreenId.SelectAvatar, new Hashtable { { "toEditOnly", true } }, true);
        }

        /// <summary>
        /// Sends an empty enterMatch request to the lobby room; the reply is handled in
        /// OnExtensionResponse.
        /// </summary>
        public void EnterMatch()
        {
            Connection.Send(new ExtensionRequest("enterMatch", new SFSObject(), ConquestlobbyRoom));
           
        }

        /// <summary>
        /// The spinner stays until OnExtensionResponse hides it; the request carries the local
        /// avatar level and the flag asking the server to buy the remote attack with the entry.
        /// </summary>
        public void buyRemoteAttackAndEnterMatch()
        {
            ScreenManager.ShowSpinner();
            ISFSObject requestData = new SFSObject();
             avatarLevel = Connection.MySelf.GetVariable("avatarLevel").GetIntValue();
            requestData.PutInt("avatarLevel", avatarLevel);
            requestData.PutBool("buyRemoteAttackItem", true);


            Connection.Send(new ExtensionRequest("enterMatch", requestData, ConquestlobbyRoom));

        }
        /// <summary>
        /// True when the local user's name appears in any of the four battle arrays; all four
        /// variables are read on every call.
        /// </summary>
        private bool wasUserOnBattle() {
            bool wasUSer = false;
            ISFSArray attackersInBattle = ConquestlobbyRoom.GetVariable("slotsTakenAttackers").GetSFSArrayValue();
            ISFSArray defendersInBattle = ConquestlobbyRoom.GetVariable("slotsTakenDefenders").GetSFSArrayValue();
            ISFSArray alternateDefendersInBattle = ConquestlobbyRoom.GetVariable("alternatePlayersDefender").GetSFSArrayValue();
            ISFSArray alternateAttackersInBattle = ConquestlobbyRoom.GetVariable("alternatePlayersAttacker").GetSFSArrayValue();

            foreach (ISFSObject attacker in attackersInBattle)
            {
                if (attacker.GetUtfString("name").Equals(Connection.MySelf.Name))
                {
                    wasUSer = true;
                }
            }
            foreach (ISFSObject attacker in defendersInBattle)
            {
                if (attacker.GetUtfString("name").Equals(Connection.MySelf.Name))
                {
                    wasUSer = true;
                }
            }
            foreach (ISFSObject attacker in alternateDefendersInBattle)
            {
                if (attacker.GetUtfString("name").Equals(Connection.MySelf.Name))
                {
                    wasUSer = true;
                }
            }
            foreach (ISFSObject attacker in alternateAttackersInBattle)
            {
                if (attacker.GetUtfString("name").Equals(Connection.MySelf.Name))
                {
                    wasUSer = true;
                }
            }
            Debug.Log("wasUserOnBattle -->"+wasUSer);
            return wasUSer;
            }
        /// <summary>
        /// Same scan as wasUserOnBattle for any given name, comparing exactly against each entry's
        /// "name".
        /// </summary>
        private bool wasUserOnBattleRoom(string username) {
            bool wasUSer = false;
            ISFSArray attackersInBattle = ConquestlobbyRoom.GetVariable("slotsTakenAttackers").GetSFSArrayValue();
            ISFSArray defendersInBattle = ConquestlobbyRoom.GetVariable("slotsTakenDefenders").GetSFSArrayValue();
            ISFSArray alternateDefendersInBattle = ConquestlobbyRoom.GetVariable("alternatePlayersDefender").GetSFSArrayValue();
            ISFSArray alternateAttackersInBattle = ConquestlobbyRoom.GetVariable("alternatePlayersAttacker").GetSFSArrayValue();

            foreach (ISFSObject attacker in attackersInBattle)
            {
                if (attacker.GetUtfString("name").Equals(username))
                {
                    wasUSer = true;
                }
            }
            foreach (ISFSObject attacker in defendersInBattle)
            {
                if (attacker.GetUtfString("name").Equals(username))
                {
                    wasUSer = true;
                }
            }
            foreach (ISFSObject attacker in alternateDefendersInBattle)
            {
                if (attacker.GetUtfString("name").Equals(username))
                {
                    wasUSer = true;
                }
            }
            foreach (ISFSObject attacker in alternateAttackersInBattle)
            {
                if (attacker.GetUtfString("name").Equals(username))
                {
                    wasUSer = true;
                }
            }
            Debug.Log("wasUserOnBattle -->" + username+"-->"+wasUSer);
            return wasUSer;
        }
        /// <summary>
        /// Decides a side. With "ownerType" "user" only the player named in "ownerName" is a
        /// defender, even teammates of the same faction; with any other owner type every player
        /// whose faction equals "serverOwner" is. A null "ownerName" means no owner: nobody is a
        /// defender and serverHasNoOwner is set. Without a lobby room it starts backing out and
        /// returns false.
        /// </summary>
        private bool isUserDefensor(string username, int facc_id)  {
            if (ConquestlobbyRoom != null)  {
                if (!ConquestlobbyRoom.GetVariable("ownerName").IsNull())  {
                    string serverOwner = ConquestlobbyRoom.GetVariable("ownerName").GetStringValue();
                    int serverOwnerFaction = ConquestlobbyRoom.GetVariable("serverOwner").GetIntValue();
                    string ownerType = ConquestlobbyRoom.GetVariable("ownerType").GetStringValue();
                     if (ownerType.Equals("user")){
                        if (serverOwner.Equals(username))        {
                            return true;
                        }
                        else  {
                            return false;
                        }
                    }else{
                        if (serverOwnerFaction == facc_id)  {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
                }
                else  {
                    serverHasNoOwner = true;
                    return false;
                }
            }
            else  {
                Debug.Log("LOBBY NULL");
                StartCoroutine(DelayToBack());
                return false;
            }

        }
        /// <summary>
        /// True when a room user with exactly this name has "remoteUser" true; users lacking the
        /// variable are skipped. Without a lobby room it starts backing out and returns false.
        /// </summary>
        private bool IsRemoteUser(string username) {
            bool isRemote = false;
            if (ConquestlobbyRoom != null)
            {
                foreach (User user in ConquestlobbyRoom.UserList)
                {
                    if (user.GetVariable("remoteUser") != null)
                    {
                        if (username.Equals(user.Name) && user.GetVariable("remoteUser").GetBoolValue())
                        {
                            isRemote = true;
                        }
                    }

                }
            }
            else
            {
                Debug.Log("Lobby null");

                StartCoroutine(DelayToBack());
            }

            return isRemote;
        }
        /// <summary>
        /// Counts room users whose "remoteUser" is true; FillDefendersAttackers compares this with
        /// the defenders present to decide the start button.
        /// </summary>
        private int getRemoteUserQuatity()
        {
            int remoteUsers = 0;

            foreach (User user in ConquestlobbyRoom.UserList)
            {
                if (user.GetVariable("remoteUser") != null)
                {
                    if (user.GetVariable("remoteUser").GetBoolValue())
                    {
                        remoteUsers++;
                    }
                }

            }
            return remoteUsers;
        }

		/// <summary>
		/// Requests store item 1 through the "Menu" target and shows the spinner; the
		/// store_buy_item success branch of OnExtensionResponse refills health, charges the coins
		/// and re-enters the match.
		/// </summary>
		public void BuyHealth()
		{
			ISFSObject requestData = new SFSObject();

			requestData.PutInt("iid", 1);
			requestData.PutInt("itid", 1);
			SendExtensionRequest("store_buy_item", requestData, "Menu");
			ScreenManager.ShowSpinner();
		}
    }
}
