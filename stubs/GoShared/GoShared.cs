// Stand-in for the GoShared part of the GoMap package: coordinates with real distances on the
// Earth, the device's location manager (its position from the DEVICE_LOCATION setting, "lat,lon",
// or from a test's SetLocation), the orbit camera and the vector helpers.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace GoShared
{
    public class Coordinates
    {
        public double latitude;
        public double longitude;

        public Coordinates(double latitude, double longitude, double altitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }

        public bool isZeroCoordinates() { return latitude == 0 && longitude == 0; }

        /// <summary>Metres along the Earth's surface (haversine).</summary>
        public double DistanceFromPoint(Coordinates other)
        {
            const double radius = 6371000;
            double dLat = (other.latitude - latitude) * Math.PI / 180, dLon = (other.longitude - longitude) * Math.PI / 180;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(latitude * Math.PI / 180) * Math.Cos(other.latitude * Math.PI / 180) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * radius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        public override string ToString() { return latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture); }
    }

    [Serializable]
    public class OnLocationChanged : UnityEvent<Coordinates> { }

    public class LocationManager : MonoBehaviour
    {
        public Coordinates currentLocation = FromSetting();
        public OnLocationChanged onLocationChanged = new OnLocationChanged();

        static Coordinates FromSetting()
        {
            var parts = (Environment.GetEnvironmentVariable("DEVICE_LOCATION") ?? "40.4168,-3.7038").Split(',');
            return new Coordinates(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture), 0);
        }

        /// <summary>The device moved: for tests, as the GPS would report it.</summary>
        public void SetLocation(Coordinates location)
        {
            currentLocation = location;
            onLocationChanged.Invoke(location);
        }
    }

    public class GOOrbit : MonoBehaviour
    {
        public Transform target;
    }

    public static class VectorExtensions
    {
        public static Vector3 ToVector3xz(this Vector2 v) { return new Vector3(v.x, 0, v.y); }
    }
}
