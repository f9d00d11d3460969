namespace Ads
{
    /// <summary>
    /// Published when the remove-ads checkpoint completes; extra banners hide themselves on it.
    /// </summary>
    public class AdRemovedMessage
    {
    }
}
