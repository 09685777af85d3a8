/*
 * Spawns, positions and removes the visual effects and projectiles of a gunner-type avatar, for
 * both the local player and its networked copies. Start reads the avatar's ability IDs from
 * AvatarArena if that component exists, otherwise from NetPlayers, and ChargeFX loads from
 * Resources the prefabs those IDs need, choosing the "Net" variants when the avatar is not the
 * local player. Most effects come as a Start method that creates an instance and keeps it in a
 * field, paired with an end method that destroys it or clears a flag. Shared fields link the
 * calls: aerealShoot and attackLv pick the muzzle and shell, currentBullet picks the impact
 * ShootBullet spawns, isSilen blocks StickyBomb, and chargesP holds charge particles that several
 * methods clear.
 */
using System.Collections;
using System.Collections.Generic;
using Forge3D;
using UnityEngine;

namespace Bravavia.Arena
{
    public sealed class GunnerParticlesFX : MonoBehaviour
    {
        /// <summary>
        /// These systems are played in place on the avatar rather than instantiated; the Muzzle
        /// setter can replace the one MuzzlePlay uses for the first attack level.
        /// </summary>
        [SerializeField] ParticleSystem muzzle, shootShell, muzzle2, aerialMuzle, shootShell2;
        /// <summary>
        /// Per-ability ranges; this class reads index 1 for the flame lifetime, index 5 for the
        /// shrapnel radius and index 8 for the nova size.
        /// </summary>
        public float[] abilityRange = new float[20];
        /// <summary>
        /// Set together through MyRange: myRealRange keeps the full value and myRange half of it.
        /// </summary>
        public float myRealRange, myRange;
        GunnerFXSound gunnerSFX;
        /// <summary>
        /// Seconds Shrapnel waits after MortarL before placing the shrapnel at the stored target
        /// position.
        /// </summary>
        public float delayM = 0.25f;
        /// <summary>
        /// Parent for bullet impacts in ShootBullet and the target handed to each sticky bomb.
        /// </summary>
        public Transform Target;

        #region shoot
        [SerializeField] GameObject triggerHappy;
        [SerializeField] Transform weaponL, weaponR;
        /// <summary>
        /// aerealShoot is true between StartAS and AS; attackLv is set by Attack1 and Attack2 and
        /// picks between the two muzzle and shell systems.
        /// </summary>
        bool aerealShoot = false, attackLv;
        /// <summary>
        /// The previous and current bounce targets; their positions give the heading of each
        /// bouncing projectile.
        /// </summary>
        Transform lastTargetBB, targetBB;
        [SerializeField] Transform mortarL, mortarR;
        GameObject flameThrower, FlameT;
        ParticleSystem ShotgunSpark;
        [SerializeField] GameObject improvedCriticalSparck, noShotsAllowed;
        GameObject bazookaBullet;
        ParticleSystem muzzleMorttarL;
        GameObject missileMortar;
        GameObject mortarShrapnel;
        GameObject shrapnel;
        GameObject bouncingBulletsMuzle;
        GameObject bouncingBulletsProjectile;
        ParticleSystem gunNovaExplosion;
        [SerializeField] Transform weaponML, weaponMR;
        /// <summary>
        /// Four charge particles created by ChargeBoltFX and destroyed by ChargeBolt, StartDC,
        /// StartST or StartSI.
        /// </summary>
        ParticleSystem[] chargesP = new ParticleSystem[4];
        ParticleSystem explosiveBullet, eMPBullet, hollowBullets, stunBullet;
        ParticleSystem ChargesBolts;
        F3DBeam chargeBoltShoot;
        ParticleSystem[] aerealPr = new ParticleSystem[2];
        ParticleSystem aerealShotPropulsion;
        Vector3 targetPosition;
        ParticleSystem sniperMusle;
        SyickyBombProjectile stikiBomb; ParticleSystem stickyMusle;
        #endregion
        #region Feedback Particles
        [SerializeField] ParticleSystem impact, spawnParticle;
        [SerializeField] GameObject ExplosionOBJ;
        /// <summary>
        /// Selects the impact ShootBullet spawns: 0 plain, 1 to 4 the bullet types set by the
        /// StartEB, StartEM, StartHB and StartSN methods.
        /// </summary>
        int currentBullet = 0;
        [SerializeField] ParticleSystem sangrar;
        [SerializeField] ParticleSystem stunFX;
        ParticleSystem StumP;
        [SerializeField] ParticleSystem healParticle, RegenerationParticleFX;
        ParticleSystem regeP;
        [SerializeField] ParticleSystem greatNovaDamage, greatNovaCure;
        [SerializeField] ParticleSystem hasteParticle;
        ParticleSystem haste;
        [SerializeField] ParticleSystem slowParticle;
        ParticleSystem slow;
        [SerializeField] GameObject silentICON;
        /// <summary>
        /// True between StartSI and SI; while set, StickyBomb spawns nothing.
        /// </summary>
        bool isSilen = false;
        [SerializeField] ParticleSystem rangeMAs;
        ParticleSystem rangeM;
        [SerializeField] ParticleSystem rangeMenos;
        ParticleSystem rangeMe;
        [SerializeField] GameObject healPlusICON;
        [SerializeField] ParticleSystem healPlussParticleFX;
        #endregion

