/*
 * PlayGlitchAnimation swaps the glitch material onto every active Image under the target, the
 * target's own included, and a coroutine on this manager puts each saved material back after the
 * wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    /// <summary>
    /// Effects played on UI objects.
    /// </summary>
    public class UIFXManager : MonoBehaviour
    {
        public static UIFXManager Instance { get; private set; }

        [SerializeField] private Material glitchMaterial;

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The object's images glitch for half a second.
        /// </summary>
        public void PlayGlitchAnimation(GameObject target)
        {
            StartCoroutine(Glitch(target.GetComponentsInChildren<Image>()));
        }

        private IEnumerator Glitch(Image[] images)
        {
            Material[] materials = new Material[images.Length];
            for (int i = 0; i < images.Length; i++)
            {
                // Saved by index so each image gets back its own material, even when several
                // shared one.
                materials[i] = images[i].material;
                images[i].material = glitchMaterial;
            }
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < images.Length; i++)
            {
                // An image destroyed during the wait compares equal to null and is skipped.
                if (images[i] != null) images[i].material = materials[i];
            }
        }
    }
}
