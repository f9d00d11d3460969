/*
 * Shows a second Toutiao express banner over the screen area of a UI RectTransform, and only while
 * that rect is active in the hierarchy. Awake measures the rect in screen pixels, requests the ad,
 * then polls every frame. The nested listeners store the rendered view and raise _bannerReady, and
 * the poll then attaches or reveals the native view on the Android UI thread. Failed loads or
 * renders retry after 55 seconds. When configured, showing takes a banner lock in
 * AdvertisementManager keyed by this component's instance id, which is released on hide or on an
 * AdRemovedMessage.
 */
using System;
using System.Linq;
using ByteDance.Union;
using UniRx;
using UniRx.Async;
using UnityEngine;
using Zenject;

namespace Ads
{
    public class ToutiaoAdditionalBannerController : MonoBehaviour
    {
        [Inject] private ToutiaoAdvertisementManager _adm_toutiao;
        [Inject] private AdvertisementManager _adm;

        public RectTransform _ReferenceRect;
        public bool UseOnChineseVersion;
        public bool UseOnInternationalVersion = false;
        public bool _HideNormalBannerWhenShowing;
        public Camera cam;

        public string _AdditionalBannerId;

        /// <summary>
        /// Native view handed over by OnRenderSuccess; it stays null until a render succeeds, which
        /// is why the hide paths use a null-conditional call.
        /// </summary>
        private AndroidJavaObject bannerView;
        /// <summary>
        /// Set true only by a successful render and false by any load or render failure; the
        /// per-frame poll waits on it.
        /// </summary>
        private bool _bannerReady = false;
        /// <summary>
        /// Records what this script last requested, not what Android has applied yet, because it is
        /// set on the Unity thread before the queued runnable runs.
        /// </summary>
        private bool bannerShowing = false;
        private AndroidJavaClass helper;
        /// <summary>
        /// True until the view is attached with addContentView; later shows only change visibility,
        /// so the same view is never added to the activity twice.
        /// </summary>
        private bool firstBanner;

        // 额外的banner大小
        private int width;
        /// <summary>
        /// Pixel size and top-left margin of the reference rect, computed once in Awake and reused
        /// by every RequestBanner call and by the layout params.
        /// </summary>
        private int height;
        private Vector2Int pos;

        // Use this for initialization
        private void Awake()
        {
            // With ads removed, nothing is requested or subscribed, so the component stays inert
            // for its lifetime.
            if (_adm.AdRemoved)
            {
                return;
            }

            firstBanner = true;
            helper = new AndroidJavaClass("com.ixlaro.helper.DensityUtil");

            // Runs only when this instance is enabled for the build flavour AdvertisementManager
            // reports.
            if ((_adm.UseChineseVersion && UseOnChineseVersion) || (!_adm.UseChineseVersion && UseOnInternationalVersion))
            {
                // Without a reference rect there is no size to request, so no ad is loaded.
                if (_ReferenceRect)
                {
                    _bannerReady = false;
                    bannerShowing = false;

                    Vector3[] worldCorners = new Vector3[4];
                    _ReferenceRect.GetWorldCorners(worldCorners);
                    // Unity returns the corners as bottom-left, top-left, top-right, bottom-right;
                    // each is projected through cam and rounded to whole pixels.
                    var myPoints = worldCorners.Select(n => Vector3Int.RoundToInt(RectTransformUtility.WorldToScreenPoint(cam, n))).ToList();
                    // Example: corners at x 100 to 700 and y 200 to 300 give width 600 and height
                    // 100.
                    width = myPoints[3].x - myPoints[0].x;
                    height = myPoints[1].y - myPoints[0].y;
                    // Android margins count from the top, so y is flipped: with Screen.height 1920
                    // and top-left at (100, 300), pos becomes (100, 1620).
                    pos = new Vector2Int(myPoints[1].x, Screen.height - myPoints[1].y);

                    // Must come after width and height are set, since the ad slot size is built
                    // from them.
                    RequestBanner();
                    // Polls the rect's active state every frame; AddTo(this) ends the poll when
                    // this component is destroyed.
                    var id = Observable.EveryUpdate().Select(_ => _ReferenceRect.gameObject.activeInHierarchy).Subscribe(a =>
                     {
                         if (a)
                         {
                             // Acts only on a change: ready but not yet showing, so a view already
                             // on screen is not touched again.
                             if (_bannerReady && !bannerShowing)
                             {
                                 // Android views may only be changed on the UI thread, so attach
                                 // or reveal is queued there.
                                 _adm_toutiao.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                                 {
                                     if (firstBanner)
                                     {
                                         // The params are created and then overwritten with the
                                         // measured pixel size, and the top and left margins place
                                         // the view over the rect.
                                         AndroidJavaObject lp = new AndroidJavaObject("android.widget.FrameLayout$LayoutParams", -2, -2);
                                         lp.Set("width", width);
                                         lp.Set("height", height);
                                         lp.Call("setMargins", pos.x, pos.y, 0, 0);
                                         _adm_toutiao.activity.Call("addContentView", bannerView, lp);
                                         firstBanner = false;
                                     }
                                     else
                                     {
                                         bannerView.Call("setVisibility", 0);
                                     }
                                 }));

                                 // Set immediately instead of inside the runnable, so the next
                                 // frame does not queue a second show.
                                 bannerShowing = true;

                                 if (_HideNormalBannerWhenShowing)
                                 {
                                     // Lets AdvertisementManager keep its normal banner hidden
                                     // while this one is visible; the lock key is this instance
                                     // id.
                                     _adm.AddBannerLock(GetInstanceID());
                                 }
                             }
                         }
                         else
                         {
                             // Hides only if a show was issued, and releases the same lock key
                             // taken when showing.
                             if (bannerShowing)
                             {
                                 _adm_toutiao.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                                 {
                                     bannerView?.Call("setVisibility", 4);
                                 }));

                                 bannerShowing = false;

                                 if (_HideNormalBannerWhenShowing)
                                 {
                                     _adm.RemoveBannerLock(GetInstanceID());
                                 }
                             }
                         }
                     }).AddTo(this);

