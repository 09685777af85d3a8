/*
 * Keeps one lazily loaded set of player preferences and login data, stored as JSON in the app's
 * persistent data folder. The first read of Instance loads the file if it exists, falling back to
 * defaults when it is absent or fails to parse. Changes stay in memory until Save writes the whole
 * object back. DeleteAll removes the file, rebuilds defaults with the login screen flagged on, and
 * saves them.
 */
using UnityEngine;

namespace Bravavia
{
    [System.Serializable]
    public class UserSettings
    {
        public string username;//user username
        public string password;//user password
        public string accessToken;//for push notification registering
        public string uuid;
        public string notificationToken;
        public string language;
        public bool tokenSent = false;

        public bool pushNotification = true;
        public bool attaclPushNotification = true;
        public bool autoZoon = false;
        public bool conquerScreen;
        public bool pushNotificationSound = true;
        public bool blackMarketScreen = true;
        public float soundVol = 0.75f;
        public float soundVolLog = 0.75f;
        public float musicVol = 0.75f;
        public float musicVolLog = 0.75f;
        public bool musicFlag;
        public string namePrivateMatch;
        public string passPrivateMatch;

        public bool introVideoWatched = false;
        public bool showLoginScreen = false;

        //Singleton vars
        [System.NonSerialized]
        static string filePath = Application.persistentDataPath + "/UserSettings.dat";
        [System.NonSerialized]
        private static UserSettings instance;
        /// <summary>
        /// Being private, this constructor leaves Instance as the only way to obtain an object.
        /// </summary>
        private UserSettings() {} // So that it can not be called

        public static UserSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    if (System.IO.File.Exists(filePath))
                    {
                        string json = System.IO.File.ReadAllText(filePath);
                        try
                        {
                            instance = new UserSettings();
                            // Fields missing from the JSON keep their initializer defaults; for
                            // example, an old file without soundVol still yields 0.75.
                            JsonUtility.FromJsonOverwrite(json, instance);
                        }
                        catch (System.Exception)
                        {
                            // A partly filled object is dropped for pure defaults, and the
                            // unreadable file stays on disk until the next Save overwrites it.
                            instance = new UserSettings();
                        }
                    }
                    else
                    {
                        instance = new UserSettings();
                    }
                }

                return instance;
            }
        }

        public void Save()
        {
            //Write the whole file, replacing any previous content
            System.IO.File.WriteAllText(filePath, JsonUtility.ToJson(this));
            Debug.Log("Options saved.");
        }

        public void DeleteAll()
        {
            System.IO.File.Delete(filePath);

            // Clearing the cache forces Instance to rebuild, and with the file gone it takes the
            // defaults branch.
            instance = null;
            Instance.showLoginScreen = true;
            Instance.Save();
            Debug.Log("Options deleted.");
        }
    }
}
