using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    /// <summary>
    /// Shows the screens of the Menu scene one at a time, and keeps the history that going back
    /// follows.
    /// </summary>
    public class ScreenManager : MonoBehaviour
    {
        /// <summary>
        /// What the next Menu scene opens on; by default the map, the live main menu.
        /// </summary>
        public static class InitData
        {
            public static ScreenId InitOnScreen = ScreenId.ConquestMap;
        }

        public static ScreenManager Instance { get; private set; }

        private static GameObject spinner;

        public event EventHandler<CurrentScreenChangedArgs> CurrentScreenChanged;

        private readonly Dictionary<ScreenId, Screen> screens = new Dictionary<ScreenId, Screen>();
        private readonly Stack<KeyValuePair<ScreenId, Hashtable>> history = new Stack<KeyValuePair<ScreenId, Hashtable>>();

        public Screen CurrentScreen { get; private set; }

        void Awake()
        {
            Instance = this;
            foreach (Screen screen in GetComponentsInChildren<Screen>(true))
            {
                screens[screen.Id] = screen;
                screen.gameObject.SetActive(false);
            }
        }

        // Leaving the scene finalizes the screen that was shown, so that it leaves no handler on
        // the objects that outlive it.
        void OnDestroy()
        {
            if (!ReferenceEquals(CurrentScreen, null)) CurrentScreen.Close();
        }

        void Start()
        {
            GoToScreen(InitData.InitOnScreen, null, false);
            InitData.InitOnScreen = ScreenId.ConquestMap;
        }

        /// <summary>
        /// Hides the current screen and shows the asked one. With addToHistory the screen left is
        /// the one that going back returns to. Asking for the screen shown does nothing, as when a
        /// shop's tab bar lights that screen's own tab.
        /// </summary>
        public void GoToScreen(ScreenId id, Hashtable args = null, bool addToHistory = true)
        {
            Screen next;
            if (!screens.TryGetValue(id, out next))
            {
                Debug.LogWarning("No screen " + id + " in this scene");
                return;
            }
            if (next == CurrentScreen) return;
            Screen previous = CurrentScreen;
            if (previous != null)
            {
                if (addToHistory)
                {
                    history.Push(new KeyValuePair<ScreenId, Hashtable>(previous.Id, previous.Args));
                }
                previous.Hide();
            }
            CurrentScreen = next;
            next.Show(args);
            if (CurrentScreenChanged != null)
            {
                CurrentScreenChanged(this, new CurrentScreenChangedArgs(next, previous));
            }
        }

        /// <summary>
        /// Goes to the screen the history ends with; with none, to the map, the screen the Menu
        /// opens on, and false.
        /// </summary>
        public bool GoToPreviousScreen()
        {
            if (history.Count == 0)
            {
                GoToScreen(ScreenId.ConquestMap, null, false);
                return false;
            }
            var previous = history.Pop();
            GoToScreen(previous.Key, previous.Value, false);
            return true;
        }

        public void ShowSmithMesage()
        {
            new PopUp.Builder(PopUpType.SmithMessage, "PopUpSmith")
                .SetDismissible()
                .Build();
        }

        /// <summary>
        /// A modal busy spinner over everything, in any scene.
        /// </summary>
        public static void ShowSpinner()
        {
            if (spinner != null) return;
            spinner = new PopUp.Builder(PopUpType.NoButton, "Spinner").Build();
        }

        public static void HideSpinner()
        {
            if (spinner != null) Destroy(spinner);
            spinner = null;
        }
    }
}
