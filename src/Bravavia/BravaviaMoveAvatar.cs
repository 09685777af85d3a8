using GoShared;
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// The player's marker on the map, at the device's position, which it follows as the location
    /// manager reports it; its child camera orbits it.
    /// </summary>
    public class BravaviaMoveAvatar : MonoBehaviour
    {
        [SerializeField] private Camera mapCamera;

        private BravaviaGOMap goMap;

        void Awake()
        {
            mapCamera.gameObject.AddComponent<GOOrbit>().target = transform;
        }

        void Start()
        {
            goMap = FindObjectOfType<BravaviaGOMap>();
            goMap.locationManager.onLocationChanged.AddListener(MoveTo);
            MoveTo(goMap.locationManager.currentLocation);
        }

        private void MoveTo(Coordinates location)
        {
            transform.position = goMap.ToWorld(location);
        }
    }
}
