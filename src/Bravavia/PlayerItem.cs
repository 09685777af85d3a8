using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    /// <summary>
    /// A player's row in the lobby lists: name, level and avatar icon, the life bar in a conquest
    /// battle, and the skills its details pop-up shows.
    /// </summary>
    public class PlayerItem : MonoBehaviour
    {
        public Text playerName;
        public Text playerLevel;
        public Image playerImage;
        public Image remotePlayerImage;
        public Image barContainer;
        public Image lifeBar;

        public int avatarType;
        public int facId;
        public List<int> activeSkill = new List<int>();
        public List<int> pasiveSkill = new List<int>();

        /// <summary>
        /// The user id of the player the row shows.
        /// </summary>
        public int Id { get; set; }
    }
}
