/*
 * Boots the game and reboots it on demand. Start applies display and frame settings and runs
 * StartNow, which configures Bugly crash reporting and logging, initialises config, managers and
 * the help SDK, registers the system reload message, then broadcasts either game_load or, on a
 * non-release build's first start, the AMeau open action. Reload tears down the Lua runtime and
 * some objects and calls Start again; OnApplicationPause triggers it after a long pause outside a
 * game.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;
using Debuger = SimpleFramework.Debuger;

/// <summary>
/// 开始
/// </summary>
public class GameMain : MonoBehaviour {

	private long m_pause_time = TimerManager.UnixTime();
    void Awake() {
    }
    
    void Start() {		
		if (TelnoNex.IsLowProfileDevice() && Application.platform == RuntimePlatform.Android) {
            // Keeps the aspect ratio at 90% width, e.g. 1920x1080 becomes 1728x972.
            int width = (int)(Screen.currentResolution.width * 0.9f);
			int height = Screen.currentResolution.height * width / Screen.currentResolution.width;
            Screen.SetResolution(width, height, true);
        }

        Application.targetFrameRate = 30;        
        RenderSettings.fog = false;
        Const.IS_VERSION_NEW = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;        
        StopCoroutine("StartNow");
        StartCoroutine("StartNow");
    }       

	/// <summary>
	/// Has no yield before its end, so StartCoroutine runs the whole body at once inside Start.
	/// </summary>
	IEnumerator StartNow () {
		Const.SetContent ();

		BuglyAgent.ConfigDebugMode (!Const.IS_RELEASE);
		if (!Const.IS_RELEASE) {
			BuglyAgent.ConfigAutoQuitApplication(true);
		}
		BuglyAgent.ConfigDefault ("Bugly", Const.CLIENT_AD_VERSION.ToString (), TelnoNex.GetDeviceId(), 0);
		BuglyAgent.ConfigAutoReportLogLevel (LogSeverity.LogException);
		BuglyAgent.InitWithAppId(Const.BUGLY_APP_ID);
		BuglyAgent.EnableExceptionHandler ();
		FlurryStat.InitFacebook ();

		LogManager.CBLog (CB_LOG_TYPE.LOADING,"sdk_init", null, true,true);
		Debuger.s_logerror_close = Const.LOG_CLOSE;
		Debuger.s_logwarning_close = Const.LOG_CLOSE;
		Debuger.s_log_close = Const.LOG_CLOSE;

		ConfigUtil.Init ();
		Manager.Init ();
		AIHelpUtil.InitAIHelp();
		if (Const.IS_VERSION_NEW) {
			MsgManager.AddListener(MsgHelper.Action("system", "reload"), new Callback(Reload));
		}
		
		GameStartLoad ();
		
		yield break;
	}

    void GameStartLoad() {
        if (!Const.IS_RELEASE) {
            // In non-release builds the first start opens AMeau; GAME_INIT_FINISH then makes later
            // starts, including after Reload, send game_load as release builds always do.
            if (Const.GAME_INIT_FINISH) {
                MsgManager.Broadcast("system:game_load", new Hashtable());
            } else {
                Const.GAME_INIT_FINISH = true;
                MsgManager.Broadcast(MsgHelper.Action("AMeau", "action_open"), null);
            }
        } else {
            MsgManager.Broadcast("system:game_load", new Hashtable());
        }
    }

	void OnApplicationPause(bool pause) {
        if (pause) {
			m_pause_time = TimerManager.UnixTime();
        } else {
			NotificationUtil.ResetBadgeNumber(); 
			// Measured in TimerManager.UnixTime units; resuming reloads only beyond
			// Const.RELOAD_INTERVAL and while Const.IS_IN_GAME is false.
			long offsetTime = TimerManager.UnixTime() - m_pause_time;
			if(offsetTime > Const.RELOAD_INTERVAL && !Const.IS_IN_GAME)
				Reload();
        }
    }

    void OnApplicationQuit() {
        GameUtil.IsPlaying = false;
    }
    
	public void Reload() {
        GameObject go = GameObject.Find ("Game");
		LuaManager lm = go.GetComponent<LuaManager>();
        if (lm != null)
        {
            lm.UnInit();
            // LuaLooper is taken from this object, while the LuaManager comes from the object
            // named Game.
            Destroy(GetComponent<LuaLooper>());
            Destroy(lm);
        }

		ConfigUtil.Init ();
		Manager.UnInit ();
		LYMapUtil.UnInit ();

        GameObject logManager = GameObject.Find("LogManager");
        if (logManager != null)
        {
            Destroy(logManager);
        }

        GameObject rewardRoot = GameObject.Find("reward_root");
        if (rewardRoot != null)
        {
            Destroy(rewardRoot);
        }
		
		// Re-runs all of Start's setup, registering the reload listener again.
		Start ();
	}
}
