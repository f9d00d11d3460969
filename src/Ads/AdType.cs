namespace Ads
{
    /// <summary>
    /// The ad networks the game can register with AdvertisementManager; AdLogic lists them in
    /// priority order per ad slot.
    /// </summary>
    public enum AdType
    {
        Toutiao,
    }
}
