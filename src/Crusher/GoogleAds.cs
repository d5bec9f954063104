/*
 * Loads and handles a rewarded video ad and publishes itself through the static Instance. Start
 * initialises the ads SDK, attaches handlers to the shared RewardBasedVideoAd and requests the
 * first ad. Closing an ad requests the next one. A granted reward calls Player.AddBonusFromAd,
 * while the other handlers only print.
 */
using System;
using Crusher.Common;
using GoogleMobileAds.Api;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Crusher
{
    public class GoogleAds : MonoBehaviour, IGoogleAds
    {
        public static IGoogleAds Instance;

        private RewardBasedVideoAd rewardBasedVideo;

        public RewardBasedVideoAd RewardedAd => rewardBasedVideo;

        private void Awake()
        {
            // Instance is set in Awake so other scripts can reach it before this Start runs,
            // although RewardedAd is still unassigned until then.
            Instance = this;
        }

        public void Start()
        {
            var appId = "YOUR_ADMOB_APP_ID";
            MobileAds.Initialize(appId);
            Instance = this;
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            // Handlers are attached before the first load so that load's failure or reward events
            // are handled.
            rewardBasedVideo.OnAdClosed += HandleOnAdClosed;
            rewardBasedVideo.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            rewardBasedVideo.OnAdOpening += HandleOnAdOpened;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdLeavingApplication += HandleOnAdLeavingApplication;

            RequestAds();
        }

        private void RequestAds()
        {
            var rewarededAdUnitId = "YOUR_REWARDED_AD_UNIT_ID";

            var request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
            rewardBasedVideo.LoadAd(request, rewarededAdUnitId);

        }

        public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
        }

        public void HandleOnAdOpened(object sender, EventArgs args)
        {
            MonoBehaviour.print("HandleAdOpened event received");
        }

        public void HandleOnAdClosed(object sender, EventArgs args)
        {
            MonoBehaviour.print("HandleAdClosed event received");
            // Requesting again on close starts loading another ad for the next showing.
            RequestAds();
        }

        public void HandleOnAdLeavingApplication(object sender, EventArgs args)
        {
            MonoBehaviour.print("HandleAdLeavingApplication event received");
        }

        public void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            Core.Player.Instance.AddBonusFromAd();
        }
    }
}
