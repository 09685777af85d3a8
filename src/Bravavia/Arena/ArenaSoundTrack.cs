using UnityEngine;
using UnityEngine.Audio;

namespace Bravavia.Arena
{
    /// <summary>
    /// The battle's music: a calm track that gives way to the action track while the fight is
    /// close (checkpoints, turrets, the last minute), and the end of the battle.
    /// </summary>
    public class ArenaSoundTrack : MonoBehaviour
    {
        private static ArenaSoundTrack instance;

        public static ArenaSoundTrack Instance
        {
            get { return instance; }
        }

        [SerializeField] private AudioSource soundTrackPlayer;
        [SerializeField] private AudioSource actionSoundTrackPlayer;
        [SerializeField] private AudioSource endBattlePlayer;
        [SerializeField] private AudioMixerSnapshot normal;
        [SerializeField] private AudioMixerSnapshot action;

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            instance = null;
        }

        void Start()
        {
            soundTrackPlayer.Play();
            actionSoundTrackPlayer.Play();
            normal.TransitionTo(1f);
        }

        public void ActionSoundtrackOn()
        {
            action.TransitionTo(2f);
        }

        public void ActionSoundtrackOf()
        {
            normal.TransitionTo(2f);
        }

        /// <summary>
        /// Stops both tracks and plays the end of the battle.
        /// </summary>
        public void EndBattle()
        {
            soundTrackPlayer.Stop();
            actionSoundTrackPlayer.Stop();
            endBattlePlayer.Play();
        }
    }
}
