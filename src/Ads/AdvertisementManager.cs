using System;
using System.Collections.Generic;
using Ads.Message;
using UniRx;
using UnityEngine;
using Zenject;

namespace Ads
{
    /// <summary>
    /// Central ad switchboard: picks the Chinese or international AdLogic, collects the functions
    /// each network registers on InitAdsMessage, and shows the banner, interstitials and rewarded
    /// videos from the first ready network in the logic's order.
    /// </summary>
    public class AdvertisementManager : IInitializable
    {
        private readonly AdsSettings _st;
        private readonly AdLogic _logic;
        private readonly Dictionary<AdType, AdBasicFunction> _networks = new Dictionary<AdType, AdBasicFunction>();
        private readonly HashSet<int> _bannerLocks = new HashSet<int>();

        // The network whose banner is on screen, null when none shows.
        private AdBasicFunction _shownBanner;
        private IDisposable _pendingReward;

        private readonly float _startTime;
        private int _skippedInterstitials;
        private float? _lastInterstitialTime;

        public bool UseChineseVersion { get; }

        /// <summary>
        /// Without a remove-ads condition the ads are never removed.
        /// </summary>
        public bool AdRemoved => _st.RemoveAdsCondition != null && _st.RemoveAdsCondition.IsComplete;

        public AdvertisementManager(AdsSettings settings)
        {
            _st = settings;
            _startTime = Time.time;

            switch (_st.AdDecisionMethod)
            {
                case AdLogicType.AlwaysChinese:
                    UseChineseVersion = true;
                    break;
                case AdLogicType.AlwaysInternational:
                    UseChineseVersion = false;
                    break;
                default:
                    var lang = Application.systemLanguage;
                    UseChineseVersion = lang == SystemLanguage.Chinese
                        || lang == SystemLanguage.ChineseSimplified
                        || lang == SystemLanguage.ChineseTraditional;
                    break;
            }

            _logic = UseChineseVersion ? _st.AdLogic_ChineseVersion : _st.AdLogic_InternationalVersion;
        }

        public static void ShowLog(string msg)
        {
            Debug.Log(msg);
        }

        public void Initialize()
        {
            ShowLog("init ads, chinese version: " + UseChineseVersion);

            Observable.EveryUpdate().Subscribe(_ => UpdateBanner());

            MessageBroker.Default.Receive<Checkpoint.ChickpointCompleteAction>()
                .Where(n => _st.RemoveAdsCondition != null && n.cp == _st.RemoveAdsCondition)
                .Subscribe(_ =>
                {
                    ShowLog("ads removed");
                    HideBanner();
                    MessageBroker.Default.Publish(new AdRemovedMessage());
                });

            // A network registering again replaces its earlier functions.
            MessageBroker.Default.Publish(new InitAdsMessage
            {
                _AdLogic = _logic,
                _InitCallback = (type, functions) => _networks[type] = functions,
            });
        }

        public void AddBannerLock(int id)
        {
            _bannerLocks.Add(id);
        }

        public void RemoveBannerLock(int id)
        {
            _bannerLocks.Remove(id);
        }

        public void ShowInterstitial()
        {
            if (AdRemoved)
            {
                return;
            }

            if (_st.UseInterstitialMessage)
            {
                float now = Time.time;
                if (now - _startTime < _st.InterstitialMessage_StartGameFreeTime)
                {
                    return;
                }
                // Calls after the free time are skipped until SkipCount of them have passed.
                if (_skippedInterstitials < _st.InterstitialMessage_SkipCount)
                {
                    _skippedInterstitials++;
                    return;
                }
                if (_lastInterstitialTime.HasValue && now - _lastInterstitialTime.Value < _st.InterstitialMessage_ShowInterval)
                {
                    return;
                }
            }

            var network = FirstReady(_logic?.AdTypeLogic_Interstitial, n => n._InterstitialReadyFunc);
            if (network == null)
            {
                ShowLog("no interstitial ready");
                return;
            }

            // The interval counts from the last interstitial actually shown.
            _lastInterstitialTime = Time.time;
            network._ShowInterstitialAction?.Invoke();
        }

        /// <summary>
        /// reward runs on the next GetRewardMessage; a video closed without one pays nothing, and
        /// a later request replaces the unpaid one.
        /// </summary>
        public void ShowRewardVideo(Action reward)
        {
            var network = FirstReady(_logic?.AdTypeLogic_RewardVideo, n => n._RewardVideoReadyFunc);
            if (network == null)
            {
                ShowLog("no reward video ready");
                return;
            }

            _pendingReward?.Dispose();
            // Subscribed before showing, since a network may verify the reward during the show call.
            _pendingReward = MessageBroker.Default.Receive<GetRewardMessage>().Take(1).Subscribe(_ =>
            {
                _pendingReward = null;
                reward?.Invoke();
            });
            network._ShowRewardVideoAction?.Invoke();
        }

        /// <summary>
        /// Runs every frame: a banner shows while the ads are not removed and no lock is held.
        /// </summary>
        private void UpdateBanner()
        {
            bool allowed = !AdRemoved && _bannerLocks.Count == 0;

            if (_shownBanner != null)
            {
                if (!allowed)
                {
                    HideBanner();
                }
                return;
            }

            if (allowed)
            {
                var network = FirstReady(_logic?.AdTypeLogic_Banner, n => n._BannerReadyFunc);
                if (network != null)
                {
                    _shownBanner = network;
                    network._ShowBannerAction?.Invoke();
                }
            }
        }

        private void HideBanner()
        {
            if (_shownBanner != null)
            {
                var network = _shownBanner;
                _shownBanner = null;
                network._HideBannerAction?.Invoke();
            }
        }

        /// <summary>
        /// The first registered network in order whose ready check (picked by readyFunc) is true.
        /// </summary>
        private AdBasicFunction FirstReady(List<AdType> order, Func<AdBasicFunction, Func<bool>> readyFunc)
        {
            if (order == null)
            {
                return null;
            }

            foreach (var type in order)
            {
                AdBasicFunction network;
                if (_networks.TryGetValue(type, out network))
                {
                    var ready = readyFunc(network);
                    if (ready != null && ready())
                    {
                        return network;
                    }
                }
            }
            return null;
        }
    }
}
