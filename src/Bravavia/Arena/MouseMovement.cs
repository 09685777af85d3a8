/*
 * Turns released touches in the arena into commands for the local avatar, checked once per frame
 * in LateUpdate. A touch first passes a chain of gates: skill button pressed, death, a pending
 * in-game message, the exit corner, a hold in progress, and the UI regions. It then goes through
 * ordered raycasts (checkpoint, enemy player, ally) and finally the ground, where a nearby unit
 * may be searched for before the code falls back to a plain move. AllyTouch and EnemyTouch turn
 * the skill number selected in SkillButtons into avatar skill calls, and after a skill is used
 * they set that shared selection back to 1. While a message is being placed, MessageHandle reads
 * taps and sends the message through ArenaNetManager; the static Instance lets other scripts reach
 * the component and set its public flags.
 */
namespace Bravavia.Arena
{
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;

	public class MouseMovement : MonoBehaviour
	{
		/// <summary>
		/// Shared by every raycast in this class; each Raycast call overwrites it, so it is only
		/// meaningful right after the call that filled it.
		/// </summary>
		private RaycastHit hit;
		private RaycastHit hitMap;
		public int currentSkill = 1;
		private Vector3 punto;
		private Vector3 Dirc;


		/// <summary>
		/// Raycast bit masks: 512 is the mask of layer 9, whose hits LateUpdate treats as allies,
		/// and 256 is layer 8, the ground used for moves and message points.
		/// </summary>
		private int layerE = 512;
		private int layerF = 256;
		/// <summary>
		/// Masks for layer 11 (checkpoints) and layer 17 (the enemy-player targets passed to
		/// EnemyTouch), built with shifts rather than literals.
		/// </summary>
		private int checpointLayer = 1 << 11;
		private int ePlayer = 1 << 17;

        /// <summary>
        /// Set in both Awake and Start and cleared in OnDestroy, so Instance is null once this
        /// component has been destroyed.
        /// </summary>
        private static MouseMovement instance;

        public static MouseMovement Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// While true, every moving finger also steers the avatar toward the ground point under the
        /// pointer, in addition to the normal tap handling.
        /// </summary>
        public bool TouchMoveCamera { get; set; }
		public bool isDead;
		public bool serchAlly;
		public bool saltarBusqueda;
		/// <summary>
		/// Set by other scripts to put the next tap into message mode; typeMSM then tells
		/// MessageHandle how to read it (1 ground point, 2 enemy target, any other value cancels).
		/// </summary>
		public bool isSendMessage;
		public bool isOnlyTouchAlly;
		public int typeMSM;
		public bool spawnPlayer;

		private bool heavyStrike;
		public bool isOnliTouchField;
		private bool isHoldTouching  = false;
		private float iniTime;

		/// <summary>
		/// Write-only; every assignment, true or false, also stamps iniTime, so the hold length
		/// passed to EndHoldScreen is measured from the last time this was set.
		/// </summary>
		public bool IsHoldTouching
		{
			set { isHoldTouching = value; iniTime = Time.time; }
		}

		/// <summary>
		/// Screen-space bounds of UI regions whose taps must not reach the world, fixed once in
		/// Start from fractions of the screen size; Unity screen y grows upward, so a small y is
		/// the bottom edge.
		/// </summary>
		float iniScreen;
		float topMessageButton;
		float topSkillsButton;
		float iniXInfoButton;
		float finXInfoButton;
		float iniYInfoButton;
		float finYInfoButton;

        void Awake()
        {
            instance = this;
			spawnPlayer = false;

        }

		void OnDestroy()
		{
			instance = null;
		}


		void Start()
		{
            instance = this;
			TouchMoveCamera = false;
			isSendMessage = false;

			// On a 1920x1080 screen this gives iniScreen 1248, topMessageButton 162,
			// topSkillsButton 172.8, and an info button box from x 38.4 to 115.2 and y 842.4 to
			// 918.
			iniScreen = Screen.width * .65f;
			topMessageButton = Screen.height * .15f;
			topSkillsButton = Screen.height * .16f;

			iniXInfoButton = Screen.width * .02f;
			finXInfoButton = Screen.width * .06f;
			iniYInfoButton = Screen.height * .78f;
			finYInfoButton = Screen.height * .85f;

		}



