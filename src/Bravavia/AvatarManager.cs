using System;
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// The menu's three preview avatars, one per class (Striker, Fixer, Gunner). The one of the
    /// current avatar's class is shown, dressed as that avatar.
    /// </summary>
    public class AvatarManager : MonoBehaviour
    {
        public static AvatarManager Instance { get; private set; }

        [SerializeField] private GameObject[] avatars;

        // The place in the player's list of the avatar shown.
        private int shown;

        public GameObject[] Avatars
        {
            get { return avatars; }
        }

        /// <summary>
        /// The preview avatar shown.
        /// </summary>
        public IAvatar IAvatar
        {
            get { return avatars[Index(UserManager.Instance.CurrentAvatar)].GetComponent<IAvatar>(); }
        }

        void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
            UserManager.Instance.CurrentAvatarChanged += OnCurrentAvatarChanged;
        }

        void OnDisable()
        {
            UserManager.Instance.CurrentAvatarChanged -= OnCurrentAvatarChanged;
        }

        void Start()
        {
            Show(UserManager.Instance.CurrentAvatar);
        }

        public void SetPosition(int index, Vector3 position, bool world)
        {
            if (world)
                avatars[index].transform.position = position;
            else
                avatars[index].transform.localPosition = position;
        }

        /// <summary>
        /// Makes the player's next avatar the current one, on the server too, and returns it.
        /// </summary>
        public Avatar Next()
        {
            return Move(1);
        }

        public Avatar Previous()
        {
            return Move(-1);
        }

        private Avatar Move(int step)
        {
            var all = UserManager.Instance.Avatars;
            if (all.Count == 0) return null;
            int index = all.IndexOf(UserManager.Instance.CurrentAvatar);
            if (index < 0)
            {
                // The current avatar was removed: the next one now holds its place.
                index = shown - (step > 0 ? 1 : 0);
            }
            UserManager.Instance.CurrentAvatar = all[((index + step) % all.Count + all.Count) % all.Count];
            Utils.Avatar.UpdateAvatar(UserManager.Instance.CurrentAvatar);
            return UserManager.Instance.CurrentAvatar;
        }

        private void OnCurrentAvatarChanged(object sender, EventArgs e)
        {
            Show(UserManager.Instance.CurrentAvatar);
        }

        private static int Index(Avatar avatar)
        {
            return avatar == null ? 0 : Mathf.Clamp((int)avatar.Type - 1, 0, 2);
        }

        private void Show(Avatar avatar)
        {
            if (avatar == null) return;
            shown = UserManager.Instance.Avatars.IndexOf(avatar);
            for (int i = 0; i < avatars.Length; i++)
            {
                avatars[i].SetActive(i == Index(avatar));
            }
            IAvatar model = IAvatar;
            model.ChangeBodyColor(avatar.BodyColorId);
            model.ChangeHead(avatar.HeadArmorId);
            model.ChangeBody(avatar.TorsoArmorId);
            model.ChangeArms(avatar.ArmArmorId);
            model.ChangeLegs(avatar.FeetArmorId);
            model.ChangeWeapon(avatar.WeaponId);
        }
    }
}
