using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    /// <summary>
    /// One skill cell of the player card that the conquest lobby shows.
    /// </summary>
    public class SkillItemsUA : MonoBehaviour
    {
        public Image skillImage;
    }
}
