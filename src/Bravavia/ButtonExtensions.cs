using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public static class ButtonExtensions
    {
        /// <summary>
        /// Press animation 1: every click shrinks the button to 90% and brings it back over 0.1 s.
        /// </summary>
        public static void ApplyAnimation1(this Button button)
        {
            button.onClick.AddListener(() =>
            {
                if (button.isActiveAndEnabled)
                {
                    button.StartCoroutine(Press(button.transform));
                }
            });
        }

        private static IEnumerator Press(Transform button)
        {
            button.localScale = Vector3.one * 0.9f;
            yield return new WaitForSeconds(0.1f);
            button.localScale = Vector3.one;
        }
    }
}
