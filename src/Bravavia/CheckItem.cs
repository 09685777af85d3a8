/*
 * Component that only exposes an Image field, assignable in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class CheckItem : MonoBehaviour
    {
        public Image checkPointImage;
    }
}
