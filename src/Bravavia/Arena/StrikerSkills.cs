/*
 * Drives the on-screen state of one arena fighter. It turns integer sync codes into Animator
 * triggers, spawns and steers a single companion drone loaded from Resources, and updates life and
 * shield bars with floating number popups. Start must run before AnimSinc, because it caches the
 * Animator. SetLevel should run before LifePlayer or SheldPlayer: until then both maxima are zero,
 * so every popup shows 1. Drone methods do nothing while no drone exists, and the message icon
 * hides itself four seconds after the latest request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia.Arena
{

    public class StrikerSkills : MonoBehaviour
    {
        [SerializeField]
        private GameObject lastHitHologram;
        [SerializeField]
        private Animator healfeedback;
        [SerializeField]
        private Animator shieldFeedback;
        [SerializeField]
        private Animator damageFeedback;

        private Animator animator;
        private GameObject miDron;
        private UnityEngine.AI.NavMeshAgent dronNave;
        /// <summary>
        /// Returns the life bar's current fill as a fraction, not a point value.
        /// </summary>
        public float Heal
        {
                get { return Life.fillAmount; }
            }

        [SerializeField]
        private Image Life;
        [SerializeField]
        private Image Shield;
        [SerializeField]
        private Text Name;
        [SerializeField]
        private Text shadowName;
        [SerializeField]
        private Image turretPointedAtYou1;
        [SerializeField]
        private Image turretPointedAtYou2;
        [SerializeField]
        private Text level;
        [SerializeField]
        private GameObject lifeDamageFeedBack;
        [SerializeField]
        private GameObject lifeHealFeedBack;
        [SerializeField]
        private Transform netCanvas;
        /// <summary>
        /// Cycles 1, 2, 0, 1 and so on, so that consecutive popups pick different entries of the
        /// three feedback triggers.
        /// </summary>
        private int numero = 0;
        [SerializeField]
        private Material fixerInvis;
        /// <summary>
        /// Holds the original materials of the drone renderers that are not on layer 0, in the same
        /// order as droneParts. StartIN fills it and IN reads it back.
        /// </summary>
        private Material[] droneMaterial;
        private Renderer[] droneParts;

        /// <summary>
        /// Set by SetLevel and used to turn a change in bar fraction into the number shown in a
        /// popup.
        /// </summary>
        private float maxHeal;
        private float maxShield;


        [Space(5)] [Header("Message")]
        [SerializeField] private Image messageIcon;

        [SerializeField] private Sprite iNeedHealing;
        [SerializeField] private Sprite okIcon;

        public virtual void Start()
        {
            animator = GetComponent<Animator>();
        }

        public void Skill11()
        {
        }


        /// <summary>
        /// msg selects the reaction, and layer is used only by code 1 as the speed value. Most
        /// state codes fire _endAttack first, so a running attack is cut off before the new
        /// trigger. Codes 0, 7, 8 and any other unlisted value do nothing.
        /// </summary>
        public virtual void AnimSinc(int msg, int layer)
        {

            switch (msg)
            {
                case 0:
                    break;
                case 1:
                    animator.SetFloat(HashIDs.Instance._speed, layer);
                    break;
                case 2://atack
                    animator.SetTrigger(HashIDs.Instance._attack);

                    break;
                case 3://DEAD
                    animator.SetTrigger(HashIDs.Instance._endAttack);
                    animator.SetTrigger(HashIDs.Instance._dead);

                    break;
                case 4://END ATAKC
                    animator.SetTrigger(HashIDs.Instance._endAttack);
                    break;
                case 5://MOVE
                    // Calls EndGrapple on every component of this GameObject before ending the
                    // attack.
                    SendMessage("EndGrapple");
                    animator.SetTrigger(HashIDs.Instance._endAttack);
                    break;
                case 6://atack2
                    animator.SetTrigger(HashIDs.Instance._attack2);

                    break;
                case 9:
                    animator.SetTrigger(HashIDs.Instance._endAttack);
                    animator.SetTrigger(HashIDs.Instance.sKnockG);
                    break;
                case 25:
                    animator.SetTrigger(HashIDs.Instance._endAttack);
                    animator.SetTrigger(HashIDs.Instance.grappleR);
                    break;
                case 26:
                    animator.SetTrigger(HashIDs.Instance._endAttack);
                    animator.SetTrigger(HashIDs.Instance.stun);
                    break;
                case 27:
                    animator.SetTrigger(HashIDs.Instance.stunE);
                    break;
                default:
                    break;

            }

        }

        public void Knock()
        {
        }
        public void KnockReciveEnd()
        {
        }
        public void SpawnDrone(int dron)
        {
            // Starts from the fighter's position with height forced to zero, then steps one unit
            // back along its facing direction, so the drone appears behind it.
            Vector3 pos = new Vector3(transform.position.x, 0, transform.position.z) - transform.forward;
            // 1 loads the shield drone and 2 the attack drone. Any other value returns before
            // anything is assigned, so miDron and dronNave keep their previous values.
            switch (dron)
            {
                case 1:
                    miDron = Instantiate(Resources.Load<GameObject>("Drons/ShieldDrone"), pos, transform.rotation);
                    break;
                case 2:
                    miDron = Instantiate(Resources.Load<GameObject>("Drons/Attack_Drone"), pos, transform.rotation);
                    break;
                default:
                    return;
            }
            // Makes the drone follow this fighter and caches its NavMeshAgent for DroneSpeed.
            miDron.GetComponent<DroneManager>().SetTargetDrone(transform);
            dronNave = miDron.GetComponent<UnityEngine.AI.NavMeshAgent>();
        }
        public void Explosion()
        {
            if (miDron != null)
            {
                miDron.GetComponent<DroneManager>().DestroyDrone();
            }
        }

        public void DroneAction(int otherID)
        {
            if (miDron != null)
            {
                // Passes otherID to the drone's RestoreShield handler through SendMessage.
                miDron.SendMessage("RestoreShield", otherID);
            }
        }


        private void DroneSpeed(float speed)
        {
            if (miDron == null)
            {
                return;
            }
            dronNave.speed = speed;
        }

        /// <summary>
        /// sheldi is the new fill from 0 to 1. Example: fill 0.8, new 0.5 and maxShield 40 give
        /// (int)(0.3 * 40 + 1) = 13. A drop spawns the damage popup and a rise spawns the heal
        /// popup. The bar is updated last, so the comparisons above use the old fill.
        /// </summary>
        public void SheldPlayer(float sheldi)
        {
            // Skips popups when the value has not really changed.
            if (Mathf.Approximately(Shield.fillAmount, sheldi)) return;
            int num = (int)(Mathf.Abs(sheldi - Shield.fillAmount) * maxShield + 1);
            if (Shield.fillAmount > sheldi)
            {
                GameObject daño = Instantiate(lifeDamageFeedBack);
                // Parents the popup under netCanvas at its origin, with a fixed tilt so it faces
                // the camera angle.
                daño.transform.parent = netCanvas;
                daño.transform.localPosition = Vector3.zero;
                daño.transform.localRotation = Quaternion.Euler(41, 118, 0);
                // numero is advanced before indexing, so the first popup uses trigger 1. Both
                // branches share this counter and the HealFeedback array.
                daño.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = ((numero + 1) % 3)]);
                daño.GetComponent<Text>().text = "" + num;
            }
            else
            {
                GameObject heal = Instantiate(lifeHealFeedBack);
                heal.transform.parent = netCanvas;
                heal.transform.localPosition = Vector3.zero;
                heal.transform.localRotation = Quaternion.Euler(41, 118, 0);
                heal.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = ((numero + 1) % 3)]);
                heal.GetComponent<Text>().text = "" + num;

            }

            Shield.fillAmount = sheldi;


        }
        /// <summary>
        /// Works like SheldPlayer but scales by maxHeal. For example, going from 1.0 to 0.75 with
        /// maxHeal 20 shows (int)(0.25 * 20 + 1) = 6.
        /// </summary>
        public void LifePlayer(float lifei)
        {
            if (Mathf.Approximately(Life.fillAmount, lifei)) return;
            int num = (int)(Mathf.Abs(lifei - Life.fillAmount) * maxHeal + 1);
            if (Life.fillAmount > lifei)
            {
                GameObject daño = Instantiate(lifeDamageFeedBack);
                daño.transform.parent = netCanvas;
                daño.transform.localPosition = Vector3.zero;
                daño.transform.localRotation = Quaternion.Euler(41, 118, 0);
                daño.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = ((numero + 1) % 3)]);
                daño.GetComponent<Text>().text = "" + num;
            }
            else
            {
                GameObject heal = Instantiate(lifeHealFeedBack);
                heal.transform.parent = netCanvas;
                heal.transform.localPosition = Vector3.zero;
                heal.transform.localRotation = Quaternion.Euler(41, 118, 0);
                heal.GetComponent<Animator>().SetTrigger(HashIDs.Instance.HealFeedback[numero = ((numero + 1) % 3)]);
                heal.GetComponent<Text>().text = "" + num;
            }

            Life.fillAmount = lifei;

        }

        public void SetNamePlayer(string miNAme)
        {
            // Names of 12 characters or more are cut to their first 12. The label and its shadow
            // always get the same text.
            if (miNAme.Length >= 12)
            {
                miNAme = miNAme.Substring(0, 12);
            }
            Name.text = miNAme;
            shadowName.text = miNAme;
        }

        public void SetLevel(int nivelAvatar, int type)
        {
            // Shows the level number only in conquest mode, and a single space otherwise.
            level.text = ArenaNetManager.Instance.IsConquest ? "" + nivelAvatar : " ";
            var health = 13.5f + 1.5f * nivelAvatar;
            maxHeal = Avatar.MaxHEalthT(type, nivelAvatar);
            maxShield = Avatar.MaxShieldT(type, nivelAvatar);
        }

        public void AimYou()
        {
        }

        /// <summary>
        /// Hides both turret-aim indicators after two seconds.
        /// </summary>
        IEnumerator ApagarAimTurrets()
        {
            yield return new WaitForSeconds(2.0f);
            turretPointedAtYou1.gameObject.SetActive(false);
            turretPointedAtYou2.gameObject.SetActive(false);
        }


        /// <summary>
        /// Swaps each drone renderer not on layer 0 to fixerInvis and stores its material first.
        /// The array is sized for every renderer, but only the first aux slots are filled.
        /// </summary>
        void StartIN()
        {
            if (miDron == null)
            {
                return;
            }
            droneParts = miDron.GetComponentsInChildren<Renderer>();
            droneMaterial = new Material[droneParts.Length];
            var aux = 0;
            foreach (var item in droneParts)
            {
                if (item.gameObject.layer == 0) continue;
                droneMaterial[aux] = item.material;
                aux++;
                item.material = fixerInvis;
            }
        }
        /// <summary>
        /// Restores the stored materials. It walks droneParts with the same layer filter as
        /// StartIN, so the indices line up, and it relies on StartIN having filled both arrays.
        /// </summary>
        void IN()
        {
            if (miDron == null)
            {
                return;
            }
            var aux = 0;
            foreach (var item in droneParts)
            {
                if (item.gameObject.layer == 0) continue;
                item.material = droneMaterial[aux];
                aux++;
            }
        }

        public void INeedHealing()
        {
            // Stopping and then restarting the named coroutine gives each new message its full
            // four seconds, instead of letting an earlier timer hide it early. The string must
            // match the method name for both calls.
            StopCoroutine("HideMessage");

            this.messageIcon.gameObject.SetActive(true);
            this.messageIcon.sprite = iNeedHealing;

            StartCoroutine("HideMessage");
        }

        public void OkMessage()
        {
            StopCoroutine("HideMessage");

            this.messageIcon.gameObject.SetActive(true);
            this.messageIcon.sprite = okIcon;

            StartCoroutine("HideMessage");
        }

        IEnumerator HideMessage()
        {
            yield return new WaitForSeconds(4);

            this.messageIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stops any pending hide timer so it cannot touch the icon after this component is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();
        }
    }
}
