// Stand-in for the Kochava attribution SDK (Kochava.Event, Kochava.EventType, Kochava.Tracker): events are only recorded.
using System.Collections.Generic;

public static class Kochava
{
    public enum EventType
    {
        Purchase,
    }

    public class Event
    {
        public string name;
        public float price;
        public string currency;
        public string userId;
        public readonly Dictionary<string, string> custom = new Dictionary<string, string>();

        public Event(EventType type)
        {
            name = type.ToString();
        }

        public Event(string event_name)
        {
            name = event_name;
        }

        public void SetCustomValue(string key, string value)
        {
            custom[key] = value;
        }
    }

    public static class Tracker
    {
        // Every event sent, in order
        public static readonly List<Event> s_sent = new List<Event>();

        public static void SendEvent(Event e)
        {
            lock (s_sent)
            {
                s_sent.Add(e);
            }
        }

        // No Kochava service here, so no device id
        public static string GetDeviceId()
        {
            return string.Empty;
        }
    }
}
