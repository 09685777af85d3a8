using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia.Arena
{
    /// <summary>
    /// One of the arena's five checkpoints, guarded by a turret while the turret stands: its
    /// health and shield bars, its side and state, the turret's shots and warnings, and the
    /// turret's breakup, after which the checkpoint is left to capture. Allies conquer it (layer
    /// "Checkpoints"), enemies attack it (layer "EPlayers"). The newer version of TurretsControl.
    /// </summary>
    public class CheckpointTurret : MonoBehaviour
    {
        /// <summary>
        /// The state the server last gave while the checkpoint was my side's.
        /// </summary>
        public int sT;

        [SerializeField]
        private GameObject turret;
        [SerializeField]
        private GameObject turretscanvas;
        [SerializeField]
        private GameObject myRing;
        [SerializeField]
        private GameObject selection;
        [SerializeField]
        private GameObject explocion;
        [SerializeField]
        private ParticleSystem fire;
        [SerializeField]
        private Image live;
        [SerializeField]
        private Image shieldF;
        [SerializeField]
        private Animator aimyou;
        [SerializeField]
        private Animator damage;
        [SerializeField]
        private Text damageTex;
        [SerializeField]
        private Text damageTexShadow;
        [SerializeField]
        private Image messageIcon;
        [SerializeField]
        private Sprite focus;

        private AudioSource turretAusioFX;
        private int iD;
        private bool isAlly;
        private int st;

        public int ID
        {
            get { return iD; }
            set { iD = value; }
        }

        public bool IsAlly
        {
            get { return isAlly; }
        }

        /// <summary>
        /// True once its health bar is full: there is nothing left to conquer.
        /// </summary>
        public bool IsFull
        {
            get { return live.fillAmount >= 1f; }
        }

        void Awake()
        {
            myRing.SetActive(false);
            selection.SetActive(false);
            turretAusioFX = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Shows its bars and its icon on the minimap: the turret's while it stands, else the
        /// checkpoint's.
        /// </summary>
        public void Spawn()
        {
            turretscanvas.SetActive(true);
            if (turret.activeSelf)
            {
                UIManager.Instance.SetTurrets(iD, isAlly);
            }
            else
            {
                myRing.SetActive(true);
                UIManager.Instance.ActiveCheckpoint(iD);
            }
        }

        /// <summary>
        /// Takes a side and a state (0 neutral); the minimap and the end screen's tally follow.
        /// </summary>
        public void IsAllied(bool allied, int st)
        {
            isAlly = allied;
            this.st = st;
            live.color = allied ? Color.green : Color.red;
            tag = allied ? "AlliedT" : "EnemyT";
            gameObject.layer = LayerMask.NameToLayer(allied ? "Checkpoints" : "EPlayers");
            UIManager.Instance.SetCheckpoint(iD, allied, st);
        }

        public void SetEstate(int st)
        {
            this.st = st;
            UIManager.Instance.SetCheckpointColor(iD, st);
        }

        /// <summary>
        /// Health and shield are bar fills from 0 to 1. A drop in either raises the under-attack
        /// alert on the minimap.
        /// </summary>
        public void HealthManager(float health, float shield)
        {
            if (live.fillAmount > health || shieldF.fillAmount > shield)
            {
                UIManager.Instance.TurretUnderAttack(iD);
            }
            live.fillAmount = health;
            shieldF.fillAmount = shield;
        }

        /// <summary>
        /// The turret turns to the player and fires, with a varied pitch and volume.
        /// </summary>
        public void Shoot(int idPlayer)
        {
            Transform target = PlayersManager.Instance.GetAvatar(idPlayer);
            if (target != null)
            {
                turret.transform.LookAt(new Vector3(target.position.x, turret.transform.position.y, target.position.z));
            }
            turretAusioFX.pitch = Random.Range(.75f, 1.15f);
            turretAusioFX.volume = Random.Range(.8f, 1f);
            turretAusioFX.Play();
            GetComponent<Animator>().SetTrigger("Shoots");
            fire.Play();
        }

        /// <summary>
        /// The turret blows up and is gone; the checkpoint stays, with its ring, to capture.
        /// </summary>
        public void TurretsDeath()
        {
            UIManager.Instance.ActiveCheckpoint(iD);
            GameObject exp = Instantiate(explocion);
            exp.transform.position = transform.position;
            Destroy(exp, 1.25f);
            turret.SetActive(false);
            myRing.SetActive(true);
        }

        public void AimYou()
        {
            aimyou.SetTrigger("Warning");
        }

        public void Damage(int dg)
        {
            damageTex.text = "" + dg;
            damageTexShadow.text = "" + dg;
            damage.SetTrigger("Damage");
        }

        /// <summary>
        /// A teammate's ping: the focus icon shows over it for 4 s.
        /// </summary>
        public void Focus()
        {
            StopCoroutine("HideMessage");
            messageIcon.gameObject.SetActive(true);
            messageIcon.sprite = focus;
            StartCoroutine("HideMessage");
        }

        IEnumerator HideMessage()
        {
            yield return new WaitForSeconds(4.0f);
            messageIcon.gameObject.SetActive(false);
        }

        void TheChose()
        {
            if (ArenaNetManager.Instance.IsTutorial)
            {
                ArenaTutorialManager.Instance.SelectCheckpoint();
            }
            selection.SetActive(true);
        }

        void Apagar()
        {
            selection.SetActive(false);
        }
    }
}
