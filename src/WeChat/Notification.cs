/*
 * Registers the device for Google Cloud Messaging through Prime31 and hands the resulting
 * registration id to a caller. ServerNotification hooks the success and failure events once,
 * starts a registration and runs a coroutine on a NotiHelper attached to the manager object. The
 * coroutine checks every 0.1 seconds until an id arrives or failure is flagged, then passes the id
 * to the callback and destroys the helper.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationUtil
{
	private static int m_badge_num = 0;
	public static void Notification(long time, string str_notify, string alertAction = "")
	{
	}

	public static void ResetBadgeNumber()
	{
	}

	public static void ResetBadgeCount()
	{
		m_badge_num = 0;
	}

    static string m_register_id = string.Empty;
	static NotiHelper notiHelper = null;
	/// <summary>
	/// Keeps later calls from adding the event handlers again.
	/// </summary>
	static bool m_has_init_cbk = false;
	static bool m_register_failed = false;
	public static void ServerNotification(Action<string> TokenCallback)
	{
		if(!m_has_init_cbk)
		{
            Prime31.GoogleCloudMessagingManager.registrationSucceededEvent += registrationSucceededEvent;
            Prime31.GoogleCloudMessagingManager.registrationFailedEvent += registrationFailedEvent;
            Prime31.GoogleCloudMessaging.checkForNotifications();	
            m_has_init_cbk = true;
		}
		// Cleared before each attempt so an earlier failure does not end the new wait at once.
		m_register_failed = false;
		Prime31.GoogleCloudMessaging.register("YOUR_GCM_SENDER_ID");

        // Reused when present; a new one is added after the coroutine has destroyed the last.
        if (notiHelper == null)
        {
            notiHelper = Manager.GetManagerObj().AddComponent<NotiHelper>();
        }
        

		notiHelper.StartCoroutine(GetAndSendNotiToken(TokenCallback));
	}

    static void registrationSucceededEvent(string registrationId)
    {
        Debug.Log("registrationSucceededEvent: " + registrationId);
        m_register_id = registrationId;

    }


    static void registrationFailedEvent(string error)
    {
		Debug.Log("registrationFailedEvent: " + error);
		m_register_failed = true;
    }

	static IEnumerator GetAndSendNotiToken(Action<string> TokenCallback)
	{
        // On failure the callback gets the stored id, which stays empty unless an earlier
        // registration succeeded.
        while (m_register_id == string.Empty && !m_register_failed)
		{
			yield return new WaitForSeconds(0.1f);
		}

		TokenCallback(m_register_id);
		UnityEngine.Object.Destroy(notiHelper);
	}
}

/// <summary>
/// Empty component used only to host the coroutine.
/// </summary>
public class NotiHelper : MonoBehaviour
{
}
