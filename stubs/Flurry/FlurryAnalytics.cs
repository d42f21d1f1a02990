// Stand-in for the Flurry analytics plugin (a service, not rebuilt): nothing is sent anywhere; every
// call is recorded in `logged`, for the host to read.
using System.Collections.Generic;

public class FlurryAnalytics
{
    /// <summary>One recorded call: LogEvent, LogTimedEvent or EndTimedEvent, the event and its parameters (null when none).</summary>
    public class Entry
    {
        public string call;
        public string eventId;
        public Dictionary<string, string> parameters;
        public bool timed;
    }

    static readonly FlurryAnalytics instance = new FlurryAnalytics();
    public static FlurryAnalytics Instance() => instance;

    /// <summary>Stand-in only: every call, oldest first.</summary>
    public readonly List<Entry> logged = new List<Entry>();

    void Add(string call, string eventId, Dictionary<string, string> parameters, bool timed)
        => logged.Add(new Entry { call = call, eventId = eventId, parameters = parameters == null ? null : new Dictionary<string, string>(parameters), timed = timed });

    public void LogEvent(string eventId) => Add("LogEvent", eventId, null, false);
    public void LogEvent(string eventId, Dictionary<string, string> parameters, bool timed) => Add("LogEvent", eventId, parameters, timed);
    public void LogTimedEvent(string eventId) => Add("LogTimedEvent", eventId, null, true);
    public void LogTimedEvent(string eventId, Dictionary<string, string> parameters) => Add("LogTimedEvent", eventId, parameters, true);
    public void EndTimedEvent(string eventId) => Add("EndTimedEvent", eventId, null, true);
    public void EndTimedEvent(string eventId, Dictionary<string, string> parameters) => Add("EndTimedEvent", eventId, parameters, true);
}
