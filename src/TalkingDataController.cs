/// <summary>
/// Sends named game events to the analytics service.
/// </summary>
public class TalkingDataController
{
    public void OnEvent(string eventId)
    {
        Analytics.AnalyticsService.OnEvent(eventId);
    }
}
