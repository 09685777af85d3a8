using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.AI;
using Sfs2X.Entities.Data;

namespace Bravavia.Arena
{
    /// <summary>
    /// Sealed AvatarArena subclass for avatar type 1. Every target query below (type string, id,
    /// ally flag, life) goes through whichever of NetPlayers, CheckpointTurret or TurretsControl
    /// the target carries, checked in that order.
    /// </summary>
    public sealed class Striker : AvatarArena
    {
        // Variables
        NavMeshAgent nave;
        /// <summary>
        /// Filled in Start. Every parameter and trigger is addressed through hashes on
        /// HashIDs.Instance, not through string names.
        /// </summary>
        Animator StrikerAnimC;
        //1° => Atacar torreta/ avatar
        //2° => Mover
        //3° => buscar Torreta
        private StrikerState currentState = StrikerState.Idle;
        /// <summary>
        /// Holds a request that arrived while a skill or stun was locking the avatar. EndskillIE
        /// consumes Move and Attack. Each MySkill deselect turns a pending Skills back into Idle.
        /// </summary>
        private StrikerState nexState = StrikerState.Idle;

        /// <summary>
        /// Ground point of a move click made during a skill cast. EndskillIE turns it into the
        /// agent destination and targetPosition once the lock ends with nexState set to Move.
        /// </summary>
        private Vector3 nexTouch = Vector3.zero;	//Siguiente click


        /// <summary>
        /// Marker prefab spawned by MiMove at every move click, raised 0.1 units above the clicked
        /// point and destroyed after 1.5 s.
        /// </summary>
        [SerializeField] private GameObject touchPoint;
        /// <summary>
        /// Range ring. Its X and Y scale is always set to radius * 2 - 0.55, so a radius of 3 gives
        /// 5.45. FixedUpdate shows it only while currentSkill is 5, 7 or 10, and this overrides the
        /// SetActive calls made elsewhere.
        /// </summary>
        [SerializeField] private GameObject myRingRange;

        /// <summary>
        /// Turned off whenever the avatar's position is driven by something other than the agent
        /// (SetNave, knock, grapple, stun, disconnect, death). EndAlterateState, ST, DC and EndLeap
        /// turn it back on.
        /// </summary>
        private NetworkTransformSender transformSender;

        // Limites de layer para la busqueda de torreta por parte del avatar
        private int obstacleLAyer = (1 << 15);

        /// <summary>
        /// Serialized, so a value set in the Inspector replaces the 0.4 default.
        /// </summary>
        [SerializeField]
        //Tiempo de preparacion de la animacion de ataque
        private float PrepTimeAttack = 0.4f;

        /// <summary>
        /// Length of the window opened by AttackAnim. While it is open, ActionAttack stops
        /// re-targeting the agent onto a target that is out of reach.
        /// </summary>
        [SerializeField]
        private float timeAttackAn = 0.45f;
        /// <summary>
        /// Flips on every basic hit in SendAttack. It starts false, so the first hit sends msg 6
        /// with the _attack2 trigger, the second sends msg 2 with _attack, and the two then
        /// alternate.
        /// </summary>
        private bool attacklLVl;

        /// <summary>
        /// Replaced in Start by 11 slots. Slot n - 1 holds the Time.time at which skill n may be
        /// used again, and a MySkill refuses to cast while its slot is still ahead of Time.time.
        /// </summary>
        private float[] coolDowns = new float[] { };

        //Tiempo de busqueda de torretas
        private float timetosearch = 0f;

        // Limite de rotacion de avatar
        private const float m_StationaryTurnSpeed = 1080f;
        /// <summary>
        /// Both turn speeds are 1080, so the Lerp in Rotate returns 1080 whatever forwardAmount is.
        /// </summary>
        private const float m_MovingTurnSpeed = 1080f;

        //Distancia entre el avatarm y el target
        private const float meleeAttackRange = 2f;
        private float lastdistance = 0f;

        /// <summary>
        /// Last animator speed that FixedUpdate sent. Network traffic therefore only happens when
        /// the speed has drifted by more than 0.25 from this value.
        /// </summary>
        private float lastSpeed = 0f;

        //Transform del target que se esta atacando
        private Transform targetAttack;

        //Ultimo target Atacado
        private Transform lastTarget;

        //Siguiente target Atacado
        private Transform nexTarget;

        //Tiempo para atatcar/ Cada cuanto atatca el avatar
        private float AttackTime;

        //float fot animator
        private float velocityAnim;

        //Tiempo para efectr ataque
        private float timeAttack2;


        // skillls

        // Indica si la animacion Hit ha sido reproducida y el avatar esta listo para atacar
        private bool skills = false;

        // Indica la habilidad que se usara
        public int currentSkill = 0;
        /// <summary>
        /// Distance at which ActionSkill stops approaching and casts. It is 2 for the melee skills
        /// 1, 3, 8 and 9, and AbilityRange[n - 1] - 0.15 for 5, 7, 10 and 11.
        /// </summary>
        private float currentRangeSkill = 0f;

        // Cooldown de Desintegrations Blow
        private float desintegrationsBlowCD = 0f;

        // Cooldown de Rage
        private float rageCD = 0f;

        // Posicion de movimiento del avatar
        private Vector3 targetPosition;

        //Indica que la rage esta activa
        private bool rageActive = false;

        //Indica que el avatar no puede usar habilidades
        private bool silence = false;

        //Indica que el avatar esta aturdido
        private bool knockRecive = false;

        //Habilidad que engancha
        private bool isGrapple = false;

        //Indica si ya se envio el estado de pose de ataque
        private bool envio = false;

        //Referencia al Scripts de FX
        private StrikerParticlesFX strikerFX;

        // A referencia to the radio para dibujar el area de las habilidades
        public bool areaActive = false;

        // Indica si esta haciendo la habilidad de ultimo golpe
        private bool isDesintegrationsBlow = false;

        // Alcanze maximo de las habilidades necesarias
        private float maximumHeightLeap = 0f;
        /// <summary>
        /// Backing store for maximumRangeNormalAttack, which never lets it exceed meleeAttackRange
        /// (2). ConquerActions uses it as the stand-off distance from a checkpoint.
        /// </summary>
        private float rangeNormaAttack = 0f;
        /// <summary>
        /// Backing store for the attackRate override.
        /// </summary>
        private float timeRateAttack = 0f;
        /// <summary>
        /// Running speed. Every state change writes it back into nave.speed, which also undoes the
        /// 45 set by LastHitTrack. The speed setter keeps it between 3 and 10.
        /// </summary>
        private float speedRun = 3.1f;

        // Referencia al area de la habilidad rage de curacion
        private float strikerRange = 0f;

        //Posicion del ultimo hit realizado por otro avatar
        private Vector3 positionLastHit = Vector3.zero;

        //Indica si el avatar esta reproduciendo la animacion de muerte
        private bool deadAnim = false;

        // Use this for initialization
        private void Awake()
        {
            // Fetched in Awake rather than Start because the speed setter writes nave.speed. A
            // value pushed through that setter after Awake but before Start then reaches a valid
            // agent.
            nave = GetComponent<NavMeshAgent>();
        }
        void Start()
        {
            // The remaining components are fetched here. Anything that uses the animator, the FX
            // or the sender must not run before Start.
            StrikerAnimC = GetComponent<Animator>();
            strikerFX = GetComponent<StrikerParticlesFX>();
            transformSender = GetComponent<NetworkTransformSender>();

            // Eleven slots, one per MySkill. All start at 0, so every skill is off cooldown at
            // spawn.
            coolDowns = new float[11];

            skills = false;
            rageActive = false;
            knockRecive = false;

            // Skill button 10 stays hidden until AddIDList records an id, and RemoveIDList hides
            // it again when the list empties.
            UIManager.Instance.GetSkillButton(10).SetActive(false);
            
            // Copies half of strikerRange as it stands when Start runs (0 unless range was set
            // earlier). The range setter does not update strikerFX later.
            strikerFX.Range = strikerRange / 2;

            // An AttackTime of 0 makes the 0.69 s gate in ActionAttack pass at once, so the first
            // swing at a new target is never delayed.
            AttackTime = 0f;
            AttackTime = 0;
            // Speed, acceleration 25 and stopping distance 0 form the "ready to move" agent setup
            // that nearly every state transition below reapplies.
            nave.speed = speedRun;
            nave.acceleration = 25;
            nave.stoppingDistance = 0;
        }


        // Control de Animacion

        void Attack2()
        {
        }

        /// <summary>
        /// Runs one decision per physics step in a fixed order: camera zoom, a full stop while
        /// dead, stunned or altered, the pending grapple message, animation speed sync, the
        /// allied-checkpoint shortcut, attack pose sync, ring visibility, and finally the per-state
        /// switch.
        /// </summary>
        void FixedUpdate()
        {
            bool canZoom;
            if (SkillButtons.Intance.isZoon)
            {
                canZoom = true;
            }
            else
            {
                canZoom = false;
            }

            // Orthographic size eases toward 9 while zoom is on and toward 6 otherwise. With a
            // 0.02 s step the Lerp factor is 0.2, so going from 6 toward 9 the first step lands at
            // 6.6 and the next at 7.08.
            float targetSize = canZoom ? 9 : 6;

            if (Camera.main != null)
                Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, targetSize, 10f * Time.deltaTime);

            // Nothing below runs in these three states, not even the grapple send or the speed
            // sync. The states are left only through coroutines or the ST/DC event methods.
            if (deadAnim || currentState == StrikerState.Stun || currentState == StrikerState.AlteredState)
            {
                return;
            }

            // isGrapple is set by GrappleSkill. The effect message with h 10 goes out on the first
            // unblocked step after the cast and is then cleared, so it is sent only once per
            // grapple.
            if (isGrapple)
            {
                ISFSObject data = new SFSObject();
                data.PutInt("h", 10);
                data.PutInt("id", targetID);
                data.PutUtfString("tp", TargetAttackTipe);

                ArenaNetManager.Instance.SpecialSkills(data);
                isGrapple = false;
            }

            //es para saber cuando activar aileria y cuando desactivarla
            float speedF = (StrikerAnimC.GetFloat(HashIDs.Instance._speed));
            // Sends animation channel 1 only when the animator speed has changed by more than 0.25
            // since the last send. Values under 0.2 are forced to 0 and the rest are floored, so
            // 1.7 is sent as 1 and 0.15 as 0.
            if (Mathf.Abs(lastSpeed - speedF) > .25f && currentState != StrikerState.AlteredState)
            { //Manda mensajes cuando alcanza cierta velicidad


                //Animacion de correr si velocidad es mayo a 1.9 manda 0 0 si no manda 0 1
                if (speedF < 0.2F)
                {
                    speedF = 0;
                }
                SendMove(Mathf.FloorToInt(speedF));
                lastSpeed = speedF;
            }

