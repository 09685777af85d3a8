/*
 * Spawns, places and removes the particle and icon effects of one Striker character. Start reads
 * the character's ability ids from AvatarArena when present, otherwise from NetPlayers, and loads
 * only those abilities' prefabs from Resources; the effect methods then instantiate them. One-shot
 * effects are destroyed on a timer. Paired StartX/X methods keep the spawned instance in a field
 * so the second call can remove it. Effects meant to follow the character are parented to it or to
 * an anchor; others are left in world space.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia.Arena
{
    public class StrikerParticlesFX : MonoBehaviour
    {
        /// <summary>
        /// Per-ability tuning values, read by index; the shown code reads index 1 for the whirlwind
        /// size and index 5 for the sword cone length.
        /// </summary>
        public float[] abilityRange = new float[12];

        #region VARIABLES

        float range;
        GameObject heavyStrikeParticle;
        ParticleSystem whirlwing;
        GameObject knock;
        GameObject rage;
        GameObject leap;

        GameObject chainHits;
        GameObject desintegrationBlow;
        GameObject bashBreack;
        GameObject grapple;
        GameObject lastHit;

        [SerializeField] ParticleSystem bleedsParticles;
        [SerializeField] ParticleSystem stunFX;
        [SerializeField] ParticleSystem healParticle;
        [SerializeField] ParticleSystem RegenerationParticleFX;
        [SerializeField] ParticleSystem hasteParticle;
        [SerializeField] ParticleSystem slowParticle;
        [SerializeField] GameObject silentICON;
        [SerializeField] GameObject healPlusICON;
        [SerializeField] ParticleSystem healPlussParticleFX;
        [SerializeField] ParticleSystem boostVentilador;
        [SerializeField] GameObject cloneOfDeathParticleFX;
        [SerializeField] ParticleSystem cloneOfDeatA;
        [SerializeField] ParticleSystem cloneOfDeathLoop;

        [SerializeField] ParticleSystem greatNovaDamage;
        [SerializeField] ParticleSystem greatNovaCure;
        [SerializeField] ParticleSystem rangeMAs;
        [SerializeField] ParticleSystem rangeMenos;
        [SerializeField] Transform ragePosition;

        int[] ability ;
        StrikerFXSound strikerFXSounds;
        string direction;
        bool isPlayer;

        [SerializeField] GameObject sladhD;
        [SerializeField] GameObject sladhI;

        /// <summary>
        /// Holds the live rage effect between StartRG and RG, since that effect has no timed
        /// Destroy.
        /// </summary>
        GameObject rageInst;
        [SerializeField] GameObject swordCone;
        public float SmashLength;
        [SerializeField] GameObject chaintHitTrail;
        Vector3 lasCahaintHitPosition = Vector3.zero;
        /// <summary>
        /// True while a ChaintTrailHide coroutine is pending, so repeated chain hits start only one
        /// hide timer.
        /// </summary>
        bool courutineActive;

        [SerializeField] Transform grapplePosition;

        /// <summary>
        /// Live looping instances kept so their matching end method can destroy them.
        /// </summary>
        ParticleSystem stumP,regeP,haste,slow,cloneofDLoop,rangeM,rangeMe;

        public GameObject ExplosionOBJ;
        public ParticleSystem bashSparkParticles;

        [SerializeField] ParticleSystem conquerFX;

        /// <summary>
        /// Set by StartCD and cleared by CD; DeathAvatar swaps in the death burst only while this
        /// is true.
        /// </summary>
        bool isCOD;
        #endregion

        public float Range { set { range = value; } }

        /// <summary>
        /// Must run before ChargeVar, which depends on isPlayer and direction set here.
        /// </summary>
        void Start()
        {
            strikerFXSounds = GetComponent<StrikerFXSound>();

            // The component's presence decides the source of the ability list; without
            // AvatarArena, NetPlayers must be present or the next line fails.
            isPlayer = GetComponent<AvatarArena>() != null;

            ability = isPlayer ? GetComponent<AvatarArena>().ability : GetComponent<NetPlayers>().ability ;

            direction = "Avatar/FX/Striker/";

            foreach (var item in ability)
            {
                ChargeFX(item, direction);
            }
        }

        void Attack1()
        {
            sladhD.SetActive(true);
            StartCoroutine(Attack1Slahs());
        }

        IEnumerator Attack1Slahs()
        {
            yield return new WaitForSeconds(.30f);
            sladhD.SetActive(false);
        }

        void Attack2()
        {
            sladhI.SetActive(true);
            StartCoroutine(Attack1SlahsI());
        }

        IEnumerator Attack1SlahsI()
        {
            yield return new WaitForSeconds(.30f);
            sladhI.SetActive(false);
        }

        /// <summary>
        /// Reloads prefabs for the current ability list, for example after abilities change. Fields
        /// loaded earlier are not cleared, so prefabs accumulate rather than being replaced.
        /// </summary>
        public void ChargeVar()
        {
            ability = isPlayer ? GetComponent<AvatarArena>().ability : GetComponent<NetPlayers>().ability;

            foreach (var item in ability)
            {
                ChargeFX(item, direction);
            }
        }
        /// <summary>
        /// Maps one ability id to the prefab field it fills. Id 6 and any id outside 1 to 11 load
        /// nothing. An effect method can only work if its id was loaded here first, for example
        /// heavyStrikeFX needs id 1.
        /// </summary>
        void ChargeFX(int ability, string path)
        {
            switch (ability)
            {
                case 1:
                    heavyStrikeParticle = Resources.Load<GameObject>(path + "HeavyStrike");
                    break;
                case 2:
                    whirlwing = Resources.Load<ParticleSystem>(path + "whirlwing");
                    break;
                case 3:
                    knock = Resources.Load<GameObject>(path + "Knock");
                    break;
                case 4:
                    rage = Resources.Load<GameObject>(path + "Rage");
                    break;
                case 5:
                    leap = Resources.Load<GameObject>(path + "Leap");
                    break;
                case 6:
                    break;
                case 7:
                    chainHits = Resources.Load<GameObject>(path + "ChainHit z Volumen");
                    break;
                case 8:
                    desintegrationBlow = Resources.Load<GameObject>(path + "DesintegrationBlow");
                    break;
                case 9:
                    bashBreack = Resources.Load<GameObject>(path + "Bash_Breack");
                    break;
                case 10:
                    grapple = Resources.Load<GameObject>(path + "Grapple");
                    break;
                case 11:
                    lastHit = Resources.Load<GameObject>(path + "LastHitSparks");
                    break;
            }
        }

        /// <summary>
        /// Placed in world space two units ahead and not parented, so the burst stays where the
        /// strike landed while the character moves. The rotation is a fixed world rotation,
        /// independent of facing.
        /// </summary>
        public void heavyStrikeFX()
        {
            GameObject _HST = Instantiate(heavyStrikeParticle, transform.position + transform.forward * 2, Quaternion.Euler(-90, 0, 0));
            Destroy(_HST, 2);
        }

        public void WhirlwingFXOn()
        {

            // Spawned 1.5 units above the character's origin in world space with a fixed tilt, so
            // it does not follow the character.
            ParticleSystem whir = Instantiate(whirlwing, transform.position + transform.up * 1.5f, Quaternion.Euler(89.886f, 0, 20.884f));
            var s = whir.main;
            // The visual size tracks the configured range: with abilityRange[1] at 4, each
            // particle starts at size 4. MainModule is a struct, but writes through it still reach
            // the particle system.
            s.startSize = abilityRange[1];
            Destroy(whir.gameObject, 2f);
            
        }

        public void knockFXOn()
        {
            GameObject kno = Instantiate(knock);
            // Parenting first and then setting local position and rotation keeps the offset
            // relative to the character whatever its facing.
            kno.transform.parent = transform;
            kno.transform.localPosition = new Vector3(-.05f, 1.8f, 1);
            kno.transform.localRotation = Quaternion.Euler(0, 90, 0);
            Destroy(kno,2);
        }

        void ConfiPower4(float du)
        {
        }

        void StartRG()
        {
            rageInst = Instantiate(rage);
            // Parented to the ragePosition anchor rather than the root, so the effect follows that
            // anchor's movement.
            rageInst.transform.parent = ragePosition ;
            rageInst.transform.localPosition = new Vector3(-.496f, 0.223f, -0.062f);
            rageInst.transform.localRotation = Quaternion.Euler(-90, 0, 58);
        }

        
        void RG()
        {
            Destroy(rageInst);
        }

        void Leap()
        {
            GameObject k = Instantiate(leap);
            k.transform.parent = transform;
            k.transform.localPosition = new Vector3(.1f, 0.127f, 1);
            k.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(k, 2);
        }

        public  void SmashEspadas()
        {
            swordCone.SetActive(true);

            // The cone length is twice abilityRange[5]; with 3 there, Confilong receives 6.
            swordCone.GetComponent<SmashEspadas>().Confilong(abilityRange[5] * 2);
        }

        public  void ConfiPower6(float dis)
        {
            swordCone.SetActive(true);
            // Uses abilityRange[5] without doubling and does not use dis.
            swordCone.GetComponent<SmashEspadas>().Confilong(abilityRange[5]);
        }

        /// <summary>
        /// Set by outside code to the previous hit point before ChainHitFx runs.
        /// </summary>
        public Vector3 ChaintHitPosition { set { lasCahaintHitPosition = value; } }

        void ChainHitFx()
        {
            GameObject boom = Instantiate(chainHits);

            // Puts the burst 2.2 units from the previous point toward the character and faces it
            // along that path. Example: previous point (0,0,0) and character at (10,0,0) give
            // position (2.2,1,0) after the lift below and forward +X. The character's position
            // then becomes the start point for the next hit.
            boom.transform.position = lasCahaintHitPosition + (transform.position - lasCahaintHitPosition).normalized * 2.2f;
            boom.transform.position += Vector3.up * 1;
            boom.transform.forward = (transform.position - lasCahaintHitPosition).normalized;
            lasCahaintHitPosition = transform.position;

            // SendMessage calls AudioFXSkill7 on every component of this GameObject.
            SendMessage("AudioFXSkill7");
            
            Destroy(boom, 1.75f);

            // The trail hides 0.65 s after the first of a burst of hits. A second hit 0.3 s later
            // does not extend that time.
            if (!courutineActive)
            {
                chaintHitTrail.SetActive(true);
                courutineActive = true;
                StartCoroutine(ChaintTrailHide());
            }
        }

        IEnumerator ChaintTrailHide()
        {
            yield return new WaitForSeconds(.65f);
            chaintHitTrail.SetActive(false);
            courutineActive = false;
        }

        public void DesintegrationBlowFXOn()
        {
            GameObject boom = Instantiate(desintegrationBlow);
            boom.transform.parent = transform;
            boom.transform.localPosition =  new Vector3(.2f, 1.4f, 1.64f);
            boom.transform.localRotation = Quaternion.Euler(-90,0,0);

            Destroy(boom, 2);
        }

        void Bash()
        {
            GameObject boom = Instantiate(bashBreack,
                transform.position + transform.forward * 2, Quaternion.identity);
            Destroy(boom, 2);
        }

        public void GrappleFX()
        {
            GameObject boom = Instantiate(grapple);
            // Anchored at the grapplePosition transform with zero offset, so placement comes
            // entirely from that anchor.
            boom.transform.parent = grapplePosition;
            boom.transform.localPosition = Vector3.zero;
            boom.transform.localRotation = Quaternion.Euler(0, 0, 0);

            Destroy(boom, 2);
        }

        void LastHitFXOn()
        {
            GameObject boom = Instantiate(lastHit);
            boom.transform.parent = transform;
            boom.transform.localPosition = new Vector3(.5f, 1.45f, 1.02f);
            boom.transform.localRotation = Quaternion.Euler(-90, 0, 0);

            Destroy(boom, 2);
        }
        
        public void bleedsFX()
        {
            ParticleSystem hit = Instantiate(bleedsParticles);
            hit.transform.parent = transform;
            hit.transform.localPosition = new Vector3(0, 1.75f, 0f);
            hit.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(hit.gameObject, .5f);
        }

        void Spark()
        {
            ParticleSystem hit = Instantiate(bleedsParticles);
            hit.transform.parent = transform;
            hit.transform.localPosition = new Vector3(0, 1.75f, 0f);
            hit.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(hit.gameObject, .5f);
        }

        void StartST()
        {
            // Keeps at most one stun effect. The field is cleared before Destroy because Unity
            // destroys the object only at the end of the frame.
            if (stumP != null)
            {
                GameObject x = stumP.gameObject;
                stumP = null;
                Destroy(x);
            }

            stumP = Instantiate(stunFX);
            stumP.transform.parent = transform;
            stumP.transform.localPosition = new Vector3(0, 1.67f, 0.24f);
        }

        void ST()
        {
            if(stumP != null)
            {
                // ST leaves stumP set. Once Unity has destroyed the object, the null check in
                // StartST treats the reference as null.
                Destroy(stumP.gameObject);
            }
        }

        /// <summary>
        /// Instantiates a copy of the serialized heal system, so repeated heals each get their own
        /// two-second instance.
        /// </summary>
        void Heal2()
        {
            ParticleSystem nHeal = Instantiate(healParticle);
            nHeal.transform.parent = transform;
            nHeal.transform.localPosition = new Vector3(0, .2f, 0f);
            nHeal.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(nHeal.gameObject, 2);
        }

        void StartRN()
        {
            // StartRN, StartHS, StartSL, StartRAMas and StartRAMenos store only the latest
            // instance in their field. The matching end method destroys that one.
            regeP = Instantiate(RegenerationParticleFX);
            regeP.transform.parent = transform;
            regeP.transform.localPosition = new Vector3(0, .15f, 0f);
            regeP.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }

        void RN()
        {
            // Requires StartRN to have run first; a null regeP throws here.
            Destroy(regeP.gameObject);
        }

        void StartHS()
        {
            haste = Instantiate(hasteParticle);
            haste.transform.parent = transform;
            haste.transform.localPosition = new Vector3(0, .5f, 0f);
        }

        void HS()
        {
            Destroy(haste.gameObject);
        }

        void StartSL()
        {
            slow = Instantiate(slowParticle);
            slow.transform.parent = transform;
            slow.transform.localPosition = new Vector3(0, .2f, 0f);
        }

        void SL()
        {
            Destroy(slow.gameObject);
        }

        void StartSI()
        {
            silentICON.SetActive(true);
        }

        void SI()
        {
            silentICON.SetActive(false);
        }

        void HPlus()
        {
            healPlusICON.SetActive(false);
        }

        void StartHPlus()
        {
            // Spawns a timed copy near the head and also plays the serialized system itself.
            // StartHPlusM differs only in tinting the icon green instead of blue.
            HealPls();
            healPlussParticleFX.Play();
            healPlusICON.SetActive(true);
            // Needs an Image component on the icon object.
            healPlusICON.GetComponent<Image>().color = Color.blue;
        }

        void StartHPlusM()
        {
            HealPls();
            healPlussParticleFX.Play();
            healPlusICON.SetActive(true);
            healPlusICON.GetComponent<Image>().color = Color.green;
        }

        void HealPls()
        {
            ParticleSystem healP = Instantiate(healPlussParticleFX);
            healP.transform.parent = transform;
            healP.transform.localPosition = new Vector3(0, 1.5f, 0f);
            healP.transform.localRotation = Quaternion.Euler( 0, -125, 0);
            Destroy(healP.gameObject, 2);
        }

        void StartBA()
        {
            boostVentilador.Play();
        }

        void BA()
        {
            boostVentilador.Stop();
        }

        void StartCD()
        {
            // The intro burst is timed and removed after 2 s. The loop stays until CD or
            // DeathAvatar destroys it.
            ParticleSystem CDA = Instantiate(cloneOfDeatA);
            CDA.transform.parent = transform;
            CDA.transform.localPosition = new Vector3(0, 2.5f, 0f);
            CDA.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(CDA.gameObject, 2);
            cloneofDLoop = Instantiate(cloneOfDeathLoop);
            cloneofDLoop.transform.parent = transform;
            cloneofDLoop.transform.localPosition = new Vector3(0, 2.5f, 0f);
            cloneofDLoop.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            isCOD = true;
        }
        void CD()
        {
            Destroy(cloneofDLoop.gameObject);
            isCOD = false;
        }

        public void DeathAvatar()
        {
            // Only a character with the clone loop active gets the death burst. The burst is
            // created in world space two units up and is not parented, so it stays after the
            // character is gone.
            if (isCOD)
            {
                Destroy(cloneofDLoop.gameObject);
                GameObject deathLoop = Instantiate(cloneOfDeathParticleFX);
                deathLoop.transform.position = transform.position + new Vector3(0, 2.0f , 0);
                Destroy(deathLoop, 2.5f);
            }
        }

        void AllyGreatNova()
        {
            ParticleSystem AllyGN = Instantiate(greatNovaCure);
            AllyGN.transform.parent = transform;
            // Placed 11.1 units above the character and rotated 90 degrees on X. The ally and
            // enemy versions differ only in the prefab used.
            AllyGN.transform.localPosition = new Vector3(0, 11.1f, 0f);
            AllyGN.transform.localRotation = Quaternion.Euler(90, 0, 0);
            Destroy(AllyGN.gameObject, 2);
        }

        void EnemyGreatNova()
        {
            ParticleSystem EnGN = Instantiate(greatNovaDamage);
            EnGN.transform.parent = transform;
            EnGN.transform.localPosition = new Vector3(0, 11.1f, 0f);
            EnGN.transform.localRotation = Quaternion.Euler(90, 0, 0);
            Destroy(EnGN.gameObject, 2);
        }

        void StartRAMas()
        {
            rangeM = Instantiate(rangeMAs);
            rangeM.transform.parent = transform;
            rangeM.transform.localPosition = new Vector3(0, .25f, 0f);
            rangeM.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        }

        void StartRAMenos()
        {
            rangeMe = Instantiate(rangeMenos);
            rangeMe.transform.parent = transform;
            rangeMe.transform.localPosition = new Vector3(0, .2f, 0f);
            rangeMe.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        }

        /// <summary>
        /// Ends whichever range buff or debuff effect exists. The null checks let it run when only
        /// one of them, or neither, was started.
        /// </summary>
        void RA()
        {
            if(rangeM != null)
            {
                Destroy(rangeM.gameObject);
            }

            if (rangeMe != null)
            {
                Destroy(rangeMe.gameObject);
            }
        }

        public void GrappleFXEnd() { }

        public void golpeDestello() { }

        void ConfiPower2(float di) { }

        public void LeapI()
        {
           
        }

        void DeathExplosion()
        {
            // Also cancels any pending slash or chain-trail hide coroutines, so those objects keep
            // whatever active state they have at that moment.
            StopAllCoroutines();
            GameObject exp = Instantiate(ExplosionOBJ);
            // Set in world space and never parented, so the explosion stays in place after the
            // character is removed.
            exp.transform.position = transform.position ;
            exp.transform.rotation = Quaternion.identity;

            Destroy(exp, 1.75f);
        }

        public void BashActive()
        {
            bashSparkParticles.Play();
        }

        public void Damage() { }

        public void RestoreShieldFX() { }

        void StartConquer()
        {
            // Plays the serialized system in place instead of instantiating it. EndConquer stops
            // that same system.
            conquerFX.Play();
        }

        public void EndConquer()
        {
            conquerFX.Stop();
        }

        void StartRA() { }

        void FireDronFX() { }

        [SerializeField] ParticleSystem attackFX;
        void Attack()
        {
            ParticleSystem at = Instantiate(attackFX);
            // Parented only long enough to take a local offset in front of the character. It is
            // then detached so the effect stays in the world while the character moves on.
            at.transform.parent = transform;
            at.transform.localPosition = new Vector3(0, 1.33f, 1.45f);
            at.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            at.transform.parent = null;
            Destroy(at.gameObject, .7f);
        }


        void StopAll()
        {
            // Only stops the systems; the objects stay alive. Timed instances are still removed by
            // their pending Destroy calls.
            ParticleSystem[] sParticleSystems = GetComponentsInChildren<ParticleSystem>();

            foreach (var item in sParticleSystems)
            {
                item.Stop();
            }

            Renderer[] rends = GetComponentsInChildren<Renderer>();
            foreach (var item in rends)
            {
                // Reading .material gives each renderer its own material instance, so this outline
                // change affects only this character's renderers.
                item.material.SetFloat("_Outline", 0);
            }
        }

        [SerializeField] ParticleSystem spawnFX;

        /// <summary>
        /// A timed one-shot placed just above the ground at the character's origin and parented to
        /// the character.
        /// </summary>
        void Spawn()
        {
            ParticleSystem sp = Instantiate(spawnFX);
            sp.transform.parent = transform;
            sp.transform.localPosition = new Vector3(0, .1f, 0f);
            sp.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(sp.gameObject, 2);
        }

    }
}