        [SerializeField] ParticleSystem boostVentilador;
        /// <summary>
        /// Example: assigning 10 gives myRealRange 10 and myRange 5.
        /// </summary>
        public float MyRange { set { myRange = value / 2; myRealRange = value; } }
        /// <summary>
        /// Each assignment shifts the current target into lastTargetBB before storing the new one,
        /// so the pair tracks the last two bounce points.
        /// </summary>
        public Transform TargetBB { set { lastTargetBB = targetBB; targetBB = value; } }
        public ParticleSystem Muzzle { set { muzzle = value; } }

        int[] ability;
        string direction;

        /// <summary>
        /// The local player uses the network manager's own ID; a networked copy uses the iD on its
        /// NetPlayers component.
        /// </summary>
        int ID { get { return playerND ? ArenaNetManager.Instance.myID : GetComponent<NetPlayers>().iD; } }
        bool playerND;
        /// <summary>
        /// playerND and direction are set here and reused by ChargeVar and ID.
        /// </summary>
        void Start()
        {
            gunnerSFX = GetComponent<GunnerFXSound>();
            playerND = GetComponent<AvatarArena>() != null;
            // Assumes one of the two components is present; without either, GetComponent returns
            // null and this line fails.
            ability = playerND ? GetComponent<AvatarArena>().ability : GetComponent<NetPlayers>().ability;
            direction = "Avatar/FX/Gunner/";
            foreach (int i in ability)
                ChargeFX(i, direction, playerND);
        }
        /// <summary>
        /// Reloads prefabs after the ability list changes; it reuses playerND and direction from
        /// Start, so it belongs after Start has run.
        /// </summary>
        public void ChargeVar()
        {
            ability = playerND ? GetComponent<AvatarArena>().ability : GetComponent<NetPlayers>().ability;
            foreach (int i in ability)
                ChargeFX(i, direction, playerND);
        }

