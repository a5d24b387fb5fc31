// Stand-in for the analytics service behind VKAnalytics: events are kept in memory (and logged), not sent.
using System.Collections.Generic;
using UnityEngine;

public static class AnalyticsService
{
    public static readonly List<string> events = new List<string>();
    public static bool initialized;

    public static void Init() { initialized = true; }

    public static void LogEvent(string name, string parameter = null, string value = null)
    {
        string e = parameter == null ? name : name + " " + parameter + "=" + value;
        lock (events) events.Add(e);
        Debug.Log("Analytics " + e);
    }
}