            //Impide que cuando se busque una torreta aliada
            if (TargetAttackTipe.Equals("cp") && Isally == true && currentState != StrikerState.Conquer && nexState == StrikerState.Idle && !skills)
            {
                // targetAttack is non-null here, because TargetAttackTipe returns "cp" only for a
                // held CheckpointTurret, and && stops before Isally is read otherwise. A full
                // allied checkpoint ends the step. A checkpoint that is not full switches to
                // Conquer, and the switch runs from the next step.
                if (targetAttack.GetComponent<CheckpointTurret>().IsFull == true)
                {
                    return;
                }
                else
                    currentState = StrikerState.Conquer;

                nave.speed = speedRun;
                nave.acceleration = 25;
                nave.stoppingDistance = 0f;
                return;
            }


            // envio records what was last sent, so the attack pose is sent as (0,1) only on the
            // first step with a target. It is sent as (0,2), together with the _endAttack trigger,
            // only on the first step without one.
            if (isTargetAtatck)
            {
                if (!envio)
                {
                    envio = true;
                    StrikerAnimC.SetBool(HashIDs.Instance.AttackPose, true);
                    ArenaNetManager.Instance.SendAnimationState(0, 1);
                }
            }
            else if (envio)
            {
                envio = false;
                StrikerAnimC.SetBool(HashIDs.Instance.AttackPose, false);
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                ArenaNetManager.Instance.SendAnimationState(0, 2);
            }


            // Ring visibility is re-derived every step from currentSkill, so any SetActive made
            // between steps for other skill numbers is overwritten here.
            if (currentSkill == 10 || currentSkill == 5 || currentSkill == 7)
            {
                myRingRange.SetActive(true);
                areaActive = true;
            }
            else
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            switch (currentState)
            {
                //Idle
                case StrikerState.Idle:
                    // The animator speed is the squared agent velocity, so moving at 2 units/s
                    // writes 4. The same value is used in Move, Attack, Skills and Conquer.
                    velocityAnim = nave.velocity.sqrMagnitude;
                    StrikerAnimC.SetFloat(HashIDs.Instance._speed, velocityAnim);
                    //Cuando atatca un target es para redirigir
                    //Idle -> Attack
                    //Idle -> Skils
                    if (isTargetAtatck || currentSkill != 0)
                        currentState = currentSkill != 0 ? StrikerState.Skills : StrikerState.Attack;

                    // If the base layer is still in a state tagged Conquer1 when the avatar is not
                    // conquering, this sends (4,1) and fires _endAttack to pull the animation out.
                    // The same check repeats in Move and Attack.
                    if (StrikerAnimC.GetCurrentAnimatorStateInfo(0).IsTag("Conquer1"))
                    {
                        ArenaNetManager.Instance.SendAnimationState(4, 1);
                        StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                    }
                    break;
                //Moviendose
                case StrikerState.Move:

                    UIManager.Instance.SetMyTransform(transform.position);
                    velocityAnim = nave.velocity.sqrMagnitude;
                    StrikerAnimC.SetFloat(HashIDs.Instance._speed, velocityAnim);
                    //Manda IDle si alcanza el destino
                    UIManager.Instance.SetMyTransform(transform.position);
                    // Counts as arrived only when the agent has essentially stopped and is within
                    // 0.15 units of the clicked point. The stopping distance of 200 then keeps the
                    // parked agent from moving toward any destination it is still holding.
                    if (Mathf.Approximately(velocityAnim, 0f) && Vector3.Distance(transform.position, targetPosition) < .15)
                    {
                        currentState = StrikerState.Idle;
                        StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);
                        nave.SetDestination(transform.position);
                        nave.stoppingDistance = 200;
                    }

                    //Si la habilidad Conquer que se inicio, termina el conquer
                    if (StrikerAnimC.GetCurrentAnimatorStateInfo(0).IsTag("Conquer1"))
                    {
                        ArenaNetManager.Instance.SendAnimationState(4, 1);
                        StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                    }
                    break;
                //Atacando
                case StrikerState.Attack:

                    //Si elige atacar otro target y se esta ejecutando una habilidad
                    //Attack -> skills
                    if (isTargetAtatck && currentSkill != 0)
                    {
                        currentState = StrikerState.Skills;
                        return;
                    }

                    UIManager.Instance.SetMyTransform(transform.position);
                    // If the target is lost, the avatar parks in Idle. Otherwise ActionAttack
                    // handles approach, facing and swings.
                    if (isTargetAtatck == false)
                    {
                        currentState = StrikerState.Idle;
                        StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);
                        nave.SetDestination(transform.position);
                        nave.stoppingDistance = 200;
                    }
                    else
                    {
                        velocityAnim = nave.velocity.sqrMagnitude;
                        StrikerAnimC.SetFloat(HashIDs.Instance._speed, velocityAnim);
                        ActionAttack();

                    }

                    //Si la habilidad Conquer que se inicio, termina el conquer
                    if (StrikerAnimC.GetCurrentAnimatorStateInfo(0).IsTag("Conquer1"))
                    {
                        ArenaNetManager.Instance.SendAnimationState(4, 1);
                        StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                    }
                    break;
                //Skills
                case StrikerState.Skills:
                    //Cuando alcanza el rango de la habilidad
                    //Skils -> Attack
                    if ((currentSkill == 2 || currentSkill == 4 || currentSkill == 6 || (currentSkill == 0 && skills == false)))
                    {
                        currentSkill = 0;
                        UIManager.Instance.DeselectSkills(2);
                        //deselecionar tooltip

                        currentState = isTargetAtatck ? StrikerState.Attack : StrikerState.Idle;
                        return;
                    }
                    UIManager.Instance.SetMyTransform(transform.position);

                    // With no target, the next state depends on speed. A squared velocity above
                    // 0.5 (about 0.71 units/s) keeps Move, and anything slower falls to Idle. The
                    // agent is re-enabled first if a skill had turned it off.
                    if (isTargetAtatck == false)
                    {
                        currentState = StrikerState.Idle;
                        if (nave.enabled == true)
                        {
                            currentState = nave.velocity.sqrMagnitude > .5f ? StrikerState.Move : StrikerState.Idle;
                            nave.stoppingDistance = 0;
                        }
                        else
                        {
                            nave.enabled = true;
                            currentState = nave.velocity.sqrMagnitude > .5f ? StrikerState.Move : StrikerState.Idle;
                            nave.stoppingDistance = 0;
                        }
                    }
                    else
                    {
                        velocityAnim = nave.velocity.sqrMagnitude;
                        StrikerAnimC.SetFloat(HashIDs.Instance._speed, velocityAnim);
                        ActionSkill();
                    }
                    break;
                //Leap
                case StrikerState.Leap:
                    // Leap and LastHit do no per-step work here. Leap still counts toward
                    // cantSkills.
                    break;
                //Stun
                case StrikerState.Stun:
                    if ((currentSkill == 2 || currentSkill == 4 || currentSkill == 6))
                    {
                        currentSkill = 0;
                        UIManager.Instance.DeselectSkills(2);
                        //deselecionar tooltip
                        return;
                    }
                    break;

                case StrikerState.AlteredState:
                    if ((currentSkill == 2 || currentSkill == 4 || currentSkill == 6))
                    {
                        currentSkill = 0;
                        UIManager.Instance.DeselectSkills(2);
                        //deselecionar tooltip
                        return;
                    }
                    break;

                //Indica si el Striker tiene que seguir a su objetivo para ser atacado por ultima vez
                case StrikerState.LastHit:
                    break;

                //Indica si el Striker tiene que conquistar un checkpoint
                case StrikerState.Conquer:

                    // Checks the checkpoint before moving. A full one ends the conquer, turns off
                    // its highlight and drops it as a target. One that is no longer allied ends
                    // the conquer but is kept, so Attack can hit it.
                    if (targetAttack != null)
                    {
                        if (targetAttack.GetComponent<CheckpointTurret>().IsFull)
                        {
                            currentState = StrikerState.Idle;

                            ArenaNetManager.Instance.SendAnimationState(4, 1);
                            StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);

                            strikerFX.EndConquer();
                            if (targetAttack != null)
                            {
                                targetAttack.SendMessage("Apagar");
                            }
                            targetAttack = null;
                            isConquer = false;
                            return;
                        }
                        else if (!Isally)
                        {
                            currentState = StrikerState.Attack;

                            ArenaNetManager.Instance.SendAnimationState(4, 1);
                            StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);

                            strikerFX.EndConquer();
                            
