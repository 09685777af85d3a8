using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Entities.Variables;
using Sfs2X.Logging;
using Newtonsoft.Json;
using Tapdaq;
using Facebook.Unity;

namespace Bravavia.Arena
{
	/// <summary>
	/// Client side of one battle. It turns local input into SmartFox extension requests and routes
	/// server commands to avatars, turrets, checkpoints and UI. One instance per battle scene,
	/// exposed through Instance.
	/// </summary>
	public sealed class ArenaNetManager : SFSEventListener
	{
		/// <summary>
		/// Static, so this time window and requestCount are shared across instances and survive
		/// scene reloads.
		/// </summary>
		private static float deltaTime = 0.0f;
		private bool isVideoAdAllowed;
		private static ArenaNetManager instance;
		private bool istutorial;
		public bool isConquest = false;

		private bool fBShare;
        private bool salirDelRoom = false;
        private bool endBatle = false;
        private bool spawM = false;
		private bool gotoMenu = false;
        private bool firstSpaw = false;
		private UserManager user;
		private int avatarType;
		private static int requestCount = 0;
		private bool setTheHandPlayer=false;
        private bool isGoingAFK=false;
		private FacebookManager facebookManager;
		public int id = 0;
		private int video_timer = 0;
		private bool isSetTime = false;
		private float timeLastSend;
		private int ev;
		private int xp;
		public  static ArenaNetManager Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Reads Connection.MySelf, so it is only valid while connected.
		/// </summary>
		public int myID
        {
            get { return Connection.MySelf.Id; }
        }

		/// <summary>
		/// In Conquest the faction comes from the user's facc_id variable. Other modes use the team
		/// variable.
		/// </summary>
		public int myFaction
		{
			get 
			{ 
				return Connection.LastJoinedRoom.GetVariable("gameType").GetStringValue().Equals("Conquest") ? Connection.MySelf.GetVariable("facc_id").GetIntValue() : Connection.MySelf.GetVariable("team").GetIntValue(); 
			}
		}
        public int MyRespawnTime
		{
			get
			{ 
				// Conquest always reports 0 respawn time.
				return Connection.LastJoinedRoom.GetVariable("gameType").GetStringValue().Equals("Conquest") ? 0 : Connection.MySelf.GetVariable("respawnTime").GetIntValue(); 
			}
		}

		/// <summary>
		/// Every read while the room flags a tutorial sends a tutorialBattleStart analytics event,
		/// so each call site adds one event. With no game room joined, the last cached value is
		/// returned.
		/// </summary>
		public bool IsTutorial 
		{
			get{
				Room sfsRoom = Connection.JoinedRooms.Where(r => r.IsGame).FirstOrDefault();


				if (sfsRoom != null && sfsRoom.GetVariable("isTutorial")!=null) {

					istutorial = (sfsRoom.GetVariable ("isTutorial").GetBoolValue ());

					if (istutorial) {

						Analytics.CustomEvent ("tutorialBattleStart", new Dictionary<string, object> {

							{ "user_name",UserManager.Instance.Nickname },
							{ "user_facc", Connection.MySelf.GetVariable ("facc_id").GetIntValue () }

						});

						Debug.Log ("tutorialBattleStart");

					}
					return istutorial;

				}else {
                    
					return istutorial;
				}
			}
		}

        /// <summary>
        /// First joined room marked as a game, or null when no battle room is joined.
        /// </summary>
        private Room roomBattalla
        {
			get
			{         
				Room sfsRoom = Connection.JoinedRooms.Where(r => r.IsGame).FirstOrDefault();
				return sfsRoom;
			}
        }

        public int MyAvatarType
        {
            get { return Connection.MySelf.GetVariable("avatarType").GetIntValue(); }
        }

		/// <summary>
		/// False when no battle room is joined, so it is safe to read after leaving.
		/// </summary>
		public bool IsConquest
		{
			get
			{
				if (roomBattalla != null)
				{
					return roomBattalla.GetVariable("gameType").GetStringValue().Equals("Conquest");
				}
				else return false;
			}
		}
		public bool isPrivateMatch
		{
			get
			{
				if (roomBattalla != null)
				{
					return roomBattalla.GetVariable("gameType").GetStringValue().Equals("PrivateMatch");
				}
				else return false;
			}
		}
 		/// <summary>
 		/// Returns the value cached in Start instead of querying the room, so it still answers
 		/// after the room is left.
 		/// </summary>
 		public bool IsConquest2
		{
			get
			{
				return isConquest;
			}
		}

		void Awake()
		{
			instance = this;
			// Keeps the screen on and forces landscape for the whole battle.
			UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
			UnityEngine.Screen.orientation  = ScreenOrientation.LandscapeLeft;
		}

		void Start() 
		{
			
            if(Connection == null) 
            {
                SceneManager.LoadScene("Splash");
            }
            else
            {
				user = UserManager.Instance;
				AddListeners();
				TimeManager.Instance.Init();
				UIManager.Instance.ChargeSprite();
                
				// In Conquest, other players are requested at once and our own spawn follows after
				// 6 s. Other modes only request our own spawn.
				if (IsConquest)
				{
					SpawnOther();
					StartCoroutine(SpawnMy());
				}
				else
				{
					
					SendSpawnRequest();
				}
				
            }
			SkillButtons.currentSkill=1;
			SkillButtons.touchButton=false;
			id = myID;
			isConquest = IsConquest;
            // Enables lag monitoring with a 4 s interval averaged over 30 samples. Results arrive
            // in OnPingPong.
            Connection.EnableLagMonitor(true, 4, 30);

			facebookManager = FindObjectOfType<FacebookManager>();
			// Subscriptions made here are removed in OnDestroy.
			facebookManager.FacebookShareLoggedIn += OnFacebookShareLoggedIn;
			facebookManager.FacebookShareLoginCancelled += OnFacebookShareLoginCancelled;

			TDCallbacks.AdAvailable += OnAdAvailable;
			TDCallbacks.RewardVideoValidated += OnRewardVideoValidated;
		}

		/// <summary>
		/// Delays our own spawn request so the sD reply for other players can be handled first.
		/// </summary>
		IEnumerator SpawnMy()
		{
			yield return new WaitForSeconds (6.0f);
			SendSpawnRequest ();
		}
		//======================================================================
		//	SERVER REQUESTS
		//======================================================================
		
		public override void SendExtensionRequest(string extensionName, ISFSObject data, string room = null)
		{
			// Sends an Extension Request to the Server-Side part of the game
			if (endBatle)
				return;

			// Without a battle room nothing can be sent, so the client returns to the menu scene.
			if (roomBattalla == null) 
			{
				SceneManager.LoadScene ("ToMenu");
				return;
			}
			// The room argument is ignored. Requests always target the current battle room.
			ExtensionRequest request = new ExtensionRequest(extensionName, data, roomBattalla);
			Connection.Send(request);
			requestCount++;
		}
		public void Update()
		{
			deltaTime += Time.deltaTime;

			// Resets requestCount once more than a second has accumulated, giving a roughly
			// one-second counting window.
			if (deltaTime > 1.0f) 
			{
				requestCount = 0;
				deltaTime = 0.0f;
			}
		}
		

		//======================================================================
		//	SERVER RESPONSES
		//======================================================================
		
		public override void OnExtensionResponse(BaseEvent evt)
		{
			// Every handler below runs inside the try block, so an exception in one command is
			// logged and does not stop later events from being handled.
			base.OnExtensionResponse(evt);
			string  cmd 	= (string) evt.Params["cmd"];
			ISFSObject dt	= (SFSObject)evt.Params["params"];
			try
			{

				switch (cmd)
				{
					case "sD":
						Debug.Log ("Spawn... Others...... " + dt.ToJson ());
						break;
					case "sP":
						Debug.Log ("Spawning Players: "+dt.ToJson());
						HandleInstantiatePlayer		(dt);
						break;
					case "t":
						HandleServerTime(dt);
						break;
					case "tr":
						HandleTransform				(dt);
						break;
					case "nT":
						HandleNoTransform				(dt);
						break;
					case "aN":
						HandleAnimation				(dt);
					break;
					case "eG":
					
						break;
					case "kI":
						HandleKill				(dt);
						break;
					case "hE":
						HandleHealthChange			(dt);
						break;
					case "eH":
						HandleSkills				(dt);
						break;
					case "vU":
						HandleUpdateVelocity		(dt);
						break;
					case "rH":
						HandleAnimationSkills				(dt);
						break;
					case "tS":
						
						break;
					case "iS":
						HandleStartSkill				(dt);
						break;
					case "eS":
						HandleEndSkill				(dt);
						break;
					case "ti":

						int ha = dt.GetInt("ha");
						int id = dt.GetInt("id");
				
						// ha 3 plays the knockback and ha 7 plays the chain hit. Both then take
						// the server position correction, which only affects my own avatar.
						if (ha.Equals(3))
						{
							//personaje que recibe el knock
							PlayersManager.Instance.Avatar.KnockRecive();

						}
						if(ha.Equals(7)){
							//personaje (fixer - chain Heal) que recibe heal
							PlayersManager.Instance.Avatar.SendMessage("ChainHit");				
							PlayersManager.Instance.Avatar.SendMessage("ChainHitFx");			

						}
						HandleNoTransform(dt);
						break;

					case "tO":
						HandleSpawTurrets		(dt);
						break;
					case "tL" :
						HandleTurretsTarget		(dt);
						break;
					case "tt" :
						HandleRotateTurrets		(dt);
						break;
					case "dT" :
						HandleShotTurrets		(dt);
						break;
					case "tH" :
						HandleTurretsHealth		(dt);
						break;
					case "tG" :
						HandleHitsTurrets		(dt);
						break;
					case "tK" :
						HandleTurretsDeath		(dt);
						break;
					case "aP" :
						HandlePassiveSkills		(dt);
						break;
					case "wP" :
						break;
					case "sC" :
						HandleCheckpointSpaw	(dt);
						break;
					case "cG" :

						break;

					case "dC" :
						HandleShotCheckpoint	(dt);
						break;
					case "kH" :
						HandleUpdateCheckpoint(dt);
						break;
					case "score":
						break;
					case "ER":
						HandleERROR(dt);
						break;
					case "xp":

						break;
					case "mS":
						HandleMessageInGame(dt);
						break;
					case "fP":
						
						Debug.Log ("fin de pelaea: !!!!!!!!!!!!! " + dt.ToJson ());

						UIManager.Instance.HidenSniper ();
						UIManager.Instance.HideWaitingForPlayers ();
						// Preloads the end-battle rewarded video before the end screen appears.
						AdManager.LoadRewardedVideo("end_battle");

						if (IsTutorial)
						{
							
							Analytics.CustomEvent ("tutorialBattleEnd", new Dictionary<string, object> {
								
								{ "user_name",UserManager.Instance.Nickname },
								{ "user_facc", Connection.MySelf.GetVariable ("facc_id").GetIntValue () }

							});
							Debug.Log ("tutorialBattleEnd");

							UserManager.Instance.firstBattleDone = true;
							ArenaTutorialManager.Instance.SetVictoryMsm ();
						}

						HandleBattleEnded(dt);

						// CancelInvoke with no name stops every invoked method, including the
						// repeating SincTime and any running UpdateTimer. It must run before
						// addVideoCounter, or it would cancel the countdown that call starts.
						CancelInvoke ();
						// A missing video_reward key counts as not allowed. OnAdAvailable reads
						// this flag.
						if(!dt.IsNull("video_reward") && dt.GetBool ("video_reward")){
							isVideoAdAllowed = true;
						}else{
							isVideoAdAllowed = false;

						}
						int secondsVideo = dt.GetInt ("vire_secods_left");

						// A positive value means a video is still on cooldown. The button stays
						// disabled until UpdateTimer reaches 0.
						if (secondsVideo>0) {//cuando vuelve de un ad de un anuncio
							UIManager.Instance.setAdButtonInteractable(false);

							addVideoCounter (secondsVideo);
						}else{
							Debug.Log("video timer 0");
						}
					
						break;
                     case "cD":
                        HandleCoolDown(dt);
                        break;
					case "qT":
						HandhelSincTime(dt);

						break;
                    case "afk":
                        UIManager.Instance.ShowAFKWarning(true, dt);
                        break;
					case "facebook_share":
						Debug.Log("Facebook Share: " + dt.ToJson());
						bool fbs = dt.GetBool("resp");
						if (fbs) 
						{
							int vc = dt.GetInt("vc");
							new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString("serverReward", false) + " : " + vc + " Vc.");
							// The server reply only triggers this local balance increase when resp
							// is true.
							UserManager.Instance.Virtcoins += vc;

						}
						

						break;
					case "video_reward":
						if (dt.GetBool ("resp")) {
							Debug.Log ("video Reward given");
							String str = MLManager.GetString ("videoRewardXP", true, "\n\n");

							new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(str+" "+dt.GetInt("vire_quantity")+" "+dt.GetUtfString("vire_type"));

							// The XP shown is twice vire_quantity. For example, a quantity of 50
							// displays "+100".
							int newExp = 2*dt.GetInt("vire_quantity");

							UIManager.Instance.earndXPText.text = MLManager.GetString ("xpearndbattle", false) + " +" + newExp.ToString();

						}
						break;

                    default:
						break;
				}
			}
			catch (Exception e)
			{
				Debug.Log ("Exception handling response: " + e.Message +" >>> "+ e.StackTrace);
			}
		}

