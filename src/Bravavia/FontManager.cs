using UnityEngine;
using ArabicSupport;

namespace Bravavia
{
    /// <summary>
    /// Prepares text for the UI fonts of scripts that need it.
    /// </summary>
    public class FontManager : MonoBehaviour
    {
        public static FontManager Instance { get; private set; }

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
