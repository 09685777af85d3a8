// Stand-in for the Unity engine (UnityEngine.Input): the device's input, with the location
// service enabled. No key or touch is down unless a test says so.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, Return, Space, Mouse0 }

    public enum TouchScreenKeyboardType { Default, NumbersAndPunctuation, NumberPad }

    /// <summary>The on-screen keyboard; none is open.</summary>
    public class TouchScreenKeyboard { }

    public class LocationService
    {
        public bool isEnabledByUser { get; set; } = true;
    }

    public static class Input
    {
        public static LocationService location { get; } = new LocationService();
        public static bool GetKeyDown(KeyCode key) { return false; }
    }
}