		private void addVideoCounter(int secs) {
			video_timer = secs;
			// Zero or a negative value enables the button right away.
			if (video_timer > 0) {
				// A delay of 0 makes the first tick run immediately.
				InvokeRepeating ("UpdateTimer", 0.0f, 1.0f);
			} else {
				UIManager.Instance.setAdButtonInteractable(true);
			}
		}

		private void UpdateTimer() {
			// The counter is decremented before it is checked. For example, secs 3 shows 2 and
			// then 1, and enables the button on the third tick, about 2 s later.
			video_timer--;
			if (video_timer > 0) {
				UIManager.Instance.ChangeVideoAdButtonStatus (true, Utils.Time.Format( video_timer));
			} else {
				UIManager.Instance.setAdButtonInteractable(true);
				UIManager.Instance.videoAdButton.GetComponentInChildren<Text> ().text = MLManager.GetString ("txtVideoAdXp", false).ToUpper ();
				CancelInvoke ("UpdateTimer");
			}
		}

		private void HandhelSincTime(ISFSObject dt)
		{
			long nTime = dt.GetLong ("t");

			// nTime is a long, so the division truncates to whole seconds before the float
			// conversion. For example, 125999 ms gives 125.
			float localizacionServerTime = nTime / 1000;

			UIManager.Instance.setTime((int)localizacionServerTime);
		}

		private void HandleShotCheckpoint(ISFSObject dt)
		{
			int idc 	= dt.GetInt("idc");
			int id 		= dt.GetInt("id");
				
			PlayersManager.Instance.ShootCheckpoint (idc, id);
		}

        /// <summary>
        /// Always targets the local avatar. The message carries no player id.
        /// </summary>
        private void HandleCoolDown(ISFSObject dt)
        {
            float now = dt.GetFloat("cd");
            string skillId = dt.GetUtfString("sk");
			PlayersManager.Instance.Avatar.SkillsPerpetuationInTime(skillId, now);
        }

        private void HandleEndSkill(ISFSObject dt)
		{
			int id	 		= dt.GetInt("id");
			string skl 		= dt.GetUtfString("sk");
			// For my avatar, each skill code maps to a UI pair: DesblocTheSkill(k) unlocks slot k
			// and CoolDownShow(k+1) starts its timer.
			if(id==myID){
				//Mi Avatar

				if(skl=="SB"){
					float cdxSB	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(11);
					UIManager.Instance.CoolDownShow(12,cdxSB,true);
					PlayersManager.Instance.RemoveFX(id+skl);
					// SB, GN, DB and CB return before EndMySkill, so their end is handled only
					// through these UI calls.
					return;
				}
				if (skl == "GN") {
					float cdGN = dt.GetFloat ("cd");
					UIManager.Instance.DesblocTheSkill (3);
					UIManager.Instance.CoolDownShow (4, cdGN, true);
					return;

				}

				if(skl=="MT"){
					float cdMT	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(5);
					UIManager.Instance.CoolDownShow(6,cdMT,true);
				}
				if(skl=="IN"){
					float cdIN	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(6);
					UIManager.Instance.CoolDownShow(7,cdIN,true);
				}

				if(skl=="SP"){
					float cdsSP	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(10);
					UIManager.Instance.CoolDownShow(11,cdsSP,true);
					UIManager.Instance.DesactiveCancelButton(11);
					UIManager.Instance.HidenSniper ();

				}
				if(skl=="FT"){
					float cdTF	= dt.GetFloat("cd");
					UIManager.Instance.DesactiveCancelButton(2);
					UIManager.Instance.DesblocTheSkill(1);
					UIManager.Instance.CoolDownShow(2,cdTF,true);
				}
				if(skl=="VA"){
					
					float cdVA = dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(0);
						UIManager.Instance.CoolDownShow(1,cdVA,true);
				}
				if(skl=="DB"){
					float cdsDB	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(7);
					UIManager.Instance.CoolDownShow(8,cdsDB,true);
					return;
				}
				if(skl=="CB"){
					return;
				}
				if(skl=="H+"){
					int fId = dt.GetInt("fId");
					if(fId == myID)
						PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>().SetHealPlus(true);
					else
						PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>().SetHealPlus(false);
						// The name passed to EndMySkill is rewritten from H+ to HPlus.
						skl="HPlus";
				}
				if(skl=="RA"){
					
					// On my own avatar, the end of RA divides range by the same va that the start
					// multiplied it by, which returns it to its previous value.
					float va = dt.GetFloat ("va");
					if (PlayersManager.Instance.Avatar != null)
					PlayersManager.Instance.Avatar.range = PlayersManager.Instance.Avatar.range/va;

					float cdsRA = dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(10);
					UIManager.Instance.CoolDownShow(11,cdsRA,true);
				}
				if(skl=="TH"){

					float va = dt.GetFloat ("va");

					va = va-1;
					PlayersManager.Instance.Avatar.attackRate  /= va;
				
				}
                if (skl == "ST")
                {
                    // Fades out the stun audio snapshot over 2.25 s. The start of the stun fades
                    // it in over 0.2 s.
                    AudioMixerManager.Instance.SnapshotToSnapshot(2.25f);//stun
                }
				if(skl=="RN"){
					
					// idc decides whose buttons change. Only when it equals my id is the local
					// cooldown UI updated.
					int idc = dt.GetInt("idc");
					if(idc==myID)
					{
						float cdRN	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(4);
						UIManager.Instance.CoolDownShow(5,cdRN,true);
					}
				}
				if(skl=="HS"){
					
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
					{
						float cdHS	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(5);
						UIManager.Instance.CoolDownShow(6,cdHS,true);
					}

				}
				if(skl=="SL"){
					
					int idc  	= dt.GetInt("idc");
					if(idc==myID)
					{
						float cdSL	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(5);
						UIManager.Instance.CoolDownShow(6,cdSL,true);

					}

				}
				if(skl=="RA"){
					
					int idc 	= dt.GetInt("idc");

					if(idc==myID)
					{
						
						float cdRA	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(10);
						UIManager.Instance.CoolDownShow(11,cdRA,true);
					}
				}
				if(skl=="DC"){
					UIManager.Instance.DesBlockSkillsButton(true);
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
					{
						float cdDC	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(11);
						UIManager.Instance.CoolDownShow(12,cdDC,true);

					}

				}

				if(skl=="LL"){
					
					float cdLL 	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(14);
					UIManager.Instance.CoolDownShow(15, cdLL, true);

				}



				if(skl=="BA"){
					
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
					{
						
						float cdBA 	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(16);
						UIManager.Instance.CoolDownShow(17, cdBA, true);
					}
				}

				if (skl == "RE") {
					int idc = dt.GetInt("idc");
					if (idc == myID) {
						float cdRE = dt.GetFloat ("cd");
						UIManager.Instance.DesblocTheSkill (17);
						UIManager.Instance.CoolDownShow(18,cdRE,true);
					}
				}

				if(skl=="SI"){
					int idc 	= dt.GetInt("idc");
					UIManager.Instance.DesBlockSkillsButton(true);
					if(idc==myID)
					{
						
						float cdSI 	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(7);
						UIManager.Instance.CoolDownShow(8, cdSI, true);
					}
				}

				if(skl=="EB"){
					
					float cdEB 	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(12);
					UIManager.Instance.CoolDownShow(13, cdEB, true);

				}

				if(skl=="EM"){
					float cdEM	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(13);
					UIManager.Instance.CoolDownShow(14, cdEM, true);

				}

				if(skl=="HB"){
					float cdEM	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(14);
					UIManager.Instance.CoolDownShow(15, cdEM, true);

				}

				if(skl=="SN"){
					float cdEM	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(15);
					UIManager.Instance.CoolDownShow(16, cdEM, true);

				}

				if(skl=="RG"){
					Debug.Log ("End Rage!!!!!!!");
					float cdEM	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(3);
					UIManager.Instance.CoolDownShow(4, cdEM, true);
				}

				if(skl=="IC"){
					float cdEM	= dt.GetFloat("cd");
					UIManager.Instance.DesblocTheSkill(3);
					UIManager.Instance.CoolDownShow(4, cdEM, true);
				}

				// Every code that reaches this point, including ones with no branch above, is
				// forwarded to PlayersManager.
				PlayersManager.Instance.EndMySkill (skl);




			}else{
				//Net avatar


				if(skl=="SB"){
					PlayersManager.Instance.RemoveFX(id+skl);
					return;
				}
				if (skl == "GN")
					return;
				if(skl=="CB"){
					Debug.Log("1 end Charge Bolt: " + dt.ToJson());
				}
				if(skl=="H+"){
					int fId = dt.GetInt("fId");
					if(fId == myID)
						PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>().SetHealPlus(true);
					else
						PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>().SetHealPlus(false);
					skl="HPlus";
				}
				if(skl=="RN"){
					
					int idc = dt.GetInt("idc");
					if(idc==myID)
					{
						float cdRN	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(4);
						UIManager.Instance.CoolDownShow(5,cdRN,true);
					}
				}

				if(skl=="HS"){
					
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
					{
						float cdHS	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(5);
						UIManager.Instance.CoolDownShow(6,cdHS,true);
					}

				}
				if(skl=="SL"){
					
					int idc  	= dt.GetInt("idc");
					if(idc==myID)
					{
						float cdSL	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(5);
						UIManager.Instance.CoolDownShow(6,cdSL,true);

					}

				}

				if(skl=="SI"){
					int idc  	= dt.GetInt("idc");
					if(idc==myID)
					{
						float cdSI	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(7);
						UIManager.Instance.CoolDownShow(8,cdSI,true);

					}

				}

				if(skl=="RA"){
					
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
					{
						float cdRA	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(10);
						UIManager.Instance.CoolDownShow(11,cdRA,true);
					}

					float va = dt.GetFloat ("va");

					PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers> ().thisAvatar.range = PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers> ().thisAvatar.range*va;

					if(PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers>().thisAvatar.AvatarType==2){
						
						PlayersManager.Instance.GetRecipient (id).GetComponent<FixerParticlesFX>().MyRange = PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers>().thisAvatar.range;
					}
				}
				if(skl=="DC"){
					
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
					{
						float cdDC	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(11);
						UIManager.Instance.CoolDownShow(12,cdDC,true);

					}

				}
				if(skl == "LL"){
					int idc 	= dt.GetInt("idc");
					Debug.Log("Others Life link" + dt.ToJson());
					if(idc==myID){
						float cdLL 	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(14);
						UIManager.Instance.CoolDownShow(15, cdLL, true);
					}
				}

				if(skl=="BA"){
					
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
					{
						float cdBA 	= dt.GetFloat("cd");
						UIManager.Instance.DesblocTheSkill(16);
						UIManager.Instance.CoolDownShow(17, cdBA, true);
					}
				}

				if(skl=="CB"){
					Debug.Log("2end Charge Bolt: " + dt.ToJson());
				}
                // Other players' skill ends are forwarded with the possibly rewritten name and the
                // caster's id.
                PlayersManager.Instance.EndNetPlayersSkill(skl, id);
			}
		}
		
