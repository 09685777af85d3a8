/*
 * Switches the audio mixer between four serialized snapshots on request. Each method blends to its
 * snapshot over the given seconds, and callers reach the component through the static Instance.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Bravavia
{
    /// <summary>
    /// Moves the mixer between its snapshots: the normal mix, stunned, critical heal and the menu.
    /// </summary>
    public class AudioMixerManager : MonoBehaviour
    {
        public static AudioMixerManager Instance { get; private set; }

        [SerializeField] private AudioMixerSnapshot normal;
        [SerializeField] private AudioMixerSnapshot stun;
        [SerializeField] private AudioMixerSnapshot criticalHeal;
        [SerializeField] private AudioMixerSnapshot menu;

        void Awake()
        {
            // Callers reach whichever component woke last.
            Instance = this;
        }

        /// <summary>
        /// Despite its name, this returns to the normal snapshot.
        /// </summary>
        public void SnapshotToSnapshot(float seconds)
        {
            normal.TransitionTo(seconds);
        }

        public void SnapshotToStunSnapshot(float seconds)
        {
            stun.TransitionTo(seconds);
        }

        public void SnapshotToCriticalHeal(float seconds)
        {
            criticalHeal.TransitionTo(seconds);
        }

        public void SnapshotToMenu(float seconds)
        {
            menu.TransitionTo(seconds);
        }
    }
}
