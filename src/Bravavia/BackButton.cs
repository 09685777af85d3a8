using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    /// <summary>
    /// The menu's back button: the current screen's OnBack runs first and may keep the player on
    /// it by setting skipGoToPreviousScreen; otherwise the previous screen of the history opens.
    /// </summary>
    public class BackButton : MonoBehaviour
    {
        public static BackButton Instance { get; private set; }

        public static bool skipGoToPreviousScreen = false;

        void Awake()
        {
            Instance = this;
            GetComponent<Button>().onClick.AddListener(Back);
        }

        public void Back()
        {
            skipGoToPreviousScreen = false;
            ScreenManager.Instance.CurrentScreen.OnBack();
            if (skipGoToPreviousScreen)
            {
                skipGoToPreviousScreen = false;
                return;
            }
            BackImmediately();
        }

        /// <summary>
        /// Goes back at once, without asking the current screen.
        /// </summary>
        public static void BackImmediately()
        {
            ScreenManager.Instance.GoToPreviousScreen();
        }
    }
}