		private void HandleStartSkill(ISFSObject dt)
		{
			// Any skill start clears the AFK warning, just as sending movement does.
			UIManager.Instance.ShowAFKWarning (false, null);
			int id 	 		= dt.GetInt("id");
			string skl 	 	= dt.GetUtfString("sk");
			if(id==myID){
				if(skl=="EM")
				{
					// These skills reset the selected skill to 1 on both SkillButtons and
					// MouseMovement so the next tap is a basic attack.
					SkillButtons.currentSkill = 1;
					MouseMovement.Instance.currentSkill = 1;
					UIManager.Instance.DeseceltTheSkill(14);

				}
				if( skl == "HB" )
				{
					SkillButtons.currentSkill = 1;
					MouseMovement.Instance.currentSkill = 1;
					UIManager.Instance.DeseceltTheSkill(15);

				}
				if(skl == "RG")
				{
					SkillButtons.currentSkill = 1;
					MouseMovement.Instance.currentSkill = 1;
					UIManager.Instance.DeselectSkills(2);
					UIManager.Instance.DeseceltTheSkill(4);


				}
				if(skl=="SB"){
				
					UIManager.Instance.DeseceltTheSkill(12);
				}

				if (skl == "IC") {
					UIManager.Instance.DeseceltTheSkill (4);
				}

				if(skl=="MT"){
					UIManager.Instance.DeseceltTheSkill(6);
				}

				if (skl == "RE") {
					UIManager.Instance.DeseceltTheSkill (18);
				}
				
				// GN, DB, SB, CB and LH return before StartMySkill. Their start only changes UI.
				if (skl == "GN") {
					UIManager.Instance.DeseceltTheSkill (4);
					return;
				}

				if(skl == "EB") {
					UIManager.Instance.DeseceltTheSkill(13);
				}

				if(skl == "SN") {
					UIManager.Instance.DeseceltTheSkill(16);
				}

				if(skl == "SI"){
					int idc = dt.GetInt("idc");
					SkillButtons.currentSkill = 1;
					MouseMovement.Instance.currentSkill = 1;
					UIManager.Instance.DeselectSkills(2);
					UIManager.Instance.BlockSkillsButton(true);
					if(idc==myID)
						UIManager.Instance.DeseceltTheSkill(8);
				}

				if(skl=="DC"){
					int idc 	= dt.GetInt("idc");
					SkillButtons.currentSkill = 1;
					MouseMovement.Instance.currentSkill = 1;
					UIManager.Instance.DeselectSkills(2);
					UIManager.Instance.BlockSkillsButton(true);

					if(idc==myID)
					{
							UIManager.Instance.DeseceltTheSkill(12);
						
					}

				}

				if(skl=="RN"){
					
					int idc = dt.GetInt("idc");
					if(idc==myID)
						UIManager.Instance.DeseceltTheSkill(5);
				}

				if(skl=="DB"){
				
					UIManager.Instance.DeseceltTheSkill(8);
					return;
				}
				if(skl=="FT"){
					UIManager.Instance.DeseceltTheSkill(2);
					UIManager.Instance.BlockSkillsButton(true);
					UIManager.Instance.ActiveCancelButton(2);
				}

				if(skl=="HS"){
					
					Debug.Log("Haste..... "+dt.ToJson().ToString());
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
						UIManager.Instance.DeseceltTheSkill(6);
				}
				if(skl=="SB"){
					
					return;
				}

				if(skl=="SP"){

					UIManager.Instance.ShowSniper ();
					UIManager.Instance.DeseceltTheSkill(11);
					UIManager.Instance.ActiveCancelButton(11);
				}

				if(skl=="CB"){
				
					return;
				}

				if(skl=="LH"){
				
					return;
				}
				if(skl=="IN"){
					UIManager.Instance.DeseceltTheSkill(7);
					HandleNoTransform(dt);
				}
				
				// HPlusM is used when the fId player is me. Otherwise the name is HPlus.
				if(skl=="H+"){
					skl="HPlus";
					int fId = dt.GetInt("fId");
					if(fId == myID)
						skl += "M";

				}
				if(skl=="ST"){
					UIManager.Instance.ShowFeedbackMessage("Stunned", true);
				}
				if(skl=="RA"){
					
					// The skill name gets a suffix from the direction of the change. For example,
					// range 10 with va 1.2 becomes 12 and plays "RAMas"; va 0.8 gives 8 and
					// "Menos".
					float va = dt.GetFloat ("va");
					float before  = PlayersManager.Instance.Avatar.range;
					PlayersManager.Instance.Avatar.range = PlayersManager.Instance.Avatar.range*va;

					if(PlayersManager.Instance.Avatar.range > before){
						skl+="Mas";
					}else{
						skl+="Menos";
					}
				}

				// For LL, the fId player's effect is aimed at my avatar and the skill plays on fId
				// rather than on me.
				if(skl == "LL"){
					Debug.Log (" Life link 2: " + dt.ToJson());
					int fId = dt.GetInt("fId");
					PlayersManager.Instance.GetRecipient (fId).GetComponent<FixerParticlesFX>().targetLL = PlayersManager.Instance.Avatar.gameObject;
					PlayersManager.Instance.StartNetPlayersSkill (skl, fId);
					return;
				}

				if(skl=="TH"){

					float va = dt.GetFloat ("va");

					// Start multiplies attackRate by (va - 1) and end divides by the same amount,
					// so the two cancel. For example, va 1.5 gives ×0.5 on start and ÷0.5 on end.
					va = va-1;
					PlayersManager.Instance.Avatar.attackRate  *= va;

				}
				if (skl == "ST") {
					AudioMixerManager.Instance.SnapshotToStunSnapshot (0.2f);
				}
				PlayersManager.Instance.StartMySkill(skl);


			}else{
				//Net avatar
				if(skl=="GN")
					return;


				if(skl=="RN"){
					
					int idc = dt.GetInt("idc");
					if(idc==myID)
						UIManager.Instance.DeseceltTheSkill(5);
				}

				if(skl=="DC"){
				
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
						UIManager.Instance.DeseceltTheSkill(12);

				}

				if(skl=="SI"){
					int idc 	= dt.GetInt("idc");

					if(idc==myID)
						UIManager.Instance.DeseceltTheSkill(8);
				}
				
				if(skl=="HS"){
					
					int idc 	= dt.GetInt("idc");
					if(idc==myID)
						UIManager.Instance.DeseceltTheSkill(6);
				}
				if(skl=="SL"){
					
					int idc  	= dt.GetInt("idc");
					if(idc==myID)
						UIManager.Instance.DeseceltTheSkill(6);
					
				}

				if(skl=="SB"){
					return;
				}

				if (skl == "CB") {
					Debug.Log("1 Start Charge Bolt: " + dt.ToJson());
				}
				if(skl=="LH"){

					// LH is only applied to players that are already spawned locally. Unknown ids
					// are skipped.
					if (PlayersManager.Instance.IsContaintID (id)) {
						Debug.Log ("Last Hitttt set");
						PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers> ().IsLastHit = true;
						PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers> ().LastHitFBS();
					}

					return;
				}
				if(skl=="H+"){
					skl="HPlus";
					int fId = dt.GetInt("fId");
					if(fId == myID)
						skl += "M";

				}
				
				if (skl == "LL") {
					int fId = dt.GetInt("fId");
					Debug.Log(" Life link 3: " + dt.ToJson());
					if (fId == myID) {

						UIManager.Instance.DeseceltTheSkill(15);
						PlayersManager.Instance.Avatar.GetComponent<FixerParticlesFX>().targetLL = PlayersManager.Instance.GetRecipient(id).gameObject;
						PlayersManager.Instance.StartMySkill (skl);
						return;
					} else {
						PlayersManager.Instance.GetRecipient(fId).GetComponent<FixerParticlesFX>().targetLL = PlayersManager.Instance.GetRecipient (id).gameObject;
						id = fId;
					}
				}
				if (skl == "RA") {
					
					float va = dt.GetFloat ("va");

					float before = PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers>().thisAvatar.range;

					PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers> ().thisAvatar.range = PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers> ().thisAvatar.range*va;

					if(PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers>().thisAvatar.range > before){
						skl+="Mas";
					}else{
						skl+="Menos";
					}

					if(PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers>().thisAvatar.AvatarType==2){

						PlayersManager.Instance.GetRecipient (id).GetComponent<FixerParticlesFX>().MyRange = PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers>().thisAvatar.range;
					}
				}
				if(skl=="CB"){
					Debug.Log("2 Start Charge Bolt: " + dt.ToJson());
				}
                PlayersManager.Instance.StartNetPlayersSkill(skl, id);
			}

		}

