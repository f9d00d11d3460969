// Stand-in for the ByteDance (Toutiao / Pangle) ad SDK's listener interfaces, written for this build.
using UnityEngine;

namespace ByteDance.Union
{
    /// <summary>
    /// Only Vertical here, whereas the SDK's AdOrientation also has Horizontal.
    /// </summary>
    public enum AdOrientation { Vertical }

    public interface INativeExpressAdListener
    {
        void OnError(int code, string message);
        void OnNativeAdLoad(NativeExpressAd ad);
    }

    public interface IExpressInteractionListener
    {
        void OnAdClicked(int type);
        void OnAdShow(int type);
        void OnRenderFail(string msg, int code);
        void OnRenderSuccess(AndroidJavaObject view, float width, float height);
    }

    public interface IAdInteractionListener : IExpressInteractionListener
    {
        void OnAdDismiss();
    }

    public interface IRewardVideoAdListener
    {
        void OnError(int code, string message);
        void OnRewardVideoAdLoad(RewardVideoAd ad);
        void OnRewardVideoCached();
    }

    public interface IRewardAdInteractionListener
    {
        void OnAdShow();
        void OnAdVideoBarClick();
        void OnAdClose();
        void OnVideoComplete();
        void OnVideoError();
        void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
    }

    public interface IFullScreenVideoAdListener
    {
        void OnError(int code, string message);
        void OnFullScreenVideoAdLoad(FullScreenVideoAd ad);
        void OnFullScreenVideoCached();
    }

    public interface IFullScreenVideoAdInteractionListener
    {
        void OnAdShow();
        void OnAdVideoBarClick();
        void OnAdClose();
        void OnVideoComplete();
        void OnVideoError();
        void OnSkippedVideo();
    }
}
