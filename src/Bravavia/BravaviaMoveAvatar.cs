using GoShared;
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// The player's marker on the map, at the device's position; its child camera orbits it.
    /// </summary>
    public class BravaviaMoveAvatar : MonoBehaviour
    {
        [SerializeField] private Camera mapCamera;

        void Awake()
        {
            mapCamera.gameObject.AddComponent<GOOrbit>().target = transform;
        }
    }
}
