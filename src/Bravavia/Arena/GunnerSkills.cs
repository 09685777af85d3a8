/*
 * Drives the gunner character's Animator and particle effects from network events on top of
 * NetPlayers. AnimSinc turns numbered sync messages into Animator triggers, bools and floats, and
 * points GunnerParticlesFX at a player, avatar or turret. Start must run first, because it caches
 * the Animator and effects component that almost every later call uses. StartAS and AS bracket an
 * aerial-shot phase whose flag changes which attack trigger AnimSinc fires. A spawned drone is
 * kept in one field for Explosion and DroneAction.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace Bravavia.Arena
{
    public class GunnerSkills : NetPlayers
    {
        #region VARIABLES

        /// <summary>
        /// Ground-level point written by SetSkillAnimation for skills 5 and 6; MorteroTarget,
        /// BazookaTarget and MorteroTarget1 all read this one value.
        /// </summary>
        Vector3 morteroTarget;
        Animator gunnerAnimControl;
        GunnerParticlesFX gunnerFX;
        /// <summary>
        /// Layer saved by StartAS and put back by AS; it stays 0 until StartAS first runs, so an AS
        /// without a prior StartAS sets layer 0.
        /// </summary>
        int lastLayer;
        /// <summary>
        /// Most recently spawned drone; SpawnDrone overwrites it, so Explosion and DroneAction only
        /// reach the latest one.
        /// </summary>
        GameObject miDron;
        /// <summary>
        /// True between StartAS and AS; while it is set, the attack cases of AnimSinc fire the
        /// aerial attack trigger instead of the basic or second attack.
        /// </summary>
        bool isAerealShots;

        #endregion

        #region PROPERTIES

        public override float ThisRange
        {
            set
            {
                // Each assignment looks up GunnerParticlesFX again and passes the value to its
                // MyRange.
                GetComponent<GunnerParticlesFX>().MyRange = value;
            }
        }

        public Vector3 MorteroTarget
        {
            get
            {
                return MorteroTarget1;
            }
        }

        public Vector3 BazookaTarget
        {
            get
            {
                return MorteroTarget1;
            }
        }

        public Vector3 MorteroTarget1
        {
            get
            {
                return morteroTarget;
            }
            set
            {
                morteroTarget = value;
            }
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Hides the opposite side's bar and level display: an allied gunner hides netLifeEnemy and
        /// levelE, any other gunner hides netLifeAllied and levelA.
        /// </summary>
        public override void Start()
        {
            gunnerAnimControl = GetComponent<Animator>();
            gunnerFX = GetComponent<GunnerParticlesFX>();
            if (isAlied)
            {
                netLifeEnemy.gameObject.SetActive(false);
                levelE.gameObject.SetActive(false);
            }
            else
            {
                netLifeAllied.gameObject.SetActive(false);
                levelA.gameObject.SetActive(false);
            }
        }

        public override void AnimateSkill1()
        {
            // skillHash is zero-based, so index 0 is the hash of "Skill 1"; AnimateSkill12
            // likewise uses index 11 for "Skill 12".
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[0]);
        }

        public override void AnimateSkill2()
        {
        }

        public override void AnimateSkill3()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[2]);
        }

        public override void AnimateSkill4()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[3]);
        }

        public override void AnimateSkill5()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[4]);
        }

        public override void AnimateSkill6()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[5]);
        }

        public override void AnimateSkill7()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[6]);
        }

        public override void AnimateSkill8()
        {
            gunnerAnimControl.SetTrigger("ChargedBol");
        }

        public override void ChargeBoltShoot()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[7]);
        }

        public override void AnimateSkill9()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[8]);
        }

        public override void AnimateSkill10()
        {
        }

        public override void AnimateSkill11()
        {
        }

        public override void AnimateSkill12()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[11]);
        }

        /// <summary>
        /// msg picks the action and layer carries its argument, whose meaning depends on msg: a
        /// pose flag (0), a speed (1), a player ID (2, 6, 7, 8) or a turret index (11, 12, 15, 28,
        /// 29). Codes 9, 13, 14 and any unlisted value do nothing.
        /// </summary>
        public override void AnimSinc(int msg, int layer)
        {
            switch (msg)
            {
                case 0:
                    // Only 1 enters the attack pose; any other value leaves it and also fires the
                    // end-attack trigger.
                    if (layer == 1)
                    {
                        gunnerAnimControl.SetBool(HashIDs.Instance.AttackPose, true);
                    }
                    else
                    {
                        gunnerAnimControl.SetBool(HashIDs.Instance.AttackPose, false);
                        gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    }
                    break;
                case 1:
                    // The int argument becomes the Speed float directly, e.g. layer 3 sets Speed
                    // to 3.0.
                    gunnerAnimControl.SetFloat(HashIDs.Instance._speed, layer);
                    break;
                case 2:
                    if (isAerealShots)
                        gunnerAnimControl.SetTrigger(HashIDs.Instance.AerealShotdAttack);
                    else
                        gunnerAnimControl.SetTrigger(HashIDs.Instance._attack);
                    gunnerFX.Target = PlayersManager.Instance.GetAvatar(layer);
                    break;
                case 3:
                    // Death: cancels any attack and zeroes Speed, then fires Dead.
                    gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0f);
                    gunnerAnimControl.SetTrigger(HashIDs.Instance._dead);
                    break;
                case 4:
                    GetComponent<GunnerParticlesFX>().EndConquer();
                    gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    break;
                case 5:
                    GetComponent<GunnerParticlesFX>().EndConquer();
                    gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    break;
                case 6:
                    if (isAerealShots)
                        gunnerAnimControl.SetTrigger(HashIDs.Instance.AerealShotdAttack);
                    else
                        gunnerAnimControl.SetTrigger(HashIDs.Instance._attack2);
                    // When the ID is the local player's own, the effects aim at the local avatar;
                    // otherwise at the recipient object for that ID.
                    gunnerFX.Target = ArenaNetManager.Instance.myID == layer ? PlayersManager.Instance.Avatar.transform : PlayersManager.Instance.GetRecipient(layer).transform;
                    break;
                case 7:
                    Debug.Log("Sniper Avatar la: " + layer);
                    gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[10]);
                    gunnerFX.Target = ArenaNetManager.Instance.myID == layer ? PlayersManager.Instance.Avatar.transform : PlayersManager.Instance.GetRecipient(layer).transform;
                    break;
                case 8:
                    // Only retargets the effects, with no animation change.
                    gunnerFX.Target = layer == ArenaNetManager.Instance.id ? PlayersManager.Instance.Avatar.transform : PlayersManager.Instance.GetRecipient(layer).transform;
                    break;
                case 9:
                    break;
                case 10:
                    gunnerAnimControl.SetTrigger(HashIDs.Instance.Conquer);
                    break;
                case 11:
                    if (isAerealShots)
                        gunnerAnimControl.SetTrigger(HashIDs.Instance.AerealShotdAttack);
                    else
                        gunnerAnimControl.SetTrigger(HashIDs.Instance._attack);
                    // Turret versions of cases 2 and 6: layer goes to GetTurretsObget and the
                    // effects aim at that object.
                    gunnerFX.Target = PlayersManager.Instance.GetTurretsObget(layer).transform;
                    break;
                case 12:
                    if (isAerealShots)
                        gunnerAnimControl.SetTrigger(HashIDs.Instance.AerealShotdAttack);
                    else
                        gunnerAnimControl.SetTrigger(HashIDs.Instance._attack2);
                    gunnerFX.Target = PlayersManager.Instance.GetTurretsObget(layer).transform;
                    break;
                case 13:
                    break;
                case 14:
                    break;
                case 15:
                    gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[10]);
                    gunnerFX.Target = PlayersManager.Instance.GetTurretsObget(layer).transform;
                    break;
                case 25:
                    gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    // Ends any attack before the grapple-received reaction; case 26 does the same
                    // for the stun reaction.
                    gunnerAnimControl.SetTrigger(HashIDs.Instance.grappleR);
                    break;
                case 26:
                    gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    gunnerAnimControl.SetTrigger(HashIDs.Instance.stun);
                    break;
                case 27:
                    gunnerAnimControl.SetTrigger(HashIDs.Instance.stunE);
                    break;
                case 28:
                    if (isAerealShots)
                        gunnerAnimControl.SetTrigger(HashIDs.Instance.AerealShotdAttack);
                    else
                        gunnerAnimControl.SetTrigger(HashIDs.Instance._attack);
                    gunnerFX.Target = PlayersManager.Instance.GetTurretsControl(layer).transform;
                    break;
                case 29:
                    if (isAerealShots)
                        gunnerAnimControl.SetTrigger(HashIDs.Instance.AerealShotdAttack);
                    else
                        gunnerAnimControl.SetTrigger(HashIDs.Instance._attack2);
                    gunnerFX.Target = PlayersManager.Instance.GetTurretsControl(layer).transform;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only skills 5 and 6 carry data: the "x" and "z" floats become a point on the ground
        /// plane, e.g. x 3.5 and z -2 give (3.5, 0, -2). Every other skill number is ignored.
        /// </summary>
        public override void SetSkillAnimation(int skill, ISFSObject dt)
        {
            switch (skill)
            {
                case 5:
                case 6:
                    MorteroTarget1 = new Vector3(dt.GetFloat("x"), 0f, dt.GetFloat("z"));
                    break;
                default:
                    break;
            }
        }

        public override void StartST()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.stun);
        }

        public override void ST()
        {
            // Guarded so a call before Start has cached the Animator does nothing instead of
            // throwing.
            if (gunnerAnimControl != null)
                gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
        }

        public override void KnockRecive()
        {
            GetComponent<GunnerParticlesFX>().EndConquer();
            gunnerAnimControl.SetTrigger(HashIDs.Instance.sKnockG);
        }

        public void Explosion()
        {
            if (miDron != null)
                miDron.GetComponent<DroneManager>().DestroyDrone();
        }

        public override void StartDC()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance.disconnect);
        }

        public override void DC()
        {
            gunnerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
        }

        #endregion

        #region PRIVATE METHODS

        void AnimateSkill13()
        {
        }

        void AnimateSkill14()
        {
        }

        void AnimateSkill15()
        {
        }

        void AnimateSkill16()
        {
        }

        void SpawnDrone(int dron)
        {
            // One unit behind the gunner at ground height, since forward is a unit vector: at (4,
            // 2, 6) facing +z this gives (4, 0, 5). The drone takes the gunner's rotation.
            Vector3 spawnPosition = new Vector3(transform.position.x, 0f, transform.position.z) - transform.forward;
            switch (dron)
            {
                case 1:
                    miDron = Instantiate(Resources.Load<GameObject>("Drons/ShieldDrone"), spawnPosition, transform.rotation);
                    break;
                case 2:
                    miDron = Instantiate(Resources.Load<GameObject>("Drons/Attack_Drone"), spawnPosition, transform.rotation);
                    break;
                default:
                    // Any other code returns before assigning, so an existing drone stays
                    // referenced.
                    return;
            }
            if (miDron == null)
                return;
            miDron.GetComponent<DroneManager>().SetTargetDrone(transform);
        }

        void DroneAction(int otherID)
        {
            // Passes the other player's ID to the drone's RestoreShield handler; nothing happens
            // when no drone exists.
            if (miDron != null)
                miDron.SendMessage("RestoreShield", otherID);
        }

        void StartFT()
        {
            // The "Skill 2" hash is used as a bool here, held true until FT clears it, unlike the
            // triggers used by the other skills.
            gunnerAnimControl.SetBool(HashIDs.Instance.skillHash[1], true);
        }

        void FT()
        {
            gunnerAnimControl.SetBool(HashIDs.Instance.skillHash[1], false);
        }

        void StartAS()
        {
            // Speed is zeroed and the object is moved to the Untouchable layer after its current
            // layer is saved; AS must follow to restore both the layer and the normal attack
            // triggers.
            isAerealShots = true;
            gunnerAnimControl.SetTrigger(HashIDs.Instance.skillHash[9]);
            gunnerAnimControl.SetFloat(HashIDs.Instance._speed, 0f);
            lastLayer = gameObject.layer;
            gameObject.layer = LayerMask.NameToLayer("Untouchable");
        }

        void AS()
        {
            isAerealShots = false;
            gameObject.layer = lastLayer;
        }

        void BouncingBullets()
        {
        }

        void GunNova()
        {
        }

        void StartCB()
        {
        }

        void CB()
        {
        }

        void StartSP()
        {
            // Sniper pose is a bool held between StartSP and SP; AnimSinc case 7 fires the "Skill
            // 11" trigger separately.
            gunnerAnimControl.SetBool(HashIDs.Instance.SniperPosition, true);
        }

        void SP()
        {
            gunnerAnimControl.SetBool(HashIDs.Instance.SniperPosition, false);
        }

        void StartSB()
        {
        }

        void SB()
        {
        }

        #endregion
    }
}
