/*
 * Defines a base arena avatar whose members are mostly virtual hooks. Their defaults return 0,
 * false or the avatar's own transform, or do nothing, so a plain instance stays still when told to
 * move, attack or use a skill. Dead and AttackTheClose do have behaviour. Dead resets shared UI
 * and input state through UIManager, SkillButtons and MouseMovement. AttackTheClose passes the
 * result of PlayersManager to the virtual AttackTarget, so an override handles the attack.
 */
using System;
using UnityEngine;
namespace Bravavia.Arena {
    public class AvatarArena : MonoBehaviour {
        /// <summary>
        /// The base getter returns 0 and the setter throws away the value it is given, so reads
        /// through a plain AvatarArena stay 0. The same holds for attackRate, speed and range
        /// below.
        /// </summary>
        public virtual float maximumRangeNormalAttack {
            get {
                return 0;
            }
            set {
            }
        } // Maximum Normal Attack Range for Ally

        // Rango Maximo del Ataque para Ataque Normal Aliado

        public int level { get; set; }

        public virtual float attackRate {
            get {
                return 0;
            }
            set {
            }
        } // Attack Rate

        // Tasa de Ataque

        public virtual float speed {
            get {
                return 0;
            }
            set {
            }
        } // Walking Speed

        // Velocidad Caminar

        public virtual float range {
            get {
                return 0;
            }
            set {
            }
        } // Range of active skills

        // Rango de Skills Activos

        public int[] ability = new int[10]; // Level of Each ability

        // Nivel de cada Hablilidad

        public float[] AbilityRange = new float[20]; // Range of Ability

        // Range da Habilidad

        public float[] pasiveRange = new float[8];

        /// <summary>
        /// This is read-only with a base value of 0, and it has no setter for an override to add
        /// to.
        /// </summary>
        public virtual int AvatarTipe {
            get {
                return 0;
            }
        }

        /// <summary>
        /// The base reports false, so code that checks attack mode on a plain AvatarArena sees it
        /// as not attacking.
        /// </summary>
        public virtual bool isTargetAtatck {
            get {
                return false;
            }
        } // Avatar is in Attack Mode

        // Avatar esta en modo ataque

        public virtual Transform TargetAttack {
            // The base falls back to the avatar's own transform rather than null, so callers get a
            // usable Transform from the default.
            get {
                return transform;
            }
        } // Avatar Target

        // Avatar Target

        public virtual void MoveTo(Vector3 selected_position) {
        }

        /// <summary>
        /// isAlly defaults to false, and AttackTheClose relies on that because it passes only the
        /// target.
        /// </summary>
        public virtual void AttackTarget(Transform target, bool isAlly = false) {
        }

        public virtual void TouchAlly(Transform target) {
        }

        /// <summary>
        /// The numbered skill hooks share one signature: a target, an ally flag and a deselect
        /// flag, with both flags defaulting to false. The base bodies do nothing.
        /// </summary>
        public virtual void MySkill1(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill2(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill3(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill4(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill5(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill6(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void TouchPosition(Vector3 position) {
        }

        public virtual void MySkill7(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill8(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill9(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill10(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill11(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill12(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill13(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill14(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill15(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill16(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill17(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void MySkill18(Transform target, bool isAlly = false, bool deselect = false) {
        }

        public virtual void KnockRecive() {
        }

        public virtual void ComeHere() {
        }

        public virtual void Stun(float du) {
        }

        public virtual void ToIdle() {
        }

        public virtual void CoolDown(float cooldown, int skill) {
        }

        public virtual void DeadTarget() {
        }

        /// <summary>
        /// Unlike the other hooks, this base body has effects, and the skill argument is not read.
        /// An override that skips base.Dead also skips this reset of the skill buttons, UI and
        /// touch state.
        /// </summary>
        public virtual void Dead(int skill) {
            UIManager.Instance.DesBlockSkillsButton(true);
            UIManager.Instance.ResetAll();
            // currentSkill and touchButton are reached through the SkillButtons type, so this
            // reset applies to shared state, not just to this avatar.
            SkillButtons.currentSkill = 1;
            SkillButtons.touchButton = false;
            MouseMovement.Instance.isOnliTouchField = false;
        }

        public virtual void Conquer(Transform checkpoint) {
        }

        /// <summary>
        /// Attacks the transform returned by PlayersManager.Instance.ClosestMe through the virtual
        /// AttackTarget, so an override decides how the attack runs.
        /// </summary>
        public void AttackTheClose() {
            Transform t = PlayersManager.Instance.ClosestMe();

            // A null result means there is nothing to attack, and the method returns without
            // calling AttackTarget.
            if(t != null) {
                AttackTarget(t);
            }
        }


        public virtual void SkillsPerpetuationInTime(string skill, float cd) {
        }

        /// <summary>
        /// The parameters run skill then cooldown, the reverse of CoolDown above, so swapping calls
        /// between the two mixes up the arguments.
        /// </summary>
        public virtual void SetCoolDown(int skill, float cooldown) {
        }

        public virtual void EndHoldScreen(float touchScreenDuration) {
        }

        public virtual void AddIDList(int id) {
        }

        public virtual void RemoveIDList(int id) {
        }

        public virtual void SetNave(Vector3 posi) {
        }
    }
}
