/*
 * Runs one player avatar as a state machine over GunnerState. Input overrides (MoveTo,
 * AttackTarget, Conquer, MySkill1–MySkill16) set currentState, currentSkill, targetAttack and a
 * set of busy flags, and FixedUpdate acts on them each physics step: it steers the NavMeshAgent,
 * turns toward a target or ground point, fires attacks and reports animation states and skill
 * payloads through ArenaNetManager. Busy periods are marked by skills, isAttack, isFlameTower,
 * isConquer and similar flags. Delayed coroutines (EndskillIE, EndAttack, EndAlterateState) clear
 * those flags and route through ToNexState, so queued skills or moves resume. Paired parameterless
 * methods such as StartFT/FT, StartST/ST and StartAS/AS switch these modes on and off when
 * invoked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace Bravavia.Arena
{
    public class Gunner : AvatarArena
    {
        #region Attribute
        /// <summary>
        /// The numeric value of a member is sent over the network, as in SendAnimationState(0,
        /// (int)GunnerState.Attack). Attack is 1 and Idle is 2, so reordering or inserting members
        /// changes what other clients receive.
        /// </summary>
        public enum GunnerState
        {
            Move,
            Attack,
            Idle,
            Skills,
            Stun,
            AlteredState,
            /// <summary>
            /// Mortero is the aiming phase for skills 5 and 6, where the range ring is shown and
            /// the next ground tap picks a point. Bazooka and Mortar are the later phases that turn
            /// toward that point and then fire.
            /// </summary>
            Mortero,
            Conquer,
            Bazooka,
            Mortar,
            Sniper,
            AerialShot,
            ChargeBolt,
            FlameTower
        }

        /// <summary>
        /// Both turn speeds are 1080, so the Lerp in Rotate always yields 1080 whatever the forward
        /// component is.
        /// </summary>
        private const float m_StationaryTurnSpeed = 1080f;
        private const float m_MovingTurnSpeed = 1080f;
        /// <summary>
        /// Pending skill number waiting for a target, a point or a free moment; 0 means none.
        /// ToNexState and the Skills and Mortero cases of FixedUpdate read it, so clearing it
        /// cancels the pending skill.
        /// </summary>
        private int currentSkill;
        /// <summary>
        /// Animator trigger hash, built in Start from "ChargedBol" and fired by ChargedBoltSkill.
        /// </summary>
        private int chargebolt;
        /// <summary>
        /// The range setter writes rangeNormaAttack and gunnerRange together, so they hold the same
        /// value. lastSpeed is the animator speed last reported to the network by FixedUpdate.
        /// </summary>
        private float rangeNormaAttack, timeRateAttack, speedRun, lastSpeed, gunnerRange, skillRange;
        /// <summary>
        /// AttackTime holds the Time.time of the last basic shot; ActionAttack fires again once
        /// more than 0.58 s have passed. Setting it to 0 lets the next shot go out at once, as soon
        /// as Time.time is above 0.58.
        /// </summary>
        private float velocityAnim, AttackTime;
        /// <summary>
        /// Lerp factor per second used by TouchPosition to drag the sniper crosshair toward the
        /// touched point.
        /// </summary>
        private const float SNIPERSPEED = 5.0f;
        private float iniTimeChargeBolt;
        /// <summary>
        /// Fifty ascending times in seconds, indexed by the inherited level. The ChargeBolt state
        /// releases the bolt once the time since iniTimeChargeBolt exceeds the entry: level 0 waits
        /// 2.0333 s and level 29 waits 3 s. level must stay within 0–49.
        /// </summary>
        private float[] chargeBoltLimitTime = {
                2.0333333f,2.0666666f,2.1f,2.1333334f,2.1666667f,2.2f,2.2333333f,2.2666667f,2.3f,2.3333333f,
                2.3666666f,2.4f,2.4333334f,2.4666667f,2.5f,2.5333333f,2.5666666f,2.6f,2.6333334f,2.6666667f,
                2.7f,2.7333333f,2.7666667f,2.8f,2.8333333f,2.8666666f,2.9f,2.9333334f,2.9666667f,3f,
                3.0333333f,3.0666666f,3.1f,3.1333334f,3.16666676f,3.2f,3.2333333f,3.2666667f,3.3f,3.3333333f,
                3.3666666f,3.4f,3.4333334f,3.4666667f,3.5f,3.5333333f,3.5666666f,3.6f,3.6333334f,3.6666667f
                };
        /// <summary>
        /// Written only by Dead.
        /// </summary>
        private float timeALState;
        /// <summary>
        /// Rate for the camera zoom Lerp in FixedUpdate. With 10 and a 0.02 s step, each step
        /// closes 20% of the gap to the wanted orthographic size.
        /// </summary>
        [SerializeField] private float speedZoom = 10;
        /// <summary>
        /// Time.time at which each skill slot is usable again, 16 slots allocated in Start.
        /// CoolDown writes slot skill-1; SetCoolDown and SetCoolDowwnP write slot skill.
        /// </summary>
        private float[] coolDowns;
        /// <summary>
        /// Cooldown durations kept until an end callback (TH, AS, StickyBombCD) turns them into an
        /// end time in coolDowns and clears the slot.
        /// </summary>
        private float[] coolDownscache;


        /// <summary>
        /// envio records whether the attack pose was already announced, so it is sent once per gain
        /// or loss of a target. attacklLVl alternates the two basic-attack messages in SendAttack.
        /// deselect is a deferred request that FixedUpdate turns into DeselectSkills(2) on its next
        /// step.
        /// </summary>
        private bool isAerealShots, silence, isAttack, skills, isConquer, isFlameTower, knockRecive,
            noShotsAllowed, envio, attacklLVl, deselect, isChargeBolt, isSniperActie, deadAnim;
        public GunnerState currentState = GunnerState.Idle;
        /// <summary>
        /// nexState is a move or attack queued while busy and replayed by EndAttack. lastState is
        /// saved by StartST and StartDC and restored by DC.
        /// </summary>
        private GunnerState nexState = GunnerState.Idle, lastState = GunnerState.Idle;
        /// <summary>
        /// nexTarget is the target queued by AttackTarget while busy; EndAttack moves it into
        /// targetAttack. lastTarget is the target of the last basic shot, read by Attack.
        /// </summary>
        private Transform targetAttack, lastTarget, nexTarget;
        private UnityEngine.AI.NavMeshAgent nave;
        private Animator gunnerAnimControl;
        private NetworkTransformSender transformSender;                                    // Reference to the NetworkTransformSender attached to this object.
        [SerializeField] GameObject touchPoint;
        [SerializeField] GameObject morteroRange;
        /// <summary>
        /// targetPosition is the current Move destination, checked for arrival. nexTouch is a tap
        /// queued while busy. morteroTarget is the ground point used by Bazooka, Mortar and
        /// Rotate(false).
        /// </summary>
        private Vector3 targetPosition, nexTouch, morteroTarget, bazookaTarget;
        private GunnerParticlesFX gunnerFX;
        /// <summary>
        /// Crosshair transform for sniper mode. It is unparented and followed by the camera in
        /// StartSP, and re-parented to this object when sniper mode ends.
        /// </summary>
        [SerializeField] Transform sniperTarget;
        private UnityStandardAssets.Cameras.FreeLookCam myCam;

        /// <summary>
        /// Writes are ignored; rangeNormaAttack changes only through the range setter.
        /// </summary>
        public override float maximumRangeNormalAttack
        {
            get => rangeNormaAttack;
            set
            {
            }
        }

        public override float attackRate
        {
            get => timeRateAttack;
            set => timeRateAttack = value;
        }

        /// <summary>
        /// Values outside 3–10 fall back to 3 rather than to the nearest bound. For example, 12
        /// becomes 3 and 7.5 stays 7.5. The NavMeshAgent speed is kept equal to speedRun, and the
        /// agent is fetched in Awake so it exists for this setter.
        /// </summary>
        public override float speed
        {
            get => speedRun;
            set
            {
                if (value > 10.0 || value < 3.0)
                {
                    speedRun = 3f;
                    nave.speed = 3f;
                }
                else
                {
                    speedRun = value;
                    nave.speed = value;
                }
            }
        }

        /// <summary>
        /// True whenever targetAttack is set, whatever its kind. Most other target properties
        /// depend on this check before they read components.
        /// </summary>
        public override bool isTargetAtatck
        {
            get
            {
                if (targetAttack != null)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Scales the flat range ring to a diameter of twice the range, so a range of 4 gives an 8
        /// by 8 ring. The ring is switched on for the resize and off again. The same value becomes
        /// the basic attack reach, the skill reach and GunnerParticlesFX.MyRange.
        /// </summary>
        public override float range
        {
            get => gunnerRange;
            set
            {
                morteroRange.SetActive(true);
                morteroRange.transform.localScale = new Vector3(value * 2f, value * 2f, 1f);
                morteroRange.SetActive(false);
                rangeNormaAttack = value;
                gunnerRange = value;
                this.GetComponent<GunnerParticlesFX>().MyRange = value;
            }
        }
        /// <summary>
        /// Fixed type number 3 for this avatar kind.
        /// </summary>
        public override int AvatarTipe => 3;
        public override Transform TargetAttack => targetAttack;

        /// <summary>
        /// Network id of the current target. Components are checked in order NetPlayers,
        /// CheckpointTurret, then TurretsControl. With no target or an unrecognised one it falls
        /// back to this client's own myID, which the self-targeted skills also send.
        /// </summary>
        private int targetID
        {
            get
            {
                if (targetAttack == null)
                    return ArenaNetManager.Instance.myID;
                if (targetAttack.GetComponent<NetPlayers>() != null)
                    return targetAttack.GetComponent<NetPlayers>().iD;
                if (targetAttack.GetComponent<CheckpointTurret>() != null)
                    return targetAttack.GetComponent<CheckpointTurret>().ID;
                if (targetAttack.GetComponent<TurretsControl>() != null)
                    return targetAttack.GetComponent<TurretsControl>().iDT;
                return ArenaNetManager.Instance.myID;
            }
        }

        /// <summary>
        /// Reads lastTarget without a null check, so callers must test lastTarget first, as Attack
        /// does. An unrecognised object gives -1.
        /// </summary>
        private int LastTargetID
        {
            get
            {
                if (lastTarget.GetComponent<NetPlayers>() != null)
                    return lastTarget.GetComponent<NetPlayers>().iD;
                if (lastTarget.GetComponent<CheckpointTurret>() != null)
                    return lastTarget.GetComponent<CheckpointTurret>().ID;
                if (lastTarget.GetComponent<TurretsControl>() != null)
                    return lastTarget.GetComponent<TurretsControl>().iDT;
                return -1;
            }
        }
        /// <summary>
        /// Kind code sent as "tp" and used to pick message numbers: "av" for players, "cp" for
        /// checkpoints, "tu" for turrets, "nop" for none. A target with only AvatarArena also
        /// counts as "av", which LastTargetAttackTipe does not do.
        /// </summary>
        private string TargetAttackTipe
        {
            get
            {
                if (targetAttack == null)
                    return "nop";
                if (targetAttack.GetComponent<NetPlayers>() != null)
                    return "av";
                if (targetAttack.GetComponent<CheckpointTurret>() != null)
                    return "cp";
                if (targetAttack.GetComponent<TurretsControl>() != null)
                    return "tu";
                if (targetAttack.GetComponent<AvatarArena>() != null)
                    return "av";
                return "nop";
            }
        }
        private string LastTargetAttackTipe
        {
            get
            {
                if (lastTarget == null)
                    return "nop";
                if (lastTarget.GetComponent<NetPlayers>() != null)
                    return "av";
                if (lastTarget.GetComponent<CheckpointTurret>() != null)
                    return "cp";
                if (lastTarget.GetComponent<TurretsControl>() != null)
                    return "tu";
                return "nop";
            }
        }

        /// <summary>
        /// Needs a non-null targetAttack.
        /// </summary>
        bool isAttackToNetPlayer
        {
            get
            {
                if (targetAttack.GetComponent<NetPlayers>() != null)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// For any target without NetPlayers this reads CheckpointTurret, so it expects that
        /// component to be present.
        /// </summary>
        bool isAlly
        {
            get
            {
                return isAttackToNetPlayer ?
                targetAttack.GetComponent<NetPlayers>().isAlied :
                targetAttack.GetComponent<CheckpointTurret>().IsAlly;
            }
        }

        /// <summary>
        /// Safer form of the ally test: checks checkpoint, player, then turret, and returns false
        /// for anything else. It still needs a non-null targetAttack.
        /// </summary>
        bool Isally
        {
            get
            {
                if (targetAttack.GetComponent<CheckpointTurret>() != null)
                    return targetAttack.GetComponent<CheckpointTurret>().IsAlly;

                if (targetAttack.GetComponent<NetPlayers>() != null)
                    return targetAttack.GetComponent<NetPlayers>().isAlied;

                if (targetAttack.GetComponent<TurretsControl>() != null)
                    return targetAttack.GetComponent<TurretsControl>().isAlied;

                return false;
            }
        }

        /// <summary>
        /// True only when there is a target and it carries CheckpointTurret.
        /// </summary>
        bool isConquerCheckpoint
        {
            get
            {
                if (isTargetAtatck && targetAttack.GetComponent<CheckpointTurret>() != null)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Covers both the conquer flag set by ConquerActions and the Conquer state, which is
        /// entered before the flag is set.
        /// </summary>
        bool IsConquer
        {
            get
            {
                return (isConquer || currentState == GunnerState.Conquer) ? true : false;
            }
        }

        /// <summary>
        /// True when stunned, altered, busy with a skill, silenced or in flame tower mode. The
        /// MySkill handlers either refuse or queue the skill when this holds.
        /// </summary>
        bool cantSkills
        {
            get
            {
                bool noNormalState = currentState == GunnerState.AlteredState;
                bool noStunnState = currentState == GunnerState.Stun;
                return (noStunnState || skills || noNormalState || silence || isFlameTower) ? true : false;
            }
        }

        public Vector3 BazookaTarget
        {
            get
            {
                return bazookaTarget;
            }
        }

        public Vector3 MorteroTarget
        {
            get
            {
                return morteroTarget;
            }
        }

        /// <summary>
        /// Maps the pending skill to the state that should follow. Skills 5 and 6 go to area
        /// aiming, and 7, 8, 11 and 12 go to targeted casting. Every other value, including 10,
        /// falls back to Attack or Idle. Reading this in the fallback case also clears the skill
        /// buttons.
        /// </summary>
        private GunnerState ToNexState
        {
            get
            {
                switch (currentSkill)
                {
                    case 5:
                    case 6:
                        return GunnerState.Mortero;
                    case 7:
                    case 8:
                    case 11:
                    case 12:
                        return GunnerState.Skills;
                    case 0:
                    default:
                        UIManager.Instance.DeselectSkills(2);
                        return isTargetAtatck ? GunnerState.Attack : GunnerState.Idle;




                }
            }
        }
        #endregion

        #region Unity_Methods
        /// <summary>
        /// Awake runs before this object's Start, so nave is ready for the speed setter even if it
        /// is called before Start.
        /// </summary>
        private void Awake()
        {
            nave = GetComponent<UnityEngine.AI.NavMeshAgent>();
        }
        /// <summary>
        /// Both cooldown arrays get 16 slots, so slot indexes must stay within 0–15. The camera
        /// controller is found on a parent of Camera.main, which must therefore exist.
        /// </summary>
        void Start()
        {
            gunnerAnimControl = GetComponent<Animator>();
            transformSender = GetComponent<NetworkTransformSender>();
            gunnerFX = GetComponent<GunnerParticlesFX>();
            MouseMovement.Instance.isOnliTouchField = false;
            coolDowns = new float[16];
            coolDownscache = new float[16];
            isAttack = false;
            skills = false;
            myCam = Camera.main.GetComponentInParent<UnityStandardAssets.Cameras.FreeLookCam>();
            chargebolt = Animator.StringToHash("ChargedBol");
        }

        /// <summary>
        /// Skips all work while dying or stunned. Stun recovery comes from ST, and death never
        /// ends.
        /// </summary>
        void FixedUpdate()
        {
            if (deadAnim || currentState == GunnerState.Stun)
                return;
            // Deferred deselect set by the MySkill handlers when a skill is refused.
            if (deselect)
            {
                UIManager.Instance.DeselectSkills(2);
                deselect = false;
            }

            // Sends the animator speed only when it moved by more than 0.25 since the last send.
            // Values under 0.15 snap to 0, and the rest are floored to an integer. For example,
            // last 2.3 and now 2.7 sends 2; last 2.0 and now 0.1 sends 0. Nothing is sent, and
            // lastSpeed is not updated, during AlteredState or AerialShot.
            float targetSpeed = gunnerAnimControl.GetFloat(HashIDs.Instance._speed);
            if (Mathf.Abs(lastSpeed - targetSpeed) > 0.25f)
            {
                if (currentState != GunnerState.AlteredState && currentState != GunnerState.AerialShot)
                {
                    if (targetSpeed < 0.15f)
                        targetSpeed = 0f;
                    SendMove(Mathf.FloorToInt(targetSpeed));
                    lastSpeed = targetSpeed;
                }
            }
            // Starts conquering an allied checkpoint target automatically. TargetAttackTipe
            // returns "cp" only for a non-null target, which keeps Isally from meeting null. Flame
            // tower, sniper mode and a full checkpoint all block it.
            if ((TargetAttackTipe.Equals("cp") && Isally) && currentState != GunnerState.Conquer && !skills && !isAttack)
            {
                if (isFlameTower)
                    return;
                if (isSniperActie)
                    return;
                if (targetAttack.GetComponent<CheckpointTurret>().IsFull)
                    return;
                currentState = GunnerState.Conquer;
                nave.speed = speedRun;
                nave.acceleration = 25f;
                nave.stoppingDistance = 0;
            }

            #region Trigger attack
            // Edge-triggered: the attack pose and state 0 are sent once when a target appears and
            // once when it is lost, tracked by envio.
            if (isTargetAtatck)
            {
                if (!envio)
                {
                    envio = true;
                    gunnerAnimControl.SetBool(HashIDs.Instance.AttackPose, true);
                    ArenaNetManager.Instance.SendAnimationState(0, (int)GunnerState.Attack);
                }
            }
            else
            {
                if (envio)
                {
                    envio = false;
                    gunnerAnimControl.SetBool(HashIDs.Instance.AttackPose, false);
                    gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    ArenaNetManager.Instance.SendAnimationState(0, (int)GunnerState.Idle);
                }
            }
            #endregion

            // Stun already returned above, so in practice only AlteredState skips the aiming and
            // zoom block.
            bool noStatesSpecial = currentState == GunnerState.Stun || currentState == GunnerState.AlteredState;
            if (!noStatesSpecial)
            {
                // ToNexState is read here on every step that is not already aiming. With
                // currentSkill 0 it falls to its default case, so DeselectSkills(2) runs each such
                // step. A pending 5 or 6 switches into aiming even when the skill was queued while
                // busy.
                if (currentState == GunnerState.Mortero || ToNexState == GunnerState.Mortero)
                {
                    if (currentSkill == 0)
                        return;
                    currentState = GunnerState.Mortero;
                    morteroRange.SetActive(true);
                    MouseMovement.Instance.isOnliTouchField = true;

                    float currentZoomBazooka;
                    // Aiming zooms out to size 9 when auto zoom is on; otherwise it follows the
                    // zoom button, 9 or 6. Starting from 6 toward 9 with speedZoom 10 and a 0.02 s
                    // step, the first step gives 6.6.
                    if (Utils.Settings.autoZoon)
                        currentZoomBazooka = 9;
                    else
                        currentZoomBazooka = SkillButtons.Intance.isZoon ? 9 : 6;
                    Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, currentZoomBazooka, speedZoom * Time.deltaTime);
                }
                else
                {
                    morteroRange.SetActive(false);
                    MouseMovement.Instance.isOnliTouchField = false;
                    float currentZoomNormal = SkillButtons.Intance.isZoon ? 9 : 6;
                    Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, currentZoomNormal, speedZoom * Time.deltaTime);
                }
            }

            switch (currentState)
            {
                // Idle leaves as soon as there is a target or a pending skill, with ToNexState
                // choosing Attack, Skills or Mortero.
                case GunnerState.Idle:
                    if (isTargetAtatck || currentSkill != 0)
                    {
                        currentState = ToNexState;
                        isConquer = false;
                    }
                    else
                    {
                        // Ends a conquer animation still playing after the conquer target was
                        // dropped. It repeats every step while the animator stays in a state
                        // tagged Conquer1.
                        if (gunnerAnimControl.GetCurrentAnimatorStateInfo(0).IsTag("Conquer1"))
                        {
                            ArenaNetManager.Instance.SendAnimationState(4, 1);
                            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                            gunnerFX.EndConquer();
                        }
                    }
                    break;
                // The position is pushed to the UI on every moving step.
                case GunnerState.Move:
                    UIManager.Instance.SetMyTransform(transform.position);
                    velocityAnim = nave.velocity.sqrMagnitude;
                    gunnerAnimControl.SetFloat(HashIDs.Instance._speed, velocityAnim);
                    UIManager.Instance.SetMyTransform(transform.position);
                    // Arrival needs both a near-zero agent speed and less than 0.15 units to
                    // targetPosition. The agent is then pinned with a destination on itself and a
                    // stopping distance of 200.
                    if (Mathf.Approximately(velocityAnim, 0f) &&
                        Vector3.Distance(transform.position, targetPosition) < 0.15)
                    {
                        currentState = GunnerState.Idle;
                        gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);
                        nave.SetDestination(transform.position);
                        nave.stoppingDistance = 200f;
                    }
                    if (gunnerAnimControl.GetCurrentAnimatorStateInfo(0).IsTag("Conquer1"))
                    {
                        ArenaNetManager.Instance.SendAnimationState(4, 1);
                        gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                        gunnerFX.EndConquer();
                    }
                    break;
                // Flame tower keeps its own control even while in Attack.
                case GunnerState.Attack:
                    if (isFlameTower)
                        return;
                    // A pending skill takes priority over continuing the basic attack.
                    if (currentSkill != 0)
                    {
                        currentState = ToNexState;
                        isConquer = false;
                    }
                    else
                    {
                        UIManager.Instance.SetMyTransform(transform.position);
                        if (!isTargetAtatck)
                        {
                            currentState = GunnerState.Idle;
                            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);
                            nave.SetDestination(transform.position);
                            nave.stoppingDistance = 200f;
                        }
                        else
                        {
                            velocityAnim = nave.velocity.sqrMagnitude;
                            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, velocityAnim);
                            ActionAttack();
                        }
                        if (gunnerAnimControl.GetCurrentAnimatorStateInfo(0).IsTag("Conquer1"))
                        {
                            ArenaNetManager.Instance.SendAnimationState(4, 1);
                            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                            gunnerFX.EndConquer();
                        }
                    }
                    break;
                // Skills state: ActionSkill walks into range and fires currentSkill; losing the
                // target falls back to Move or Idle.
                case GunnerState.Skills:
                    if (isFlameTower)
                        return;
                    if (currentSkill == 0)
                    {
                        UIManager.Instance.DeselectSkills(2);
                        currentState = isTargetAtatck ? GunnerState.Attack : GunnerState.Idle;
                    }
                    else
                    {
                        UIManager.Instance.SetMyTransform(transform.position);

                        if (!isTargetAtatck)
                        {
                            currentState = GunnerState.Idle;
                            // Re-enables the agent if an altered state left it off. Move is chosen
                            // when the agent's squared speed is above 0.5, that is speed above
                            // about 0.71.
                            if (nave.enabled)
                            {
                                currentState = nave.velocity.sqrMagnitude > 0.5f ? GunnerState.Move : GunnerState.Idle;
                                nave.stoppingDistance = 0;
                            }
                            else
                            {
                                nave.enabled = true;
                                currentState = nave.velocity.sqrMagnitude > 0.5f ? GunnerState.Move : GunnerState.Idle;
                                nave.stoppingDistance = 0;
                            }
                        }
                        else
                        {
                            velocityAnim = nave.velocity.sqrMagnitude;
                            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, velocityAnim);
                            ActionSkill();
                        }
                    }
                    break;
                // Aiming waits here for MoveTo to supply a ground point; only the running
                // animation is updated.
                case GunnerState.Mortero:
                    if (currentSkill == 0)
                    {
                        UIManager.Instance.DeselectSkills(2);
                        currentState = isTargetAtatck ? GunnerState.Attack : GunnerState.Idle;
                    }
                    else
                    {
                        velocityAnim = nave.velocity.sqrMagnitude;
                        gunnerAnimControl.SetFloat(HashIDs.Instance._speed, velocityAnim);
                    }
                    break;
                // Conquer state: gives up on a full checkpoint, switches to attacking when the
                // checkpoint is not allied, and otherwise approaches through ConquerActions.
                case GunnerState.Conquer:
                    if (isFlameTower)
                        return;
                    if (targetAttack != null)
                    {
                        // A full checkpoint is released with Apagar and the target cleared.
                        if (targetAttack.GetComponent<CheckpointTurret>().IsFull)
                        {
                            currentState = GunnerState.Idle;
                            ArenaNetManager.Instance.SendAnimationState(4, 1);
                            isConquer = false;
                            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                            gunnerFX.EndConquer();
                            targetAttack.SendMessage("Apagar");
                            targetAttack = null;
                            break;
                        }
                        else if (!Isally)
                        {
                            currentState = GunnerState.Attack;
                            ArenaNetManager.Instance.SendAnimationState(4, 1);
                            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                            gunnerFX.EndConquer();
                            isConquer = false;
                            break;
                        }
                    }

                    UIManager.Instance.SetMyTransform(transform.position);
                    // Without a checkpoint target the agent is pinned in place but the state stays
                    // Conquer until another input changes it.
                    if (!isConquerCheckpoint)
                    {
                        gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);
                        nave.SetDestination(transform.position);
                        nave.stoppingDistance = 200f;
                    }
                    else
                    {
                        velocityAnim = nave.velocity.sqrMagnitude;
                        gunnerAnimControl.SetFloat(HashIDs.Instance._speed, velocityAnim);
                        ConquerActions();
                    }
                    break;

                // Turns toward morteroTarget and fires once within 7 degrees. The state becomes
                // Idle before BazookaSkill, so an out-of-range point there only ends the turn.
                case GunnerState.Bazooka:
                    var targetBazooka = new Vector3(morteroTarget.x,
                        transform.position.y, morteroTarget.z) - transform.position;
                    var currentDirection = transform.forward;

                    var angle = Vector3.Angle(targetBazooka, currentDirection);

                    if (angle < 7.0f)
                    {
                        currentState = GunnerState.Idle;
                        BazookaSkill(morteroTarget);
                    }
                    else
                        Rotate(false);
                    break;
                // Same 7-degree turn as Bazooka, then fires and clears the pending skill, the
                // skill button and the range ring.
                case GunnerState.Mortar:
                    var targetMortar = new Vector3(morteroTarget.x,
                        transform.position.y, morteroTarget.z) - transform.position;
                    var currentDirectionMortar = transform.forward;

                    var angleMortar = Vector3.Angle(targetMortar, currentDirectionMortar);

                    if (angleMortar < 7.0f)
                    {
                        currentState = GunnerState.Idle;
                        MortarSkill(morteroTarget);
                        currentSkill = 0;
                        SkillButtons.currentSkill = 1;
                        MouseMovement.Instance.isOnliTouchField = false;
                        morteroRange.SetActive(false);
                    }
                    else
                        Rotate(false);
                    break;
                // Without a target the crosshair position becomes morteroTarget, so Rotate(false)
                // turns toward the crosshair; with a target Rotate(true) faces the target.
                case GunnerState.Sniper:
                    morteroTarget = sniperTarget.position;
                    Rotate(isTargetAtatck);
                    break;
                case GunnerState.AerialShot:
                    // Height follows the animator's Flying curve times 5, so Flying 0.4 lifts the
                    // agent by 2 units; ToFloor later brings it down.
                    nave.baseOffset = gunnerAnimControl.GetFloat(HashIDs.Instance.Flying) * 5f;
                    ActionAttack();
                    break;
                // While charging, the bolt releases automatically once the level's limit time has
                // passed; MoveTo and AttackTarget can release it earlier through ChargeBoltS.
                case GunnerState.ChargeBolt:
                    if (!isChargeBolt)
                        currentState = ToNexState;
                    else if ((Time.time - iniTimeChargeBolt) > chargeBoltLimitTime[level] && isChargeBolt)
                        ChargeBoltS();
                    break;
                case GunnerState.AlteredState:
                    break;

                // Flame tower keeps facing the target and closes in until within gunnerRange,
                // stopping gunnerRange minus 0.5 from it. With range 5 and a target 8 away, the
                // destination is 4.5 from the target along the line back toward the gunner.
                case GunnerState.FlameTower:
                    if (isTargetAtatck)
                    {
                        Rotate(true);
                        if (Vector3.Distance(transform.position, targetAttack.position) > gunnerRange)
                        {
                            Vector3 directionTarget = new Vector3(targetAttack.position.x,
                                transform.position.y, targetAttack.position.z);

                            Vector3 Direccion = transform.position - directionTarget;

                            Direccion.Normalize();
                            Direccion = Direccion * (gunnerRange - 0.5f);
                            directionTarget = directionTarget + Direccion;
                            if (nave.enabled)
                                nave.SetDestination(directionTarget);
                        }
                        else
                        {
                            if (nave.enabled)
                                nave.SetDestination(transform.position);
                        }
                        velocityAnim = nave.velocity.sqrMagnitude;
                        gunnerAnimControl.SetFloat(HashIDs.Instance._speed, velocityAnim);
                    }
                    break;
            }
        }
        #endregion

        #region Private_Methods
        /// <summary>
        /// Sends an attack report only for targets on the EPlayers layer. Without a current target
        /// it reports the last shot's target instead. lastTarget is cleared in every branch.
        /// </summary>
        private void Attack()
        {
            if (!isTargetAtatck)
            {
                currentState = GunnerState.Idle;
                if (lastTarget != null && lastTarget.gameObject.layer == LayerMask.NameToLayer("EPlayers"))
                {
                    ArenaNetManager.Instance.Attack(LastTargetID, LastTargetAttackTipe);
                }
                lastTarget = null;
            }
            else
            {
                if (targetAttack.gameObject.layer != LayerMask.NameToLayer("EPlayers"))
                {
                    lastTarget = null;
                    return;
                }
                lastTarget = null;
                ArenaNetManager.Instance.Attack(targetID, TargetAttackTipe);
            }
        }
        /// <summary>
        /// Channel 1 carries the integer move speed.
        /// </summary>
        private void SendMove(int vel)
        {
            ArenaNetManager.Instance.SendAnimationState(1, vel);
        }

        /// <summary>
        /// With toNexState the move is only queued in nexState and nexTouch for EndAttack;
        /// otherwise the agent is sent now. In both cases the current target is released with
        /// Apagar and a touch marker is spawned 0.1 above the point and destroyed after 1.5 s.
        /// </summary>
        private void MiMove(Vector3 selected_position, bool toNexState = false)
        {
            if (isTargetAtatck)
                targetAttack.SendMessage("Apagar");
            targetAttack = null;
            if (toNexState)
            {
                nexState = GunnerState.Move;
                nexTouch = selected_position;
            }
            else
            {
                currentState = GunnerState.Move;
                nave.speed = speedRun;
                nave.acceleration = 25f;
                nave.stoppingDistance = 0;
                if (nave.enabled)
                    nave.SetDestination(selected_position);
                targetPosition = selected_position;
            }
            var go = Instantiate(touchPoint);
            go.transform.position = selected_position + new Vector3(0f, 0.1f, 0f);
            Destroy(go, 1.5f);
        }

        /// <summary>
        /// Walks to the checkpoint, faces it within 20 degrees, then starts the conquer once per
        /// approach. The isConquer guard stops repeat starts, and DelayToConquer sends the request
        /// 0.15 s later.
        /// </summary>
        void ConquerActions()
        {
            if (isFlameTower)
                return;
            if (!isConquerCheckpoint)
                return;
            if (currentState != GunnerState.Conquer)
                return;
            var targetNave = new Vector3(targetAttack.position.x,
                transform.position.y, targetAttack.position.z) - transform.position;
            var currentDirection = transform.forward;
            var directionTarget = new Vector3(targetAttack.position.x,
                transform.position.y, targetAttack.position.z);
            float angle = Vector3.Angle(targetNave, currentDirection);
            float dis = Vector3.Distance(transform.position, directionTarget);


            // Approaches to a point exactly rangeNormaAttack from the checkpoint but treats
            // anything within range plus 0.2 as close enough. This margin keeps arrival from
            // flickering between the two branches.
            if (dis > rangeNormaAttack + 0.2) //No ataca
            {
                isConquer = false;
                Vector3 Direccion = transform.position - directionTarget;
                Direccion.Normalize();
                Direccion = Direccion * (rangeNormaAttack);
                directionTarget = directionTarget + Direccion;
                if (nave.enabled)
                    nave.SetDestination(directionTarget);
            }
            else
            {
                if (nave.enabled)
                    nave.SetDestination(transform.position);
                if (angle < 20.0f)
                {
                    if (!isConquer)
                    {
                        ArenaNetManager.Instance.SendAnimationState(10, 1);
                        gunnerAnimControl.SetTrigger(HashIDs.Instance.Conquer);
                        isConquer = true;
                        StartCoroutine(DelayToConquer());
                        gunnerFX.StartConquer();
                    }

                }
                else
                {
                    Rotate(true);
                }
            }

        }

        /// <summary>
        /// Basic attack loop: leave allies, drop targets not on EPlayers, stand still during
        /// skills, otherwise approach to range, turn and fire at most every 0.58 s.
        /// </summary>
        private void ActionAttack()
        {
            if (Isally) // No ataca a aliados
            {
                AttackTime = 0;
                nave.speed = speedRun;
                nave.acceleration = 25;
                currentState = GunnerState.Idle;
                nave.SetDestination(transform.position);
                return;
            }

            if (!isTargetAtatck) //Objetivo no Avatar o null
                return;

            if (targetAttack.gameObject.layer != LayerMask.NameToLayer("EPlayers"))
            {
                targetAttack.SendMessage("Apagar");
                targetAttack = null;
                currentState = GunnerState.Idle;
                return;
            }

            if (Isally)//Objetivo no ataca a los aliados 
                return;

            if (skills)//Mientras se usa una habilidad ignora tooodo.
            {
                if (nave.enabled)
                    nave.SetDestination(transform.position);
                return;
            }

            var targetNave = new Vector3(targetAttack.position.x,
                transform.position.y, targetAttack.position.z) - transform.position;
            var currentDirection = transform.forward;
            var directionTarget = new Vector3(targetAttack.position.x,
                transform.position.y, targetAttack.position.z);
            float angle = Vector3.Angle(targetNave, currentDirection);
            float dis = Vector3.Distance(transform.position, directionTarget);
            // In sniper mode the reach grows by 100 units, so the gunner fires from where it
            // stands instead of walking in.
            float invers = isSniperActie ? 100f : 0f;
            // With range 4 and no sniper, a target 4.3 away is approached to a point 4 units from
            // it, while one 4.1 away is fired on.
            if (dis > rangeNormaAttack + 0.2 + invers) //No ataca
            {
                // If a shot is in progress when the target moves out of reach, the attack
                // animation is ended and the timer reset instead of chasing.
                if (isAttack)
                {
                    nave.SetDestination(transform.position);
                    gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    ArenaNetManager.Instance.SendAnimationState(4, 1);
                    AttackTime = 0f;
                }
                else
                {
                    Vector3 Direccion = transform.position - directionTarget;
                    Direccion.Normalize();
                    Direccion = Direccion * (rangeNormaAttack);
                    directionTarget = directionTarget + Direccion;
                    if (!isAerealShots)
                        if (nave.enabled)
                            nave.SetDestination(directionTarget);
                }
            }
            else //Ataca
            {

                // Turns on the target's NavMeshObstacle when closer than 1 unit and off otherwise,
                // so the target needs that component.
                if (dis < 1f)
                    targetAttack.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = true;
                else
                {
                    targetAttack.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
                    if (nave.enabled)
                        nave.SetDestination(transform.position);
                }

                // Fires within 25 degrees and keeps turning above 5. With AttackTime 10.0, a step
                // at 10.5 does not fire and one at 10.6 does.
                if (angle < 25.0f) // Ataca 
                {
                    if (Time.time - AttackTime > 0.580f)
                    {
                        SendAttack();
                        lastTarget = targetAttack;
                        AttackTime = Time.time;
                    }

                    if (angle > 5f) // Rotar
                        Rotate(true);
                }
                else //Volvar a Rotara
                {
                    if (isAttack)
                    {
                        gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                        ArenaNetManager.Instance.SendAnimationState(4, 1);
                        AttackTime = 0;
                    }
                    Rotate(true);
                }
            }
        }




        /// <summary>
        /// Walks within gunnerRange, standing off gunnerRange minus 0.25 from the target, and casts
        /// only when facing within 5 degrees. After casting, skills is set and currentSkill cleared
        /// so the cast is not repeated.
        /// </summary>
        private void ActionSkill()
        {
            if (skills == true)
                return;
            var targetNave = new Vector3(targetAttack.position.x,
                transform.position.y, targetAttack.position.z) - transform.position;
            var currentDirection = transform.forward;
            var directionTarget = new Vector3(targetAttack.position.x,
                transform.position.y, targetAttack.position.z);
            float angle = Vector3.Angle(targetNave, currentDirection);
            float dis = Vector3.Distance(transform.position, directionTarget);
            if (dis > gunnerRange) //No ataca
            {
                Vector3 Direccion = transform.position - directionTarget;
                Direccion.Normalize();
                Direccion = Direccion * (gunnerRange - 0.25f);
                directionTarget = directionTarget + Direccion;
                if (nave.enabled)
                    nave.SetDestination(directionTarget);
            }
            else
            {
                if (nave.enabled)
                    nave.SetDestination(transform.position);
                if (angle < 5.0f) // Ataca 
                {
                    SkillManager(currentSkill);
                    skills = true;
                    currentSkill = 0;
                    SkillButtons.currentSkill = 1;
                }
                else //Volvar a Rotar
                {
                    Rotate(true);
                }
            }
        }
        /// <summary>
        /// Three modes. Sniper sends message 7 for players or 15 otherwise; aerial shots send only
        /// an animation state. A basic shot alternates between messages 2/11 with _attack and 6/12
        /// with _attack2, by flipping attacklLVl.
        /// </summary>
        void SendAttack()
        {
            Debug.Log("Attack Time");
            if (isSniperActie)
            {
                gunnerFX.Target = targetAttack;
                int currentMsg = TargetAttackTipe.Equals("av") ? 7 : 15;
                ISFSObject startskill2 = new SFSObject();
                startskill2.PutInt("oId", targetID);
                int msg2 = TargetAttackTipe.Equals("av") ? 7 : 15;
                startskill2.PutInt("msg", msg2);
                startskill2.PutUtfString("tp", TargetAttackTipe);
                ArenaNetManager.Instance.SendAttack(startskill2);

                gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[10]);
                return;
            }
            if (isAerealShots)
            {
                ArenaNetManager.Instance.SendAnimationState(2, targetID);
                Debug.Log("SendAereal shot");
                gunnerAnimControl.SetTrigger(HashIDs.Instance.AerealShotdAttack);
                return;
            }
            // The effect target is looked up by id from PlayersManager, as a player for "av" and
            // as a turret for any other kind.
            if (TargetAttackTipe.Equals("av"))
                gunnerFX.Target = PlayersManager.Instance.GetRecipient(targetID).transform;
            else
                gunnerFX.Target = PlayersManager.Instance.GetTurretsObget(targetID).transform;
            if (attacklLVl)
            {
                ISFSObject startskill = new SFSObject();
                startskill.PutInt("h", 1);
                startskill.PutInt("ly", targetID);
                startskill.PutInt("oId", targetID);
                int msg = TargetAttackTipe.Equals("av") ? 2 : 11;
                startskill.PutInt("msg", msg);
                startskill.PutUtfString("tp", TargetAttackTipe);

                ArenaNetManager.Instance.SendAttack(startskill);
                gunnerAnimControl.SetTrigger(HashIDs.Instance._attack);
                attacklLVl = false;
            }
            else
            {
                ISFSObject startskill = new SFSObject();
                startskill.PutInt("h", 1);
                startskill.PutInt("ly", targetID);
                startskill.PutInt("oId", targetID);
                startskill.PutUtfString("tp", TargetAttackTipe);
                int msg = TargetAttackTipe.Equals("av") ? 6 : 12;
                startskill.PutInt("msg", msg);
                ArenaNetManager.Instance.SendAttack(startskill);
                gunnerAnimControl.SetTrigger(HashIDs.Instance._attack2);
                attacklLVl = true;
            }
        }

        #endregion

        #region ChargeBolt

        /// <summary>
        /// Only raises the hold-touch flag on MouseMovement.
        /// </summary>
        void IniChargedBolt()
        {
            MouseMovement.Instance.IsHoldTouching = true;
        }
        #endregion

        #region Skills_Implementation
        /// <summary>
        /// Casts the skill picked in ActionSkill. EndskillIE ends the busy period after 1.25 s for
        /// 7, 0.75 s for 10 and 0.55 s for 12. Skill 8 starts charging and times itself, and other
        /// numbers only clear the skill buttons.
        /// </summary>
        void SkillManager(int _currentSkill)
        {
            UIManager.Instance.DeselectSkills(2);
            switch (_currentSkill)
            {
                case 7:
                    StartCoroutine(EndskillIE(1.25f));
                    BouncingBulletsSkill();
                    break; // BouncingBullets
                case 8:
                    ChargedBoltSkill();
                    break; // ChargedBolt
                case 10:

                    StartCoroutine(EndskillIE(0.75f));
                    AerialShotsSkill();
                    break; // AerialShots
                case 12:
                    StartCoroutine(EndskillIE(0.55f));
                    StickyBombSkill();
                    break; //StickyBomb
                default:
                    break;
            }
        }


        /// <summary>
        /// Takes the signed yaw angle to the target in local space from Atan2, in radians, and
        /// turns by it times 1080 times the step time in degrees. The turn slows as the angle
        /// shrinks. For example, 0.5 rad with a 0.02 s step turns 10.8 degrees. Rotate(true) needs
        /// a non-null targetAttack.
        /// </summary>
        void Rotate(bool isTargeOrPosition = true)
        {
            var direccionTarget = isTargeOrPosition ? targetAttack.position : morteroTarget;
            var targetNave = new Vector3(direccionTarget.x,
                transform.position.y, direccionTarget.z) - transform.position;
            targetNave.Normalize();
            var localTarget = transform.InverseTransformDirection(targetNave);
            localTarget = Vector3.ProjectOnPlane(localTarget, Vector3.up);
            float f = Mathf.Atan2(localTarget.x, localTarget.z);
            float speed = localTarget.z;
            float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, speed);
            transform.Rotate(0, f * turnSpeed * Time.deltaTime, 0);
        }

        /// <summary>
        /// Commits the aimed ground point. Skill 5 goes to Bazooka and 6 to Mortar; any other value
        /// leaves the state unchanged though skills is still set.
        /// </summary>
        void PositionSkills(Vector3 selected_position)
        {
            morteroRange.SetActive(false);
            skills = true;
            UIManager.Instance.DeselectSkills(2);
            morteroTarget = selected_position;
            SkillButtons.currentSkill = 1;
            switch (currentSkill)
            {
                case 5:
                    currentSkill = 0;
                    currentState = GunnerState.Bazooka;
                    break;
                case 6:
                    currentSkill = 0;
                    currentState = GunnerState.Mortar;
                    break;
            }
        }

        /// <summary>
        /// Swaps the highlight and, unless isNoAssign, the target. The old target gets Apagar and
        /// the new one TheChose. Returns true only when the new target has the same id and kind
        /// family as the current one, which callers treat as nothing to change. With isNoAssign the
        /// highlight moves but targetAttack keeps the old object.
        /// </summary>
        private bool MarckmarkingHandler(Transform target, bool isNoAssign = false)
        {
            if (isTargetAtatck)
            {
                var t = target.GetComponent<CheckpointTurret>();
                if (t != null)//giro  objetivo checkpoint
                {
                    int IDNew = target.GetComponent<CheckpointTurret>().ID;
                    // A checkpoint replacing a player target always counts as a change; between
                    // non-player targets the ids decide.
                    if (isAttackToNetPlayer)
                    {
                        targetAttack.SendMessage("Apagar");
                        if (!isNoAssign)
                            targetAttack = target;
                        target.SendMessage("TheChose");
                    }
                    else
                    {
                        if (targetID != IDNew)
                        {
                            targetAttack.SendMessage("Apagar");
                            if (!isNoAssign)
                                targetAttack = target;
                            target.SendMessage("TheChose");
                        }
                        else
                            return true;
                    }
                }
                else
                {
                    // Anything that is not a checkpoint carries NetPlayers or is a turret.
                    NetPlayers netTarget = target.GetComponent<NetPlayers>();
                    // Objects without NetPlayers get id -1, so they never match a player's id and
                    // always switch.
                    int IDNew = netTarget != null ? netTarget.iD : -1;
                    if (isAttackToNetPlayer)
                    {
                        if (targetID != IDNew)
                        {
                            targetAttack.SendMessage("Apagar");
                            if (!isNoAssign)
                                targetAttack = target;
                            target.SendMessage("TheChose");
                        }
                        else
                            return true;
                    }
                    else
                    {
                        targetAttack.SendMessage("Apagar");
                        if (!isNoAssign)
                            targetAttack = target;
                        target.SendMessage("TheChose");
                    }
                }
            }
            else
            {
                // With no current target the new one is taken and highlighted directly.
                targetAttack = target;
                targetAttack.SendMessage("TheChose");
            }
            return false;
        }



        /// <summary>
        /// Inicia el tiempo de recarga para las habilidades!!!.
        /// </summary>
        /// <param name="skill"> SKill que se afecta </param>
        /// <param name="cooldown"> Tiempo de recarga </param>
        /// <returns> True si la skill se gestiona aquí</returns>
        private bool DurationCoolDown(int skill, float cooldown)
        {

            switch (skill)
            {
                // Slots 1, 4, 13 and 14 start a fixed 15 s cooldown and keep the given value in
                // the cache. Slot 2 uses the given value at once: 8 s at Time.time 100 gives an
                // end time of 108.
                case 1:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[0] = cooldown;
                    coolDowns[0] = Time.time + 15f;
                    return true;
                case 2:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[1] = cooldown;
                    coolDowns[1] = Time.time + cooldown;
                    return true;
                case 4:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[3] = cooldown;
                    coolDowns[3] = Time.time + 15;
                    return true;
                case 6:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDowns[5] = cooldown;
                    return true;
                // Slots 10, 11 and 12 only cache the value; AS and StickyBombCD start those
                // cooldowns later.
                case 10:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[9] = cooldown;
                    return true;
                case 11:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[10] = cooldown;
                    return true;
                case 12:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[11] = cooldown;
                    return true;
                case 13:
                    Debug.Log("Start E x" + Time.time);
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[12] = cooldown;
                    coolDowns[12] = Time.time + 15f;
                    return true;
                case 14:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[13] = cooldown;
                    coolDowns[13] = Time.time + 15f;
                    return true;
                // Slots 15 and 16 cache the value plus 15 s.
                case 15:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[14] = cooldown + 15f;
                    return true;
                case 16:
                    UIManager.Instance.DeseceltTheSkill(skill);
                    coolDownscache[15] = cooldown + 15f;
                    return true;
                default:
                    return false;

            }
        }

        /// <summary>
        /// The animation payload goes out now. The effect payload, keyed "id" instead of "oI",
        /// follows at end of frame through StunningB.
        /// </summary>
        private void StunningBullets()
        {
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 16);
            objSend.PutInt("ly", 1);
            objSend.PutInt("oI", ArenaNetManager.Instance.myID);
            objSend.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SendAnimationSkill(objSend);
            StartCoroutine(StunningB());
        }

        private IEnumerator StunningB()
        {
            yield return new WaitForEndOfFrame();
            ISFSObject objSend2 = new SFSObject();
            objSend2.PutInt("h", 16);
            objSend2.PutInt("id", ArenaNetManager.Instance.myID);
            objSend2.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SpecialSkills(objSend2);

        }

        /// <summary>
        /// Same two messages as StunningBullets but sent in the same frame.
        /// </summary>
        private void HallowBullets()
        {
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 15);
            objSend.PutInt("ly", 1);
            objSend.PutInt("oI", ArenaNetManager.Instance.myID);
            objSend.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SendAnimationSkill(objSend);
            ISFSObject objSend2 = new SFSObject();
            objSend2.PutInt("h", 15);
            objSend2.PutInt("id", ArenaNetManager.Instance.myID);
            objSend2.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SpecialSkills(objSend2);
        }

        void EMPBullets()
        {
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 14);
            objSend.PutInt("ly", 1);
            objSend.PutInt("oI", ArenaNetManager.Instance.myID);
            objSend.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SendAnimationSkill(objSend);
            ISFSObject objSend2 = new SFSObject();
            objSend2.PutInt("h", 14);
            objSend2.PutInt("id", ArenaNetManager.Instance.myID);
            objSend2.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SpecialSkills(objSend2);
        }

        /// <summary>
        /// Like StunningBullets, the effect message is deferred to end of frame by ExplosiveB.
        /// </summary>
        void ExplosiveBullets()
        {
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 13);
            objSend.PutInt("ly", 1);
            objSend.PutInt("oI", ArenaNetManager.Instance.myID);
            objSend.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SendAnimationSkill(objSend);
            StartCoroutine(ExplosiveB());
        }

        private IEnumerator ExplosiveB()
        {
            yield return new WaitForEndOfFrame();
            ISFSObject objSend2 = new SFSObject();
            objSend2.PutInt("h", 13);
            objSend2.PutInt("id", ArenaNetManager.Instance.myID);
            objSend2.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SpecialSkills(objSend2);
        }

        /// <summary>
        /// Announces the bomb with animation state 8 for players or 11 otherwise, aims the effect
        /// at the target, and sends the effect message 0.35 s later.
        /// </summary>
        private void StickyBombSkill()
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 12);
            startskill.PutInt("ly", 1);
            startskill.PutInt("id", targetID);
            startskill.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            int msg = TargetAttackTipe.Equals("av") ? 8 : 11;
            ArenaNetManager.Instance.SendAnimationState(msg, targetID);
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[11]);
            gunnerFX.Target = targetAttack;
            StartCoroutine(StickyBomdData());
        }

        private void StickyBomb()
        {

        }
        /// <summary>
        /// The payload is built before the wait, so the id and kind of the target at cast time are
        /// sent even if the target changes within the 0.35 s.
        /// </summary>
        private IEnumerator StickyBomdData()
        {

            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 12);
            objSend.PutInt("ly", 1);
            objSend.PutInt("id", targetID);
            objSend.PutUtfString("tp", TargetAttackTipe);
            yield return new WaitForSeconds(0.35f);
            ArenaNetManager.Instance.SpecialSkills(objSend);
        }

        /// <summary>
        /// Self-targeted: both payloads carry this client's id and kind "av".
        /// </summary>
        private void SniperSkill()
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 11);
            startskill.PutInt("ly", 1);
            startskill.PutInt("id", ArenaNetManager.Instance.myID);
            startskill.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            UIManager.Instance.DeselectSkills(2);
            StartCoroutine(Sniper());
        }

        private IEnumerator Sniper()
        {

            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 11);
            objSend.PutInt("ly", 1);
            objSend.PutInt("id", ArenaNetManager.Instance.myID);
            objSend.PutUtfString("tp", "av");
            yield return new WaitForEndOfFrame();
            ArenaNetManager.Instance.SpecialSkills(objSend);
        }



        /// <summary>
        /// One payload serves both the animation and the effect message.
        /// </summary>
        private void AerialShotsSkill()
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 10);
            startskill.PutInt("id", targetID);
            startskill.PutInt("ly", 1);
            startskill.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            ArenaNetManager.Instance.SpecialSkills(startskill);
        }

        /// <summary>
        /// Sends only the animation message and trigger; GunNova sends the effect message.
        /// </summary>
        private void GunNovaSkill()
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 9);
            startskill.PutInt("ly", 1);
            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[8]);
        }

        private void GunNova()
        {
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 9);
            ArenaNetManager.Instance.SpecialSkills(objSend);
        }

        /// <summary>
        /// Starts charging: the "ch" phase is sent on both the "aHC" and "sHC" channels, the state
        /// becomes ChargeBolt and the charge start time is stored.
        /// </summary>
        private void ChargedBoltSkill()
        {
            ISFSObject objSend2 = new SFSObject();
            objSend2.PutUtfString("tr", "ch");
            objSend2.PutInt("h", 8);
            objSend2.PutInt("ly", 1);
            ArenaNetManager.Instance.SendChargeBolt("aHC", objSend2);
            ArenaNetManager.Instance.SendChargeBolt("sHC", objSend2);

            isChargeBolt = true;
            gunnerAnimControl.SetTrigger(chargebolt);
            currentState = GunnerState.ChargeBolt;
            iniTimeChargeBolt = Time.time;
        }

        /// <summary>
        /// Releases the bolt toward a point one unit ahead: at (10, 0, 5) facing +z it sends x 10
        /// and z 6. The gunner stays busy for 1.25 s through EndskillIE.
        /// </summary>
        private void ChargeBoltS()
        {

            skills = true;
            currentState = GunnerState.Skills;
            StartCoroutine(EndskillIE(1.25f));
            ArenaNetManager.Instance.SendAnimationState(12, 1);
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[7]);
            ISFSObject objSend2 = new SFSObject();
            objSend2.PutUtfString("tr", "sh");
            objSend2.PutInt("h", 8);
            objSend2.PutInt("ly", 2);
            objSend2.PutFloat("x", transform.forward.x + transform.position.x);
            objSend2.PutFloat("z", transform.forward.z + transform.position.z);
            ArenaNetManager.Instance.SendChargeBolt("aHC", objSend2);
            ArenaNetManager.Instance.SendChargeBolt("sHC", objSend2);
        }

        /// <summary>
        /// Animation state 13 for players or 14 otherwise, with the target id.
        /// </summary>
        private void BouncingBulletsSkill()
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 7);
            startskill.PutInt("ly", 1);
            startskill.PutInt("id", targetID);
            startskill.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            int msg = TargetAttackTipe.Equals("av") ? 13 : 14;
            ArenaNetManager.Instance.SendAnimationState(msg, targetID);
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[6]);
        }

        private void BouncingBullets()
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 7);
            startskill.PutInt("ly", 1);
            startskill.PutInt("id", targetID);
            startskill.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SpecialSkills(startskill);
        }

        /// <summary>
        /// Stops the run animation, triggers the mortar and sends both messages at once; EndskillIE
        /// frees the gunner after 0.55 s.
        /// </summary>
        private void MortarSkill(Vector3 selected_position)
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 6);
            startskill.PutInt("ly", 1);
            startskill.PutFloat("x", selected_position.x);
            startskill.PutFloat("z", selected_position.z);
            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);
            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[5]);
            skills = true;
            MouseMovement.Instance.isOnliTouchField = false;
            morteroTarget = selected_position;
            StartCoroutine(EndskillIE(0.55f));
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 6);
            objSend.PutFloat("x", morteroTarget.x);
            objSend.PutFloat("z", morteroTarget.z);
            ArenaNetManager.Instance.SpecialSkills(objSend);
        }

        /// <summary>
        /// Delayed form of the mortar effect message. It reads morteroTarget when built, before the
        /// 1.1 s wait.
        /// </summary>
        private IEnumerator Mortar()
        {
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 6);
            objSend.PutFloat("x", morteroTarget.x);
            objSend.PutFloat("z", morteroTarget.z);
            yield return new WaitForSeconds(1.1f);
            ArenaNetManager.Instance.SpecialSkills(objSend);
        }

        /// <summary>
        /// Does nothing when the point is beyond gunnerRange. Otherwise it stores the point in both
        /// bazookaTarget and morteroTarget and stays busy for 0.75 s.
        /// </summary>
        void BazookaSkill(Vector3 selected_position)
        {
            if (Vector3.Distance(selected_position, transform.position) > gunnerRange)
                return;
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 5);
            startskill.PutInt("ly", 1);
            startskill.PutFloat("x", selected_position.x);
            startskill.PutFloat("z", selected_position.z);
            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[4]);
            skills = true;
            bazookaTarget = selected_position;
            morteroTarget = selected_position;
            StartCoroutine(EndskillIE(0.75f));
        }

        /// <summary>
        /// Effect message for skill 5, sent 0.45 s after starting, using bazookaTarget as it is
        /// then.
        /// </summary>
        private IEnumerator ShotBazooka()
        {
            yield return new WaitForSeconds(0.45f);
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 5);
            objSend.PutFloat("x", bazookaTarget.x);
            objSend.PutFloat("z", bazookaTarget.z);
            ArenaNetManager.Instance.SpecialSkills(objSend);
        }

        void ImprovedCritical()
        {
            UIManager.Instance.DeselectSkills(2);
            Debug.Log("ImprovedCritical");
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 4);
            startskill.PutInt("ly", 1);
            startskill.PutInt("id", ArenaNetManager.Instance.myID);
            startskill.PutUtfString("tp", "av");

            ArenaNetManager.Instance.SendAnimationSkill(startskill);

            ArenaNetManager.Instance.SpecialSkills(startskill);
        }
        /// <summary>
        /// Marks the gunner busy; MySkill3 starts the timer that ends it.
        /// </summary>
        void ShotgunSkill()
        {

            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 3);
            startskill.PutInt("ly", 1);
            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[2]);
            skills = true;
        }
        void Shotgun()
        {
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 3);
            ArenaNetManager.Instance.SpecialSkills(objSend);
        }
        void FlameThrowerSkill()
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 2);
            startskill.PutInt("ly", 1);
            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            StartCoroutine(FlameThrower());
        }

        /// <summary>
        /// The effect message waits until end of frame, after the animation message.
        /// </summary>
        private IEnumerator FlameThrower()
        {
            ISFSObject objSend = new SFSObject();
            objSend.PutInt("h", 2);
            objSend.PutInt("ly", 1);
            objSend.PutInt("id", ArenaNetManager.Instance.myID);
            objSend.PutUtfString("tp", "av");
            yield return new WaitForEndOfFrame();
            ArenaNetManager.Instance.SpecialSkills(objSend);
        }


        /// <summary>
        /// The animation payload keys this client as "oI" and the effect payload as "id".
        /// </summary>
        void TriggerHappySkill()
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 1);
            startskill.PutInt("ly", 1);
            startskill.PutInt("oI", ArenaNetManager.Instance.myID);
            startskill.PutUtfString("tp", "av");

            ArenaNetManager.Instance.SendAnimationSkill(startskill);
            ISFSObject endSkill = new SFSObject();
            endSkill.PutInt("h", 1);
            endSkill.PutInt("id", ArenaNetManager.Instance.myID);
            endSkill.PutUtfString("tp", "av");

            ArenaNetManager.Instance.SpecialSkills(endSkill);
        }

        #endregion

        #region Player_controls

        /// <summary>
        /// The hold duration is not used; a skill 8 effect message is sent each call.
        /// </summary>
        public override void EndHoldScreen(float touchScreenDuration)
        {
            ISFSObject startskill = new SFSObject();
            startskill.PutInt("h", 8);
            startskill.PutInt("ly", 1);
            ArenaNetManager.Instance.SpecialSkills(startskill);
        }

        /// <summary>
        /// Handling of a ground tap, in order of priority: ignored while stunned. In flame tower it
        /// only moves. It releases a charging bolt. It is ignored in sniper or aerial mode. While
        /// aiming it either approaches or commits the point. Otherwise it is a normal move, queued
        /// while busy.
        /// </summary>
        public override void MoveTo(Vector3 selected_position)
        {
            if (currentState == GunnerState.Stun)
                return;
            // Flame tower keeps its state; the tap only drops the target and redirects the agent.
            if (currentState == GunnerState.FlameTower)
            {
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
                nave.SetDestination(selected_position);
                var go2 = Instantiate(touchPoint);
                go2.transform.position = selected_position + new Vector3(0f, 0.1f, 0f);
                Destroy(go2, 1.5f);
                return;
            }

            if (currentState == GunnerState.ChargeBolt)
            {
                ChargeBoltS();
                return;
            }
            if (isSniperActie || isAerealShots)
                return;
            if (currentState == GunnerState.Mortero && !skills)
            {
                // Aiming: a tap beyond range walks toward it and keeps aiming, and one within
                // range fires. With gunnerRange 6, a tap 8 units away walks and one 5 away
                // commits.
                if (Vector3.Distance(transform.position, selected_position) > gunnerRange)
                {
                    nave.speed = speedRun;
                    nave.acceleration = 25f;
                    nave.stoppingDistance = 0;
                    nave.SetDestination(selected_position);
                    var go2 = Instantiate(touchPoint);
                    go2.transform.position = selected_position + new Vector3(0f, 0.1f, 0f);
                    Destroy(go2, 1.5f);
                }
                else
                {
                    bool noState = (currentState == GunnerState.AlteredState);
                    bool noStates = (currentState == GunnerState.Stun);
                    if (noState || skills || noStates || isAttack)
                        return;
                    if (nave.enabled)
                        nave.SetDestination(transform.position);
                    currentState = GunnerState.Idle;

                    morteroRange.SetActive(false);
                    MouseMovement.Instance.isOnliTouchField = false;
                    PositionSkills(selected_position);
                }
            }
            else
            {
                // A move cancels an ongoing conquer and releases the checkpoint.
                if (isConquer)
                {
                    isConquer = false;
                    ArenaNetManager.Instance.SendAnimationState(4, 1);
                    currentState = GunnerState.Idle;
                    gunnerFX.EndConquer();
                    gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    if (isTargetAtatck)
                    {
                        targetAttack.SendMessage("Apagar");
                        targetAttack = null;
                    }
                }
                bool noState = (currentState == GunnerState.AlteredState);
                bool noStates = (currentState == GunnerState.Stun);
                // Stunned or altered gunners drop the tap. Attacking or casting ones queue it for
                // EndAttack, which runs after 0.75 s.
                if (noState || skills || noStates || isAttack)
                {
                    if (isAttack || skills)
                    {
                        MiMove(selected_position, true);
                        StartCoroutine(EndAttack());
                    }
                }
                else
                    MiMove(selected_position);
            }
        }

        /// <summary>
        /// Tapping a target: releases a charging bolt. It is ignored during aerial shots, no-shots
        /// or aiming, and only re-highlights during flame tower. While busy it queues the attack;
        /// otherwise it switches to Attack.
        /// </summary>
        public override void AttackTarget(Transform target, bool isAlly = false)
        {
            if (currentState == GunnerState.ChargeBolt)
            {
                ChargeBoltS();
                return;
            }
            if (isAerealShots)
                return;
            if (noShotsAllowed)
                return;
            if (isFlameTower)
            {
                if (MarckmarkingHandler(target))
                    return;
                return;
            }
            if (isConquer)
            {
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                gunnerFX.EndConquer();
                isConquer = false;
            }
            if (currentState == GunnerState.Mortero)
                return;
            bool noState = (currentState == GunnerState.AlteredState);
            bool noStates = (currentState == GunnerState.Stun);
            if (noState || skills || noStates)
            {
                // While busy after a stun or disconnect recorded lastState as Mortero, the tap is
                // dropped.
                if (lastState == GunnerState.Mortero)
                    return;
                nexState = GunnerState.Attack;
                nexTarget = target;
                // Only the highlight moves now; EndAttack later applies nexTarget.
                MarckmarkingHandler(target, true);
            }
            else
            {
                bool isStateAttack = (currentState == GunnerState.Attack);
                // Tapping the current target again while attacking keeps the shot timer running.
                if (isStateAttack && target == targetAttack)
                    return;
                if (MarckmarkingHandler(target))
                    return;
                // In sniper mode the crosshair jumps to the new target and follows it as a child.
                if (isSniperActie)
                {
                    Debug.Log("Change Target!!!!!!!");
                    MouseMovement.Instance.TouchMoveCamera = false;
                    sniperTarget.position = targetAttack.position;
                    sniperTarget.parent = targetAttack;
                    currentState = GunnerState.Attack;
                    return;
                }
                AttackTime = 0;
                nave.speed = speedRun;
                nave.acceleration = 25f;
                nave.stoppingDistance = 0;
                currentState = GunnerState.Attack;
            }
        }

        /// <summary>
        /// Places the gunner at posi with the agent and transform sender off. It enters
        /// AlteredState for 0.25 s unless already altered or stunned. The coroutine is started by
        /// name so KnockRecive can stop it with StopCoroutine("EndAlterateState").
        /// </summary>
        public override void SetNave(Vector3 posi)
        {
            Debug.Log("No Navegar");
            transformSender.enabled = false;
            if (nave.enabled)
            {
                nave.SetDestination(posi);
                nave.enabled = false;
            }
            transform.position = posi;
            bool noState = !(currentState == GunnerState.AlteredState);
            if (noState)
            {
                if (currentState == GunnerState.Stun)
                    return;
                currentState = GunnerState.AlteredState;
                Debug.Log("Start coroutine!!!!!!!!");
                StartCoroutine("EndAlterateState", 0.25f);
            }

        }

        /// <summary>
        /// Refused during flame tower, sniper mode, a full checkpoint or while busy. Otherwise the
        /// checkpoint becomes the target and the Conquer state approaches it.
        /// </summary>
        public override void Conquer(Transform checkpoint)
        {
            if (isFlameTower)
                return;
            if (isSniperActie)
                return;
            if (checkpoint.GetComponent<CheckpointTurret>().IsFull)
                return;
            bool noState = (currentState == GunnerState.AlteredState);
            bool noStates = (currentState == GunnerState.Stun);
            if (noState || skills || noStates || isConquer)
                return;
            if (isTargetAtatck)
            {
                targetAttack.SendMessage("Apagar");
            }
            currentState = GunnerState.Conquer;
            targetAttack = checkpoint;
            targetAttack.SendMessage("TheChose");
            nave.speed = speedRun;
            nave.acceleration = 25f;
            nave.stoppingDistance = 0;

        }

        /// <summary>
        /// Moves the crosshair a share of the way each call: 5 times a 0.02 s step is 10% of the
        /// remaining gap.
        /// </summary>
        public override void TouchPosition(Vector3 position)
        {
            sniperTarget.position = Vector3.Lerp(sniperTarget.position, position, SNIPERSPEED * Time.deltaTime);
        }

        /// <summary>
        /// Pattern shared by the instant skills: deselect clears the pending skill, and an active
        /// aim is cancelled. A refusal under cantSkills asks FixedUpdate to clear the buttons, and
        /// an ongoing conquer is ended before casting. Skill 1 casts TriggerHappySkill.
        /// </summary>
        public override void MySkill1(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                currentSkill = 0;
                this.deselect = true;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 0;
            TriggerHappySkill();
            SkillButtons.currentSkill = 1;
            UIManager.Instance.DeselectSkills(2);
        }
        /// <summary>
        /// Starts the flame thrower. Unlike the other instant skills, ending a conquer here keeps
        /// the checkpoint as target.
        /// </summary>
        public override void MySkill2(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                currentSkill = 0;
                skills = false;
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                this.deselect = true;
                currentSkill = 0;
                this.deselect = true;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
            }
            nave.speed = speedRun;
            nave.acceleration = 25f;
            nave.stoppingDistance = 0;
            currentSkill = 0;
            FlameThrowerSkill();
            SkillButtons.currentSkill = 1;
        }

        /// <summary>
        /// Shotgun: the agent is halted with a stopping distance of 100 and a destination on
        /// itself, and stays busy for 0.6 s.
        /// </summary>
        public override void MySkill3(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                SkillButtons.currentSkill = 1;
                this.deselect = true;
                currentSkill = 0;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }

            currentSkill = 0;
            nave.stoppingDistance = 100f;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            ShotgunSkill();
            StartCoroutine(EndskillIE(0.6f));
            if (nave.enabled)
                nave.SetDestination(transform.position);
            SkillButtons.currentSkill = 1;
        }

        /// <summary>
        /// Improved critical; it cancels aiming without resetting the touch-field flag.
        /// </summary>
        public override void MySkill4(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                this.deselect = true;
                currentSkill = 0;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 0;
            ImprovedCritical();
            SkillButtons.currentSkill = 1;
        }

        /// <summary>
        /// Enters bazooka aiming with skill 5. Pressing while already aiming toggles: with deselect
        /// it cancels, otherwise it re-enters. When busy it still enters aiming, but the skill
        /// button is left selected.
        /// </summary>
        public override void MySkill5(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                if (deselect)
                {
                    SkillButtons.currentSkill = 1;
                    skills = false;
                    morteroRange.SetActive(false);
                    MouseMovement.Instance.isOnliTouchField = false;
                    currentSkill = 0;
                    return;
                }
            }
            if (cantSkills)
            {
                nexState = GunnerState.Mortero;
                currentSkill = 5;
                currentState = GunnerState.Mortero;
                morteroRange.SetActive(true);
                MouseMovement.Instance.isOnliTouchField = true;
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            else
            {
                currentSkill = 5;
                currentState = GunnerState.Mortero;
                morteroRange.SetActive(true);
                MouseMovement.Instance.isOnliTouchField = true;
                SkillButtons.currentSkill = 1;
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
        }

        public override void MySkill6(Transform target, bool isAlly = false, bool deselect = false)
        {

            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                if (deselect)
                {
                    SkillButtons.currentSkill = 1;
                    skills = false;
                    morteroRange.SetActive(false);
                    MouseMovement.Instance.isOnliTouchField = false;
                    currentSkill = 0;
                    return;
                }
            }
            // When busy, only currentSkill becomes 6; FixedUpdate then switches to Mortero through
            // ToNexState on its next step.
            if (cantSkills)
            {
                nexState = GunnerState.Mortero;
                currentSkill = 6;
                morteroRange.SetActive(true);
                MouseMovement.Instance.isOnliTouchField = true;
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            else
            {
                currentSkill = 6;
                currentState = GunnerState.Mortero;
                morteroRange.SetActive(true);
                MouseMovement.Instance.isOnliTouchField = true;
                SkillButtons.currentSkill = 1;
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
        }


        /// <summary>
        /// Targeted skills 7, 8, 10 and 12 set currentSkill and the Skills state, and FixedUpdate
        /// casts through ActionSkill and SkillManager. Ally targets are refused. When busy, 7 is
        /// queued and resumes through ToNexState after EndskillIE.
        /// </summary>
        public override void MySkill7(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                morteroRange.SetActive(false);
            }
            if (isAlly)
                return;

            if (cantSkills)
            {
                nexState = GunnerState.Skills;
                currentSkill = 7;
                return;
            }
            // A tapped target replaces the current one. Without one there must already be a
            // non-allied target.
            if (target != null)
            {
                MarckmarkingHandler(target);
            }
            else
            {
                if (!isTargetAtatck)
                    return;
                if (Isally)
                    return;
            }

            if (isConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                gunnerFX.EndConquer();
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 7;
            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            currentState = GunnerState.Skills;
            SkillButtons.currentSkill = 1;
        }

        /// <summary>
        /// Same flow as skill 7 for the charged bolt, and the agent is also stopped in place.
        /// </summary>
        public override void MySkill8(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                morteroRange.SetActive(false);
            }
            if (isAlly)
                return;
            if (cantSkills)
            {
                nexState = GunnerState.Skills;
                currentSkill = 8;
                return;
            }
            if (target != null)
            {
                MarckmarkingHandler(target);
            }
            else
            {
                if (!isTargetAtatck)
                    return;
                if (Isally)
                    return;
            }

            if (isConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                gunnerFX.EndConquer();
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 8;
            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            currentState = GunnerState.Skills;
            nave.SetDestination(transform.position);
            SkillButtons.currentSkill = 1;
        }

        /// <summary>
        /// Gun nova is cast on the spot: the agent halts and the gunner stays busy for 0.75 s.
        /// </summary>
        public override void MySkill9(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                currentSkill = 0;
                this.deselect = true;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 0;
            nave.stoppingDistance = 100f;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            skills = true;
            StartCoroutine(EndskillIE(0.75f));
            GunNovaSkill();
            targetPosition = transform.position;
            nave.SetDestination(targetPosition);
            SkillButtons.currentSkill = 1;
            UIManager.Instance.DeselectSkills(2);
        }

        /// <summary>
        /// Aerial shots. A null target also cancels any aim before the cantSkills check, and a busy
        /// gunner refuses rather than queues.
        /// </summary>
        public override void MySkill10(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                morteroRange.SetActive(false);
            }
            if (isAlly)
                return;
            if (currentState == GunnerState.Mortero || target == null)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                this.deselect = true;
                currentSkill = 0;
                return;
            }
            if (target != null)
            {
                MarckmarkingHandler(target);
            }
            else
            {
                if (!isTargetAtatck)
                    return;
                if (Isally)
                    return;
            }

            if (isConquer)
            {
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
                isConquer = false;
            }
            currentSkill = 10;
            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            UIManager.Instance.DeselectSkills(2);
            currentState = GunnerState.Skills;
            SkillButtons.currentSkill = 1;
        }

        /// <summary>
        /// Sniper toggle. Deselect leaves sniper mode and returns the crosshair and camera to the
        /// gunner. Otherwise the agent halts and SniperSkill starts the mode; cantSkills simply
        /// ignores the press.
        /// </summary>
        public override void MySkill11(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                currentState = GunnerState.Idle;
                sniperTarget.position = transform.position;
                sniperTarget.parent = transform;
                myCam.SetTarget(transform);
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero || target == null)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                morteroRange.SetActive(false);
                MouseMovement.Instance.isOnliTouchField = false;
            }
            if (cantSkills)
                return;
            if (isConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                gunnerFX.EndConquer();
            }
            currentSkill = 0;
            nave.stoppingDistance = 100f;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            targetPosition = transform.position;
            nave.SetDestination(targetPosition);
            SkillButtons.currentSkill = 1;
            SniperSkill();

        }

        /// <summary>
        /// Sticky bomb. Unlike 7, 8 and 10, a null target goes on with whatever target is current.
        /// </summary>
        public override void MySkill12(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                UIManager.Instance.DeselectSkills(2);
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                currentSkill = 0;
                skills = false;
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            if (isAlly)
                return;
            if (cantSkills)
            {
                nexState = GunnerState.Skills;
                currentSkill = 12;
                return;
            }
            if (target != null)
            {
                MarckmarkingHandler(target);
            }
            if (isConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 12;
            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            currentState = GunnerState.Skills;
            SkillButtons.currentSkill = 1;
        }

        /// <summary>
        /// Explosive bullets, self-cast through the same instant-skill pattern.
        /// </summary>
        public override void MySkill13(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                currentSkill = 0;
                this.deselect = true;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 0;
            ExplosiveBullets();
            SkillButtons.currentSkill = 1;
            UIManager.Instance.DeselectSkills(2);
        }

        /// <summary>
        /// EMP bullets, self-cast through the same instant-skill pattern.
        /// </summary>
        public override void MySkill14(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                currentSkill = 0;
                this.deselect = true;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 0;
            EMPBullets();
            SkillButtons.currentSkill = 1;
            UIManager.Instance.DeselectSkills(2);
        }

        /// <summary>
        /// Hallow bullets, self-cast through the same instant-skill pattern.
        /// </summary>
        public override void MySkill15(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                currentSkill = 0;
                this.deselect = true;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 0;
            HallowBullets();
            SkillButtons.currentSkill = 1;
            UIManager.Instance.DeselectSkills(2);
        }

        /// <summary>
        /// Stunning bullets, self-cast through the same instant-skill pattern.
        /// </summary>
        public override void MySkill16(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == GunnerState.Skills)
                    nexState = GunnerState.Idle;
                currentSkill = 0;
                return;
            }
            if (currentState == GunnerState.Mortero)
            {
                UIManager.Instance.DeselectSkills(2);
                currentState = GunnerState.Idle;
                skills = false;
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            if (cantSkills)
            {
                currentSkill = 0;
                this.deselect = true;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = GunnerState.Idle;
                gunnerFX.EndConquer();
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }
            currentSkill = 0;
            StunningBullets();
            SkillButtons.currentSkill = 1;
            UIManager.Instance.DeselectSkills(2);
        }



        #endregion

        #region Alteration_States
        /// <summary>
        /// Being pulled: movement, the agent and the transform sender stop, state 25 is sent, and
        /// EndAlterateState restores control after 0.6 s.
        /// </summary>
        public override void ComeHere()
        {
            Debug.Log("Grapple....    ddddd");
            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
            if (currentState != GunnerState.Stun)
                currentState = GunnerState.AlteredState;
            ArenaNetManager.Instance.SendAnimationState(25, 0);
            SendMove(0);
            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);

            nave.enabled = false;
            transformSender.enabled = false;
            gunnerAnimControl.SetTrigger(HashIDs.Instance.grappleR);
            StartCoroutine("EndAlterateState", 0.6f);
        }

        /// <summary>
        /// Repeated knocks are ignored until EndAlterateState clears knockRecive. Stopping the
        /// pending coroutine by name first restarts the 0.6 s recovery from this knock.
        /// </summary>
        public override void KnockRecive()
        {
            Debug.Log("Golpe Knock....    dddddddddddddddddddddddddddd");
            if (knockRecive)
                return;
            StopCoroutine("EndAlterateState");
            if (currentState != GunnerState.Stun)
                currentState = GunnerState.AlteredState;
            knockRecive = true;
            SendMove(0);
            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);
            gunnerAnimControl.SetTrigger(HashIDs.Instance.sKnockG);
            nave.enabled = false;
            transformSender.enabled = false;
            ArenaNetManager.Instance.SendAnimationState(9, 0);
            StartCoroutine("EndAlterateState", 0.6f);
        }
        public override void ToIdle()
        {
            currentState = GunnerState.Idle;
            nave.SetDestination(transform.position);
            nave.stoppingDistance = 100f;

        }

        /// <summary>
        /// Slots claimed by DurationCoolDown are handled there. Others store an end time at index
        /// skill minus 1, for skill 1–16, and skill 0 is ignored. Skill 3 with 6 s at Time.time 50
        /// gives coolDowns[2] = 56.
        /// </summary>
        public override void CoolDown(float cooldown, int skill)
        {
            Debug.Log("Cooldown 1: " + skill + " " + cooldown);
            float nextCoolDown = cooldown;
            if (DurationCoolDown(skill, nextCoolDown))
                return;
            if (skill == 0 || skill > coolDowns.Length)
                return;
            coolDowns[skill - 1] = Time.time + nextCoolDown;
        }

        /// <summary>
        /// Skills 1, 3, 4, 5, 6, 9, 10 and 11 are ignored. Others store an end time at index skill
        /// itself, so skill 7 writes coolDowns[7] and only skills up to 15 fit the 16 slots.
        /// </summary>
        public override void SetCoolDown(int skill, float cooldown)
        {
            Debug.Log("Setttt!!!!  Skill: " + skill + " Cold: " + cooldown);
            float nextCoolDown = cooldown;
            if (skill == 9)
                return;
            if (skill == 1 || skill == 3 || skill == 4 || skill == 5 || skill == 6 || skill == 10)
                return;
            if (skill == 11)
                return;
            coolDowns[skill] = Time.time + nextCoolDown;
        }

        /// <summary>
        /// StopAllCoroutines cancels pending EndskillIE and similar timers before DeadDelay starts,
        /// so the replayed death trigger survives. Skill 11 plays _LastHitD first, and _dead
        /// follows 0.25 s later in every case. The object is destroyed after 2.75 s.
        /// </summary>
        public override void Dead(int skill)
        {
            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);
            deadAnim = true;
            base.Dead(skill);
            StopAllCoroutines();
            Destroy(gameObject, 2.75f);
            StartCoroutine(DeadDelay());
            if (targetAttack != null)
            {
                targetAttack.SendMessage("Apagar");
                targetAttack = null;
            }
            timeALState = Time.time;
            currentState = GunnerState.AlteredState;
            timeALState = Time.time;
            if (nave.enabled)
                nave.SetDestination(transform.position);
            nave.enabled = false;
            transformSender.enabled = false;
            if (skill == 11)
                gunnerAnimControl.SetTrigger(HashIDs.Instance._LastHitD);
            else
                gunnerAnimControl.SetTrigger(HashIDs.Instance._dead);
        }

        /// <summary>
        /// Slots are zero-based while the UI counts from 1, so slot 0 is shown as button 1.
        /// </summary>
        void SetCoolDowwnP(int skill, float cooldown)
        {
            UIManager.Instance.DesblocTheSkill(skill);
            UIManager.Instance.CoolDownShow(skill + 1, cooldown, true);
            coolDowns[skill] = Time.time + cooldown;
        }


        /// <summary>
        /// Waits in 0.1 s steps until duration is reached: 0.35 gives four waits, about 0.4 s.
        /// </summary>
        IEnumerator Shake(float duration)
        {

            for (float i = 0.0f; i < duration; i += 0.1f)
            {
                yield return new WaitForSeconds(0.1f);

            }
        }

        /// <summary>
        /// After du seconds it clears isAttack and replays a queued move or attack. Nothing is
        /// replayed while a skill is still running.
        /// </summary>
        IEnumerator EndAttack(float du = 0.75f)
        {
            yield return new WaitForSeconds(du);

            isAttack = false;
            if (nexState == GunnerState.Move && !skills)
            {
                targetAttack = null;
                nexState = GunnerState.Idle;
                currentState = GunnerState.Move;
                nave.speed = speedRun;
                nave.acceleration = 25f;
                nave.stoppingDistance = 0;
                nave.destination = nexTouch;
                targetPosition = nexTouch;
            }

            if (nexState == GunnerState.Attack && !skills)
            {
                nexState = GunnerState.Idle;
                AttackTime = 0;
                nave.speed = speedRun;
                nave.acceleration = 25f;
                nave.stoppingDistance = 0;
                currentState = GunnerState.Attack;
                targetAttack = nexTarget;
            }
        }

        /// <summary>
        /// Stun, altered states and death have their own recovery, so the timer leaves them alone.
        /// AttackTime 5 lets the next basic shot fire at once once Time.time passes 5.58. The final
        /// ToNexState resumes a skill queued during the busy period.
        /// </summary>
        IEnumerator EndskillIE(float du = 0.5f)
        {
            yield return new WaitForSeconds(du);
            if (deadAnim || currentState == GunnerState.Stun || currentState == GunnerState.AlteredState)
                yield break;
            skills = false;
            AttackTime = 5;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            nave.stoppingDistance = 0;
            currentState = GunnerState.Idle;
            currentState = ToNexState;
        }

        IEnumerator EndAlterateState(float du)
        {
            yield return new WaitForSeconds(du);
            // knockRecive is cleared before the stun check so a new knock can be taken even when
            // this recovery stops early.
            knockRecive = false;
            if (currentState == GunnerState.Stun || deadAnim)
                yield break;
            isConquer = false;
            knockRecive = false;
            skills = false;
            isFlameTower = false;
            nave.enabled = true;
            transformSender.enabled = true;
            skills = false;
            AttackTime = 5;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            nave.stoppingDistance = 0;
            currentState = GunnerState.Idle;

            currentState = ToNexState;
        }

        /// <summary>
        /// Sends the conquer request 0.15 s after the animation, only if a target still exists
        /// then.
        /// </summary>
        IEnumerator DelayToConquer()
        {
            yield return new WaitForSeconds(0.15f);
            if (isTargetAtatck)
            {
                ISFSObject conquer = new SFSObject();
                conquer.PutInt("id", targetID);
                ArenaNetManager.Instance.ConquerCheckpoint(conquer);
            }
        }



        #endregion

        #region Aliases_Methods_Animations





        /// <summary>
        /// Bazooka effect message, 0.45 s after starting, like ShotBazooka.
        /// </summary>
        IEnumerator ShotBarrage()
        {
            yield return new WaitForSeconds(0.45f);
            ISFSObject startskill2 = new SFSObject();
            startskill2.PutInt("h", 5);
            startskill2.PutFloat("x", bazookaTarget.x);
            startskill2.PutFloat("z", bazookaTarget.z);
            ArenaNetManager.Instance.SpecialSkills(startskill2);
        }

        /// <summary>
        /// Lowers the agent from 5.5 in 0.5 steps every 0.025 s (5.5, 5.0, … 0.5) and breaks once
        /// under 0.1. That takes about 12 waits, 0.3 s. skills holds the gunner busy until it ends.
        /// </summary>
        IEnumerator ToFloor()
        {
            skills = true;
            float ToFloor = 1.1f;
            while (nave.baseOffset > 0f)
            {
                yield return new WaitForSeconds(0.025f);
                nave.baseOffset = ToFloor * 5;
                if (nave.baseOffset < 0.1f)
                    break;
                ToFloor -= 0.1f;
            }
            nave.baseOffset = 0;
            skills = false;
            isFlameTower = false;
            Debug.Log("One the floor");
        }


        /// <summary>
        /// After 5 s the buttons unlock and slot 11's cached time starts its cooldown, shown as
        /// skill 12.
        /// </summary>
        IEnumerator StickyBombCD()
        {
            yield return new WaitForSeconds(5);
            UIManager.Instance.DesBlockSkillsButton(true);
            UIManager.Instance.CoolDownShow(12, coolDownscache[11], true);
            coolDowns[11] = Time.time + coolDownscache[11];
            coolDownscache[11] = 0;
        }

        IEnumerator DeadDelay()
        {
            yield return new WaitForSeconds(0.25f);
            gunnerAnimControl.SetTrigger(HashIDs.Instance._dead);
        }
        #endregion

        #region AnimationCallback

        void StartTH()
        {

        }

        /// <summary>
        /// Starts slot 0's cooldown from the cached value and clears the cache.
        /// </summary>
        void TH()
        {
            Debug.Log("end rate Attack: " + attackRate);
            SetCoolDowwnP(0, coolDownscache[0]);
            coolDownscache[0] = 0;
        }

        /// <summary>
        /// Enters flame tower mode; an active mortar aim's ring and touch field are switched off
        /// first.
        /// </summary>
        void StartFT()
        {
            if (currentState == GunnerState.Mortar)
            {
                MouseMovement.Instance.isOnliTouchField = false;
                morteroRange.SetActive(false);
            }
            isFlameTower = true;
            currentState = GunnerState.FlameTower;
            gunnerAnimControl.SetBool(HashIDs.Instance.skillHash[1], true);
        }

        /// <summary>
        /// Leaves flame tower and frees skills. The buttons unlock only if not silenced, and a stun
        /// keeps its state.
        /// </summary>
        void FT()
        {
            isFlameTower = false;
            skills = false;
            gunnerAnimControl.SetBool(HashIDs.Instance.skillHash[1], false);
            if (!silence)
                UIManager.Instance.DesBlockSkillsButton(true);
            if (currentState != GunnerState.Stun)
                currentState = ToNexState;
        }
        void StartIC()
        {

        }

        void IC()
        {
        }

        /// <summary>
        /// Silences and blocks shots and skill buttons until NS.
        /// </summary>
        void StartNS()
        {
            Debug.Log("start NO SHOTS ALLOWED");
            silence = true;
            noShotsAllowed = true;
            UIManager.Instance.BlockSkillsButton(true);
        }

        void NS()
        {
            Debug.Log("end NO SHOTS ALLOWED");
            noShotsAllowed = false;
            silence = false;
            UIManager.Instance.DesBlockSkillsButton(true);
        }

        /// <summary>
        /// Starts aerial shots. AttackTime is set 0.15 s in the past, so the first shot comes 0.43
        /// s in instead of 0.58.
        /// </summary>
        void StartAS()
        {
            Debug.Log("AEREAL SHOTS!!!");
            currentState = GunnerState.AerialShot;
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[9]);
            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);
            AttackTime = Time.time - 0.15f;
            isAerealShots = true;
            StartCoroutine(EndskillIE(0.5f));
            UIManager.Instance.DeselectSkills(2);
            UIManager.Instance.BlockSkillsButton(true);
        }

        /// <summary>
        /// Ends aerial shots and starts ToFloor. The state ends as Idle, and slot 9's cached time
        /// becomes its cooldown, shown as skill 10.
        /// </summary>
        void AS()
        {
            isAerealShots = false;
            Debug.Log("AEREAL SHOTS!!! End");
            currentState = GunnerState.Attack;
            if (!isTargetAtatck)
                currentState = GunnerState.Idle;
            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
            StartCoroutine(ToFloor());
            if (!silence)
                UIManager.Instance.DesBlockSkillsButton(true);
            currentState = GunnerState.Idle;
            UIManager.Instance.CoolDownShow(10, coolDownscache[9], true);
            coolDowns[9] = Time.time + coolDownscache[9];
        }

        /// <summary>
        /// Enters sniper mode. Without a target the camera follows the free crosshair in the Sniper
        /// state; with one, the camera follows the target and the state is Attack.
        /// </summary>
        void StartSP()
        {
            isSniperActie = true;
            nave.SetDestination(transform.position);
            gunnerAnimControl.SetTrigger(HashIDs.Instance.sniperShoot);
            MouseMovement.Instance.TouchMoveCamera = true;
            sniperTarget.parent = null;
            myCam.SetTarget(sniperTarget);
            gunnerAnimControl.SetBool(HashIDs.Instance.SniperPosition, true);
            currentState = GunnerState.Sniper;
            if (isTargetAtatck)
            {
                MouseMovement.Instance.TouchMoveCamera = false;
                myCam.SetTarget(targetAttack);
                currentState = GunnerState.Attack;
                return;
            }
        }

        /// <summary>
        /// Leaves sniper mode: the crosshair returns to the gunner, the camera follows the gunner
        /// and the target is released.
        /// </summary>
        void SP()
        {
            Debug.Log("end rate Attack: " + attackRate);
            isSniperActie = false;
            MouseMovement.Instance.TouchMoveCamera = false;
            sniperTarget.position = transform.position;
            sniperTarget.parent = transform;
            myCam.SetTarget(transform);
            gunnerAnimControl.SetBool(HashIDs.Instance.SniperPosition, false);
            if (isTargetAtatck)
            {
                targetAttack.SendMessage("Apagar");
                targetAttack = null;
            }
            currentState = GunnerState.Idle;
        }

        void StartEB()
        {
        }
        void EB()
        {
        }
        void StartEM()
        {
        }
        void EM()
        {
        }
        /// <summary>
        /// Only deselects skill 15 in the UI.
        /// </summary>
        void StartHB()
        {
            UIManager.Instance.DeseceltTheSkill(15);
        }
        void HB()
        {
        }
        void StartSN()
        {
        }
        void SN()
        {
        }

        #region Altered_States
        /// <summary>
        /// Enters stun: a charging bolt is cancelled, skill button 4 falls back to 1, and the agent
        /// is halted and disabled.
        /// </summary>
        void StartST()
        {
            currentState = GunnerState.Stun;
            if (isChargeBolt)
            {
                isChargeBolt = false;
                skills = false;
            }
            if (SkillButtons.currentSkill == 4)
                SkillButtons.currentSkill = 1;
            Debug.Log("stunn: " + Time.time);
            SendMove(0);
            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);
            if (nave.enabled)
            {
                nave.SetDestination(transform.position);
                nave.enabled = false;
            }
            lastState = currentState;
            gunnerAnimControl.SetTrigger(HashIDs.Instance.stun);
        }


        /// <summary>
        /// Ends a stun unless dying: the agent, sender and flags are restored and the pending skill
        /// resumes through ToNexState.
        /// </summary>
        void ST()
        {
            Debug.Log("End stun: " + Time.time);
            if (deadAnim)
                return;
            nave.enabled = true;
            skills = false;
            isFlameTower = false;
            transformSender.enabled = true;
            isConquer = false;
            nave.stoppingDistance = 0;
            AttackTime = 0;
            currentState = GunnerState.Idle;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            nave.SetDestination(transform.position);
            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
            currentState = ToNexState;

        }


        /// <summary>
        /// Silence clears the pending skill and cancels aiming, a charging bolt and sniper mode.
        /// Leaving sniper mode also sends state 7 with 2.
        /// </summary>
        void StartSI()
        {
            if (SkillButtons.currentSkill == 4)
                SkillButtons.currentSkill = 1;
            silence = true;
            currentSkill = 0;
            skills = false;
            MouseMovement.Instance.isOnliTouchField = false;
            if (currentState == GunnerState.Mortero)
            {
                currentState = GunnerState.Idle;
                skills = false;
                morteroRange.SetActive(false);
            }
            if (isChargeBolt)
            {
                isChargeBolt = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                currentState = isTargetAtatck ? GunnerState.Attack : GunnerState.Idle;
            }
            if (currentState == GunnerState.Sniper)
            {
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                currentState = GunnerState.Idle;
                sniperTarget.position = transform.position;
                sniperTarget.parent = transform;
                myCam.SetTarget(transform);
                gunnerAnimControl.SetBool(HashIDs.Instance.SniperPosition, false);
                ArenaNetManager.Instance.SendAnimationState(7, 2);
            }
        }


        void SI()
        {
            silence = false;
        }

        /// <summary>
        /// Disconnect acts like a stun with the audio snapshot changed; DC restores both.
        /// </summary>
        void StartDC()
        {
            currentState = GunnerState.Stun;
            if (SkillButtons.currentSkill == 4)
                SkillButtons.currentSkill = 1;
            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
            AudioMixerManager.Instance.SnapshotToCriticalHeal(0.35f);
            SendMove(0);
            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0);
            lastState = currentState;
            gunnerAnimControl.SetTrigger(HashIDs.Instance.disconnect);
            nave.enabled = false;
        }


        /// <summary>
        /// Restores movement, audio and flags, returns to lastState, then lets ToNexState pick the
        /// next state.
        /// </summary>
        void DC()
        {
            nave.enabled = true;
            transformSender.enabled = true;
            AudioMixerManager.Instance.SnapshotToSnapshot(0.75f);
            skills = false;
            isFlameTower = false;
            isConquer = false;
            AttackTime = 0;
            nave.speed = speedRun;
            nave.acceleration = 25f;
            nave.stoppingDistance = 0;
            nave.SetDestination(transform.position);
            currentState = lastState;
            lastState = GunnerState.Idle;
            nave.SetDestination(transform.position);
            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
            currentState = ToNexState;
        }
        void StartCB()
        {
        }



        void CB()
        {
        }
        void StartSB()
        {
        }

        #endregion

        #endregion
    }
}