		public void SendAttack(ISFSObject data)
		{
			SendExtensionRequest ("aA", data, Connection.LastJoinedRoom.Name);
		}

		//======================================================================
		//	AVATAR RESPONSES
		//======================================================================

		private void HandleUpdateVelocity(ISFSObject dt)
		{
			float mV	= dt.GetFloat("vM");
			float aV	= dt.GetFloat("vA");
			int id 		= dt.GetInt("id");
			if(id==myID){
				// The server's move speed is scaled for the local avatar. For example, vM 2 gives
				// speed 5.5. Only my own avatar's speed is updated here.
				PlayersManager.Instance.Avatar.speed = mV * 2.75f;
			}

		}

		private void HandleInstantiatePlayer(ISFSObject dt)
		{
			ISFSObject avatar 	= dt.GetSFSObject("player");
			int theAvatarType 	= avatar.GetInt("ti");
			int id				= avatar.GetInt("id");
			// Faction arrives as a long and is narrowed to int.
			int faccion			= (int)avatar.GetLong("fc");
			float attackRange	= avatar.GetFloat("ra");
			float valocidad		= avatar.GetFloat("vM");
			float velocidadA	= avatar.GetFloat("vA");
			float handicap		= avatar.GetFloat("vi");
			float sheld			= avatar.GetFloat("es");
			float activeShild	= avatar.GetFloat ("ia");
			int defence			= avatar.GetInt("dr");
			int armor			= avatar.GetInt("arC");
			int armorTire		= avatar.GetInt("arT");
			int arB				= avatar.GetInt("arB");
			int arP				= avatar.GetInt("arP");
			int wwe				= avatar.GetInt("we");
			int wwc				= avatar.GetInt("wc");
			int bc				= avatar.GetInt("bc");
			int netIndex 		= avatar.GetInt ("ni");
			NetworkTransform constate 	= NetworkTransform.FromSFSObject(avatar);
			User sfsUser = Connection.UserManager.GetUserById(id); 

			// Split on "npc" keeps only the text before it. "Name npc2343" becomes "Name " with a
			// trailing space. A name without "npc" is kept whole.
			String userNameParsed = sfsUser.Name; // for isntance "Name npc2343"
			if(sfsUser.ContainsVariable("isNpc"))
			{
				userNameParsed = userNameParsed.Split(new string[] { "npc" }, StringSplitOptions.None)[0];
			}
			UIManager.Instance.AddPlayerToBattleInfo(id, userNameParsed, faccion, theAvatarType, avatar.GetSFSArray("habilidades"),avatar.GetSFSArray("habilidades_pasivas"));


			ISFSArray x = avatar.GetSFSArray ("habilidades_pasivas");

			int[] passive = new int[x.Count];
			float[] passiveRanges = new float[x.Count];
			// This array has a fixed size of 20, so at most 20 passives can be written into it by
			// index.
			float[] passiveRangesTotal = new float[20];

			if (id == myID)
            {
				// A repeated spawn for my avatar is ignored once the avatar exists.
				if (PlayersManager.Instance.Avatar!=null)
				{
                    return;
				}
				PlayersManager.Instance.Pelvilio = faccion;

				PlayersManager.Instance.SpawnPlayer(theAvatarType, constate, netIndex ,userNameParsed, attackRange, valocidad, velocidadA, defence, armor, armorTire, arB, arP, wwe, wwc,bc,activeShild);

				avatarType = theAvatarType;

				ISFSArray habilidades = avatar.GetSFSArray("habilidades");
				int[] ability = new int[habilidades.Count];

				for(int i = 0; i < ability.Length; i++)
				{
					ability[i] = habilidades.GetSFSObject(i).GetInt("tiha_id");
					// tiha_id is 1-based, so it is shifted to a 0-based slot. For example, tiha_id
					// 3 writes AbilityRange[2].
					int abilinterno = ability[i]-1;
					PlayersManager.Instance.Avatar.AbilityRange[abilinterno]  = habilidades.GetSFSObject(i).GetFloat("tiha_rango");

					switch (avatarType) {
					case 1:
						PlayersManager.Instance.Avatar.GetComponent<StrikerParticlesFX> ().abilityRange [abilinterno] = PlayersManager.Instance.Avatar.AbilityRange [abilinterno];
						break;
					case 2:
						PlayersManager.Instance.Avatar.GetComponent<FixerParticlesFX> ().abilityRange [abilinterno] = PlayersManager.Instance.Avatar.AbilityRange [abilinterno];
						break;
					case 3:
						PlayersManager.Instance.Avatar.GetComponent<GunnerParticlesFX> ().abilityRange [abilinterno] = PlayersManager.Instance.Avatar.AbilityRange [abilinterno];
						break;
					default:
						break;
					}
				}
				
				// Skill buttons and the time sync (first after 5 s, then every 60 s) are set up
				// only on the first spawn, not on respawns. firstSpaw also decides in BatleEnd
				// whether the result screen is shown.
				if (!firstSpaw)
				{
					UIManager.Instance.ShowAvatarIconSkill(		theAvatarType);
					UIManager.Instance.ShowHabilityButton		(ability);
					InvokeRepeating("SincTime",5.0f,60.0f);
					firstSpaw = true;
	
				}
				ISFSArray passives = avatar.GetSFSArray("habilidades_pasivas");

				//DRAGON PASSIVE CHARGMENT OR OTHER CHARACTERS MAGIA
				if(theAvatarType==2){

					for (int i = 0; i < passive.Length; i++) 
					{
						passive[i] = passives.GetSFSObject(i).GetInt("thpa_id");
						passiveRangesTotal[i] = passives.GetSFSObject(i).GetFloat("thpa_rango");

					}
				}
				if(theAvatarType==2){

					Debug.Log ("Setttttt te ability 1");
					PlayersManager.Instance.Avatar.GetComponent<FixerParticlesFX>().ChargeFxPasive(passive,passiveRangesTotal);

				}
				UIManager.Instance.HealthManager(handicap);
				UIManager.Instance.ShieldManager(sheld);
				UIManager.Instance.AvatarTipe = theAvatarType;
				UIManager.Instance.SpawnPlayer(theAvatarType, armor, armorTire, arB, arP, wwe, wwc, bc);
				PlayersManager.Instance.Avatar.SendMessage("SheldPlayer", sheld);
				PlayersManager.Instance.Avatar.SendMessage("LifePlayer" , handicap );	
				PlayersManager.Instance.Avatar.SendMessage("Spawn");

				UIManager.Instance.HideWaitingForPlayers();
				int j = 0;
				// The ability list comes from the room's usersAbilities variable. It is empty if
				// that variable does not list this id yet, and OnRoomVariablesUpdate fills it
				// later.
				PlayersManager.Instance.Avatar.ability = new int[GetSkillID(id).Size()];
				foreach(int ab in GetSkillID(id)){
					PlayersManager.Instance.Avatar.ability[j] = ab;
					j++;
				}


					MouseMovement.Instance.spawnPlayer = true;
				}
				else
				{
					PlayersManager.Instance.SpawnNetsPlayers(id, theAvatarType, constate, netIndex ,userNameParsed ,faccion, defence, armor, armorTire, arB, arP, wwe, wwc,bc,activeShild, attackRange);
					int j = 0;
					NetPlayers netAvatar = PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>();

					netAvatar.ability = new int[GetSkillID(id).Size()];

					{
						ISFSArray habilidades = avatar.GetSFSArray("habilidades");
						int[] abilitiesToFill = new int[habilidades.Count];
						for(int i = 0; i < abilitiesToFill.Length; i++)
						{
							abilitiesToFill[i] = habilidades.GetSFSObject(i).GetInt("tiha_id");
							int abilinterno = abilitiesToFill[i]-1;

							switch (theAvatarType) {
							case 1:
								netAvatar.GetComponent<StrikerParticlesFX>().abilityRange[abilinterno]  = habilidades.GetSFSObject(i).GetFloat("tiha_rango");
								break;
							case 2:
								netAvatar.GetComponent<FixerParticlesFX>().abilityRange[abilinterno]  = habilidades.GetSFSObject(i).GetFloat("tiha_rango");
								break;
							case 3:
								netAvatar.GetComponent<GunnerParticlesFX>().abilityRange[abilinterno]  = habilidades.GetSFSObject(i).GetFloat("tiha_rango");
								break;
							default:
								break;
							}
						}
					}

					//En bucle para asignar las habilidades.
					foreach(int ab in GetSkillID(id))
					{
						netAvatar.ability[j] = ab;
						j++;
					}

					//DRAGON PASSIVE CHARGMENT OR OTHER CHARACTERS MAGIA
					if (theAvatarType == 2 && faccion == Instance.myFaction && Instance.myFaction !=0 ) {
						
						Debug.Log ("Habilidades pasivas: Fixer");
						for (int i = 0; i < passive.Length; i++) 
						{
							passive[i] = x.GetSFSObject(i).GetInt("thpa_id");
							passiveRangesTotal[i] = x.GetSFSObject(i).GetFloat("thpa_rango");

						}
						Debug.Log ("Habilidades pasivas: Fixer" + passive.Length);
						netAvatar.GetComponent<FixerParticlesFX>().ChargeFxPasive(passive,passiveRangesTotal);
						
					}

					PlayersManager.Instance.LifeNetPlayer(id, handicap, sheld, -1);

				// The tutorial hand is attached once, to the first other player spawned.
				if (			IsTutorial && !setTheHandPlayer  ) {
					setTheHandPlayer = true;
					ArenaTutorialManager.Instance.SetFocusNetPlayer ();
					ArenaTutorialManager.Instance.SetHandTutorialToNetPlayer (netAvatar.GetComponentInChildren<Canvas>().transform);
				}

				}
                 
            
		}

		private void HandleServerTime(ISFSObject dt)
		{
			long servertime = dt.GetLong("t");
			TimeManager.Instance.Synchronize(Convert.ToDouble( servertime));
		}