        /// <summary>
        /// The gates are checked in order and each return ends handling for this frame, so a later
        /// stage never sees a touch that an earlier one consumed.
        /// </summary>
        void LateUpdate()
		{

			// While a skill button is held or the avatar is dead, world taps are ignored; a
			// release is only forwarded to UIManager.TouchScreen.
			if (SkillButtons.touchButton || isDead)
			{
				if (Input.GetButtonUp("Fire1"))
				{
					UIManager.Instance.TouchScreen ();
				}


                return;
            }

            // A type-1 message stops normal handling this frame even after MessageHandle has sent
            // it, while other types also fall through to the world tap code.
            if (isSendMessage)
            {
                MessageHandle();
                if (typeMSM == 1)
                    return;
            }

            // Nothing below runs until spawnPlayer is set, so no movement or targeting happens
            // before that.
            if(spawnPlayer)
            {
                                // A touch in the top-left corner (x under 7% of width, y over 88%
                                // of height) drives the exit pop-up: Began shows it, Ended or
                                // Canceled hides it, and any phase there returns before other
                                // handling.
                                foreach (Touch touch in Input.touches)
                                {
                                    if (touch.position.x < Screen.width * 0.07f){
                                        if (touch.position.y > Screen.height * 0.88f){
                                            switch (touch.phase)
                                            {

                                                case TouchPhase.Moved:

                                                    break;
                                                case TouchPhase.Stationary:

                                                    break;
                                                case TouchPhase.Began:

                                                    UIManager.Instance.ShowExitPopUp();
                                                    break;
                                                case TouchPhase.Ended:
                                                case TouchPhase.Canceled:

                                                    UIManager.Instance.DesactiveExit();
                                                    break;
                                                default:
                                                    break;
                                            }
                                            return;
                                        }
                                    }
                                }


				// A hold lasts while any finger is moving or stationary; on the first frame with
				// neither, the hold ends and the avatar receives its length in seconds.
				if (isHoldTouching)
                {
                    foreach (Touch touch in Input.touches)
                    {
                        if ( (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) )
						{
                            return;
                        }
                    }

					isHoldTouching = false;
					PlayersManager.Instance.Avatar.EndHoldScreen(Time.time - iniTime);
					return;
                }

					// Refreshed every frame because AllyTouch and EnemyTouch reset only
					// SkillButtons.currentSkill, not this copy.
					currentSkill = SkillButtons.currentSkill;

					if (TouchMoveCamera)
					{					
						foreach (Touch touch in Input.touches)
						{
							if (touch.phase == TouchPhase.Moved)
							{
								// The ray is built from Input.mousePosition rather than
								// touch.position, and the 52-unit cast only hits the ground layer.
								Ray rayMap = Camera.main.ScreenPointToRay(Input.mousePosition);
								if (Physics.Raycast(rayMap, out hit, 52, layerF))
								{
										PlayersManager.Instance.Avatar.TouchPosition(hit.point);
								}

							}

						}
					}




                    // Only frames where Fire1 is released while at least one touch is still
                    // reported enter tap handling; each touch is then checked in turn.
                    if (Input.GetButtonUp("Fire1") && !SkillButtons.touchButton && Input.touchCount != 0)
                    {
                        foreach (Touch touch in Input.touches)
						{

							// Skills strip at the bottom-left, 10% of width per skill: with 3
							// skills on a 1920-wide screen, a touch with x below 576 and y below
							// topSkillsButton returns and the tap is dropped.
							if (touch.position.x < Screen.width * .1f * UIManager.Instance.NumberOfSkills)
							{
								if (touch.position.y < topSkillsButton)
								{
									return;
								}

							}
							// Message buttons at the bottom-right: a touch right of iniScreen and
							// below topMessageButton is dropped.
							if (touch.position.x > iniScreen)
							{
								if (touch.position.y < topMessageButton)
								{
									return;
								}

							}

							// Info button box: only a touch strictly inside all four bounds is
							// dropped.
							if (touch.position.x > iniXInfoButton)
							{
								if (touch.position.x < finXInfoButton)
								{
									if (touch.position.y > iniYInfoButton)
									{
										if (touch.position.y < finYInfoButton)
										{
											return;
										}
									}
								}


							}

							Ray rayMap = Camera.main.ScreenPointToRay((Vector3)touch.position);
							// Field-only mode skips all targeting: a ground hit within 35 units
							// moves the avatar, and the method returns whether or not the ray
							// hits.
							if (isOnliTouchField)
							{
								if (Physics.Raycast(rayMap, out hit, 35, layerF))
								{
												PlayersManager.Instance.Avatar.MoveTo(hit.point);
								}
								return;

							}


							// Checkpoints are tried first, within 25 units and including trigger
							// colliders, so a checkpoint in front of a unit takes the tap.
							if (Physics.Raycast(rayMap, out hit, 25,checpointLayer, QueryTriggerInteraction.Collide))
							{

										PlayersManager.Instance.Avatar.Conquer(hit.transform);
								return;

							}
							else
							{

								// Enemy players are tested only when taps are not limited to
								// allies; with isOnlyTouchAlly set, an enemy collider is passed
								// over and the ally and ground tests follow.
								if (!isOnlyTouchAlly)
								{
									if (Physics.Raycast(rayMap, out hit, 25, ePlayer, QueryTriggerInteraction.Collide)	)
									{
										EnemyTouch(hit.transform);
										return;
									}

								}
							}
						




						// Layer 9 hits tagged AlliedT are conquered like checkpoints; any other
						// hit on that layer goes to AllyTouch.
						if (Physics.Raycast(rayMap, out hit, 25, layerE, QueryTriggerInteraction.Collide))
							{
									if(hit.transform.tag == "AlliedT")
                                    {
                                    PlayersManager.Instance.Avatar.Conquer(hit.transform);

                                    return;
                                }
									AllyTouch(hit.transform);
									return;

							}
							else
							{

								// Ground fallback, so a tap near a unit can still target it:
								// AvatarTipe 2 uses SerachNear, while other avatars search within
								// 2.25 units for allies or enemies depending on serchAlly.
								// saltarBusqueda forces a plain move even when a unit is found,
								// and because this branch does not return, the next touch in the
								// list is processed too.
								if (Physics.Raycast(rayMap, out hit, 52, layerF))
								{
									Transform enemy;
										if (PlayersManager.Instance.Avatar.AvatarTipe == 2)
										{
										 enemy  = PlayersManager.Instance.SerachNear (hit.point);
										}
										else
										{
										 enemy = PlayersManager.Instance.SearchNearThePoint(hit.point, serchAlly,2.25f);
                                        }


									if (enemy != null && !saltarBusqueda)
									{
										if (!serchAlly)
										{
											
											EnemyTouch(enemy);
										}
										else
										{
											AllyTouch(enemy);
										}
									}
									else
									{
										PlayersManager.Instance.Avatar.MoveTo(hit.point);
									}
								}

							}

						}
					}
				
			}
		}

