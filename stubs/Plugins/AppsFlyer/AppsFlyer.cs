// Stand-in for the AppsFlyer attribution SDK (the game's AppsFlyer.TrackAction): it only records the calls.
using System;
using System.Collections.Generic;

public static class AppsFlyer
{
    // One entry per call, "TrackAction(event)"
    public static readonly List<string> s_calls = new List<string>();

    // Callers pass the game's own MATEvent, which this library can't name: any enum is taken
    public static void TrackAction(Enum mat_event)
    {
        lock (s_calls)
        {
            s_calls.Add("TrackAction(" + mat_event + ")");
        }
    }
}
