// Stand-in for the Flurry/Facebook analytics wrapper FlurryStat: it only records the calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public static class FlurryStat
{
    // One entry per call, "Method(arg1,arg2,...)", so tests can see what was reported.
    public static readonly List<string> s_calls = new List<string>();

    static void Record(string method, params object[] args)
    {
        lock (s_calls)
        {
            s_calls.Add(method + "(" + string.Join(",", args) + ")");
        }
    }

    public static void InitFacebook() { Record("InitFacebook"); }

    // Callers pass the game's own MATEvent, which this library can't name: any enum is taken
    public static void TrackFacebookEvent(Enum mat_event) { Record("TrackFacebookEvent", mat_event); }
    public static void TrackFacebookEvent(string event_name, float value) { Record("TrackFacebookEvent", event_name, value); }

    public static void LogPurchase(float amount, string currency, Dictionary<string, object> parameters)
    {
        Record("LogPurchase", amount.ToString(CultureInfo.InvariantCulture), currency, string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value)));
    }
}
