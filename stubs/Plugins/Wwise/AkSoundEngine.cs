// Stand-in for the Wwise Unity integration (AkSoundEngine and its types): no sound; every call succeeds, posted events are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT
{
    AK_Success = 1,
    AK_BankAlreadyLoaded = 73
}

public enum AkPreparationType
{
    Preparation_Load,
    Preparation_Unload
}

[Flags]
public enum AkCallbackType
{
    AK_EndOfEvent = 1
}

public class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}

public class AkInitializer : MonoBehaviour { }

public class AkAudioListener : MonoBehaviour { }

public static class AkSoundEngine
{
    // "event@object" per PostEvent, so tests can see what was played
    public static readonly List<string> s_posted = new List<string>();
    static uint s_playing_id;

    public static AKRESULT AddBasePath(string path)
    {
        return AKRESULT.AK_Success;
    }

    /// <summary>
    /// Every bank succeeds and gets id 1, even one that does not exist, unlike Wwise.
    /// </summary>
    public static AKRESULT LoadBank(string name, int memory_pool_id, out uint bank_id)
    {
        bank_id = 1;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT UnloadBank(string name, IntPtr memory)
    {
        return AKRESULT.AK_Success;
    }

    public static AKRESULT PrepareEvent(AkPreparationType type, string[] events, uint count)
    {
        return AKRESULT.AK_Success;
    }

    /// <summary>
    /// The flags and callback are ignored, so no AK_EndOfEvent callback ever arrives, unlike Wwise.
    /// </summary>
    public static uint PostEvent(string event_name, GameObject obj, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        s_posted.Add(event_name + "@" + (obj != null ? obj.name : "null"));
        return ++s_playing_id;
    }
}