                            isConquer = false;
                            return;
                        }
                    }

                    UIManager.Instance.SetMyTransform(transform.position);
                    // A target that is not a checkpoint parks the agent. Only a checkpoint goes on
                    // to ConquerActions.
                    if (!isConquerCheckpoint)
                    {
                        StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);
                        nave.SetDestination(transform.position);
                        nave.stoppingDistance = 200;
                    }
                    else
                    {
                        velocityAnim = nave.velocity.sqrMagnitude;
                        StrikerAnimC.SetFloat(HashIDs.Instance._speed, velocityAnim);
                        ConquerActions();
                    }
                    break;
                default:
                    // Every named StrikerState has its own case, so this branch only handles
                    // values outside the enum. It resets to a parked Idle, then to Attack or
                    // Skills if a target is held. Skills 2, 4 and 6 are cleared first, as in the
                    // Skills case.
                    currentState = StrikerState.Idle;
                    StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);
                    nave.SetDestination(transform.position);
                    nave.stoppingDistance = 200;
                    if (isTargetAtatck)
                    {
                        if (currentSkill == 2 || currentSkill == 4 || currentSkill == 6)
                        {
                            currentSkill = 0;
                        }
                        currentState = currentSkill == 0 ? StrikerState.Attack : StrikerState.Skills;
                    }
                    break;
            }
        }

        //Controla si conquistra un checkpoint
        //El Nav mesh se encarga de desplazar al Striker
        //Si esta muy lejos se acerca,
        private void ConquerActions()
        {
            if (!isConquerCheckpoint)
            {
                return;
            }

            // The target is flattened to the avatar's own height, so distance and angle are
            // measured only in the horizontal plane.
            Vector3 Direccion = new Vector3(targetAttack.position.x, transform.position.y, targetAttack.position.z) - transform.position;
            Vector3 Forward = transform.forward;
            Vector3 posiTarget = new Vector3(targetAttack.position.x, transform.position.y, targetAttack.position.z);

            float angle = Vector3.Angle(Direccion, Forward);
            float distance = Vector3.Distance(transform.position, posiTarget);

            // The approach threshold uses range (strikerRange) plus 0.25. The destination is
            // rangeNormaAttack units back from the checkpoint along the line toward the avatar.
            // Example: avatar at (10,0,0), checkpoint at (0,0,0) and rangeNormaAttack 2 give the
            // destination (2,0,0).
            if (distance > range + 0.25f)
            {
                isConquer = false;

                Vector3 oppositeDirection = transform.position - posiTarget;
                oppositeDirection.Normalize();
                oppositeDirection *= rangeNormaAttack;

                posiTarget += oppositeDirection;

                nave.SetDestination(posiTarget);

            }
            else
            {
                nave.SetDestination(transform.position);

                // In reach, the avatar stops and turns until it faces within 20 degrees. isConquer
                // then guards a one-time start: animation state (10,1), the Conquer trigger, a
                // StartConquer message, and the server request sent 0.15 s later by
                // DelayToConquer.
                if (angle < 20f)
                {
                    if (!isConquer)
                    {
                        isConquer = true;
                        ArenaNetManager.Instance.SendAnimationState(10, 1);
                        StrikerAnimC.SetTrigger(HashIDs.Instance.Conquer);

                        SendMessage("StartConquer");
                        StartCoroutine(DelayToConquer());
                    }
                }
                else
                {
                    Rotate(true);
                }
            }
        }

        //Controla la maquina de estados cuado el Striker esta en estado de Ataque.
        //El Nav mesh se encarga de desplazar al Striker
        //Si esta muy lejos se acerca,
        //Si esta lo sufientemente cerca ataca
        private void ActionAttack()
        {
            // An allied target is never attacked. A checkpoint becomes a conquer. Any other ally
            // is simply abandoned in Idle, and targetAttack is kept.
            if (Isally == true)
            {
                if (TargetAttackTipe.Equals("cp"))
                {
                    currentState = StrikerState.Conquer;
                    nave.speed = speedRun;
                    nave.acceleration = 25;
                    nave.stoppingDistance = 0;
                }
                else
                {
                    AttackTime = 0;
                    nave.speed = speedRun;
                    nave.acceleration = 25;
                    currentState = StrikerState.Idle;
                    nave.SetDestination(transform.position);
                }
            }
            else if (isTargetAtatck == true)
            {
                // A target that has left the EPlayers layer is dropped, with its highlight turned
                // off, and the avatar returns to Idle.
                if (targetAttack.gameObject.layer != LayerMask.NameToLayer("EPlayers"))
                {
                    if (targetAttack != null)
                    {
                        targetAttack.SendMessage("Apagar");
                    }
                    targetAttack = null;

                    currentState = StrikerState.Idle;
                    return;
                }
                // No approach or swing while a skill is being cast.
                if (skills == true)
                    return;
                Vector3 Direccion = new Vector3(targetAttack.position.x, transform.position.y, targetAttack.position.z) - transform.position;
                Direccion.Normalize();
                Vector3 Forward = transform.forward;
                Vector3 posiTarget = new Vector3(targetAttack.position.x, transform.position.y, targetAttack.position.z);

                float angle = Vector3.Angle(Direccion, Forward);
                float distance = Vector3.Distance(transform.position, posiTarget);

                // Beyond 2 units the agent chases the target's live position. During the
                // attackAnim window the old destination is kept, so the avatar does not slide
                // while swinging.
                if (distance > meleeAttackRange)
                {
                    if (attackAnim == false)
                    {
                        nave.SetDestination(TargetAttack.position);
                    }
                }
                else
                {
                    // Within 1 unit the target's NavMeshObstacle is switched on, so agents path
                    // around it. Between 1 and 2 units it is switched off again. The target must
                    // carry that component.
                    if (distance < 1f)
                    {
                        targetAttack.GetComponent<NavMeshObstacle>().enabled = true;
                    }
                    else
                    {
                        targetAttack.GetComponent<NavMeshObstacle>().enabled = false;
                    }
                    // Attack

                    if (angle < 30f)
                    {

                        // A swing needs a 30 degree facing cone and at least 0.69 s since the last
                        // one. A swing at 10.00 allows the next after 10.69. Each swing sends the
                        // hit, opens the AttackAnim window, stops the agent and stamps the time.
                        if (Time.time - AttackTime > .67f + .02f)
                        {
                            SendAttack();
                            StartCoroutine(AttackAnim());
                            nave.SetDestination(transform.position);
                            AttackTime = Time.time;
                            lastTarget = targetAttack;
                        }

                        //Rota mientras efectua el ataque
                        if (angle > 5)
                        {
                            Rotate();
                        }
                    }
                    else
                    {
                        Rotate();
                    }
                }
            }

        }

        /// <summary>
        /// Sends a basic attack for the held target only while the target is still on the EPlayers
        /// layer. lastTarget is cleared on every path. With no target it also drops to Idle.
        /// </summary>
        private void Attack()
        {
            if (!isTargetAtatck)
            {
                lastTarget = null;
                currentState = StrikerState.Idle;
                return;
            }
            if (targetAttack.gameObject.layer != LayerMask.NameToLayer("EPlayers"))
            {
                lastTarget = null;
                return;
            }
            
            ArenaNetManager.Instance.Attack(targetID, TargetAttackTipe);
            

            lastTarget = null;

        }



        //Controla la maquina de estados cuado el Striker esta en estado de habilidad.
        //El Nav mesh se encarga de desplazar al Striker
        //Si esta muy lejos se acerca,
        //Si esta lo sufientemente cerca ejecuta una habilidad
        private void ActionSkill()
        {
            // The skills lock keeps a skill from being launched twice while the first is still
            // running.
            if (skills == true)
                return;

            // Same flattened distance and angle as ActionAttack. The approach limit is
            // currentRangeSkill, as set by the MySkill that queued the cast, instead of the melee
            // range.
            Vector3 Direccion = new Vector3(targetAttack.position.x, transform.position.y, targetAttack.position.z) - transform.position;
            Vector3 Forward = transform.forward;
            Vector3 posiTarget = new Vector3(targetAttack.position.x, transform.position.y, targetAttack.position.z);

            float angle = Vector3.Angle(Direccion, Forward);
            float distance = Vector3.Distance(transform.position, posiTarget);

            if (distance > currentRangeSkill)
            {
                nave.SetDestination(TargetAttack.position);
            }
            else
            {

                if (nave.enabled == true)
                {
                    nave.SetDestination(transform.position);
                }


                // Attack
                if (angle < 30f)
                {
                    //Para cuando llege a la posicion del target
                    skills = true;
                    nave.SetDestination(transform.position);

                    //Prepara el tiempo de la habiliad en curso
                    SkillManager(currentSkill);
                    // currentSkill is cleared after SkillManager has read it. The Skills state
                    // then sees 0 with skills true and waits. Once EndskillIE clears skills, that
                    // state's exit test (0 and not casting) sends the avatar to Attack or Idle.
                    currentSkill = 0;

                    SkillButtons.currentSkill = 1;
                }
                else
                {
                    Rotate();
                }
            }
        }

        //Controla la rotacion del avatar
        private void Rotate(bool isCheckpointConquer = false)
        {
            Transform target;

            // Both branches pick targetAttack, so the parameter does not change the turn.
            if (isConquerCheckpoint && isCheckpointConquer)
            {
                target = targetAttack;
            }
            else
            {
                target = targetAttack;
            }

            // The yaw to the target comes from Atan2(x, z) of the local direction, in radians,
            // scaled by 1080 and deltaTime. A target 90 degrees to the right gives about 1.571 *
            // 1080 * 0.02 ≈ 33.9 degrees of turn per step. The turn shrinks as the target nears
            // straight ahead.
            Vector3 Direccion = new Vector3(target.position.x, transform.position.y, target.position.z) - transform.position;
            Direccion.Normalize();
            Vector3 localTarget = transform.InverseTransformDirection(Direccion);
            localTarget = Vector3.ProjectOnPlane(localTarget, Vector3.up);
            float angle = Mathf.Atan2(localTarget.x, localTarget.z);
            float forwardAmount = localTarget.z;
            float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, forwardAmount);
            transform.Rotate(0f, angle * turnSpeed * Time.deltaTime, 0f);
        }

        private void SendMove(int vel)
        {
            // Animation channel 1 carries the floored speed that FixedUpdate computed, or 0 when a
            // stun, knock or disconnect freezes the avatar.
            ArenaNetManager.Instance.SendAnimationState(1, vel);
        }

        private void SendAttack()
        {
            // The two payloads differ only in msg (2 or 6) and the trigger fired. attacklLVl picks
            // one and flips, so consecutive swings alternate.
            if (attacklLVl)
            {
                ISFSObject car = new SFSObject();
                car.PutInt("h", 1);
                car.PutInt("ly", 1);
                car.PutInt("oId", targetID);
                car.PutInt("msg", 2);

                car.PutUtfString("tp", TargetAttackTipe);

                car.PutInt("ly", 1);

                ArenaNetManager.Instance.SendAttack(car);
                StrikerAnimC.SetTrigger(HashIDs.Instance._attack);
                attacklLVl = false;
            }
            else
            {
                ISFSObject data = new SFSObject();
                data.PutInt("h", 1);
                data.PutInt("ly", 1);
                data.PutInt("oId", targetID);
                data.PutUtfString("tp", TargetAttackTipe);

                data.PutInt("msg", 6);
                data.PutInt("ly", 1);
                ArenaNetManager.Instance.SendAttack(data);
                StrikerAnimC.SetTrigger(HashIDs.Instance._attack2);
                attacklLVl = true;
            }
        }


        //Maneja cuando tiene que preparar una habilidad y cuando ejecutar una habilidad
        private void SkillManager(int _currentSkill)
        {
            // Each case starts EndskillIE with its own lock time (0.65 to 1.75 s) and then
            // launches the skill. Case 7 releases the lock at once and starts no timer. Skills 2,
            // 4 and 6 have no case because their MySkill methods cast them directly.
            switch (_currentSkill)
            {
                case 1:
                    StartCoroutine(EndskillIE(.65f));
                    HeavyStrikeSkill();

                    break;

                case 3:
                    StartCoroutine(EndskillIE(.75f));
                    KnockSkill();

                    break;

                case 5:
                    StartCoroutine(EndskillIE(.65f));
                    LeapSkill();

                    break;

                case 7:

                    ChaintHitSkill();
                    skills = false;

                    break;

                case 8:
                    StartCoroutine(EndskillIE(.75f));
                    DisintegratingBlowsSkill();

                    break;

                case 9:
                    StartCoroutine(EndskillIE(.85f));
                    BashSkill();

                    break;

                case 10:
                    StartCoroutine(EndskillIE(1.2f));
                    GrappleSkill();
                    break;

                case 11:
                    StartCoroutine(EndskillIE(1.75f));
                    LastHitSkill();
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the clicked target is the one already held, so callers can keep
        /// their current action. In every other case the old target's highlight is turned off, the
        /// new one is marked, and it is stored unless isNoAssign is set. Targets with neither a
        /// CheckpointTurret nor NetPlayers are always treated as a new target.
        /// </summary>
        private bool MarckmarkingHandler(Transform target, bool isNoAssign = false)
        {
            if (isTargetAtatck == true)
            {
                if (target.GetComponent<CheckpointTurret>() != null)
                {
                    int idCheckp = target.GetComponent<CheckpointTurret>().ID;
                    // While an avatar is held, any checkpoint click counts as a new target,
                    // because ids of different target kinds are never compared.
                    if (isAttackToNetPlayer == true)
                    {
                        if (targetAttack != null)
                        {
                            targetAttack.SendMessage("Apagar");
                        }
                        if (!isNoAssign)
                            targetAttack = target;
                        target.SendMessage("TheChose");
                    }
                    else if (targetID != idCheckp)
                    {
                        if (targetAttack != null)
                        {
                            targetAttack.SendMessage("Apagar");
                        }
                        if (!isNoAssign)
                            targetAttack = target;
                        target.SendMessage("TheChose");
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    NetPlayers netTarget = target.GetComponent<NetPlayers>();
                    int idAv = netTarget != null ? netTarget.iD : -1;
                    if (isAttackToNetPlayer == true)
                    {
                        if (targetID != idAv)
                        {
                            if (targetAttack != null)
                            {
                                targetAttack.SendMessage("Apagar");
                            }
                            if (!isNoAssign)
                                targetAttack = target;
                            target.SendMessage("TheChose");
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // The held target is not an avatar, so a clicked non-checkpoint counts as
                        // new without any id comparison.
                        if (targetAttack != null)
                        {
                            targetAttack.SendMessage("Apagar");
                        }
                        if (!isNoAssign)
                            targetAttack = target;
                        target.SendMessage("TheChose");
                    }
                }
            }
            else
            {
                // With nothing held, the clicked object is marked and, unless isNoAssign, stored.
                if (!isNoAssign)
                    targetAttack = target;
                target.SendMessage("TheChose");
            }
            return false;
        }


        private void ShakeMovil(float duration)
        {
        }

        //Animacion que controla la habilidad de ataque pesado
        #region HeavySkill
        private void HeavyStrikeSkill()
        {
            // Messages sent through SendAnimationSkill in this file carry the skill number in h.
            // Most of them also carry ly 1 and the target id under oI, while SpecialSkills effect
            // messages carry it under id.
            ISFSObject sendActionHars = new SFSObject();
            sendActionHars.PutInt("h", 1);
            sendActionHars.PutInt("ly", 1);
            sendActionHars.PutInt("oI", targetID);
            sendActionHars.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(sendActionHars);

            // _endAttack is set now. The heavyStrike trigger is set by HeavyStrikeLast at the end
            // of this frame, so the two triggers land in different frames.
            StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
            StartCoroutine(HeavyStrikeLast());
        }

        private void HeavyStrike()
        {
            // Effect message for skill 1: the target id and type go to SpecialSkills, and the
            // skill selection UI is cleared.
            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 1);
            sendAction.PutInt("id", targetID);
            sendAction.PutUtfString("tp", TargetAttackTipe);

            ArenaNetManager.Instance.SpecialSkills(sendAction);

            UIManager.Instance.DeselectSkills(2);
        }

        private IEnumerator HeavyStrikeLast()
        {
            yield return new WaitForEndOfFrame();
            StrikerAnimC.SetTrigger(HashIDs.Instance.heavyStrike);
        }

        #endregion

        //Animacion que controla la habilidad de Remolino
        #region WhirlWind
        private void WhirlWindSkill()
        {
            // Skill 2 acts around the avatar, so neither the animation message nor the effect
            // message names a target.
            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 2);
            sendAction.PutInt("ly", 1);
            ArenaNetManager.Instance.SendAnimationSkill(sendAction);


            StrikerAnimC.SetTrigger(HashIDs.Instance.whirlwind);
        }

        private void WhirlWind()
        {
            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 2);
            ArenaNetManager.Instance.SpecialSkills(sendAction);

            UIManager.Instance.DeselectSkills(2);
        }
        #endregion

        //Animacion que controla la habilidad de KNOCK
        #region Knock
        private void KnockSkill()
        {
            // Skill 3 only sends the animation message and fires the knock trigger here. Its
            // effect message is built by Knock.
            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 3);
            sendAction.PutInt("ly", 1);
            sendAction.PutInt("oI", targetID);
            sendAction.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(sendAction);

            StrikerAnimC.SetTrigger(HashIDs.Instance.knock);
        }

        private void Knock()
        {
            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 3);
            sendAction.PutInt("id", targetID);
            sendAction.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SpecialSkills(sendAction);
            UIManager.Instance.DeselectSkills(2);
        }
        #endregion

        //Animacion que controla la habilidad Rage de aumento de ataque
        #region Rage
        private void Rage()
        {
            // Rage targets the avatar itself. Both messages use myID and type "av", and both are
            // sent at the moment of the click, with no approach or skills lock. DeselectSkills
            // gets 4 here, unlike the 2 used by most skills.
            ISFSObject sendActionAn = new SFSObject();
            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 4);
            sendActionAn.PutInt("h", 4);
            sendActionAn.PutInt("ly", 1);
            sendActionAn.PutInt("oI", ArenaNetManager.Instance.myID);

            sendAction.PutUtfString("tp", "av");
            sendActionAn.PutUtfString("tp", "av");
            sendAction.PutInt("id", ArenaNetManager.Instance.myID);


            ArenaNetManager.Instance.SendAnimationSkill(sendActionAn);

            ArenaNetManager.Instance.SpecialSkills(sendAction);
            UIManager.Instance.DeselectSkills(4);
        }

        private void RageHP()
        {
        }

        // Ejecuta un desplazamiento de camara mientras realiza la rage
        private void ConfiPower4(float du)
        {
        }

        #endregion

        //Animacion que controla la habilidad de Leap de movilidad
        #region Leap
        private void LeapI()
        {
        }

        private void LeapSkill()
        {
            // Leap sends the animation and effect messages together. The leap trigger is set one
            // frame later by LeapStrikerLast, after _endAttack has been fired this frame.
            ISFSObject sendActionAn = new SFSObject();
            sendActionAn.PutInt("h", 5);
            sendActionAn.PutInt("ly", 1);
            sendActionAn.PutInt("oI", targetID);
            sendActionAn.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(sendActionAn);

            StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);

            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 5);
            sendAction.PutInt("id", targetID);
            sendAction.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SpecialSkills(sendAction);
            UIManager.Instance.DeselectSkills(2);


            StartCoroutine(LeapStrikerLast());
        }

        private void Leap()
        {
        }

        private IEnumerator LeapStrikerLast()
        {
            yield return new WaitForEndOfFrame();

            // Checks the Animator because the frame can end after the avatar has been torn down.
            if (StrikerAnimC != null)
                StrikerAnimC.SetTrigger(HashIDs.Instance.leap);
        }
        #endregion

        //Animacion que controla la habilidad de Smash de area
        #region Smash
        private void SmashSkill()
        {
            // Smash is self-centred: the animation message names myID with type "av", and Smash
            // sends the effect without any id.
            ISFSObject sendActionAn = new SFSObject();
            sendActionAn.PutInt("h", 6);
            sendActionAn.PutInt("ly", 1);
            sendActionAn.PutInt("oI", (int)ArenaNetManager.Instance.myID);
            sendActionAn.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SendAnimationSkill(sendActionAn);

            StrikerAnimC.SetTrigger(HashIDs.Instance.smash);
        }
        private void Smash()
        {
            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 6);
            sendAction.PutUtfString("tp", "av");
            ArenaNetManager.Instance.SpecialSkills(sendAction);
            UIManager.Instance.DeselectSkills(2);
        }
        #endregion

        //Animacion que controla la habilidad de inhabilitar las habilidades de
        #region ChaintHit
        private void ChaintHitSkill()
        {
            ISFSObject sendActionAn = new SFSObject();
            // The FX component gets the launch position before any message goes out. The same
            // SFSObject, keyed with id instead of oI, is sent on both channels.
            strikerFX.ChaintHitPosition = transform.position;
            sendActionAn.PutInt("h", 7);
            sendActionAn.PutInt("ly", 1);
            sendActionAn.PutInt("id", targetID);

            sendActionAn.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(sendActionAn);
            ArenaNetManager.Instance.SpecialSkills(sendActionAn);
            currentSkill = 0;
        }

        private void ChainHit()
        {

            // Signals the chain hit through animation state (7,1) and clears the skill selection
            // UI.
            ArenaNetManager.Instance.SendAnimationState(7,1);
            
            UIManager.Instance.DeselectSkills(2);
        }

        #endregion

        //Animacion que controla la habilidad de ataque de ulytimo impacto
        #region DisintegratingBlows
        private void DisintegratingBlowsSkill()
        {
            // The blasterHit trigger fires at once. The damage message is sent by
            // DisintegratingBlowsLast 0.3 s later.
            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 8);
            sendAction.PutInt("ly", 1);
            sendAction.PutInt("oI", targetID);
            sendAction.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(sendAction);

            StrikerAnimC.SetTrigger(HashIDs.Instance.blasterHit);

            StartCoroutine(DisintegratingBlowsLast());
        }

        private void DisintegratingBlows()
        {
        }

        private IEnumerator DisintegratingBlowsLast()
        {
            // The payload is built before the wait, so it carries the target id and type as they
            // were at launch, even if targetAttack changes during the 0.3 s.
            ISFSObject data = new SFSObject();
            data.PutInt("h", 8);
            data.PutInt("id", targetID);
            data.PutUtfString("tp", TargetAttackTipe);


            yield return new WaitForSeconds(0.3f);
            ArenaNetManager.Instance.SpecialSkills(data);
            UIManager.Instance.DeselectSkills(2);
        }

        #endregion

        //Animacion que controla la habilidad de aturdimiento
        #region Bash
        private void BashSkill()
        {
            // Skill 9 sends only the animation message and the bash trigger here. Its effect
            // message is built by Bash.
            ISFSObject sendActionAn = new SFSObject();
            sendActionAn.PutInt("h", 9);
            sendActionAn.PutInt("ly", 1);
            sendActionAn.PutUtfString("tp", TargetAttackTipe);
            sendActionAn.PutInt("oI", targetID);
            ArenaNetManager.Instance.SendAnimationSkill(sendActionAn);

            StrikerAnimC.SetTrigger(HashIDs.Instance.bash);

        }

        private void Bash()
        {
            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 9);
            sendAction.PutInt("id", targetID);
            sendAction.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SpecialSkills(sendAction);
            UIManager.Instance.DeselectSkills(2);
        }
        #endregion

        //Animacion que controla la habilidad de Gancho
        #region Grapple
        private void GrappleSkill()
        {
            // Only the animation message is sent now. isGrapple makes the next unblocked
            // FixedUpdate send the effect message, and the ring is hidden right away.
            ISFSObject sendActionAn = new SFSObject();
            sendActionAn.PutInt("h", 10);
            sendActionAn.PutInt("ly", 1);
            sendActionAn.PutInt("oI", targetID);
            sendActionAn.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(sendActionAn);
            StrikerAnimC.SetTrigger(HashIDs.Instance.grapple);
            isGrapple = true;
            myRingRange.SetActive(false);

        }

        private void Grapple()
        {
        }
        #endregion

        //Animacion que controla la habilidad de ultimo ataque
        #region LastHit
        private void LastHitSkill()
        {
            // Last hit fires the animation, runs Skill11 on the StrikerSkills component and moves
            // to AlteredState, which stops FixedUpdate entirely. It stores the target's position
            // for LastHitTrack, then sends the effect message at once. EndskillIE returns early
            // while the state is AlteredState.
            ISFSObject sendActionAn = new SFSObject();
            sendActionAn.PutInt("h", 11);
            int id = targetID;
            sendActionAn.PutInt("ly", id);
            sendActionAn.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SendAnimationSkill(sendActionAn);
            StrikerAnimC.SetTrigger(HashIDs.Instance.lastHit);
            GetComponent<StrikerSkills>().Skill11();

            currentState = StrikerState.AlteredState;

            positionLastHit = targetAttack.position;

            ISFSObject sendAction = new SFSObject();
            sendAction.PutInt("h", 11);
            sendAction.PutInt("id", targetID);
            sendAction.PutUtfString("tp", TargetAttackTipe);
            ArenaNetManager.Instance.SpecialSkills(sendAction);

            UIManager.Instance.DeselectSkills(2);
        }

        private void LastHitTrack()
        {
            // Dashes to the position stored by LastHitSkill at speed and acceleration 45, with no
            // stopping margin. The next transition that reapplies speedRun brings the normal speed
            // back.
            nave.SetDestination(positionLastHit);
            nave.speed = 45f;
            nave.acceleration = 45;
            nave.stoppingDistance = 0;
        }
        #endregion





        //Personalizacion de Member y heredados:

        public override float maximumRangeNormalAttack
        {
            get { return rangeNormaAttack; }
            set {
                // Caps at the melee range: 3.5 gives 2, while 1.5 is stored as is.
                if (value > meleeAttackRange)
                {
                    rangeNormaAttack = meleeAttackRange;
                }
                else
                {
                    rangeNormaAttack = value;
                }
            }
        }
        public override float attackRate
        {
            get { return timeRateAttack; }
            set { timeRateAttack = value; }
        }


        public override float speed
        {
            get { return speedRun; }
            set
            {
                // Any value outside 3 to 10 is replaced by 3, so 12 and 2.5 both become 3 while 10
                // is kept. The agent speed changes immediately, not only at the next transition.
                if (value > 10 || value < 3)
                {
                    speedRun = 3;
                    nave.speed = 3;

                    Debug.Log("default speed");

                }
                else
                {
                    Debug.Log("set speed speed: " + value);
                    speedRun = value;
                    nave.speed = value;
                }
            }
        }

        //Rango de seleccion del Striker
        public override float range
        {
            get { return strikerRange; }
            set
            {
                Debug.Log("Range: " + value);
                strikerRange = value;
                // Also rescales the ring to value * 2 - 0.55. A range of 3 gives 5.45. The value
                // is used as the conquer reach in ConquerActions.
                myRingRange.transform.localScale = new Vector3(value * 2 - 0.55f, value * 2 - 0.55f, 1);
            }
        }


        //Inidica si el Striker esta atacando
        public override bool isTargetAtatck
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed target as null, so a
                // target that has been destroyed reads as no target here.
                if (targetAttack != null)
                    return true;
                return false;
            }
        }

        //Retorna el tipo de avatar
        public override int AvatarTipe
        {
            // Fixed avatar type for the Striker.
            get { return 1; }
        }

        //Referencia al target que esta atacando
        public override Transform TargetAttack
        {
            get { return targetAttack; }
        }

        //Posicion del target que esta atacando
        public Vector3 targetAttackPosition
        {
            get
            {
                // Dereferences targetAttack directly, so callers need a held target.
                return targetAttack.position;
            }
        }

        //END Personalizacion de Member y heredados:



        //Peculiaridades de Striker: 

        //Indica si el Target es un checkpoint a conquistar
        bool isConquer = false;
        private bool isConquerCheckpoint
        {
            get
            {
                // Reads targetAttack without a null check, so callers need a held target.
                if (targetAttack.GetComponent<CheckpointTurret>() != null)
                {
                    return true;
                }
                return false;
            }
        }

        //Referencia a la posicion de la turreta
        Transform conquerCheckpoint;
        //Obtiene un String para el tipo de target que esta atacando
        private string TargetAttackTipe
        {
            get
            {
                // NetPlayers is tested before CheckpointTurret and TurretsControl, so an object
                // with several of these reports "av". Both no target and an unknown kind give
                // "nop".
                if (targetAttack == null)
                {
                    return "nop";
                }
                else if (targetAttack.GetComponent<NetPlayers>() != null)
                {
                    return "av";
                }
                else if (targetAttack.GetComponent<CheckpointTurret>() != null)
                {
                    return "cp";
                }
                else if (targetAttack.GetComponent<TurretsControl>() != null)
                {
                    return "tu";
                }
                return "nop";
            }
        }

        //Obtiene un String para el tipo del ultimo target atacado
        private string LastTargetAttackTipe
        {
            get
            {
                // Same classification as TargetAttackTipe, applied to the last target a swing was
                // sent at.
                if (lastTarget == null)
                {
                    return "nop";
                }
                else if (lastTarget.GetComponent<NetPlayers>() != null)
                {
                    return "av";
                }
                else if (lastTarget.GetComponent<CheckpointTurret>() != null)
                {
                    return "cp";
                }
                else if (lastTarget.GetComponent<TurretsControl>() != null)
                {
                    return "tu";
                }
                return "nop";
            }
        }

        //Indica si el Target es del mismo team del Striker
        private bool Isally
        {
            get
            {
                // Uses the same check order as TargetAttackTipe. Unknown kinds count as enemies
                // (false). targetAttack must be non-null.
                if (targetAttack.GetComponent<CheckpointTurret>() != null)
                {
                    return targetAttack.GetComponent<CheckpointTurret>().IsAlly;
                }
                else if (targetAttack.GetComponent<NetPlayers>() != null)
                {
                    return targetAttack.GetComponent<NetPlayers>().isAlied;
                }
                else if (targetAttack.GetComponent<TurretsControl>() != null)
                {
                    return targetAttack.GetComponent<TurretsControl>().isAlied;
                }
                return false;
            }
        }

        //Indica si no puede ejecutar habilidades
        private bool cantSkills
        {
            get
            {
                
                // True in Leap, Stun or AlteredState, while a cast runs, while rage is active, or
                // while silenced. A MySkill that sees true only records the requested skill
                // instead of starting it.
                bool isAlteradK= currentState == StrikerState.AlteredState;
                bool isStunK = currentState == StrikerState.Stun;
                bool isLeap = currentState == StrikerState.Leap;

                return (isLeap || isStunK || skills || rageActive || isAlteradK || silence);
            }
        }

        //Indica si esta haciedo un conquer
        private bool IsConquer
        {
            get
            {
                // Covers both a conquer already started (isConquer) and one still approaching (the
                // Conquer state). Every input method uses it to cancel the conquer before acting.
                return isConquer || currentState == StrikerState.Conquer;
            }
        }

        //Obtiene la vida del target
        private float targetAttackLife
        {
            get
            {

                // Anything that is not an avatar is read as a TurretsControl, so a checkpoint
                // target would need that component too.
                if (isAttackToNetPlayer)
                {
                    return targetAttack.GetComponent<NetPlayers>().life;
                }

                return targetAttack.GetComponent<TurretsControl>().health;
            }
        }

        //Indica si el target esta atacando a un avatar
        private bool isAttackToNetPlayer
        {
            get
            {
                // Requires a held target. A component check decides whether the held target is an
                // avatar.
                if (targetAttack.GetComponent<NetPlayers>() != null)
                    return true;
                return false;
            }
        }

        //Histoiral de IDs que te dara la mega recompensa
        private List<int> lastHitLis = new List<int>();
        /// <summary>
        /// Duplicate ids are ignored, and the first id shows skill button 10. Add 5 and 7, remove
        /// 5, and the button stays. Remove 7 and RemoveIDList hides it.
        /// </summary>
        public override void AddIDList(int id)
        {

            if (lastHitLis.Contains(id)) return;

            lastHitLis.Add(id);
            UIManager.Instance.GetSkillButton(10).SetActive(true);

        }
        public override void RemoveIDList(int id)
        {
            if (!lastHitLis.Contains(id)) return;

           
            lastHitLis.Remove(id);
            if (lastHitLis.Count == 0)
            {
                UIManager.Instance.GetSkillButton(10).SetActive(false);

            }

        }
        //Indica si el target del last hit es uno de los que tiene mi id en el list
        private bool IsLastHit
        {
            get
            {
                // True whenever at least one id is recorded, whichever target is held.
                if (lastHitLis.Count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
                
            }
        }

        //Obtiene el id del target atacando
        private int targetID
        {
            get
            {
                // Same component order as TargetAttackTipe. Unknown kinds give -1. targetAttack
                // must be non-null.
                if (targetAttack.GetComponent<NetPlayers>() != null)
                {
                    return targetAttack.GetComponent<NetPlayers>().iD;
                }
                else if (targetAttack.GetComponent<CheckpointTurret>() != null)
                {
                    return targetAttack.GetComponent<CheckpointTurret>().ID;
                }
                else if (targetAttack.GetComponent<TurretsControl>() != null)
                {
                    return targetAttack.GetComponent<TurretsControl>().iDT;
                }
                return -1;
            }
        }

        //Obtiene el id del ultimo target atacando
        private int LastTargetID
        {
            get
            {
                // Reads lastTarget without a null check. Attack and the setters clear lastTarget,
                // so callers need one set.
                if (lastTarget.GetComponent<NetPlayers>() != null)
                {
                    return lastTarget.GetComponent<NetPlayers>().iD;
                }
                else if (lastTarget.GetComponent<CheckpointTurret>() != null)
                {
                    return lastTarget.GetComponent<CheckpointTurret>().ID;
                }
                else if (lastTarget.GetComponent<TurretsControl>() != null)
                {
                    return lastTarget.GetComponent<TurretsControl>().iDT;
                }
                return -1;
            }
        }



        //Metodos para el comportaiento del Striker

        #region NetworkMessages... Arena that call the Striker

        //Metodo que se llama para cuandoun target muere
        public override void DeadTarget()
        {
            // Stopping distance 100 keeps the parked agent still. _endAttack pulls the animator
            // out of the attack.
            currentState = StrikerState.Idle;
            nave.SetDestination(transform.position);
            nave.stoppingDistance = 100;
            StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
        }

        //Llama el evento de moverse
        public override void MoveTo(Vector3 selected_position)
        {
            // A move cancels any conquer and releases the checkpoint. Stun and AlteredState ignore
            // the click. During a cast, the click is queued through MiMove so EndskillIE can run
            // it.
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }

            }

            bool AlterateK = currentState == StrikerState.AlteredState;
            bool StunK = currentState == StrikerState.Stun;
            if (AlterateK || skills || StunK)
            {
                //Actica el nesServ para activarlo después
                if (skills)
                {
                    MiMove(selected_position, true);
                }
                return;
            }

            MiMove(selected_position, false);
        }

        //altera la maquina de estados para cambiar de estado y mover el avatar a una posicion
        private void MiMove(Vector3 selected_position, bool toNexState = false)
        {
            // The held target is dropped even for a queued move, so a click during a cast clears
            // the target at once. The marker is spawned in both cases.
            if (isTargetAtatck)
            {
                targetAttack.SendMessage("Apagar");
                targetAttack = null;
            }

            if (toNexState)
            {
                nexState = StrikerState.Move;
                nexTouch = selected_position;
            }
            else
            {
                currentState = StrikerState.Move;
                nave.speed = speedRun;
                nave.acceleration = 25;
                nave.stoppingDistance = 0;
                if (nave.enabled)
                {
                    nave.SetDestination(selected_position);
                }

                targetPosition = selected_position;
            }

            GameObject pointI = Instantiate(touchPoint) as GameObject;
            pointI.transform.position = selected_position + new Vector3(0f, 0.1f, 0f);
            Destroy(pointI, 1.5f);
        }

        //Llama el evento de ataque
        public override void AttackTarget(Transform target, bool isAlly = false)
        {
            // An attack click cancels a conquer first and ignores allies. While locked, the target
            // is only marked and stored, and EndskillIE, EndAlterateState or ST later sees it and
            // switches to Attack.
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }

            }
            if (isAlly == true)
            {
                return;
            }

            bool AlterateK = currentState == StrikerState.AlteredState;
            bool StunK = currentState == StrikerState.Stun;
            if (AlterateK || skills || StunK)
            {
                Debug.Log("Attac in alterarte state: ");
                MarckmarkingHandler(target);
                return;
            }

            bool AttackCur = currentState == StrikerState.Attack;
            //Si el target atacado es el mismo, deja seguir atacando

            if (AttackCur && target == targetAttack)
            {
                return;
            }

            // A true result means the same target was clicked again, so the current action keeps
            // running without resetting the swing timer.
            if (MarckmarkingHandler(target) == true)
            {
                return;
            }
            // Resets the swing timer so the new target is hit as soon as it is in range and in the
            // facing cone.
            AttackTime = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;
            nave.stoppingDistance = 0;
            if (currentSkill != 0)
            {
                currentState = StrikerState.Skills;

            }
            else
            {
                currentState = StrikerState.Attack;
            }
        }

        public override void SetNave(Vector3 posi)
        {
            Debug.Log("Set Nave....    ddddd");
            
            // Teleports the avatar. The network sender and the agent are disabled before the
            // position is written. The destination is set first so the agent holds no old path.
            transformSender.enabled = false;

            if (nave.enabled == true)
            {
                nave.SetDestination(posi);
                nave.enabled = false;
            }

            transform.position = posi;

            // A teleport in Stun changes nothing more. Otherwise the avatar enters AlteredState
            // for 0.25 s. The coroutine is started by name so KnockRecive can stop it by name. If
            // the avatar is already in AlteredState, the running timer is left alone.
            if (currentState != StrikerState.AlteredState)
            {
                if (currentState == StrikerState.Stun)
                {
                    return;
                }
                currentState = StrikerState.AlteredState;
                Debug.Log("Start coroutine!!!!!!!!");
                StartCoroutine("EndAlterateState", 0.25f);
            }

        }
        #endregion

        #region Pulsando las Habilidades Actions[1-11]
        public override void MySkill1(Transform target, bool isAlly = false, bool deselect = false)
        {
            // Deselect clears the selected skill and any pending Skills request, without touching
            // the target or the state.
            if (deselect)
            {
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }
            if (isAlly == true)
            {
                return;
            }
            if (areaActive)
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            // While locked, the skill is only recorded with its range. currentSkill is what
            // resumes it: EndskillIE, EndAlterateState, ST and DC all move to Skills when it is
            // non-zero.
            if (cantSkills)
            {
                nexState = StrikerState.Skills;
                currentSkill = 1;
                currentRangeSkill = 2.0f;
                return;
            }
            if (target != null)
            {
                MarckmarkingHandler(target);
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }

            }
            currentSkill = 1;

            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;

            // Melee skills use range 2, the same value as meleeAttackRange.
            currentRangeSkill = 2.0f;

            currentState = StrikerState.Skills;
            //Le envio el paraemtro de 1
            SkillButtons.currentSkill = 1;
        }

        public override void MySkill2(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }
            if (isAlly == true)
            {
                return;
            }


            //Esta en coodown?
            if (coolDowns[(2 - 1)] > Time.time)
            {
                return;
            }

            if (areaActive)
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            if (cantSkills)
            {
                currentSkill = 2;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }

            }

            //Quita el tootip y  el icono de seleccion
            UIManager.Instance.DeselectSkills(2);
            currentSkill = 0;
            skills = true;

            nave.stoppingDistance = 100;
            nave.speed = speedRun;
            nave.acceleration = 25;

            currentRangeSkill = 2.0f;
            WhirlWindSkill();
            StartCoroutine(EndskillIE(.75f));

            targetPosition = transform.position;
            nave.SetDestination(targetPosition);
            SkillButtons.currentSkill = 1;
        }
        public override void MySkill3(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }
            if (isAlly == true)
            {
                return;
            }
            Debug.Log("knock1");


            if (areaActive)
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            if (cantSkills)
            {
                nexState = StrikerState.Skills;
                currentSkill = 3;
                currentRangeSkill = 2.0f;
                return;
            }

            // Skill 3 follows the same flow as skill 1: mark the clicked target, cancel any
            // conquer, then let ActionSkill approach within 2 units.
            Debug.Log("knock2");
            if (target != null)
            {
                MarckmarkingHandler(target);
            }

            Debug.Log("knock3");

            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
                Debug.Log("end  conquer");

            }
            Debug.Log("knock4");
            currentSkill = 3;

            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;
            currentRangeSkill = 2.0f;

            currentState = StrikerState.Skills;
            //Le envio el paraemtro de 1
            SkillButtons.currentSkill = 1;

        }

        public override void MySkill4(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }
            if (isAlly == true)
            {
                return;
            }


            //Esta en coodown?
            if (coolDowns[(4 - 1)] > Time.time)
            {
                return;
            }

            if (areaActive)
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            if (cantSkills)
            {
                currentSkill = 4;
                return;
            }


            UIManager.Instance.DeselectSkills(4);
            currentSkill = 0;
            Rage();
            SkillButtons.currentSkill = 1;

        }

        public override void MySkill5(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                myRingRange.SetActive(false);
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }
            if (isAlly == true)
            {
                return;
            }


            // While locked, skill 5 records its range as AbilityRange[4] - 0.15 and rescales the
            // ring. An AbilityRange of 6 gives 5.85 and a ring scale of 11.15.
            if (cantSkills)
            {
                nexState = StrikerState.Skills;
                currentSkill = 5;
                currentRangeSkill = AbilityRange[(5 - 1)] - 0.15f;
                myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);
                return;
            }
            else
            {

                if (target != null)
                {
                    MarckmarkingHandler(target);
                }

                else
                {
                    // With no click target, a held ally ends the request. With no target at all,
                    // the ring is shown and skill 5 stays armed, waiting for a target.
                    if (targetAttack != null)
                    {
                        if (Isally == true)
                            return;
                    }
                    else
                    {
                        currentSkill = 5;
                        currentRangeSkill = AbilityRange[(5 - 1)] - 0.15f;
                        myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);
                        myRingRange.SetActive(true);
                        areaActive = true;
                        return;
                    }

                }
                if (IsConquer)
                {
                    isConquer = false;
                    ArenaNetManager.Instance.SendAnimationState(4, 1);
                    currentState = StrikerState.Idle;

                    strikerFX.EndConquer();
                    StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                    if (isTargetAtatck)
                    {
                        targetAttack.SendMessage("Apagar");
                        targetAttack = null;
                    }

                }
                myRingRange.SetActive(true);
                areaActive = true;
                currentSkill = 5;

                nave.stoppingDistance = 0;
                nave.speed = speedRun;
                nave.acceleration = 25;
                currentRangeSkill = AbilityRange[(5 - 1)] - 0.15f;
                myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);

                currentState = StrikerState.Skills;
                //Le envio el paraemtro de 1
                SkillButtons.currentSkill = 1;

            }
        }

        public override void MySkill6(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }
            if (isAlly == true)
            {
                return;
            }


            //Esta en coodown?
            if (coolDowns[(6 - 1)] > Time.time)
            {
                SkillButtons.Intance.Skill(7);
                return;
            }

            if (areaActive)
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            if (cantSkills)
            {
                currentSkill = 6;
                return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
                Debug.Log("end  conquer");

            }
            //Remueve la tionda cuando tenga la habilidad de Chaim Hit
            if (currentSkill == 10)
            {
                myRingRange.SetActive(false);
            }

            UIManager.Instance.DeselectSkills(6);
            currentSkill = 0;
            // Smash is cast in place with the 0.75 s lock, like skill 2.
            skills = true;

            nave.stoppingDistance = 100;
            nave.speed = speedRun;
            nave.acceleration = 25;

            SmashSkill();
            StartCoroutine(EndskillIE(.75f));
            targetPosition = transform.position;
            nave.SetDestination(targetPosition);
            SkillButtons.currentSkill = 1;

        }
        public override void MySkill7(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                myRingRange.SetActive(false);
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }



            if (areaActive)
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            // Same queueing as skill 5, with AbilityRange[6]. The ring scale matches the queued
            // radius.
            if (cantSkills)
            {
                nexState = StrikerState.Skills;
                currentSkill = 7;
                currentRangeSkill = AbilityRange[(7 - 1)] - 0.15f;
                myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);
                return;
            }
            else
            {

                if (target != null)
                {
                    MarckmarkingHandler(target);
                }

                else
                {
                    // With no target, the ring is armed and the call returns. With an allied
                    // target, the range and ring are still updated before the early return.
                    if (targetAttack == null)
                    {
                        currentRangeSkill = AbilityRange[(7 - 1)] - 0.15f;
                        myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);
                        currentSkill = 7;
                        myRingRange.SetActive(true);
                        areaActive = true;
                        return;
                    }
                    currentRangeSkill = AbilityRange[(7 - 1)] - 0.15f;
                    myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);


                    if (Isally == true)
                        return;
                }
                if (IsConquer)
                {
                    isConquer = false;
                    ArenaNetManager.Instance.SendAnimationState(4, 1);
                    currentState = StrikerState.Idle;

                    strikerFX.EndConquer();
                    StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                    if (isTargetAtatck)
                    {
                        targetAttack.SendMessage("Apagar");
                        targetAttack = null;
                    }
                    Debug.Log("end  conquer");
                }
                // Sends StartChainHit to the avatar's own components before the Skills state is
                // entered, so the approach that follows happens in chain hit mode.
                SendMessage("StartChainHit");
                myRingRange.SetActive(true);
                areaActive = true;
                currentSkill = 7;

                nave.stoppingDistance = 0;
                nave.speed = speedRun;
                nave.acceleration = 25;


                currentRangeSkill = AbilityRange[(7 - 1)] - 0.15f;
                myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);

                currentState = StrikerState.Skills;
                //Le envio el paraemtro de 1
                SkillButtons.currentSkill = 1;

            }

        }

        public override void MySkill8(Transform target, bool isAlly = false, bool deselect = false)
        {

            if (deselect)
            {
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }


            if (areaActive)
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            if (cantSkills)
            {
                nexState = StrikerState.Skills;
                currentSkill = 8;
                // Disintegrating blow is a melee-range skill, with range 2 as for skills 1, 3 and
                // 9.
                currentRangeSkill = 2;
                return;
            }
            if (target != null)
            {
                MarckmarkingHandler(target);
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }

            }
            currentSkill = 8;

            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;

            currentRangeSkill = 2;



            currentState = StrikerState.Skills;
            //Le envio el paraemtro de 1
            SkillButtons.currentSkill = 1;
        }
        public override void MySkill9(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }


            if (areaActive)
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            if (cantSkills)
            {
                nexState = StrikerState.Skills;
                // No range is recorded when queued. The value already in currentRangeSkill stays
                // until the skill is started unlocked.
                currentSkill = 9;
                return;
            }
            if (target != null)
            {
                MarckmarkingHandler(target);
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }

            }
            currentSkill = 9;

            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;

            currentRangeSkill = 2;



            currentState = StrikerState.Skills;
            //Le envio el paraemtro de 1
            SkillButtons.currentSkill = 1;
        }

        public override void MySkill10(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                myRingRange.SetActive(false);
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }

            if (isAlly == true)
            {
                return;
            }



            //Esta en coodown?
            if (coolDowns[(10 - 1)] > Time.time)
            {
                SkillButtons.Intance.Skill(11);
                return;
            }
            if (cantSkills)
            {
                nexState = StrikerState.Skills;
                currentSkill = 10;
                currentRangeSkill = currentRangeSkill = AbilityRange[(10 - 1)] - 0.15f;
                myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);
                return;
            }
            // Same target handling as skill 7: a clicked target is marked, no target arms the
            // ring, and a held ally ends the call.
            if (target != null)
            {
                MarckmarkingHandler(target);
            }
            else
            {
                if (targetAttack == null)
                {
                    currentRangeSkill = AbilityRange[(10 - 1)] - 0.15f;
                    myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);
                    currentSkill = 10;
                    myRingRange.SetActive(true);
                    areaActive = true;

                    return;
                }
                currentRangeSkill = AbilityRange[(10 - 1)] - 0.15f;
                myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);


                if (Isally == true)
                    return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }

            }
            myRingRange.SetActive(true);
            areaActive = true;
            currentSkill = 10;

            nave.stoppingDistance = 0;

            currentRangeSkill = AbilityRange[(10 - 1)] - 0.15f;
            myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);

            nave.speed = speedRun;
            nave.acceleration = 25;



            currentState = StrikerState.Skills;
            //Le envio el paraemtro de 1
            SkillButtons.currentSkill = 1;

        }

        public override void MySkill11(Transform target, bool isAlly = false, bool deselect = false)
        {
            if (deselect)
            {
                if (nexState == StrikerState.Skills)
                    nexState = StrikerState.Idle;
                currentSkill = 0;
                return;
            }
            if (isAlly == true)
            {
                return;
            }
            if ((target != null) || (targetAttack != null))
            {

                Transform tempTar = target != null ? target : targetAttack;
                // Last Hit is allowed only on avatars marked IsLastHit. A target without
                // NetPlayers is rejected.
                NetPlayers lastHitTarget = tempTar.GetComponent<NetPlayers>();
                if (lastHitTarget == null || lastHitTarget.IsLastHit == false)
                {
                    UIManager.Instance.DeselectSkills(2);
                    return;
                }
            }

            Debug.Log("Last Hit!!!!!!!!!");

            if (coolDowns[10] > Time.time)
            {
                return;
            }
            if (areaActive)
            {
                myRingRange.SetActive(false);
                areaActive = false;
            }

            if (cantSkills)
            {
                nexState = StrikerState.Skills;
                currentSkill = 11;
                return;
            }


            // Without a clicked target, last hit needs a held enemy. An empty request gets this
            // far only because the validation above is skipped when both targets are null.
            if (target != null)
            {
                MarckmarkingHandler(target);
            }

            else
            {
                if (isTargetAtatck == false)
                    return;
                if (Isally == true)
                    return;
            }
            if (IsConquer)
            {
                isConquer = false;
                ArenaNetManager.Instance.SendAnimationState(4, 1);
                currentState = StrikerState.Idle;

                strikerFX.EndConquer();
                StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
                if (isTargetAtatck)
                {
                    targetAttack.SendMessage("Apagar");
                    targetAttack = null;
                }
            }


            currentSkill = 11;

            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;


            currentRangeSkill = AbilityRange[(11 - 1)] - 0.15f;
            myRingRange.transform.localScale = new Vector3(currentRangeSkill * 2 - 0.55f, currentRangeSkill * 2 - 0.55f, 1);


            currentState = StrikerState.Skills;
            //Le envio el paraemtro de 1
            SkillButtons.currentSkill = 1;
        }


        #endregion



        #region Knock, Grappler & Conquer
        //Ninguna habilidad funciona mientras recibe el golpe del Knock
        public override void KnockRecive()
        {
            Debug.Log("Golpe Knock....    dddddddddddddddddddddddddddd");
            // A knock that lands during another knock is ignored. Otherwise the pending
            // EndAlterateState is stopped by name, so the 0.6 s window restarts from this hit.
            // knockRecive is cleared when that window ends.
            if (knockRecive)
            {
                return;
            }

            StopCoroutine("EndAlterateState");

            if (currentState != StrikerState.Stun)
            {
                currentState = StrikerState.AlteredState;
            }


            knockRecive = true;

            SendMove(0);
            StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);
            StrikerAnimC.SetTrigger(HashIDs.Instance.sKnockG);

            // The agent and the transform sender stay off until EndAlterateState re-enables them.
            nave.enabled = false;
            transformSender.enabled = false;
            ArenaNetManager.Instance.SendAnimationState(9, 0);
            StartCoroutine("EndAlterateState", 0.6f);

        }
        //Ninguna habilidad funciona mientras recibe el golpe del Grapple
        public override void ComeHere()
        {
            // Being pulled by a grapple: GrappleRe goes to the avatar's own components, animation
            // state (25,0) is sent, and the agent and sender stay off for 0.6 s. Unlike
            // KnockRecive, there is no guard against repeats and no earlier timer is stopped.
            Debug.Log("Grapple....    ddddd");
            SendMessage("GrappleRe");
            StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
            if (currentState != StrikerState.Stun)
            {
                currentState = StrikerState.AlteredState;
            }
            ArenaNetManager.Instance.SendAnimationState(25, 0);
            SendMove(0);
            StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);
            nave.enabled = false;
            transformSender.enabled = false;

            StrikerAnimC.SetTrigger(HashIDs.Instance.grappleR);
            StartCoroutine("EndAlterateState", 0.6f);
        }

        public override void Conquer(Transform checkpoint)
        {

            // Full checkpoints are refused, and so is a request while locked or already
            // conquering. The checkpoint needs a CheckpointTurret component.
            if (checkpoint.GetComponent<CheckpointTurret>().IsFull == true)
            {
                return;
            }
            bool AlterateK = currentState == StrikerState.AlteredState;
            bool StunK = currentState == StrikerState.Stun;

            if (AlterateK || skills || StunK || isConquer)
            {
                return;
            }
            // The previous target's highlight goes off before the checkpoint becomes the target
            // and is marked.
            if (isTargetAtatck)
            {
                targetAttack.SendMessage("Apagar");
            }
            currentState = StrikerState.Conquer;
            targetAttack = checkpoint;
            targetAttack.SendMessage("TheChose");
            nave.speed = speedRun;
            nave.acceleration = 25;
            nave.stoppingDistance = 0;
        }
        #endregion

        #region Baisc Action for the avatar

        public override void ToIdle()
        {
            // Parks the agent in Idle with stopping distance 100. The held target is kept.
            currentState = StrikerState.Idle;
            nave.SetDestination(transform.position);
            nave.stoppingDistance = 100;
        }

        public override void CoolDown(float cooldown, int skill)
        {
            // Skill n writes slot n - 1, so n must be 1 to 11. Skill 6 with 8 s at Time.time 100
            // sets coolDowns[5] to 108, and MySkill6 refuses until then.
            coolDowns[(skill - 1)] = Time.time + cooldown;
        }

        public override void SetCoolDown(int skill, float cooldown)
        {

        }

        public override void Dead(int skill)
        {
            // StopAllCoroutines first cancels any pending skill or altered-state timer. Only after
            // that is DeadDelay started, so the death trigger is the last coroutine left. The
            // object is destroyed 3.75 s later, and deadAnim stops FixedUpdate until then.
            base.Dead(skill);
            StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);
            silence = false;
            StopAllCoroutines();
            currentState = StrikerState.AlteredState;
            if (isTargetAtatck)
            {
                targetAttack.SendMessage("Apagar");
                targetAttack = null;
            }
            

            nave.SetDestination(transform.position);
            nave.enabled = false;
            StrikerAnimC.SetBool(HashIDs.Instance.AttackPose, false);
            transformSender.enabled = false;
            StartCoroutine(DeadDelay());
            Destroy(gameObject, 3.75f);



            strikerFX.DeathAvatar();

            deadAnim = true;
        }

        #endregion



        #region ResetEndSkill
        private IEnumerator Shake(float duration)
        {

            // Waits in 0.1 s steps until the accumulated time reaches duration, so 0.35 s gives
            // four waits (at i = 0, 0.1, 0.2 and 0.3).
            for (float i = 0f; i < duration; i += 0.1F)
            {
                yield return new WaitForSeconds(0.1F);
            }
        }

        //Indica que la habilidad que lanza el cvalaner finalizo y retorna al estado de ataque
        private IEnumerator EndskillIE(float du = .5f)
        {
            // After the lock time, a queued move wins, then a queued attack on nexTarget, then a
            // held target or skill. In Stun, AlteredState or death it returns without clearing
            // skills, and ST, DC or EndAlterateState clear it when those end.
            yield return new WaitForSeconds(du);
            if (currentState == StrikerState.Stun || deadAnim || currentState == StrikerState.AlteredState)
            {
                yield break;
            }

            skills = false;
            AttackTime = 0f;
            nave.speed = speedRun;
            nave.acceleration = 25;
            nave.stoppingDistance = 0;
            if (nexState == StrikerState.Move)
            {
                nexState = StrikerState.Idle;
                currentState = StrikerState.Move;
                if (nave != null)
                {
                    nave.speed = speedRun;
                    nave.acceleration = 25;
                    nave.stoppingDistance = 0;
                    // Sets the destination directly from the click stored by MoveTo, and
                    // targetPosition so the Move state can detect arrival.
                    nave.destination = nexTouch;
                    targetPosition = nexTouch;
                }

                yield break;
            }
            if (nexState == StrikerState.Attack && skills == false)
            {
                nexState = StrikerState.Idle;
                AttackTime = 0;
                nave.speed = speedRun;
                nave.acceleration = 25;
                nave.stoppingDistance = 0;
                currentState = StrikerState.Attack;
                targetAttack = nexTarget;
                yield break;
            }



            if (isTargetAtatck == true || currentSkill != 0)
            {
                isConquer = false;
                currentState = currentSkill != 0 ? StrikerState.Skills : StrikerState.Attack;
            }
        }

        //Posiciona al avatar mediecna la habilidad Leap
        private IEnumerator EndLeap()
        {
            // Setting AttackTime to 0.45 s in the past leaves 0.24 s of the 0.69 s swing gate, so
            // the first swing after landing comes 0.24 s later.
            yield return new WaitForSeconds(1.2f);

            transformSender.enabled = true;
            nave.enabled = true;
            nave.speed = speedRun;
            nave.acceleration = 25;
            nave.stoppingDistance = 0;
            skills = false;
            AttackTime = Time.time - .45f;
            currentState = StrikerState.Attack;

        }

        //Indica a la maquina de estados que el tiemoo de alterar ha culminado
        private IEnumerator EndAlterateState(float du)
        {
            
            // knockRecive is cleared before the death and stun checks, so a later knock can land
            // even if this window ends in one of those states.
            yield return new WaitForSeconds(du);
            knockRecive = false;

            if(deadAnim == true)
            {
                yield break;
            }
            if (currentState == StrikerState.Stun)
            {
                yield break;
            }
            nave.enabled = true;
            transformSender.enabled = true;
            knockRecive = false;
            skills = false;

            // Sends (4,1) and fires _endAttack to close any interrupted animation. The agent is
            // then parked in Idle before the avatar resumes Skills or Attack.
            ArenaNetManager.Instance.SendAnimationState(4, 1);
          
            StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
            AttackTime = 0;
            nave.stoppingDistance = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;

            currentState = StrikerState.Idle;
            nave.SetDestination(this.transform.position);
            if (isTargetAtatck == true || currentSkill != 0)
            {
                isConquer = false;
                currentState = currentSkill != 0 ? StrikerState.Skills : StrikerState.Attack;
            }
            
        }

        //Indica el final del la maquina de estados para LastHit
        private IEnumerator EndLastHit(float du)
        {
            // After the wait, the target is released with its highlight off. The agent speed is
            // restored and the animator speed is zeroed in Idle.
            yield return new WaitForSeconds(du);
            if (isTargetAtatck)
            {
                targetAttack.SendMessage("Apagar");
                targetAttack = null;
            }
            AttackTime = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;

            currentState = StrikerState.Idle;
            nave.SetDestination(this.transform.position);
            StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);

        }

        //Maneja la posicion del Striker mientras realiza cada ataque del ChaintHit
        private IEnumerator PosicionarChaintHit(int[] Ids, float du = 0.25f)
        {
            // Each recipient is reached by teleporting 2 units past it on the line from the
            // current position, facing further along that line. From (0,0,0) with a recipient at
            // (4,0,0), the avatar lands at (6,0,0). The next hop starts from there.
            for (int i = 0; i < Ids.Length; i++)
            {
                
                Vector3 posiI = this.transform.position;
                Vector3 PosiF = PlayersManager.Instance.GetRecipient(Ids[i]).transform.position;

                Vector3 di = PosiF - posiI;
                di.Normalize();
                di = PosiF + di * 2f;
                transform.LookAt(new Vector3(di.x, this.transform.position.y, di.z));
                transform.position = di;
                this.SendMessage("ChainHitFx");
                yield return new WaitForSeconds(du);

            }

            // After the last hop, the lock is released and the agent is turned back on. The avatar
            // goes to Idle and the swing timer is reset.
            skills = false;

            nave.enabled = true;
            currentState = StrikerState.Idle;
            AttackTime = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;
        }

        private IEnumerator DelayToConquer()
        {
            yield return new WaitForSeconds(0.15f);
            //si todabia tiene a su target (los pings podria impedir que termine de llegar y moira antes)
            if (isTargetAtatck)
            {
                // Only the checkpoint id is sent, and only if a target is still held after the
                // 0.15 s wait.
                ISFSObject sendID = new SFSObject();
                sendID.PutInt("id", targetID);
                    
                ArenaNetManager.Instance.ConquerCheckpoint(sendID);
            }
        }

        private IEnumerator DeadDelay()
        {
            // The death trigger fires 0.25 s after Dead has stopped the agent and cleared the
            // pose.
            yield return new WaitForSeconds(0.25f);
            StrikerAnimC.SetTrigger(HashIDs.Instance._dead);
        }
        #endregion





        #region Messages by animation Events for useing the skills
        private IEnumerator AttackAnim()
        {
            // Opens the window in which ActionAttack stops re-targeting the agent. Its length is
            // timeAttackAn.
            attackAnim = true;
            yield return new WaitForSeconds(timeAttackAn);
            attackAnim = false;
        }
        /// <summary>
        /// Serialized, so the flag is visible in the Inspector while it toggles.
        /// </summary>
        [SerializeField]
        private bool attackAnim = false;



        //Desintegration Blow
        private void StartDB()
        {
        }

        private void DB()
        {
            Debug.Log("End desintegration blow");

            // Shows the skill 8 cooldown in the UI and stores its end time in slot 7, using
            // desintegrationsBlowCD as the length.
            UIManager.Instance.CoolDownShow(8, desintegrationsBlowCD, true);

            coolDowns[(8 - 1)] = Time.time + desintegrationsBlowCD;
        }

        //Rage & RageHP
        private void StartRG()
        {
            Debug.Log("Start Rage in : " + Time.time);
        }

        private void RG()
        {
            Debug.Log("End Rage in : " + Time.time);
        }

        //Stun
        private void StartST()
        {
            Debug.Log("stunn 2: " + Time.time);

            // Stun stops the agent before disabling it. The Stun state makes FixedUpdate return
            // early until ST runs.
            currentState = StrikerState.Stun;
            SendMove(0);
            StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);
            StrikerAnimC.SetTrigger(HashIDs.Instance.stun);
            if (nave.enabled == true)
            {
                nave.SetDestination(transform.position);
                nave.enabled = false;
            }
        }
        private void ST()
        {
            // Does nothing after death. Otherwise it re-enables movement and networking, releases
            // the lock, parks the agent, then resumes Skills or Attack like EndAlterateState.
            if (deadAnim == true)
            {
                return;
            }
            Debug.Log("End stunn 2: " + Time.time);
            nave.enabled = true;
            transformSender.enabled = true;

            skills = false;
            nave.stoppingDistance = 0;
            AttackTime = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;
            currentState = StrikerState.Idle;
            if (nave.enabled == true)
            {
                nave.SetDestination(this.transform.position);
            }

            StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
            transformSender.enabled = true;
            //If Estado
            if (isTargetAtatck == true || currentSkill != 0)
            {
                isConquer = false;
                currentState = currentSkill != 0 ? StrikerState.Skills : StrikerState.Attack;
            }


        }
        
        //Silence
        private void StartSI() {
            // Silence drops the selected skill and hides its ring. silence keeps cantSkills true
            // until SI. With a target held, the avatar goes back to Attack so basic swings
            // continue.
            currentSkill = 0;
            myRingRange.SetActive(false);
            silence = true;
            if (isTargetAtatck)
            {
                currentState = StrikerState.Attack;
            }

        }

        private void SI() {
            silence = false;


        }
        
        //HP & HPluss
        private void HPlus()
        {
        }

        //StartHPlus
        private void StartHPlus()
        {
        }

        //Ronin Armor
        private void StartRA() {
        }
        private void RA() {
        }

        //Disconnect
        private void StartDC() {
            // Disconnect freezes the avatar the same way StartST does, but fires the disconnect
            // trigger instead of stun.
            Debug.Log("Start Disconnect!!!!!!!!!!!!!!!!!!!!!" + Time.time);

            SendMove(0);
            StrikerAnimC.SetFloat(HashIDs.Instance._speed, 0);
            currentState = StrikerState.Stun;
            StrikerAnimC.SetTrigger(HashIDs.Instance.disconnect);
            if (nave.enabled == true)
            {
                nave.SetDestination(transform.position);
                nave.enabled = false;
            }
        }
        private void DC()
        {
            Debug.Log("end Disconnect!!!!!!!!!!!!!!!!!!!!!" + Time.time);
            // Same restore as ST, but without the death check, and the agent destination is reset
            // after the resume state is chosen.
            nave.enabled = true;
            transformSender.enabled = true;

            skills = false;
            nave.stoppingDistance = 0;
            AttackTime = 0;
            nave.speed = speedRun;
            nave.acceleration = 25;
            currentState = StrikerState.Idle;

            if (isTargetAtatck == true || currentSkill != 0)
            {
                isConquer = false;
                currentState = currentSkill != 0 ? StrikerState.Skills : StrikerState.Attack;
            }
            nave.SetDestination(this.transform.position);
            StrikerAnimC.SetTrigger(HashIDs.Instance._endAttack);
        }

        private void StartLL()
        {
        }

        private void LL()
        {
        }
        #endregion

        /// <summary>
        /// Each member has its own case in FixedUpdate. Stun, AlteredState and Leap also make
        /// cantSkills true.
        /// </summary>
        public enum StrikerState
        {
            Move = 0,
            Attack = 1,
            Idle = 2,
            Skills = 3,
            Stun = 4,
            AlteredState = 5,
            Leap = 6,
            LastHit = 7,
            Conquer = 8,
        }
    }
}
