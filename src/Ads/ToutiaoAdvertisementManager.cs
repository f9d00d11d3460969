/*
 * Drives the Toutiao ad SDK on Android for banner, interstitial and rewarded video. The
 * constructor only subscribes; the first InitAdsMessage whose lists name Toutiao receives an
 * AdBasicFunction of closures, and the SDK is then initialized through JNI, an AdNative is
 * created, and each configured format is loaded. Nested listener classes hold the manager and
 * write its private ad objects and ready flags, and a format counts as ready only after its cached
 * or render-success callback. Failures clear the state and reload after 55 seconds, while a close
 * or dismiss reloads at once. ToutiaoAdditionalBannerController also reads activity, _adNative and
 * Orientation.
 */
using System;
using ByteDance.Union;
using UniRx;
using UniRx.Async;
using UnityEngine;
using System.Linq;
using Ads.Message;

namespace Ads
{
    public class ToutiaoAdvertisementManager
    {
        /// <summary>
        /// Supplies ad ids, app id and name, reference screen size, aspect ratio, orientation and
        /// the interstitial mode.
        /// </summary>
        private ToutiaoAdSettings _st;
        /// <summary>
        /// View from the banner's render success, attached once and then shown or hidden by the
        /// banner delegates.
        /// </summary>
        private AndroidJavaObject bannerView;
        /// <summary>
        /// Becomes true only in OnRewardVideoCached, not at load time.
        /// </summary>
        private bool _rvReady;
        /// <summary>
        /// Shared by both interstitial kinds: the full-screen video sets it when cached, the
        /// express interstitial when rendered.
        /// </summary>
        private bool _interReady;
        /// <summary>
        /// Becomes true only after the banner renders successfully.
        /// </summary>
        private bool _bannerReady;
        /// <summary>
        /// True until the banner view has been added to the activity; afterwards the delegates only
        /// change its visibility.
        /// </summary>
        private bool _firstBanner;
        private AndroidJavaClass helper;
        private RewardVideoAd _rvAd;
        private FullScreenVideoAd _fsvAd;
        private NativeExpressAd _bannerAd;
        private NativeExpressAd _interAd;

        /// <summary>
        /// Current Unity Android activity, assigned during initialization and null before it; every
        /// runOnUiThread call and permission request goes through it.
        /// </summary>
        public AndroidJavaObject activity { get; private set; }
        /// <summary>
        /// Created during initialization; every Load method calls it, so none may run before that.
        /// </summary>
        public AdNative _adNative { get; private set; }
        public AdOrientation Orientation { get => _st.AdOrientation; }
        private int ScreenRefHeight { get => _st.ScreenRefHeight; }
        private float AspectRatio { get => _st.AspectRatio; }

        /// <summary>
        /// Scales a height from the reference screen height to the real screen and rounds up.
        /// Example: h 100, ScreenRefHeight 1920, Screen.height 2340 gives 100 * 1.21875 = 121.875,
        /// so 122.
        /// </summary>
        public int GetActualHieght(int h)
        {
            return Mathf.CeilToInt(h * (Screen.height / (float)ScreenRefHeight));
        }

        /// <summary>
        /// Reference width is ScreenRefHeight * AspectRatio. Example: 1920 * 0.5625 = 1080; with
        /// Screen.width 1440 and w 600 the result is 600 * 1440 / 1080 = 800.
        /// </summary>
        public int GetActualWidth(int w)
        {
            return Mathf.CeilToInt(w * (Screen.width / (ScreenRefHeight * AspectRatio)));
        }

        /// <summary>
        /// Asks the SDK's ad manager to request permissions for activity, so it only works once
        /// activity has been assigned.
        /// </summary>
        public void RequestPromission()
        {
            AndroidJavaClass at = new AndroidJavaClass("com.bytedance.sdk.openadsdk.TTAdSdk");
            AndroidJavaObject adManager = at.CallStatic<AndroidJavaObject>("getAdManager");
            adManager.Call("requestPermissionIfNecessary", activity);
        }

