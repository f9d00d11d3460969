/*
 * Serializable ad settings that Unity fills from the inspector: a remove-ads condition, a decision
 * method with two AdLogic objects, and interstitial timing values exposed through read-only
 * properties.
 */
using UnityEngine;

namespace Ads
{
    [System.Serializable]
    public class AdsSettings
    {
        public Condition RemoveAdsCondition;

        [Space(10)]
        [SerializeField] private AdLogicType 广告逻辑判断方法;
        [SerializeField] private AdLogic 国内版广告逻辑;
        [SerializeField] private AdLogic 国际版广告逻辑;

        [Space(10)]
        [SerializeField] private bool 控制插页显示;
        [Header("时间参数以秒为单位")]
        [SerializeField] private float 游戏开始后_不接收插页的时间;
        [SerializeField] private int 游戏开始后_插页开始接收后_跳过几次本该显示的插页;
        [SerializeField] private float 第一次显示插页后_插页显示最小间隔;

        #region Access

        public AdLogicType AdDecisionMethod => 广告逻辑判断方法;
        public AdLogic AdLogic_ChineseVersion => 国内版广告逻辑;
        public AdLogic AdLogic_InternationalVersion => 国际版广告逻辑;

        public bool UseInterstitialMessage => 控制插页显示;
        /// <summary>
        /// Zero or negative inspector values read as 0; for example, -5 gives 0f and 12 gives 12f.
        /// </summary>
        public float InterstitialMessage_StartGameFreeTime => 游戏开始后_不接收插页的时间 > 0 ? 游戏开始后_不接收插页的时间 : 0f;
        /// <summary>
        /// The same clamp applies here, so a negative count such as -2 skips nothing.
        /// </summary>
        public int InterstitialMessage_SkipCount => 游戏开始后_插页开始接收后_跳过几次本该显示的插页 > 0 ? 游戏开始后_插页开始接收后_跳过几次本该显示的插页 : 0;
        public float InterstitialMessage_ShowInterval => 第一次显示插页后_插页显示最小间隔 > 0f ? 第一次显示插页后_插页显示最小间隔 : 0f;

        #endregion

    }
}
