/*
 * Keeps three serialized lists of ad types, one per format, behind read-only properties that the
 * Toutiao manager searches for AdType.Toutiao to decide what to initialize.
 */
using System.Collections.Generic;
using Ads.Message;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

namespace Ads
{
    [System.Serializable]
    public class AdLogic
    {
        [SerializeField] private List<AdType> Banner逻辑;
        [SerializeField] private List<AdType> 插页逻辑;
        [SerializeField] private List<AdType> 激励视频逻辑;

        public List<AdType> AdTypeLogic_Banner => Banner逻辑;

        public List<AdType> AdTypeLogic_Interstitial => 插页逻辑;

        public List<AdType> AdTypeLogic_RewardVideo => 激励视频逻辑;
    }
}
