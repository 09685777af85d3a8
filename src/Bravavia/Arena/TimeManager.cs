using UnityEngine;

namespace Bravavia.Arena
{
    /// <summary>
    /// Keeps the game server's clock: once started, asks the server for its time every few
    /// seconds ("gT", answered by "t") and estimates it in between, corrected by half the round
    /// trip.
    /// </summary>
    public class TimeManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds between two time requests.
        /// </summary>
        private const float period = 3.0f;

        private static TimeManager instance;

        public static TimeManager Instance
        {
            get { return instance; }
        }

        private bool running;
        private float lastRequestTime;
        private float timeBeforeSync;
        private double lastServerTime;

        /// <summary>
        /// The server's time now, in ms.
        /// </summary>
        public long NetworkTime
        {
            get { return (long)((Time.time - timeBeforeSync) * 1000 + lastServerTime); }
        }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            instance = null;
        }

        /// <summary>
        /// Starts the requests; the first goes out in the next frame.
        /// </summary>
        public void Init()
        {
            running = true;
            lastRequestTime = Time.time - period;
        }

        public void Synchronize(double serverTime)
        {
            double ping = (Time.time - lastRequestTime) * 1000;
            lastServerTime = serverTime + ping / 2;
            timeBeforeSync = Time.time;
        }

        void Update()
        {
            if (running && Time.time - lastRequestTime >= period)
            {
                lastRequestTime = Time.time;
                ArenaNetManager.Instance.TimeSyncRequest();
            }
        }
    }
}
