using System;

namespace Ads.Message
{
    /// <summary>
    /// Published once by AdvertisementManager.Initialize; each ad network that appears in
    /// _AdLogic answers through _InitCallback with its ready checks and show actions.
    /// </summary>
    public class InitAdsMessage
    {
        public AdLogic _AdLogic;
        public Action<AdType, AdBasicFunction> _InitCallback;
    }
}
