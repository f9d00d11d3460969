// Analytics service stand-in (game event reporting), written for this build: each
// event is logged with Debug.Log and kept in Events.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public static class AnalyticsService
    {
        public static List<string> Events = new List<string>();

        public static void OnEvent(string eventId)
        {
            lock (Events)
            {
                Events.Add(eventId);
            }
            Debug.Log("Analytics: " + eventId);
        }
    }
}
