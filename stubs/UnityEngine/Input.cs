// Stand-in for the Unity engine (UnityEngine.Input): the device's input, with the location
// service enabled. No key or touch is down unless a test says so: the touches a test gives last
// one frame, and the first of them is the mouse (button 0, "Fire1") as on a device.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public enum TouchScreenKeyboardType { Default, NumbersAndPunctuation, NumberPad }

    /// <summary>The on-screen keyboard; none is open.</summary>
    public class TouchScreenKeyboard { }

    public class LocationService
    {
        public bool isEnabledByUser { get; set; } = true;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] touches_ = new Touch[0];

        public static LocationService location { get; } = new LocationService();
        public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && GetMouseButtonDown(0); }
        public static bool GetButtonUp(string buttonName) { return buttonName == "Fire1" && GetMouseButtonUp(0); }
        static bool GetMouseButtonDown(int button) { return button == 0 && touches_.Length > 0 && touches_[0].phase == TouchPhase.Began; }
        static bool GetMouseButtonUp(int button) { return button == 0 && touches_.Length > 0 && touches_[0].phase == TouchPhase.Ended; }
        public static Vector3 mousePosition { get { return touches_.Length > 0 ? (Vector3)touches_[0].position : Vector3.zero; } }
        public static int touchCount { get { return touches_.Length; } }
        public static Touch[] touches { get { return touches_.ToArray(); } }
        public static Touch GetTouch(int index) { return touches_[index]; }

        /// <summary>For tests: the touches on the screen in the next frame.</summary>
        public static void SetTouches(params Touch[] touches) { touches_ = touches; }

        internal static void EndFrame() { touches_ = new Touch[0]; }
    }
}
