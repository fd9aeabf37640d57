// Stand-in for Unity Analytics (UnityEngine.Analytics): each event is written to the log.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0 }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Debug.Log("Analytics: " + customEventName);
            return AnalyticsResult.Ok;
        }
    }
}
