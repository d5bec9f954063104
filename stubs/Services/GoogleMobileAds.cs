// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, rewarded video): LoadAd makes an ad loaded;
// Show raises opening, rewarded and closed in that order.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            UnityEngine.Debug.Log("MobileAds initialized");
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            private readonly AdRequest _Request = new AdRequest();

            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build() => _Request;
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd _Instance;

        public static RewardBasedVideoAd Instance => _Instance ?? (_Instance = new RewardBasedVideoAd());

#pragma warning disable CS0067 // the stand-in never fails to load, and no one clicks its ads
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        private bool _Loaded;

        /// <summary>
        /// For the host: a new scene gets a new ad object with no subscribers.
        /// </summary>
        public static void Reset()
        {
            _Instance = null;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            // The ad is ready at once and the request and unit ID are ignored, while the real SDK
            // loads over the network.
            _Loaded = true;
        }

        public bool IsLoaded() => _Loaded;

        public void Show()
        {
            if (!_Loaded)
            {
                return;
            }
            _Loaded = false;
            // All three events fire synchronously within Show, while the real ad raises them
            // later, as the user watches.
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