        /// <summary>
        /// Each case fills only the fields its effect methods later instantiate; an ID with no case
        /// loads nothing, and a field left unloaded stays null for its spawn method.
        /// </summary>
        void ChargeFX(int ability, string path, bool isPlayer)
        {
            switch (ability)
            {
                case 42: flameThrower = Resources.Load<GameObject>(path + "YellowFlamethrower");
                    break;
                case 43: ShotgunSpark = Resources.Load<ParticleSystem>(path + "Shogun Angle");
                    break;
                // The local player gets the plain prefab, networked copies the prefab whose path
                // ends in "Net".
                case 45: bazookaBullet = isPlayer ? Resources.Load<GameObject>(path + "missile_008_lod0") :
                        Resources.Load<GameObject>(path + "missile_008_lod0 Player Net");
                    break;
                case 46:
                    missileMortar = Resources.Load<GameObject>(path + "missile_003_lod0");
                    mortarShrapnel = isPlayer ? Resources.Load<GameObject>(path + "Mortar Projectile") :
                         Resources.Load<GameObject>(path + "Mortar Projectile Net");
                    muzzleMorttarL = Resources.Load<ParticleSystem>(path + "MorttarLMuzzleFlash");
                    break;

                case 47:
                    bouncingBulletsMuzle = Resources.Load<GameObject>(path + "BouncingBulletsMuslle");
                    bouncingBulletsProjectile = isPlayer ? Resources.Load<GameObject>(path + "BouncingBulletsProjectile") :
                    Resources.Load<GameObject>(path + "BouncingBulletsProjectile net");
                    break;
                case 48: chargeBoltShoot = Resources.Load<F3DBeam>(path + "ChargeBoltShoot");
                    ChargesBolts = Resources.Load<ParticleSystem>(path + "ChargetBolt");
                    break;
                case 49: gunNovaExplosion = Resources.Load<ParticleSystem>(path + "GunNova");
                    break;
                case 50: aerealShotPropulsion = Resources.Load<ParticleSystem>(path + "Aerial_Shot_Propulsion");
                    break;
                case 51: sniperMusle = Resources.Load<ParticleSystem>(path + "SniperShoots");
                    break;
                case 52:
                    stikiBomb = isPlayer ? Resources.Load<SyickyBombProjectile>(path + "Sticky Bombprojectile") :
                     Resources.Load<SyickyBombProjectile>(path + "Sticky Bomb projectile Net");
                    stickyMusle = Resources.Load<ParticleSystem>(path + "StickyBombMusle");
                    break;
                case 53: explosiveBullet = isPlayer ? Resources.Load<ParticleSystem>(path + "Impact_BalasExplosivas") :
                       Resources.Load<ParticleSystem>(path + "Impact_BalasExplosivas Net");
                    break;
                case 54:
                    eMPBullet = isPlayer ? Resources.Load<ParticleSystem>(path + "EMP Bullet") : Resources.Load<ParticleSystem>(path + "EMP Bullet Net");
                    break;
                case 55:
                    hollowBullets = isPlayer ? Resources.Load<ParticleSystem>(path + "BalasHuecas_impact") :
                    Resources.Load<ParticleSystem>(path + "BalasHuecas_impact Net");
                    break;
                case 56:
                    stunBullet = isPlayer ? Resources.Load<ParticleSystem>(path + "vulcan_impact") : Resources.Load<ParticleSystem>(path + "vulcan_impact Net");
                    break;
            }
        }
        public void StartConquer() { }
        public void EndConquer() { }

        /// <summary>
        /// Reads the target from a Gunner component when present, otherwise from GunnerSkills.
        /// </summary>
        Vector3 MorteroTarget { get { return GetComponent<Gunner>() != null ? GetComponent<Gunner>().MorteroTarget : GetComponent<GunnerSkills>().MorteroTarget; } }
        Vector3 BazookaTarget { get { return GetComponent<Gunner>() != null ? GetComponent<Gunner>().BazookaTarget : GetComponent<GunnerSkills>().BazookaTarget; } }
        #region shoot

        /// <summary>
        /// In aerial mode only the shell plays and no impact is spawned; otherwise the shell
        /// matching attackLv plays and ShootBullet adds the impact at the target.
        /// </summary>
        void Attack()
        {

            if (aerealShoot)
            {
                shootShell.Play();
                return;
            }
            if (attackLv)
                shootShell.Play();
            else
                shootShell2.Play();
            ShootBullet();
        }

        void Attack1() { attackLv = true; }
        void Attack2() { attackLv = false; }

        /// <summary>
        /// Aerial mode takes precedence over attackLv when choosing which muzzle plays.
        /// </summary>
        void MuzzlePlay()
        {
            if (aerealShoot)
                aerialMuzle.Play();
            else
          if (attackLv)
                muzzle.Play();
            else
                muzzle2.Play();
        }

        /// <summary>
        /// StartTH turns the triggerHappy object on and TH turns it off again.
        /// </summary>
        void StartTH() { triggerHappy.SetActive(true); }
        void TH() { triggerHappy.SetActive(false); }

        /// <summary>
        /// Creates the flame on the left weapon and scales every child system's lifetime with the
        /// ability range, so FT must follow to destroy it.
        /// </summary>
        void StartFT()
        {
            // Example: abilityRange[1] of 14 gives 14 * 0.3 / 14 = 0.3 seconds of lifetime; a
            // range of 0 gives 0.
            float size = (abilityRange[1] * 0.3f) / 14;
            FlameT = Instantiate(flameThrower);
            FlameT.transform.parent = weaponL;
            FlameT.transform.localPosition = new Vector3(0.1f, -0.704f, -0.105f);
            FlameT.transform.localRotation = Quaternion.Euler(-106.73f, 0.9f, 3f);
            foreach (ParticleSystem ps in FlameT.GetComponentsInChildren<ParticleSystem>())
            {
                // MainModule is a struct, but its setters write through to the particle system, so
                // the change applies without reassigning it.
                ParticleSystem.MainModule pSM = ps.main;
                pSM.startLifetime = size;
            }
        }
        void FT() { Destroy(FlameT); }