		private void HandleTransform(ISFSObject dt)
		{
			int id 							= dt.GetInt("id");
			NetworkTransform constate 		= NetworkTransform.FromSFSObject(dt);
			// My own transform is ignored here. Updates for players not spawned yet are dropped.
			if (id != myID)
			{
				NetworkTransformReceiver cRecipient = PlayersManager.Instance.GetRecipient(id);
				if(cRecipient==null)
				{	
					return;
				}

				cRecipient.ReceiveTransform(constate);

				if (cRecipient != null) 
				{
					// Maps world position to minimap icon space as (-z, x, 0). For example, world
					// x=3, z=5 gives an icon at (-5, 3).
					Vector3 cPosition = new Vector3(-cRecipient.transform.position.z, cRecipient.transform.position.x, 0);
					UIManager.Instance.TransformICON(cPosition, id);
				}
			}

		}

		private void HandleNoTransform(ISFSObject dt)
		{
			int id 							= dt.GetInt("id");
			NetworkTransform constate 		= NetworkTransform.FromSFSObject(dt);
			// Only my own avatar is snapped to the server's position.
			if(id==myID)
			{
				PlayersManager.Instance.Avatar.SetNave (constate.Position);
				constate.Update(PlayersManager.Instance.Avatar.transform);
			}
		}


		private void HandleAnimation(ISFSObject dt)
		{
			
			int id 				= dt.GetInt("id");
			int message 		= dt.GetInt("msg");
			int layer			= dt.GetInt("ly");

			// My own animation echoes are ignored because the local avatar already plays them.
			if (id != myID)
			{
				PlayersManager.Instance.SyncAnimation (id, message, layer);
				
			}

		}

		private void HandleKill(ISFSObject dt)
		{
			Debug.Log ("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!Muerto: " + dt.ToJson());
			int id			= dt.GetInt("id");
			int killerId	= dt.GetInt("killerId");
			int kH			= dt.GetInt("kH");
			kH = 0; //hack
			UIManager.Instance.markPlayerAsDead(id, true);
			if (id != myID)
			{
				NetPlayers avatar = PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>(); 
				if (avatar != null)
				{
					avatar.LifeNet (0, false);
					avatar.SheldNet(0, false);
				}

				PlayersManager.Instance.KillNetPLayer(id, kH, killerId);
				UIManager.Instance.KillNetPlayer(id);

				// After a kill in the tutorial, the hand and focus move to turret 1 and the
				// checkpoint.
				if(IsTutorial){
					ArenaTutorialManager.Instance.DeselectAbilityHand ();
					ArenaTutorialManager.Instance.SetHandTutorialToNetPlayer (PlayersManager.Instance.GetTurretsObget (1).GetComponentInChildren<Canvas> ().transform);
					ArenaTutorialManager.Instance.SetFocusCheckpoint ();
				}


			}
			else
			{
				PlayersManager.Instance.Avatar.GetComponent<StrikerSkills>().LifePlayer(0);
				PlayersManager.Instance.Avatar.GetComponent<StrikerSkills>().SheldPlayer(0);
				// A killerId of 0 leaves the previous IDKiller unchanged.
				if(killerId != 0)
					UIManager.Instance.IDKiller = killerId;
				
				PlayersManager.Instance.KillMy(kH);
			
                
			}
		}

		private void HandleHealthChange(ISFSObject dt)
		{
			int id			= dt.GetInt("id");

			float health	= dt.GetFloat("sa");
			float sheld		= dt.GetFloat("es");
			int herId = dt.GetInt("hId");

			if (id == myID) 
			{
				// The health bars update before the avatar null check, so the UI follows the
				// server even when no avatar is spawned.
				UIManager.Instance.HealthManager(health);
				UIManager.Instance.ShieldManager(sheld);

				if(PlayersManager.Instance.Avatar ==null)
					return;

				StrikerSkills go = PlayersManager.Instance.Avatar.GetComponent<StrikerSkills>();
				go.SheldPlayer(sheld);
				go.LifePlayer(health);

				int type = 0;
				type = dt.GetInt("ha");
			
				// When herId is not a known remote player, the source is taken to be my own
				// avatar's type.
				int herType = PlayersManager.Instance.GetRecipient(herId)!=null ? PlayersManager.Instance.GetRecipient(herId).GetComponent<NetPlayers>().thisAvatar.AvatarType : PlayersManager.Instance.Avatar.AvatarTipe;

				if(type.Equals(2) && herType.Equals(2))
				{	
					PlayersManager.Instance.Avatar.SendMessage("Heal2");
					return;
				}
				// ha 11 is handled as 0, so none of the effect branches below match it.
				if(type.Equals(11)){
					type=0;
				}
			
				if(type.Equals(3) && herType.Equals(1)){ //receive Knock
					PlayersManager.Instance.Avatar.KnockRecive();
					return;
				}

				if(type.Equals(8)){//sangrejia
					PlayersManager.Instance.Avatar.SendMessage("Spark");
					return;
				}
			
			}else
			{
				PlayersManager.Instance.LifeNetPlayer(id, health, sheld, herId);
				int type = 0;
				type = dt.GetInt("ha");
				if(type.Equals(11)){
					type=0;
				}
				if(type.Equals(8)){//sangrejia
					PlayersManager.Instance.SangrarNet(id);
				}
				int netHeroPercise = PlayerType();
				if(herId != myID){
					netHeroPercise = NetPlayerType(herId);
				}


				if(netHeroPercise >= 0){
					
					if(type.Equals(2) && netHeroPercise.Equals(2))
					{	
						PlayersManager.Instance.GetRecipient(id).SendMessage("Heal2");

					}
					// A herId below 1 stops before the knock effect. Below 0 it also stops before
					// the shared code that follows.
					if(herId < 1)
						return;
					
					if(type.Equals(3) && netHeroPercise.Equals(1))//knock
					{
						
						NetworkTransformReceiver go = PlayersManager.Instance.GetRecipient(id) ;
						if(go!=null)
							go.GetComponent<NetPlayers>().KnockRecive();
					}
				}
				if(herId < 0)
					return;
			}

			if(herId < 1)
				return;

			int ty = 0;
			ty = dt.GetInt("ha");

			// ha 7 only fires a bouncing bullet when the source is a gunner (type 3). It flies
			// from the source to the player whose health changed.
			if(ty == 7){
				int gunTipe = herId == myID ? PlayersManager.Instance.Avatar.AvatarTipe : PlayersManager.Instance.GetRecipient (herId).GetComponent<NetPlayers> ().thisAvatar.AvatarType;
				if (gunTipe != 3)
					return;
				GunnerParticlesFX gunnerFX = herId == myID ? PlayersManager.Instance.Avatar.GetComponent<GunnerParticlesFX> () : PlayersManager.Instance.GetRecipient (herId).GetComponent<GunnerParticlesFX>();

				gunnerFX.TargetBB = id == myID?PlayersManager.Instance.Avatar.transform : PlayersManager.Instance.GetRecipient (id).transform;//pone el objetivo;

				gunnerFX.BouncingBulletsProjectile ();//lanza el projectile


			}
		}

		/// <summary>
		/// Returns -1 when my avatar is not spawned.
		/// </summary>
		private int PlayerType(){
			if(PlayersManager.Instance.Avatar != null){
				return PlayersManager.Instance.Avatar.AvatarTipe;
			}
			return -1;
		}
		/// <summary>
		/// Returns -1 when the player is not spawned locally.
		/// </summary>
		private int NetPlayerType(int playerBullying){
			if(PlayersManager.Instance.GetRecipient (playerBullying) != null){
				return PlayersManager.Instance.GetRecipient (playerBullying).GetComponent<NetPlayers> ().thisAvatar.AvatarType;
			}
			return -1;
		}
		
		
		
		/// <summary>
		/// Only my own skills are handled. Messages for other players are ignored.
		/// </summary>
		private void HandleSkills(ISFSObject dt){

			int id			= dt.GetInt("id");
			if(id==myID){
				int s = dt.GetInt("ha");
				float f = dt.GetFloat("cd");

				if(avatarType==1 && s == 8){
					
					return;
				}

				if (IsADurationAbility (s)) {

					// For a fixer, duration skills start their cooldown here only for 8 and 12.
					// The others wait for their end message.
					if(avatarType==2){//cambio para el seiq del infinito para no bloquear
					
						if(s == 8 || s == 12)
							PlayersManager.Instance.CoolDown(f,s);
					}
				} else {
					// Non-duration skills unlock slot s-1 and start their cooldown, except skill 7
					// on a fixer.
					if(avatarType!=2 || s!=7){
							
						UIManager.Instance.DesblocTheSkill(s - 1);
						PlayersManager.Instance.CoolDown(f, s);
					}

				}

				// Gunner skills above 12 stop here. A fixer's skill 8 also shows its cooldown on
				// slot 7/8.
				if(s > 12 && PlayersManager.Instance.Avatar.AvatarTipe == 3)
					return;

				if(s == 8 && PlayersManager.Instance.Avatar.AvatarTipe == 2){
					UIManager.Instance.DesblocTheSkill(7);
					UIManager.Instance.CoolDownShow(8,f,true);
				}
				return;
			}

		}

