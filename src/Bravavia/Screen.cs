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

        public bool CanDisplayAvatar
        {
            get { return canDisplayAvatar; }
        }

        internal void Show(Hashtable args)
        {
            this.args = args ?? new Hashtable();
            gameObject.SetActive(true);
            AddListeners();
            CustomInitialize();
        }

        internal void Hide()
        {
            RemoveListeners();
            CustomFinalize();
            gameObject.SetActive(false);
        }

        protected virtual void CustomInitialize() { }

        protected virtual void CustomFinalize() { }

        /// <summary>
        /// Runs before going back; setting BackButton.skipGoToPreviousScreen stays on this screen.
        /// </summary>
        public virtual void OnBack() { }
    }
}