        /// <summary>
        /// One-shot spark parented to the avatar so it follows it, removed after 2 seconds.
        /// </summary>
        void Shotgun()
        {
            ParticleSystem shotgun = Instantiate(ShotgunSpark);
            shotgun.transform.parent = transform;
            shotgun.transform.localPosition = new Vector3(-0.64f, 1.138f, 0.353f);
            shotgun.transform.localRotation = Quaternion.Euler(0f, 4f, 0f);
            Destroy(shotgun.gameObject, 2);

        }

        /// <summary>
        /// Fires a bazooka projectile from in front of, above and to the right of the avatar; the
        /// projectile gets the halved range and the target from BazookaTarget.
        /// </summary>
        void ShotBazooka()
        {
            GameObject babaJoe = Instantiate(bazookaBullet);
            // One unit up, one unit forward and half a unit right of the avatar's position, in
            // world space.
            babaJoe.transform.position = transform.position + Vector3.up + transform.forward + (transform.right * 0.5f);
            babaJoe.transform.rotation = transform.rotation;
            babaJoe.GetComponent<BazookaTranslate>().ExplosionRange = myRange;
            babaJoe.GetComponent<BazookaTranslate>().Target = BazookaTarget;
        }

        /// <summary>
        /// Left mortar shot: a muzzle flash for 1 second, a missile at mortarL, and, after delayM,
        /// shrapnel over the target.
        /// </summary>
        void MortarL()
        {
            ParticleSystem shot = Instantiate(muzzleMorttarL);
            shot.transform.parent = transform;
            shot.transform.localPosition = new Vector3(-0.182f, 1.358f, -0.626f);
            shot.transform.localRotation = Quaternion.Euler(-52f, 0.9f, 3f);
            Destroy(shot.gameObject, 1);
            // The target is read before the coroutine starts, so Shrapnel uses where the target
            // was at the moment of firing.
            targetPosition = MorteroTarget;
            Instantiate(missileMortar, mortarL.position, mortarL.rotation);
            StartCoroutine(Shrapnel());
            gunnerSFX.MissileMortar();
        }
        /// <summary>
        /// After delayM, spawns the shrapnel at the stored target's x and z and removes it after 10
        /// seconds unless MT ends it earlier.
        /// </summary>
        IEnumerator Shrapnel()
        {
            yield return new WaitForSeconds(delayM);
            shrapnel = Instantiate(mortarShrapnel);
            // Hands the new object's audio sources to the sound component.
            gunnerSFX.mortarMuzlle = shrapnel.GetComponents<AudioSource>();
            ParticleSystem.ShapeModule shpe = shrapnel.GetComponent<ParticleSystem>().shape;
            // Example: abilityRange[5] of 8 gives an emission radius of 4.
            shpe.radius = (abilityRange[5] / 2);
            // World height 10, so particles fall onto the target area regardless of the target's
            // own y.
            shrapnel.transform.position = new Vector3(targetPosition.x, 10, targetPosition.z);
            Destroy(shrapnel, 10);
        }
        /// <summary>
        /// Right mortar shot; it spawns flash, sound and missile like MortarL and updates
        /// targetPosition, but starts no shrapnel.
        /// </summary>
        void MortarR()
        {
            ParticleSystem shot = Instantiate(muzzleMorttarL);
            shot.transform.parent = transform;
            shot.transform.localPosition = new Vector3(0.182f, 1.358f, -0.626f);
            shot.transform.localRotation = Quaternion.Euler(-52f, 0.9f, 3f);
            Destroy(shot.gameObject, 1);
            gunnerSFX.MissileMortar();
            Instantiate(missileMortar, mortarR.position, mortarR.rotation);
            targetPosition = MorteroTarget;
        }

        void StartMT() { Debug.Log("Mortar in: " + Time.time); }
        /// <summary>
        /// Stops emission so live particles finish, then destroys the latest shrapnel after 2.5
        /// seconds; earlier shrapnel objects keep their 10-second timers.
        /// </summary>
        void MT()
        {
            Debug.Log("Mortar end: " + Time.time);
            // Nothing to end when no shrapnel exists yet, for example when MT runs before delayM
            // has passed.
            if (shrapnel == null) return;
            shrapnel.GetComponent<ParticleSystem>().Stop();
            Destroy(shrapnel, 2.5f);
        }