		private void HandleAnimationSkills(ISFSObject dt)
		{
			
			int id 				= dt.GetInt("id");
			int message 		= dt.GetInt("h");
			int layer			= dt.GetInt("ly");

			float cd			= dt.GetFloat("cd");
			float cdFixer		= 0;
			if(id != myID)
			{

				// For a gunner's skill 8, layer 1 is the charge animation and any other layer
				// fires the shot.
				if(message==8 && PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>().thisAvatar.AvatarType==3){
					Debug.Log ("Charge Bolt: " + dt.ToJson ());
					if(layer == 1){
						Debug.Log ("Charge : " + dt.ToJson ());
						PlayersManager.Instance.SyncAnimationskills(id,message);
					}
					else{

						Debug.Log ("Shot: " + dt.ToJson ());
						PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers>().ChargeBoltShoot();
					}
					 
				}else{
					
					PlayersManager.Instance.SkillsNetPlayer(id,message, dt);
					PlayersManager.Instance.SyncAnimationskills(id,message);

					if(message == 4 && PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>().thisAvatar.AvatarType==1)
					{
						float va 		= dt.GetFloat("du");
						PlayersManager.Instance.ConfiPowerNet(id,message,va);
					}

					if(message==11){
						int cat = dt.GetInt("ly");
						PlayersManager.Instance.HologramEnemi(id,cat);
					}

					if(message==2 || message==6){
						if(PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>().thisAvatar.AvatarType==1){
							cdFixer	= dt.GetFloat("di");
							PlayersManager.Instance.ConfiPowerNet(id,message,cdFixer);
						}
					}

					if(message==4 && PlayersManager.Instance.GetRecipient(id).GetComponent<NetPlayers>().thisAvatar.AvatarType==2)
					{

						PlayersManager.Instance.AllAndMyGreatNova(id);
					}

				}
			}else{
				// A striker's skill 8 is ignored for my avatar, as in HandleSkills.
				if(avatarType==1 && message==8){
					return;
				}
				if(!IsADurationAbility (message))
				{
					if(avatarType==1){
						// My own striker's cooldowns are padded by 0.5 s, and skill 5 gets an
						// extra second. For example, cd 10 becomes 10.5, or 11.5 for skill 5.
						cd+=0.5f;
					}
					if(avatarType==1 && message==5){
						cd++;
					}
				
					if(avatarType!=2 || message!=7)
					{
						PlayersManager.Instance.CoolDown(cd,message);
					}
				}

				if(message==4 && PlayersManager.Instance.Avatar.AvatarTipe==1)
				{
					float va = dt.GetFloat("du");
					PlayersManager.Instance.ConfiMyPower(message,va);
					
				}

				if(message==2 || message==6){
					if(PlayersManager.Instance.Avatar.AvatarTipe==1){
						cdFixer	= dt.GetFloat("di");
						PlayersManager.Instance.ConfiMyPower(message,cdFixer);
					}
				}
				if(message==4 && PlayersManager.Instance.Avatar.AvatarTipe==2)
				{

					PlayersManager.Instance.AllGreatNova();
				}
			}

			if(message == 10){
				int oI = dt.GetInt("oI");
			}
		}
		
		
		
		private void HandleAtump(ISFSObject dt)
		{
			int id		= dt.GetInt("id");
			float du	= dt.GetFloat("du");
			if(id==myID){
				PlayersManager.Instance.MyStateAlt(1,du);
				UIManager.Instance.ShowFeedbackMessage("Stunned", true);



			}

		}

		/// <summary>
		/// The command name is chosen by the caller.
		/// </summary>
		public void SendChargeBolt(string handl, ISFSObject data){
			
			Debug.Log ("Charge Bolt! : " + data.ToJson () + "Hndl: " + handl);
			Debug.Log ("Charge Bolt Time: " + Time.time);
			SendExtensionRequest (handl, data, Connection.LastJoinedRoom.Name);
		}
		private void HandleSpawTurrets(ISFSObject dt)
		{
			Debug.Log ("spawn turret" + dt.ToJson ());
			ISFSObject torreta = dt.GetSFSObject ("torreta");
			int id 		= torreta.GetInt  ("id");
			int fa 		= (int)torreta.GetLong("fa");
			float vi	= torreta.GetFloat("vi");
			float es	= torreta.GetFloat("es");
			PlayersManager.Instance.SpawnTurrets(fa,id,vi,es);	
		}
		
		private void HandleTurretsTarget(ISFSObject dt)
		{
			int id 		 = dt.GetInt("id");
			int idt		 = dt.GetInt("idt");
		
			if(id==myID)
			{
				PlayersManager.Instance.GetTurretsControl(idt).AimYou();

			}
		}
		
		private void HandleRotateTurrets(ISFSObject dt)
		{
		}
		
		private void HandleShotTurrets(ISFSObject dt)
		{
			int idt 		 = dt.GetInt("idt");
			int id		 	 = dt.GetInt("id");
			PlayersManager.Instance.ShootTurret(idt,id);
		}
		
		private void HandleTurretsHealth(ISFSObject dt)
		{
			int id 		 = dt.GetInt("id");
			float sa		 = dt.GetFloat("sa");
			float es		 = dt.GetFloat("es");
			PlayersManager.Instance.HealthTexture(id,sa,es);
		}
		
		private void HandleHitsTurrets(ISFSObject dt)
		{
			int id 		 = dt.GetInt("id");
			int idt		 = dt.GetInt("idt");
			if(id==myID)
			{
				PlayersManager.Instance.GetTurretsControl(idt).Damage(358);
			}
		}
		
		private void HandleTurretsDeath(ISFSObject dt)
		{
			int id		 = dt.GetInt("id");
			int killer	 = dt.GetInt("kId");
			

			PlayersManager.Instance.DeathTurret(id,killer);
			
			if(killer==myID)
			{
			 
				PlayersManager.Instance.Avatar.DeadTarget();
			}
			
		}
		
		private void HandlePassiveSkills(ISFSObject dt)
		{

			int id = dt.GetInt("id");

			int hp = dt.GetInt("hp");
			float du = dt.GetFloat("du");
			PlayersManager.Instance.HabilidadPasiva(id,hp,du);
		}
		
		
		private void HandleCheckpointSpaw(ISFSObject dt)
		{
			ISFSObject kp 	= dt.GetSFSObject ("kp");
			bool fa			= kp.GetBool  ("fa");
			float vi	= kp.GetFloat ("vi");
			float es	= kp.GetFloat ("es");
			int id		= kp.GetInt ("id");
			int st		= kp.GetInt ("st");
			
			PlayersManager.Instance.SpawnCheckpoint (id, fa, vi, es, st);
		}
		
		
		private void HandleUpdateCheckpoint(ISFSObject dt)
		{
			ISFSObject kp 	= dt.GetSFSObject ("kp");
			
			bool fa = kp.GetBool ("fa");
			float vi = kp.GetFloat ("vi");
			float es = kp.GetFloat ("es");
			int id = kp.GetInt ("id");
			int st = kp.GetInt ("st");
			PlayersManager.Instance.UpdateCheckpoint (id, fa, vi, es, st);
		}
		
		private void HandleBattleEnded(ISFSObject dt)
		{
			// Setting endBatle blocks every later outgoing request. Clearing salirDelRoom stops
			// OnRoomJoin from loading the menu scene by itself.
			endBatle = true;
			salirDelRoom = false;
			ev = dt.GetInt("ev");
			// xp arrives as a float and is truncated, not rounded. For example, 12.9 becomes 12.
			// It is added to the current avatar before the reward is processed.
			xp = (int)dt.GetFloat ("xp");
			int xpi		= dt.GetInt ("xpi");
			int xpV		= (int)dt.GetFloat ("xpVictoria");
			int xpT		= (int)dt.GetFloat ("xpTimer");
			float heal	= dt.GetFloat ("health");
			bool fBShar = dt.GetBool ("fBShare");
			fBShare = fBShar;
			string fAV  = dt.GetUtfString("fv");
			int consumableId = 0;//Consumible identificator
			int idArmadura = 0;
			int idPieza = 0;//armor
			UserManager.Instance.CurrentAvatar.Xp += xp;
			if (isConquest && firstSpaw)
			{
				AvatarArena avatar = PlayersManager.Instance.Avatar;
				UserManager.Instance.CurrentAvatar.Health = heal;
				UserManager.Instance.CurrentAvatar.Timestamp = Utils.Time.CurrentUnixTime * 1000;
			}

				string rewardTipe = dt.GetUtfString("RT");
					
				switch (rewardTipe)
				{
					case "CO":
						consumableId = dt.GetInt ("c_id");
						Avatar.Consumable cons = new Avatar.Consumable();
						cons.Id = consumableId;
						cons.Amount = 0;
						user.CurrentAvatar.AddItem (cons, true);
						TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1);
						int secondsInEpoch = (int)ts.TotalSeconds;
						// LastUse is set to now plus 86400 seconds, one day past the current Unix
						// time.
						cons.LastUse = secondsInEpoch+86400;  

						break;
					case "AR":
						idArmadura = dt.GetInt ("ar_id");
						idPieza = dt.GetInt ("pi_id");
						Avatar.ArmorPiece piece = new Avatar.ArmorPiece ();
						piece.ArmorId = idArmadura;
						piece.PieceId = idPieza;
						user.CurrentAvatar.AddItem (piece, true);
						break;
					default:
						// Unknown reward types are passed on as "nop".
						rewardTipe = "nop";
						break;
				} 

				UIManager.Instance.ShowVictoryPopUp (ev);
				StartCoroutine(BatleEnd(ev, xp, xpi, rewardTipe, consumableId, idArmadura, idPieza, firstSpaw, xpV, xpT, fAV, fBShar));
			
