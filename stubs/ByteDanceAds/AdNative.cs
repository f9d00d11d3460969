// Stand-in for the ByteDance (Toutiao / Pangle) ad SDK, written for this build: an ad service
// that always fills. Every callback runs at once on the calling thread.
using UnityEngine;

namespace ByteDance.Union
{
    public sealed class AdSlot
    {
        public float ExpressWidth { get; private set; }
        public float ExpressHeight { get; private set; }

        public sealed class Builder
        {
            private readonly AdSlot slot = new AdSlot();

            /// <summary>
            /// These setters ignore their argument in this stub, whereas the SDK's builder keeps
            /// the code ID, image size, ad count, orientation and user ID on the slot it builds.
            /// </summary>
            public Builder SetCodeId(string id) => this;
            public Builder SetSupportDeepLink(bool on) => this;
            public Builder SetImageAcceptedSize(int w, int h) => this;
            public Builder SetExpressViewAcceptedSize(float w, float h) { slot.ExpressWidth = w; slot.ExpressHeight = h; return this; }
            public Builder SetAdCount(int n) => this;
            public Builder SetOrientation(AdOrientation o) => this;
            public Builder SetUserID(string id) => this;
            public AdSlot Build() => slot;
        }
    }

    public static class SDK
    {
        // What the ad service has done, for tests and the host.
        public static int AdsLoaded, RewardVideosShown, FullScreenVideosShown;

        public static AdNative CreateAdNative() => new AdNative();
    }

    public sealed class AdNative
    {
        /// <summary>
        /// Each load counts and fills at once with a new ad and never calls OnError, whereas the
        /// SDK loads over the network and can answer with an error instead.
        /// </summary>
        public void LoadRewardVideoAd(AdSlot slot, IRewardVideoAdListener listener)
        {
            SDK.AdsLoaded++;
            listener.OnRewardVideoAdLoad(new RewardVideoAd());
            listener.OnRewardVideoCached();
        }

        public void LoadFullScreenVideoAd(AdSlot slot, IFullScreenVideoAdListener listener)
        {
            SDK.AdsLoaded++;
            listener.OnFullScreenVideoAdLoad(new FullScreenVideoAd());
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

        public void SetRewardAdInteractionListener(IRewardAdInteractionListener l) => listener = l;

        /// <summary>Show, watched to the end, reward verified, closed.</summary>
        public void ShowRewardVideoAd()
        {
            if (disposed)
            {
                return;
            }
            // The reward is always verified, as 1 of "reward", with no skip, no video error and no
            // failed verification.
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
        public bool Destroyed { get; private set; }

        public void SetSlideIntervalTime(int ms) { }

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
            listener?.OnAdShow(1);
            (listener as IAdInteractionListener)?.OnAdDismiss();
        }

        public void Destroy() => Destroyed = true;
    }
}
