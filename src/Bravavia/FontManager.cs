using UnityEngine;
using UnityEngine.EventSystems;
using ArabicSupport;

namespace Bravavia
{
    /// <summary>
    /// Prepares text for the UI fonts of scripts that need it.
    /// </summary>
    public class FontManager : MonoBehaviour
    {
        public static FontManager Instance { get; private set; }

        /// <summary>
        /// True while the pointer is on a UI element, so taps on it don't reach the map.
        /// </summary>
        public bool IsPressAButton
        {
            get { return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(); }
        }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Arabic text in the order a left-to-right text component shows it.
        /// </summary>
        public string ArabicFixTextForUI(string text)
        {
            return ArabicFixer.Fix(text);
        }
    }
}
