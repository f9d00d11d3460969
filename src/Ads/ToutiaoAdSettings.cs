/*
 * Serializable Toutiao ad settings: app identity, orientation, screen reference size, and IDs and
 * sizes for banner, interstitial and reward video ads.
 */
using ByteDance.Union;
using UnityEngine;

namespace Ads {
    [System.Serializable]
    public class ToutiaoAdSettings {
        public string AppID;
        public string AppName;

        public AdOrientation AdOrientation;

        public int ScreenRefHeight;
        public float AspectRatio;
        public string BannerId;
        public int BannerHeight;
        public int BannerWidth;

        /// <summary>
        /// The header below marks the interstitial height and width as native-interstitial
        /// settings, unused for full-screen video.
        /// </summary>
        public bool UseFullScreenVideoAsInterstitial;
        public string InterstitialId;
        [Header("原生插页参数,全屏视频不用管")]
        public int InterstitialHeight;
        public int InterstitialWidth;
        public string RewardVideoId;
    }
}
