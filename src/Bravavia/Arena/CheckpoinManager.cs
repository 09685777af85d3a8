using UnityEngine;
using UnityEngine.UI;

namespace Bravavia.Arena
{
    /// <summary>
    /// The capture bars of the five checkpoints: how far each is taken and by whom.
    /// </summary>
    public class CheckpoinManager : MonoBehaviour
    {
        [SerializeField] private Image[] captureBars;

        /// <summary>
        /// index is 0-based; progress goes from 0 to 1. My side's bar is green, the enemy's red.
        /// </summary>
        public void UpdateCheckpoint(int index, bool isMine, float progress)
        {
            captureBars[index].fillAmount = progress;
            captureBars[index].color = isMine ? Color.green : Color.red;
        }
    }
}
