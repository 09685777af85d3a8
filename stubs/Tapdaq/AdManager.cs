// Stand-in for the Tapdaq ads SDK, an ad service: no ad is ready unless a test's own call to
// AdManager.SetRewardedVideoReady says so; showing a ready rewarded video validates its reward.
using System;
using System.Collections.Generic;

namespace Tapdaq
{
    public class TDAdEvent
    {
        public TDAdEvent(string adType, string tag) { this.adType = adType; this.tag = tag; }
        public string adType;
        public string tag;
    }

    public class TDVideoReward
    {
        public string Tag;
        public string RewardName;
        public int RewardAmount;
        public bool RewardValid;
        public string RewardJson;
    }

    public static class TDCallbacks
    {
        public static Action<TDAdEvent> AdAvailable;
        public static Action<TDVideoReward> RewardVideoValidated;
    }

    public static class AdManager
    {
        static bool initialised;
        static readonly HashSet<string> ready = new HashSet<string>();

        public static void Init() { initialised = true; }
        public static bool IsInitialised() { return initialised; }
        public static void OnApplicationPause(bool paused) { }
        public static void LoadRewardedVideo(string tag) { if (ready.Contains(tag)) TDCallbacks.AdAvailable?.Invoke(new TDAdEvent("REWARD_AD", tag)); }
        public static bool IsRewardedVideoReady(string tag = "default") { return ready.Contains(tag); }

        public static void ShowRewardVideo(string tag)
        {
            if (!ready.Remove(tag)) return;
            TDCallbacks.RewardVideoValidated?.Invoke(new TDVideoReward { Tag = tag, RewardName = tag, RewardAmount = 1, RewardValid = true, RewardJson = "{}" });
        }

        /// <summary>For tests: a rewarded video for this tag is ready to show.</summary>
        public static void SetRewardedVideoReady(string tag) { ready.Add(tag); LoadRewardedVideo(tag); }
    }
}