        /// <summary>
        /// Requests a rewarded video with a fixed 1080 by 1920 image size and the device's unique
        /// identifier as user id; results arrive through RewardVideoAdListener.
        /// </summary>
        private void LoadRewardAd()
        {
            AdSlot adSlot = new AdSlot.Builder()
                .SetCodeId(_st.RewardVideoId)
                .SetSupportDeepLink(true)
                .SetImageAcceptedSize(1080, 1920)
                .SetUserID(SystemInfo.deviceUniqueIdentifier)
                .SetOrientation(_st.AdOrientation)
                .Build();
            _adNative.LoadRewardVideoAd(adSlot, new RewardVideoAdListener(this));
        }

        /// <summary>
        /// Uses the same InterstitialId as the express interstitial;
        /// UseFullScreenVideoAsInterstitial decides which of the two loaders runs.
        /// </summary>
        private void LoadFullScreenVideoAd()
        {
            AdSlot adSlot = new AdSlot.Builder()
                .SetCodeId(_st.InterstitialId)
                .SetSupportDeepLink(true)
                .SetImageAcceptedSize(1080, 1920)
                .SetOrientation(_st.AdOrientation)
                .Build();
            _adNative.LoadFullScreenVideoAd(adSlot, new FullScreenVideoAdListener(this));
        }

        /// <summary>
        /// Sizes the express interstitial from the settings scaled by GetActualWidth and
        /// GetActualHieght; the express width is converted to dip with a height of 0.
        /// </summary>
        private void LoadIntersititialAd()
        {
            AdSlot adSlot = new AdSlot.Builder()
                .SetCodeId(_st.InterstitialId)
                .SetSupportDeepLink(true)
                .SetImageAcceptedSize(GetActualWidth(_st.InterstitialWidth), GetActualHieght(_st.InterstitialHeight))
                .SetExpressViewAcceptedSize(helper.CallStatic<float>("px2dip", activity, GetActualWidth(_st.InterstitialWidth)), 0)
                .SetAdCount(1)
                .SetOrientation(_st.AdOrientation)
                .Build();
            _adNative.LoadInteractionExpressAd(adSlot, new InterstitialAdListener(this));
        }

        /// <summary>
        /// Built the same way as the interstitial slot but from the banner id and sizes; each call
        /// starts one new banner load.
        /// </summary>
        private void LoadBannerAd()
        {
            AdSlot adSlot = new AdSlot.Builder()
                .SetCodeId(_st.BannerId)
                .SetSupportDeepLink(true)
                .SetImageAcceptedSize(GetActualWidth(_st.BannerWidth), GetActualHieght(_st.BannerHeight))
                .SetExpressViewAcceptedSize(helper.CallStatic<float>("px2dip", activity, GetActualWidth(_st.BannerWidth)), 0)
                .SetAdCount(1)
                .SetOrientation(_st.AdOrientation)
                .Build();
            _adNative.LoadBannerExpressAd(adSlot, new BannerAdListener(this));
        }

        /// <summary>
        /// Builds a Java Integer[] by reflection, boxing each value as a java.lang.Integer; with no
        /// arguments it returns an empty array.
        /// </summary>
        public static AndroidJavaObject CreateJavaIntArray(params int[] values)
        {
            AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
            AndroidJavaObject arrayObject = arrayClass.CallStatic<AndroidJavaObject>("newInstance", new AndroidJavaClass("java.lang.Integer"), values.Length);
            for (int i = 0; i < values.Length; ++i)
            {
                arrayClass.CallStatic("set", arrayObject, i, new AndroidJavaObject("java.lang.Integer", values[i]));
            }
            return arrayObject;
        }

