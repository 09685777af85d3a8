/*
 * Spawns, keeps and removes the visual effects, status icons and invisibility material swaps for
 * one character's abilities. Start finds out whether the character is the local player (an
 * AvatarArena component is present) or a networked one (NetPlayers). It reads that component's
 * ability ids, and ChargeFX loads the matching prefabs from Resources; the player and net variants
 * differ for some of them. Most timed effects come in pairs: a Start-prefixed method instantiates
 * a looping effect into a field, and a short-named method later destroys it, so the start call
 * must come first. Effects aimed at a point use MorteroTarget and are sized from the range given
 * through MyRange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Bravavia.Arena
{

    public class FixerParticlesFX : MonoBehaviour
    {
        public float[] abilityRange = new float[20];

        private FixerFXSound fixerSounds;
        private ParticleSystem vampiricAttackIni;
        private ParticleSystem vampiricAttackLoop;
        [SerializeField] private ParticleSystem healParticleFX;
        /// <summary>
        /// Ability ids copied from AvatarArena or NetPlayers; each id picks which prefabs ChargeFX
        /// loads.
        /// </summary>
        private int[] ability;
        /// <summary>
        /// True when an AvatarArena component is present. It selects player or net prefab variants,
        /// the invisibility path, and whether PointTeleport runs at all.
        /// </summary>
        private bool isPlayer;
        /// <summary>
        /// Resources folder prefix, assigned only in Start, so ChargeVar needs Start to have run
        /// first.
        /// </summary>
        private string direction;
        [SerializeField] private GameObject healAura;
        /// <summary>
        /// Live copy of the vampiric loop effect, kept so VA can destroy it.
        /// </summary>
        private ParticleSystem av;
        private ParticleSystem healingWingsParticles;
        [SerializeField] private GameObject healingWingsParticleObj;
        private GameObject healingWingsArea2;
        [SerializeField] private Material healingMat;
        private GameObject healingWingsArea;
        private ParticleSystem greatNovaParticleFX;
        [SerializeField] private ParticleSystem greatNovaDamage;
        [SerializeField] private ParticleSystem greatNovaCure;
        [SerializeField] private ParticleSystem RegenerationParticleFX;
        private ParticleSystem regeP;
        private ParticleSystem hasteSlowParticleFX;
        [SerializeField] private ParticleSystem hasteParticleFX;
        [SerializeField] private ParticleSystem slowParticleFX;
        private ParticleSystem haste;
        private ParticleSystem slow;
        private MortarBullets silenceMoratr;
        [SerializeField] private ParticleSystem healPlussParticleFX;
        [SerializeField] private ParticleSystem cloneOfDeatA;
        [SerializeField] private ParticleSystem cloneOfDeathLoopParticleFX;
        [SerializeField] private GameObject cloneOfDeathParticleFX;
        /// <summary>
        /// True from StartCD until CD runs; DeathAvatar uses it to know a clone-of-death loop
        /// exists.
        /// </summary>
        private bool isCOD = false;
        private ParticleSystem cloneofDLoop;
        private ParticleSystem rangeParticleFX;
        private GameObject DisconectParticleFX;
        private GameObject disruptParticleFX;
        [SerializeField] private GameObject stripeParticleFX;
        private ParticleSystem sacredExtasisParticleFX;
        private ParticleSystem lifeLinkParticleFX;
        [SerializeField] LightningGenerator LightningFXManager;
        /// <summary>
        /// Set by StartLL and cleared by LL, so DeathExplosion tears down the lightning only while
        /// a link is active.
        /// </summary>
        private bool isLifeLink;
        private ParticleSystem llP;
        private ParticleSystem boostParticleFX;
        private GameObject boostRecive;
        [SerializeField] ParticleSystem boostVentilador;
        private ParticleSystem reboundParticleFX;
        /// <summary>
        /// End point handed to the lightning generator in StartLL; it must be assigned before
        /// StartLL runs.
        /// </summary>
        internal GameObject targetLL;
        private ParticleSystem reB;
        [SerializeField] GameObject silentICON;
        [SerializeField] GameObject healPlusICON;
        [SerializeField] Material fixerInvis;
        /// <summary>
        /// Original materials saved by StartIN in inList order and put back by ToVisible, which
        /// then sets this to null.
        /// </summary>
        private Material[] fixerMaterials;
        private Renderer[] fixerParts;
        [SerializeField] private ParticleSystem conquerFX;
        /// <summary>
        /// Set by StartHPlusM so that a later StartHPlus leaves the icon colour alone until HPlus
        /// clears it.
        /// </summary>
        private bool miHealPlus;
        [SerializeField] private GameObject ExplosionOBJ;
        [SerializeField] private ParticleSystem stunFX;
        private ParticleSystem StumP;
        [SerializeField] ParticleSystem rangeMAs;
        private ParticleSystem rangeM;
        [SerializeField] ParticleSystem rangeMenos;
        /// <summary>
        /// Renderers hidden or dissolved during invisibility, gathered by the ability 27 branch of
        /// ChargeFX.
        /// </summary>
        private List<Renderer> inList = new List<Renderer>();
        /// <summary>
        /// Half of the range last written through MyRange; used as a particle start size scale.
        /// </summary>
        private float myRange;
        /// <summary>
        /// Full range last written through MyRange; passed to the silence mortar.
        /// </summary>
        private float realRange;
        private ParticleSystem rangeMe;
        private ParticleSystem iniTeleport;
        private ParticleSystem pointTeleport;
        [SerializeField] private ParticleSystem disintegratingBlowsSparck;
        [SerializeField] ParticleSystem spawnFX;

        /// <summary>
        /// Write-only range input. Writing 10 gives myRange 5 and realRange 10. That makes Range
        /// size 5, the healing wings area 12.5, Disrupt 10, Boost 42 and the mortar range 10.
        /// </summary>
        public float MyRange
        {
            set
            {
                myRange = (value / 2f) ;
                realRange = value;
            }
        }
        /// <summary>
        /// Reads the ability ids and loads each id's effects. The teleport point effect is loaded
        /// only for the local player.
        /// </summary>
        void Start()
        {
            fixerSounds = GetComponent<FixerFXSound>();
            isPlayer = GetComponent<AvatarArena>() != null;
            ability = isPlayer ? GetComponent<AvatarArena>().ability : GetComponent<NetPlayers>().ability;
            direction = "Avatar/FX/Fixer/";

            foreach (int i in ability)
            {
                if (i == 27 && isPlayer)
                {
                    pointTeleport = Resources.Load<ParticleSystem>(direction + "TeleportPoint");
                }
                ChargeFX(i, direction);
            }
        }
        /// <summary>
        /// Only the first entry is checked. When it is 2, the heal aura is switched on and sized
        /// from pasiveRange[0], which must then exist. Example: a range of 8 gives 11 * 8 / 4 = 22.
        /// </summary>
        public void ChargeFxPasive(int [] abilitysP, float[] pasiveRange)
        {
            if(abilitysP.Length > 0 && abilitysP[0] == 2)
            {
                Debug.Log("Setttttt te ability 2");
                healAura.SetActive(true);
                var mHeal = healAura.GetComponent<ParticleSystem>().main;
                float r = 11f * pasiveRange[0]/4f;
                mHeal.startSize = r;
            }
        }
        /// <summary>
        /// Re-reads the ability list and loads effects again, for when abilities change after
        /// Start. Repeating ability 27 adds no duplicate renderers because of the Contains check in
        /// ChargeFX.
        /// </summary>
        public void ChargeVar()
        {
            ability = isPlayer ? GetComponent<AvatarArena>().ability : GetComponent<NetPlayers>().ability;
            foreach (int i in ability)
            {
                if (i == 27 && isPlayer)
                {
                    pointTeleport = Resources.Load<ParticleSystem>(direction + "TeleportPoint");
                }
                ChargeFX(i, direction);
            }
        }

        /// <summary>
        /// Ids without a case load nothing, so their fields stay null. Only GreatNovaFX and
        /// ShotsSilent return early when their prefab is missing.
        /// </summary>
        private void ChargeFX(int ability, string path)
        {
            switch (ability)
            {
                case 21:
                    vampiricAttackIni = Resources.Load<ParticleSystem>(path + "VampireAttack");
                    vampiricAttackLoop = Resources.Load<ParticleSystem>(path + "VampireAttackDuration");
                    break;
                case 23:
                    healingWingsParticles = Resources.Load<ParticleSystem>(path + "HealingWingsParticles");
                    healingWingsArea2 = Resources.Load<GameObject>(path + "HealingWingsArea");
                    healingWingsArea = Resources.Load<GameObject>(path + "Healing Wave CureArea");
                    break;
                case 24:
                    greatNovaParticleFX = Resources.Load<ParticleSystem>(path + "GreatNova");
                    break;
                case 26:
                    hasteSlowParticleFX = Resources.Load<ParticleSystem>(path + "HasteSlowPow");
                    break;
                case 27:
                    // Collects this character's renderers for the invisibility swap. Renderers on
                    // the FX layer are skipped so effects stay visible. Renderers already in
                    // inList are not added again.
                    Renderer[] inv = GetComponentsInChildren<Renderer>();
                    foreach (Renderer ren in inv)
                    {
                        if (ren.gameObject.layer == LayerMask.NameToLayer("FX") || inList.Contains(ren))
                        {
                            continue;
                        }
                        inList.Add(ren);
                    }
                    iniTeleport = Resources.Load<ParticleSystem>(path + "Teleport");
                    break;
                case 28:
                    // Player and net characters get different mortar prefabs; the same split
                    // applies to cases 31, 32, 33 and the boost area.
                    silenceMoratr = isPlayer ? Resources.Load<MortarBullets>(path + "SilenceProyectile") : Resources.Load<MortarBullets>(path + "SilenceProyectileNet");
                    break;
                case 31:
                    rangeParticleFX = isPlayer ? Resources.Load<ParticleSystem>(path + "Range") : Resources.Load<ParticleSystem>(path + "Range Net");
                    break;
                case 32:
                    DisconectParticleFX = isPlayer ? Resources.Load<GameObject>(path + "DisconnectedProyectile") : Resources.Load<GameObject>(path + "DisconnectedProyectile Net");
                    break;
                case 33:
                    disruptParticleFX = isPlayer ? Resources.Load<GameObject>(path + "Disrupt") : Resources.Load<GameObject>(path + "DisruptNet");
                    break;
                case 35:
                    lifeLinkParticleFX = Resources.Load<ParticleSystem>(path + "LifeLink");
                    break;
                case 36:
                    sacredExtasisParticleFX = Resources.Load<ParticleSystem>(path + "SacredExtasisSet");
                    break;
                case 37:
                    boostParticleFX = Resources.Load<ParticleSystem>(path + "BoostDa");
                    boostRecive = isPlayer ? Resources.Load<GameObject>(path + "Boost Area") : Resources.Load<GameObject>(path + "Boost Area Net");
                    break;
                case 38:
                    reboundParticleFX = Resources.Load<ParticleSystem>(path + "Rebound");
                    break;
                default:
                    break;
            }
        }


        #region ParticleMethods
        /// <summary>
        /// Plays only the skill sound; the particles come later from VampiricAttack.
        /// </summary>
        public void VampiricAttackIni()
        {
            fixerSounds.AudioFXSkill1();
        }

        /// <summary>
        /// The opening burst lives 2 seconds. The loop stays in av, parented to the character,
        /// until VA destroys it.
        /// </summary>
        public void VampiricAttack()
        {
            fixerSounds.StartVA();
            ParticleSystem vampAtk = Instantiate(vampiricAttackIni);
            vampAtk.transform.parent = transform;
            vampAtk.transform.localPosition = new Vector3(0, 0.2f, 0);
            Destroy(vampAtk.gameObject, 2);
            av = Instantiate(vampiricAttackLoop);
            av.transform.parent = transform;
            av.transform.localPosition = new Vector3(0, 1.9f, 0);
            av.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        }

        /// <summary>
        /// Ends the loop begun by VampiricAttack; av must already be set.
        /// </summary>
        private void VA()
        {
            Destroy(av.gameObject);
        }

        private void Heal2()
        {
            ParticleSystem healParticle = Instantiate(healParticleFX);
            healParticle.transform.parent = transform;
            healParticle.transform.localPosition = new Vector3(0, 0.2f, 0);
            healParticle.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(healParticle.gameObject, 2);
        }
       
        /// <summary>
        /// Wing particles sit on the character, and two area effects sit 0.15 above the aim point.
        /// Only the second area is scaled: myRange 5 gives start size 12.5. Both areas are removed
        /// after 1 second.
        /// </summary>
        private void healingWingsFXParticle()
        {
            ParticleSystem wingsParticles = Instantiate(healingWingsParticles);
            wingsParticles.transform.parent = transform;
            wingsParticles.transform.localPosition = new Vector3(0, 1.9f, 0);
            wingsParticles.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(wingsParticles.gameObject, 2);

            GameObject wingsArea = Instantiate(healingWingsArea);
            GameObject wingsArea2 = Instantiate(healingWingsArea2);
            wingsArea.transform.position = MorteroTarget + Vector3.up * 0.15f;
            wingsArea2.transform.position = MorteroTarget + Vector3.up * 0.15f;
            var areaMain = wingsArea2.GetComponent<ParticleSystem>().main;
            areaMain.startSize = myRange * 2.5f;
            Destroy(wingsArea, 1);
            Destroy(wingsArea2, 1);

        }

        /// <summary>
        /// Shows the wings object and starts its fade-out coroutine, which hides the object again
        /// at the end.
        /// </summary>
        private void healingBrghtUpdate()
        {
            healingWingsParticleObj.SetActive(true);
            StartCoroutine(healingWingsOpaqueControl());
        }

        /// <summary>
        /// Fades the tint alpha from 0.4 to 0. t grows by 1.35 per second of frame time, so the
        /// fade lasts about 0.74 seconds. The very short wait means roughly one step per frame.
        /// </summary>
        private IEnumerator healingWingsOpaqueControl()
        {
            float t = 0;
            while (t < 1)
            {
                // Halfway through, at t = 0.5, the alpha is 0.2.
                healingMat.SetColor("_TintColor", new Color(0.19f, 0.33f, 0.6f, Mathf.Lerp(0.4f, 0f, t)));
                yield return new WaitForSeconds(0.001f);
                t += Time.deltaTime * 1.35f;
            }
            healingWingsParticleObj.SetActive(false);
        }

        /// <summary>
        /// Returns early when ability 24 was not loaded.
        /// </summary>
        private void GreatNovaFX()
        {
            if (greatNovaParticleFX == null)
            {
                return;
            }

            ParticleSystem greatNova = Instantiate(greatNovaParticleFX);
            greatNova.transform.parent = transform;
            greatNova.transform.localPosition = new Vector3(0, 0.1f, 0);
            Destroy(greatNova.gameObject, 2);
        }

        /// <summary>
        /// Heal variant placed 11.1 units above the character and turned 90 degrees about X;
        /// removed after 2 seconds.
        /// </summary>
        void AllyGreatNova()
        {
            ParticleSystem allyGN = Instantiate(greatNovaCure);
            allyGN.transform.parent = transform;
            allyGN.transform.localPosition = new Vector3(0, 11.1f, 0);
            allyGN.transform.localRotation = Quaternion.Euler(90, 0, 0);
            Destroy(allyGN.gameObject, 2);
        }

        /// <summary>
        /// Damage variant with the same placement and lifetime as AllyGreatNova.
        /// </summary>
        void EnemyGreatNova()
        {
            ParticleSystem enemyGN = Instantiate(greatNovaDamage);
            enemyGN.transform.parent = transform;
            enemyGN.transform.localPosition = new Vector3(0, 11.1f, 0);
            enemyGN.transform.localRotation = Quaternion.Euler(90, 0, 0);
            Destroy(enemyGN.gameObject, 2);
        }

        /// <summary>
        /// Regeneration loop kept in regeP until RN.
        /// </summary>
        private void StartRN()
        {
            regeP = Instantiate(RegenerationParticleFX);
            regeP.transform.parent = transform;
            regeP.transform.localPosition = new Vector3(0, 0.15f, 0);
            regeP.transform.localRotation = Quaternion.identity;
        }
        /// <summary>
        /// The null check lets RN run even when no loop exists.
        /// </summary>
        private void RN()
        {
            if (regeP != null)
            {
                Destroy(regeP.gameObject);
            }

        }

        private void HasteSlowFX()
        {
            ParticleSystem hasteSlowP = Instantiate(hasteSlowParticleFX);
            hasteSlowP.transform.parent = transform;
            hasteSlowP.transform.localPosition = new Vector3(0, 3.75f, 0);
            hasteSlowP.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(hasteSlowP.gameObject, 2);
        }

        /// <summary>
        /// Haste loop kept in haste; HS destroys it, so StartHS must run before HS.
        /// </summary>
        public virtual void StartHS()
        {
            haste = Instantiate(hasteParticleFX);
            haste.transform.parent = transform;
            haste.transform.localPosition = new Vector3(0, 0.5f, 0);
        }

        public virtual void HS()
        {
            Destroy(haste.gameObject);
        }

        /// <summary>
        /// Slow loop kept in slow; SL destroys it, so StartSL must run before SL.
        /// </summary>
        public virtual void StartSL()
        {
            slow = Instantiate(slowParticleFX);
            slow.transform.parent = transform;
            slow.transform.localPosition = new Vector3(0, 0.2f, 0);
        }

        public virtual void SL()
        {
            Destroy(slow.gameObject);
        }

        /// <summary>
        /// Read fresh on every access, so each effect uses the current aim point. It prefers a
        /// Fixer component and otherwise reads FixerSkills.
        /// </summary>
        Vector3 MorteroTarget
        {
            get
            {
                return GetComponent<Fixer>() != null ? GetComponent<Fixer>().MorteroTarget : GetComponent<FixerSkills>().MorteroTarget;
            }
        }

        /// <summary>
        /// Launches the silence mortar from 1.75 above the character toward the aim point. It gets
        /// the full range, not the halved one, and is removed after 2 seconds.
        /// </summary>
        private void ShotsSilent()
        {
            if (silenceMoratr == null)
            {
                return;
            }
            MortarBullets mor = Instantiate(silenceMoratr);
            mor.transform.position = transform.position + Vector3.up * 1.75f;
            mor.gameObject.SetActive(true);
            mor.Range = realRange;
            mor.TargetPositions = MorteroTarget;
            Destroy(mor.gameObject, 2f);
        }

        private void HealPlus()
        {
            HealPls();
        }

        /// <summary>
        /// Plays the scene heal-plus system as well as a fresh copy. While miHealPlus is set, the
        /// icon colour from StartHPlusM is kept. Otherwise the icon is blue when the local avatar's
        /// AvatarTipe is 2 and green if not. A non-allied NetPlayers character is always forced to
        /// green.
        /// </summary>
        private void StartHPlus()
        {
            HealPls();
            fixerSounds.StartHPlus();
            healPlussParticleFX.Play();
            if (miHealPlus)
            {
                return;
            }
            healPlusICON.SetActive(true);
            if(PlayersManager.Instance.Avatar.AvatarTipe == 2)
            {
                healPlusICON.GetComponent<Image>().color = Color.blue;
            }
            else
            {
                healPlusICON.GetComponent<Image>().color = Color.green;
            }
            if (GetComponent<NetPlayers>() != null && !GetComponent<NetPlayers>().isAlied)
            {
                healPlusICON.GetComponent<Image>().color = Color.green;
            }
        }
        /// <summary>
        /// Shows the icon in green and marks it, so a later StartHPlus keeps that colour.
        /// </summary>
        private void StartHPlusM()
        {
            HealPls();
            fixerSounds.StartHPlus();
            healPlussParticleFX.Play();
            miHealPlus = true;
            healPlusICON.SetActive(true);
            healPlusICON.GetComponent<Image>().color = Color.green;
        }

        /// <summary>
        /// Clears the mark and hides the icon.
        /// </summary>
        private void HPlus()
        {
            miHealPlus = false;
            healPlusICON.SetActive(false);
        }

        /// <summary>
        /// One-shot copy 1.5 above the character, turned -125 degrees about Y, removed after 2
        /// seconds.
        /// </summary>
        private void HealPls()
        {
            ParticleSystem hp = Instantiate(healPlussParticleFX);
            hp.transform.parent = transform;
            hp.transform.localPosition = new Vector3(0, 1.5f, 0);
            hp.transform.localRotation = Quaternion.Euler(0, -125, 0);
            Destroy(hp.gameObject, 2);
        }

        /// <summary>
        /// Plays a 2 second opening effect and keeps the loop in cloneofDLoop, both 2.25 above the
        /// character. It sets isCOD so CD or DeathAvatar can end the loop.
        /// </summary>
        private void StartCD()
        {
            ParticleSystem cdI = Instantiate(cloneOfDeatA);
            cdI.transform.parent = transform;
            cdI.transform.localPosition = new Vector3(0, 2.25f, 0);
            cdI.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(cdI.gameObject, 2);
            cloneofDLoop = Instantiate(cloneOfDeathLoopParticleFX);
            cloneofDLoop.transform.parent = transform;
            cloneofDLoop.transform.localPosition = new Vector3(0, 2.25f, 0);
            cloneofDLoop.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            isCOD = true;
        }

        private void CD()
        {
            Destroy(cloneofDLoop.gameObject);
            isCOD = false;
        }

        /// <summary>
        /// Only while the clone loop is active: spawns the death effect 2 above the character,
        /// destroys the loop and removes the effect after 2.5 seconds.
        /// </summary>
        public void DeathAvatar()
        {
            if (isCOD)
            {
                var cod = Instantiate(cloneOfDeathParticleFX);
                cod.transform.position = transform.position + new Vector3(0, 2, 0);
                Destroy(cloneofDLoop.gameObject);
                Destroy(cod, 2.5f);
            }
        }
        /// <summary>
        /// Range marker at the aim point with start size myRange; a range of 10 gives size 5.
        /// Removed after 2 seconds.
        /// </summary>
        void Range()
        {
            ParticleSystem range = Instantiate(rangeParticleFX);
            range.transform.position = MorteroTarget;
            var rMain = range.GetComponent<ParticleSystem>().main;
            rMain.startSize = myRange;
            Destroy(range.gameObject, 2);
        }

        /// <summary>
        /// Projectile launched 1.75 above the character; its MortarBullets component is given the
        /// aim point.
        /// </summary>
        void Disconnet()
        {
            GameObject discon = Instantiate(DisconectParticleFX);
            discon.transform.position = transform.position + Vector3.up * 1.75f;
            discon.GetComponent<MortarBullets>().TargetPositions = MorteroTarget;
            Destroy(discon, 2);
        }

        /// <summary>
        /// Height is pinned to 0.1 while x and z follow the aim point. The size myRange * 2 equals
        /// the full range.
        /// </summary>
        void Disrupt()
        {
            GameObject disr = Instantiate(disruptParticleFX);
            var iMain = disr.GetComponent<ParticleSystem>().main;
            iMain.startSize = (myRange * 2) ;
            disr.transform.position = new Vector3(MorteroTarget.x, 0.1f, MorteroTarget.z);
            Destroy(disr, 2);
        }

        void StripeFX()
        {
        }

        /// <summary>
        /// Spawned at the aim point and removed after 1 second.
        /// </summary>
        void Stripe()
        {
            GameObject stripe = Instantiate(stripeParticleFX);
            stripe.transform.position = MorteroTarget;
            Destroy(stripe, 1);
        }

        void SacredExtasisFX()
        {
            ParticleSystem sacred = Instantiate(sacredExtasisParticleFX);
            sacred.transform.parent = transform;
            sacred.transform.localPosition = Vector3.zero;
            Destroy(sacred.gameObject, 2);
        }

        /// <summary>
        /// Turns on the lightning generator toward targetLL and parents the link particles to the
        /// generator.
        /// </summary>
        void StartLL()
        {
            isLifeLink = true;
            LightningFXManager.enabled = true;
            LightningFXManager.EndPoint = targetLL;
            LightningFXManager.CreateLightning();
            llP = Instantiate(lifeLinkParticleFX);
            llP.transform.parent = LightningFXManager.transform;
            llP.transform.localPosition = new Vector3(0, 2, 0);
            llP.transform.localRotation = Quaternion.Euler(90, 0, -90);
        }

        /// <summary>
        /// Removes the lightning and turns the generator off. The link particle copy is destroyed
        /// only if one exists.
        /// </summary>
        void LL()
        {
            isLifeLink = false;
            LightningFXManager.DestroyLightning();
            lifeLinkParticleFX.Stop();
            LightningFXManager.enabled = false;
            if (llP != null)
            {
                Destroy(llP.gameObject);
            }
        }

        /// <summary>
        /// Boost burst 2 above the character, removed after 2 seconds.
        /// </summary>
        void BootsFX()
        {
            ParticleSystem bF = Instantiate(boostParticleFX);
            bF.transform.parent = transform;
            bF.transform.localPosition = new Vector3(0, 2, 0);
            Destroy(bF.gameObject, 2);
        }

        /// <summary>
        /// Area at the aim point, sized myRange * 8.4; myRange 5 gives 42. Removed after 1.75
        /// seconds.
        /// </summary>
        void Boost()
        {
            GameObject bR = Instantiate(boostRecive);
            bR.transform.position = MorteroTarget + Vector3.up * 0.1f;
            var bMain = bR.GetComponent<ParticleSystem>().main;
            bMain.startSize = myRange * 8.4f;
            Destroy(bR, 1.75f);
        }

        /// <summary>
        /// Plays the scene-assigned system in place; nothing is instantiated.
        /// </summary>
        void StartBA()
        {
            boostVentilador.Play();
        }

        void BA()
        {
            boostVentilador.Stop();
        }

        /// <summary>
        /// Rebound loop kept in reB. StartIN and IN also hide and show it around invisibility.
        /// </summary>
        void StartRE()
        {
            reB = Instantiate(reboundParticleFX);
            reB.transform.parent = transform;
            reB.transform.localPosition = new Vector3(0, 1.27f, 0);
            reB.transform.localRotation = Quaternion.Euler(0, 90, 0);
        }

        void RE()
        {
            Destroy(reB.gameObject);
        }
        void GreatNovaP()
        {
        }
        void StartSI()
        {
            silentICON.SetActive(true);
        }
        void SI()
        {
            silentICON.SetActive(false);
        }
        /// <summary>
        /// Swaps every live renderer in inList to the invisibility material and saves the
        /// originals. It then starts the hide or dissolve coroutine.
        /// </summary>
        void StartIN()
        {
            if(reB != null)
            {
                reB.gameObject.SetActive(false);
            }
            int i = 0;
            fixerMaterials = new Material[inList.Count];
            // i advances only for non-null renderers, so saved materials are packed. With inList
            // [A, null, B], slots 0 and 1 hold A and B. ToVisible skips nulls the same way, so the
            // order lines up as long as the list is unchanged in between.
            foreach (Renderer ren in inList)
            {
                if (ren == null)
                {
                    continue;
                }
                // Renderer.material returns this renderer's own material instance, so the saved
                // value and later SetFloat calls affect only this renderer.
                fixerMaterials[i] = ren.material;
                i++;
                ren.material = fixerInvis;
            }
            StartCoroutine(ToInvisible());
            Debug.Log("Invisible!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            // Without a Fixer component, child sticky bomb projectiles are deactivated as well.
            if (GetComponent<Fixer>() == null)
            {
                SyickyBombProjectile[] sy = GetComponentsInChildren<SyickyBombProjectile>();
                foreach (SyickyBombProjectile s in sy)
                {
                    s.gameObject.SetActive(false);
                }
            }

        }

        /// <summary>
        /// Net characters have their renderer objects deactivated at once. The local player instead
        /// dissolves, raising _SliceAmount by 0.2 about every 0.1 seconds from 0 up to 1.
        /// </summary>
        IEnumerator ToInvisible()
        {
            if (!isPlayer)
            {
                foreach (Renderer ren in inList)
                {
                    if (ren == null)
                    {
                        continue;
                    }
                    ren.gameObject.SetActive(false);
                }
            }
            else
            {
                float t = 0;
                while (t <= 1)
                {
                    foreach (Renderer ren in inList)
                    {
                        if (ren == null)
                        {
                            continue;
                        }
                        ren.material.SetFloat("_SliceAmount", t);
                    }
                    yield return new WaitForSeconds(0.1f);
                    t += 0.2f;
                }
            }
        }
        /// <summary>
        /// Restores the rebound loop and starts the fade back in. The true argument also finds
        /// inactive sticky bombs, which StartIN deactivated.
        /// </summary>
        void IN()
        {
            if (reB != null)
            {
                reB.gameObject.SetActive(true);
            }
            Debug.Log("Termino invisible!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            StartCoroutine(ToVisible());
            SyickyBombProjectile[] sy = GetComponentsInChildren<SyickyBombProjectile>(true);
            foreach (SyickyBombProjectile s in sy)
            {
                s.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Net characters first have their renderer objects reactivated. Then both paths lower
        /// _SliceAmount from 1 in steps of 0.2 every 0.1 seconds, and the saved materials go back
        /// in packed order.
        /// </summary>
        IEnumerator ToVisible()
        {
            if (!isPlayer)
            {
                foreach (Renderer ren in inList)
                {
                    if (ren == null)
                    {
                        continue;
                    }
                    ren.gameObject.SetActive(true);
                }
            }
            float t = 1;
            while (t >= 0)
            {
                foreach (Renderer ren in inList)
                {
                    if (ren == null)
                    {
                        continue;
                    }
                    ren.material.SetFloat("_SliceAmount", t);
                }
                yield return new WaitForSeconds(0.1f);
                t -= 0.2f;
            }
            int j = 0;
            foreach (Renderer ren in inList)
            {
                if (ren == null)
                {
                    continue;
                }
                ren.material = fixerMaterials[j];
                j++;
            }
            // Cleared so a new StartIN begins with a fresh array.
            fixerMaterials = null;
        }
        void RestoreShield()
        {
           
        }

        void FireDronFX()
        {
           
        }

        /// <summary>
        /// Plays and stops the scene-assigned conquer system in place.
        /// </summary>
        public void StartConquer()
        {
            conquerFX.Play();
        }

        public void EndConquer()
        {
            conquerFX.Stop();
        }

        /// <summary>
        /// Stops every child particle system and sets _Outline to 0 on the material of every child
        /// renderer.
        /// </summary>
        void StopAll()
        {
            ParticleSystem[] allP = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in allP)
            {
                p.Stop();
            }
            Renderer[] allR = GetComponentsInChildren<Renderer>();
            foreach (Renderer r in allR)
            {
                r.material.SetFloat("_Outline", 0);
            }
        }

        /// <summary>
        /// Tears down an active life link, spawns an explosion at the character and removes it
        /// after 1.75 seconds.
        /// </summary>
        void DeathExplosion()
        {
            if (isLifeLink)
            {
                LightningFXManager.DestroyLightning();
                lifeLinkParticleFX.Stop();
            }
            // Halts every coroutine started by this component, including fades and the teleport
            // sound coroutine. A fade that is under way stops where it is.
            StopAllCoroutines();
            GameObject explos = Instantiate(ExplosionOBJ);
            explos.transform.position = transform.position;
            explos.transform.rotation = Quaternion.identity;
            Destroy(explos, 1.75f);
        }

        public void DeathLL()
        {
        }

        /// <summary>
        /// Only one stun effect exists at a time; the field is cleared before the old object is
        /// destroyed. The new copy sits 1.67 up and 0.24 forward.
        /// </summary>
        private void StartST()
        {
            if (StumP != null)
            {
                GameObject s = StumP.gameObject;
                StumP = null;
                Destroy(s);
            }
            StumP = Instantiate(stunFX);
            StumP.transform.parent = transform;
            StumP.transform.localPosition = new Vector3(0, 1.67f, 0.24f);
            StumP.transform.localRotation = Quaternion.identity;
        }

        private void ST()
        {
            if (StumP != null)
            {
                Destroy(StumP.gameObject);
            }
        }

        /// <summary>
        /// Range-up loop kept in rangeM until RA.
        /// </summary>
        private void StartRAMas()
        {
            rangeM = Instantiate(rangeMAs);
            rangeM.transform.parent = transform;
            rangeM.transform.localPosition = new Vector3(0f, 0.25f, 0);
            rangeM.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        }

        /// <summary>
        /// Range-down loop kept in rangeMe until RA.
        /// </summary>
        private void StartRAMenos()
        {
            rangeMe = Instantiate(rangeMenos);
            rangeMe.transform.parent = transform;
            rangeMe.transform.localPosition = new Vector3(0, 0.2f, 0);
            rangeMe.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        }

        /// <summary>
        /// Destroys whichever range loops exist, so it is harmless after either start or neither.
        /// </summary>
        private void RA()
        {
            if (rangeM != null)
            {
                Destroy(rangeM.gameObject);
            }
            if (rangeMe != null)
            {
                Destroy(rangeMe.gameObject);
            }
            
        }

        /// <summary>
        /// Departure effect at the character's feet, removed after 2.75 seconds, with the skill
        /// sound.
        /// </summary>
        public void Teleport()
        {
            ParticleSystem td = Instantiate(iniTeleport);
            td.transform.position = transform.position + Vector3.up * 0.05f;
            Destroy(td.gameObject, 2.75f);
            fixerSounds.AudioFXSkill7();
        }

        /// <summary>
        /// Only the local player has the point prefab loaded, so other characters return here.
        /// </summary>
        public void PointTeleport()
        {
            if (!isPlayer)
            {
                return;
            }
            ParticleSystem td = Instantiate(pointTeleport);
            td.transform.position = MorteroTarget + Vector3.up * 0.05f;
            Destroy(td.gameObject, 2.75f);
            // The sound coroutine is owned by this component, so it stops if this component's
            // coroutines are stopped.
            StartCoroutine(fixerSounds.TelepportOut());
        }

        /// <summary>
        /// Short spark 1.75 above the character, removed after 0.5 seconds.
        /// </summary>
        void Spark()
        {
            Debug.Log("spark");
            ParticleSystem dbs = Instantiate(disintegratingBlowsSparck);
            dbs.transform.parent = transform;
            dbs.transform.localPosition = new Vector3(0, 1.75f, 0);
            dbs.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(dbs.gameObject, 0.5f);
        }

        /// <summary>
        /// Spawn effect just above the ground at the character, removed after 2 seconds.
        /// </summary>
        void Spawn()
        {
            ParticleSystem sf = Instantiate(spawnFX);
            sf.transform.parent = transform;
            sf.transform.localPosition = new Vector3(0, 0.1f, 0);
            sf.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(sf.gameObject, 2f);
        }
        #endregion
    }
}
