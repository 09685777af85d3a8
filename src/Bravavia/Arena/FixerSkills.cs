/*
 * Drives one networked character's animations and effects from skill calls and socket messages.
 * Start caches the Animator and FixerParticlesFX, and most calls below use those cached
 * references. Start also hides the enemy or the allied health bar and level, depending on isAlied.
 * AnimSinc and SetSkillAnimation turn incoming command numbers into animator parameters and
 * triggers, and SetSkillAnimation also stores a ground point exposed through MorteroTarget. Other
 * methods toggle visibility, spawn one drone, and forward actions to it.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace Bravavia.Arena
{
    public class FixerSkills :NetPlayers
    {
        /// <summary>
        /// This is set in Start, and every trigger below goes through it, so a call made before
        /// Start throws a null reference except in ST, which checks for it.
        /// </summary>
        private Animator fixerAnimControl;
        /// <summary>
        /// Only SetSkillAnimation assigns this point, always with y set to 0.
        /// </summary>
        private Vector3 morteroTarget;
        private FixerParticlesFX fixerVFX;
        private Renderer[] partsRender;

        /// <summary>
        /// The setter looks up the component on each call instead of using the cached fixerVFX, so
        /// it works even before Start has run.
        /// </summary>
        public override float ThisRange { set => GetComponent<FixerParticlesFX>().MyRange = value; }

        [Space(3)]
        [Header("Teleport")]
        [SerializeField]
        private GameObject pivot;
        [SerializeField]
        private GameObject shadow;
        /// <summary>
        /// Holds the last drone spawned. It stays null until SpawnDrone is called with 1 or 2.
        /// </summary>
        private GameObject miDron;

        public override void Start()
        {
            fixerVFX = GetComponent<FixerParticlesFX>();
            fixerAnimControl = GetComponent<Animator>();

            // An allied character keeps its allied bar and level and hides the enemy ones, and an
            // enemy character does the reverse.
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

        /// <summary>
        /// Skill 1 only plays effects and sets no animator trigger. It calls VampiricAttack before
        /// VampiricAttackIni.
        /// </summary>
        public override void AnimateSkill1()
        {
            fixerVFX.VampiricAttack();
            fixerVFX.VampiricAttackIni();
        }
        public override void AnimateSkill2()
        {
            // Skill numbers start at 1 but skillHash indices start at 0, so skill 2 uses
            // skillHash[1], and the same offset holds up to skill 18 and skillHash[17].
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[1]);
        }
        public override void AnimateSkill3()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[2]);
        }
        public override void AnimateSkill4()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[3]);
        }
        public override void AnimateSkill5()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[4]);
        }
        public override void AnimateSkill6()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[5]);
        }
        public override void AnimateSkill7()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[6]);
            // Skill 7 also starts the teleport effect along with its trigger.
            fixerVFX.Teleport();
        }
        public override void AnimateSkill8()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[7]);
        }
        public override void AnimateSkill9()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[8]);
        }
        public override void AnimateSkill10()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[9]);
        }
        public override void AnimateSkill11()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[10]);
        }
        public override void AnimateSkill12()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[11]);
        }
        /// <summary>
        /// Skills 13 to 18 are private and not overrides, so code outside this class can't call
        /// them as part of the base interface.
        /// </summary>
        void AnimateSkill13()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[12]);
        }
          void AnimateSkill14()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[13]);
        }
        void AnimateSkill15()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[14]);
        }
        void AnimateSkill16()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[15]);
        }

        void AnimateSkill17()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[16]);
        }

         void AnimateSkill18()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[17]);
        }

        public override void KnockRecive()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.sKnockG);
            // A knockback also ends the conquer effect.
            fixerVFX.EndConquer();
        }

        /// <summary>
        /// msg picks the command. layer is reused as a float parameter value for SetSpeed,
        /// AutoAttack and AA2 and is ignored for the others; for example, SetSpeed with layer 3
        /// sets the speed parameter to 3.0.
        /// </summary>
        public override void AnimSinc(int msg, int layer)
        {
            switch (msg)
            {
                case (int)SocketComands.SetSpeed:
                    fixerAnimControl.SetFloat(HashIDs.Instance._speed, (float)layer);
                    break;
                case (int)SocketComands.AutoAttack:
                    fixerAnimControl.SetFloat(HashIDs.Instance.attackRangeHash, (float)layer);
                    fixerAnimControl.SetTrigger(HashIDs.Instance._attack);
                    break;
                case (int)SocketComands.KillPlayer:
                    fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    fixerAnimControl.SetTrigger(HashIDs.Instance._dead);
                    break;
                // OnHit1 and OnHit2 do the same thing: end the conquer effect, then set
                // _endAttack.
                case (int)SocketComands.OnHit1:
                    fixerVFX.EndConquer();
                    fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    break;
                case (int)SocketComands.OnHit2:
                    fixerVFX.EndConquer();
                    fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    break;
                case (int)SocketComands.AA2:
                    fixerAnimControl.SetFloat(HashIDs.Instance.attackRangeHash, (float)layer);
                    fixerAnimControl.SetTrigger(HashIDs.Instance._attack2);
                    break;
                // GKing has no effect on this character.
                case (int)SocketComands.GKing:
                    break;
                case (int)SocketComands.Conquer:
                    fixerVFX.StartConquer();
                    fixerAnimControl.SetTrigger(HashIDs.Instance.Conquer);
                    break;
                // CKnock ends the conquer effect and the attack, then sets the grapple reaction
                // trigger.
                case (int)SocketComands.CKnock:
                    fixerVFX.EndConquer();
                    fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    fixerAnimControl.SetTrigger(HashIDs.Instance.grappleR);
                    break;
                case (int)SocketComands.C4:
                    fixerVFX.EndConquer();
                    fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
                    fixerAnimControl.SetTrigger(HashIDs.Instance.stun);
                    break;
                case (int)SocketComands.Stun:
                    fixerVFX.EndConquer();
                    fixerAnimControl.SetTrigger(HashIDs.Instance.stunE);
                    break;
                // Unknown messages are ignored.
                default:
                    break;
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
        /// Each listed skill stores the received x and z as morteroTarget with y set to 0; for
        /// example, skill 8 with x 4 and z -2 stores (4, 0, -2). Case 3 stores the point without
        /// setting any trigger, and unlisted skills change nothing.
        /// </summary>
        public override void SetSkillAnimation(int skill, ISFSObject dt)
        {
            switch (skill)
            {
                case 3:
                    // dt must contain float values under the keys "x" and "z".
                    morteroTarget = new Vector3(dt.GetFloat("x"), 0, dt.GetFloat("z"));
                    break;
                case 8:
                    fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[7]);
                    morteroTarget = new Vector3(dt.GetFloat("x"), 0, dt.GetFloat("z"));
                    break;
                case (int)SocketComands.Skill11:
                    fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[10]);
                    morteroTarget = new Vector3(dt.GetFloat("x"), 0, dt.GetFloat("z"));
                    break;
                case (int)SocketComands.Skill12:
                    fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[11]);
                    morteroTarget = new Vector3(dt.GetFloat("x"), 0, dt.GetFloat("z"));
                    break;
                case (int)SocketComands.Skill13:
                    fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[12]);
                    morteroTarget = new Vector3(dt.GetFloat("x"), 0, dt.GetFloat("z"));
                    break;
                case (int)SocketComands.Skill14:
                    fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[13]);
                    morteroTarget = new Vector3(dt.GetFloat("x"), 0, dt.GetFloat("z"));
                    break;
                case (int)SocketComands.Skill17:
                    fixerAnimControl.SetTrigger(HashIDs.Instance.skillHash[16]);
                    morteroTarget = new Vector3(dt.GetFloat("x"), 0, dt.GetFloat("z"));
                    break;
                default: break;
            }
        }

        public override void StartST()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.stun);
        }

        public override void ST()
        {
            // This is the only trigger call here that checks for a missing Animator, so it can run
            // before Start without error.
            if (fixerAnimControl != null)
            {
                fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
            }
        }

        /// <summary>
        /// Hiding does four things: it tells UIManager by iD, hides the shadow and pivot, and moves
        /// the object to the "3DUI" layer. IN undoes each step and puts the object back on the
        /// "EPlayers" layer.
        /// </summary>
        public void StartIN()
        {
            UIManager.Instance.Invisible(iD);
            shadow.SetActive(false);
            pivot.SetActive(false);
            gameObject.layer = LayerMask.NameToLayer("3DUI");
        }

        public void IN()
        {
            shadow.SetActive(true);
            gameObject.layer = LayerMask.NameToLayer("EPlayers");
            pivot.SetActive(true);
            UIManager.Instance.Visible(iD);
        }

        private void SpawnDrone(int dron)
        {
            // transform.forward has length 1, so the drone appears one unit behind the character
            // at ground height; a character at (5, 2, 5) facing +z gives (5, 0, 4).
            Vector3 dronPos = new Vector3(transform.position.x, 0, transform.position.z) - transform.forward;
            switch (dron)
            {
                case 1:
                    miDron = Instantiate(Resources.Load<GameObject>("Drons/ShieldDrone"), dronPos, transform.rotation);
                    break;
                case 2:
                    miDron = Instantiate(Resources.Load<GameObject>("Drons/Attack_Drone"), dronPos, transform.rotation);
                    break;
                // Any other value returns before the DroneManager call and leaves miDron as it
                // was.
                default:
                    return;
            }
            // Passes this transform to the new drone's DroneManager.
            miDron.GetComponent<DroneManager>().SetTargetDrone(transform);
        }

        private void DroneAction(int otherID)
        {
            if (miDron != null)
            {
                // SendMessage looks up RestoreShield by name on the drone's components and passes
                // otherID to it. With the default options, Unity logs an error if no component has
                // that method.
                miDron.SendMessage("RestoreShield", otherID);
            }
        }

        public void Explosion()
        {
            if (miDron != null)
            {
                // Only tells the drone to destroy itself. miDron itself is not cleared here.
                miDron.GetComponent<DroneManager>().DestroyDrone();
            }
        }

        private void LifeLink()
        {
        }


        /// <summary>
        /// This pairs with DC in the same way StartST pairs with ST: the start call sets a status
        /// trigger, and the end call sets _endAttack.
        /// </summary>
        public override void StartDC()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance.disconnect);
        }

        public override void DC()
        {
            fixerAnimControl.SetTrigger(HashIDs.Instance._endAttack);
        }

        private void Heal()
        {

        }

        private void Rebound()
        {
            
        }

        private void SacredExtasis()
        {

        }
    }
}
