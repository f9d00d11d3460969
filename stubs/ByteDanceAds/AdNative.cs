// Stand-in for the ByteDance (Toutiao / Pangle) ad SDK, written for this build: an ad service
// that always fills. Every callback runs at once on the calling thread.
using UnityEngine;

namespace ByteDance.Union
{
    public sealed class AdSlot
    {
        public string CodeId { get; private set; }
        public bool SupportDeepLink { get; private set; }
        public int ImageWidth { get; private set; }
        public int ImageHeight { get; private set; }
        public float ExpressWidth { get; private set; }
        public float ExpressHeight { get; private set; }
        public int AdCount { get; private set; } = 1;
        public AdOrientation Orientation { get; private set; }
        public string UserID { get; private set; }

        public sealed class Builder
        {
            private readonly AdSlot slot = new AdSlot();

            public Builder SetCodeId(string id) { slot.CodeId = id; return this; }
            public Builder SetSupportDeepLink(bool on) { slot.SupportDeepLink = on; return this; }
            public Builder SetImageAcceptedSize(int w, int h) { slot.ImageWidth = w; slot.ImageHeight = h; return this; }
            public Builder SetExpressViewAcceptedSize(float w, float h) { slot.ExpressWidth = w; slot.ExpressHeight = h; return this; }
            public Builder SetAdCount(int n) { slot.AdCount = n; return this; }
            public Builder SetOrientation(AdOrientation o) { slot.Orientation = o; return this; }
            public Builder SetUserID(string id) { slot.UserID = id; return this; }
            public AdSlot Build() => slot;
        }
    }

    public static class SDK
    {
        // What the ad service has done, for tests and the host.
        public static int AdsLoaded, RewardVideosShown, FullScreenVideosShown, InteractionAdsShown;

        public static AdNative CreateAdNative() => new AdNative();
    }

    public sealed class AdNative
    {
        public void LoadRewardVideoAd(AdSlot slot, IRewardVideoAdListener listener)
        {
            SDK.AdsLoaded++;
            listener.OnRewardVideoAdLoad(new RewardVideoAd(slot));
            listener.OnRewardVideoCached();
        }

        public void LoadFullScreenVideoAd(AdSlot slot, IFullScreenVideoAdListener listener)
        {
            SDK.AdsLoaded++;
            listener.OnFullScreenVideoAdLoad(new FullScreenVideoAd(slot));
            listener.OnFullScreenVideoCached();
        }

        public void LoadInteractionExpressAd(AdSlot slot, INativeExpressAdListener listener)
        {
            SDK.AdsLoaded++;
            listener.OnNativeAdLoad(new NativeExpressAd(slot, true));
        }

        public void LoadBannerExpressAd(AdSlot slot, INativeExpressAdListener listener)
        {
            SDK.AdsLoaded++;
            listener.OnNativeAdLoad(new NativeExpressAd(slot, false));
        }
    }

    public sealed class RewardVideoAd
    {
        private IRewardAdInteractionListener listener;
        private bool disposed;

        internal RewardVideoAd(AdSlot slot) { Slot = slot; }

        public AdSlot Slot { get; }

        public void SetRewardAdInteractionListener(IRewardAdInteractionListener l) => listener = l;

        /// <summary>Show, watched to the end, reward verified, closed.</summary>
        public void ShowRewardVideoAd()
        {
            if (disposed)
            {
                return;
            }
            SDK.RewardVideosShown++;
            listener?.OnAdShow();
            listener?.OnVideoComplete();
            listener?.OnRewardVerify(true, 1, "reward");
            listener?.OnAdClose();
        }

        public void Dispose() => disposed = true;
    }

    public sealed class FullScreenVideoAd
    {
        private IFullScreenVideoAdInteractionListener listener;

        internal FullScreenVideoAd(AdSlot slot) { Slot = slot; }

        public AdSlot Slot { get; }

        public void SetFullScreenVideoAdInteractionListener(IFullScreenVideoAdInteractionListener l) => listener = l;

        public void ShowFullScreenVideoAd()
        {
            SDK.FullScreenVideosShown++;
            listener?.OnAdShow();
            listener?.OnVideoComplete();
            listener?.OnAdClose();
        }
    }

    public sealed class NativeExpressAd
    {
        private IExpressInteractionListener listener;
        private readonly bool interstitial;

        internal NativeExpressAd(AdSlot slot, bool interstitial)
        {
            Slot = slot;
            this.interstitial = interstitial;
        }

        public AdSlot Slot { get; }
        public int SlideIntervalTime { get; private set; }
        public bool Destroyed { get; private set; }

        public void SetSlideIntervalTime(int ms) => SlideIntervalTime = ms;

        public void SetExpressInteractionListener(IExpressInteractionListener l) => listener = l;

        /// <summary>Renders into a new view of the slot's express size.</summary>
        public void Render()
        {
            if (!Destroyed)
            {
                listener?.OnRenderSuccess(new AndroidJavaObject("android.view.View"), Slot.ExpressWidth, Slot.ExpressHeight);
            }
        }

        /// <summary>Shown, then (for an IAdInteractionListener) dismissed by the player.</summary>
        public void ShowInteractionExpressAd(AndroidJavaObject activity)
        {
            if (Destroyed || !interstitial)
            {
                return;
            }
            SDK.InteractionAdsShown++;
            listener?.OnAdShow(1);
            (listener as IAdInteractionListener)?.OnAdDismiss();
        }

        public void Destroy() => Destroyed = true;
    }
}
