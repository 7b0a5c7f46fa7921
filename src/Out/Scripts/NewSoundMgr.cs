/*
 * Wraps the Wwise sound engine so that sounds can be played and stopped by name. Init attaches a
 * listener and an initializer to the manager object, registers the bank base path and reloads the
 * "events" bank. Play adds the PLAY_ prefix to the name, prepares the event, records it in a
 * bounded pool and in a playing list, and posts it with a callback. Stop posts the STOP_ event
 * only while the matching PLAY_ name is still listed. The callback drops names from the playing
 * list, and the pool evicts and unprepares only names that are no longer listed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewSoundManager
{
    /// <summary>
    /// Created in Init with capacity 15. Eviction first asks CheckCanRemove, then calls
    /// UnloadEvent.
    /// </summary>
    private static ObjectPool<string, string> s_music_pool;
    private const string m_prefix_play = "PLAY_";
    private const string m_prefix_stop = "STOP_";

    /// <summary>
    /// Holds PLAY_ event names that were posted and not yet cleared by EventCallBack. Stop, pool
    /// eviction and the callback all share it.
    /// </summary>
    private static List<string> s_playing_list = new List<string>();
    private static SoundHelper s_helper = null;
    private static AkInitializer s_initial = null;
    private static GameObject s_manager = null;
    private static bool s_has_init = false;

    public NewSoundManager()
    {
    }

    public static void Init()
    {
        // Setup runs only until a bank load succeeds. A failed load leaves s_has_init false, so
        // the next Play retries the whole setup, including a new pool.
        if (s_has_init == false && Const.USE_WWISE == true)
        {
            s_music_pool = new ObjectPool<string, string>(15);
            s_music_pool.HandleRemove = UnloadEvent;
            s_music_pool.CanRemove = CheckCanRemove;
            s_manager = Manager.GetManagerObj();
            if (s_manager.GetComponent<AkAudioListener>() == null)
            {
                s_manager.AddComponent<AkAudioListener>();
            }
            // Keeps a retried or repeated Init from adding a second AkInitializer.
            if (s_initial == null)
            {
                s_initial = s_manager.AddComponent<AkInitializer>();
            }
            s_playing_list.Clear();
            string bankPath = GetSoundBankPath();
            AKRESULT result = AkSoundEngine.AddBasePath(bankPath);
            Debug.LogError("soundbank path: " + bankPath + "; AddBasePath:" + result);
            uint bankId = 0;
            // The bank is unloaded first so that a repeated Init reloads it fresh. This result is
            // only logged.
            result = AkSoundEngine.UnloadBank("events", IntPtr.Zero);
            Debug.LogError("\'events\' soundbank unload :" + result);
            result = AkSoundEngine.LoadBank("events", -1, out bankId);
            Debug.LogError("\'events\' soundbank load :" + result);
            // AK_BankAlreadyLoaded also counts as a successful load.
            if (result != AKRESULT.AK_Success && result != AKRESULT.AK_BankAlreadyLoaded)
            {
                s_has_init = false;
            }
            else
            {
                s_has_init = true;
            }
        }
    }

    /// <summary>
    /// Only clears the flag, so the next Play or Init runs setup again.
    /// </summary>
    public static void UnInit()
    {
        s_has_init = false;
    }

    public static bool Play(string sound_name)
    {
        // Called on every Play. After a successful setup it does nothing.
        Init();
        if (!Const.USE_WWISE)
        {
            return false;
        }
        string playEvent = m_prefix_play + sound_name;
        RecordEvent(playEvent);
        AKRESULT result = AkSoundEngine.PrepareEvent(AkPreparationType.Preparation_Load, new string[]
        {
            playEvent
        }, 1);
        if (result != AKRESULT.AK_Success)
        {
            Debug.LogWarning(playEvent + " prepare ret:" + result);
            return false;
        }
        AkCallbackManager.EventCallback callback = EventCallBack;
        // The cookie is the PLAY_ name, which EventCallBack uses to drop the entry from
        // s_playing_list.
        AkSoundEngine.PostEvent(playEvent, s_manager, 1, callback, playEvent);
        return true;
    }

    public static void Stop(string sound_name)
    {
        string playEvent = m_prefix_play + sound_name;
        string stopEvent = m_prefix_stop + sound_name;
        if (s_playing_list.Contains(playEvent))
        {
            AkCallbackManager.EventCallback callback = EventCallBack;
            // The cookie is the PLAY_ name, not the STOP_ name, so the callback clears the play
            // entry.
            AkSoundEngine.PostEvent(stopEvent, s_manager, 1, callback, playEvent);
        }
    }

    private static void RecordEvent(string event_name)
    {
        string pooled = null;
        // The pool uses the event name as both key and value, and adds it only when not already
        // pooled.
        if (!s_music_pool.GetObject(event_name, ref pooled))
        {
            s_music_pool.AddObject(event_name, event_name, string.Empty);
        }
        if (!s_playing_list.Contains(event_name))
        {
            s_playing_list.Add(event_name);
        }
    }

    private static void UnloadEvent(string event_name, string audio)
    {
        AKRESULT result = AkSoundEngine.PrepareEvent(AkPreparationType.Preparation_Unload, new string[]
        {
            event_name
        }, 1);
        if (result != AKRESULT.AK_Success)
        {
            Debug.LogWarning(event_name + "unprepare ret:" + result);
        }
    }

    private static bool CheckCanRemove(string event_name, string audio)
    {
        // An event may leave the pool only once it is no longer listed as playing.
        return !s_playing_list.Contains(event_name);
    }

    private static void EventCallBack(object in_cookie, AkCallbackType type, object in_info)
    {
        string eventName = in_cookie.ToString();
        if (s_playing_list.Contains(eventName))
        {
            s_playing_list.Remove(eventName);
        }
    }

    private static string GetSoundBankPath()
    {
        // Appends "audio" straight onto the asset path, with no separator added here.
        return AssetUpdateManager.GetAssetPath() + "audio";
    }
}

/// <summary>
/// String constants naming pool categories. This file does not use them.
/// </summary>
public class POOL_TYPE
{
    public const string View = "View";
    public const string Prefab = "Prefab";
    public const string Effect = "Effect";
    public const string Charactor = "Charactor";
    public const string Scene = "Scene";
    public const string BattleScene = "BattleScene";
    public const string Texture = "Texture";
    public const string SLGCharactor = "SLGCharactor";
    public const string Atlas = "Atlas";
    public const string Music = "Music";
    public const string Character_Sketch = "CharSketch";
    public const string Materials = "Materials";

    public POOL_TYPE()
    {
    }
}