        /// <summary>
        /// Maps currentSkill to an avatar call with the ally flag true: 1 is a plain ally touch,
        /// and 3 through 19 call MySkill2 through MySkill18 (skill n uses MySkill n-1). Each of
        /// those resets the shared selection to 1, so a skill fires once per selection; 2 and any
        /// other value do nothing.
        /// </summary>
        void AllyTouch(Transform ally)
        {
			if (PlayersManager.Instance.Avatar == null)
			{
				return;
			}

            switch (currentSkill)
            {
                case 1:
                    PlayersManager.Instance.Avatar.TouchAlly(ally);
                    break;
                case 3:
                    PlayersManager.Instance.Avatar.MySkill2(ally.transform,true);
                    SkillButtons.currentSkill = 1;
                    break;

                case 4:
                    PlayersManager.Instance.Avatar.MySkill3(ally.transform, true);
                    SkillButtons.currentSkill = 1;
                    break;
                case 5:
                    PlayersManager.Instance.Avatar.MySkill4(ally.transform, true);
                    SkillButtons.currentSkill = 1;
                    break;
                case 6:
                    PlayersManager.Instance.Avatar.MySkill5(ally.transform, true);
                    SkillButtons.currentSkill = 1;
                    break;
                case 7:
                    PlayersManager.Instance.Avatar.MySkill6(ally.transform, true);
                    SkillButtons.currentSkill = 1;
                    break;
                case 8:
                    PlayersManager.Instance.Avatar.MySkill7(ally.transform, true);
                    SkillButtons.currentSkill = 1;
                    break;

                case 9:
                    PlayersManager.Instance.Avatar.MySkill8(ally.transform, true);
                    SkillButtons.currentSkill = 1;
					break;
                case 10:
                    PlayersManager.Instance.Avatar.MySkill9(ally.transform,true);
                    SkillButtons.currentSkill = 1;
					break;


                case 11:
                    PlayersManager.Instance.Avatar.MySkill10(ally.transform,true);
                    SkillButtons.currentSkill = 1;
					break;
                case 12:
                    PlayersManager.Instance.Avatar.MySkill11(ally.transform, true);
                    SkillButtons.currentSkill = 1;
					break;
                case 13:
                    PlayersManager.Instance.Avatar.MySkill12(ally.transform, true);
                    SkillButtons.currentSkill = 1;
					break;

                case 14:
                    PlayersManager.Instance.Avatar.MySkill13(ally.transform,true);
                    SkillButtons.currentSkill = 1;
					break;
                case 15:
                    PlayersManager.Instance.Avatar.MySkill14(ally.transform,true);
                    SkillButtons.currentSkill = 1;
					break;

                case 16:
                    PlayersManager.Instance.Avatar.MySkill15(ally.transform, true);
                    SkillButtons.currentSkill = 1;
					break;
                case 17:
                    PlayersManager.Instance.Avatar.MySkill16(ally.transform, true);
                    SkillButtons.currentSkill = 1;
					break;
                case 18:
					PlayersManager.Instance.Avatar.MySkill17(ally.transform, true);
                    SkillButtons.currentSkill = 1;
					break;

				case 19:
					PlayersManager.Instance.Avatar.MySkill18(ally.transform, true);
                    SkillButtons.currentSkill = 1;
					break;

				default:
                    break;

            }
        }

