/*
 * A scene object's Awake publishes it as Instance, and each method plays one stored clip through
 * the shared AudioSource with PlayOneShot, so a new sound layers over any still playing instead of
 * cutting it off.
 */
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// The one-shot sounds of the menu's UI.
    /// </summary>
    public class SoundGUIManager : MonoBehaviour
    {
        /// <summary>
        /// Holds whichever manager woke last and stays null until one has woken, so callers must
        /// run after its Awake.
        /// </summary>
        public static SoundGUIManager Instance { get; private set; }

        [SerializeField] private AudioSource source;
        [SerializeField] private AudioClip buttonClip;
        [SerializeField] private AudioClip errorClip;
        [SerializeField] private AudioClip purchaseClip;
        [SerializeField] private AudioClip customizeClip;
        [SerializeField] private AudioClip abilityClip;
        [SerializeField] private AudioClip strikerClip;
        [SerializeField] private AudioClip fixerClip;
        [SerializeField] private AudioClip gunnerClip;

        void Awake()
        {
            Instance = this;
        }

        public void playButtonAudio()
        {
            source.PlayOneShot(buttonClip);
        }

        public void playErrorButtonAudio()
        {
            source.PlayOneShot(errorClip);
        }

        public void purchasedItem()
        {
            source.PlayOneShot(purchaseClip);
        }

        public void avatarSelectOrCustomizeSound()
        {
            source.PlayOneShot(customizeClip);
        }

        public void avatarSelectAbilitySound()
        {
            source.PlayOneShot(abilityClip);
        }

        public void PlayAvatarSelectedSound(AvatarType type)
        {
            // Only Fixer and Gunner have their own clips; Striker and every other type fall
            // through to the striker clip.
            switch (type)
            {
                case AvatarType.Fixer:
                    source.PlayOneShot(fixerClip);
                    break;
                case AvatarType.Gunner:
                    source.PlayOneShot(gunnerClip);
                    break;
                default:
                    source.PlayOneShot(strikerClip);
                    break;
            }
        }
    }
}
