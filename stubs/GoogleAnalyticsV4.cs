// Stand-in for the GoogleAnalyticsV4 analytics SDK (outside code): the GoogleAnalyticsV4 tracker
// component and its EventHitBuilder. Nothing is sent anywhere: each logged event is recorded in
// the stand-in-only static list GoogleAnalyticsV4.loggedEvents (cleared on Host.resetting) and
// printed through Debug.Log.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;
    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string otherTrackingCode;
    public string productName;
    public string bundleIdentifier;

    /// <summary>Stand-in only: every event hit logged by any tracker, in order.</summary>
    public static readonly List<EventHitBuilder> loggedEvents = new List<EventHitBuilder>();

    static GoogleAnalyticsV4()
    {
        Host.resetting += () => loggedEvents.Clear();
    }

    void Awake()
    {
        // The tracker lives for the whole app, across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        loggedEvents.Add(builder);
        Debug.Log("GoogleAnalyticsV4 [" + otherTrackingCode + "]: event category=" + builder.GetEventCategory()
            + " action=" + builder.GetEventAction() + " label=" + builder.GetEventLabel() + " value=" + builder.GetEventValue());
    }
}

public class EventHitBuilder
{
    string eventCategory;
    string eventAction;
    string eventLabel;
    long eventValue;

    public EventHitBuilder SetEventCategory(string category) { eventCategory = category; return this; }
    public EventHitBuilder SetEventAction(string action) { eventAction = action; return this; }
    public EventHitBuilder SetEventLabel(string label) { eventLabel = label; return this; }
    public EventHitBuilder SetEventValue(long value) { eventValue = value; return this; }

    public string GetEventCategory() { return eventCategory; }
    public string GetEventAction() { return eventAction; }
    public string GetEventLabel() { return eventLabel; }
    public long GetEventValue() { return eventValue; }
}
