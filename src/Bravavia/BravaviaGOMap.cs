using System;
using System.Collections.Generic;
using System.Linq;
using GoShared;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// The map around the device: a pin per server, placed in metres east (x) and north (z) of
    /// where the device stood when the map started.
    /// </summary>
    public class BravaviaGOMap : MonoBehaviour
    {
        public LocationManager locationManager;

        private Coordinates origin;
        private readonly Dictionary<int, InfoPin> pins = new Dictionary<int, InfoPin>();

        void Awake()
        {
            origin = locationManager.currentLocation;
        }

        /// <summary>
        /// Shows the server's pin, made from the prefab the first time, and returns its transform.
        /// </summary>
        public Transform DropPin(NewMenu controller, GameObject pinPrefab, SFSObject server)
        {
            int sid = server.GetInt("sid");
            InfoPin pin;
            if (!pins.TryGetValue(sid, out pin) || pin == null)
            {
                GameObject pinObject = Instantiate(pinPrefab, transform);
                pinObject.SetActive(true);
                pin = pinObject.GetComponent<InfoPin>();
                pins[sid] = pin;
            }
            pin.transform.position = ToWorld(new Coordinates(server.GetDouble("slat"), server.GetDouble("slon"), 0));
            pin.SetData(controller, server);
            return pin.transform;
        }

        /// <summary>
        /// Removes the pins of every server not in the list.
        /// </summary>
        public void ClearPins(List<int> keepServerIds)
        {
            foreach (int sid in pins.Keys.Where(id => !keepServerIds.Contains(id)).ToList())
            {
                if (pins[sid] != null) Destroy(pins[sid].gameObject);
                pins.Remove(sid);
            }
        }

        public Vector3 ToWorld(Coordinates point)
        {
            double north = new Coordinates(point.latitude, origin.longitude, 0).DistanceFromPoint(origin) * Math.Sign(point.latitude - origin.latitude);
            double east = new Coordinates(origin.latitude, point.longitude, 0).DistanceFromPoint(origin) * Math.Sign(point.longitude - origin.longitude);
            return new Vector3((float)east, 0, (float)north);
        }
    }
}
