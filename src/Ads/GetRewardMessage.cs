namespace Ads.Message
{
    /// <summary>
    /// Published by an ad network when a rewarded video's reward is verified.
    /// </summary>
    public class GetRewardMessage
    {
    }
}
