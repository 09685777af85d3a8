/*
 * Plays menu music without end by alternating two AudioSources: a random main track on this
 * object's source, then a random transition clip on the second one. Update checks playsoundT each
 * frame to see which phase is active, and it starts an async Resources load when that source is
 * idle. The load flag stops a second load from starting while one is in flight.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using Random = System.Random;

public class MenuSoundTrack : MonoBehaviour
{
    private AudioSource soundTrackPlayer;
    [SerializeField] private AudioSource soundTrackPlayerTransition;
    [SerializeField] private AudioMixerSnapshot menu;
    [SerializeField] private AudioMixerSnapshot nomenu;

    private bool load = false;

    private string[] soundTrackPath = {
        "SoundTracks/Menu/Music Menu 01 120bpm",
        "SoundTracks/Menu/Music Menu 02 120bpm",
        "SoundTracks/Menu/Music Menu 03 120bpm",
        "SoundTracks/Menu/Music Menu 04 120bpm"
    };
    private string[] soundTrackPathT = {
        "SoundTracks/Menu/Music Menu transition 01",
        "SoundTracks/Menu/Music Menu transition 02",
        "SoundTracks/Menu/Music Menu transition 03"
    };

    private bool playsoundT = true;

    private void Start()
    {
        soundTrackPlayer = GetComponent<AudioSource>();
        menu.TransitionTo(3f);
    }

    private void Update()
    {
        if (playsoundT)
        {
            if (!soundTrackPlayer.isPlaying && !load)
            {
                load = true;
                StartCoroutine(LoadSoundTraker(soundTrackPlayer, soundTrackPath));
            }

            // Switching with 6 seconds left lets the transition clip start while the main track is
            // still finishing, so the two overlap.
            if (soundTrackPlayer.clip != null && soundTrackPlayer.clip.length - soundTrackPlayer.time < 6f && soundTrackPlayer.isPlaying)
            {
                playsoundT = false;
            }
        }
        else
        {
            if (!soundTrackPlayerTransition.isPlaying && !load)
            {
                load = true;
                StartCoroutine(LoadSoundTraker(soundTrackPlayerTransition, soundTrackPathT));
            }

            if (soundTrackPlayerTransition.clip != null && soundTrackPlayerTransition.clip.length - soundTrackPlayerTransition.time < 4f && soundTrackPlayerTransition.isPlaying)
            {
                playsoundT = true;
            }
        }
    }

    private IEnumerator LoadSoundTraker(AudioSource audio, string[] phat)
    {
        // Picks an index from 0 to Length-1 with a new Random each call, so the same clip can play
        // twice in a row.
        ResourceRequest acr = Resources.LoadAsync<AudioClip>(phat[new Random().Next(phat.Length)]);
        yield return acr;

        audio.clip = (AudioClip) acr.asset;

        audio.Play();
        // The flag is cleared only after Play, so Update sees the source playing and does not
        // start another load.
        load = false;
    }
}
