using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    /// <summary>
    /// One player row of a lobby list. The lobby screens fill it from room users or from the
    /// server's player lists and find it again by Id.
    /// </summary>
    public class PlayerItem : MonoBehaviour
    {
        public int Id;
        public Text playerName;
        public Image playerImage;
        public Text playerLevel;
        public Image remotePlayerImage;
        public Image barContainer;
        public Image lifeBar;
        public int avatarType;
        public int facId;
        public List<int> activeSkill = new List<int>();
        public List<int> pasiveSkill = new List<int>();
    }
}