        public ToutiaoAdvertisementManager(ToutiaoAdSettings settings)
        {
            _st = settings;
            // The banner view has not been attached yet, so the first show must add it.
            _firstBanner = true;

            // Take(1) lets only the first InitAdsMessage initialize; ObserveOnMainThread keeps the
            // JNI and Unity calls below on the main thread.
            MessageBroker.Default.Receive<InitAdsMessage>().Take(1).ObserveOnMainThread().Subscribe(msg =>
            {
                AdLogic _logic = msg._AdLogic;

                // Initializes when Toutiao appears in any of the three format lists; otherwise
                // nothing happens and the init callback is never called for this network.
                if (_logic.AdTypeLogic_Banner.Union(_logic.AdTypeLogic_Interstitial).Union(_logic.AdTypeLogic_RewardVideo).Contains(AdType.Toutiao))
                {
                    AdvertisementManager.ShowLog("init toutiao ads");
                    helper = new AndroidJavaClass("com.ixlaro.helper.DensityUtil");

                    // The delegates read the manager's fields at call time, and activity is
                    // assigned only after this call returns, so the show and hide actions depend
                    // on the rest of this block having run.
                    msg._InitCallback(AdType.Toutiao,
                        new AdBasicFunction
                        {
                            _BannerReadyFunc = () => _bannerAd != null && _bannerReady,

                            _ShowBannerAction = () =>
                            {
                                activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                                {
                                    // The first show attaches the view with gravity-based layout
                                    // params; later shows only make it visible again.
                                    if (_firstBanner)
                                    {
                                        AndroidJavaObject lp = new AndroidJavaObject("android.widget.FrameLayout$LayoutParams", -2, -2);
                                        lp.Set("gravity", 0x51);
                                        activity.Call("addContentView", bannerView, lp);
                                        _firstBanner = false;
                                    }
                                    else
                                    {
                                        bannerView.Call("setVisibility", 0);
                                    }
                                }));
                            },

                            _HideBannerAction = () =>
                            {
                                activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                                {
                                    bannerView?.Call("setVisibility", 4);
                                }));
                            },

                            _InterstitialReadyFunc = () => (_st.UseFullScreenVideoAsInterstitial ? _fsvAd != null : _interAd != null) && _interReady,

                            _ShowInterstitialAction = () =>
                            {
                                // Calls are null-conditional, so showing with no loaded ad does
                                // nothing.
                                if (_st.UseFullScreenVideoAsInterstitial)
                                {
                                    _fsvAd?.ShowFullScreenVideoAd();
                                }
                                else
                                {
                                    _interAd?.ShowInteractionExpressAd(activity);
                                }
                            },

                            _RewardVideoReadyFunc = () => _rvAd != null && _rvReady,

                            _ShowRewardVideoAction = () =>
                            {
                                // Permission is requested again right before each rewarded video
                                // is shown.
                                RequestPromission();
                                _rvAd?.ShowRewardVideoAd();
                            },
                        });

                    // Takes the running activity from UnityPlayer.currentActivity; it must be set
                    // before SDK init, which receives it.
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

                    // Each builder call returns the builder, so the result is reassigned before
                    // the next setting is applied.
                    AndroidJavaObject builder = new AndroidJavaObject("com.bytedance.sdk.openadsdk.TTAdConfig$Builder");
                    builder = builder.Call<AndroidJavaObject>("appId", _st.AppID);
                    builder = builder.Call<AndroidJavaObject>("appName", _st.AppName);
                    // Network types are passed as the Integer[] that CreateJavaIntArray builds.
                    builder = builder.Call<AndroidJavaObject>("directDownloadNetworkType", CreateJavaIntArray(3, 4, 5));
                    AndroidJavaObject config = builder.Call<AndroidJavaObject>("build");
                    AndroidJavaClass at = new AndroidJavaClass("com.bytedance.sdk.openadsdk.TTAdSdk");
                    at.CallStatic<AndroidJavaObject>("init", activity, config);

                    // _adNative must exist before any Load method runs, since each one calls it.
                    _adNative = SDK.CreateAdNative();
                    RequestPromission();

                    // Only formats whose lists contain Toutiao are loaded; the interstitial loads
                    // one of two kinds, chosen by UseFullScreenVideoAsInterstitial.
                    if (_logic.AdTypeLogic_RewardVideo.Contains(AdType.Toutiao))
                    {
                        LoadRewardAd();
                    }