                    // After ads are removed, the poll is disposed so the banner can never
                    // reappear, and any visible banner is hidden and its lock released.
                    MessageBroker.Default.Receive<AdRemovedMessage>().Subscribe(_ =>
                     {
                         id?.Dispose();
                         if (bannerShowing)
                         {
                             if (bannerShowing)
                             {
                                 _adm_toutiao.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                                 {
                                     bannerView?.Call("setVisibility", 4);
                                 }));

                                 bannerShowing = false;

                                 if (_HideNormalBannerWhenShowing)
                                 {
                                     _adm.RemoveBannerLock(GetInstanceID());
                                 }
                             }
                         }
                     }).AddTo(this);
                }
            }
        }

        /// <summary>
        /// Each call starts a new load for this slot; it runs once from Awake and again on each
        /// retry. The express width is converted from pixels to dip by the helper and the height is
        /// 0, and the result arrives through a BannerAdListener bound to this controller.
        /// </summary>
        private void RequestBanner()
        {
            AdSlot adSlot = new AdSlot.Builder()
                .SetCodeId(_AdditionalBannerId)
                .SetSupportDeepLink(true)
                .SetImageAcceptedSize(width, height)
                .SetExpressViewAcceptedSize(helper.CallStatic<float>("px2dip", _adm_toutiao.activity, width), 0)
                .SetAdCount(1)
                .SetOrientation(_adm_toutiao.Orientation)
                .Build();
            _adm_toutiao._adNative.LoadBannerExpressAd(adSlot, new BannerAdListener(this));
        }

        private sealed class BannerAdListener : INativeExpressAdListener
        {
            private ToutiaoAdditionalBannerController _adm;

            public BannerAdListener(ToutiaoAdditionalBannerController adm)
            {
                this._adm = adm;
            }

            /// <summary>
            /// Load failed: the banner is marked not ready and a new request is made after 55
            /// seconds; AddTo ties the timer to the controller's lifetime.
            /// </summary>
            void INativeExpressAdListener.OnError(int code, string message)
            {
                AdvertisementManager.ShowLog("ToutiaoOnAdditionalBannerError: " + message);
                _adm._bannerReady = false;
                Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                {
                    _adm.RequestBanner();
                }).AddTo(_adm);
            }

            /// <summary>
            /// Loading alone does not make the banner ready; rendering is queued on the UI thread
            /// and readiness comes from the render callbacks.
            /// </summary>
            void INativeExpressAdListener.OnNativeAdLoad(NativeExpressAd ad)
            {
                AdvertisementManager.ShowLog("ToutiaoOnAdditionalBannerLoad");
                // Passes 30 * 1000, that is 30000, as the slide interval.
                ad.SetSlideIntervalTime(30 * 1000);
                ad.SetExpressInteractionListener(new BannerAdInteractionListener(_adm));
                _adm._adm_toutiao.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    ad.Render();
                }));
            }

            private sealed class BannerAdInteractionListener : IExpressInteractionListener
            {
                private ToutiaoAdditionalBannerController _adm;

                public BannerAdInteractionListener(ToutiaoAdditionalBannerController adm)
                {
                    this._adm = adm;
                }

                public void OnAdClicked(int interactionType)
                {

                }

                public void OnAdShow(int interactionType)
                {
                }

                /// <summary>
                /// Render failed: the banner is marked not ready and a new load is requested after
                /// 55 seconds.
                /// </summary>
                public void OnRenderFail(string msg, int code)
                {
                    AdvertisementManager.ShowLog("ToutiaoOnAdditionalBannerRenderFail:" + msg);
                    _adm._bannerReady = false;
                    Observable.Timer(TimeSpan.FromSeconds(55f)).Subscribe(_ =>
                    {
                        _adm.RequestBanner();
                    });
                }

                /// <summary>
                /// Stores the rendered view and marks it ready, so the next poll frame attaches or
                /// shows it if the rect is active.
                /// </summary>
                public void OnRenderSuccess(AndroidJavaObject view, float width, float height)
                {
                    AdvertisementManager.ShowLog("ToutiaoOnAdditionalBannerRenderSuccess");
                    _adm.bannerView = view;
                    _adm._bannerReady = true;
                }
            }
        }
    }
}
