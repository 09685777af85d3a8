/*
 * Mirrors UserManager's virtcoins and faction name through their change events, which it listens
 * to only while enabled, and fills every value once in Start. Health has no event here, so other
 * code must call UpdateHealth after changing it. A nested helper converts dates to Unix
 * milliseconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    /// <summary>
    /// The top bar of the menu: the player's virtcoins, faction, photo and the current avatar's
    /// health, with its shortcut buttons.
    /// </summary>
    public class StaticBar : MonoBehaviour
    {
        public static StaticBar Instance { get; private set; }

        public Text vcValue;
        public Text hackerFaction;
        public Image hackerPhoto;
        [SerializeField] private Image healthBar;
        [SerializeField] private Text healthValue;

        void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
            // UserManager.Instance must already exist when the bar is enabled, or this line
            // throws.
            UserManager.Instance.VirtcoinsChanged += OnVirtcoinsChanged;
            UserManager.Instance.FactionNameChanged += OnFactionNameChanged;
        }

        void OnDisable()
        {
            UserManager.Instance.VirtcoinsChanged -= OnVirtcoinsChanged;
            UserManager.Instance.FactionNameChanged -= OnFactionNameChanged;
        }

        void Start()
        {
            UpdateValues();
            UpdateHealth();
        }

        private void OnVirtcoinsChanged(object sender, EventArgs e)
        {
            UpdateValues();
        }

        private void OnFactionNameChanged(object sender, EventArgs e)
        {
            UpdateValues();
        }

        public void UpdateValues()
        {
            vcValue.text = UserManager.Instance.Virtcoins.ToString();
            hackerFaction.text = UserManager.Instance.FactionName;
        }

        public void UpdateHealth()
        {
            Avatar avatar = UserManager.Instance.CurrentAvatar;
            // Before any avatar is current the bar keeps its previous fill and text.
            if (avatar == null) return;
            healthBar.fillAmount = avatar.Health / avatar.MaxHealth;
            // Only the current health is rounded down for the text; the maximum is printed
            // unchanged.
            healthValue.text = Mathf.FloorToInt(avatar.Health) + "/" + avatar.MaxHealth;
        }

        public void SetAllButtonsInteractable(bool interactable)
        {
            // Passing true reaches buttons under inactive children too, so hidden shortcuts keep
            // the same state when shown.
            foreach (Button button in GetComponentsInChildren<Button>(true))
            {
                button.interactable = interactable;
            }
        }

        public static class DateTimeHelpers
        {
            /// <summary>
            /// Milliseconds since 1970-01-01 UTC; a date of unspecified kind is taken as local
            /// time.
            /// </summary>
            public static long ToMillisecondsSinceUnixEpoch(DateTime date)
            {
                // A Utc date keeps a zero offset, while Local and Unspecified dates take the
                // machine's offset; a Utc date one second after the epoch gives 1000.
                return new DateTimeOffset(date).ToUnixTimeMilliseconds();
            }
        }
    }
}
