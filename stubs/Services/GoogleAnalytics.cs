// Stands in for the Google Analytics V4 plug-in (GoogleAnalyticsV4 on the scene's "GAv4" object,
// EventHitBuilder, AppViewHitBuilder): it keeps the hits it is given in `hits` and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    // "event Category/Action/Label/Value" or "screen Name", in the order given.
    public List<string> hits = new List<string>();

    public void LogEvent(EventHitBuilder builder)
    {
        hits.Add("event " + builder.category + "/" + builder.action + "/" + builder.label + "/" + builder.value);
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        hits.Add("screen " + builder.screenName);
    }
}

public class EventHitBuilder
{
    internal string category, action, label;
    internal long value;

    public EventHitBuilder SetEventCategory(string category) { this.category = category; return this; }
    public EventHitBuilder SetEventAction(string action) { this.action = action; return this; }
    public EventHitBuilder SetEventLabel(string label) { this.label = label; return this; }
    public EventHitBuilder SetEventValue(long value) { this.value = value; return this; }
}

public class AppViewHitBuilder
{
    internal string screenName;

    public AppViewHitBuilder SetScreenName(string screenName) { this.screenName = screenName; return this; }
}