        /// <summary>
        /// Spawns the bouncing-bullet muzzle on the avatar and resets both bounce targets to the
        /// avatar itself.
        /// </summary>
        void BouncingBulletsMuzle()
        {
            GameObject bb = Instantiate(bouncingBulletsMuzle);
            bb.transform.parent = transform;
            bb.transform.localPosition = new Vector3(-0.55f, 1.36f, 1);
            bb.transform.localRotation = Quaternion.Euler(0, 8, 0);
            // With both set to the shooter, the first TargetBB assignment makes the first
            // projectile head from the shooter toward that target.
            lastTargetBB = targetBB = transform;
        }

        /// <summary>
        /// Spawns one bounce projectile at the current target, one unit above it, facing from the
        /// previous bounce point to the current one.
        /// </summary>
        public void BouncingBulletsProjectile()
        {
            GameObject bb = Instantiate(bouncingBulletsProjectile);
            // Both points are flattened to height 1, so the heading is horizontal.
            Vector3 direction = new Vector3(targetBB.position.x, 1, targetBB.position.z) - new Vector3(lastTargetBB.position.x, 1, lastTargetBB.position.z);
            bb.transform.forward = direction.normalized;
            // Parenting to the target makes the projectile follow it; the clip comes from the
            // sound component.
            bb.transform.parent = targetBB;
            bb.transform.localPosition = Vector3.up;
            AudioSource aud = bb.GetComponent<AudioSource>();
            aud.clip = gunnerSFX.Bouncings;
            aud.Play();
        }
        void StartIC() { improvedCriticalSparck.SetActive(true); }
        void IC() { improvedCriticalSparck.SetActive(false); }

        /// <summary>
        /// Spawns the nova on the avatar with every child system's start size set from the ability
        /// range, removed after 2 seconds.
        /// </summary>
        void GunNovaFX()
        {
            // Example: abilityRange[8] of 3 gives a start size of 6.
            float size = abilityRange[8] * 2;
            ParticleSystem spectacular = Instantiate(gunNovaExplosion);
            spectacular.transform.parent = transform;
            spectacular.transform.localPosition = new Vector3(0, 1, 0);
            spectacular.transform.localRotation = Quaternion.Euler(-90, -70, 70);

            foreach (ParticleSystem ps in spectacular.GetComponentsInChildren<ParticleSystem>())
            {
                ParticleSystem.MainModule pSM = ps.main;
                pSM.startSize = size;
            }
            Destroy(spectacular.gameObject, 2f);

        }
        /// <summary>
        /// Creates four charge particles, one on each weapon transform; they stay until ChargeBolt,
        /// StartDC, StartST or StartSI destroys them.
        /// </summary>
        void ChargeBoltFX()
        {
            for (int i = 0; i < chargesP.Length; i++)
                chargesP[i] = Instantiate(ChargesBolts);
            chargesP[0].transform.parent = weaponL;
            chargesP[1].transform.parent = weaponR;
            chargesP[2].transform.parent = weaponML;
            chargesP[3].transform.parent = weaponMR;
            chargesP[0].transform.localPosition = new Vector3(0.1f, -1.13f, 0.11f);
            chargesP[1].transform.localPosition = new Vector3(-0.1f, -1.13f, -0.11f);
            chargesP[2].transform.localPosition = new Vector3(0.3f, 0.4f, -0.15f);
            chargesP[3].transform.localPosition = new Vector3(-0.3f, 0.4f, 0.15f);
        }

        /// <summary>
        /// Fires the beam from in front of the avatar and removes the charge particles ChargeBoltFX
        /// created.
        /// </summary>
        void ChargeBolt()
        {
            F3DBeam chargeBolt = Instantiate(chargeBoltShoot);
            chargeBolt.transform.parent = transform;
            chargeBolt.transform.forward = transform.forward;
            chargeBolt.transform.localPosition = new Vector3(0, 1f, 0.7f);
            // The beam length uses the full range, not the halved myRange.
            chargeBolt.MaxBeamLength = myRealRange;
            foreach (ParticleSystem ps in chargesP)
                if (ps != null) Destroy(ps.gameObject);

        }

