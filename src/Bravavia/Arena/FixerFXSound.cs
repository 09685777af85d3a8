/*
 * Plays the sound effects of a Fixer character: basic attack hits and shots, ability cast sounds,
 * looping ability effects, knockback, sparks and death. Start checks for a Fixer component to pick
 * the Stereo or Mono resource folder, and loads one clip per ability id in the ability list into
 * soundFX, plus some extra clips. ChargeVar reloads those clips. Cast sounds play on the
 * AudioSource of the same GameObject. Other one-shots take a free source from the pool. Loops take
 * one of two loop slots, and each Start method keeps its slot in a field so the matching end
 * method can fade that same source out. Every play sets a random pitch and volume from the
 * constants at the end of the class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
namespace Bravavia.Arena
{
    public class FixerFXSound : MonoBehaviour
    {

        /// <summary>
        /// Seconds ALLyGN and EnemyGN wait before playing the Great Nova projectile clips.
        /// </summary>
        [SerializeField] private float timeDelay = 1.6f;

        /// <summary>
        /// Seconds TelepportOut waits before playing the teleport out clip.
        /// </summary>
        [SerializeField] private float teleporOTDelay = 0.75f;

        // Control delay of audio sources
        private float dx = 0.15f;

        /// <summary>
        /// Indices into impact, set by TmpactTipe. Each attack type owns two neighbouring entries,
        /// and Attack1 uses maxIm while Attack2 uses minIm.
        /// </summary>
        private int maxIm;
        private int minIm;

        /// <summary>
        /// Ability id to cast clip. Ids 22 and 34 are skipped while loading, so they never get an
        /// entry, and reading soundFX for an id that was not loaded throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, AudioClip> soundFX = new Dictionary<int, AudioClip>();

        /// <summary>
        /// Index into attacks used by ShotWeapon, set by TmpactTipe.
        /// </summary>
        private int attackTipe;

        /// <summary>
        /// AudioSource on this GameObject, read in Start. It plays the cast sounds and is also the
        /// fallback when every pool source is busy.
        /// </summary>
        private AudioSource fixerAudio;
        [SerializeField] private AudioSource impactAudio;
        [SerializeField] private AudioSource damageAudio;
        /// <summary>
        /// loopAudios and loopAudios2 are the only two loop slots FindAudioLoopSourceFree hands
        /// out. StartST also writes to loopAudios2 directly.
        /// </summary>
        [SerializeField] private AudioSource loopAudios;
        [SerializeField] private AudioSource loopAudios2;
        [SerializeField] private AudioSource attackAudio;
        [SerializeField] private AudioSource KnockRecive;
        /// <summary>
        /// Pool for one-shot sounds that should not cut off the cast sound on fixerAudio.
        /// </summary>
        [SerializeField] private AudioSource[] audioSoursers;
        // Array que contiene los auido clips para los ataques/disparos
        [SerializeField] private AudioClip[] attacks;
        /// <summary>
        /// Holds two clips per attack type, picked by minIm and maxIm.
        /// </summary>
        [SerializeField] private AudioClip[] impact;
        /// <summary>
        /// Loaded in Start or ChargeVar only when ability 21 is in the list, and null otherwise.
        /// </summary>
        private AudioClip vampirickAttackLoop;

        [SerializeField] private AudioClip iNeedHealing;
        [SerializeField] private AudioClip regenerationRE;
        [SerializeField] private AudioClip haste;
        [SerializeField] private AudioClip slow;
        /// <summary>
        /// Loaded only when ability 26 is in the list.
        /// </summary>
        private AudioClip HSOut;
        [SerializeField] private AudioClip cureGreatNovaProjectile;
        [SerializeField] private AudioClip damageGreatNovaProjectile;
        /// <summary>
        /// Loaded only for the player and only when ability 27 is in the list.
        /// </summary>
        private AudioClip teleportOut;
        [SerializeField] private AudioClip silencEf;
        [SerializeField] private AudioClip muerte;
        [SerializeField] private AudioClip knock;
        [SerializeField] private AudioClip knock0;
        [SerializeField] private AudioClip[] sparks;
        [SerializeField] private AudioClip stunAudio;
        [SerializeField] private AudioClip shieldDronefxSound;
        [SerializeField] private AudioClip receiveHealthPlus;
        [SerializeField] private AudioClip disconectFx;
        [SerializeField] private AudioClip lifeLinkLoop;
        /// <summary>
        /// These fields each remember the source a loop was started on, so the matching end method
        /// fades out that source.
        /// </summary>
        private AudioSource vaLoop;
        private AudioSource rGloop;
        private AudioSource hst;
        private AudioSource slw;
        private AudioSource silFX;
        private AudioSource loopLL;
        private AudioSource loopRebound;
        /// <summary>
        /// Resource folder prefix chosen in Start and reused by ChargeVar.
        /// </summary>
        private string steroOrMono;

        /// <summary>
        /// Write-only. A value of 0 is treated as 1, then the value n gives attackTipe n-1, minIm
        /// 2n-2 and maxIm 2n-1. For example, 3 gives attackTipe 2 and impact indices 4 and 5, while
        /// 0 or 1 give attackTipe 0 and indices 0 and 1.
        /// </summary>
        public int TmpactTipe {
            set {
                int index = value == 0 ? 1 : value;
                attackTipe = index - 1;
                minIm = index * 2 - 2;
                maxIm = index * 2 - 1;
            }
        }

        #region Metodos de Unity

        void Start() {

            fixerAudio = GetComponent<AudioSource>();

            // isPlayer is true when a Fixer component is present. Otherwise the ability list comes
            // from FixerSkills, so one of the two components must exist.
            isPlayer = GetComponent<Fixer>() != null ? true : false;
            ability = isPlayer ? GetComponent<Fixer>().ability : GetComponent<FixerSkills>().ability;

            // The player gets stereo clips and every other Fixer gets mono clips.
            steroOrMono = isPlayer ? "SoundTracks/FX/Fixer/Stereo/" : "SoundTracks/FX/Fixer/Mono/";

            // Se cargan los audios de las habilidades
            foreach (var item in ability) {
                // Ids 21, 26 and 27 (for the player only) load an extra clip and still fall
                // through to the soundFX entry below. Ids 22 and 34 skip the entry entirely.
                if (item == 21) {
                    vampirickAttackLoop = Resources.Load<AudioClip>(steroOrMono + "Fixer Life Vampiric Attack Loop 24-01 02");
                }
                else if (item == 22 || item == 34) { continue; }
                else if (item == 26) {
                    HSOut = Resources.Load<AudioClip>(steroOrMono + "Haste Slow Clock explosion 06-01");
                }
                else if (isPlayer && item == 27) {
                    teleportOut = Resources.Load<AudioClip>(steroOrMono + "Teleport out 02-12");
                }

                // Add throws ArgumentException if the same id appears twice in the ability list.
                soundFX.Add(item, Resources.Load<AudioClip>(steroOrMono + NameSoundSkill(item)));
            }

        }

        private bool isPlayer;
        private int[] ability;

        /// <summary>
        /// Reloads the ability sounds from the current ability list. It reuses isPlayer and
        /// steroOrMono from Start, so it must run after Start. soundFX is not cleared first, so any
        /// id that is already loaded has its clip replaced.
        /// </summary>
        public void ChargeVar() {
            ability = isPlayer ? GetComponent<Fixer>().ability : GetComponent<FixerSkills>().ability;

            // Se cargan los audios de las habilidades
            foreach (var item in ability) {
                if (item == 21) {
                    vampirickAttackLoop = Resources.Load<AudioClip>(steroOrMono + "Fixer Life Vampiric Attack Loop 24-01 02");
                }
                else if (item == 22 || item == 34) { continue; }
                else if (item == 26) {
                    HSOut = Resources.Load<AudioClip>(steroOrMono + "Haste Slow Clock explosion 06-01");
                }
                else if (isPlayer && item == 27) {
                    teleportOut = Resources.Load<AudioClip>(steroOrMono + "Teleport out 02-12");
                }

                // The indexer overwrites instead of throwing on repeated ids. Ids no longer in the
                // list keep their old clip.
                soundFX[item] = Resources.Load<AudioClip>(steroOrMono + NameSoundSkill(item));
            }

        }

        /// <summary>
        /// Maps an ability id to its clip file name under the Stereo or Mono folder. Any id without
        /// a case, such as one below 21 or above 38, gets an empty name.
        /// </summary>
        private string NameSoundSkill(int i) {

            switch (i) {
                case 21:
                return "Vampiric Fixer 06-01";

                case 23:
                return "Heling wind 02-12";

                case 24:
                return "Great Nova Fixer 02-12";

                case 25:
                return "Regeneration Fixer 06-01";

                case 26:
                return "Haste Slow Clock loop 06-01";

                case 27:
                return "Teleport in 02-12";

                case 28:
                return "Silence lanzamiento";

                case 29:
                return "Heal Plus Giro 02-12";

                case 30:
                return "Clone of Death 02-12";

                case 31:
                return "Range Alas Fixer 06-01";

                case 32:
                return "Disconnect lanzamiento 02-12";

                case 33:
                return "Disrupt Fixer alas 02-12";

                case 35:
                return "Life link start 02-12";

                case 36:
                return "Sacred Extasis 02-12";

                case 37:
                return "Boost Fixer";

                case 38:
                return "Rebound Loop Fixer";

                default:
                return string.Empty;
            }

        }

        #endregion

        #region Ataques basicos

        /// <summary>
        /// impactAudio is one dedicated source, so a new hit restarts it and cuts off the previous
        /// one.
        /// </summary>
        void Attack1() {

            impactAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            impactAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            impactAudio.clip = impact[maxIm];

            impactAudio.Play();
        }

        void Attack2() {

            impactAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            impactAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            impactAudio.clip = impact[minIm];

            impactAudio.Play();
        }

        /// <summary>
        /// Plays the shot clip for the current attack type on a free pool source, so overlapping
        /// shots can sound together.
        /// </summary>
        void ShotWeapon() {
            var aS = FindAudioSourceFree();

            aS.pitch = Random.Range(lowPitchRange, highPitchRange);
            aS.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            aS.clip = attacks[attackTipe];

            aS.Play();
        }

        #endregion

        #region Habilidades

        /// <summary>
        /// Like every AudioFXSkill method, this plays on fixerAudio, so a new cast cuts off the
        /// cast sound already playing. It needs id 21 to have been loaded.
        /// </summary>
        public void AudioFXSkill1() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[21];

            fixerAudio.Play();
        }

        /// <summary>
        /// Takes a loop slot and stores it in vaLoop for VA to fade out.
        /// </summary>
        public void StartVA() {

            var vaSource = FindAudioLoopSourceFree();
            vaSource.clip = vampirickAttackLoop;
            vaSource.pitch = Random.Range(lowPitchRange, highPitchRange);
            vaSource.volume = Random.Range(lowVolumenhRange, highVolumenRange);
            vaSource.loop = true;

            vaSource.Play();

            vaLoop = vaSource;
        }

        /// <summary>
        /// Unlike RN, HS and SL, this does not check vaLoop for null, so StartVA must have run
        /// before it.
        /// </summary>
        private void VA() {

            Debug.Log("End VA sounds!!!!!!!!!");

            StartCoroutine(FadeOutVA(vaLoop));

        }

        /// <summary>
        /// Id 22 has no soundFX entry, so this uses the serialized iNeedHealing clip instead.
        /// </summary>
        private void AudioFXSkill2() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = iNeedHealing;

            fixerAudio.Play();
        }

        private void AudioFXSkill3() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[23];

            fixerAudio.Play();
        }

        private void AudioFXSkill4() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[24];

            fixerAudio.Play();
        }

        /// <summary>
        /// The clip plays after timeDelay, which is 1.6 s by default. The pool source is chosen
        /// when the wait ends, not when this is called.
        /// </summary>
        private void AllyGreatNova() {
            StartCoroutine(ALLyGN());
        }

        private IEnumerator ALLyGN() {
            yield return new WaitForSeconds(timeDelay);
            var auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            auidio.clip = cureGreatNovaProjectile;

            auidio.Play();
        }

        /// <summary>
        /// Same timing as AllyGreatNova, but plays the damage projectile clip.
        /// </summary>
        private void EnemyGreatNova() {
            StartCoroutine(EnemyGN());
        }

        private IEnumerator EnemyGN() {
            yield return new WaitForSeconds(timeDelay);
            var auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            auidio.clip = damageGreatNovaProjectile;

            auidio.Play();
        }

        private void AudioFXSkill5() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[25];

            fixerAudio.Play();
        }

        private void StartRN() {
            var rNSource = FindAudioLoopSourceFree();
            rNSource.clip = regenerationRE;
            rNSource.pitch = Random.Range(lowPitchRange, highPitchRange);
            rNSource.volume = Random.Range(lowVolumenhRange, highVolumenRange);
            rNSource.loop = true;

            rNSource.Play();

            rGloop = rNSource;
        }

        /// <summary>
        /// rGloop is not cleared after the fade, so a second call fades and stops the same source
        /// again.
        /// </summary>
        private void RN() {
            if (rGloop != null) {
                StartCoroutine(FadeOutVA(rGloop));
            }
        }

        private void AudioFXSkill6() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[26];

            fixerAudio.Play();
        }

        /// <summary>
        /// Haste and slow keep separate fields, and each takes whichever loop slot
        /// FindAudioLoopSourceFree returns at that moment.
        /// </summary>
        private void StartHS() {
            var hsSource = FindAudioLoopSourceFree();
            hsSource.clip = haste;
            hsSource.pitch = Random.Range(lowPitchRange, highPitchRange);
            hsSource.volume = Random.Range(lowVolumenhRange, highVolumenRange);
            hsSource.loop = true;

            hsSource.Play();

            hst = hsSource;
        }

        private void HS() {
            if (hst != null) {
                StartCoroutine(FadeOutVA(hst));
            }
        }

        private void StartSL() {
            var slSource = FindAudioLoopSourceFree();
            slSource.clip = slow;
            slSource.pitch = Random.Range(lowPitchRange, highPitchRange);
            slSource.volume = Random.Range(lowVolumenhRange, highVolumenRange);
            slSource.loop = true;

            slSource.Play();

            slw = slSource;
        }

        private void SL() {
            if (slw != null) {
                StartCoroutine(FadeOutVA(slw));
            }
        }

        /// <summary>
        /// HSOut stays null unless ability 26 was loaded.
        /// </summary>
        private void HasteSlowOut() {
            var auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            auidio.clip = HSOut;

            auidio.Play();
        }

        public void AudioFXSkill7() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[27];

            fixerAudio.Play();
        }

        /// <summary>
        /// Public coroutine, so the caller must run it with StartCoroutine. It waits teleporOTDelay
        /// (0.75 s by default) and plays teleportOut, which is only loaded for the player.
        /// </summary>
        public IEnumerator TelepportOut() {

            yield return new WaitForSeconds(teleporOTDelay);

            var auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            auidio.clip = teleportOut;

            auidio.Play();
        }

        private void AudioFXSkill8() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[28];

            fixerAudio.Play();
        }

        /// <summary>
        /// Only the player's own character plays the silence loop and switches the mixer to the
        /// stun snapshot. SI returns it to the normal snapshot under the same check. The loop flag
        /// is cleared, so the clip plays once whatever loop setting the slot had before.
        /// </summary>
        private void StartSI() {

            if (GetComponent<Fixer>() != null) {
                var sSource = FindAudioLoopSourceFree();
                sSource.clip = silencEf;
                sSource.pitch = Random.Range(lowPitchRange, highPitchRange);
                sSource.volume = Random.Range(lowVolumenhRange, highVolumenRange);
                sSource.loop = false;

                sSource.Play();

                AudioMixerManager.Instance.SnapshotToStunSnapshot(0.35f);
            }


        }

        /// <summary>
        /// Returns the mixer from the stun snapshot, using the same player check as StartSI.
        /// </summary>
        private void SI() {
            if (GetComponent<Fixer>() != null) {
                AudioMixerManager.Instance.SnapshotToSnapshot(0.3f);
            }
        }


        private void AudioFXSkill9() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[29];

            fixerAudio.Play();
        }

        /// <summary>
        /// Plays on a pool source, so it does not interrupt a cast sound on fixerAudio.
        /// </summary>
        public void StartHPlus() {
            var auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            auidio.clip = receiveHealthPlus;

            auidio.Play();
        }

        public void AudioFXSkill10() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[30];

            fixerAudio.Play();
        }

        public void AudioFXSkill11() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[31];

            fixerAudio.Play();
        }

        private void AudioFXSkill12() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[32];

            fixerAudio.Play();
        }

        /// <summary>
        /// One-shot on a pool source for the Disconnect effect.
        /// </summary>
        private void StartDC() {
            var auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            auidio.clip = disconectFx;

            auidio.Play();
        }

        private void AudioFXSkill13() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[33];

            fixerAudio.Play();
        }

        private void AudioFXSkill15() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[35];

            fixerAudio.Play();
        }

        /// <summary>
        /// Starts the life link loop on a loop slot and keeps it in loopLL. LL has no null check,
        /// so this must run first.
        /// </summary>
        private void StartLL() {
            loopLL = FindAudioLoopSourceFree();
            loopLL.pitch = Random.Range(lowPitchRange, highPitchRange);
            loopLL.volume = Random.Range(lowVolumenhRange, highVolumenRange);
            loopLL.loop = true;

            loopLL.clip = lifeLinkLoop;

            loopLL.Play();
        }

        private void LL() {
            StartCoroutine(FadeOutVA(loopLL));
        }

        private void AudioFXSkill16() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[36];

            fixerAudio.Play();
        }

        private void AudioFXSkill17() {
            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = soundFX[37];

            fixerAudio.Play();
        }

        /// <summary>
        /// Unlike the other loops, the rebound loop takes its clip from soundFX, so it needs id 38
        /// to have been loaded.
        /// </summary>
        private void StartRE() {
            loopRebound = FindAudioLoopSourceFree();
            loopRebound.pitch = Random.Range(lowPitchRange, highPitchRange);
            loopRebound.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            loopRebound.clip = soundFX[38];

            loopRebound.loop = true;
            loopRebound.Play();
        }

        private void RE() {

            if (loopRebound != null)
                StartCoroutine(FadeOutVA(loopRebound));
        }

        /// <summary>
        /// Uses loopAudios2 directly rather than FindAudioLoopSourceFree, so it replaces any loop
        /// that was given that slot.
        /// </summary>
        private void StartST() {

            loopAudios2.clip = stunAudio;

            loopAudios2.pitch = Random.Range(lowPitchRange, highPitchRange);
            loopAudios2.volume = Random.Range(lowVolumenhRange, highVolumenRange);
            loopAudios2.loop = true;

            loopAudios2.Play();
        }

        /// <summary>
        /// Fades loopAudios2 through StunFadeOut rather than FadeOutVA.
        /// </summary>
        private void ST() {
            StartCoroutine(StunFadeOut());
        }

        #endregion

        #region Coroutinas

        /// <summary>
        /// Lowers the volume by 0.15 every dx seconds while it is above 0.15, then stops. From
        /// volume 1.0 this takes six steps, through 0.85, 0.7, 0.55, 0.4, 0.25 and 0.1, which is
        /// about 0.9 s. The next Start method sets a new random volume before Play, so the lowered
        /// volume does not carry over. A loop started on the same source before the fade ends is
        /// lowered and stopped with it.
        /// </summary>
        IEnumerator FadeOutVA(AudioSource audioToFadeOut) {

            while (audioToFadeOut.volume > 0.15f) {
                audioToFadeOut.volume -= 0.15f;
                yield return new WaitForSeconds(dx);
            }
            audioToFadeOut.Stop();
            // This clears only the coroutine's own parameter. The caller's field, such as vaLoop
            // or rGloop, still refers to the source.
            audioToFadeOut = null;

        }

        /// <summary>
        /// Same stepping as FadeOutVA, fixed to loopAudios2.
        /// </summary>
        IEnumerator StunFadeOut() {
            while (loopAudios2.volume > 0.15f) {
                loopAudios2.volume -= 0.15f;
                yield return new WaitForSeconds(dx);
            }
            loopAudios2.Stop();
        }

        #endregion

        #region Metodos de apoyo

        /// <summary>
        /// Returns the first pool source in array order that is not playing. When all are busy, or
        /// the pool is empty, it returns fixerAudio, and playing on it cuts off the current cast
        /// sound.
        /// </summary>
        private AudioSource FindAudioSourceFree() {

            foreach (var source in audioSoursers) {
                if (!source.isPlaying) return source;
            }
            return fixerAudio;
        }

        /// <summary>
        /// Returns loopAudios when it is idle and otherwise loopAudios2, even if that one is
        /// playing. For example, StartVA, StartRN and then StartHS put VA on loopAudios and RN on
        /// loopAudios2, then HS replaces RN's clip on loopAudios2, so rGloop and hst refer to one
        /// source.
        /// </summary>
        private AudioSource FindAudioLoopSourceFree() {

            if (loopAudios.isPlaying)
                return loopAudios2;
            return loopAudios;
        }

        #endregion

        #region
        void RestoreShieldFX() {
            var auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            auidio.clip = shieldDronefxSound;

            auidio.Play();
        }

        /// <summary>
        /// Same clip as AudioFXSkill2, but played on a pool source.
        /// </summary>
        public void Heal2() {
            var auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            auidio.clip = iNeedHealing;

            auidio.Play();
        }

        /// <summary>
        /// The integer Random.Range excludes its upper bound, so the index runs from 0 to
        /// sparks.Length - 1. An empty array still gives index 0 and throws.
        /// </summary>
        void Spark() {
            var auidio = FindAudioSourceFree();
            auidio.pitch = Random.Range(lowPitchRange, highPitchRange);
            auidio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            auidio.clip = sparks[Random.Range(0, sparks.Length)];

            auidio.Play();
        }

        /// <summary>
        /// KnockRecive is a single source, so a new knock restarts it.
        /// </summary>
        void KnockReciveSoundFX0() {
            KnockRecive.pitch = Random.Range(lowPitchRange, highPitchRange);
            KnockRecive.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            KnockRecive.clip = knock0;

            KnockRecive.Play();
        }

        void KnockReciveSoundFX() {
            KnockRecive.pitch = Random.Range(lowPitchRange, highPitchRange);
            KnockRecive.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            KnockRecive.clip = knock;

            KnockRecive.Play();
        }

        void MuerteSoundFX() {

            // Stops pending fades, delayed Great Nova sounds and TelepportOut. A loop caught
            // mid-fade keeps playing at its lowered volume, because its Stop is never reached.
            StopAllCoroutines();

            fixerAudio.pitch = Random.Range(lowPitchRange, highPitchRange);
            fixerAudio.volume = Random.Range(lowVolumenhRange, highVolumenRange);

            fixerAudio.clip = muerte;

            fixerAudio.Play();

        }

        #endregion

        /// <summary>
        /// Every play draws pitch from 0.85 to 1.15 and volume from 0.75 to 1.0 with the float
        /// Random.Range, which includes both ends.
        /// </summary>
        private const float lowPitchRange = .85f;
        private const float highPitchRange = 1.15f;
        private const float lowVolumenhRange = .75f;
        private const float highVolumenRange = 1f;

    }
}
