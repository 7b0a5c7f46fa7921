// Stand-in for Prime31's Google Cloud Messaging plug-in (GoogleCloudMessaging, GoogleCloudMessagingManager events).
// There are no Google Play services here: calls are recorded and every registration fails at once, inside the call.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleCloudMessagingManager
    {
        public static event Action<string> registrationSucceededEvent;
        public static event Action<string> registrationFailedEvent;

        internal static void RegistrationFailed(string error)
        {
            registrationFailedEvent?.Invoke(error);
        }
    }

    public static class GoogleCloudMessaging
    {
        // One entry per call, "method(arg)"
        public static readonly List<string> s_calls = new List<string>();

        public static void checkForNotifications()
        {
            s_calls.Add("checkForNotifications()");
        }

        public static void register(string sender_id)
        {
            s_calls.Add("register(" + sender_id + ")");
            GoogleCloudMessagingManager.RegistrationFailed("no Google Play services");
        }
    }
}