        /// <summary>
        /// Enters aerial mode and attaches a propulsion effect to each of the two middle weapon
        /// transforms; AS must follow to undo both.
        /// </summary>
        void StartAS()
        {
            aerealShoot = true;
            aerealPr[0] = Instantiate(aerealShotPropulsion);
            aerealPr[1] = Instantiate(aerealShotPropulsion);
            aerealPr[0].transform.parent = weaponML;
            aerealPr[1].transform.parent = weaponMR;
            aerealPr[0].transform.localPosition = new Vector3(0, 0, 0);
            aerealPr[1].transform.localPosition = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Leaves aerial mode so Attack spawns impacts again; the null checks make it harmless if
        /// StartAS never ran.
        /// </summary>
        void AS() {
            aerealShoot = false;
            if (aerealPr[0] != null) Destroy(aerealPr[0].gameObject);
            if (aerealPr[1] != null) Destroy(aerealPr[1].gameObject);
        }

        /// <summary>
        /// StartNS and NS switch the noShotsAllowed object on and off.
        /// </summary>
        void StartNS() { noShotsAllowed.SetActive(true); }

        void NS() { noShotsAllowed.SetActive(false); }

        /// <summary>
        /// One-shot muzzle on the right weapon, removed after 2 seconds.
        /// </summary>
        void SniperMuslet()
        {
            ParticleSystem smuzle = Instantiate(sniperMusle);
            smuzle.transform.parent = weaponR;
            smuzle.transform.localPosition = new Vector3(-2.36f, 1.2f, 1);
            smuzle.transform.localRotation = Quaternion.Euler(-11, -45, -10);
            Destroy(smuzle.gameObject, 2);

        }
        /// <summary>
        /// Spawns a sticky bomb on the avatar unless silenced, and registers its explosion with the
        /// players manager.
        /// </summary>
        void StickyBomb()
        {
            if (isSilen) return;
            SyickyBombProjectile stikyB = Instantiate(stikiBomb);
            // The key joins the ID with "SB", for example ID 3 gives "3SB"; the callback calls
            // Explocion on this bomb.
            PlayersManager.Instance.AddFX(ID + "SB", () => stikyB.Explocion());
            stikyB.transform.parent = transform;
            stikyB.transform.localPosition = new Vector3(0.7f, 1.35f, 1.16f);
            stikyB.transform.localRotation = Quaternion.identity;
            // Example: MyRange set to 12 gives myRange 6 and an explosion range of 2.
            stikyB.ExplosionRange = myRange / 3;
            stikyB.Target = Target;
        }
        void StartSB() { }
        void SB() { }
        /// <summary>
        /// One-shot muzzle on the right weapon, removed after 2 seconds.
        /// </summary>
        void MuzleSticky()
        {
            ParticleSystem stickyMuzz = Instantiate(stickyMusle);
            stickyMuzz.transform.parent = weaponR;
            stickyMuzz.transform.localPosition = new Vector3(0f, -1f, 0f);
            stickyMuzz.transform.localRotation = Quaternion.Euler(88f, 44f, 44f);
            Destroy(stickyMuzz.gameObject, 2);
        }
        #endregion

        #region Feedback
        /// <summary>
        /// Spawn effect at the avatar's feet, pointed up by the -90 degree x rotation, removed
        /// after 2 seconds.
        /// </summary>
        void Spawn()
        {
            ParticleSystem spawnP = Instantiate(spawnParticle);
            spawnP.transform.parent = transform;
            spawnP.transform.localPosition = new Vector3(0, 0.1f, 0);
            spawnP.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(spawnP.gameObject, 2);
        }

        /// <summary>
        /// Clears any charge particles left from ChargeBoltFX.
        /// </summary>
        void StartDC()
        {
            foreach (ParticleSystem ps in chargesP)
                if (ps != null) Destroy(ps.gameObject);
        }

        /// <summary>
        /// Places a world-space explosion at the avatar's position that is not parented, so it
        /// stays where the avatar was, and removes it after 1.75 seconds.
        /// </summary>
        void DeathExplosion()
        {
            // Cancels a pending Shrapnel coroutine so no shrapnel appears after death.
            StopAllCoroutines();
            GameObject explo = Instantiate(ExplosionOBJ);
            explo.transform.position = transform.position;
            explo.transform.rotation = Quaternion.identity;
            Destroy(explo, 1.75f);
        }

        /// <summary>
        /// Spawns the impact chosen by currentBullet at Target; a value outside 0 to 4 spawns
        /// nothing.
        /// </summary>
        void ShootBullet()
        {
            ParticleSystem pSB;
            switch (currentBullet)
            {
                case 1:
                    pSB = Instantiate(explosiveBullet);
                    ParticleSystem.MainModule pSM = pSB.main;
                    // Example: myRealRange of 10 gives explosive impacts a start size of 12.
                    pSM.startSize = myRealRange * 1.2f;
                    break;
                case 2: pSB = Instantiate(eMPBullet); break;
                case 3:
                    pSB = Instantiate(hollowBullets); break;
                case 4:
                    pSB = Instantiate(stunBullet); break;
                case 0:
                    pSB = Instantiate(impact); break;
                default: pSB = null; return;
            }
            // The timer is set right after Instantiate, so the impact disappears after 1.25
            // seconds even if a later step fails.
            Destroy(pSB.gameObject, 1.25f);
            // Parented to Target so it moves with it; if Target is null it stays in world space at
            // Vector3.up.
            pSB.transform.parent = Target;
            pSB.transform.localPosition = Vector3.up;

            // Plain and EMP impacts are turned to face the shooter and pulled 0.75 toward it.
            // Example: shooter at (0,0,0), target at (4,0,3): the direction (-4,0,-3) normalizes
            // to (-0.8,0,-0.6), an offset of (-0.6,0,-0.45).
            if (currentBullet == 2 || currentBullet == 0)
            {
                pSB.transform.rotation = Quaternion.Euler(0f, -transform.rotation.eulerAngles.y, 0f);
                if (Target != null)
                    pSB.transform.position += (transform.position - Target.position).normalized * 0.75f;
            }
            // Whatever the target's height, the impact ends at world y 1.5.
            pSB.transform.position = new Vector3(pSB.transform.position.x, 1.5f, pSB.transform.position.z);
        }
        void StartEB() { currentBullet = 1; }
        /// <summary>
        /// Each end method resets only its own bullet type, so StartEB, then StartEM, then EB
        /// leaves currentBullet at 2.
        /// </summary>
        void EB()
        {
            if (currentBullet == 1) currentBullet = 0;
        }
        void StartEM() { currentBullet = 2; }
        void EM()
        {
            if (currentBullet == 2) currentBullet = 0;
        }
        void StartHB() { currentBullet = 3; }
        void HB()
        {
            if (currentBullet == 3) currentBullet = 0;
        }
        void StartSN() { currentBullet = 4; }
        void SN()
        {
            if (currentBullet == 4) currentBullet = 0;
        }

        /// <summary>
        /// Short hit effect above the avatar, removed after half a second.
        /// </summary>
        void Spark()
        {
            ParticleSystem sparkssss = Instantiate(sangrar);
            sparkssss.transform.parent = transform;
            sparkssss.transform.localPosition = new Vector3(0, 1.75f, 0);
            sparkssss.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(sparkssss.gameObject, .5f);
        }

        /// <summary>
        /// Replaces any running stun effect, so overlapping stuns leave one effect, and clears
        /// charge particles.
        /// </summary>
        void StartST()
        {
            if (StumP != null)
            {
                // The field is cleared before Destroy so nothing else reads the object being
                // destroyed.
                GameObject to = StumP.gameObject;
                StumP = null;
                Destroy(to);
            }
            foreach (ParticleSystem ps in chargesP)
                if (ps != null) Destroy(ps.gameObject);
            StumP = Instantiate(stunFX);
            StumP.transform.parent = transform;
            StumP.transform.localPosition = new Vector3(0, 1.67f, 0.24f);
            StumP.transform.localRotation = Quaternion.identity;
        }
        /// <summary>
        /// Removes the stun effect if present; the object is destroyed but the field keeps its
        /// reference.
        /// </summary>
        void ST()
        {
            if (StumP != null)
                Destroy(StumP.gameObject);
        }

        public void RestoreShieldFX()
        {
        }

        /// <summary>
        /// One-shot heal effect at the avatar's feet, removed after 2 seconds.
        /// </summary>
        void Heal2()
        {
            ParticleSystem healing = Instantiate(healParticle);
            healing.transform.parent = transform;
            healing.transform.localPosition = new Vector3(0, 0.2f, 0);
            healing.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            Destroy(healing.gameObject, 2);
        }
        /// <summary>
        /// Starts the regeneration effect; RN removes it. A second StartRN before RN overwrites the
        /// field, and RN then reaches only the newer one.
        /// </summary>
        void StartRN()
        {
            regeP = Instantiate(RegenerationParticleFX);
            regeP.transform.parent = transform;
            regeP.transform.localPosition = new Vector3(0, 0.15f, 0);
            regeP.transform.localRotation = Quaternion.identity;
        }
        void RN()
        {
            if (regeP != null)
                Destroy(regeP.gameObject);
        }

        /// <summary>
        /// Plays the serialized cure system and also spawns a copy 11.1 units above the avatar,
        /// removed after 2 seconds.
        /// </summary>
        void AllyGreatNova()
        {
            greatNovaCure.Play();
            ParticleSystem gNova = Instantiate(greatNovaCure);
            gNova.transform.parent = transform;
            gNova.transform.localPosition = new Vector3(0, 11.1f, 0);
            gNova.transform.localRotation = Quaternion.Euler(90, 0, 0);
            Destroy(gNova.gameObject, 2);
        }

        /// <summary>
        /// Damage variant of the nova at the same height and rotation, removed after 2 seconds.
        /// </summary>
        void EnemyGreatNova()
        {
            ParticleSystem gNova = Instantiate(greatNovaDamage);
            gNova.transform.parent = transform;
            gNova.transform.localPosition = new Vector3(0, 11.1f, 0);
            gNova.transform.localRotation = Quaternion.Euler(90, 0, 0);
            Destroy(gNova.gameObject, 2);
        }

        /// <summary>
        /// StartHS must run before HS, which destroys the stored effect without a null check.
        /// </summary>
        void StartHS()
        {
            haste = Instantiate(hasteParticle);
            haste.transform.parent = transform;
            haste.transform.localPosition = new Vector3(0, .5f, 0);

        }
        void HS()
        {
            Destroy(haste.gameObject);
        }

        /// <summary>
        /// StartSL must run before SL, which destroys the stored effect without a null check.
        /// </summary>
        void StartSL()
        {
            slow = Instantiate(slowParticle);
            slow.transform.parent = transform;
            slow.transform.localPosition = new Vector3(0, .2f, 0);
        }
        void SL()
        {
            Destroy(slow.gameObject);
        }

        /// <summary>
        /// Silences the avatar: blocks StickyBomb, clears charge particles and shows the icon until
        /// SI.
        /// </summary>
        void StartSI()
        {
            isSilen = true;
            foreach (ParticleSystem ps in chargesP)
                if (ps != null) Destroy(ps.gameObject);
            silentICON.SetActive(true);
        }
        void SI()
        {
            isSilen = false;
            silentICON.SetActive(false);
        }
        /// <summary>
        /// The two range effects use separate fields so both can exist at once; RA removes both.
        /// </summary>
        void StartRAMas()
        {
            rangeM = Instantiate(rangeMAs);
            rangeM.transform.parent = transform;
            rangeM.transform.localPosition = new Vector3(0, .25f, 0);
            rangeM.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        }
        void StartRAMenos()
        {
            rangeMe = Instantiate(rangeMenos);
            rangeMe.transform.parent = transform;
            rangeMe.transform.localPosition = new Vector3(0, .2f, 0);
            rangeMe.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        }
        /// <summary>
        /// Ends either range effect, whichever was started.
        /// </summary>
        void RA()
        {
            if (rangeM != null)
                Destroy(rangeM.gameObject);
            if (rangeMe != null)
                Destroy(rangeMe.gameObject);
        }

        /// <summary>
        /// Hides the icon that StartHPlus or StartHPlusM showed.
        /// </summary>
        void HPlus()
        {
            healPlusICON.SetActive(false);
        }
        /// <summary>
        /// StartHPlus and StartHPlusM both run the same effect and show the icon, tinted blue here
        /// and green in StartHPlusM.
        /// </summary>
        void StartHPlus()
        {
            HealPls();
            healPlusICON.SetActive(true);
            healPlusICON.GetComponent<UnityEngine.UI.Image>().color = Color.blue;
        }
        void StartHPlusM()
        {
            HealPls();
            healPlusICON.SetActive(true);
            healPlusICON.GetComponent<UnityEngine.UI.Image>().color = Color.green;
        }
        /// <summary>
        /// One-shot effect above the avatar, removed after 2 seconds.
        /// </summary>
        void HealPls()
        {
            ParticleSystem healPlus = Instantiate(healPlussParticleFX);
            healPlus.transform.parent = transform;
            healPlus.transform.localPosition = new Vector3(0, 1.5f, 0);
            healPlus.transform.localRotation = Quaternion.Euler(0, -125, 0);
            Destroy(healPlus.gameObject, 2);
        }

        /// <summary>
        /// StartBA and BA play and stop the serialized boostVentilador system in place; nothing is
        /// created or destroyed.
        /// </summary>
        void StartBA() { boostVentilador.Play(); }
        void BA() { boostVentilador.Stop(); }
        #endregion
    }
}
