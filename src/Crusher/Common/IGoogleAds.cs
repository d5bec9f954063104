/*
 * Declares one member: a getter for a Google rewarded video ad.
 */
using GoogleMobileAds.Api;

namespace Crusher.Common
{
    public interface IGoogleAds
    {
        RewardBasedVideoAd RewardedAd { get; }
    }
}
