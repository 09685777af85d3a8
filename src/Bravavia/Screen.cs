using System.Collections;
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// One screen of the menu. ScreenManager shows one at a time; a screen receives the server's
    /// events only while it is shown.
    /// </summary>
    public abstract class Screen : SFSEventListener
    {
        [SerializeField] private ScreenId id;

        private Hashtable args = new Hashtable();

        // Tells the menu to show the 3D avatar on this screen.
        protected bool canDisplayAvatar;

        public ScreenId Id
        {
            get { return id; }
        }

        /// <summary>
        /// The arguments given to GoToScreen; empty, never null, when none were given.
        /// </summary>
        public Hashtable Args
        {
            get { return args; }
        }

        public bool Initializing { get; protected set; }

        // True from CustomInitialize to CustomFinalize.
        private bool shown;

        /// <summary>
        /// The screen appears at once and initializes in the next frame, after its Start.
        /// </summary>
        internal void Show(Hashtable args)
        {
            this.args = args ?? new Hashtable();
            Initializing = true;
            gameObject.SetActive(true);
            AddListeners();
            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            yield return null;
            shown = true;
            CustomInitialize();
        }

        internal void Hide()
        {
            Close();
            gameObject.SetActive(false);
        }

        internal void Close()
        {
            RemoveListeners();
            if (shown)
            {
                shown = false;
                CustomFinalize();
            }
        }

        protected virtual void CustomInitialize() { }

        protected virtual void CustomFinalize() { }

        /// <summary>
        /// Runs before going back; setting BackButton.skipGoToPreviousScreen stays on this screen.
        /// </summary>
        public virtual void OnBack() { }
    }
}
