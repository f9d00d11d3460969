/*
 * Holds one ad network's ready checks and show or hide delegates for each ad format, which the
 * Toutiao manager fills with closures over its own state.
 */
using System;
using Ads.Message;
using UniRx;


namespace Ads
{
    public class AdBasicFunction
    {
        public Func<bool> _BannerReadyFunc;
        public Action _ShowBannerAction;
        public Action _HideBannerAction;
        public Func<bool> _InterstitialReadyFunc;
        public Action _ShowInterstitialAction;
        public Func<bool> _RewardVideoReadyFunc;
        public Action _ShowRewardVideoAction;
    }
}
