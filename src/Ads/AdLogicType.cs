namespace Ads
{
    /// <summary>
    /// How AdvertisementManager picks between the Chinese and the international AdLogic.
    /// </summary>
    public enum AdLogicType
    {
        // Chinese version when the device's system language is any Chinese variant.
        BySystemLanguage,
        AlwaysChinese,
        AlwaysInternational,
    }
}
