/*
 * Drives one arena avatar from player input. It walks on a NavMeshAgent, turns to face targets,
 * fires alternating auto attacks, conquers checkpoints and casts targeted, ground-placed or
 * instant skills. Input entry points (MoveTo, AttackTarget, TouchAlly, Conquer, MySkill1 to
 * MySkill18) only set currentSkill, currentState and targetAttack. FixedUpdate then acts on those
 * fields every physics step, and each action is sent to the server as SFSObject packets through
 * ArenaNetManager. While the avatar is casting (skills true), stunned or displaced, a new order is
 * parked in nexState, nexTarget and nexTouch. Coroutines and animator event handlers clear these
 * blocks and then apply or drop the parked order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Facebook.Unity;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using Bravavia.Arena;
namespace Bravavia.Arena {
/// <summary>
/// Overrides the AvatarArena movement, attack, skill and crowd-control entry points. Reports avatar
/// type 2, and keeps its own FixerState machine instead of a shared one.
/// </summary>
public sealed class Fixer : AvatarArena
{
	/// <summary>
	/// Set by Dead. Once true, FixedUpdate does nothing and the restore coroutines and the ST
	/// handler leave the state alone, so the dying avatar cannot be revived into Idle.
	/// </summary>
	bool deadAnim;

	/// <summary>
	/// Written only through the range setter, together with fixerRange. It is the distance at which
	/// ActionAttack stops approaching and fires, and ConquerActions starts conquering.
	/// </summary>
	float rangeNormaAttack;
	float timeRateAttack;
	float speedRun;
	float fixerRange;
	/// <summary>
	/// Time.time at which the current AlteredState began. FixedUpdate forces the avatar out of
	/// AlteredState 2.5 seconds after this, as a fallback if no coroutine ends it first.
	/// </summary>
	float timeALState;

	/// <summary>
	/// Currently selected object, which may be an enemy, an ally, a turret, a checkpoint or this
	/// avatar. Null means nothing is selected. A newly chosen object is sent "TheChose", and a
	/// dropped one is sent "Apagar" before the field is cleared.
	/// </summary>
	public Transform targetAttack;
	/// <summary>
	/// Remembered when an attack packet is sent, so that Attack can still report the hit if
	/// targetAttack was cleared in the meantime. Attack sets it back to null.
	/// </summary>
	Transform lastTarget;

	NavMeshAgent nave;
	Animator fixerAnimControl;

	[SerializeField]
	GameObject touchPoint;

	[SerializeField]
	GameObject morteroRange;

	NetworkTransformSender transformSender;

	/// <summary>
	/// Holds one slot per skill number minus one (18 slots, created in Start). DurationCoolDown and
	/// SkillsPerpetuationInTime write into it.
	/// </summary>
	float [] coolDowns;

	/// <summary>
	/// True from the moment a skill is triggered until EndskillIE, EndAlterateState, the Teleport
	/// coroutine, ST or DC clears it. While true, cantSkills blocks new skills, ActionSkill and
	/// ActionAttack stand still, and MoveTo or AttackTarget queue their order instead of running
	/// it.
	/// </summary>
	public bool skills;
	/// <summary>
	/// When true, ActionAttack ends the attack animation as soon as the target leaves range or
	/// angle, and MoveTo defers a move through EndAttack instead of moving at once.
	/// </summary>
	private bool isAttack;

	/// <summary>
	/// Number of the selected skill, where 0 means none. ToNexState turns it into the state
	/// FixedUpdate should enter. Skills are cleared back to 0 once they are cast.
	/// </summary>
	public int currentSkill;
	int countTouch;

	/// <summary>
	/// Distance ActionSkill closes to before casting a targeted skill. Every selection path copies
	/// fixerRange into it.
	/// </summary>
	float currentRangeSkill;

	/// <summary>
	/// Raised by the StartSI animation event and cleared by SI or Dead. While set, cantSkills is
	/// true, so every skill selection is refused or queued.
	/// </summary>
	bool silence;

	/// <summary>
	/// Ground point of a move that arrived while the avatar was busy. EndAttack, EndAlterateState,
	/// ST and DC apply it when nexState is Move.
	/// </summary>
	Vector3 nexTouch = Vector3.zero;
    Vector3 targetPosition;
	/// <summary>
	/// Target of an attack that arrived while the avatar was busy. The restore paths copy it back
	/// into targetAttack when nexState is Attack.
	/// </summary>
	Transform nexTarget;

	public Fixer.FixerState currentState = Fixer.FixerState.Idle;
	/// <summary>
	/// Order parked while busy. The restore paths switch to it and then reset it to Idle, so Idle
	/// here means nothing is queued.
	/// </summary>
	Fixer.FixerState nexState = Fixer.FixerState.Idle;
	/// <summary>
	/// State to return to after a knock, pull, stun or disconnect. The restore paths read it once
	/// and then reset it to Idle.
	/// </summary>
	Fixer.FixerState lastState = Fixer.FixerState.Idle;

	/// <summary>
	/// Last animator speed reported to the network. FixedUpdate only sends a new move state when
	/// the speed differs from this by more than 0.25, which limits traffic to real changes.
	/// </summary>
	float lastSpeed;
	float velocityAnim;

	[SerializeField]
	float speedZoom = 10f;

	[SerializeField]
	float delayTeleport = 0.5f;

	/// <summary>
	/// Cooldown handed in for skill 10. Dead shows it on the UI when the avatar dies while
	/// isCloneOfDeath is set.
	/// </summary>
	float cloneOfDeathCD;
	float boostCoolDown;

#region anim Values
	/// <summary>
	/// Both turn speeds are 1080, so the Lerp in Rotate gives 1080 whatever the forward amount.
	/// </summary>
	const float m_StationaryTurnSpeed = 1080f;
	const float m_MovingTurnSpeed     = 1080f;
	/// <summary>
	/// Cast time passed to EndskillIE. That coroutine waits this long twice, so the skill lock
	/// lasts about 0.7 seconds.
	/// </summary>
	const float skillCast = 0.35f;
	/// <summary>
	/// Time.time of the last auto attack. ActionAttack fires again once 0.65 seconds have passed.
	/// Resetting it to 0 lets the next attack fire at the first chance.
	/// </summary>
	float AttackTime;
	/// <summary>
	/// Guard that makes KnockRecive ignore a second knock until EndAlterateState or ST clears it.
	/// </summary>
	bool knockRecive;
	/// <summary>
	/// Ground point chosen for the last position skill. Later packets, such as those from
	/// DisconnetS, SilenceF, Teleport and Boost, read it after the fact.
	/// </summary>
	Vector3 morteroTarget;
	FixerParticlesFX fixerFX;
#endregion

	/// <summary>
	/// Toggled on every SendAttack, so auto attacks alternate between two attack triggers and two
	/// message codes.
	/// </summary>
	bool attacklLVl;
	/// <summary>
	/// The setter ignores its value. The attack range changes only through the range property.
	/// </summary>
	public override float maximumRangeNormalAttack
	{
	get
	{
		return rangeNormaAttack;
	}
	set{}
	}

	public override float attackRate 
	{
	get
	{
		return timeRateAttack;
	}
	set
	{
		timeRateAttack = value;
	}
	}

	public override float speed 
	{
	get 
	{
		return speedRun;
	}
	// Values above 10 or below 3 fall back to 3, not to the nearest bound. For example, 12 gives 3
	// and 7 stays 7. The agent speed is written too, so this setter needs nave, which is fetched
	// in Awake.
	set 
	{
		if( value > 10 || value < 3)
		{
			speedRun = 3;
			nave.speed = 3;
		}
		else
		{
			speedRun = value;
			nave.speed = value;
		}
	}
	}

	public override bool isTargetAtatck 
	{
	get
	{
		// Plain null test on the selected object. Many members below read targetAttack without
		// checking, and rely on this test having passed first.
		if(targetAttack != null)
			return true;
		else
			return false;
	}
	}

	public override float range
	{
	get
	{
		return fixerRange;
	}
	// One value drives four things: the range indicator, the skill range, the normal attack range
	// and the FX range. The indicator is scaled to twice the value as a diameter, so a range of 4
	// gives a scale of (8, 8, 1).
	set
	{
		morteroRange.transform.localScale = new Vector3(value*2,value*2,1);
		fixerRange = value;
		rangeNormaAttack = value;
		GetComponent<FixerParticlesFX>().MyRange = value;
	}	
	}
	

	public override int AvatarTipe {
		get {
			return 2;
		}
	}

	public override Transform TargetAttack {
		get {
			return targetAttack;
		}
	}

	public Vector3 targetAttackPosition
	{
		// Throws if nothing is selected. Its only caller, SendAttack, runs only after ActionAttack
		// has confirmed a target.
		get {
			return targetAttack.position;
		}
	}

	public Vector3 MorteroTarget {
		get {
			return morteroTarget;
		}
	}

	string TargetAttackTipe
	{
		// Short type code placed in packets as "tp". Components are tested in order: NetPlayers,
		// CheckpointTurret, TurretsControl, then any AvatarArena, which includes this avatar
		// itself. An object with both NetPlayers and CheckpointTurret therefore reports "av".
		get 
		{
			if(targetAttack == null)
				return "nop";
			else if(targetAttack.GetComponent<NetPlayers>() != null)
				return "av";
			else if(targetAttack.GetComponent<CheckpointTurret>() != null)
				return "cp";
			else if(targetAttack.GetComponent<TurretsControl>()  != null)
				return "tu";
			else if(targetAttack.GetComponent<AvatarArena>()  != null)
				return "av";
			else
				return "nop";
		}
	}

	string LastTargetAttackTipe
	{
		// Same coding for lastTarget, but without the AvatarArena fallback, so anything else
		// reports "nop".
		get 
		{
			if(lastTarget == null)
				return "nop";
			else if(lastTarget.GetComponent<NetPlayers>() != null)
				return "av";
			else if(lastTarget.GetComponent<CheckpointTurret>() != null)
				return "cp";
			else if(lastTarget.GetComponent<TurretsControl>()  != null)
				return "tu";
			else
				return "nop";
		}
	}

	bool Isally
	{
		// Needs a non-null targetAttack. The checkpoint flag is checked before the player and
		// turret flags. An object with none of those components counts as not allied.
		get
		{
			if(targetAttack.GetComponent<CheckpointTurret>() != null)
				return targetAttack.GetComponent<CheckpointTurret>().IsAlly;
			else if(targetAttack.GetComponent<NetPlayers>() != null)
				return targetAttack.GetComponent<NetPlayers>().isAlied;
			else if(targetAttack.GetComponent<TurretsControl>() != null)
				return targetAttack.GetComponent<TurretsControl>().isAlied;
 			else
				return false;
		}
	}

	bool IsMiHealPlus
	{
		// No target or a checkpoint counts as true. Any other type needs a NetPlayers component,
		// and a turret would throw here.
		get
		{
			if(TargetAttackTipe.Equals("cp"))
				return true;
			else if(TargetAttackTipe.Equals("nop"))
				return true;
			else
				return targetAttack.GetComponent<NetPlayers>().IsMyHealPlus;
		}
	}

	/// <summary>
	/// Set and cleared by the StartHPlusM and HPlus animation events. MySkill9 refuses to recast on
	/// this avatar while it is set.
	/// </summary>
	public bool isMyHPLus;

	FixerState ToNexState
	{
		// Maps currentSkill to a state: ground-placed skills (3, 7, 8, 11, 12, 13, 14, 17) go to
		// Mortero and targeted skills (2, 5, 6, 9, 10, 15) go to Skills. Reading it has a side
		// effect. For any other number, 0 included, it calls DeselectSkills(2) before returning
		// Attack or Idle, so FixedUpdate triggers that UI call each step it reads this with no
		// skill selected.
		get
		{
			switch (currentSkill)
			{
				case 3:
					return FixerState.Mortero;
				case 7:
					return FixerState.Mortero;
				case 8:
					return FixerState.Mortero;
				case 11:
					return FixerState.Mortero;
				case 12:
					return FixerState.Mortero;
				case 13:
					return FixerState.Mortero;
				case 14:
					return FixerState.Mortero;
				case 17:
					return FixerState.Mortero;
				case 2:
					return FixerState.Skills;
				case 5:
					return FixerState.Skills;
				case 6:
					return FixerState.Skills;
				case 9:
					return FixerState.Skills;
				case 10:
					return FixerState.Skills;
				case 15:
					return FixerState.Skills;
				default:
					UIManager.Instance.DeselectSkills(2);
					return isTargetAtatck ? FixerState.Attack : FixerState.Idle;
			}
		}
	}

	bool isAttackToNetPlayer
	{
		get
		{
			if(targetAttack.GetComponent<NetPlayers>() != null)
				return true;
			return false;
		}
	}

	int targetID
	{
		// Id sent in packets. It falls back to this player's own network id when nothing is
		// selected or the object has no known component, so self-cast skills send the avatar's own
		// id.
		get
		{
			if(targetAttack == null)
				return ArenaNetManager.Instance.myID;
			else if(targetAttack.GetComponent<NetPlayers>() != null)
				return targetAttack.GetComponent<NetPlayers>().iD;
			else if(targetAttack.GetComponent<CheckpointTurret>() != null)
				return targetAttack.GetComponent<CheckpointTurret>().ID;
			else if(targetAttack.GetComponent<TurretsControl>() != null)
				return targetAttack.GetComponent<TurretsControl>().iDT;
			else
				return ArenaNetManager.Instance.myID;
		}
	}

	int LastTargetID
	{
		// Needs lastTarget to be non-null. An unknown component type yields -1.
		get
		{
			if(lastTarget.GetComponent<NetPlayers>() != null)
				return lastTarget.GetComponent<NetPlayers>().iD;
			else if(lastTarget.GetComponent<CheckpointTurret>() != null)
				return lastTarget.GetComponent<CheckpointTurret>().ID;
			else if(lastTarget.GetComponent<TurretsControl>() != null)
				return lastTarget.GetComponent<TurretsControl>().iDT;
			else
				return -1;
		}
	}

	bool IsConquer
	{
		// True either while the conquer animation is running or while the state machine is still
		// walking to a checkpoint. Entry points test this before cancelling a conquest.
		get
		{
			return isConquer || currentState == FixerState.Conquer;
		}
	}

	/// <summary>
	/// Set by ConquerActions when the conquer animation and request start. Cleared whenever the
	/// avatar leaves or abandons the checkpoint, so the start runs only once per approach.
	/// </summary>
	bool isConquer;

	/// <summary>
	/// This avatar itself is always an ally. Otherwise the ally flag of the target's NetPlayers,
	/// CheckpointTurret or TurretsControl is used; any other target is not an ally.
	/// </summary>
	bool isAlly
	{
		get
		{
			if(targetAttack.GetComponent<Fixer>() != null)
				return true;
			// A target that is neither a NetPlayers nor a checkpoint, such as a turret, is judged
			// by Isally. The ternary below can then dereference the right component only.
			if(!isAttackToNetPlayer && targetAttack.GetComponent<CheckpointTurret>() == null)
				return Isally;
			return isAttackToNetPlayer ? 
				targetAttack.GetComponent<NetPlayers>().isAlied 
					: 
				targetAttack.GetComponent<CheckpointTurret>().IsAlly;
		}
	}

	bool isCloneOfDeath;

	int targetIDAlly
	{
		// A "Player"-tagged object maps to this player's own id. Anything else must carry
		// NetPlayers.
		get
		{
			return targetAttack.tag.Equals("Player") ? ArenaNetManager.Instance.myID 
				: targetAttack.GetComponent<NetPlayers>().iD;
		}
	}

	bool isConquerCheckpoint
	{
		get
		{
			if(targetAttack.GetComponent<CheckpointTurret>() != null)
				return true;
			return false;
		}
	}

	bool cantSkills
	{
		// Example: in Mortero with skills false and no silence, this is false and a new skill may
		// be chosen. The same avatar right after casting (skills true) or while silenced gets
		// true.
		get
		{
			bool isAtated = currentState == FixerState.AlteredState;
			bool isStun = currentState == FixerState.Stun;
			return isStun || skills || isAtated || silence;
		}
	}
	bool envio;

	/// <summary>
	/// nave is fetched here rather than in Start, so the speed and range setters can touch it as
	/// soon as the object exists.
	/// </summary>
	void Awake()
	{
		nave = GetComponent<NavMeshAgent>();
	}

	/// <summary>
	/// coolDowns gets 18 slots, indexes 0 to 17, which covers the skill-1 indexing for skills 1 to
	/// 18 in DurationCoolDown.
	/// </summary>
	void Start () {
		fixerAnimControl = GetComponent<Animator> ();
		transformSender = GetComponent<NetworkTransformSender>();
		fixerFX = GetComponent<FixerParticlesFX>();

		coolDowns = new float[18];
		MouseMovement.Instance.isOnliTouchField = false;
		isAttack = false;
		skills = false;
	}

	bool isBoost;

	/// <summary>
	/// Runs in a fixed order: exit early on Stun or death, flush the deferred deselect, sync the
	/// move animation, auto-start checkpoint conquest, sync the attack pose, drive the camera zoom
	/// and touch filters, and finally run one step of the state machine.
	/// </summary>
	void FixedUpdate () {

		if(currentState == FixerState.Stun)
			return;
		
		if(deadAnim)
			return;

		if(deselect)
		{
			UIManager.Instance.DeselectSkills(2);
			deselect = false;
		}

		// The animator speed is snapped to 0 below 0.2 and then floored before sending. For
		// example, going from 0 to 2.7 sends 2. Going from 0 to 0.3 sends 0 but still records 0.3
		// as the last speed.
		float speed = fixerAnimControl.GetFloat( HashIDs.Instance._speed);
		if(Mathf.Abs(lastSpeed - speed) > 0.25f && currentState != FixerState.AlteredState)
		{
			if(speed < 0.2f)
				speed = 0;
			SendMove(Mathf.FloorToInt(speed));
			lastSpeed = speed;
		}

		// An allied checkpoint that is selected switches the avatar straight into Conquer, unless
		// it is casting or attacking. A full checkpoint ends the whole step early here, so nothing
		// below runs that frame.
		if(TargetAttackTipe.Equals("cp"))
		{
			if(Isally 
				&& currentState != FixerState.Conquer
				&& !skills
				&& !isAttack)
			{
				if(targetAttack.GetComponent<CheckpointTurret>().IsFull)
					return;
				currentState = FixerState.Conquer;
				nave.speed = speedRun;
				nave.acceleration = 25;
				nave.stoppingDistance = 0.0f;
			}
		}

		// The attack pose is turned on once for a hostile target and broadcast as (0, 1). When the
		// target is gone it is turned off and broadcast as (0, 2). envio keeps each message from
		// repeating every step.
		if(isTargetAtatck)
		{
			if(!envio)
			{
				if(!isAlly)
				{
					envio = true;
					fixerAnimControl.SetBool(HashIDs.Instance.AttackPose, true);
					ArenaNetManager.Instance.SendAnimationState(0,1);
				}
			}
		} else if(envio)
		{
			envio = false;
			fixerAnimControl.SetBool(HashIDs.Instance.AttackPose, false);
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			ArenaNetManager.Instance.SendAnimationState(0,2);
		}

		// Stun already returned above, so only AlteredState skips this block. Example of the zoom:
		// size 6 moving toward 9 with speedZoom 10 and a 0.02 step gives a factor of 0.2, so the
		// size becomes 6.6.
		bool isStun = (currentState == FixerState.Stun) || (currentState == FixerState.AlteredState);
		if(!isStun)
		{
			// A ground-placed skill that is selected forces the Mortero state, shows the range
			// disc and limits touches to the ground field. Otherwise the disc is hidden and
			// touches are free again.
			if(currentState == FixerState.Mortero || ToNexState == FixerState.Mortero)
			{
				currentState = FixerState.Mortero;
				morteroRange.SetActive(true);
				MouseMovement.Instance.isOnliTouchField = true;

				float jafa;

				// With the auto-zoom setting, placement always zooms out to 9. Otherwise the zoom
				// button's choice between 9 and 6 is used, just as outside placement.
				if(Utils.Settings.autoZoon)
				{
					jafa = 9;
				} else {
					jafa = SkillButtons.Intance.isZoon ? 9 : 6;
				}
				Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, jafa, speedZoom * Time.deltaTime);
			} else
			{
					float jafa2 = SkillButtons.Intance.isZoon ? 9 : 6;
				Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, jafa2, speedZoom * Time.deltaTime);
				morteroRange.SetActive(false);
				MouseMovement.Instance.isOnliTouchField = false;
			}
		}

		// Skills 2, 5, 9 and 10 target allies only, so touch input is limited to allies while one
		// of them is selected.
		if(ISonlyAllyAbility)
		{
			MouseMovement.Instance.isOnlyTouchAlly = true;
		} else {
			MouseMovement.Instance.isOnlyTouchAlly = false;
		}

		switch (currentState)
		{
			default:
				FixerState fixerState = ToNexState;
				break;
			// An allied target with no skill selected switches to following at half range.
			// Anything else takes the state ToNexState picks. A conquer animation still playing
			// (tag "Conquer1") is ended and broadcast, so it does not keep running in the new
			// state.
			case FixerState.Idle:
				if(isTargetAtatck)
				{
					if(Isally && currentSkill == 0)
					{
						nave.stoppingDistance = range/2;
						currentState = FixerState.AllyFollow;
					} else 
					{
						currentState = ToNexState;
						AnimatorStateInfo currstate = fixerAnimControl.GetCurrentAnimatorStateInfo(0);
						if(currstate.IsTag("Conquer1"))
						{
							ArenaNetManager.Instance.SendAnimationState(4, 1);
							fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
							fixerFX.EndConquer();
						}
					}
				} else
				{
					currentState = ToNexState;
					AnimatorStateInfo currstate = fixerAnimControl.GetCurrentAnimatorStateInfo(0);
					if(currstate.IsTag("Conquer1"))
					{
						ArenaNetManager.Instance.SendAnimationState(4, 1);
						fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
						fixerFX.EndConquer();
					}
				}
				break;
			// The avatar counts as arrived when its agent speed is about zero and it is within
			// 0.15 of the tapped point.
			case FixerState.Move:
				UIManager.Instance.SetMyTransform(transform.position);
				this.velocityAnim = nave.velocity.sqrMagnitude;

				fixerAnimControl.SetFloat( HashIDs.Instance._speed, velocityAnim);
				
				UIManager.Instance.SetMyTransform(transform.position);

				if(Mathf.Approximately( velocityAnim, 0 ) && Vector3.Distance(transform.position, targetPosition) < 0.15)
				{
					currentState = FixerState.Idle;
					fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);
					nave.SetDestination(transform.position);
					// A stopping distance of 200 makes the agent treat any nearby destination as
					// reached, which keeps it parked until a new order sets the stopping distance
					// back to 0.
					nave.stoppingDistance = 200;
				}

				AnimatorStateInfo currstate1 = fixerAnimControl.GetCurrentAnimatorStateInfo(0);
				if(currstate1.IsTag("Conquer1"))
				{
					ArenaNetManager.Instance.SendAnimationState(4, 1);
					fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
					fixerFX.EndConquer();
				}
				break;
			// An ally with no skill switches to following at a quarter of the range. A skill
			// selected while attacking takes over at once. Otherwise ActionAttack runs one
			// approach-or-fire step.
			case FixerState.Attack:
				if(isTargetAtatck)
				{
					if(Isally && currentSkill == 0)
					{
						nave.stoppingDistance = range/4;
						currentState = FixerState.AllyFollow;
					} else 
					{
						// Returning here skips the rest of FixedUpdate, so the new state first
						// runs on the next step.
						if(currentSkill != 0)
						{
							currentState = ToNexState;
							isConquer = false;
							return;
						}
						UIManager.Instance.SetMyTransform(transform.position);
						if(!isTargetAtatck )
						{
							currentState = FixerState.Idle;
							fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);
							nave.SetDestination(transform.position);
							nave.stoppingDistance = 200;
						}
						else 
						{
							velocityAnim =nave.velocity.sqrMagnitude;
							fixerAnimControl.SetFloat( HashIDs.Instance._speed, velocityAnim);
							ActionAttack();
						}

						AnimatorStateInfo currstate = fixerAnimControl.GetCurrentAnimatorStateInfo(0);
						if(currstate.IsTag("Conquer1"))
						{
							ArenaNetManager.Instance.SendAnimationState(4, 1);
							fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
							fixerFX.EndConquer();
						}
					}
				} else 
				{
					if(currentSkill != 0)
					{
						currentState = ToNexState;
						isConquer = false;
						return;
					}
					UIManager.Instance.SetMyTransform(transform.position);
					if(!isTargetAtatck )
					{
						currentState = FixerState.Idle;
						fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);
						nave.SetDestination(transform.position);
						nave.stoppingDistance = 200;
					}
					else 
					{
						velocityAnim =nave.velocity.sqrMagnitude;
						fixerAnimControl.SetFloat( HashIDs.Instance._speed, velocityAnim);
						ActionAttack();
					}

					AnimatorStateInfo currstate = fixerAnimControl.GetCurrentAnimatorStateInfo(0);
					if(currstate.IsTag("Conquer1"))
					{
						ArenaNetManager.Instance.SendAnimationState(4, 1);
						fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
						fixerFX.EndConquer();
					}
				}
				break;
			// Skill cleared: go back to Attack or Idle. Otherwise ActionSkill walks into range and
			// casts. The nave.enabled check covers teleport and crowd-control paths that switch
			// the agent off.
			case FixerState.Skills:
				if(currentSkill == 0)
				{
					UIManager.Instance.DeselectSkills(2);
					currentState = isTargetAtatck ? FixerState.Attack : FixerState.Idle;
				}
				else 
				{
					UIManager.Instance.SetMyTransform(transform.position);
					if(!isTargetAtatck)
					{
						currentState = FixerState.Idle;
						fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);
						if(nave.enabled)
						{
							nave.SetDestination(transform.position);
							nave.stoppingDistance = 200;
						}
					}
					else 
					{
						velocityAnim = nave.velocity.sqrMagnitude;
						fixerAnimControl.SetFloat( HashIDs.Instance._speed, velocityAnim);
						ActionSkill();
					}
				}
				break;
			// Waits for a ground tap. The cast itself happens in MoveTo or Conquer through
			// PositionSkills, so this branch only keeps the walk animation in step with the agent.
			case FixerState.Mortero:
				if(currentSkill == 0)
				{
					UIManager.Instance.DeselectSkills(2);
					currentState = isTargetAtatck ? FixerState.Attack : FixerState.Idle;
				}
				else 
				{
                    this.velocityAnim = nave.velocity.sqrMagnitude;
				    fixerAnimControl.SetFloat( HashIDs.Instance._speed, velocityAnim);
				}
				break;
			// While conquering, a full checkpoint is released and deselected, and a checkpoint
			// that is no longer allied is attacked instead. This branch reads the CheckpointTurret
			// component without checking it, so it relies on Conquer being entered only with a
			// checkpoint selected.
			case FixerState.Conquer:
				if(targetAttack != null)
				{
					if(targetAttack.GetComponent<CheckpointTurret>().IsFull)
					{
						currentState = FixerState.Idle;
						ArenaNetManager.Instance.SendAnimationState(4, 1);
						isConquer = false;
						fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
						fixerFX.EndConquer();
						targetAttack.SendMessage("Apagar");
						targetAttack = null;
						return;
					} 
					else if(!Isally)
					{
						currentState = FixerState.Attack;
						ArenaNetManager.Instance.SendAnimationState(4, 1);
						fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
						fixerFX.EndConquer();
						isConquer = false;
						return;
					}
				}
				UIManager.Instance.SetMyTransform(transform.position);
				if(!isConquerCheckpoint)
				{
					fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);
					nave.SetDestination(transform.position);
					nave.stoppingDistance = 200;
				}
				else 
				{
					velocityAnim = nave.velocity.sqrMagnitude;
					fixerAnimControl.SetFloat( HashIDs.Instance._speed, velocityAnim);
					ConquerActions();
				}
				break;
			// Fallback exit. With timeALState at 10.0, the first step after 12.5 returns to Attack
			// or Idle, even if no coroutine or animation event ended the state.
			case FixerState.AlteredState:
				if(Time.time - timeALState > 2.5f)
				{
					currentState = isTargetAtatck ? FixerState.Attack : FixerState.Idle;
				}
				break;
			// Follows while the ally stays selected and allied. Skill 2, or any other selected
			// skill, hands over to ToNexState. A target that turned hostile becomes an attack.
			case FixerState.AllyFollow:
				if(!isTargetAtatck)
				{
					currentState = FixerState.Idle;
					nave.SetDestination(transform.position);
				} else if(currentSkill == 2)
				{
					currentState = ToNexState;
				}
				else 
				{
					nave.stoppingDistance = range/4;
					if(currentSkill != 0)
					{
						currentState = ToNexState;
						isConquer = false;
						return;
					}
					if(isAlly)
					{
						Follow();
						velocityAnim = nave.velocity.sqrMagnitude;
						fixerAnimControl.SetFloat( HashIDs.Instance._speed, velocityAnim);
					} else 
					{
						currentState = FixerState.Attack;
					}
				}
			break;
		}
	}

	/// <summary>
	/// Aims 3 units short of the target, on the line back toward this avatar. With the avatar at
	/// (0,0,0) and the target at (10,0,0), the offset is (-3,0,0) and the destination is (7,0,0).
	/// It turns only when it faces more than 10 degrees away.
	/// </summary>
	void Follow()
	{
		Vector3 target= new Vector3( targetAttack.position.x, transform.position.y, targetAttack.position.z) - transform.position;
		Vector3 forwardPosition = transform.forward;
		Vector3 targetPosition = new Vector3( targetAttack.position.x, transform.position.y, targetAttack.position.z);
		Vector3 directionSkill = transform.position - targetPosition;
		directionSkill.Normalize();
		float angle = Vector3.Angle(target, forwardPosition);
		directionSkill *= 3;
		targetPosition += directionSkill;
		nave.SetDestination(targetPosition);
		if(angle > 10)
			Rotate();
	}

	/// <summary>
	/// Checks again that the target is a checkpoint and the state is Conquer, because the state can
	/// change between the caller's test and this call.
	/// </summary>
	void ConquerActions()
	{
		if(!isConquerCheckpoint)
			return;
		if(currentState != FixerState.Conquer)
			return;
		Vector3 target= new Vector3( targetAttack.position.x, transform.position.y, targetAttack.position.z) - transform.position;
		Vector3 forwardPosition = transform.forward;
		Vector3 targetPosition = new Vector3( targetAttack.position.x, transform.position.y, targetAttack.position.z);

		float angle = Vector3.Angle(target, forwardPosition);
		float distanceSkill = Vector3.Distance(transform.position, targetPosition);

		// Outside range plus 0.2, the avatar walks to a point exactly rangeNormaAttack short of
		// the checkpoint and drops any started conquest. Inside, it stops and turns until it faces
		// within 20 degrees, then starts the conquest once.
		if(distanceSkill > rangeNormaAttack + .2f)
		{
			isConquer = false;
			Vector3 directionSkill = transform.position - targetPosition;
			directionSkill.Normalize();
			directionSkill *= rangeNormaAttack;
			targetPosition += directionSkill;
			nave.SetDestination(targetPosition);
		}
		else
		{
			nave.SetDestination(transform.position);
			if(angle < 20)
			{
				if(!isConquer)
				{
					if(currentState != FixerState.Conquer)
						return;
					ArenaNetManager.Instance.SendAnimationState(10, 1);
					fixerAnimControl.SetTrigger(HashIDs.Instance.Conquer);
					fixerFX.StartConquer();
					isConquer = true;
					// Starts the conquer animation and effects and broadcasts (10, 1).
					// DelayToConquer sends the server request 0.15 seconds later, and only if the
					// checkpoint is still selected then.
					StartCoroutine(DelayToConquer());
				}
			} else
			{
				Rotate();
			}
		}	
	}

	/// <summary>
	/// Early exits in order: allies lead to conquest or standing still, a lost target is ignored,
	/// objects off the "EPlayers" layer are dropped, allies are left alone, and the avatar stays
	/// put while casting. Only a hostile enemy on that layer gets past them.
	/// </summary>
	void ActionAttack()
	{
		if(Isally)
		{
			if(TargetAttackTipe.Equals("cp"))
			{
				currentState = FixerState.Conquer;
				nave.speed = speedRun;
				nave.acceleration = 25;
				nave.stoppingDistance = 0.0f;
			} else 
			{
				AttackTime = 0;
				nave.speed = speedRun;
				nave.acceleration = 25;
				currentState = FixerState.Idle;
				nave.SetDestination(transform.position);
			}
			return;
		} else if(!isTargetAtatck)
		{
			return;
		} else if(targetAttack.gameObject.layer != LayerMask.NameToLayer("EPlayers"))
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
			currentState = FixerState.Idle;
			return;
		}
		else if(isAlly)
		{
			return;
		}
		if(skills)
		{
			if(nave.enabled)
				nave.SetDestination(transform.position);
			return;
		}
		Vector3 target= new Vector3( targetAttack.position.x, transform.position.y, targetAttack.position.z) - transform.position;
		Vector3 forwardPosition = transform.forward;
		Vector3 targetPosition = new Vector3( targetAttack.position.x, transform.position.y, targetAttack.position.z);

		float angle = Vector3.Angle(target, forwardPosition);
		float distanceSkill = Vector3.Distance(transform.position, targetPosition);

		// Out of range the avatar approaches to a point rangeNormaAttack short of the target. With
		// a range of 4 and the target 10 away, it walks 6 units. If it was mid-attack, it only
		// stops and ends the attack pose this step.
		if(distanceSkill > rangeNormaAttack + .1)
		{
			if(isAttack)
			{
				nave.SetDestination(transform.position);
				fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
				ArenaNetManager.Instance.SendAnimationState(4, 1);
				isAttack = false;
				AttackTime = 0;
			}
			else
			{
				Vector3 directionSkill = transform.position - targetPosition;
				directionSkill.Normalize();
				if(distanceSkill - rangeNormaAttack > 0.1f)	
				    directionSkill *=  rangeNormaAttack;
				targetPosition += directionSkill;
                if(nave != null)
				    nave.SetDestination(targetPosition);
			}
		}
		else
		{	
#region nav bug
			// Within 1 unit, the target's NavMeshObstacle is switched on so the agent does not
			// walk into it. Farther away it is switched off and the agent stops. The target must
			// carry that component.
			if(distanceSkill < 1)
				targetAttack.GetComponent<NavMeshObstacle>().enabled = true;
			else
			{
				targetAttack.GetComponent<NavMeshObstacle>().enabled = false;
				if(nave.enabled)
					nave.SetDestination(transform.position);
			}
#endregion
			// Fires only when facing within 25 degrees and at least 0.65 seconds after the last
			// shot. With AttackTime at 10.0, the next shot goes out on the first step after 10.65.
			// Between 5 and 25 degrees it keeps turning while firing.
			if(angle < 25)
			{
				if(Time.time - AttackTime > 0.65f)
				{
					Debug.Log("Time delay: "+ (Time.time - AttackTime));
					SendAttack();
					lastTarget = targetAttack;
					AttackTime = Time.time;
				}
				if(angle > 5)
					Rotate();
			}
			else 
			{
				if(isAttack)
				{
					fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
					ArenaNetManager.Instance.SendAnimationState(4, 1);
					isAttack = false;
					AttackTime = 0;
				}
				Rotate();
			}
		}
	}
	
	/// <summary>
	/// Reports a hit to the server. If the target has since been cleared, it reports lastTarget
	/// instead, provided that is still on the "EPlayers" layer, and drops to Idle. Allies and
	/// objects off that layer are not reported.
	/// </summary>
	void Attack()
	{
		Debug.Log("Atttack!!!!!!!!!!!!!!!!!!!!!: " + Time.time);
		if(isTargetAtatck == false)
		{
			if(lastTarget != null)
			if(lastTarget.gameObject.layer == LayerMask.NameToLayer("EPlayers"))
			{
				ArenaNetManager.Instance.Attack(LastTargetID, LastTargetAttackTipe);
			}
			lastTarget = null;
			currentState = FixerState.Idle;
			return;
		} else if(Isally)
		{
			lastTarget = null;
			return;
		} else if(targetAttack.gameObject.layer != LayerMask.NameToLayer("EPlayers"))
		{
			lastTarget = null;
			return;
		}

		ArenaNetManager.Instance.Attack(targetID, TargetAttackTipe);
		lastTarget = null;

	}

	/// <summary>
	/// Walks to within currentRangeSkill plus 0.2 of the target, stopping a currentRangeSkill
	/// distance short of it. Once in range and facing within 25 degrees, it casts through
	/// SkillManager, sets skills, and clears the selection in both this avatar and SkillButtons.
	/// </summary>
	void ActionSkill()
	{
		if(skills)
			return;
		
		Vector3 target= new Vector3( targetAttack.position.x, transform.position.y, targetAttack.position.z) - transform.position;
		Vector3 forwardPosition = transform.forward;
		Vector3 targetPosition = new Vector3( targetAttack.position.x, transform.position.y, targetAttack.position.z);

		float angle = Vector3.Angle(target, forwardPosition);
		float distanceSkill = Vector3.Distance(transform.position, targetPosition);

		if(distanceSkill > currentRangeSkill + .2)
		{
			Vector3 directionSkill = transform.position - targetPosition;
			directionSkill.Normalize();
			directionSkill *= currentRangeSkill;
			targetPosition += directionSkill;
			nave.SetDestination(targetPosition);
		}
		else
		{	
			// Skill 2 does not reset the destination, so the agent keeps its last path while the
			// heal is cast.
			if(currentSkill != 2)
				nave.SetDestination(transform.position);
			if(angle < 25)
			{
				SkillManager(currentSkill);
				skills = true;
				currentSkill = 0;
				SkillButtons.currentSkill = 1;
			} else 
			{
				Rotate();
			}
		}
	}
	#region Skill Manager
	/// <summary>
	/// Dispatches the targeted skills that ToNexState sends to Skills. The second EndskillIE
	/// argument is true only for skill 2. Skills not listed do nothing.
	/// </summary>
	void SkillManager(int _currentSkill)
	{
		switch (_currentSkill)
		{
			default:
				break;
			case 2:
				HealSkill();
				StartCoroutine(EndskillIE(skillCast, true));
				break;
			case 5:
				StartCoroutine(EndskillIE(skillCast, false));
				RegenerationSkill();
				break;
			case 6:
				StartCoroutine(EndskillIE(skillCast, false));
				HasteSlowSkill();
				break;
			case 9:
				StartCoroutine(EndskillIE(skillCast, false));
				HealPlusSkill();
				break;
			case 10:
				StartCoroutine(EndskillIE(skillCast, false));
				CloneOnDeathSkill();
				break;
			case 15:
				StartCoroutine(EndskillIE(skillCast, false));
				LifeLinkSkill();
				break;
		}
	}

	/// <summary>
	/// Most skills send two packets with the same "h" skill number: SendAnimationSkill broadcasts
	/// the visual ("ly", and "oI" or "x"/"z"), and SpecialSkills asks the server for the effect
	/// ("id", "tp", and "x"/"z"). This one sends both at once and targets this avatar.
	/// </summary>
	void ReboundSkill()
	{
		ISFSObject del = new SFSObject();
		del.PutInt("h",18);
		del.PutInt("ly",1);
		del.PutInt("oI",ArenaNetManager.Instance.myID);
		del.PutUtfString("tp","av");
		ArenaNetManager.Instance.SendAnimationSkill(del);
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[17]);
		skills = true;

		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 18);
		skill.PutInt("id", ArenaNetManager.Instance.myID);
		skill.PutUtfString("tp", "av");
		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);
	}
	void Rebound()
	{}

	/// <summary>
	/// Sends only the visual packet and stores the point. Boost later builds the effect packet from
	/// the stored morteroTarget and clears isBoost.
	/// </summary>
	void BoostSkill(Vector3 selected_position)
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h",17);
		skillvisual.PutInt("ly",1);
		skillvisual.PutInt("oI",ArenaNetManager.Instance.myID);
		skillvisual.PutFloat("x",selected_position.x);
		skillvisual.PutFloat("z",selected_position.z);
		skillvisual.PutUtfString("tp","av");
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[16]);
		skills = true;
		morteroTarget = selected_position;
		StartCoroutine(EndskillIE(skillCast, true));
	}
	void Boost()
	{
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 17);
		skill.PutInt("id", ArenaNetManager.Instance.myID);
		skill.PutUtfString("tp", "av");
		skill.PutFloat("x",morteroTarget.x);
		skill.PutFloat("z",morteroTarget.z);

		ArenaNetManager.Instance.SpecialSkills(skill);
		isBoost = false;
	}

	/// <summary>
	/// Visual only. The effect packet comes from SacredExtasis, which sends "h" 16 with no target
	/// fields.
	/// </summary>
	void SacredExtasisSkill()
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 16);
		skillvisual.PutInt("ly", 1);
		Debug.Log("Sacred Extasis Anim!!!! " + skillvisual.ToJson());
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[15]);
		skills = true;
	}

	void SacredExtasis()
	{
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 16);

		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);
	}

	/// <summary>
	/// Checkpoints cannot be linked. Such a target is deselected and nothing is sent. Otherwise
	/// both packets go out, and ApagarPlayer releases an allied target 0.75 seconds later.
	/// </summary>
	void LifeLinkSkill()
	{
		if(TargetAttackTipe.Equals("cp"))
		{
			UIManager.Instance.DeselectSkills(2);
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
			return;
		}
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h",15);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutInt("oI", targetID);
		skillvisual.PutUtfString("tp","av");
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[14]);
		skills = true;

		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 15);
		skill.PutInt("id", targetID);
		skill.PutUtfString("tp", TargetAttackTipe);
		Debug.Log("Life Linck: " + skillvisual.ToJson());
		ArenaNetManager.Instance.SpecialSkills(skill);
		StartCoroutine(ApagarPlayer());
	}
	void LifeLink()
	{
		UIManager.Instance.DeselectSkills(2);
	}

	/// <summary>
	/// Sends the visual and the effect at once, with this avatar's id, and closes the skill
	/// selection UI.
	/// </summary>
	void StripeSkill(Vector3 selected_position)
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 14);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutFloat("x",selected_position.x);
		skillvisual.PutFloat("z",selected_position.z);
		skillvisual.PutInt("oI", ArenaNetManager.Instance.myID);
		skillvisual.PutUtfString("tp","av");
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);

		skills = true;
		morteroTarget = selected_position;
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[13]);
		StartCoroutine(EndskillIE(skillCast, true));

		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 14);
		skill.PutInt("id", ArenaNetManager.Instance.myID);
		skill.PutFloat("x",morteroTarget.x);
		skill.PutFloat("z",morteroTarget.z);
		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);
	}

	/// <summary>
	/// The packets carry no avatar id, only the "h" number and the ground point.
	/// </summary>
	void DisruptSkill(Vector3 selected_position)
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 13);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutFloat("x",selected_position.x);
		skillvisual.PutFloat("z",selected_position.z);
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[12]);
		skills = true;
		morteroTarget = selected_position;
		StartCoroutine(EndskillIE(skillCast, true));

		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 13);
		skill.PutFloat("x",morteroTarget.x);
		skill.PutFloat("z",morteroTarget.z);
		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);
	}
	void Disrupt()
	{}

	/// <summary>
	/// The effect packet is delayed to the end of the frame by DisconnetS, after the visual packet
	/// and the lock coroutine have started.
	/// </summary>
	void DisconnetSkill(Vector3 selected_position)
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 12);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutFloat("x",selected_position.x);
		skillvisual.PutFloat("z",selected_position.z);
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[11]); 
		skills = true;
		morteroTarget = selected_position;
		StartCoroutine(EndskillIE(skillCast, true));
		StartCoroutine(DisconnetS());
	}

	IEnumerator DisconnetS()
	{
		// The packet is filled before the yield, so it carries morteroTarget as it was when the
		// coroutine started.
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 12);
		skill.PutFloat("x",morteroTarget.x);
		skill.PutFloat("z",morteroTarget.z);
		yield return new WaitForEndOfFrame();
		ArenaNetManager.Instance.SpecialSkills(skill);
	}

	void RangeSkill(Vector3 selected_position)
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 11);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutFloat("x",selected_position.x);
		skillvisual.PutFloat("z",selected_position.z);
		skillvisual.PutInt("oI", ArenaNetManager.Instance.myID);
		skillvisual.PutUtfString("tp","av");
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[10]);
		skills = true;

		morteroTarget = selected_position;
		StartCoroutine(EndskillIE(skillCast, true));
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 11);
		skill.PutInt("id", ArenaNetManager.Instance.myID);
		skill.PutFloat("x",morteroTarget.x);
		skill.PutFloat("z",morteroTarget.z);
		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);
	}
	void Range()
	{}

	/// <summary>
	/// Uses targetID and TargetAttackTipe. With nothing selected these resolve to this player's id
	/// and "nop".
	/// </summary>
	void CloneOnDeathSkill()
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 10);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutInt("oI", targetID);
		skillvisual.PutUtfString("tp",TargetAttackTipe);
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[9]); 
		skills = true;

		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 10);
		skill.PutInt("id", targetID);
		skill.PutUtfString("tp", TargetAttackTipe);
		ArenaNetManager.Instance.SpecialSkills(skill);
	}

	/// <summary>
	/// Visual only. HealPlus sends the effect packet with the same target fields and then releases
	/// the selected target.
	/// </summary>
	void HealPlusSkill()
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 9);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutInt("oI", targetID);
		skillvisual.PutUtfString("tp",TargetAttackTipe);
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);

		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[8]); 
		skills = true;
	}
	void HealPlus()
	{
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 9);
		skill.PutInt("id", targetID);
		skill.PutUtfString("tp", TargetAttackTipe);
		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);

		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
	}

	/// <summary>
	/// Cast from Mortero on a ground tap. It clears the selection, hides the range disc and frees
	/// touch input itself, then sends the effect at the end of the frame through SilenceF.
	/// </summary>
	void SilenceSkill(Vector3 selected_position)
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 8);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutInt("oI", ArenaNetManager.Instance.myID);
		skillvisual.PutFloat("x",selected_position.x);
		skillvisual.PutFloat("z",selected_position.z);
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[7]);
		skills = true;
		morteroTarget = selected_position;
		StartCoroutine(EndskillIE(skillCast, true));
		StartCoroutine(SilenceF());
		currentSkill = 0;
		SkillButtons.currentSkill = 1;
		MouseMovement.Instance.isOnliTouchField = false;
		morteroRange.SetActive(false);
		UIManager.Instance.DeselectSkills(2);
	}

	IEnumerator SilenceF()
	{
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 8);
		skill.PutInt("id", ArenaNetManager.Instance.myID);
		skill.PutFloat("x",morteroTarget.x);
		skill.PutFloat("z",morteroTarget.z);
		yield return new WaitForEndOfFrame();
		ArenaNetManager.Instance.SpecialSkills(skill);
	}

	void TeleportSkill(Vector3 selected_position)
	{
		// A point farther than fixerRange is ignored. The caller has already set skills true at
		// this point.
		if(Vector3.Distance(selected_position, transform.position) > fixerRange)
		{
			return;
		}

		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 7);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutFloat("x",selected_position.x);
		skillvisual.PutFloat("z",selected_position.z);
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);

		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[6]);
		skills = true;
		morteroTarget = selected_position;
		// The agent and the transform sender are switched off for the jump. EndAlterateState,
		// started after delayTeleport plus 0.15, switches them back on. With a delay of 0.5, the
		// packet goes out at 0.5 seconds and the agent returns at 0.65.
		nave.enabled = false;
		transformSender.enabled = false;
		currentState = FixerState.AlteredState;
		currentSkill = 0;
		SkillButtons.currentSkill = 1;
		MouseMovement.Instance.isOnliTouchField = false;
		morteroRange.SetActive(false);
		StartCoroutine(EndAlterateState(delayTeleport + .15f));

		fixerFX.Teleport();
		fixerFX.PointTeleport();
		StartCoroutine(Teleport());
	}

		IEnumerator Teleport()
	{
		// After the delay it sends the effect, clears skills and sets Idle. EndAlterateState then
		// runs 0.15 seconds later and picks the final state.
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 7);
		skill.PutFloat("x",morteroTarget.x);
		skill.PutFloat("z",morteroTarget.z);
		yield return new WaitForSeconds(delayTeleport);
		ArenaNetManager.Instance.SpecialSkills(skill);
		skills = false;
		currentState = FixerState.Idle;
	}

	/// <summary>
	/// Does not set skills itself. Its callers, ActionSkill and MySkill6, set the lock.
	/// </summary>
	void HasteSlowSkill()
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 6);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutInt("oI", targetID);
		skillvisual.PutUtfString("tp",TargetAttackTipe);
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);

		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[5]);

		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 6);
		skill.PutInt("id", targetID);
		skill.PutUtfString("tp", TargetAttackTipe);
		ArenaNetManager.Instance.SpecialSkills(skill);
	}

	void RegenerationSkill()
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 5);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutInt("oI", targetID);
		skillvisual.PutUtfString("tp",TargetAttackTipe);
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);

		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[4]);
		skills = true;
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 5);
		skill.PutInt("id", targetID);
		skill.PutUtfString("tp", TargetAttackTipe);
		ArenaNetManager.Instance.SpecialSkills(skill);
		
	}

	/// <summary>
	/// After 0.75 seconds, an allied target that is still selected is sent "Apagar" and cleared. A
	/// hostile target is kept.
	/// </summary>
	IEnumerator ApagarPlayer()
	{
		yield return new WaitForSeconds(0.75f);
		if(isTargetAtatck && Isally)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}

	}

	/// <summary>
	/// AllyGreatNova is sent to this avatar's own GameObject before the packets go out.
	/// </summary>
	void GreatNovaSkill()
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 4);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutInt("oI", ArenaNetManager.Instance.myID);
		skillvisual.PutUtfString("tp",  "av");

		SendMessage("AllyGreatNova");

		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[3]);
		skills = true;
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 4);
		skill.PutInt("id", ArenaNetManager.Instance.myID);
		skill.PutUtfString("tp", "av");
		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);
	}

	/// <summary>
	/// Same range check as teleport. Unlike teleport, it sends the visual and effect packets at
	/// once, then clears the selection and frees touch input.
	/// </summary>
	void HealingWindSkill(Vector3 selected_position)
	{
		if(Vector3.Distance(selected_position, transform.position) > fixerRange)
		{
			return;
		}
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 3);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutFloat("x",selected_position.x);
		skillvisual.PutFloat("z",selected_position.z);
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);
		
		morteroTarget = selected_position;
		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[2]);
		skills = true;
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 3);
		skill.PutFloat("x",selected_position.x);
		skill.PutFloat("z",selected_position.z);
		ArenaNetManager.Instance.SpecialSkills(skill);
		currentSkill = 0;
		SkillButtons.currentSkill = 1;
		MouseMovement.Instance.isOnliTouchField = false;
		morteroRange.SetActive(false);
		StartCoroutine(EndskillIE(skillCast, true));
		UIManager.Instance.DeselectSkills(2);
	}

	void HealSkill()
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 2);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutInt("oI", targetID);
		skillvisual.PutUtfString("tp",TargetAttackTipe);

		// A conquer animation that is still playing is ended before the heal trigger, so both
		// animations do not overlap.
		if(fixerAnimControl.GetCurrentAnimatorStateInfo(0).IsTag("Conquer1"))
		{
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			fixerFX.EndConquer();
		}
		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);

		fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[1]);
		skills = true;
		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 2);
		skill.PutInt("id", targetID);
		skill.PutUtfString("tp", TargetAttackTipe);
		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);
	}
	void Heal()
	{}

	/// <summary>
	/// Sets no animator trigger and no skills lock. The visual comes from the two fixerFX calls.
	/// </summary>
	void VampiricAttackSkill()
	{
		ISFSObject skillvisual = new SFSObject();
		skillvisual.PutInt("h", 1);
		skillvisual.PutInt("ly", 1);
		skillvisual.PutInt("oI", ArenaNetManager.Instance.myID);
		skillvisual.PutUtfString("tp",  "av");

		ArenaNetManager.Instance.SendAnimationSkill(skillvisual);

		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 1);
		skill.PutInt("id", ArenaNetManager.Instance.myID);
		skill.PutUtfString("tp", "av");
		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);
		fixerFX.VampiricAttackIni();
		fixerFX.VampiricAttack();
	}

	void VampiricAttack()
	{

		ISFSObject skill = new SFSObject();
		skill.PutInt("h", 1);
		skill.PutInt("id", ArenaNetManager.Instance.myID);
		skill.PutUtfString("tp", "av");
		ArenaNetManager.Instance.SpecialSkills(skill);
		UIManager.Instance.DeselectSkills(2);
	}
	#endregion
	/// <summary>
	/// Turns a fraction of the angle each step. A target straight to the right gives turnDirection
	/// (1,0,0), so atan2 is about 1.571. That value times 1080 times a 0.02 step is about 33.9
	/// degrees this step. Needs a non-null targetAttack.
	/// </summary>
	void Rotate()
	{
		Transform target = targetAttack;
		Vector3 targetForward = new Vector3( target.position.x, transform.position.y, target.position.z) - transform.position;
		targetForward.Normalize();
		Vector3 turnDirection = transform.InverseTransformDirection(targetForward);
		turnDirection = Vector3.ProjectOnPlane(turnDirection, Vector3.up);
		float turnamount = Mathf.Atan2(turnDirection.x, turnDirection.z);
		float forwardAmounth = turnDirection.z;
		float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, forwardAmounth );
		transform.Rotate(0, turnamount * turnSpeed * Time.deltaTime, 0);
	}
	
	/// <summary>
	/// State code 1 carries the integer speed computed in FixedUpdate.
	/// </summary>
	void SendMove(int vel)
	{
		ArenaNetManager.Instance.SendAnimationState(1,vel);
	}

	void SendAttack()
	{
		// "ly" carries the target distance plus 2, truncated to an int. At a distance of 3.7 the
		// animator gets 5.7 and the packet gets 5.
		float extraRange = Vector3.Distance(transform.position, targetAttackPosition) + 2;

		if(attacklLVl)
		{
			ISFSObject data = new SFSObject();
			data.PutInt("h", 1);
			data.PutInt("oId", targetID);
			data.PutUtfString("tp",  TargetAttackTipe);
			data.PutInt("msg", 2);
			data.PutInt("ly", (int)extraRange);
			ArenaNetManager.Instance.SendAttack(data);
			fixerAnimControl.SetFloat( HashIDs.Instance.attackRangeHash, extraRange);
			fixerAnimControl.SetTrigger(HashIDs.Instance._attack);
			attacklLVl = false;
		} else 
		{
			ISFSObject data = new SFSObject();
			data.PutInt("h", 1);
			data.PutInt("oId", targetID);
			data.PutUtfString("tp",  TargetAttackTipe);
			data.PutInt("msg", 6);
			data.PutInt("ly", (int)extraRange);
			ArenaNetManager.Instance.SendAttack(data);
			fixerAnimControl.SetFloat( HashIDs.Instance.attackRangeHash, extraRange);
			fixerAnimControl.SetTrigger(HashIDs.Instance._attack2);
			attacklLVl = true;
		}
	}

	/// <summary>
	/// Selects target and returns false, or returns true when it is already the selected object, so
	/// callers can stop. With isNoAssign, the old selection is released and the new one marked, but
	/// targetAttack is left as it is, because busy callers keep the new target in nexTarget
	/// instead.
	/// </summary>
	bool MarckmarkingHandler(Transform target, bool isNoAssign = false)
	{
		if(isTargetAtatck)
		{
			CheckpointTurret cp = target.GetComponent<CheckpointTurret> ();
			if(cp!=null)
			{
				int id = target.GetComponent<CheckpointTurret>().ID;

				// A checkpoint replaces a selected player outright. Otherwise it replaces the
				// current selection only when the ids differ.
				if(isAttackToNetPlayer)
				{
					targetAttack.SendMessage("Apagar");
					if(!isNoAssign)
						targetAttack = target;
					target.SendMessage("TheChose");
				} else if(targetID != id)
				{
					targetAttack.SendMessage("Apagar");
					if(!isNoAssign)
						targetAttack = target;
					target.SendMessage("TheChose");
				} else {
					return true;
				}
				
			} else 
			{
				// A touched object without a CheckpointTurret may carry NetPlayers or be a
				// turret.
				NetPlayers np = target.GetComponent<NetPlayers>();
				// A player replaces a selected player only when the ids differ, or when the
				// touched object has no NetPlayers. Any non-player selection is replaced.
				if(isAttackToNetPlayer)
				{
					if(np == null || targetID != np.iD)
					{
						targetAttack.SendMessage("Apagar");
						if(!isNoAssign)
							targetAttack = target;
						target.SendMessage("TheChose");
					}
					else 
					{
						return true;
					}
				} else 
				{
					targetAttack.SendMessage("Apagar");
					if(!isNoAssign)
						targetAttack = target;
					target.SendMessage("TheChose");
				}
			}
		}
		else 
		{
			// With nothing selected, the target is taken and marked even when isNoAssign is set.
			targetAttack = target;
			targetAttack.SendMessage("TheChose");
		}
		return false;
	}

	/// <summary>
	/// Returns false for skills not listed. Listed skills close their UI selection and store a
	/// value in coolDowns[skill - 1]. Skills 5, 7 and 8 store the passed cooldown. The others store
	/// Time.time plus 15 or 10. For skill 10 at Time.time 40, slot 9 becomes 50. Skill 17 also
	/// raises isBoost and keeps its cooldown.
	/// </summary>
	bool DurationCoolDown(int skill, float cooldown)
	{
		switch (skill)
		{
			default:
				return false;
			case 1:
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[0] = Time.time + 15f;
				return true;
			case 5:
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[4] = cooldown;
				return true;
			case 6:
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[5] = Time.time + 15;
				return true;
			case 7:
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[6] = cooldown;
				return true;
			case 8:
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[7] = cooldown;
				return true;
			case 10:
				cloneOfDeathCD = cooldown;
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[skill - 1] = Time.time + 10f;
				return true;
			case 11:
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[skill - 1] = Time.time + 10f;
				return true;
			case 12:
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[skill - 1] = Time.time + 10f;
				return true;
			case 15:
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[skill - 1] = Time.time + 10f;
				return true;
			case 17:
				isBoost = true;
				boostCoolDown = cooldown;
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[skill - 1] = Time.time + 10f;
				return true;
			case 18:
				UIManager.Instance.DeseceltTheSkill(skill);
				coolDowns[skill - 1] = Time.time + 10f;
				return true;
		}
	}
#region Skills
	void ConfiPower2(float du = 0)
	{}
#endregion

#region Interface Implemented

#region Avatar actions
//Actions
	public override void MoveTo( Vector3 selected_position)
	{
		// Stun ignores moves entirely. In Mortero, a tap beyond range walks toward it with a
		// marker, and a tap within range casts the selected ground skill there. For example, with
		// range 5, a tap 7 away walks and a tap 3 away casts.
		bool isAtated = currentState == FixerState.AlteredState;
		bool isStun = currentState == FixerState.Stun;
		if(isStun)
			return;

		if(currentState == FixerState.Mortero && !skills && !isStun)
		{
			if(Vector3.Distance(transform.position, selected_position) > range)
			{
				nave.speed = speedRun;
				nave.acceleration = 25;
				nave.stoppingDistance = 0.0f;
				nave.SetDestination(selected_position);
				GameObject touchpoint = Instantiate(touchPoint) as GameObject;
				touchpoint.transform.position = selected_position + new Vector3(0f,0.1f,0f);
				Destroy(touchpoint, 1.5f);
				return;
			} else if(isAtated || skills || isStun || isAttack)
			{
				return;
			} 

			nave.SetDestination(transform.position);
			currentState = FixerState.Idle;
			morteroRange.SetActive(false);
			// The placement ends here: the touch filters are lifted before PositionSkills runs,
			// and currentSkill is cleared after it.
			MouseMovement.Instance.saltarBusqueda = false;
            MouseMovement.Instance.isOnliTouchField = false;
			PositionSkills(selected_position);
			currentSkill = 0;
			return;
		}

		// A move cancels any conquest, including the one being walked to, and deselects the
		// checkpoint.
		if(IsConquer)
		{
			isConquer = false;
			ArenaNetManager.Instance.SendAnimationState(4,1);
			currentState = FixerState.Idle;
			fixerFX.EndConquer();
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
		}

		// While attacking or casting, the move is parked through MiMove(true) and applied by
		// EndAttack after 0.85 seconds. A pending ground skill blocks it. In AlteredState or Stun
		// it is dropped.
		if(isAtated || skills || isStun || isAttack)
		{
			if(isAttack || skills)
			{
				if(ToNexState == FixerState.Mortero)
					return;
				MiMove(selected_position, true);
				StartCoroutine(EndAttack());
			}
			return;
		} 
		MiMove(selected_position, false);
		
	}

	/// <summary>
	/// With the agent off, the move is dropped without a marker. Otherwise the selected target is
	/// always released, and the move either starts now or is parked in nexState and nexTouch.
	/// </summary>
	void MiMove(Vector3 selected_position, bool toNexState = false)
	{
		if(!nave.enabled)
			return;
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
        if (toNexState)
        {
            nexState = FixerState.Move;
            nexTouch = selected_position;
        } 
        else
        {
            currentState = FixerState.Move;
            nave.speed = speedRun;
            nave.acceleration = 25;
            nave.stoppingDistance = 0.0f;
			nave.SetDestination(selected_position);
			targetPosition = selected_position;
        }
		// The tap marker sits 0.1 above the point and is destroyed after 1.5 seconds.
		GameObject touchpoint = Instantiate(touchPoint) as GameObject;
		touchpoint.transform.position = selected_position + new Vector3(0f,0.1f,0f);
		Destroy(touchpoint, 1.5f);
	}

	/// <summary>
	/// Locks skills before dispatching, hides the range disc and clears the selection afterward. An
	/// unknown skill number only clears it.
	/// </summary>
	void PositionSkills(Vector3 selected_position)
	{
		morteroRange.SetActive(false);
		skills = true;
		UIManager.Instance.DeselectSkills(2);
		isConquer = false;
		switch (currentSkill)
		{
			case 3:
				HealingWindSkill(selected_position);
				break;
			case 7:
				TeleportSkill(selected_position);
				break;
			case 8:
				SilenceSkill(selected_position);
				break;
			case 11:
				RangeSkill(selected_position);
				break;
			case 12:
				DisconnetSkill(selected_position);
				break;
			case 13:
				DisruptSkill(selected_position);
				break;
			case 14:
				StripeSkill(selected_position);
				break;
			case 17:
				BoostSkill(selected_position);
				break;
			default:
				currentSkill = 0;
				break;
		}
		currentSkill = 0;
	}

	public override void AttackTarget( Transform target, bool isAlly = false)//ataque general a un enemigo
	{
		if(IsConquer)
		{
			isConquer = false;
			ArenaNetManager.Instance.SendAnimationState(4,1);
			currentState = FixerState.Idle;
			fixerFX.EndConquer();
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
		}
		// Choosing an enemy while skill 2 or 5 is pending drops that skill and resets countTouch.
		if(currentSkill == 2 || currentSkill == 5)
		{
			countTouch++;
			if(countTouch < 1)
				return;
			
			currentSkill = 0;
			countTouch = 0;
		}
		bool isAtated = currentState == FixerState.AlteredState;
		bool isStun = currentState == FixerState.Stun;
		// While busy, the enemy is marked and parked as nexTarget with nexState Attack, and
		// targetAttack stays unchanged. In Mortero the touch is ignored.
		if(isAtated || skills || isStun)
		{
			if(currentState == FixerState.Mortero)
				return;
			currentRangeSkill = fixerRange;
			AttackTime = 0;
			nave.speed = speedRun;
			nave.acceleration = 25;
			nave.stoppingDistance = 0.0f;
			nexState = FixerState.Attack;
			nexTarget = target;
			MarckmarkingHandler(target, true);
		} else 
		{
			bool isAttackA = currentState == FixerState.Attack;
			
			// Touching the enemy already being attacked does nothing. A target that
			// MarckmarkingHandler reports as already selected also stops here.
			if(isAttackA && target == targetAttack)
				return;
			if(MarckmarkingHandler(target))
				return;
			MouseMovement.Instance.serchAlly = false;
			MouseMovement.Instance.saltarBusqueda = false;
			UIManager.Instance.DeselectSkills(2);
			AttackTime = 0;
			nave.speed = speedRun;
			nave.acceleration = 25;
			nave.stoppingDistance = 0.0f;
			currentState = FixerState.Attack;
		}
	}

	
	public override void TouchAlly( Transform target)//lo elejiste para aplicar efecto
	{
		Debug.Log("Ally touch");

		bool isAtated = currentState == FixerState.AlteredState;
		bool isStun = currentState == FixerState.Stun;
		// Unlike AttackTarget, a busy avatar drops an ally touch instead of queueing it.
		if(isAtated || skills || isStun)
			return;
		
		if(IsConquer)
		{
			isConquer = false;
			ArenaNetManager.Instance.SendAnimationState(4,1);
			currentState = FixerState.Idle;
			fixerFX.EndConquer();
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
		}
		switch (currentSkill)
		{
			default:
				// The second Fixer check after MarckmarkingHandler repeats the first. Selecting
				// self never starts a follow.
				if(target.GetComponent<Fixer>() != null)//el target no debe se yo
					return;
				if(MarckmarkingHandler(target))
					return;

				if(target.GetComponent<Fixer>() != null)
					return;
					
				nave.stoppingDistance = range/2;	
				currentState = FixerState.AllyFollow;
				break;
			// Pending skills 2, 5 and 6 are cast on the touched ally through their MySkill methods
			// with isAlly true.
			case 2:
				MySkill2(target, true);
				break;
			case 5:
				MySkill5(target, true);
				break;
			case 6:
				MySkill6(target, true);
				break;
		}			
	}

	/// <summary>
	/// Disables the agent and leaves it off. The ST animation event turns it back on. lastState is
	/// set to Stun, so ST's restore falls through to ToNexState.
	/// </summary>
	public override void Stun(float du)
	{
		Debug.Log("stunn: " + Time.time);
		fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
		lastState = FixerState.Stun;
		currentState = FixerState.Stun;
		SendMove(0);
		fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);
		ArenaNetManager.Instance.SendAnimationState(26,0);
		fixerAnimControl.SetTrigger(HashIDs.Instance.stun);
		nave.enabled = false;
	}

	public override void KnockRecive()
	{
		// A repeat knock is ignored until the current one is restored. Stopping the coroutine by
		// name cancels a pending EndAlterateState that was started by name, before a fresh
		// 0.65-second one begins.
		if(knockRecive)
			return;
		lastState = currentState;
		StopCoroutine("EndAlterateState");
		SendMove(0);
		fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);

		currentState = FixerState.AlteredState;
		timeALState = Time.time;
		knockRecive = true;
		
		fixerAnimControl.SetTrigger(HashIDs.Instance. sKnockG);
		nave.enabled = false;
		transformSender.enabled = false;

		ArenaNetManager.Instance.SendAnimationState(9,0);
		StartCoroutine("EndAlterateState", .65f);
	}

	/// <summary>
	/// Same shape as KnockRecive, with a pull animation and state code 25, but without the repeat
	/// guard.
	/// </summary>
	public override void ComeHere()
	{
		Debug.Log("comeHere!!!!!!!!!!!!!!!!!!!!!!!!: " + Time.time);
		fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
		lastState = currentState;
		currentState = FixerState.AlteredState;
		timeALState = Time.time;
		ArenaNetManager.Instance.SendAnimationState(25,0);
		SendMove(0);
		fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);

		nave.enabled = false;
		transformSender.enabled = false;

		fixerAnimControl.SetTrigger(HashIDs.Instance.grappleR);
		StartCoroutine("EndAlterateState", .65f);
	}
	/// <summary>
	/// base.Dead runs first. StopAllCoroutines then cancels every pending restore, and DeadDelay is
	/// started after it so it survives. The GameObject is destroyed two seconds later.
	/// </summary>
	public override void Dead(int skill)
	{
		fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);
		deadAnim = true;
		base.Dead(skill);
		StopAllCoroutines();
		silence = false;
		if(targetAttack != null)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		fixerFX.DeathAvatar();
		// A death while isCloneOfDeath is set shows skill 10's stored cooldown on the UI.
		if(isCloneOfDeath)
		{
			UIManager.Instance.CoolDownShow(10, cloneOfDeathCD, false);
		}
		StartCoroutine(DeadDelay());
		currentState = FixerState.AlteredState;
		timeALState = Time.time;
		if(nave.enabled)
		{
			nave.SetDestination(transform.position);
			nave.enabled = false;
			transformSender.enabled = false;
		}
		Destroy(gameObject, 2);
	}

	/// <summary>
	/// Places the avatar at a server-given position. The agent is switched off before the transform
	/// is written, and EndAlterateState turns it back on after 0.25 seconds. An avatar already
	/// displaced or stunned is only moved.
	/// </summary>
	public override void SetNave(Vector3 posi)
	{
		Debug.Log("No Navegar");
		transformSender.enabled = false;
		if(nave.enabled)
		{
			nave.SetDestination(posi);
			nave.enabled = false;
		}
		transform.position = posi;

		if(currentState != FixerState.AlteredState)
		{
			if(currentState == FixerState.Stun)
				return;
			currentState = FixerState.AlteredState;
			Debug.Log("Start coroutine!!!!!!!!");
			StartCoroutine("EndAlterateState", .25f);
		}
	}
#endregion

#region Contollerskills
	bool ISonlyAllyAbility
	{
		get
		{
			// These are the ally-only skills that restrict touch input in FixedUpdate.
			return currentSkill == 2
			|| currentSkill == 5
			|| currentSkill == 9
			|| currentSkill == 10;
		}
	}

	/// <summary>
	/// Raised by MySkill4 when it cannot cast, and consumed by FixedUpdate on the next step to
	/// deselect the UI. The MySkill parameters named deselect shadow it, so MySkill4 writes it
	/// through this.
	/// </summary>
	bool deselect;
	/// <summary>
	/// Instant self skill: it leaves Mortero, ends any conquest and sends the vampiric packets.
	/// When blocked, it drops the selection without queueing.
	/// </summary>
	public override void MySkill1(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			if(nexState == FixerState.Skills)
				nexState = FixerState.Idle;
			currentSkill = 0;
			return;
		}
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			skills = false;
			morteroRange.SetActive(false);
		}

		if(cantSkills)
		{
			currentSkill = 0;
			return;
		}

		if(IsConquer)
		{
			isConquer = false;
			ArenaNetManager.Instance.SendAnimationState(4,1);
			currentState = FixerState.Idle;
			fixerFX.EndConquer();
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
		}
		currentSkill = 0;
		
		VampiricAttackSkill();
		UIManager.Instance.DeselectSkills(2);
	}

	/// <summary>
	/// Heal. A "Player"-tagged target, this avatar, is healed at once. Any other ally is selected
	/// and reached through the Skills state. An enemy touch only keeps skill 2 pending with no
	/// target. When blocked, the skill is parked with nexState Skills.
	/// </summary>
	public override void MySkill2(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			if(nexState == FixerState.Skills)
				nexState = FixerState.Idle;
			MouseMovement.Instance.saltarBusqueda = true;
			MouseMovement.Instance.serchAlly = false;
			currentSkill = 0;
			return;
		}
		// Leaving Mortero, or having no target, resets the selection and unlocks skills before the
		// heal is chosen again below.
		if(currentState == FixerState.Mortero || target == null)
		{
			currentSkill = 0;
			currentState = FixerState.Idle;
			MouseMovement.Instance.isOnliTouchField = false;
			skills = false;
			morteroRange.SetActive(false);
		}

		if(isTargetAtatck && !Isally)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}

		if(!isAlly && target != null)
		{
			currentSkill = 2;
			target = null;
		}

		if(cantSkills)
		{
			nexState = FixerState.Skills;
			currentSkill = 2;
			return;
		}

		Debug.Log("Cant skill");
		if(target != null)
		{
			if(target.tag.Equals("Player"))
			{
				if(IsConquer)
				{
					isConquer = false;
					ArenaNetManager.Instance.SendAnimationState(4,1);
					currentState = FixerState.Idle;
					fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
					if(isTargetAtatck)
					{
						targetAttack.SendMessage("Apagar");
						targetAttack = null;
					}
					fixerFX.EndConquer();
				}
				if(isTargetAtatck)
				{
					targetAttack.SendMessage("Apagar");
					targetAttack = null;
				}
				targetAttack = target;
				currentState = FixerState.Skills;
				currentSkill = 0;
				skills = true;
				HealSkill();
				UIManager.Instance.DeselectSkills(2);
				StartCoroutine(EndskillIE(skillCast, true));
				return;
			} else 
			{
				MarckmarkingHandler(target);
			}
		}
		if(IsConquer)
		{
			isConquer = false;
			ArenaNetManager.Instance.SendAnimationState(4,1);
			currentState = FixerState.Idle;
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			fixerFX.EndConquer();
		}
		Debug.Log("Heal!!!! to");
		currentSkill = 2;
		countTouch = 0;
		nave.stoppingDistance = 0.0f;
		nave.speed = speedRun;
		nave.acceleration = 25;
		currentRangeSkill = fixerRange;
		currentState = FixerState.Skills;
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Ground-placed skill. Pressing it again while placing, with deselect, cancels the placement.
	/// When blocked, it still shows the disc and parks Mortero, so placement resumes once the lock
	/// clears.
	/// </summary>
	public override void MySkill3(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(currentState == FixerState.Mortero )
		{
			currentState = FixerState.Idle;
			if(deselect)
			{
				SkillButtons.currentSkill = 1;
				skills = false;
				morteroRange.SetActive(false);
				MouseMovement.Instance.isOnliTouchField = false;
				MouseMovement.Instance.saltarBusqueda = false;
				currentSkill = 0;
				return;
			}	
		}

		if(cantSkills)
		{
			nexState = FixerState.Mortero;
			MouseMovement.Instance.saltarBusqueda = true;
			currentSkill = 3;
			morteroRange.SetActive(true);
			MouseMovement.Instance.isOnliTouchField = true;
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			return;
		}
		
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		MouseMovement.Instance.saltarBusqueda = true;
		MouseMovement.Instance.isOnliTouchField = true;
		currentSkill = 3;
		currentState = FixerState.Mortero;
		morteroRange.SetActive(true);
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Instant area skill. When blocked, it raises the deselect field instead of queueing.
	/// </summary>
	public override void MySkill4(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			return;
		}
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			skills = false;
			morteroRange.SetActive(false);
			MouseMovement.Instance.isOnliTouchField = false;
		}
		if(cantSkills)
		{
			Debug.Log("No puedo");
			this.deselect = true;
			return;
		}
		if(IsConquer)
		{
			isConquer = false;
			ArenaNetManager.Instance.SendAnimationState(4,1);
			currentState = FixerState.Idle;
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			fixerFX.EndConquer();
		}
		UIManager.Instance.DeselectSkills(4);
		currentSkill = 0;
		if(nave.enabled)
			nave.SetDestination(transform.position);
		GreatNovaSkill();
		SkillButtons.currentSkill = 1;
		StartCoroutine(EndskillIE(skillCast, false));

	}

	/// <summary>
	/// Same flow as MySkill2, using the regeneration skill, number 5.
	/// </summary>
	public override void MySkill5(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			if(nexState == FixerState.Skills)
				nexState = FixerState.Idle;
			MouseMovement.Instance.saltarBusqueda = true;
			MouseMovement.Instance.serchAlly = false;
			currentSkill = 0;
			return;
		}
		if(currentState == FixerState.Mortero || target == null)
		{
			currentSkill = 0;
			currentState = FixerState.Idle;
			skills = false;
			MouseMovement.Instance.isOnliTouchField = false;
			morteroRange.SetActive(false);
		}

		if(isTargetAtatck && !Isally)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}

		if(!isAlly && target != null)
		{
			currentSkill = 5;
			target = null;
		}

		if(cantSkills)
		{
			nexState = FixerState.Skills;
			currentSkill = 5;
			return;
		}
		if(target != null)
		{
			if(target.tag.Equals("Player"))
			{
				if(IsConquer)
				{
					isConquer = false;
					ArenaNetManager.Instance.SendAnimationState(4,1);
					currentState = FixerState.Idle;
					fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
					if(isTargetAtatck)
					{
						targetAttack.SendMessage("Apagar");
						targetAttack = null;
					}
					fixerFX.EndConquer();
				}
				if(isTargetAtatck)
				{
					targetAttack.SendMessage("Apagar");
					targetAttack = null;
				}
				targetAttack = target;
				currentState = FixerState.Skills;
				currentSkill = 0;
				skills = true;
				RegenerationSkill();
				UIManager.Instance.DeselectSkills(2);
				StartCoroutine(EndskillIE(skillCast, true));
				return;
			} else 
			{
				MarckmarkingHandler(target);
			}
		}
		
		
		if(IsConquer)
		{
			isConquer = false;
			ArenaNetManager.Instance.SendAnimationState(4,1);
			currentState = FixerState.Idle;
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			fixerFX.EndConquer();
		}
		currentSkill = 5;
		nave.stoppingDistance = 0.0f;
		nave.speed = speedRun;
		countTouch = 0;
		nave.acceleration = 25;
		currentRangeSkill = fixerRange;
		currentState = FixerState.Skills;
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Same flow as MySkill2 for skill 6, but with no queueing when blocked. It also switches touch
	/// search to allies in every path except deselect.
	/// </summary>
	public override void MySkill6(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			if(nexState == FixerState.Skills)
				nexState = FixerState.Idle;
			MouseMovement.Instance.saltarBusqueda = true;
			MouseMovement.Instance.serchAlly = false;
			currentSkill = 0;
			return;
		}
		if(currentState == FixerState.Mortero || target == null)
		{
			currentSkill = 0;
			currentState = FixerState.Idle;
			MouseMovement.Instance.isOnliTouchField = false;
			skills = false;
			morteroRange.SetActive(false);
		}
		MouseMovement.Instance.saltarBusqueda = false;
		MouseMovement.Instance.serchAlly = true;
		
		if(cantSkills)
		{
			currentSkill = 6;
			return;
		}
		if(target != null)
		{
			if(target.tag.Equals("Player"))
			{
				if(IsConquer)
				{
					isConquer = false;
					ArenaNetManager.Instance.SendAnimationState(4,1);
					currentState = FixerState.Idle;
					fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
					if(isTargetAtatck)
					{
						targetAttack.SendMessage("Apagar");
						targetAttack = null;
					}
					fixerFX.EndConquer();
				}
				if(isTargetAtatck)
				{
					targetAttack.SendMessage("Apagar");
					targetAttack = null;
				}
				targetAttack = target;
				currentState = FixerState.Skills;
				currentSkill = 0;
				skills = true;
				HasteSlowSkill();
				UIManager.Instance.DeselectSkills(2);
				StartCoroutine(EndskillIE(skillCast, true));
				return;
			} else 
			{
				MarckmarkingHandler(target);
			}
		}
		if(IsConquer)
		{
			isConquer = false;
			ArenaNetManager.Instance.SendAnimationState(4,1);
			currentState = FixerState.Idle;
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			fixerFX.EndConquer();
		}
		currentSkill = 6;
		nave.stoppingDistance = 0.0f;
		nave.speed = speedRun;
		nave.acceleration = 25;
		currentRangeSkill = fixerRange;
		currentState = FixerState.Skills;
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Teleport selection. Unlike the other ground skills, deselect always clears the touch filters
	/// and leaves Mortero when in it.
	/// </summary>
	public override void MySkill7(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			if(nexState == FixerState.Skills)
				nexState = FixerState.Idle;
			MouseMovement.Instance.isOnliTouchField = false;
			MouseMovement.Instance.saltarBusqueda = false;
			currentSkill = 0;
			if(currentState == FixerState.Mortero )
			{
				currentState = FixerState.Idle;
				SkillButtons.currentSkill = 1;
				skills = false;
				morteroRange.SetActive(false);
				MouseMovement.Instance.isOnliTouchField = false;
			}
			return;
		}

		if(cantSkills)
		{
			nexState = FixerState.Mortero;
			currentSkill = 7;
			morteroRange.SetActive(true);
			MouseMovement.Instance.isOnliTouchField = true;
			MouseMovement.Instance.saltarBusqueda = true;
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			return;
		}
		
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		MouseMovement.Instance.saltarBusqueda = true;
		currentSkill = 7;
		currentState = FixerState.Mortero;
		morteroRange.SetActive(true);
		MouseMovement.Instance.isOnliTouchField = true;
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Same flow as MySkill3 for skill 8.
	/// </summary>
	public override void MySkill8(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			if(deselect)
			{
				SkillButtons.currentSkill = 1;
				skills = false;
				morteroRange.SetActive(false);
				MouseMovement.Instance.saltarBusqueda = false;
                MouseMovement.Instance.isOnliTouchField = false;
				currentSkill = 0;
				return;
			}
		}

		if(cantSkills)
		{
			nexState = FixerState.Mortero;
			MouseMovement.Instance.saltarBusqueda = true;
			currentSkill = 8;
			morteroRange.SetActive(true);
            MouseMovement.Instance.isOnliTouchField = true;
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			return;
		}
		
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		MouseMovement.Instance.saltarBusqueda = true;
        MouseMovement.Instance.isOnliTouchField = true;
		currentSkill = 8;
		currentState = FixerState.Mortero;
		morteroRange.SetActive(true);
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// An enemy target turns into a plain attack. A target that already has the heal-plus effect is
	/// skipped. Otherwise the flow matches MySkill2, except that a null target needs an existing
	/// selection.
	/// </summary>
	public override void MySkill9(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			if(nexState == FixerState.Skills)
				nexState = FixerState.Idle;
			currentSkill = 0;
			return;
		}
		if(!isAlly && target != null)
		{
			AttackTarget(target, false);
			return;
		}
		if(target != null)
		{ 
			if(target.GetComponent<Fixer>() != null)
			{
				if(isMyHPLus)
					return;
			}else if(target.GetComponent<NetPlayers>() != null)
			{
				if(target.GetComponent<NetPlayers>().IsMyHealPlus)
					return;
			}
		} 
		
		
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			skills = false;
			morteroRange.SetActive(false);
			MouseMovement.Instance.isOnliTouchField = false;
		}
		if(!isAlly)
			return;
		if(cantSkills)
		{
			nexState = FixerState.Skills;
			currentSkill = 9;
			return;
		}
		if(target != null)
		{
			if(target.tag.Equals("Player"))
			{
				if(isTargetAtatck)
				{
					targetAttack.SendMessage("Apagar");
				}
				targetAttack = target;
				HealPlusSkill();
				UIManager.Instance.DeselectSkills(9);
				StartCoroutine(EndskillIE(skillCast, true));
				return;
			} else 
			{
				MarckmarkingHandler(target);
			}
		} else {
			if(!isTargetAtatck)
				return;
		}
		
		MouseMovement.Instance.saltarBusqueda = false;
		MouseMovement.Instance.serchAlly = true;
		UIManager.Instance.DeselectSkills(9);
	
		currentSkill = 9;
		nave.stoppingDistance = 0.0f;
		nave.speed = speedRun;
		nave.acceleration = 25;
		currentRangeSkill = fixerRange;
		currentState = FixerState.Skills;
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Same flow as MySkill9 for skill 10, without the existing-effect check.
	/// </summary>
	public override void MySkill10(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			if(nexState == FixerState.Skills)
				nexState = FixerState.Idle;
			currentSkill = 0;
			return;
		}
		if(!isAlly && target != null)
		{
			AttackTarget(target, false);
			return;
		}
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			skills = false;
			morteroRange.SetActive(false);
			MouseMovement.Instance.isOnliTouchField = false;
		}
		if(!isAlly)
			return;
		if(cantSkills)
		{
			nexState = FixerState.Skills;
			currentSkill = 10;
			return;
		}
		if(target != null)
		{
			if(target.tag.Equals("Player"))
			{
				if(isTargetAtatck)
				{
					targetAttack.SendMessage("Apagar");
				}
				targetAttack = target;
				CloneOnDeathSkill();
				UIManager.Instance.DeselectSkills(10);
				StartCoroutine(EndskillIE(skillCast, true));
				return;
			} else 
			{
				MarckmarkingHandler(target);
			}
		} else {
			if(!isTargetAtatck)
				return;
		}
		
		MouseMovement.Instance.saltarBusqueda = true;
		UIManager.Instance.DeselectSkills(10);
		currentSkill = 10;
		nave.stoppingDistance = 0.0f;
		nave.speed = speedRun;
		nave.acceleration = 25;
		currentRangeSkill = fixerRange;
		currentState = FixerState.Skills;
		SkillButtons.currentSkill = 1;
	}
	/// <summary>
	/// Same as MySkill3, except that when blocked it also enters Mortero immediately rather than
	/// waiting for the restore.
	/// </summary>
	public override void MySkill11(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			skills = false;
			if(deselect)
			{
				SkillButtons.currentSkill = 1;
				skills = false;
				morteroRange.SetActive(false);
				MouseMovement.Instance.isOnliTouchField = false;
				currentSkill = 0;
				return;
			}
		}

		if(cantSkills)
		{
			nexState = FixerState.Mortero;
			MouseMovement.Instance.saltarBusqueda = true;
			currentSkill = 11;
			currentState = FixerState.Mortero;
			morteroRange.SetActive(true);
			MouseMovement.Instance.isOnliTouchField = true;
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			return;
		}
		
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		MouseMovement.Instance.saltarBusqueda = true;
		UIManager.Instance.DeselectSkills(11);
		currentSkill = 11;
		currentState = FixerState.Mortero;
		morteroRange.SetActive(true);
		MouseMovement.Instance.isOnliTouchField = true;
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Same flow as MySkill8 for skill 12.
	/// </summary>
	public override void MySkill12(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			if(deselect)
			{
				SkillButtons.currentSkill = 1;
				skills = false;
				morteroRange.SetActive(false);
				MouseMovement.Instance.saltarBusqueda = false;
                MouseMovement.Instance.isOnliTouchField = false;
				currentSkill = 0;
				return;
			}
		}

		if(cantSkills)
		{
			nexState = FixerState.Mortero;
			MouseMovement.Instance.saltarBusqueda = true;
			currentSkill = 12;
			morteroRange.SetActive(true);
            MouseMovement.Instance.isOnliTouchField = true;
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			return;
		}
		
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		MouseMovement.Instance.saltarBusqueda = true;
        MouseMovement.Instance.isOnliTouchField = true;
		currentSkill = 12;
		currentState = FixerState.Mortero;
		morteroRange.SetActive(true);
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Deselecting leaves currentSkill at 1, which ToNexState handles like no skill.
	/// </summary>
	public override void MySkill13(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			if(deselect)
			{
				SkillButtons.currentSkill = 1;
				skills = false;
				morteroRange.SetActive(false);
				MouseMovement.Instance.isOnliTouchField = false;
				currentSkill = 1;
				return;
			}
		}

		if(cantSkills)
		{
			nexState = FixerState.Mortero;
			MouseMovement.Instance.saltarBusqueda = true;
			currentSkill = 13;
			currentState = FixerState.Mortero;
			morteroRange.SetActive(true);
			MouseMovement.Instance.isOnliTouchField = true;
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			return;
		}
		
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		UIManager.Instance.DeselectSkills(11);
		currentSkill = 13;
		currentState = FixerState.Mortero;
		morteroRange.SetActive(true);
		MouseMovement.Instance.isOnliTouchField = true;
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Like MySkill13. A deselect that arrives outside Mortero is ignored.
	/// </summary>
	public override void MySkill14(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			if(deselect)
			{
				SkillButtons.currentSkill = 1;
				skills = false;
				morteroRange.SetActive(false);
				MouseMovement.Instance.isOnliTouchField = false;
				currentSkill = 1;
				return;
			}
		}
		if(deselect)
			return;
		if(cantSkills)
		{
			nexState = FixerState.Mortero;
			MouseMovement.Instance.saltarBusqueda = true;
			currentSkill = 14;
			currentState = FixerState.Mortero;
			morteroRange.SetActive(true);
			MouseMovement.Instance.isOnliTouchField = true;
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			return;
		}
		
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		MouseMovement.Instance.saltarBusqueda = true;
		UIManager.Instance.DeselectSkills(11);
		currentSkill = 14;
		currentState = FixerState.Mortero;
		MouseMovement.Instance.isOnliTouchField = true;
		morteroRange.SetActive(true);
		SkillButtons.currentSkill = 1;

	}

	/// <summary>
	/// Life link. When blocked it only keeps skill 15 selected. A selected checkpoint is dropped,
	/// because the skill cannot target one.
	/// </summary>
	public override void MySkill15(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			return;
		}
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			skills = false;
			morteroRange.SetActive(false);
			MouseMovement.Instance.isOnliTouchField = false;
		}

		if(cantSkills)
		{
			currentSkill = 15;
			return;
		}
		if(target != null)
		{
			MarckmarkingHandler(target);
		}
		if(IsConquer)
		{
			isConquer = false;
			ArenaNetManager.Instance.SendAnimationState(4,1);
			currentState = FixerState.Idle;
			fixerFX.EndConquer();
			fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
		}
		if(isTargetAtatck && TargetAttackTipe.Equals("cp"))
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
			return;
		}

		currentSkill = 15;
		nave.stoppingDistance = 0.0f;
		nave.speed = speedRun;
		nave.acceleration = 25;
		currentRangeSkill = fixerRange;
		currentState = FixerState.Skills;
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Instant skill. When blocked it does nothing. SkillButtons.currentSkill is set to 16 and then
	/// straight back to 1.
	/// </summary>
	public override void MySkill16(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			return;
		}
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			skills = false;
			morteroRange.SetActive(false);
			MouseMovement.Instance.isOnliTouchField = false;
		}
		if(cantSkills)
			return;
		UIManager.Instance.DeselectSkills(16);
		currentSkill = 0;

		SacredExtasisSkill();
		SkillButtons.currentSkill = 16;
		StartCoroutine(EndskillIE(skillCast, false));
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Same flow as MySkill13 for skill 17.
	/// </summary>
	public override void MySkill17(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(currentState == FixerState.Mortero )
		{
			currentState = FixerState.Idle;
			if(deselect)
			{
				SkillButtons.currentSkill = 1;
				skills = false;
				morteroRange.SetActive(false);
				MouseMovement.Instance.isOnliTouchField = false;
				currentSkill = 1;
				return;
			}
		}

		if(cantSkills)
		{
			nexState = FixerState.Mortero;
			MouseMovement.Instance.saltarBusqueda = true;
			currentSkill = 17;
			currentState = FixerState.Mortero;
			morteroRange.SetActive(true);
			MouseMovement.Instance.isOnliTouchField = true;
			if(isTargetAtatck)
			{
				targetAttack.SendMessage("Apagar");
				targetAttack = null;
			}
			return;
		}
		
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		UIManager.Instance.DeselectSkills(17);
		currentSkill = 17;
		currentState = FixerState.Mortero;
		morteroRange.SetActive(true);
		MouseMovement.Instance.isOnliTouchField = true;
		SkillButtons.currentSkill = 1;
	}

	/// <summary>
	/// Instant skill with no queueing. It sends the rebound packets right away.
	/// </summary>
	public override void MySkill18(Transform target, bool isAlly = false, bool deselect = false)
	{
		if(deselect)
		{
			return;
		}
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			skills = false;
			morteroRange.SetActive(false);
			MouseMovement.Instance.isOnliTouchField = false;
		}

		if(cantSkills)
		{
			return;
		}
		UIManager.Instance.DeselectSkills(4);
		currentSkill = 0;
		ReboundSkill();
		SkillButtons.currentSkill = 1;
		StartCoroutine(EndskillIE(skillCast, false));
	}

	/// <summary>
	/// While placing a ground skill, a tapped checkpoint serves as the point if it is within range,
	/// measured against its position projected to y = 0. Otherwise a checkpoint that is not full
	/// starts a conquest, unless the avatar is busy or already conquering.
	/// </summary>
	public override void Conquer (Transform checkpoint)
	{
		if(currentState == FixerState.Mortero && !skills)
		{
			if(Vector3.Distance(transform.position, new Vector3(checkpoint.position.x, 0, checkpoint.position.z)) > range)
			{
				return;
			} 

			currentState = FixerState.Idle;
			MouseMovement.Instance.isOnliTouchField = false;
			PositionSkills(checkpoint.position);
			return;
		}

		if(checkpoint.GetComponent<CheckpointTurret>().IsFull)
		{
			return ;
		}

		bool isAtated = currentState == FixerState.AlteredState;
		bool isStun = currentState == FixerState.Stun;
		if(isAtated || skills || isStun || isConquer)
		{
			return;
		}
		if(isTargetAtatck)
		{
			targetAttack.SendMessage("Apagar");
			targetAttack = null;
		}
		currentState = FixerState.Conquer;
		targetAttack = checkpoint;
		nave.speed = speedRun;
		nave.acceleration = 25;
		nave.stoppingDistance = 0.0f;
		targetAttack.SendMessage("TheChose");

	}

	#endregion

	public override void CoolDown(float cooldown, int skill)
	{}
	public override void SetCoolDown(int skill, float cooldown)
	{}

	/// <summary>
	/// Only the "CD" key is handled: its end time goes into slot 9, which is skill 10, and the UI
	/// shows the cooldown.
	/// </summary>
	public override void SkillsPerpetuationInTime(string skill, float cd)
	{
		if(skill.Equals("CD"))
		{
			Debug.Log("CoolDown CD");
			coolDowns[9] = Time.time + cd;
			UIManager.Instance.CoolDownShow(10, cd, false);
		}
	}
#endregion

#region Coroutines

	/// <summary>
	/// Clears isAttack after the delay, 0.85 seconds by default. A move parked by MoveTo is applied
	/// only if no skill is casting by then.
	/// </summary>
	IEnumerator EndAttack(float du = .85f)
	{
		yield return new WaitForSeconds(du);
		isAttack = false;
		if(nexState == FixerState.Move && !skills)
		{
			targetAttack = null;
			nexState = FixerState.Idle;
			currentState = FixerState.Move;
			nave.speed = speedRun;
			nave.acceleration = 25;
			nave.stoppingDistance = 0.0f;
			nave.destination = nexTouch;
            targetPosition = nexTouch;
		}
	}

	/// <summary>
	/// Vibrates about every 0.1 seconds for the given duration.
	/// </summary>
	IEnumerator Shake(float duration)
    {
        for (float i = 0; i < duration; i+=.1f)
        {
            Handheld.Vibrate();
            yield return new WaitForSeconds(.1f);
        }
    }

	/// <summary>
	/// Waits du twice, so skillCast gives about 0.7 seconds. Death, Stun or AlteredState leave
	/// control to their own restore paths. Otherwise it unlocks skills and returns to whatever
	/// ToNexState picks.
	/// </summary>
	IEnumerator EndskillIE(float du = .5f , bool isally = false)
	{
		yield return new WaitForSeconds(du);

			yield return new WaitForSeconds(du);
		if(deadAnim || 	currentState == FixerState.Stun || currentState == FixerState.AlteredState)
			yield break;

		
		skills = false;
		
		// With AttackTime at 5, the next attack can fire once Time.time passes 5.65.
		AttackTime = 5;
		nave.speed = speedRun;
		nave.acceleration = 25;
		nave.stoppingDistance = 0.0f;
		
		currentState = FixerState.Idle;
		currentState = ToNexState;
	}

	/// <summary>
	/// A pending boost cooldown is handed off before the wait. After the wait, unless stunned or
	/// dead, the agent and the sender are restored and the avatar is parked where it stands.
	/// </summary>
	IEnumerator EndAlterateState(float du)
	{
		if(isBoost)
		{
			isBoost = false;
			SetCoolDown(16, boostCoolDown);
		}
		timeALState = Time.time;
		yield return new WaitForSeconds(du);

		if(currentState == FixerState.Stun || deadAnim)
			yield break;

		skills = false;
		knockRecive = false;
		nave.enabled = true;
		transformSender.enabled = true;
		ArenaNetManager.Instance.SendAnimationState(4,1);
		fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
		AttackTime = 0;
		currentRangeSkill = fixerRange;
		nave.stoppingDistance = 0.0f;
		nave.speed = speedRun;
		nave.acceleration = 25;
		nave.SetDestination (transform.position);

		// Restores lastState, then lets ToNexState decide. A parked order wins over both, and
		// brings back its target or point.
		if(currentState != FixerState.Stun && currentState != FixerState.Stun)
		{
			currentState = lastState;
			lastState = FixerState.Idle;
			currentState = ToNexState;

			if(nexState != FixerState.Idle)
			{
				currentState = nexState;
				nexState = FixerState.Idle;
				switch (currentState)
				{
					case FixerState.Attack:
						targetAttack = nexTarget;
						break;
					case FixerState.Move:
						targetPosition = nexTouch;
						break;
					default:
						break;
				}
				yield break;
			}
		}
		currentState = FixerState.Idle;
	}

	/// <summary>
	/// The id is read after the wait, so it refers to whatever is selected then.
	/// </summary>
	IEnumerator DelayToConquer()
	{
		yield return new WaitForSeconds(.15f);
		if(isTargetAtatck)
		{
			ISFSObject data = new SFSObject();
			data.PutInt("id", targetID);
			ArenaNetManager.Instance.ConquerCheckpoint(data);
		}
		
	}

	/// <summary>
	/// Started after StopAllCoroutines in Dead, so it is the only coroutine left to trigger the
	/// death animation.
	/// </summary>
	IEnumerator DeadDelay()
	{
		yield return new WaitForSeconds(.25f);
		fixerAnimControl.SetTrigger(HashIDs.Instance._dead);
	}
#endregion


#region Animation events
	/// <summary>
	/// Handlers for animation events, each reached by method name. TheChose and Apagar are empty
	/// here, so when this avatar is its own target, the SendMessage calls above do nothing to it.
	/// </summary>
	void StartHPlusM()
	{isMyHPLus = true;}
	void HPlus()
	{isMyHPLus = false;}
	void TheChose(){}
	void Apagar(){}
	/// <summary>
	/// Start of a stun effect: movement stops and the agent is switched off. ST ends it.
	/// </summary>
	void StartST()
	{
		SendMove(0);
		fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);
		currentState = FixerState.Stun;
		fixerAnimControl.SetTrigger(HashIDs.Instance.stun);
		if(nave.enabled)
		{
			nave.SetDestination(transform.position);
			nave.enabled = false;
		}
	}
	/// <summary>
	/// Ends the stun: the agent is restored and the avatar returns to lastState, then to
	/// ToNexState. A parked order is applied only when that result is Idle.
	/// </summary>
	void ST()
	{
		if(deadAnim)
			return;
		nave.enabled = true;
		transformSender.enabled = true;
		AttackTime = 0;
		nave.speed = speedRun;
		nave.acceleration = 25;
		nave.SetDestination (transform.position);
		fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
		skills = false;
		knockRecive = false;
		currentRangeSkill = fixerRange;
		currentState = lastState;
		lastState = FixerState.Idle;
		currentState = ToNexState;

		if(nexState != FixerState.Idle && currentState == FixerState.Idle)
		{
			currentState = nexState;
			nexState = FixerState.Idle;
			switch (currentState)
			{
				case FixerState.Attack:
					targetAttack = nexTarget;
					break;
				case FixerState.Move:
					targetPosition = nexTouch;
					break;
				default:
					break;
			}
		}
	}
	void StartHS()
	{}
	void HS()
	{}
	/// <summary>
	/// Start of silence: it blocks skills and cancels any placement in progress. SI lifts it and
	/// unblocks the skill buttons.
	/// </summary>
	void StartSI()
	{
		silence = true;
		if(currentState == FixerState.Mortero)
		{
			currentState = FixerState.Idle;
			skills = false;
			morteroRange.SetActive(false);
            MouseMovement.Instance.isOnliTouchField = false;
		}
		currentSkill = 0;

	}
	void SI()
	{
		UIManager.Instance.DesBlockSkillsButton(true);
		silence = false;
	}
	/// <summary>
	/// A stopping distance of 100 keeps the agent from moving until some later order resets it.
	/// </summary>
	void StartIN()
	{
		nave.stoppingDistance = 100;
	}
	void IN()
	{}
	/// <summary>
	/// Brackets the window in which Dead shows the skill 10 cooldown.
	/// </summary>
	void StartCD()
	{
		isCloneOfDeath = true;
	}
	void CD()
	{
		isCloneOfDeath = false;
	}
	/// <summary>
	/// Start of a disconnect effect: the state is saved to lastState, Stun is entered and the agent
	/// is switched off.
	/// </summary>
	void StartDC()
	{
		if(isBoost)
		{
			isBoost = false;
			SetCoolDown(16, boostCoolDown);
		}
		AudioMixerManager.Instance.SnapshotToCriticalHeal(skillCast);
		fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
		SendMove(0);
		fixerAnimControl.SetFloat( HashIDs.Instance._speed, 0);
		lastState = currentState;
		currentState = FixerState.Stun;
		fixerAnimControl.SetTrigger(HashIDs.Instance.disconnect);
		nave.enabled = false;
	}
	/// <summary>
	/// Ends the disconnect like ST does, but applies a parked order whatever ToNexState returned.
	/// </summary>
	void DC()
	{
		nave.enabled = true;
		transformSender.enabled = true;
		skills = false;
		AttackTime = 0;
		nave.speed = speedRun;
		nave.acceleration = 25;
		nave.SetDestination (transform.position);
		AudioMixerManager.Instance.SnapshotToSnapshot(0.75f);
		currentRangeSkill = fixerRange;
		fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
		currentState = lastState;
		lastState = FixerState.Idle;
		currentState = ToNexState;

		if(nexState != FixerState.Idle)
		{
			currentState = nexState;
			nexState = FixerState.Idle;
			switch (currentState)
			{
				case FixerState.Attack:
					targetAttack = nexTarget;
					break;
				case FixerState.Move:
					targetPosition = nexTouch;
					break;
				default:
					break;
			}
		}
	}

	void StartBA()
	{
	}
	void BA()
	{
	}
	void StartLL()
	{
	}
	void LL()
	{
	}
	#endregion

	/// <summary>
	/// Explicit values. FixedUpdate returns early on Stun, so its switch has no Stun case.
	/// </summary>
	public enum FixerState
	{
		Move = 0,
		Attack = 1,
		Idle = 2,
		Skills = 3,
		Stun = 4,
		AlteredState = 5,
		Mortero = 6,
		Conquer = 7,
		AllyFollow = 8,
	}
}
}
