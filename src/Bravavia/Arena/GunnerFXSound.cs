/*
 * Plays the gunner character's sound effects: weapon shots, skill intros, loops and outros, status
 * effects such as stun, haste and slow, and hit, heal and death sounds. Start picks a stereo or
 * mono resource folder by whether an AvatarArena component is present. It then loads clips from
 * Resources for each skill id in the ability array, keeping most in the soundFX dictionary and the
 * rest in dedicated fields; ChargeVar repeats that load for a new ability array. Each play method
 * randomizes pitch and volume and uses one of three kinds of source: the main gunnerAudio, a free
 * one from audioSoursers, or one of two loop sources. Paired start and stop methods share fields
 * that record which source a loop runs on, so the stop call acts on the source its start call
 * chose.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections;

namespace Bravavia.Arena
{
    public class GunnerFXSound : MonoBehaviour
    {
        /// <summary>
        /// Zero-based index into attacks, read by ShotWeapon and written only through TmpactTipe.
        /// </summary>
        int attackTipe;
        /// <summary>
        /// Fetched from this GameObject in Start. It is the main voice and also the fallback of
        /// FindAudioSourceFree, so any sound sent here replaces whatever it was playing, including
        /// a running loop.
        /// </summary>
        AudioSource gunnerAudio;
        [SerializeField] AudioSource impactAudio;
        [SerializeField] AudioSource damageAudio;
        /// <summary>
        /// loopAudios and loopAudios2 are the only two sources FindAudioLoopSourceFree hands out,
        /// so at most two looping effects play at once.
        /// </summary>
        [SerializeField] AudioSource loopAudios;
        [SerializeField] AudioSource loopAudios2;
        [SerializeField] AudioSource attackAudio;
        [SerializeField] AudioSource KnockRecive;
        /// <summary>
        /// Pool that FindAudioSourceFree scans in array order for a source that is not playing.
        /// </summary>
        [SerializeField] AudioSource [] audioSoursers;
        [SerializeField] AudioClip[] attacks;
        /// <summary>
        /// Seconds ALLyGN and EnemyGN wait before playing; serialized, so the inspector value
        /// overrides 0.45.
        /// </summary>
        [SerializeField] float timeDelay = 0.45f;

        /// <summary>
        /// Filled by Start and ChargeVar only when the matching skill id is in ability; otherwise
        /// they stay null.
        /// </summary>
        AudioClip triggerHappyLoop, triggerHappyOut, flameThrowerLoop, flameThrrowerOut, improvedCriticalsLoop, improvedCriticalsOut; 

        [SerializeField] AudioClip[] shotgun;
        AudioClip mortarMissil,mortarOut;
        AudioClip chargeB;
        [SerializeField] AudioClip[] bouncingBullets;
        [SerializeField] AudioClip NoShotAInt, NoShotAOut;
        AudioClip AerealLoop,AerealOut;
        [SerializeField] AudioClip shieldDronefxSound;
        [SerializeField] AudioClip heal;
       
        [SerializeField] AudioClip[] sparks;
        [SerializeField] AudioClip muerte;
        [SerializeField] AudioClip knock;
        [SerializeField] AudioClip knock0;
        [SerializeField] AudioClip stunAudio;
        [SerializeField] AudioClip regenerationRE;
        [SerializeField] AudioClip cureGreatNovaProjectile;
        [SerializeField] AudioClip damageGreatNovaProjectile;
        [SerializeField] AudioClip haste;
        [SerializeField] AudioClip slow;
        [SerializeField] AudioClip disconectFx;
        [SerializeField] AudioClip receiveHealthPlus;
        [SerializeField] AudioClip silencEf;
        /// <summary>
        /// Random.Range with floats includes both ends, so each sound gets a pitch from 0.85 to
        /// 1.15 and a volume from 0.75 to 1; the play methods write the volume top as the literal
        /// 1f.
        /// </summary>
        private const float lowPitchRange = 0.85f;
        private const float highPitchRange = 1.15f;
        private const float lowVolumenhRange = 0.75f;
        private const float highVolumenRange = 1f;
        /// <summary>
        /// Maps a skill id to its intro or shot clip, named by NameSoundSkill.
        /// </summary>
        Dictionary<int,AudioClip> soundFX= new Dictionary<int, AudioClip>();
        private int[] ability;
        /// <summary>
        /// Resources folder prefix chosen in Start and reused by ChargeVar.
        /// </summary>
        private string steroOrMono;
        private bool isPlayer;
        /// <summary>
        /// FTLoop, iCLoop, stL, rGloop, hst and slw record the source a start method put its loop
        /// on, so the matching stop method stops or fades that same source.
        /// </summary>
        AudioSource FTLoop;
        AudioSource iCLoop;
        public AudioSource[] mortarMuzlle;
        /// <summary>
        /// True for two seconds after a charged-bolt shot, set by AudioFXSkill8 and cleared by
        /// EndChargeBolt.
        /// </summary>
        bool isPlayCharge;
        /// <summary>
        /// Seconds between volume steps in FadeOutVA.
        /// </summary>
        float dx = 0.15f;
        AudioSource aELoop;
        AudioSource stL;
        AudioSource rGloop;
        AudioSource hst;
        AudioSource slw;

        /// <summary>
        /// Takes a one-based attack number: setting 3 gives attackTipe 2, so ShotWeapon plays
        /// attacks[2]. Setting 0 gives -1, and ShotWeapon then throws IndexOutOfRangeException.
        /// </summary>
        public int TmpactTipe { set { attackTipe = value - 1; } }

        public AudioClip Bouncings
        {
             get { return bouncingBullets[Random.Range(0, 2)];}
        }
        public AudioSource inpactAudio
        {
            get { return impactAudio; }
        }

        /// <summary>
        /// Must run before any play method, since it sets gunnerAudio, isPlayer, steroOrMono and
        /// soundFX.
        /// </summary>
        void Start()
        {
            gunnerAudio = GetComponent<AudioSource>();
            // Presence of AvatarArena decides stereo clips and the ability source. Without it,
            // NetPlayers must be present, because GetComponent returns null and reading ability
            // would throw NullReferenceException.
            isPlayer = GetComponent<AvatarArena>() != null;
            ability = isPlayer ? GetComponent<AvatarArena>().ability : GetComponent<NetPlayers>().ability;
            steroOrMono = isPlayer ? "SoundTracks/FX/Gunner/Stereo/" : "SoundTracks/FX/Gunner/Mono/";
            foreach (int i in ability)
            {
                if (i == 41)
                {
                   // Skills with a loop keep their loop and out clips in fields; their intro clip
                   // goes into soundFX through NameSoundSkill below.
                   triggerHappyLoop = Resources.Load<AudioClip>(steroOrMono + "Gunner Trigger Happy loop 26-01");
                   triggerHappyOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Trigger happy out 22-02");
                }
                else if (i == 42)
                {
                    flameThrowerLoop = Resources.Load<AudioClip>(steroOrMono + "Gunner Flamethrower Loop 17-01");
                    flameThrrowerOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Flamethrower Out 17-01");
                }
                if (i == 43)
                {
                    // Replaces any inspector-assigned shotgun array with three freshly loaded
                    // clips.
                    shotgun = new AudioClip[3];
                    shotgun[0] = Resources.Load<AudioClip>(steroOrMono + "Gunner Shotgun 01 17-01");
                    shotgun[1] = Resources.Load<AudioClip>(steroOrMono + "Gunner Shotgun 02 17-01");
                    shotgun[2] = Resources.Load<AudioClip>(steroOrMono + "Gunner Shotgun 03 17-01");
                   
                }
                else if (i == 44)
                {
                    improvedCriticalsLoop = Resources.Load<AudioClip>(steroOrMono + "Gunner Improved Criticals 10-04 loop");
                    improvedCriticalsOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Improved Criticals 10-04 Out");
                }
                if (i == 46)
                {
                    mortarOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar out 24-02");
                    mortarMissil = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar Misil 01 17-01");
                }
                
                else if (i == 47)
                {

                    // Replaces the serialized bouncingBullets array, as shotgun is replaced above.
                    bouncingBullets = new AudioClip[3];
                    bouncingBullets[0] = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar Bouncing Bullet Ricochet 01 17-01");
                    bouncingBullets[1] = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar Bouncing Bullet Ricochet 02 17-01");
                    bouncingBullets[2] = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar Bouncing Bullet Ricochet 04 17-01");
                }
                if (i == 48)
                {
                    chargeB = Resources.Load<AudioClip>(steroOrMono + "Gunner charged bolt in 26-01");
                }
                if (i == 50)
                {
                    AerealLoop = Resources.Load<AudioClip>(steroOrMono + "Gunner Aereal Shots Loop 17-01");
                    AerealOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Aereal Shots Out 17-01");
                }
                // Ids 43 and 46 are never put into soundFX. The shotgun and mortar clips live
                // only in their own fields. Every other id, including ones NameSoundSkill does not
                // know, gets an entry.
                if (i != 43 && i != 46)
                {
                    // Dictionary.Add throws ArgumentException if ability lists the same id twice;
                    // ChargeVar uses the indexer and overwrites instead.
                    soundFX.Add(i, Resources.Load<AudioClip>(steroOrMono + NameSoundSkill(i, isPlayer)));
                }
            }
        }

        /// <summary>
        /// Reloads clips for the current ability array. It relies on isPlayer and steroOrMono from
        /// Start, so it must be called after Start has run.
        /// </summary>
        public void ChargeVar()
        {
            ability = isPlayer ? GetComponent<AvatarArena>().ability : GetComponent<NetPlayers>().ability;
            foreach (int i in ability)
            {
                if (i == 41)
                {
                    triggerHappyLoop = Resources.Load<AudioClip>(steroOrMono + "Gunner Trigger Happy loop 26-01");
                    triggerHappyOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Trigger happy out 22-02");
                }
                else if (i == 42)
                {
                    flameThrowerLoop = Resources.Load<AudioClip>(steroOrMono + "Gunner Flamethrower Loop 17-01");
                    flameThrrowerOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Flamethrower Out 17-01");
                }
                if (i == 43)
                {
                    shotgun = new AudioClip[3];
                    shotgun[0] = Resources.Load<AudioClip>(steroOrMono + "Gunner Shotgun 01 17-01");
                    shotgun[1] = Resources.Load<AudioClip>(steroOrMono + "Gunner Shotgun 02 17-01");
                    shotgun[2] = Resources.Load<AudioClip>(steroOrMono + "Gunner Shotgun 03 17-01");

                }
                else if (i == 44)
                {
                    improvedCriticalsLoop = Resources.Load<AudioClip>(steroOrMono + "Gunner Improved Criticals 10-04 loop");
                    improvedCriticalsOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Improved Criticals 10-04 Out");
                }
                if (i == 46)
                {
                    mortarOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar out 24-02");
                    mortarMissil = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar Misil 01 17-01");
                }
                else if (i == 47)
                {

                    bouncingBullets = new AudioClip[3];
                    bouncingBullets[0] = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar Bouncing Bullet Ricochet 01 17-01");
                    bouncingBullets[1] = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar Bouncing Bullet Ricochet 02 17-01");
                    bouncingBullets[2] = Resources.Load<AudioClip>(steroOrMono + "Gunner Mortar Bouncing Bullet Ricochet 04 17-01");
                }
                if (i == 48)
                {
                    chargeB = Resources.Load<AudioClip>(steroOrMono + "Gunner charged bolt in 26-01");
                }
                if (i == 50)
                {
                    AerealLoop = Resources.Load<AudioClip>(steroOrMono + "Gunner Aereal Shots Loop 17-01");
                    AerealOut = Resources.Load<AudioClip>(steroOrMono + "Gunner Aereal Shots Out 17-01");
                }
                if (i != 43 && i != 46)
                {
                    // soundFX is not cleared before this loop. Any id loaded by Start or by an
                    // earlier call has its clip replaced.
                    soundFX[i] = Resources.Load<AudioClip>(steroOrMono + NameSoundSkill(i, isPlayer));
                }
            }
        }
        /// <summary>
        /// Returns only the clip's file name; the stereo or mono folder comes from steroOrMono, so
        /// the same name serves both.
        /// </summary>
        string NameSoundSkill(int i, bool isPlayer)
        {
            switch (i)
            {
                case 41:
                    return "Gunner Trigger happy in 22-02";
                case 42: return "Gunner Flamethrower in 17-01";
                case 44: return "Gunner Improved Criticals 10-04 in";
                case 45: return "Gunner Bazooka 17-01";
                case 47: return "Gunner Mortar Bouncing Bullet Shot 02 17-01";
                case 48:
                    return "Gunner charged bolt shot 26-01";
                case 49:
                    return "Gunner Mortar Gun Nova impact 02 17-01";
                case 50:return "Gunner Aereal Shots in 17-01";
                case 51:
                    return "Gunner Sniper Shot 17-01";
                case 52:
                    return "Gunner Sticky Bomb Impact 17-01";
                default: return string.Empty;
            }
        }
        /// <summary>
        /// Plays the attack clip chosen by the last TmpactTipe value on a pooled source.
        /// </summary>
        void ShotWeapon()
        {
            AudioSource audios = FindAudioSourceFree();
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.clip = attacks[attackTipe];
            audios.Play();
        }

        /// <summary>
        /// Intro on gunnerAudio, loop on a loop source. Unlike StartFT there is no key check:
        /// soundFX[41] throws KeyNotFoundException when 41 was not in ability.
        /// </summary>
        void StartTH()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = soundFX[41];
            gunnerAudio.Play();
            AudioSource audios = FindAudioLoopSourceFree();
            audios.clip = triggerHappyLoop;
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.loop = true;
            audios.Play();
        }
        /// <summary>
        /// Plays the trigger-happy out clip on a pooled source.
        /// </summary>
        void TH()
        {
            AudioSource audios = FindAudioSourceFree();
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.clip = triggerHappyOut;
            audios.Play(); 
        }

        /// <summary>
        /// Returns early when skill 42 was not loaded. The intro goes to a pooled source and the
        /// loop to gunnerAudio; if the pool is full the pooled source is gunnerAudio itself, and
        /// the loop replaces the intro at once.
        /// </summary>
        void StartFT() {
            if (!soundFX.ContainsKey(42)) { return; }
            AudioSource audios = FindAudioSourceFree();
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.clip = soundFX[42];
            audios.Play();
            gunnerAudio.clip = flameThrowerLoop;
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.loop = true;
            gunnerAudio.Play();
            // FT checks this to know StartFT has run at least once.
            FTLoop = gunnerAudio;            
        }
        /// <summary>
        /// Does nothing until StartFT has run, then stops the loop and plays the out clip on the
        /// same source.
        /// </summary>
        void FT()
        {
            if (FTLoop == null) { return; }
            FTLoop.Stop();
            // Without clearing loop, the out clip would repeat, because StartFT left loop set on
            // gunnerAudio.
            gunnerAudio.loop = false;
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = flameThrrowerOut;
            gunnerAudio.Play();
        }

        void AudioFXSkill3()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            // Integer Random.Range excludes its upper bound, so with three clips the index is 0, 1
            // or 2.
            gunnerAudio.clip = shotgun[Random.Range(0, shotgun.Length)];
            gunnerAudio.Play();
        }

        /// <summary>
        /// Intro on gunnerAudio and loop on a loop source, whose choice is kept in iCLoop for IC.
        /// </summary>
        void StartIC()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = soundFX[44];
            gunnerAudio.Play();
            AudioSource audios = FindAudioLoopSourceFree();
            audios.clip = improvedCriticalsLoop;
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.loop = true;
            audios.Play();
            iCLoop = audios;
        }
        /// <summary>
        /// Stops the recorded loop source, then plays the out clip on gunnerAudio.
        /// </summary>
        void IC()
        {
            if (iCLoop == null) { return; }
            iCLoop.Stop();
            // Cleared because StartFT or StartAS may have left gunnerAudio looping.
            gunnerAudio.loop = false;
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = improvedCriticalsOut;
            gunnerAudio.Play();
        }
        void AudioFXSkill5()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = soundFX[45];
            gunnerAudio.Play();
        }
        /// <summary>
        /// Plays mortarMissil, which Start loads only when 46 is in ability.
        /// </summary>
        public void MissileMortar( )
        {
            AudioSource audios = FindAudioSourceFree();
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.clip = mortarMissil;
            audios.Play();
        }
        /// <summary>
        /// For each serialized muzzle source: a playing one fades out, an idle one plays the mortar
        /// out clip once. Null entries are skipped.
        /// </summary>
        void MT()
        {
            foreach (AudioSource audioMortars in mortarMuzlle) {
                if (audioMortars == null) { continue; }
                if (audioMortars.isPlaying)
                {
                    // One coroutine per playing muzzle, so several muzzles fade in parallel.
                    StartCoroutine(FadeOutVA(audioMortars));
                }
                else
                {
                    audioMortars.pitch = Random.Range(lowPitchRange, highPitchRange);
                    audioMortars.volume = Random.Range(lowVolumenhRange, 1f);
                    audioMortars.clip = mortarOut;
                    audioMortars.loop = false;
                    audioMortars.Play();
                }
            }
        }
        void AudioFXSkill7()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = soundFX[47];
            gunnerAudio.Play();
        }
        void StartNS()
        {
            Debug.Log("start NO SHOTS ALLOWED");
            AudioSource audios = FindAudioSourceFree();
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.clip = NoShotAInt;
            audios.Play();
        }
        void NS()
        {
            AudioSource audios = FindAudioSourceFree();
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.clip = NoShotAOut;
            audios.Play();
        }

        /// <summary>
        /// Plays the charged-bolt shot at most once per two seconds: calls at 0 s and 1 s play
        /// once, and a call at 2.1 s plays again.
        /// </summary>
        void AudioFXSkill8()
        {
            if (!isPlayCharge)
            {
                gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
                gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
                gunnerAudio.clip = soundFX[48];
                gunnerAudio.Play();
                isPlayCharge = true;
                StartCoroutine(EndChargeBolt());
            }
        }
        /// <summary>
        /// Plays chargeB, loaded for id 48, on gunnerAudio, replacing whatever plays there.
        /// </summary>
        void ChargeBoltFX()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = chargeB;
            gunnerAudio.Play();
        }
        /// <summary>
        /// Clears the lock set by AudioFXSkill8 after two seconds of game time, since
        /// WaitForSeconds follows Time.timeScale.
        /// </summary>
        IEnumerator EndChargeBolt()
        {
            yield return new WaitForSeconds(2f);
            isPlayCharge = false;
        }
        void AudioFXSkill9()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = soundFX[49];
            gunnerAudio.Play();
        }
        /// <summary>
        /// Both clips go to gunnerAudio in one call, and the aerial loop is left playing with loop
        /// set until AS runs.
        /// </summary>
        void StartAS()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = soundFX[50];
            gunnerAudio.Play();
            gunnerAudio.clip = AerealLoop;
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.loop = true;
            gunnerAudio.Play();
        }
        /// <summary>
        /// Turns looping off and plays the aerial out clip on gunnerAudio, ending the loop from
        /// StartAS.
        /// </summary>
        void AS()
        {
            gunnerAudio.loop = false;
            gunnerAudio.clip = AerealOut;
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.Play();
        }
        void AudioFXSkill11()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = soundFX[51];
            gunnerAudio.Play();
        }
        void AudioFXSkill12()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = soundFX[52];
            gunnerAudio.Play();
        }
        /// <summary>
        /// Returns the first idle source in audioSoursers; when every one is busy it returns
        /// gunnerAudio, which interrupts that source's current sound.
        /// </summary>
        AudioSource FindAudioSourceFree()
        {
            foreach (AudioSource aud in audioSoursers)
            {
                if (!aud.isPlaying)
                {
                    return aud;
                }
            }
            return gunnerAudio;
        }
        /// <summary>
        /// Prefers loopAudios. When it is busy loopAudios2 is returned even if it is busy too, and
        /// the caller's Play then restarts it with the new clip, ending the loop that was there.
        /// </summary>
        AudioSource FindAudioLoopSourceFree()
        {
            if (loopAudios.isPlaying)
            {
                return loopAudios2;
            }
            return loopAudios;
        }

        /// <summary>
        /// Lowers the volume by 0.15 every dx seconds while it is above 0.15, then stops. From 0.8
        /// it steps through about 0.65, 0.5, 0.35, 0.2 and 0.05, five steps and about 0.75 s.
        /// </summary>
        IEnumerator FadeOutVA(AudioSource audioToFadeOut)
        {
            while (audioToFadeOut.volume > 0.15f)
            {
                audioToFadeOut.volume -= 0.15f;
                yield return new WaitForSeconds(dx);
            }
            // Stop leaves the volume low; every play method sets a new volume before Play, so the
            // next use of this source sounds normal.
            audioToFadeOut.Stop();
        }
        void RestoreShieldFX()
        {
            AudioSource audios = FindAudioSourceFree();
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.clip = shieldDronefxSound;
            audios.Play();
        }
        void Spark()
        {
            AudioSource audios = FindAudioSourceFree();
            audios.pitch = Random.Range(lowPitchRange, highPitchRange);
            audios.volume = Random.Range(lowVolumenhRange, 1f);
            audios.clip = sparks[Random.Range(0, sparks.Length - 1)];
            audios.Play();
        }

        /// <summary>
        /// Knock sounds use their own KnockRecive source, so they never take a pool slot or cut
        /// gunnerAudio.
        /// </summary>
        void KnockReciveSoundFX0()
        {
            KnockRecive.pitch = Random.Range(lowPitchRange, highPitchRange);
            KnockRecive.volume = Random.Range(lowVolumenhRange, 1f);
            KnockRecive.clip = knock0;
            KnockRecive.Play();
        }
        void KnockReciveSoundFX()
        {
            KnockRecive.pitch = Random.Range(lowPitchRange, highPitchRange);
            KnockRecive.volume = Random.Range(lowVolumenhRange, 1f);
            KnockRecive.clip = knock;
            KnockRecive.Play();
        }
        /// <summary>
        /// loop is cleared so the death clip plays once even if a loop was running on gunnerAudio.
        /// </summary>
        void MuerteSoundFX()
        {
            gunnerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            gunnerAudio.volume = Random.Range(lowVolumenhRange, 1f);
            gunnerAudio.clip = muerte;
            gunnerAudio.loop = false;
            gunnerAudio.Play();
        }
        /// <summary>
        /// Acts only when a Gunner component is on this object. Passes 0.35 to the
        /// AudioMixerManager singleton's stun snapshot, starts the stun loop and records its source
        /// in stL for ST.
        /// </summary>
        void StartST()
        {
            if (GetComponent<Gunner>() == null) { return; }
            AudioMixerManager.Instance.SnapshotToStunSnapshot(0.35f);
            AudioSource audio = FindAudioLoopSourceFree();
            audio.clip = stunAudio;
            audio.pitch = Random.Range(lowPitchRange, highPitchRange);
            audio.volume = Random.Range(lowVolumenhRange, 1f);
            audio.loop = true;
            audio.Play();
            stL = audio;
        }
        /// <summary>
        /// Passes 0.35 to SnapshotToSnapshot, then fades the loop source recorded by StartST.
        /// </summary>
        void ST()
        {
            if (GetComponent<Gunner>() == null) { return; }
            AudioMixerManager.Instance.SnapshotToSnapshot(0.35f);
            StartCoroutine(FadeOutVA(stL));
        }
        public void Heal2()
        {
            AudioSource audio = FindAudioSourceFree();
            audio.pitch = Random.Range(lowPitchRange, highPitchRange);
            audio.volume = Random.Range(lowVolumenhRange, 1f);
            audio.clip = heal;
            audio.Play();
        }
        /// <summary>
        /// Starts the regeneration loop on a loop source and records it in rGloop; RN fades that
        /// source out.
        /// </summary>
        void StartRN()
        {
            AudioSource audio = FindAudioLoopSourceFree();
            audio.clip = regenerationRE;
            audio.pitch = Random.Range(lowPitchRange, highPitchRange);
            audio.volume = Random.Range(lowVolumenhRange, 1f);
            audio.loop = true;
            audio.Play();
            rGloop = audio;
        }
        void RN()
        {
            StartCoroutine(FadeOutVA(rGloop));
        }

        void AllyGreatNova()
        {
            StartCoroutine(ALLyGN());
        }
        /// <summary>
        /// Waits timeDelay before picking a pooled source, so the source is chosen when the sound
        /// starts, not when AllyGreatNova is called.
        /// </summary>
        IEnumerator ALLyGN()
        {
            yield return new WaitForSeconds(timeDelay);
            AudioSource auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, 1f);
            auidio.clip = cureGreatNovaProjectile;
            auidio.Play();
        }
        void EnemyGreatNova()
        {
            StartCoroutine(EnemyGN());
        }
        IEnumerator EnemyGN()
        {
            yield return new WaitForSeconds(timeDelay);
            AudioSource auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, 1f);
            auidio.clip = damageGreatNovaProjectile;
            auidio.Play();
        }
        /// <summary>
        /// Same loop pattern as StartRN: the haste loop's source goes into hst, and HS fades it.
        /// </summary>
        void StartHS() {
            AudioSource audio = FindAudioLoopSourceFree();
            audio.clip = haste;
            audio.pitch = Random.Range(lowPitchRange, highPitchRange);
            audio.volume = Random.Range(lowVolumenhRange, 1f);
            audio.loop = true;
            audio.Play();
            hst = audio;
        }
        void HS()
        {
            StartCoroutine(FadeOutVA(hst));
        }
        /// <summary>
        /// The slow loop's source goes into slw, and SL fades it.
        /// </summary>
        void StartSL()
        {
            AudioSource audio = FindAudioLoopSourceFree();
            audio.clip = slow;
            audio.pitch = Random.Range(lowPitchRange, highPitchRange);
            audio.volume = Random.Range(lowVolumenhRange, 1f);
            audio.loop = true;
            audio.Play();
            slw = audio;
        }
        void SL()
        {
            StartCoroutine(FadeOutVA(slw));
        }
        void StartDC()
        {
            AudioSource audio = FindAudioSourceFree();
            audio.pitch = Random.Range(lowPitchRange, highPitchRange);
            audio.volume = Random.Range(lowVolumenhRange, 1f);
            audio.clip = disconectFx;
            audio.Play();
        }

        public void StartHPlus()
        {
            AudioSource audio = FindAudioSourceFree();
            audio.pitch = Random.Range(lowPitchRange, highPitchRange);
            audio.volume = Random.Range(lowVolumenhRange, 1f);
            audio.clip = receiveHealthPlus;
            audio.Play();
        }

        /// <summary>
        /// Acts only on a Gunner. Plays the silence clip once and passes 0.35 to the stun snapshot;
        /// SI passes 0.30 to SnapshotToSnapshot and plays nothing.
        /// </summary>
        void StartSI()
        {
            if (GetComponent<Gunner>() == null) { return; }
            AudioSource audio = FindAudioSourceFree();
            audio.clip = silencEf;
            audio.pitch = Random.Range(lowPitchRange, highPitchRange);
            audio.volume = Random.Range(lowVolumenhRange, 1f);
            audio.Play();
            AudioMixerManager.Instance.SnapshotToStunSnapshot(0.35f);
        }
        void SI()
        {
            if (GetComponent<Gunner>() == null) { return; }
            AudioMixerManager.Instance.SnapshotToSnapshot(0.30f);
        }
    }
}
