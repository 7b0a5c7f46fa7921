/*
 * Sends game events to the Kochava tracker when Const.WITH_KOCHAVA is on and, on iPhone, the OS
 * version is above 7. Gem purchase events go as typed purchase events with a fixed USD price per
 * pack. Other events go as custom events named after the enum, with an event_data value. Every
 * event carries the user id from UtilUserData.
 */
using System;



using UnityEngine;



public class KochavaUtil : MonoBehaviour {

    private string IAP_EVENT_NAME = "IAP PURCHASE";

    public static void TrackAction(MATEvent mat_event)

    {

        // Both TrackAction overloads share this gate: first the flag, then the iOS version check.
        if (!Const.WITH_KOCHAVA)

            return;


        if (Application.platform == RuntimePlatform.IPhonePlayer)

        {

            int os_version = Util.GetiOSVersion();

            if (os_version <= 7)

                return;

        }


        Debug.Log("kochava mat_event: " + mat_event);


        string kochava_eventvalue = string.Empty;

        string kochava_eventname = mat_event.ToString();


        // Purchases use the typed event named "IAP PURCHASE" with a price from GetPurchasePrice;
        // the enum name is used only for the other events.
        if (IsPurchaseEvent(mat_event))

        {

            var activationEvent = new Kochava.Event(Kochava.EventType.Purchase);

            activationEvent.price = GetPurchasePrice(mat_event);

            activationEvent.currency = "USD";

            activationEvent.name = "IAP PURCHASE";



            FillUseIdParam( ref activationEvent);



            Kochava.Tracker.SendEvent(activationEvent);

        }

        else 

        {

            kochava_eventvalue = GetEventValue(mat_event);

            SendEvent(kochava_eventname, kochava_eventvalue); 

        }


        return;

    }



    public static void TrackAction(string event_name, string event_value)

    {

        if (!Const.WITH_KOCHAVA)

            return;


        if (Application.platform == RuntimePlatform.IPhonePlayer)

        {

            int os_version = Util.GetiOSVersion();

            if (os_version <= 7)

                return;

        }


        SendEvent(event_name, event_value);


        return;

    }



    public static string GetKochavaDid()

    {


        // There is no WITH_KOCHAVA check here; on iPhone with OS 7 or lower, a fixed text is
        // returned instead of asking the tracker.
        if (Application.platform == RuntimePlatform.IPhonePlayer)

        {

            int os_version = Util.GetiOSVersion();

            if (os_version <= 7)

                return "no-kochava-id";

        }



        return Kochava.Tracker.GetDeviceId();

        }


    internal static bool IsPurchaseEvent(MATEvent mat_event)

    {

        bool ret = false;

        // Exactly the seven BUY_*_GEMS cases count as purchases; every other event takes the
        // custom-event path.
        switch (mat_event) {

        case MATEvent.BUY_50_GEMS:

        case MATEvent.BUY_100_GEMS:

        case MATEvent.BUY_240_GEMS:

        case MATEvent.BUY_375_GEMS:

        case MATEvent.BUY_665_GEMS:

        case MATEvent.BUY_1600_GEMS:

        case MATEvent.BUY_10_GEMS:

            ret = true;

            break;

        }

        return ret;

    }


    static string GetEventValue(MATEvent mat_event)

    {

        String event_string = string.Empty;

        // Only OPEN_GAME has a value; the listed events and any unlisted ones alike send an empty
        // string.
        switch (mat_event)

        {

        case MATEvent.FINISH_FIRST_GUIDE_STAGE:

        case MATEvent.FINISH_ACADEMY_GUIDE_STAGE:

        case MATEvent.FINISH_MILITARY_GUIDE_STAGE:

        case MATEvent.FINISH_HERO_HALL_GUIDE_STAGE:

        case MATEvent.FINISH_LEVEL_UP_KING_SKILL_GUIDE_STAGE:

        case MATEvent.FINISH_OCCUPY_RESOURCE:

        case MATEvent.FINISH_ASSIGN_HERO_SKILL:

        case MATEvent.FINISH_ALL_GUIDE_STAGE:

        case MATEvent.CASTLE_6:

        case MATEvent.CASTLE_9:

        case MATEvent.CASTLE_14:

        case MATEvent.CASTLE_20:

        case MATEvent.CASTLE_25:

            event_string = string.Empty;

            break;



        case MATEvent.OPEN_GAME:

            event_string = "open_game";

            break;



        case MATEvent.DAILY_FIRST_OPEN:

            event_string = string.Empty;

            break;

        }



        return event_string;

    }



    static float GetPurchasePrice(MATEvent mat_event)

    {

        float ret = 0;

        // Example: BUY_240_GEMS sends 19.99 USD. The 0.99 default is reached only by events
        // IsPurchaseEvent rejects, which TrackAction never passes here.
        switch (mat_event)

        {

            case MATEvent.BUY_10_GEMS:

                ret = 0.99f;

                break;

            case MATEvent.BUY_50_GEMS:

                ret = 4.99f;

                break;

            case MATEvent.BUY_100_GEMS:

                ret = 9.99f;

                break;

            case MATEvent.BUY_240_GEMS:

                ret = 19.99f;

                break;

            case MATEvent.BUY_375_GEMS:

                ret = 29.99f;

                break;

            case MATEvent.BUY_665_GEMS:

                ret = 49.99f;

                break;

            case MATEvent.BUY_1600_GEMS:

                ret = 99.99f;

                break;

            default:

                ret = 0.99f;

                break;

        }

        return ret;

    }



    static void FillUseIdParam(ref Kochava.Event kochave_event)

    {

        // The user id is converted with ToString, so it is sent as text.
        kochave_event.userId = UtilUserData.GetUserId().ToString();

    }




    static void SendEvent(string event_name, string event_data)

    {

        var activationEvent = new Kochava.Event(event_name);

        // The value goes under the custom key "event_data", even when it is empty.
        activationEvent.SetCustomValue("event_data", event_data);


        FillUseIdParam(ref activationEvent);



        Kochava.Tracker.SendEvent(activationEvent);

    }


}
