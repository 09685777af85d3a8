/*
 * Drives one turret's visuals and sound in the arena: health and shield bars, damage numbers,
 * warning and firing effects, and its destruction. Callers push state in. HealthMAnagerT sets the
 * bars, reports drops to UIManager and swaps in a damaged texture once health falls below 0.4.
 * TurretsDeath breaks the turret into physics-driven pieces and shows the checkpoint ring and
 * canvas that Awake hid. iDT, set through SetID, is the id passed to UIManager in both cases.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia.Arena
{
    public class TurretsControl : MonoBehaviour
    {
        /// <summary>
        /// Reads back the health bar's fill amount: the last value given to HealthMAnagerT, clamped
        /// by Image to the range 0 to 1.
        /// </summary>
        public float health
        {
            get { return live.fillAmount; }
        }

        public GameObject myRing;
        public int iDT;
        public bool isAlied;
        [SerializeField]
        private ParticleSystem fire;
        public GameObject canvasCheckpoint;

        private MeshCollider baseT;


        [SerializeField]
        private Image live;
        [SerializeField]
        private Image shieldF;
        [SerializeField]
        private GameObject turretscanvas;
        [SerializeField]
        private Animator aimyou;
        [SerializeField]
        private Animator damage;
        [SerializeField]
        private Text damageTex;
        [SerializeField]
        private Text damageTexShadow;
        private AudioSource turretAusioFX;


        /// <summary>
        /// Hides the checkpoint canvas and ring until TurretsDeath shows them, and caches the mesh
        /// collider and audio source used later.
        /// </summary>
        void Awake()
        {
            canvasCheckpoint.SetActive(false);
            myRing.SetActive(false);
            baseT = GetComponent<MeshCollider>();
            torretaDanhadas = false;
            turretAusioFX = GetComponent<AudioSource>();
        }



        public GameObject[] partTurrets;
        public GameObject body;
        public GameObject explocion;
        public Transform miArito;
        public Texture TorretaDanhada;
        private bool torretaDanhadas;

        public void SetID(int id)
        {
            this.iDT = id;
        }


        /// <summary>
        /// Each part is unparented so it outlives the turret object as a free rigid body. It gets
        /// an impulse of 10 from the body's position, within radius 30 and with an upward modifier
        /// of 0.5, and is removed after a random 3 to 7 seconds (Random.value times 4 plus 3). The
        /// turret has its own independent 3 to 7 second timer.
        /// </summary>
        public void TurretsDeath()
        {
            UIManager.Instance.ActiveCheckpoint(iDT);
            GetComponent<Animator>().enabled = false;

            var exp = Instantiate(explocion);
            Destroy(GetComponent<UnityEngine.AI.NavMeshObstacle>());
            gameObject.layer = LayerMask.NameToLayer("Default");

            exp.transform.position = transform.position;
            Destroy(exp, 1.25f);
            Destroy(miArito.gameObject);
            Destroy(turretscanvas);
            foreach (var ob in partTurrets)
            {
                ob.GetComponent<BoxCollider>().enabled = true;
                ob.transform.parent = null;
                ob.gameObject.AddComponent<Rigidbody>();
                ob.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                ob.GetComponent<Rigidbody>().AddExplosionForce(10, body.transform.position, 30.0F, 0.5F, ForceMode.Impulse);
                Destroy(ob.gameObject, Random.value * 4 + 3);
            }
            baseT.enabled = true;

            myRing.SetActive(true);
            canvasCheckpoint.SetActive(true);

            Destroy(gameObject, Random.value * 4 + 3);
        }



        /// <summary>
        /// Compares the old bar values with the new ones before overwriting them, so UIManager
        /// hears of an attack only when health or shield drops. The damaged texture is applied
        /// once: a drop from 0.5 to 0.35 swaps it, and a later rise to 0.8 keeps it because
        /// torretaDanhadas stays set.
        /// </summary>
        public void HealthMAnagerT(float Health, float shield)
        {
            if (live.fillAmount > Health || shieldF.fillAmount > shield)
                UIManager.Instance.TurretUnderAttack(iDT);

            live.fillAmount = Health;
            shieldF.fillAmount = shield;
            if (torretaDanhadas) { return; }
            if (Health < .4f)
            {
                torretaDanhadas = true;
                partTurrets[0].GetComponent<Renderer>().material.mainTexture = TorretaDanhada;
            }
        }
        /// <summary>
        /// Sets only the shield bar, without the attack report that HealthMAnagerT makes.
        /// </summary>
        public void ShieldManagerT(float _shield)
        {
            shieldF.fillAmount = _shield;
        }

        public void IsAllied(bool allied)
        {
            this.isAlied = allied;
            if (allied == true)
            {
                live.color = Color.green;
            }
            else
            {
                live.color = Color.red;
            }
        }
        /// <summary>
        /// A random pitch of 0.75 to 1.15 and volume of 0.8 to 1 make repeated shots sound
        /// different.
        /// </summary>
        public void Fire()
        {
            turretAusioFX.pitch = Random.Range(.75f, 1.15f);
            turretAusioFX.volume = Random.Range(.8f, 1f);
            turretAusioFX.Play();
            GetComponent<Animator>().SetTrigger("Shoots");
            fire.Play();
        }

        [SerializeField]
        GameObject selection;
        void Apagar()
        {
            selection.SetActive(false);

        }

        void TheChose()
        {
            selection.SetActive(true);

        }

        public void AimYou()
        {
            aimyou.SetTrigger("Warning");
        }

        /// <summary>
        /// Writes the number to both the text and its shadow copy before triggering the animation
        /// that shows them.
        /// </summary>
        public void Damage(int dg)
        {
            damageTex.text = "" + dg;
            damageTexShadow.text = "" + dg;
            damage.SetTrigger("Damage");
        }
    }
}
