// Stand-in for the Unity engine's Android bridge (UnityEngine.AndroidJavaClass/AndroidJavaObject),
// a device: it answers the calls the game makes as a device without the cheat checks would (no
// fake GPS, not rooted, no emulator, no blacklisted app installed), with the device language from
// the DEVICE_LANGUAGE setting (default "en_US").
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public void Dispose() { }

        static T Answer<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name);
            if (typeof(T) == typeof(string))
                return (T)(object)(name == "getAndroidLanguage" ? Environment.GetEnvironmentVariable("DEVICE_LANGUAGE") ?? "en_US" : "");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