				AudioMixerManager.Instance.SnapshotToMenu (2.0f);
		}

		private void HandleMessageInGame(ISFSObject dt)
		{
			int er = dt.GetInt ("er");
			// Error 231 only shows the remaining cooldown. Nothing else in the message is read.
			if (er == 231)	
			{
				int cd = dt.GetInt ("cd");
				UIManager.Instance.ShowCoolDowndMessage (cd);
				return;
			}	

			int ms = dt.GetInt ("ms");
			int id = dt.GetInt ("id");
			switch (ms) 
			{
				case 1:
					float xMove = dt.GetFloat ("x");
					float zMove = dt.GetFloat ("z");
					UIManager.Instance.GroupUP (xMove, zMove);
					break;
				case 2:
					int oId = dt.GetInt ("oid");
					// An oid of -1 means a map point. Otherwise ty says whether the target is an
					// avatar ("av") or a checkpoint ("cp").
					if (oId > -1) 
					{
						string ty = dt.GetUtfString ("ty");
						if (ty.Equals ("av")) 
						{
							if (PlayersManager.Instance.GetRecipient(oId) == null)
								return;
							PlayersManager.Instance.GetRecipient(oId).GetComponent<NetPlayers> ().Focus ();
						}
						if (ty.Equals ("cp"))
						{
							UIManager.Instance.FocusCheckpoint (oId);
							PlayersManager.Instance.GetTurretsControl (oId).Focus ();
						}
					} 
					else
					{
						float xFocus = dt.GetFloat ("x");
						float zFocus = dt.GetFloat ("z");
						UIManager.Instance.Focus (xFocus, zFocus);
					}
				break;
				case 3: //INeedHealing
					if (id == myID)
					{
						if (PlayersManager.Instance.Avatar == null)
							return;
						PlayersManager.Instance.Avatar.GetComponent<StrikerSkills> ().INeedHealing ();
						UIManager.Instance.INeedHealing ();
					}
					else//NET
					{
						if (PlayersManager.Instance.GetRecipient (id) == null)
							return;
						PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers> ().INeedHealing ();
					}
				break;
				case 4:
					if (id == myID)
					{
						if (PlayersManager.Instance.Avatar == null)
							return;
						PlayersManager.Instance.Avatar.GetComponent<StrikerSkills> ().OkMessage ();
						UIManager.Instance.OkMessage ();
					}
					else
					{
						if (PlayersManager.Instance.GetRecipient (id) == null)
							return;
						PlayersManager.Instance.GetRecipient (id).GetComponent<NetPlayers> ().OkMessage ();
					}
				break;
				default:
				return;
			}
		}
	
		
		private IEnumerator BatleEnd(int ev, int xp, int xpi,string rewardTipe, int consumableId, int idArmadura, int idPieza, bool isSpaw, int xpV, int xpT, string favoriteVictim, bool fShar)
		{
			ArenaSoundTrack.Instance.EndBattle();
			// WaitForSeconds runs on scaled time, so at a time scale of 0.55 this 3 second wait
			// lasts about 3 / 0.55 ≈ 5.5 real seconds of slow motion before normal speed returns.
			Time.timeScale = 0.55f;
			yield return new WaitForSeconds(3.0f);
			Time.timeScale = 1f;


			// A player who never spawned skips the result screen and goes straight to the menu.
			if(!isSpaw)
			{	
				SceneManager.LoadScene("ToMenu");
				yield break;
			}
			UIManager.Instance.ShowBattleEnded(ev, xp, xpi, rewardTipe, consumableId, idArmadura, idPieza, isSpaw, xpV, xpT, favoriteVictim, fShar);
			PlayersManager.Instance.EndBatle();
        }

		private void HandleERROR(ISFSObject dt)
		{
			int error	= dt.GetInt("error");
			switch (error)
			{
			// Error 304 sends the client back to the Menu room on canvas 1. OnRoomJoin then stops
			// outgoing battle traffic.
			case 304:
				CurrentMenu.CurrentCanvas = 1;
				string roomToJoinname = "Menu";
				Connection.Send (new JoinRoomRequest (roomToJoinname));
				break;
			default:
				break;
			}
		}

		private void SincTime(){
			// The server answers qT, and HandhelSincTime updates the clock.
			timeLastSend = Time.time;
			ISFSObject obj = new SFSObject();
			SendExtensionRequest("qT",obj,Connection.LastJoinedRoom.Name);
		}

		private void SpawnOther()
		{
			if (endBatle)
				return;
			UIManager.Instance.ShowWaitingForPlayers();
			ISFSObject data = new SFSObject();
			SendExtensionRequest("sD", data, Connection.LastJoinedRoom.Name);
		}
		private void SendSpawnRequest()
		{
			if (endBatle)
				return;
			// spawM allows only one sM request for the lifetime of this manager.
			if (spawM)
				return;
			
			spawM = true;
			UIManager.Instance.ShowWaitingForPlayers();
			ISFSObject data = new SFSObject();
			
			SendExtensionRequest("sM", data, Connection.LastJoinedRoom.Name);
		}
		
		public void TimeSyncRequest()
		{
			if (endBatle)
				return;
			SendExtensionRequest ("gT", new SFSObject(), Connection.LastJoinedRoom.Name);
		}
		
		
		//		Request to send the transforms
		public void SendTransform(NetworkTransform ntransform)
		{
			if (endBatle)
				return;
			ISFSObject data = new SFSObject();
			ntransform.ToSFSObject(data);
            // Sending movement clears the AFK warning.
            UIManager.Instance.ShowAFKWarning(false, null);
			SendExtensionRequest ("sT", data, Connection.LastJoinedRoom.Name);
		}
		
		public void SendAnimationState(int message, int layer)
		{
			if (endBatle)
				return;
			ISFSObject data = new SFSObject();
			data.PutInt("msg", message);
			data.PutInt("ly", layer);
			
			SendExtensionRequest("sA", data, Connection.LastJoinedRoom.Name);
		}
		
		public void Attack(int id,string targetTipe)
		{
			if (endBatle)
				return;
			ISFSObject data 	= new SFSObject();
			data.PutInt("id", id);
			data.PutUtfString ("tp",targetTipe);

			SendExtensionRequest("sG", data, Connection.LastJoinedRoom.Name);
			
		}
		
		public void AttackTurret(int id)
		{
			if (endBatle)
				return;
			ISFSObject data 	= new SFSObject();
			data.PutInt("id", id);
			SendExtensionRequest("aT", data, Connection.LastJoinedRoom.Name);
			
		}
		
		public void SendAnimationSkill(ISFSObject data)
		{
			if (endBatle)
				return;
		
			SendExtensionRequest("aH", data, Connection.LastJoinedRoom.Name);
		}
		
		public void SpecialSkills(ISFSObject data)
		{
			if (endBatle)
				return;
			SendExtensionRequest("sH", data, Connection.LastJoinedRoom.Name);
		}
		
		public void SpecialSkillsT(ISFSObject data)
		{
			if (endBatle)
				return;
			SendExtensionRequest("hT", data, Connection.LastJoinedRoom.Name);
		}
		
		public void ConquerCheckpoint(ISFSObject data)
		{
			if (endBatle)
				return;
			SendExtensionRequest("cP", data, Connection.LastJoinedRoom.Name);
		}

		public void GoToMenu(int canvas)
		{
			// One-shot. salirDelRoom makes OnRoomJoin load the menu scene when the Menu room is
			// joined.
			if (gotoMenu)
				return;
			gotoMenu = true;
            CurrentMenu.CurrentCanvas = canvas;
			salirDelRoom = true;
            Room  go = Connection.JoinedRooms.Where(x => x.IsGame).FirstOrDefault();
			if (go != null)
                Connection.Send (new LeaveRoomRequest (go));
		}

		public void GoToMenuEndBatle(int canvas)
		{
			CurrentMenu.CurrentCanvas = canvas;
			SceneManager.LoadScene("ToMenu");
		}

		public void TappedReward(){

			Analytics.CustomEvent("doubleXPButton", new Dictionary<string, object>  {
				{ "user_name", UserManager.Instance.Nickname },
				{ "user_facc",Connection.MySelf.GetVariable ("facc_id").GetIntValue () }
			});
			Debug.Log ("butoon video ad pressed");
			if (AdManager.IsRewardedVideoReady("end_battle"))
			{
				// The button is disabled before showing the ad so it cannot be tapped twice.
				UIManager.Instance.setAdButtonInteractable (false);
				AdManager.ShowRewardVideo("end_battle");
			}
		}

		private void OnAdAvailable(TDAdEvent e)
		{
			// Only end_battle rewarded ads count. The button is enabled only if the server allowed
			// a video in the fP message.
			if(e.adType.Equals("REWARD_AD") && e.tag.Equals("end_battle"))
			{
				if (isVideoAdAllowed) {
					UIManager.Instance.setAdButtonInteractable(true);	
				} else {
					Debug.Log ("video ad not allowed from server");
				}
				Debug.Log ("video ad available");
			}
		}

		private void OnRewardVideoValidated(TDVideoReward videoReward)
		{
			Debug.Log("I got "+videoReward.RewardAmount+" of "+videoReward.RewardName+"   tag="+videoReward.Tag+" IsRewardValid "+videoReward.RewardValid+" CustomJson: "+videoReward.RewardJson);
			if (videoReward.RewardValid) {
				Debug.Log("Give video Reward, sending to server");
				ISFSObject data = new SFSObject();
				data.PutText ("action", "xp");
				ExtensionRequest request = new ExtensionRequest ("video_reward", data);
				// The request is sent with no room, so it goes to the zone-level extension rather
				// than the battle room. This matters because the battle may already have ended.
				Connection.Send (request);
			} else {
				Debug.Log ("Reward is invalid, video may not have completed or an ad network may have refused to the provide reward");
			}
		} 

		public void shareInFacebook(int canvas){
			Debug.Log ("shareInFacebook");
			Analytics.CustomEvent ("facebookShareStart", new Dictionary<string, object> {

				{ "user_id",myID },
				{ "user_name",UserManager.Instance.Nickname }
			});
			Debug.Log ("facebookShareStart");
			CurrentMenu.CurrentCanvas = canvas;
			if(FB.IsLoggedIn)
			{
				AccessToken currentAccessToken = AccessToken.CurrentAccessToken;
				// Sharing needs the publish_actions permission. Otherwise the login flow runs, and
				// on success OnFacebookShareLoggedIn takes the screenshot.
				if (currentAccessToken.Permissions.Contains("publish_actions"))
				{
					StartCoroutine(TakeScreenshotAndShare());
				}
				else
				{
					facebookManager.CallFBLoginForShare();
				}
			}	
			else
			{
				facebookManager.CallFBLoginForShare();
			}
		}

		

		public void OnFacebookShareLoggedIn(object sender, System.EventArgs e)
		{
			StartCoroutine(TakeScreenshotAndShare());
		}

		public void OnFacebookShareLoginCancelled(object sender, System.EventArgs e)
		{
	
		}

	
		IEnumerator TakeScreenshotAndShare()
		{

			loadShareAssets ();

			UIManager.Instance.facebookShare.gameObject.SetActive(false);
			UIManager.Instance.buttonMainMenuImg.gameObject.SetActive(false);
			UIManager.Instance.videoAdButton.gameObject.SetActive (false);

			// The short wait plus end of frame lets the branding overlay appear and the buttons
			// disappear in a fully rendered frame, because ReadPixels copies whatever is in the
			// frame buffer.
			yield return new WaitForSeconds (0.1f);
			yield return new WaitForEndOfFrame();

			int width 			= UnityEngine.Screen.width;
			int height 			= UnityEngine.Screen.height;
			Texture2D tex 		= new Texture2D(width, height, TextureFormat.RGB24, false);

			tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			tex.Apply();
			byte[] screenshot 	= tex.EncodeToPNG();
			// The PNG bytes are already encoded, so the texture is freed right away.
			Destroy(tex);

			// The overlay is only needed for the captured image, so it is hidden as soon as the
			// pixels are read. The buttons are restored in APICallback on both success and error.
			UIManager.Instance.logoPelvilio.gameObject.SetActive (false);
			UIManager.Instance.storeImage.gameObject.SetActive (false);
			UIManager.Instance.shareDescription.gameObject.SetActive (false);

			ScreenManager.ShowSpinner ();
			WWWForm wwwForm 	= new WWWForm();
			wwwForm.AddBinaryData("image", screenshot, "Screenshot.png");

			FB.API("me/photos", HttpMethod.POST, APICallback, wwwForm);
		}

		void APICallback(IGraphResult result)
		{

			ScreenManager.HideSpinner ();
			UIManager.Instance.facebookShare.gameObject.SetActive(true);
			UIManager.Instance.buttonMainMenuImg.gameObject.SetActive(true);
			UIManager.Instance.videoAdButton.gameObject.SetActive (true);
			if (result.Error != null)
			{
				Debug.Log("Error Response:\n" + result.Error);
			}
			else
			{	
				// The server is told about the share only when the battle result allowed a
				// Facebook reward. The request goes through the Menu room.
				if(fBShare){
					Analytics.CustomEvent ("facebookShareEnd", new Dictionary<string, object> {

						{ "user_id",myID },
						{ "user_name",UserManager.Instance.Nickname }
					});

					ISFSObject data = new SFSObject ();
					Room sfsRoom = Connection.GetRoomByName ("Menu");
					ExtensionRequest request = new ExtensionRequest ("facebook_share", data, sfsRoom);
					Connection.Send (request);
				}
			}
			
		}
		
		public void ExitApp()
		{
			// Listeners are removed before disconnecting so the disconnect event is not handled by
			// this manager.
			RemoveListeners();
			Connection.Disconnect();
			Application.Quit();
		}
		
		public void CancelAbility()
		{
			if (endBatle)
				return;
			
			ISFSObject data 	= new SFSObject();
			
			SendExtensionRequest("cH", data, Connection.LastJoinedRoom.Name);
			
		}
		
		public void SendMessageInGame(int type, float x = 0, float z = 0, int id = -1, string avtargettype = "")
		{
			if (endBatle)
				return;
			
			ISFSObject data = new SFSObject ();
			data.PutInt ("ms", type);
			data.PutInt ("id", myID);
			switch (type) 
			{
			case 1: 
				data.PutFloat ("x", x);
				data.PutFloat ("z", z);
				break;
			case 2:
				// oid is always sent. -1 means a map point given by x and z.
				data.PutInt ("oid", id);
				if (id == -1)
				{
					data.PutFloat ("x", x);
					data.PutFloat ("z", z);
				}
				else
				{
					data.PutInt ("oid", id);
					data.PutUtfString ("ty", avtargettype);
				}
					
				break;
			case 3: //I need healing
				break;
			case 4: //OK
				break;
			// Unknown message types are never sent.
			default:
				return;
			}
			Debug.Log ("Send message in game: " + data.ToJson ());
			SendExtensionRequest("mS", data, Connection.LastJoinedRoom.Name);
		}
		
		public override void OnRoomVariablesUpdate(BaseEvent evt)
		{
			
			Room room = (Room) evt.Params["room"];
			if(room.IsGame)
			{
				ArrayList changedVars = (ArrayList)evt.Params["changedVars"];
				if (changedVars.Contains ("usersAbilities")) 
				{
					foreach (ISFSObject usAb in room.GetVariable ("usersAbilities").GetSFSArrayValue()) {
			
						int playerid = usAb.GetInt ("id");
						if (playerid == Connection.MySelf.Id) {

							if(PlayersManager.Instance.Avatar==null)
								continue;

							// Arrays that are already filled are left alone, so repeated variable
							// updates do not overwrite abilities.
							if (PlayersManager.Instance.Avatar.ability.Length != 0)
								continue;
							int i = 0;
							PlayersManager.Instance.Avatar.ability = new int[GetSkillID (playerid).Size ()];
							foreach (int ab in GetSkillID(playerid)) {
								PlayersManager.Instance.Avatar.ability [i] = ab;
								i++;
							}
							// ChargeVar runs only after the ability array has been filled.
							PlayersManager.Instance.Avatar.SendMessage ("ChargeVar");
						
						} else 
						{
							if (PlayersManager.Instance.GetRecipient (playerid) == null)
								continue;
							
							NetPlayers recipientGO = PlayersManager.Instance.GetRecipient(playerid).GetComponent<NetPlayers>();
							if (recipientGO.ability.Length != 0)
								continue;
							
							recipientGO.ability = new int[GetSkillID (playerid).Size ()];
							int j = 0;
							foreach (int ab in GetSkillID (playerid)) 
							{
								recipientGO.ability [j] = ab;
								j++;
							}
							recipientGO.SendMessage ("ChargeVar");
						}
					}
				} 
			}
		}
		
		public override void OnRoomJoin(BaseEvent evt)
		{
			Room JoinedRoom = (Room) evt.Params["room"];
			if (JoinedRoom.Name.Equals ("Menu")) 
			{
				// Joining Menu always stops outgoing battle traffic. The scene changes only when
				// GoToMenu started the leave.
				endBatle = true;
				if (salirDelRoom) 
				{
					Debug.Log ("Sali del run OnRoomJoin !!!!!!!!!!!!!!!" + JoinedRoom.Name);
					SceneManager.LoadScene ("ToMenu");
				}
			}

		}

        public override void OnUserLeaveRoom(BaseEvent evt)
		{
			User sfsUser = (User) evt.Params["user"];
			Room room = (Room) evt.Params["room"];
			Debug.Log("User " + sfsUser.Name + " left");

			if (room.IsGame)
			{
				UIManager.Instance.RemovePlayerFromBattleInfo(sfsUser.Name);
				if (!sfsUser.IsItMe)
				{
					// Another player leaving is marked as a deserter before their avatar is
					// destroyed.
					PlayersManager.Instance.IsADeserter (sfsUser.Id);
                    PlayersManager.Instance.DestroyEnemy(sfsUser.Id);
				}
				else
				{
					endBatle = true;
					Debug.Log ("Room Name: " + room.Name);
                	if (room.GetVariable("gameType").GetStringValue().Equals("PrivateMatch")){
						if(!IsTutorial)
						{
							ScreenManager.InitData.InitOnScreen = ScreenId.PrivateMatchLobby;
						}
					}else if (room.GetVariable("gameType").GetStringValue().Equals("Conquest")){//conquest
						
						// Return to the Conquest lobby only if a conquestLobby room is still
						// joined and the battle room still has users. Otherwise go to the main
						// menu.
						Room go = Connection.JoinedRooms.Where(r => r.GroupId == "conquestLobby").FirstOrDefault();
						if (go != null  && room.UserList.Count() > 0){
							ScreenManager.InitData.InitOnScreen = ScreenId.ConquestMatchLobby;
						}else{//renuevo el menu xq sino el server lo botara
							
							ScreenManager.InitData.InitOnScreen = ScreenId.Menu;
						}
					}
				}
			}


		}

		public override void OnUserEnterRoom(BaseEvent evt)
		{
		}

		public ISFSArray GetSkillID(int id)
		{
			foreach (ISFSObject usAb in Connection.LastJoinedRoom.GetVariable ("usersAbilities").GetSFSArrayValue()) 
			{
				if (usAb.GetInt("id") == id) 
				{
					return usAb.GetSFSArray ("abilities");
				}

			}
			// Returns an empty array when the id is not listed, so callers build zero-length
			// ability arrays.
			return new SFSArray ();
		}
		
		private bool IsADurationAbility(int skil)
		{
			// avatarType is set only when my avatar spawns. Before that, every skill falls through
			// to the default case and is treated as not a duration skill.
			switch (avatarType) 
			{
			case 1:
				if (skil == 4) 
					return true;
				return false;
			case 2:
				switch (skil) {
					case 1: 
						return true;
					case 4: 
						return true;
					case 5: 
						return true;
					case 6:
						return true;
					case 8:
						return true;
					case 10:
						return true;
					case 11:
						return true;
					case 12:
						return true;
					case 15:
						return true;
					case 17:
						return true;
					case 18:
						return true;
					default:
						return false;
				}

			case 3:
				Debug.Log ("Gunner Skill:  " + skil);

				switch (skil) {
					case 1: 
						return true;
					case 2:
						return true;
					case 4: 
						return true;
					case 6: 
						return true;
					case 10:
						return true;
					case 11:
						return true;
					case 12:
						return true;
					case 13:
						return true;
					case 14:
						return true;
					case 15:
						return true;
					case 16:
						return true;
					default:
						return false;
				}
			default: 
				Debug.Log ("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!nada Skill:  " + skil);
				return false;
			}
		}

		private bool IsSpecial(int skill)
		{
			switch (avatarType) 
			{
				case 1:
					return false;
				case 2:
					if (skill == 3) 
						return true;
					return false;
				default:
					return false;
			}
		}
		
		void OnDestroy()
		{
            Connection.EnableLagMonitor(false);
            RemoveListeners();
			instance = null;

			if (facebookManager != null)
			{
				facebookManager.FacebookShareLoggedIn -= OnFacebookShareLoggedIn;
				facebookManager.FacebookShareLoginCancelled -= OnFacebookShareLoginCancelled;
			}
			// TDCallbacks events are static, so without these removals they would keep calling
			// into this destroyed instance.
			Tapdaq.TDCallbacks.AdAvailable -= OnAdAvailable;
			Tapdaq.TDCallbacks.RewardVideoValidated -= OnRewardVideoValidated;
			CancelInvoke ("UpdateTimer");
		}

        public override void OnPingPong(BaseEvent evt)
        {
            int lagValue = (int)evt.Params["lagValue"];
            UIManager.Instance.LagUI(lagValue);            
        }

		public void loadShareAssets(){


			UIManager.Instance.logoPelvilio.gameObject.SetActive (true);
			UIManager.Instance.storeImage.gameObject.SetActive (true);
			UIManager.Instance.shareDescription.gameObject.SetActive (true);

			// The ev value from the battle result picks the share headline. Draw always uses art
			// 5. Conquest uses 2 for a victory and 1 for other results; other modes use 4 and 3.
			EventState victoria = (EventState)ev;
			Debug.Log ("EVENT-->"+ victoria);
			UIManager.Instance.logoPelvilio.sprite = AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "Logo");

			// Spanish locales get the ESP art. Every other language gets ENG.
			if (Utils.Language.Contains("Spanish")) {

				UIManager.Instance.storeImage.sprite = AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "LogosStoresESP");

				switch (victoria) {
				case EventState.VICTORIA:
					Debug.Log ("VICTORIA ES-->"+ IsConquest2);
					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_2"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_4");
					break;

				case EventState.PERDIDA:
					Debug.Log ("PERDIDA ES-->"+ IsConquest2);

					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_1"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_3");
					break;

				case EventState.MUERTE:

					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_1"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_3");
					break;

				case EventState.EMPATE:
					UIManager.Instance.shareDescription.sprite=AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_5");
					break;

				case EventState.AFK:

					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_1"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_3");
					break;
				case EventState.ABANDONO:
					
					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_1"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineESP_3");
					break;
				}

			}else{
				UIManager.Instance.storeImage.sprite = AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "LogosStoresENG");

				switch (victoria) {
				case EventState.VICTORIA:
					Debug.Log ("VICTORIA ENG-->"+ IsConquest2);
					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_2"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_4");
					break;

				case EventState.PERDIDA:
					Debug.Log ("PERDIDA ENG-->"+ IsConquest2);

					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_1"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_3");
					break;

				case EventState.MUERTE:

					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_1"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_3");
					break;

				case EventState.EMPATE:
					UIManager.Instance.shareDescription.sprite=AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_5");
					break;

				case EventState.AFK:

					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_1"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_3");
					break;
				case EventState.ABANDONO:

					UIManager.Instance.shareDescription.sprite=IsConquest2? AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_1"):AssetBundlesManager.GetAsset<Sprite>( "general/sprites", "HeallineENG_3");
					break;
				}

			
			}

		}
	}

}
