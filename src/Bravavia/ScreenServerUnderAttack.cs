/*
 * Runs the lobby screen for a server under attack: it lists the players in the room group
 * "conquestLobby", sorts them into defender and attacker columns, and shows checkpoint icons and
 * the match result. Awake styles the widgets, finds the list containers and subscribes to the room
 * group. CustomInitialize then finds the joined lobby room and builds every list from its user
 * list and its room variables. After that, room-variable and user-variable events from the
 * SmartFox client refresh the rows in place, and extension responses report failed "enterMatch"
 * requests. CustomFinalize destroys every generated row, so the next initialization starts from
 * empty containers.
 */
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
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Bravavia
{
	public class ScreenServerUnderAttack : Screen
	{
		/// <summary>
		/// Used both to find the joined lobby room in CustomInitialize and to subscribe to the room
		/// group in Awake.
		/// </summary>
		public const string GroupId = "conquestLobby";

		[SerializeField]
		private GameObject spectatorContainer;

		[SerializeField]
		private GameObject defenderContainer;

		[SerializeField]
		private GameObject attackerContainer;

		[SerializeField]
		private GameObject checkPointPanel;

		[SerializeField]
		private GameObject playerItemPrefab;

		[SerializeField]
		private GameObject checkPointPrefab;

		[SerializeField]
		private GameObject PopUpInfoServerUnderAttack;

		[SerializeField]
		private Image LineDefenders;

		[SerializeField]
		private Image LineAttack;

		[SerializeField]
		private Image TriangeTitle;

		[SerializeField]
		private GameObject ChangeAvatarBtn;

		[SerializeField]
		private GameObject EnterBtn;


		[SerializeField]
		private Text TitleDefenders;

		[SerializeField]
		private Text TitleAttackers;

		[SerializeField]
		private Text EnterBtnTxt;

		[SerializeField]
		private Text ChangeAvatarBtnTxt;

		[SerializeField]
		private Text PrincipalTitle;

		[SerializeField]
		private Text serverName;

		/// <summary>
		/// Set in Awake to the layout-group objects inside each container; every generated row and
		/// checkpoint icon is parented to one of these.
		/// </summary>
		private GameObject spectatorsUIList, defendersUIList, attackersUIList, checkPointsUIList;
		/// <summary>
		/// Found in CustomInitialize; every room-variable read and request on this screen goes
		/// through it, so it must be set before any fill method runs.
		/// </summary>
		private Room lobbyRoom;
		private bool BackPressed;

		private UserManager user;
		/// <summary>
		/// Holds only the most recently opened detail popup, because each FillPopUp call overwrites
		/// it.
		/// </summary>
		private GameObject popUpUnderAttack;
		/// <summary>
		/// Opens the avatar selection screen with the "toEditOnly" argument set to true.
		/// </summary>
		public void ChangeAvatar()
		{
			SoundGUIManager.Instance.playButtonAudio();
			Hashtable data = new Hashtable ();
			data.Add ("toEditOnly", true);
			ScreenManager.Instance.GoToScreen (ScreenId.SelectAvatar, data);
		}
		public override void OnUserVariablesUpdate(BaseEvent evt)
		{

			User user = (User)evt.Params["user"];
			Debug.Log("User variable changed: " + user.Name);

			// Check to see if users avatarType has been updated.
			ArrayList changedVars = (ArrayList)evt.Params["changedVars"];
			// Only the spectator column is searched by user Id, so attacker and defender rows keep
			// their old avatar until the next "players" update. A missing row reaches the overload
			// as null, which logs and returns.
			if (changedVars.Contains("avatarType"))
			{
				Debug.Log("The avatar has changed, update the UI.");

				// Get their owner.
				PlayerItem item = spectatorsUIList.GetComponentsInChildren<PlayerItem>().Where((x) => x.Id == user.Id).FirstOrDefault();

				// Update their avatar type.
				UpdatePlayerItemUI (user, item);
			}
		}


		/// <summary>
		/// Adds or removes rows so the attacker list (type 1) or the defender list (any other type;
		/// callers pass 2) has one row per entry. It does not fill rows; FillDefendersAttackers
		/// does that next.
		/// </summary>
		public void FillPlayers(ISFSArray players, int type)
		{
			if (type == 1) 
			{
				PlayerItem[] item = attackersUIList.GetComponentsInChildren<PlayerItem> ();

				if (item.Length > players.Size ()) 
				{
					// The surplus is removed from the front of the list. For example, 5 rows and 3
					// players gives i = 2, so item[1] and then item[0] are destroyed.
					int i = item.Length - players.Size ();
					while (i > 0) {
						GameObject go = item [--i].gameObject;
						Destroy (go);
						// Destroy takes effect only at the end of the frame, so the row is also
						// detached now; otherwise the GetComponentsInChildren call that follows
						// would still count it.
						go.gameObject.transform.SetParent (null, false);
					}
				} 
				else 
				{
					// Rows are activated because GetComponentsInChildren skips inactive objects by
					// default, and the caller counts rows that way.
					for (int i = players.Size () - item.Length; i > 0; i--) {
						GameObject in_go = Instantiate (playerItemPrefab);
						in_go.SetActive (true);
						if(type == 1)
						{
							in_go.transform.SetParent (attackersUIList.transform, false);
						}

						if(type == 2)
						{
							in_go.transform.SetParent (defendersUIList.transform, false);
						}

					}
				}


			}

			else 
			{
				PlayerItem[] item = defendersUIList.GetComponentsInChildren<PlayerItem> ();

				if (item.Length > players.Size ()) 
				{
					int i = item.Length - players.Size ();
					while (i > 0) {
						GameObject go = item [--i].gameObject;
						Destroy (go);
						go.gameObject.transform.SetParent (null, false);
					}
				} 
				else 
				{
					for (int i = players.Size () - item.Length; i > 0; i--) {
						GameObject in_go = Instantiate (playerItemPrefab);
						in_go.SetActive (true);
						if(type == 1)
						{
							in_go.transform.SetParent (attackersUIList.transform, false);
						}

						if(type == 2)
						{
							in_go.transform.SetParent (defendersUIList.transform, false);
						}

					}
				}
			}

		}


		/// <summary>
		/// Splits the "players" array into columns using the local user's "facc_id". If it is 0,
		/// everyone goes to attackers. Otherwise an entry whose factionId matches goes to defenders
		/// and any other goes to attackers. For example, with facc_id 7 and factionIds 7, 3, 7,
		/// there are 2 defenders and 1 attacker.
		/// </summary>
		public void FillDefendersAttackers(ISFSArray dataArray)
		{
			ISFSArray Attackers = new SFSArray ();
			ISFSArray Defenders = new SFSArray ();
			foreach (ISFSObject data in dataArray)
			{

				if(Connection.MySelf.GetVariable ("facc_id").GetIntValue() == 0)
				{
					Attackers.AddSFSObject (data);
				}

			
				else if(Connection.MySelf.GetVariable ("facc_id").GetIntValue() == data.GetInt("factionId"))
				{
					Defenders.AddSFSObject (data);
				}

				else
				{
					Attackers.AddSFSObject (data);
				}
			}


			PlayerItem[] AttackersArray = attackersUIList.GetComponentsInChildren<PlayerItem>();
			PlayerItem[] DefendersArray = defendersUIList.GetComponentsInChildren<PlayerItem> ();


			// Rows are resized only when the count differs; existing rows are then rewritten by
			// index, so a row may show a different player after a refresh.
			if (AttackersArray.Length != Attackers.Size ()) 
			{
				FillPlayers (Attackers, 1);
			}
			
			// Only active, non-null rows are kept, so index i lines up with the i-th attacker
			// entry after FillPlayers has run.
			AttackersArray = attackersUIList.GetComponentsInChildren<PlayerItem> ().Where(x => x != null && x.isActiveAndEnabled).ToArray();
			for (int i = 0; i < Attackers.Size(); i++) {
				UpdatePlayerItemUI(Attackers.GetSFSObject(i), AttackersArray[i]);
			}



			if (DefendersArray.Length != Defenders.Size ()) 
			{
				FillPlayers (Defenders, 2);
			}



			DefendersArray = defendersUIList.GetComponentsInChildren<PlayerItem> ();


			ISFSArray defendAllow = null;

			// Defenders whose "name" appears in "defendersAllowed" are drawn with the highlighted
			// look; without that variable, no defender is highlighted.
			if (lobbyRoom.ContainsVariable("defendersAllowed")) 
			{
				defendAllow = lobbyRoom.GetVariable("defendersAllowed").GetSFSArrayValue();
			}

			for (int i = 0; i < Defenders.Size(); i++) {
		
				bool allow= false;

				if (defendAllow != null) 
				{
					allow= defendAllow.Contains (Defenders.GetSFSObject(i).GetUtfString("name"));
				
				}

				UpdatePlayerItemUI (Defenders.GetSFSObject (i), DefendersArray[i],allow);
			}

		}
		/// <summary>
		/// Builds the checkpoint strip only when it is empty: "lost" red icons followed by cyan
		/// icons up to index 4. For example, lost = 2 gives 2 red and 3 cyan. "total" is only
		/// logged.
		/// </summary>
		public void FillCheckPoint(ISFSObject checks)
		{

			int lost = checks.GetInt("lost");
			Debug.Log(lost+"CHECKPOINTS PERDIDOS FIRST");

			int total = checks.GetInt("total");
			Debug.Log(total+"TOTAL CHECKPOINTS");
	
			CheckItem[]check = checkPointsUIList.GetComponentsInChildren<CheckItem>();
			Debug.Log(check.Length+"cantidad de check en pantalla");

			// An existing strip is left untouched here; later changes go through
			// FillCheckPointsConquersUpdate.
			if (check.Length == 0) 
			{
				for (int i = 0; i < lost; i++) 
				{
					GameObject in_go = Instantiate (checkPointPrefab);
					in_go.SetActive (true);
					in_go.transform.SetParent (checkPointsUIList.transform, false);
					CheckItem new_check = in_go.GetComponent<CheckItem> ();
					new_check.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", "IconServerRed");			
				}

				for (int i = lost; i < 5; i++) 
				{
					GameObject in_go = Instantiate (checkPointPrefab);
					in_go.SetActive (true);
					in_go.transform.SetParent (checkPointsUIList.transform, false);
					CheckItem new_check = in_go.GetComponent<CheckItem> ();
					new_check.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", "IconServerCyan");		
				}
			} 

		}
		/// <summary>
		/// Same build as FillCheckPoint when the strip is empty; otherwise it recolours the
		/// existing icons in place instead of creating new ones.
		/// </summary>
		public void FillCheckPointsConquersUpdate(ISFSObject checks)
		{
			int lost = checks.GetInt ("lost");
			Debug.Log (lost+"CHECKPOINTS PERDIDOS");

			int total = checks.GetInt ("total");
			Debug.Log (total + "TOTAL CHECKPOINTS");

			CheckItem[] check = checkPointsUIList.GetComponentsInChildren<CheckItem> ();
			Debug.Log (check.Length + "cantidad de check en pantalla");

			if (check.Length == 0) {
				for (int i = 0; i < lost; i++) {
					GameObject in_go = Instantiate (checkPointPrefab);
					in_go.SetActive (true);
					in_go.transform.SetParent (checkPointsUIList.transform, false);
					CheckItem new_check = in_go.GetComponent<CheckItem> ();
					new_check.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", "IconServerRed");			
				}

				for (int i = lost; i < 5; i++) {
					GameObject in_go = Instantiate (checkPointPrefab);
					in_go.SetActive (true);
					in_go.transform.SetParent (checkPointsUIList.transform, false);
					CheckItem new_check = in_go.GetComponent<CheckItem> ();
					new_check.checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", "IconServerCyan");		
				}
			}

			else 
			{

				// Indexes check[0..4] directly, so it relies on the strip already holding at least
				// five icons.
				for (int i = 0; i <lost; i++) 
				{
					check [i].checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", "IconServerRed");			
				}

				for (int i = lost; i < 5; i++) 
				{
					check [i].checkPointImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", "IconServerCyan");		
				}


			}

		}
		/// <summary>
		/// Refreshes only the parts of the screen whose room variables appear in "changedVars";
		/// each branch is independent, so one event can update several parts.
		/// </summary>
		public override void OnRoomVariablesUpdate(BaseEvent evt)
		{
			Room room = (Room)evt.Params["room"];
			Debug.Log("Room variable changed: " + room.Name);

			ArrayList changedVars = (ArrayList)evt.Params["changedVars"];

			foreach(var a in changedVars)
			{
				Debug.Log ("Variable: "+a);
			}
			// The null check covers a variable that is listed as changed but has been removed from
			// the room.
			if (changedVars.Contains("checkpoints")&& room.GetVariable("checkpoints")!=null)
			{
				ISFSObject data= room.GetVariable("checkpoints").GetSFSObjectValue();

				FillCheckPointsConquersUpdate (data);

			}

			if (changedVars.Contains("players")&& room.GetVariable("players")!=null)
			{
				ISFSArray data = (ISFSArray) room.GetVariable("players").GetSFSArrayValue();

				FillDefendersAttackers (data);
			}

			if (changedVars.Contains("matchResult")) 
			{
				string playerRes = room.GetVariable ("matchResult").GetStringValue ();

				string a = string.Empty;

				// Any result other than "win" shows the "serverLost" text.
				if (playerRes.Equals ("win")) 
				{
					a = MLManager.GetString ("serverDefended");
				}

				else 
				{
					a = MLManager.GetString ("serverLost");
				}

				// The popup's accept button leaves the screen after a short delay through
				// DelayToBack.
				GameObject popUp = new PopUp.Builder (PopUpType.OneButton, "MatchResult")
						.SetMessage(a)
						.SetButton(MLManager.GetString ("accept"),delegate 
							{
								StartCoroutine(DelayToBack());
							})
						.Build();
			}


			if (changedVars.Contains("defendersAllowed")) 
			{
				Debug.Log ("defendersAllowed updated.");
			}

		}



		/// <summary>
		/// Shows the spinner for one second, hides it, then leaves the screen immediately.
		/// </summary>
		private IEnumerator DelayToBack()
		{
			ScreenManager.ShowSpinner ();
			yield return new WaitForSeconds (1);
			ScreenManager.HideSpinner ();
			BackButton.BackImmediately();




		}

		/// <summary>
		/// Opens a detail popup for a clicked row under the "CanvasOverlay" object. It shows the
		/// row's name, the avatar class and a grid of ten skill slots. Only rows of the local
		/// user's own faction get this click listener, which is why the faction name comes from
		/// UserManager.
		/// </summary>
		public void FillPopUp(PlayerItem item)
		{
			popUpUnderAttack = Instantiate (this.PopUpInfoServerUnderAttack);
			GameObject canvas = GameObject.Find("CanvasOverlay");
			popUpUnderAttack.transform.SetParent (canvas.transform, false);
			popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().hackerName.text = item.playerName.text;
			popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().factionName.text = user.FactionName ;



			string namePhotoProfile = null;
			string playerAvatarType = null;



			string keySprite = null;

			// Avatar types 1 to 4 choose the icon, the label and the folder key used to load skill
			// sprites; any other value leaves all three null.
			switch (item.avatarType) {
			case 1:
				{
					namePhotoProfile = "IconAvatarStrikerSmall";
					playerAvatarType = "Striker";
					keySprite = "striker";
					break;
				}
			case 2:
				{
					namePhotoProfile = "IconAvatarFixerSmall";
					playerAvatarType = "Fixer";
					keySprite = "fixer";
					break;
				}
			case 3:
				{
					namePhotoProfile = "IconAvatarGunnerSmall";
					playerAvatarType = "Gunner";
					keySprite = "gunner";
					break;
				}
			case 4:
				{
					namePhotoProfile = "IconAvatarGuardianSmall";
					playerAvatarType = "Guardian";
					keySprite = "guardian";
					break;
				}


			}

			popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().avatarPhoto.GetComponent<Image> ().sprite = AssetBundlesManager.GetAsset<Sprite> ("menu/sprites",namePhotoProfile);
			popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().avatarName.text = playerAvatarType;

			Debug.Log(item.activeSkill.Count+"ACTIVE SKILL POP UP COUNT");
			// Active skills fill the first slots, each with the sprite named "a" plus the skill id
			// from the avatar's sprite folder.
			for (int i = 0; i < item.activeSkill.Count; i++) 
			{
				GameObject in_go = Instantiate (popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().skillPrefab);
				in_go.SetActive (true);
				in_go.transform.SetParent (popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().skillsUIList.transform, false);
				SkillItemsUA skillItem = in_go.GetComponent<SkillItemsUA> ();
				string namepic = "a" + item.activeSkill [i];
				Debug.Log (namepic + "NOMBRE IMAGEN");
				skillItem.skillImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("avatar/" + keySprite+"/sprites" , namepic);
			}

			Debug.Log(item.pasiveSkill.Count+"Pasive SKILL POP UP COUNT");
			// Passive skills follow at the next slots and load the sprite named "p" plus the skill
			// id. For example, 3 active and 2 passive fill slots 3 and 4.
			for (int i = item.activeSkill.Count; i < item.pasiveSkill.Count+item.activeSkill.Count; i++) 
			{
				GameObject in_go = Instantiate (popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().skillPrefab);
				in_go.SetActive (true);
				in_go.transform.SetParent (popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().skillsUIList.transform, false);
				SkillItemsUA skillItem = in_go.GetComponent<SkillItemsUA> ();
				skillItem.skillImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("avatar/" + keySprite + "/sprites" , "p" + item.pasiveSkill [i - item.activeSkill.Count] );
			}

			Debug.Log(item.pasiveSkill.Count+item.activeSkill.Count+"SUMA DE HAB");
			// The remaining slots up to ten get the default image; with 3 + 2 skills, that is
			// slots 5 to 9. With ten or more skills, none are added.
			for (int i = item.pasiveSkill.Count+item.activeSkill.Count; i < 10; i++) 
			{
				GameObject in_go = Instantiate (popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().skillPrefab);
				in_go.SetActive (true);
				in_go.transform.SetParent (popUpUnderAttack.GetComponent<PopUpInfoServerUnderAttack> ().skillsUIList.transform, false);
				SkillItemsUA skillItem = in_go.GetComponent<SkillItemsUA> ();
				skillItem.skillImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("menu/sprites" , "ImageDefault" );
			}
		}


		/// <summary>
		/// Destroys only the popup referenced by popUpUnderAttack, which is the latest one opened.
		/// </summary>
		public void  closePopUp()
		{
			Destroy (popUpUnderAttack);
		}
		/// <summary>
		/// Handles only failed "enterMatch" replies sent after StartMatch; a successful reply does
		/// nothing here, and the move to the game arrives through OnRoomJoin.
		/// </summary>
		public override void OnExtensionResponse(BaseEvent evt)
		{
			string cmd = (string)evt.Params["cmd"];

			if (cmd == "enterMatch")
			{
				SFSObject data = (SFSObject)evt.Params["params"];
				if (!data.GetBool("resp"))
				{
					Debug.Log(data.GetInt("er")+ "CONQUER");
					int er = data.GetInt("er");
					// Code 220 gets a two-button popup whose accept button opens the ShopSoftware
					// screen and whose cancel does nothing. Every other code gets a one-button
					// popup with the localized message for that code.
					if(er ==220)
					{
						string[] b = {MLManager.GetString("cancel"),MLManager.GetString("accept")};
						UnityAction[] c = {
							delegate ()
							{
							},
							delegate ()
							{
								ScreenManager.Instance.GoToScreen(ScreenId.ShopSoftware);
							}
						};
						GameObject popup =new PopUp.Builder(PopUpType.TwoButtons, "Error")
							.SetMessage (MLManager.GetString (er))
							.SetButtons (b, c)
							.Build ();
					}
					else
						new PopUp.Builder(PopUpType.OneButton, "PopUp").
					BuildGenericOneButtonPopUp(MLManager.GetString(er)); 
				}
			}
		}

 
		// This room event means we have a proper game room that the client can switch to.
		public override void OnRoomJoin(BaseEvent evt)
		{
			// Only a game room triggers the scene load; joining any other room is logged and
			// ignored.
			SFSRoom room = (SFSRoom)evt.Params["room"];
			Debug.Log("Joined to room: " + room.Name);

			// Is it a game?
			if (room.IsGame)
			{
				// Switch to the battle scene.
				SceneManager.LoadScene ("ChargeArena");
			}

			else
			{
				Debug.Log("Sure, get me a game room and we will talk.");
				return;
			}
		}

		public override void OnRoomJoinError(BaseEvent evt)
		{
			Debug.Log("Join failed: " + evt.Params["errorMessage"]);
			// The localized text is looked up by the error code turned into a string.
			new PopUp.Builder(PopUpType.OneButton, "PopUp").SetMessage(MLManager.GetString(evt.Params["errorCode"].ToString())).SetButton(MLManager.GetString("accept")).Build();
		}

		/// <summary>
		/// Leaving the lobby room is requested from the server here; the screen itself is not
		/// closed by this method.
		/// </summary>
		public override void OnBack()
		{
			BackPressed = true;
			Debug.Log("Leaving room " + lobbyRoom.Name);
			Connection.Send(new LeaveRoomRequest(lobbyRoom));
		}
		public void StartMatch()
		{
			SFSObject data = new SFSObject ();
			// The request goes to the lobby room's extension with empty parameters; the reply is
			// handled in OnExtensionResponse.
			Connection.Send(new ExtensionRequest("enterMatch", new SFSObject(), lobbyRoom));


		}
	
		/// <summary>
		/// If no joined room belongs to GroupId, the screen backs out before any list is built, so
		/// lobbyRoom is non-null for the rest of the screen's use.
		/// </summary>
		protected override void CustomInitialize()
		{
			// Find the LobbyRoom. Necessary. This is our data context.
			lobbyRoom = Connection.JoinedRooms.Where((Room r) => r.GroupId == GroupId).FirstOrDefault(); 

			// If it doesn't exist, back we go.
			if (lobbyRoom == null)
			{
				Debug.Log("Okay... wrong move, get out of here.");
				BackButton.BackImmediately();
				return;
			}


			// With a "serverName" argument the title reads that name in upper case followed by the
			// localized "underAttack" text; otherwise a generic localized title is used.
			if (Args.ContainsKey ("serverName")) 
			{
				PrincipalTitle.text = Args ["serverName"].ToString ().ToUpper () + " " + MLManager.GetString ("underAttack");
			} else 
			{
				PrincipalTitle.text = MLManager.GetString("ServerAttack");
			}

			// Args is emptied after reading, so the server name is used only for this
			// initialization.
			Args.Clear ();
			FillAllList ();


		}

		/// <summary>
		/// Removing every row and checkpoint icon matters because FillCheckPoint builds only into
		/// an empty strip and FillAllList always adds new spectator rows.
		/// </summary>
		protected override void CustomFinalize()
		{
			PrincipalTitle.text = string.Empty;
			CleanAllPlayerItems ();
		}

		/// <summary>
		/// Rewrites a row from one "players" entry. It resets the highlight, identity, icon, level,
		/// skills and click listener, so a reused row keeps nothing from the player it showed
		/// before.
		/// </summary>
		public void UpdatePlayerItemUI(ISFSObject data, PlayerItem item,bool allowedLook= false)
		{
			Debug.Log("UPDATEPLAYERITEMUI");
			if (item == null)
			{
				Debug.Log("Can't work with no player item dude. Abort!");
				return;
			}

			DrawWithAllowedLook (item, allowedLook);

			Debug.Log("Update with: " + data.ToJson());

			item.playerName.text = data.GetUtfString ("name").ToUpper();
			item.Id = data.GetInt ("id");
			item.avatarType = data.GetInt ("avatarType");
			item.facId = data.GetInt ("factionId");
			UpdatePlayerItemIcon (item);
			item.playerLevel.text = data.GetInt ("avatarLevel").ToString ();
			// Old listeners are removed first so a reused row never opens a popup for its previous
			// player, and rows of other factions end up with no click action.
			item.GetComponent<Button> ().onClick.RemoveAllListeners ();
			item.pasiveSkill.Clear ();
			item.activeSkill.Clear ();


			// Skills and the popup listener are set only when the row's faction equals the local
			// user's "facc_id".
			if (Connection.MySelf.GetVariable ("facc_id").GetIntValue () == item.facId) 
			{
				if (data.ContainsKey ("passiveAbilities")) 
				{
					ISFSArray passive = data.GetSFSArray ("passiveAbilities");
					for (int i = 0; i < passive.Size (); i++) {
						// Skill lists are cleared before this, so a reused row holds only the
						// entries from the latest refresh.
						item.pasiveSkill.Add (passive.GetInt (i));
					}
				}

				if (data.ContainsKey ("abilities"))
				{
					ISFSArray active = data.GetSFSArray ("abilities");
					for (int i = 0; i < active.Size (); i++) {
						item.activeSkill.Add (active.GetInt (i));
					}
				}

				item.GetComponent<Button> ().onClick.AddListener (delegate {
					FillPopUp (item);
				});
			}
		}

		/// <summary>
		/// Resolves the list containers and localized texts once, before CustomInitialize runs, and
		/// subscribes to the lobby room group unless the room manager already holds it.
		/// </summary>
		private void Awake()
		{
			spectatorContainer.GetComponent<Image> ().sprite = Utils.AssetBundles.Panel01;
			spectatorContainer.GetComponent<Image> ().type = Image.Type.Sliced;

			defenderContainer.GetComponent<Image> ().sprite = Utils.AssetBundles.Panel01;
			defenderContainer.GetComponent<Image> ().type = Image.Type.Sliced;

			attackerContainer.GetComponent<Image> ().sprite = Utils.AssetBundles.Panel01;
			attackerContainer.GetComponent<Image> ().type = Image.Type.Sliced;

			ChangeAvatarBtn.GetComponent<Image> ().sprite = Utils.AssetBundles.Button01;
			ChangeAvatarBtn.GetComponent<Image> ().type = Image.Type.Sliced;

			EnterBtn.GetComponent<Image> ().sprite = Utils.AssetBundles.Button01;
			EnterBtn.GetComponent<Image> ().type = Image.Type.Sliced;


			// GetComponentInChildren also checks the container itself, so each list is the first
			// layout group found at or below the container.
			this.spectatorsUIList = spectatorContainer.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
			this.defendersUIList = defenderContainer.GetComponentInChildren<VerticalLayoutGroup> ().gameObject;
			this.attackersUIList = attackerContainer.GetComponentInChildren<VerticalLayoutGroup> ().gameObject;
			this.checkPointsUIList = checkPointPanel.GetComponentInChildren<HorizontalLayoutGroup> ().gameObject;

			this.TriangeTitle.sprite= AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", "Indicator");
			this.LineDefenders.sprite= AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", "Line");
			this.LineAttack.sprite= AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", "Line");

			this.TitleDefenders.text = MLManager.GetString ("defenders");
			this.TitleAttackers.text = MLManager.GetString ("attackers");
			this.ChangeAvatarBtnTxt.text = MLManager.GetString ("changeAvatarButton");
			this.EnterBtnTxt.text = MLManager.GetString ("Defend");

		
			user = UserManager.Instance;

			// For updating avatars, kudos, stuff like that.
			if (!Connection.RoomManager.ContainsGroup(GroupId))
			{
				Connection.Send(new SubscribeRoomGroupRequest(GroupId));
			}

		}

		/// <summary>
		/// The player-row query is lazy and is read only in the final loop; Destroy is deferred, so
		/// the objects stay until the end of the frame.
		/// </summary>
		private void CleanAllPlayerItems()
		{
			var children = spectatorsUIList.GetComponentsInChildren<PlayerItem>()
				.Concat(attackersUIList.GetComponentsInChildren<PlayerItem>())
				.Concat(defendersUIList.GetComponentsInChildren<PlayerItem>());

			CheckItem[] checks = checkPointsUIList.GetComponentsInChildren<CheckItem> ();
			foreach (CheckItem item in checks)
				Destroy (item.gameObject);

			foreach (PlayerItem item in children)
				Destroy (item.gameObject);
		}

		/// <summary>
		/// Updates a row from a user's variables: only the highlight, avatar icon and level change,
		/// while the name and skills stay as they were.
		/// </summary>
		private void UpdatePlayerItemUI(User user, PlayerItem item, bool allowedLook = false)
		{
			Debug.Log("Updating ui stuff.");
			// The "avatarType" variable is read for this log before the null check on the row.
			Debug.Log("Avatar: " + user.GetVariable("avatarType").GetIntValue());
			if (item == null)
			{
				Debug.Log("Can't work with no player item. Abort!");
				return;
			}


			DrawWithAllowedLook (item, allowedLook);

			item.avatarType = user.GetVariable ("avatarType").GetIntValue();
			UpdatePlayerItemIcon (item);

			item.playerLevel.text = user.GetVariable ("avatarLevel").GetIntValue().ToString();
		}

		/// <summary>
		/// Maps avatar types 1 to 4 to their small icon sprite; any other type passes a null sprite
		/// name to the asset lookup.
		/// </summary>
		private void UpdatePlayerItemIcon(PlayerItem item)
		{

			string namePhoto  = null;



			switch (item.avatarType) {
			case 1:
				{
					namePhoto = "IconAvatarStrikerSmall";

					break;
				}
			case 2:
				{
					namePhoto = "IconAvatarFixerSmall";
					break;
				}
			case 3:
				{
					namePhoto = "IconAvatarGunnerSmall";
					break;
				}
			case 4:
				{
					namePhoto = "IconAvatarGuardianSmall";
					break;
				}


			}

			item.playerImage.sprite = AssetBundlesManager.GetAsset<Sprite> ("menu/sprites", namePhoto);

		}

		/// <summary>
		/// The not-allowed branch resets the colour and style, so a row that loses its permission
		/// loses the highlight on its next update.
		/// </summary>
		private void DrawWithAllowedLook(PlayerItem item, bool allowed)
		{

			if (allowed) 
			{
				// Allowed players get a bold green name.
				item.playerName.color = new Color32 (52, 204, 103, 255);
				item.playerName.fontStyle = FontStyle.Bold;
			} 

			else 
			{
				item.playerName.color = Color.white;
				item.playerName.fontStyle = FontStyle.Normal;
			}
		}


		/// <summary>
		/// Builds one spectator row per user in the lobby room, highlighting users named in
		/// "defendersAllowed". It then fills the defender and attacker columns and the checkpoint
		/// strip from the room variables, if they are present.
		/// </summary>
		private void FillAllList()
		{
			List<User> players = lobbyRoom.UserList;
			ISFSArray defendAllow = null;

			if (lobbyRoom.ContainsVariable("defendersAllowed")) 
			{
				defendAllow = lobbyRoom.GetVariable("defendersAllowed").GetSFSArrayValue();
				Debug.Log("Defenders allowed: " + defendAllow.ToJson());
		
			}

			// Create all the player items for our spectator room.
			foreach (User user in players)
			{
				Debug.Log ("ENTRE FILL ALL LIST");
				// The player item that we want to manipulate.
				GameObject in_go = Instantiate (playerItemPrefab);
				in_go.SetActive (true);
				// Spectator rows are always new here; CustomFinalize removes them, so they do not
				// pile up between visits.
				in_go.transform.SetParent (spectatorsUIList.transform, false);
				PlayerItem item = in_go.GetComponent<PlayerItem> ();
				item.playerName.text = user.Name.ToUpper ();
				item.Id = user.Id;
				Debug.Log("Name: " + user.Name);
				bool allow = false;
				// See if they are allowed to look.
				if (defendAllow != null) 
				{
					allow= defendAllow.Contains (user.Name);
				}
				
				UpdatePlayerItemUI(user, item, allow);
			}

			if (lobbyRoom.ContainsVariable ("players")) 
			{
				Debug.Log ("Players FILL ALL LIST");
				if (lobbyRoom.GetVariable ("players") != null) {
					ISFSArray data = (ISFSArray)lobbyRoom.GetVariable ("players").GetSFSArrayValue ();
					FillDefendersAttackers (data);
				}
			}

			if (lobbyRoom.ContainsVariable ("checkpoints")&&lobbyRoom.GetVariable("checkpoints")!=null) 
			{
				Debug.Log ("Checkpoint is null: " + lobbyRoom.GetVariable("checkpoints").IsNull());
				// A checkpoints variable holding an explicit null value is skipped, so the strip
				// stays empty until a room-variable update arrives.
				if (!lobbyRoom.GetVariable("checkpoints").IsNull ()) {
					ISFSObject  data = lobbyRoom.GetVariable ("checkpoints").GetSFSObjectValue ();

					FillCheckPoint (data);
				}
			}


		}

	}
}