		/// <summary>
		/// Same mapping with the ally flag false, except that 1 attacks the target and 2 calls
		/// MySkill1.
		/// </summary>
		void EnemyTouch(Transform Enemy)
		{
			if (PlayersManager.Instance.Avatar == null)
			{
				return;
			}
			switch (currentSkill)
			{
				case 1:
					PlayersManager.Instance.Avatar.AttackTarget(Enemy.transform,false);
					break;
				case 2:
					PlayersManager.Instance.Avatar.MySkill1(Enemy.transform,false);
					SkillButtons.currentSkill = 1;
					break;
					
				case 3:
					PlayersManager.Instance.Avatar.MySkill2(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;

				case 4:
					PlayersManager.Instance.Avatar.MySkill3(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 5:
					PlayersManager.Instance.Avatar.MySkill4(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 6:
					PlayersManager.Instance.Avatar.MySkill5(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 7:
					PlayersManager.Instance.Avatar.MySkill6(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 8:
					PlayersManager.Instance.Avatar.MySkill7(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;

				case 9:
					PlayersManager.Instance.Avatar.MySkill8(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 10:
					PlayersManager.Instance.Avatar.MySkill9(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;


				case 11:
					PlayersManager.Instance.Avatar.MySkill10(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 12:
					PlayersManager.Instance.Avatar.MySkill11(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 13:
					PlayersManager.Instance.Avatar.MySkill12(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;

				case 14:
					PlayersManager.Instance.Avatar.MySkill13(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 15:
					PlayersManager.Instance.Avatar.MySkill14(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;

				case 16:
					PlayersManager.Instance.Avatar.MySkill15(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 17:
					PlayersManager.Instance.Avatar.MySkill16(Enemy.transform, false);
					SkillButtons.currentSkill = 1;
					break;
				case 18:
					PlayersManager.Instance.Avatar.MySkill17(Enemy.transform,false);
					SkillButtons.currentSkill = 1;
					break;

				case 19:
					PlayersManager.Instance.Avatar.MySkill18(Enemy.transform,false);
					SkillButtons.currentSkill = 1;
					break;

				default:
					break;

			}
		}

		 /// <summary>
		 /// Applies the same release and touch-count check and the skills and message exclusion
		 /// zones as LateUpdate, but not the info button box.
		 /// </summary>
		 void MessageHandle()
        {
            if (Input.GetButtonUp("Fire1") && !SkillButtons.touchButton && Input.touchCount != 0)
            {
                foreach (Touch touch in Input.touches)
                {

                    if (touch.position.x < Screen.width * .1f * UIManager.Instance.NumberOfSkills)
                    {
					if (touch.position.y < topSkillsButton)
					{
						return;
					}

                    }
                    if (touch.position.x > iniScreen)
                    {
					if (touch.position.y < topMessageButton)
					{
						return;
					}

                    }
                    Ray rayMap = Camera.main.ScreenPointToRay((Vector3)touch.position);

                    switch (typeMSM)
                        {

                            case 1:
                                // Type 1 marks a ground point: only x and z of the hit are sent,
                                // with target id -1 and an empty kind. Message mode is cleared
                                // only after a hit, so a miss leaves isSendMessage set and the
                                // next tap tries again.
                                if (Physics.Raycast(rayMap, out hit, 52, layerF))
                                {
                                    isSendMessage = false;
                                    UIManager.Instance.DeselectMessage();
                                    MessageInGameButton.Instance.DeselectAll();
                                    ArenaNetManager.Instance.SendMessageInGame(typeMSM,hit.point.x, hit.point.z,-1,string.Empty);
                            }

                                break;
                            case 2:
                                // Type 2 needs a hit on the enemy-player layer tagged Enemy or
                                // EnemyT; the kind is cp when the hit has a CheckpointTurret and
                                // av otherwise, and the id is read from that component or from
                                // NetPlayers.
                                if (Physics.Raycast(rayMap, out hit, 52, ePlayer))
                                { 
							if (hit.transform.tag == "Enemy" || hit.transform.tag == "EnemyT")
							{
								string tipo;
								if(hit.transform.GetComponent<CheckpointTurret>() != null)
								{
									tipo = "cp";
								}
								else
								{
									tipo = "av";
								}


								int id;
								if (hit.transform.GetComponent<CheckpointTurret>() != null)
								{
									id = hit.transform.GetComponent<CheckpointTurret>().ID;
								}
								else
								{
									id = hit.transform.GetComponent<NetPlayers>().iD;
								}


                                        isSendMessage = false;
                                        UIManager.Instance.DeselectMessage();
                                        MessageInGameButton.Instance.DeselectAll();
								ArenaNetManager.Instance.SendMessageInGame(typeMSM, 0, 0, id,tipo);

							}
								}

                                break;

                            // Any other type resets typeMSM to 0 and leaves message mode without
                            // sending anything.
                            default:
                                typeMSM = 0;
                                isSendMessage = false;
                                UIManager.Instance.DeselectMessage();
                                MessageInGameButton.Instance.DeselectAll();
                                break;
                    
                        }
                      }
            }
        }




	}





}