                    if (_logic.AdTypeLogic_Interstitial.Contains(AdType.Toutiao))
                    {
                        if (_st.UseFullScreenVideoAsInterstitial)
                        {
                            LoadFullScreenVideoAd();
                        }
                        else
                        {
                            LoadIntersititialAd();
                        }
                    }

                    if (_logic.AdTypeLogic_Banner.Contains(AdType.Toutiao))
                    {
                        LoadBannerAd();
                    }

                    AdvertisementManager.ShowLog("init toutiao finish");
                }
            });
        }

        private sealed class RewardVideoAdListener : IRewardVideoAdListener
        {
            private ToutiaoAdvertisementManager _adm;

            public RewardVideoAdListener(ToutiaoAdvertisementManager adm)
            {
                this._adm = adm;
            }

            /// <summary>
            /// Load failed: the reward ad is disposed and cleared, the flag is dropped, and a
            /// reload follows after 55 seconds.
            /// </summary>
            void IRewardVideoAdListener.OnError(int code, string message)
            {
                AdvertisementManager.ShowLog("ToutiaoOnRewardError: " + message);
                _adm._rvAd?.Dispose();
                _adm._rvAd = null;
                _adm._rvReady = false;

                Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                {
                    _adm.LoadRewardAd();
                });
            }

            /// <summary>
            /// Stores the ad and attaches the interaction listener; _rvReady stays false until
            /// OnRewardVideoCached.
            /// </summary>
            void IRewardVideoAdListener.OnRewardVideoAdLoad(RewardVideoAd ad)
            {
                AdvertisementManager.ShowLog("ToutiaoOnRewardVideoAdLoad");
                ad.SetRewardAdInteractionListener(new RewardAdInteractionListener(_adm));
                _adm._rvAd = ad;
            }

            void IRewardVideoAdListener.OnRewardVideoCached()
            {
                AdvertisementManager.ShowLog("ToutiaoOnRewardVideoCached");
                _adm._rvReady = true;
            }
        }

        private sealed class RewardAdInteractionListener : IRewardAdInteractionListener
        {
            private ToutiaoAdvertisementManager _adm;

            public RewardAdInteractionListener(ToutiaoAdvertisementManager adm)
            {
                this._adm = adm;
            }

            /// <summary>
            /// Interaction callbacks for a shown rewarded video; close, error and reward
            /// verification change the manager's state.
            /// </summary>
            void IRewardAdInteractionListener.OnAdShow()
            {
                AdvertisementManager.ShowLog("ToutiaoOnRewardVideoShow");
            }

            void IRewardAdInteractionListener.OnAdVideoBarClick()
            {
            }

            void IRewardAdInteractionListener.OnAdClose()
            {
                AdvertisementManager.ShowLog("ToutiaoOnRewardVideoClose");
                // A rewarded ad is single-use: after closing it is released and the next one is
                // loaded at once, with no delay.
                _adm._rvAd?.Dispose();
                _adm._rvAd = null;
                _adm._rvReady = false;
                _adm.LoadRewardAd();
            }

            void IRewardAdInteractionListener.OnVideoComplete()
            {
            }

            /// <summary>
            /// Playback failed: the ad is cleared and marked not ready, and a reload follows after
            /// 55 seconds.
            /// </summary>
            void IRewardAdInteractionListener.OnVideoError()
            {
                _adm._rvAd = null;
                _adm._rvReady = false;
                Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                {
                    _adm.LoadRewardAd();
                });
            }

            /// <summary>
            /// GetRewardMessage is published only when rewardVerify is true; the amount and name
            /// are not forwarded.
            /// </summary>
            void IRewardAdInteractionListener.OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
            {
                AdvertisementManager.ShowLog("ToutiaoOnRewardVideoReward");
                if (rewardVerify)
                {
                    MessageBroker.Default.Publish(new GetRewardMessage());
                }
            }
        }

        private sealed class FullScreenVideoAdListener : IFullScreenVideoAdListener
        {
            private ToutiaoAdvertisementManager _adm;

            public FullScreenVideoAdListener(ToutiaoAdvertisementManager adm)
            {
                this._adm = adm;
            }

            /// <summary>
            /// Full-screen load failed: the shared interstitial flag is dropped and a reload
            /// follows after 55 seconds.
            /// </summary>
            void IFullScreenVideoAdListener.OnError(int code, string message)
            {
                AdvertisementManager.ShowLog("ToutiaoOnFullScreenError: " + message);
                _adm._interReady = false;

                Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                {
                    _adm.LoadFullScreenVideoAd();
                });
            }

            /// <summary>
            /// Stores the ad; it becomes ready only in OnFullScreenVideoCached.
            /// </summary>
            void IFullScreenVideoAdListener.OnFullScreenVideoAdLoad(FullScreenVideoAd ad)
            {
                AdvertisementManager.ShowLog("ToutiaoOnFullScreenAdLoad");
                ad.SetFullScreenVideoAdInteractionListener(new FullScreenAdInteractionListener(_adm));
                _adm._fsvAd = ad;
            }

            void IFullScreenVideoAdListener.OnFullScreenVideoCached()
            {
                AdvertisementManager.ShowLog("ToutiaOnFullScreenVideoCached");
                _adm._interReady = true;
            }
        }

        private sealed class FullScreenAdInteractionListener : IFullScreenVideoAdInteractionListener
        {
            private ToutiaoAdvertisementManager _adm;

            public FullScreenAdInteractionListener(ToutiaoAdvertisementManager adm)
            {
                this._adm = adm;
            }

            void IFullScreenVideoAdInteractionListener.OnAdShow()
            {
                AdvertisementManager.ShowLog("toutiao fullScreenVideoAd show");
            }

            void IFullScreenVideoAdInteractionListener.OnAdVideoBarClick()
            {
            }

            /// <summary>
            /// After closing, the full-screen ad is cleared and the next one loads at once.
            /// </summary>
            void IFullScreenVideoAdInteractionListener.OnAdClose()
            {
                AdvertisementManager.ShowLog("toutiao fullScreenVideoAd close");

                _adm._interReady = false;
                _adm._fsvAd = null;
                _adm.LoadFullScreenVideoAd();
            }

            void IFullScreenVideoAdInteractionListener.OnVideoComplete()
            {
            }

            /// <summary>
            /// Playback failed: the ad is cleared and a reload follows after 55 seconds instead of
            /// at once.
            /// </summary>
            void IFullScreenVideoAdInteractionListener.OnVideoError()
            {
                AdvertisementManager.ShowLog("toutiao fullScreenVideoAd OnVideoError");
                _adm._interReady = false;
                _adm._fsvAd = null;
                Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                {
                    _adm.LoadFullScreenVideoAd();
                });
            }

            void IFullScreenVideoAdInteractionListener.OnSkippedVideo()
            {
            }
        }

        private sealed class InterstitialAdListener : INativeExpressAdListener
        {
            private ToutiaoAdvertisementManager _adm;

            public InterstitialAdListener(ToutiaoAdvertisementManager adm)
            {
                this._adm = adm;
            }

            /// <summary>
            /// Express interstitial load failed: the ad is cleared and a reload follows after 55
            /// seconds.
            /// </summary>
            void INativeExpressAdListener.OnError(int code, string message)
            {
                AdvertisementManager.ShowLog("ToutiaoOnInterstitialError: " + message);
                _adm._interReady = false;
                _adm._interAd = null;

                Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                {
                    _adm.LoadIntersititialAd();
                });
            }

            /// <summary>
            /// The ad is stored before rendering, but _interReady waits for OnRenderSuccess; Render
            /// is queued on the UI thread.
            /// </summary>
            void INativeExpressAdListener.OnNativeAdLoad(NativeExpressAd ad)
            {
                AdvertisementManager.ShowLog("ToutiaoOnInterstitialLoad");
                _adm._interAd = ad;
                ad.SetExpressInteractionListener(new InterstitialAdInteractionListener(_adm));
                _adm.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    ad.Render();
                }));
            }
        }

        private sealed class InterstitialAdInteractionListener : IAdInteractionListener
        {
            private ToutiaoAdvertisementManager _adm;

            public InterstitialAdInteractionListener(ToutiaoAdvertisementManager adm)
            {
                this._adm = adm;
            }

            public void OnAdClicked(int interactionType)
            {

            }

            /// <summary>
            /// After dismissal the interstitial is destroyed and cleared, and the next one loads at
            /// once.
            /// </summary>
            public void OnAdDismiss()
            {
                AdvertisementManager.ShowLog("ToutiaoOnInterstitialDismiss");
                _adm._interReady = false;
                _adm._interAd.Destroy();
                _adm._interAd = null;

                _adm.LoadIntersititialAd();
            }

            public void OnAdShow(int interactionType)
            {
                AdvertisementManager.ShowLog("ToutiaoOnInterstitialShow");
            }

            /// <summary>
            /// Render failed: the ad is destroyed if present, cleared, and reloaded after 55
            /// seconds.
            /// </summary>
            public void OnRenderFail(string msg, int code)
            {
                AdvertisementManager.ShowLog("ToutiaoOnInterstitialRenderFail:" + msg);
                _adm._interReady = false;
                _adm._interAd?.Destroy();
                _adm._interAd = null;

                Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                {
                    _adm.LoadIntersititialAd();
                });
            }

            /// <summary>
            /// A successful render is what makes the express interstitial ready to show.
            /// </summary>
            public void OnRenderSuccess(AndroidJavaObject view, float width, float height)
            {
                AdvertisementManager.ShowLog("ToutiaoOnInterstitialRenderSuccess:" + width + " " + height);
                _adm._interReady = true;
            }
        }

        private sealed class BannerAdListener : INativeExpressAdListener
        {
            private ToutiaoAdvertisementManager _adm;

            public BannerAdListener(ToutiaoAdvertisementManager adm)
            {
                this._adm = adm;
            }

            /// <summary>
            /// Banner load failed: the ad is cleared and a reload follows after 55 seconds.
            /// </summary>
            void INativeExpressAdListener.OnError(int code, string message)
            {
                AdvertisementManager.ShowLog("ToutiaoOnBannerError: " + message);
                _adm._bannerReady = false;
                _adm._bannerAd = null;

                Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                {
                    _adm.LoadBannerAd();
                });
            }

            /// <summary>
            /// Stores the banner, attaches its interaction listener and queues Render on the UI
            /// thread; readiness comes from the render callbacks.
            /// </summary>
            void INativeExpressAdListener.OnNativeAdLoad(NativeExpressAd ad)
            {
                AdvertisementManager.ShowLog("ToutiaoOnBannerLoad");
                _adm._bannerAd = ad;
                // Passes 30 * 1000, that is 30000, as the slide interval.
                ad.SetSlideIntervalTime(30 * 1000);
                ad.SetExpressInteractionListener(new BannerAdInteractionListener(_adm));
                _adm.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    ad.Render();
                }));
            }
        }

        private sealed class BannerAdInteractionListener : IExpressInteractionListener
        {
            private ToutiaoAdvertisementManager _adm;

            public BannerAdInteractionListener(ToutiaoAdvertisementManager adm)
            {
                this._adm = adm;
            }

            public void OnAdClicked(int interactionType)
            {

            }

            public void OnAdShow(int interactionType)
            {
                AdvertisementManager.ShowLog("ToutiaoOnBannerShow");
            }

            /// <summary>
            /// Render failed: the banner is cleared and reloaded after 55 seconds; an already
            /// attached bannerView is left as it is.
            /// </summary>
            public void OnRenderFail(string msg, int code)
            {
                AdvertisementManager.ShowLog("ToutiaoOnBannerRenderFail:" + msg);
                _adm._bannerReady = false;
                _adm._bannerAd = null;

                Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                {
                    _adm.LoadBannerAd();
                });
            }

            /// <summary>
            /// Stores the rendered view for the show and hide delegates and marks the banner ready.
            /// </summary>
            public void OnRenderSuccess(AndroidJavaObject view, float width, float height)
            {
                AdvertisementManager.ShowLog("ToutiaoOnBannerRenderSuccess");
                _adm.bannerView = view;
                _adm._bannerReady = true;
            }
        }
    }
}
