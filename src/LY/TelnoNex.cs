/*
 * Collects static helpers that game code, including Lua, calls for logging, MD5 hashing, storage
 * paths, device information, bracketed name parameters, animation timing, web views, JSON event
 * parsing, analytics, device tiers and mesh baking. Most methods forward their arguments unchanged
 * to another manager or utility. Several instead wrap their arguments in a Hashtable and broadcast
 * it through MsgManager under an action built by MsgHelper.Action. The mesh-baker helpers first
 * queue adds and deletes on an MB3_MeshBaker, and MeshBakerApply then rebuilds the combined mesh.
 * The only shared state is the static queue used by GetTransAllNodeCount and the lazily cached
 * shadow shader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using DigitalOpus.MB.Core;
using UnityEngine;

public class TelnoNex
{
	#region Log相关
	/// <summary>
	/// Prefixes each log line with the real seconds since startup, which ignore Time.timeScale,
	/// followed by '&gt;'. For example, a message "ok" logged at 12.5 s is written as "12.5&gt;ok".
	/// </summary>
	private static string LogPre()
	{
		return Time.realtimeSinceStartup + ">";
	}

	public static void Log(object log)
	{
		Debug.Log(LogPre() + log);
	}

	/// <summary>
	/// 操作记录
	/// </summary>
	public static void OperateLog(string content)
	{
		LogUtil.OperateLog(content);
	}

	public static void LogWarning(object log)
	{
		Debug.LogWarning(LogPre() + log);
	}

	public static void LogError(object log)
	{
		Debug.LogError(LogPre() + log);
	}

	/// <summary>
	/// Passes all five arguments unchanged to LogManager.CBLog. The optional ones default to a null
	/// param_content, immediate false and only_did false.
	/// </summary>
	public static void CBLog(string cb_type,string log,string param_content = null,bool immediate = false,bool only_did = false)
	{
		LogManager.CBLog(cb_type,log,param_content,immediate,only_did);
	}

	public static void Assert(bool condition, object log)
	{
        ;
	}
    #endregion

    #region Bugly
    /// <summary>
    /// Writes str through BuglyAgent.PrintLog at warning severity, whatever the content.
    /// </summary>
    public static void BuglyLog(string str)
    {
        BuglyAgent.PrintLog(LogSeverity.LogWarning, str);
    }
    #endregion

    public static void DoFile(string file_name)
	{
		Manager.GameLua.DoFile(file_name);
	}
	
	// 获取md5码
	public static string GetMd5(byte[] md5_object)
	{
		// Hashes the whole array in one pass and renders the hash as lowercase hex. MD5 always
		// gives 16 bytes, so the result is always 32 characters long.
		MD5 md5 = MD5.Create();
        byte[] hash = md5.ComputeHash(md5_object);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // "x2" pads each byte to two digits, so 0x05 becomes "05" rather than "5" and the
            // string length stays fixed.
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    //获得文件整体的md5
    public static string GetFileMd5(string fileName)
    {
        // FileMode.Open throws if the file does not exist. The opened stream is handed to
        // GetStreamMd5, which closes it. Any failure is rethrown as a plain Exception that carries
        // only the original message.
        try
        {
            FileStream file = new FileStream(fileName, FileMode.Open);
            MD5 md5 = new MD5CryptoServiceProvider();
            return GetStreamMd5(file);
        }
        catch (Exception ex)
        {
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }

    /// <summary>
    /// Hashes from the stream's current position to its end. The stream is closed and disposed
    /// here, so the caller must not use it afterwards.
    /// </summary>
    public static string GetStreamMd5(System.IO.Stream stream)
    {
        try
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(stream);
            stream.Close();
            stream.Dispose();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }
    #region 文件加载
    // 模拟数据的路径
    public static string GetEditorDataTestPath()
    {
        // Points at byte test data under the project's Assets folder, so it only resolves to real
        // files when running in the editor.
        return Application.dataPath + "/ResourceDev/TestData/ByteData/";
    }

    /// <summary>
    /// 获取首包数据目录路径
    /// </summary>
    /// <returns></returns>
    public static string GetStreamassetPath()
    {
        // Unlike GetPersistentDataPath below, this returns the path without a trailing slash.
        // Callers must add the separator themselves.
        return Application.streamingAssetsPath;
    }

    //数据目录（Documents目录）
    public static string GetPersistentDataPath()
    {
        // The trailing '/' lets callers append a file name directly.
        return Application.persistentDataPath + "/";
    }
    public static string GetProtocolPath()
    {		
		// Builds the "ProtocolData/" folder under Util.GetPersistentDataPath() and creates it when
		// missing, so callers can write into it straight away.
		string path = Util.GetPersistentDataPath() + "ProtocolData/";
		
		if(!Directory.Exists(path))            
			CFileUtil.CreateDirectory(path);
		
		
		return path;
    }
    #endregion

    public static string GetDeviceId()
    {
		// GetAdvertiseId returns this same value, so the device id and the advertising id are
		// always identical.
		return AndroidSetting.GetIdfa();
	}

	//返回广告ID
	public static string GetAdvertiseId()
	{
		return GetDeviceId();
	}
	public static string GetDevice()
	{
		// Normalizes the model name into one URL-safe token. For example, "Model X,rev2" keeps
		// only "Model X", turns the space into an underscore to give "Model_X", and is then
		// escaped. An empty model becomes "none".
		string device = SystemInfo.deviceModel;
		if (device == string.Empty)
		{
			device = "none";
		}
		// Split always yields at least one element, so [0] does not throw even when there is no
		// comma.
		device = device.Split(',')[0];
		device = device.Replace(" ", "_");
		device = device.Replace("\n", "_");
		return WWW.EscapeURL(device);
	}

	public static bool IsiPhoneX()
	{
		return false;
	}

	//判断是否为高屏(长宽比大于2.164)
	public static bool IsHighScreen()
	{
		// Both sides are floats so the division is not an integer one. For example, 2436x1125
		// gives about 2.165, which counts as high, while 1920x1080 gives about 1.78. Any portrait
		// resolution gives a ratio below 1 and so returns false.
		float w = Screen.width;
		float h = Screen.height;
		return ( w / h > 2.164f );
	}

	public static int IPhoneXAdaptHeight()
	{
		return 60;
	}

	public static string GetOS()
	{
		// Uses the same normalization as GetDevice but without cutting at a comma. Spaces and
		// newlines become underscores before URL escaping.
		string os = SystemInfo.operatingSystem;
		if (os == string.Empty)
		{
			os = "none";
		}
		os = os.Replace(" ", "_");
        os = os.Replace("\n", "_");
		return WWW.EscapeURL(os);
	}

	public static int GetiOSVersion()
	{
		int version = 0;
		return version;
	}

	//获取键盘高度
	public static float GetKeyboardHeight()
	{
		// Both mobile platforms ask PluginMsgHandler for the live keyboard height. Every other
		// platform, the editor included, gets a fixed 300.
		if(Application.platform == RuntimePlatform.Android)
			return PluginMsgHandler.getInst().GetCurrentKeyboardHeight();
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
			return PluginMsgHandler.getInst().GetCurrentKeyboardHeight();

		return 300;
	}

	public static string GetClientActionId(long user_id,long client_seq,long client_offset)
	{
		// Places user_id in the upper 32 bits, then adds the sequence number, the offset and
		// 4,000,000,000. For example, user 1 with sequence 5 and offset 0 gives 4294967296 +
		// 4000000000 + 5 = 8294967301. The arithmetic is unchecked long math, so a user_id of 2^31
		// or more wraps.
		return ( 4000000000L + ( user_id << 32 ) + client_seq + client_offset).ToString();
	}

    // 带括号
    [LuaInterface.NoToLua]
    public static string AddParam(object val)
    {
        // A null value adds nothing, and any other value is wrapped in square brackets, so 5
        // becomes "[5]".
        if (val == null)
        {
            return string.Empty;
        }

        return "[" + val.ToString() + "]";
    }

    [LuaInterface.NoToLua]
    public static string AddParamList(object[] list)
    {
        if (list == null)
        {
            return string.Empty;
        }

        // Concatenates each element's bracketed form. For example, {1, null, "a"} gives "[1][a]".
        // A null or empty array gives an empty string.
        string content = string.Empty;
        for (int i = 0, max = list.Length; i < max; i++)
        {
            content += AddParam(list[i]);
        }

        return content;
    }
    // 移除前后括号
    [LuaInterface.NoToLua]
    public static void RemoveParamList(Transform trans)
    {
        // Cuts everything from the first '[' to the last ']' inclusive, so "btn[1][2]" becomes
        // "btn". When there is no ']', or it comes before the first '[', the name is written back
        // unchanged.
        string name = trans.name;
        int index = name.IndexOf('[');
        int lastIndex = name.LastIndexOf(']');
        if (lastIndex > index)
        {
            name = name.Remove(index, lastIndex - index + 1);
        }
        trans.name = name;
    }

    [LuaInterface.NoToLua]
    public static string[] GetParamList(string name)
    {
        List<string> list = new List<string>();

        if (string.IsNullOrEmpty(name))
        {
            return list.ToArray();
        }

        // Scans left to right. A '[' marks where the content starts and a ']' marks where it ends,
        // and the text between is collected whenever end lies past start. For example, "a[1][xy]"
        // yields {"1","xy"}. Empty brackets "[]" give start equal to end and are skipped.
        int begin = 0;
        int end = 0;
        for (int i = 0; i < name.Length; i++)
        {
            if (name[i] == '[')
            {
                begin = i + 1;

                // 如果括号后面已经没有字符串了便返回
                if (begin >= name.Length)
                {
                    break;
                }
            }

            if (name[i] == ']')
            {
                end = i;
            }

            if (name[i] == ']' && begin < end)
            {
                string content = name.Substring(begin, end - begin);
                list.Add(content);
            }
        }

        return list.ToArray();
    }
    /// <summary>
    /// 改转场 给可能控制场景中摄像机的Animator 重新从该动作开始
    /// </summary>
    /// <param name="parent"></param>
    public static void ReStartAnimtor(Transform parent)
    {
        if (parent != null)
        {
            // Includes inactive children. Each Animator replays its current layer-0 state from
            // normalized time 0. A null parent does nothing.
            Animator[] animators = parent.GetComponentsInChildren<Animator>(true);
            foreach (var item in animators)
            {
                item.Play(item.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 0);
            }
        }
    }

    /// <summary>
    /// 获取转场中播放时间最长的 动作时间
    /// </summary>
    /// <param name="parent"></param>
    /// <returns></returns>
    public static float GetAnimtorLength(Transform parent)
    {
        // Returns the longest duration among each Animator's current layer-0 state and each
        // emitting, non-looping ParticleSystem. Looping systems are ignored, and a null or empty
        // parent gives 0.
        float length = 0.0f;
        if (parent != null)
        {
            Animator[] animators = parent.GetComponentsInChildren<Animator>(true);
            foreach (var item in animators)
            {
                length = Mathf.Max(length, item.GetCurrentAnimatorStateInfo(0).length);
                
            }
            //检测粒子播放时间,最后消失粒子部分特效控制器可能不会挂Animator
            ParticleSystem[] systems = parent.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var item in systems)
            {
                if (item.enableEmission && !item.loop)
                {
					float l =0.0f;
					// With no emission rate, a system's span is its start delay plus one particle
					// lifetime. Otherwise it is the delay plus the longer of duration and
					// lifetime. For example, a delay of 0.5, a duration of 2 and a lifetime of 3
					// give 3.5.
					if(item.emissionRate<=0)
                	{
						l =item.startDelay+item.startLifetime;
					}
					else
					{
                    	l = item.startDelay+Mathf.Max(item.duration,item.startLifetime);
					}
	                length = Mathf.Max(length, l);
                }
            }
        }
        return length;
    }

    public static void Quit()
    {
        // The exception handler is unregistered before ExportFunction.SafeExit runs, so it no
        // longer receives exceptions raised during the exit.
        Debug.LogError("Quit Game!");
        BuglyAgent._UnregisterExceptionHandler();
        ExportFunction.SafeExit();
    }

    /// <summary>
    /// DO NOT call Encrypt more than once on the source string
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string EncryptString(string str)
    {
        // Encryption and decryption are both delegated unchanged to ExternalLib, and DecryptString
        // below is the counterpart.
        return ExternalLib.EncryptString(str);
    }

    public static string DecryptString(string str)
    {
        return ExternalLib.DecryptString(str);
    }

    public static bool RegexIsMatch(string str, string regex)
    {
        // The pattern is compiled with default options on every call, and an invalid pattern
        // throws ArgumentException. Without ^ and $ anchors, a match anywhere inside str counts.
        var is_match = Regex.IsMatch(str, regex);
        return is_match;
    }

    public static void UpdateAccount(string email, string password, string rid, long register_time)
    {
        AccountUtil.UpdateAccount(email, password, rid, register_time);
    }

    /// <summary>
    /// 替换url中的'{'和'}'为"%7B"和"%7D"
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string StringToUri(string value)
    {
        // Uri.EscapeUriString escapes more than braces. Spaces become %20, for instance, while
        // reserved characters such as '/', '?' and '&' are kept.
        return Uri.EscapeUriString(value);
    }

    public static UniWebView GetUniWebView(GameObject gameObject, Transform top_trans, Transform bottom_trans, string url, Action<string, string> recei_callback, Action<bool, string> complete_callback, Action<UniWebView> should_close_callback)
    {
        // The component is reused if one already exists. Its handlers and the "help" scheme are
        // attached only when it is first added, so the callbacks passed on later calls are not
        // attached. The insets, the URL and the load are applied on every call.
        UniWebView uni_webview = gameObject.GetComponent<UniWebView>();
        if (uni_webview == null)
        {
            uni_webview = gameObject.AddComponent<UniWebView>();

            uni_webview.OnReceivedMessage += delegate (UniWebView webView, UniWebViewMessage message) 
            {
                string param_str = string.Empty;
                if (string.Equals(message.path, "jump"))
                {
                    string cb_type = string.Empty;
                    if (message.args.ContainsKey("key"))
                    {
                        param_str = WWW.UnEscapeURL(message.args["key"]);
                    }
                }
                else if (string.Equals(message.path, "open_url"))
                {
                    if (message.args.ContainsKey("key"))
                    {
                        param_str = Uri.UnescapeDataString(message.args["key"]);
                    }
                }
                
                if (recei_callback != null)
                {
                    recei_callback(message.path, param_str);
                }
            };

            uni_webview.OnLoadComplete += delegate (UniWebView webView, bool success, string errorMessage) 
            {
                if (complete_callback != null)
                {
                    complete_callback(success, errorMessage);
                }
            };
            uni_webview.OnWebViewShouldClose += delegate(UniWebView webView)
            {
                return true;
            };

            // Registers "help" as a custom scheme on the view, so links using it are delivered to
            // OnReceivedMessage above.
            uni_webview.AddUrlScheme("help");
        }

        // Screen y grows upward from the bottom, so the top inset is the distance from the top
        // edge. Both insets are scaled to UniWebViewHelper.screenHeight. For example, with
        // Screen.height 1920, a helper height of 640, the top mark at y=1800 and the bottom mark
        // at y=120, the insets are 640-600=40 and 40.
        Camera ui_camera = UICameraManeger.GetInstance().GetUICamera();
        // 屏幕坐标(原点在左下角)
        Vector3 top_screen = ui_camera.WorldToScreenPoint(top_trans.position);
        Vector3 bottom_screen = ui_camera.WorldToScreenPoint(bottom_trans.position);
        // 全屏下的坐标(原点左上角)
        int top = UniWebViewHelper.screenHeight - (int)(top_screen.y * UniWebViewHelper.screenHeight / Screen.height);
        int bottom = (int)(bottom_screen.y * UniWebViewHelper.screenHeight / Screen.height);
        uni_webview.insets = new UniWebViewEdgeInsets(top, 0, bottom, 0);
        uni_webview.url = url;

        uni_webview.SetShowSpinnerWhenLoading(false);

        uni_webview.Load();

        return uni_webview;
    }

    public static void OpenUrlByString(string args)
    {
        JSONObject json = new JSONObject(args);

        // Input that does not parse, or that is not a JSON array, is silently ignored. Each
        // element's "event" string is URI-escaped and opened in order.
        if (!JSONObject.IsValid(json) || json.type != JSONObject.Type.ARRAY)
        {
            return;
        }
        for (int i = 0, max = json.list_count; i < max; i++)
        {
            JSONObject node = json[i];
            string event_type = node["event"].str;
            string url = Uri.EscapeUriString(event_type);
            Application.OpenURL(url);
        }
    }

    public static void GetMsgParamsByString(string args,Action<string,Hashtable> msg_callback)
    {
        // Expects an array of {"event": name, "params": [[key, type, value], ...]}. Each event
        // invokes the callback once, in array order, even when its table ends up empty.
        JSONObject json = new JSONObject(args);

        if (!JSONObject.IsValid(json) || json.type != JSONObject.Type.ARRAY)
        {
            return;
        }
        for (int i = 0, max = json.list_count; i < max; i++)
        {
            JSONObject node = json[i];
            string event_type = node["event"].str;
            Hashtable event_param = new Hashtable();
            JSONObject param = node["params"];
            for (int k = 0, maxk = param.list_count; k < maxk; k ++)
            {
                JSONObject p_value = param[k];
                string p_key = p_value[0].str;
                // On duplicate keys the first one wins. Unknown type names are skipped. A bad
                // bool, int or float value makes Parse throw, which stops the loop, although
                // events already delivered stay delivered. For example, ["hp","int","30"] stores
                // the int 30 under "hp".
                if(event_param.ContainsKey(p_key) == false)
                {
                    switch (p_value[1].str)
                    {
                        case "string":
                            event_param.Add(p_key,p_value[2].str);
                            break;
                        case "bool":
                            event_param.Add(p_key,bool.Parse(p_value[2].str));
                            break;
                        case "int":
                            event_param.Add(p_key,int.Parse(p_value[2].str));
                            break;
                        case "float":
                            event_param.Add(p_key,float.Parse(p_value[2].str));
                            break;
                        default:
                            break;
                    }
                }
            }

            if(msg_callback != null)
            {
                msg_callback(event_type,event_param);
            }
        }
    }

    public static void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    #region
    public static void ServerNotification(System.Action<String> TokenCallback)
    {
        NotificationUtil.ServerNotification(TokenCallback);
    }
    public static void ResetNotification()
    {
        NotificationUtil.ResetBadgeNumber();
    }

    public static bool EnabledNotification()
    {
        return false;
    }
	#endregion

    /// <summary>
    /// 说明：查询资源是否已经下载?
    /// </summary>
    public static bool IsAssetDownloaded(string pkg_name, string asset_name, bool start_download = false, int priority = 10)
    {
        return AssetUpdateManager.IsAssetDownloaded(pkg_name, asset_name, start_download, priority);
    }


    public static string GetVersion()
    {
        // Formats the version with exactly one decimal digit in the current culture, so 2 becomes
        // "2.0".
        return ((Const.CLIENT_VERSION).ToString("0.0"));
    }

    public static int GetSystemLanguageId()
    {
        int lang_id = LoginModel.GetLangId(Application.systemLanguage);
        return lang_id;
    }

    public static void TrackMATAction(int mat_event_type)
    {
        // Routing depends on the number's range. Values of 100 and above go only to KochavaUtil,
        // values from 50 to 99 go only to FlurryStat, and values below 50 go to all four trackers.
        // For example, 120 reaches only KochavaUtil, while 3 reaches AppsFlyer, KochavaUtil,
        // FlurryStat and MATStat.
        if (mat_event_type >= 100)
        {
            KochavaUtil.TrackAction((MATEvent)mat_event_type);
        }
        else if (mat_event_type >= 50)
        {
            FlurryStat.TrackFacebookEvent((MATEvent)mat_event_type);
        }
        else
        {
            AppsFlyer.TrackAction((MATEvent)mat_event_type);
            KochavaUtil.TrackAction((MATEvent)mat_event_type);
            FlurryStat.TrackFacebookEvent((MATEvent)mat_event_type);
            MATStat.TrackAction((MATEvent)mat_event_type);
        }
    }


    public static void TrackKochavaEvent(string event_name, string event_value)
    {
        KochavaUtil.TrackAction(event_name, event_value);
    }

    public static void TrackFaceBookEvent(string event_name, string float_str)
    {
        float val;
        // A null or unparsable float_str leaves val at 0, and the event is still sent with that
        // value.
        float.TryParse(float_str, out val);

        FlurryStat.TrackFacebookEvent(event_name, val);
    }

    // 过滤四字节的UTF-8字符
    public static string FilterEmoji(string content)
    {
        // \p{Cs} matches UTF-16 surrogate code units. Every character outside the Basic
        // Multilingual Plane is stored as a surrogate pair and is 4 bytes in UTF-8, so both halves
        // are removed. Symbols inside that plane are kept.
        const string UTF8_NO_EMOJI = @"\p{Cs}";

        string str = Regex.Replace(content, UTF8_NO_EMOJI, string.Empty);

        return str;
    }

    public static void StartBattle(string input_str)
    {
        BattleStateManager.GetInstance().StartCopy(input_str);
    }

    public static string[] GetDungeonAssetById(int floor_id, int[] card_id_list, int[] skill_id_list)
    { 
        return BattleStateManager.GetInstance().GetDungeonAssetById(floor_id, card_id_list, skill_id_list);
    }

    public static string[] GetDungeonMusicAssetById(int[] skill_id_list)
    {
        return BattleStateManager.GetInstance().GetDungeonMusicAssetById(skill_id_list);
    }

    public static float GetDungeonPreDownloadProgress()
    {
        return ResMgr.GetPreDownLoadProgress();
    }
    
    public static void PreloadBattleAssets(string msg_param)
    {
        BattleStateManager.GetInstance().PreloadBattleSceneAssets(msg_param);
    }

    public static void PreLoadDungeonAssets(string msg_param)
    {
        BattleStateManager.GetInstance().PreLoadDungeonAssets(msg_param);
    }

    public static void StartSLGBattle(string msg_param)
    {
        // The SLG battle controls are broadcast on the "SLGBattle" channel. Only the start action
        // carries data, the raw input under "battle_input", while pause, resume and replay send an
        // empty table.
        Hashtable table = new Hashtable();
        table.Add("battle_input", msg_param);
        MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_start_battle"), table);
    }

    public static void PauseSLGBattle()
    {
        Hashtable table = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_pause_battle"), table);
    }

    public static void ResumeSLGBattle()
    {
        Hashtable table = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_resume_battle"), table);
    }

    public static void ReplaySLGBattle()
    {
        Hashtable table = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_replay_battle"), table);
    }

    public static void EndSLGBattle(string msg_param)
    {
        Hashtable table = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("SLGBattle", "action_quit_battle"), table);
    }

    public static void ReleaseMemory()
    {
        // Forces a blocking full collection eight times in a row, so the call stalls the calling
        // frame in proportion to the heap size.
        for (int i = 0; i < 8; ++i)
        {
            System.GC.Collect();
        }
    }

    public static void BroadcastMsgToCsharp(string msg_action, string param_str)
    {
        // The action name is broadcast exactly as given, not built through MsgHelper.Action. The
        // only payload is param_str under the key "str".
        Hashtable table = new Hashtable();
        table.Add("str", param_str);

        MsgManager.Broadcast(msg_action, table);
    }

    public static void SetBroadcastMsgToLuaCbk(Action<string, string> cbk)
    {
        MsgManager.SetMsgToLuaCbk(cbk);
    }

    public static void SaveCurFogSetting()
    {
        BattleSceneUtil.SaveCurFogSetting();
    }

    public static void RestoreFogSetting()
    {
        BattleSceneUtil.RestoreFogSetting();
    }

    public static void PlayAnimatorClip(Transform trans,string name)
	{
		if(trans == null)
		{
			Debuger.LogError("GetTrans trans null");
			return;
		}
		// Requires an Animator on trans itself. The animator is enabled first, and name is then
		// used both as a trigger parameter and as the state to play at once.
		var animator = trans.gameObject.GetComponent<Animator>();
		animator.enabled = true;
		animator.SetTrigger(name);
		animator.Play(name);

	}

	public static void SetAnimatorStatus(Transform trans ,bool status)
	{
		if(trans == null)
		{
			Debuger.LogError("GetTrans trans null");
			return;
		}
		var animator = trans.gameObject.GetComponent<Animator>();
		animator.enabled = status ;
	}

    public static bool IsLowProfileDevice()
    {
        // On Android, any single weak spec marks the device as low: under 1024 MB of graphics
        // memory, 1500 MHz or less, or 2000 MB of RAM or less. For example, 4000 MB RAM, 2000 MHz
        // and 512 MB GPU is low. On iOS, iPhones below generation 7, iPads below 5 and every iPod
        // are low. Unrecognized devices and other platforms are not.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (SystemInfo.graphicsMemorySize < 1024)
                return true;
            if (SystemInfo.processorFrequency <= 1500)
                return true;
            if (SystemInfo.systemMemorySize <= 2000)
                return true;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Util.iOSDeviceType type;
            int version;
            if (Util.GetiOSDeviceType(out type, out version))
            {
                if (type == Util.iOSDeviceType.iPhone && version < 7)
                    return true;
                if (type == Util.iOSDeviceType.iPad && version < 5)
                    return true;
                if (type == Util.iOSDeviceType.iPod)
                    return true;
            }
            else
            {
                return false;
            }
             
        }

        return false;
    }

    public static bool IsMediumProfileDevice()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Medium means passing every low threshold without qualifying as high. Together with
            // the other two checks, this puts each Android device in exactly one of the three
            // tiers.
            if (!IsHighProfileDevice() && SystemInfo.processorFrequency > 1500 && SystemInfo.systemMemorySize > 2000 && SystemInfo.graphicsMemorySize >= 1024)
                return true;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Util.iOSDeviceType type;
            int version;
            if (Util.GetiOSDeviceType(out type, out version))
            {
                // On iOS the tiers are iPhone generations 7 to 8 and iPad generations 5 to 6 for
                // medium, with higher generations counting as high. An iPod is never medium or
                // high.
                if (type == Util.iOSDeviceType.iPhone && version >= 7 && version <= 8)
                    return true;
                if (type == Util.iOSDeviceType.iPad && version >= 5 && version <= 6)
                    return true;
                if (type == Util.iOSDeviceType.iPod)
                    return false;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    public static bool IsHighProfileDevice()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // All three limits must hold at once. For example, 2400 MHz, 4000 MB of RAM and 2048
            // MB of graphics memory count as high, but lowering the RAM to 3000 MB makes the
            // device medium.
            if (SystemInfo.processorFrequency > 2200 && SystemInfo.systemMemorySize > 3000 && SystemInfo.graphicsMemorySize >= 1024)
                return true;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Util.iOSDeviceType type;
            int version;
            if (Util.GetiOSDeviceType(out type, out version))
            {
                if (type == Util.iOSDeviceType.iPhone && version > 8)
                    return true;
                if (type == Util.iOSDeviceType.iPad && version > 6)
                    return true;
                if (type == Util.iOSDeviceType.iPod)
                    return false;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    public static void SetLowProfile(GameObject go)
    {
        if (go == null)
            return;

        // Disables the two particle time-scale components and every Animator, inactive children
        // included. Every ParticleSystem is then removed with DestroyImmediate, so the particles
        // are gone at once and cannot be brought back by re-enabling.
        ParticleIgnoreTimeScale[] timeScaleComponents = go.GetComponentsInChildren<ParticleIgnoreTimeScale>(true);
        for (int i = 0; i < timeScaleComponents.Length; i++)
        {
            timeScaleComponents[i].enabled = false;
        }
        ParticleSystemUnscaledTime[] unscaleComponents = go.GetComponentsInChildren<ParticleSystemUnscaledTime>(true);
        for (int i = 0; i < unscaleComponents.Length; i++)
        {
            unscaleComponents[i].enabled = false;
        }
        Animator[] animators = go.GetComponentsInChildren<Animator>(true);
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = false;
        }
        ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < particles.Length; i++)
        {
            GameObject.DestroyImmediate(particles[i]);
        }
    }

    public static void SetQualitySettingAnisotropicFiltering(int f)
    {
        // The int is cast straight to the enum, where 0 is Disable, 1 is Enable and 2 is
        // ForceEnable, and out-of-range values are not rejected.
        AnisotropicFiltering val = (AnisotropicFiltering)f;
        QualitySettings.anisotropicFiltering = val;
    }

    public static void AddJsonString(ref StringBuilder ab,string key,string value)
    {
        // Each AddJson helper appends one "key":value pair followed by a comma. The caller
        // supplies the braces and drops the final comma. Keys and values are written as-is, so
        // they must not contain quotes or backslashes.
        ab.Append("\"");
        ab.Append(key);
        ab.Append("\":\"");
        ab.Append(value);
        ab.Append("\",");
    }
    public static void AddJsonInt(ref StringBuilder ab,string key,int value)
    {
        ab.Append("\"");
        ab.Append(key);
        ab.Append("\":");
        ab.Append(value);
        ab.Append(",");
    }
    public static void AddJsonLong(ref StringBuilder ab,string key,long value)
    {
        ab.Append("\"");
        ab.Append(key);
        ab.Append("\":");
        ab.Append(value);
        ab.Append(",");
    }
    public static void AddJsonFloat(ref StringBuilder ab,string key,float value)
    {
        ab.Append("\"");
        ab.Append(key);
        ab.Append("\":");
        // The invariant culture always writes '.' as the decimal point, so 1.5 stays "1.5" under
        // every locale.
        ab.Append(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        ab.Append(",");
    }
    public static void AddJsonBool(ref StringBuilder ab,string key,bool value)
    {
        // Writes lowercase literals as JSON requires, whereas bool.ToString() would give "True".
        string val = value ? "true" : "false";
        ab.Append("\"");
        ab.Append(key);
        ab.Append("\":");
        ab.Append(val);
        ab.Append(",");
    }

    public static void SetUrlBakList(string[] ip_list,int[] port_list)
    {
        NetSocket.SetBakPointList(ip_list,port_list);
    }

    public static void MeshBakerAddDeleteShadow(GameObject add, GameObject delete, bool disableRendererInSource, Transform trans, string path = null)
    {
        // For each of add and delete, picks the first active child renderer whose material uses
        // the "NewP/Character_Shadow" shader. The add is passed as an object, and the delete is
        // passed by its instance id. A side with no match passes null.
        GameObject[] adds = null;
        GameObject[] deletes = null;
        if(add!=null)
        {
            GameObject shadow = GetShadowGameObject(add);
            if(shadow!=null)
            {
                adds = new GameObject[1];
                adds[0] = shadow;
            }
        }
        if(delete!=null)
        {
            GameObject shadow = GetShadowGameObject(delete);
            if (shadow != null)
            {
                deletes = new GameObject[1];
                deletes[0] = shadow;
            }
        }
		MeshBakerAddDeleteGameObjectsByID(adds, deletes == null ? null : new int[] { deletes[0].GetInstanceID() }, disableRendererInSource, trans, path);
    }

    public static void MeshBakerAddDeleteLevelBoard(GameObject[] add, int[] delete_go_ids, bool disableRendererInSource, Transform trans, string path = null)
    {
        GameObject[] adds = null;
        GameObject[] deletes = null;
        // Looks up one level board per entry, keeping the array length. An entry without a
        // matching child becomes a null element.
        if (add != null)
        {
            adds = new GameObject[add.Length];
            for (int i = 0, max = add.Length; i < max; i ++)
            {
                GameObject level_board = GetLevelBoardGameObject(add[i]);
                adds[i] = level_board;
            }
        }
        MeshBakerAddDeleteGameObjectsByID(adds, delete_go_ids, disableRendererInSource, trans, path);
    }

    public static void MeshBakerAddDeleteBuildingUpgradeArrow(GameObject[] add, int[] delete_go_ids, bool disableRendererInSource, Transform trans, string path = null)
    {
        GameObject[] adds = null;
        GameObject[] deletes = null;
        if(add != null)
        {
            // Takes the arrow at the fixed child path "can_upgrade/T_MainCity_arrows/arrows" under
            // each entry, and entries without it become null elements.
            adds = new GameObject[add.Length];
            for(int i = 0,max = add.Length; i < max; i ++)
            {
                GameObject upgrade_arrow = GetBuildingUpgradeArrow(add[i]);
                adds[i] = upgrade_arrow;
            }
        }
        MeshBakerAddDeleteGameObjectsByID(adds, delete_go_ids, disableRendererInSource, trans, path);
    }

    public static void MeshBakerApply(Transform trans,string path = null)
    {
        // The mesh baker's queued adds and deletes only reach the combined mesh when Apply runs.
        // The call logs and returns when the transform is missing or has no MB3_MeshBaker.
        Transform t = JALVERIO.GetTrans(trans, path);

        if (t == null || t.GetComponent<MB3_MeshBaker>() == null)
        {
            LuaInterface.Debugger.LogError("MeshBakerApply: trans null or no MB3_MeshBaker Component. path: " + path);
            return;
        }
        MB3_MeshBaker combiner = t.GetComponent<MB3_MeshBaker>();
        combiner.Apply(null);
    }

    private static GameObject GetShadowGameObject(GameObject go)
    {
        // GetComponentsInChildren without true skips inactive children. The first renderer whose
        // shared material uses the shadow shader wins.
        var meshRenderers = go.GetComponentsInChildren<MeshRenderer>();
        if (meshRenderers != null)
        {
            for (int n = 0, meshRendMaxn = meshRenderers.Length; n < meshRendMaxn; n++)
            {
                if (meshRenderers[n].sharedMaterial != null && meshRenderers[n].sharedMaterial.shader.name == "NewP/Character_Shadow")
                {
                    return meshRenderers[n].gameObject;
                }
            }
        }
        return null;
    }

    private static GameObject GetLevelBoardGameObject(GameObject go)
    {
        var meshFilters = go.GetComponentsInChildren<MeshFilter>();
        if(meshFilters != null)
        {
            for (int i = 0,max = meshFilters.Length; i < max; i ++)
            {
                // The match is a case-sensitive substring test on the MeshFilter's object name, so
                // "level-1" matches but "Level-1" does not.
                if(meshFilters[i].name.Contains("level-"))
                {
                    return meshFilters[i].gameObject;
                }
            }
        }
        return null;
    }

    private static GameObject GetBuildingUpgradeArrow(GameObject go)
    {
        Transform arrow_3d = JALVERIO.GetTrans(go.transform, "can_upgrade/T_MainCity_arrows/arrows");
        if (arrow_3d != null)
        {
            return arrow_3d.gameObject;
        }
        return null;
    }

    public static void MeshBakerAddDeleteGameObjectsByID(GameObject[] adds, int[] delete_go_ids, bool disableRendererInSource, Transform trans, string path = null)
    {
		// Resolves the target with JALVERIO.GetTrans from trans and path. Changes are only queued
		// here, and MeshBakerApply rebuilds the mesh afterwards.
		var t = JALVERIO.GetTrans(trans, path);

		if (t == null || t.GetComponent<MB3_MeshBaker>() == null)
		{
			LuaInterface.Debugger.LogError("CombineGameObjects: trans null or no MB3_MeshBaker Component. path: " + path);
			return;
		}

		MB3_MeshBaker combiner = t.GetComponent<MB3_MeshBaker>();
        combiner.AddDeleteGameObjectsByID(adds, delete_go_ids, disableRendererInSource);
	}

	public static void MeshBakerClear(Transform trans, string path = null)
	{
		var t = JALVERIO.GetTrans(trans, path);

		if (t == null || t.GetComponent<MB3_MeshBaker>() == null)
		{
			LuaInterface.Debugger.LogError("MeshBakerClear: trans null or no MB3_MeshBaker Component. path: " + path);
			return;
		}

		MB3_MeshBaker combiner = t.GetComponent<MB3_MeshBaker>();
        // Clears the combined mesh, then destroys the scene object that held the result. The check
        // skips the destroy when no result object exists or it has already been destroyed.
        combiner.ClearMesh();

        if(combiner.meshCombiner.resultSceneObject != null && !combiner.meshCombiner.resultSceneObject.Equals(null))
        {
            JALVERIO.DestroySelf(combiner.meshCombiner.resultSceneObject.transform);
        }
    }

    // 设置native edit box的排列
    public static void SetNativeEditRect(Transform trans, Transform target)
    {
        // Looks only at trans itself, not its children, and does nothing when it has no
        // NativeEditBox.
        var box = trans.GetComponent<NativeEditBox>();
        if (box != null)
        {
            box.SetRectNative(target);
        }
    }

    // 设置包含某个节点名的对象local scale
    public static void SetContainsNameObjLocalScale(Transform trans, string name, Vector3 scale)
    {
        // Gives the same scale to every transform that Util.GetAllTransContains returns for the
        // name.
        List<Transform> list = Util.GetAllTransContains(trans, name);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].localScale = scale;
        }
    }

    // 测试用遍历整个对象树的结点个数
    public static int GetTransAllNodeCount(Transform par_trans)
    {
        int node_num = 0;
        if (par_trans == null)
        {
            Debug.LogError("FindTrans par_trans null");
            return 0;
        }
        // Walks the tree breadth-first with the shared static queue, clearing it first so nothing
        // left from an earlier call is counted. The count includes the root and every descendant,
        // inactive ones too. For example, a root with two children, one of which has three
        // children, gives 6.
        s_queue_tran.Clear();
        s_queue_tran.Enqueue(par_trans);
        node_num++;
        while (s_queue_tran.Count > 0)
        {
            var tran = s_queue_tran.Dequeue();
            for (int i = 0, max = tran.childCount; i < max; i++)
            {
                s_queue_tran.Enqueue(tran.GetChild(i));
                node_num++;
            }
        }

        return node_num;
    }

    private static Shader m_shadow_shader;
    private static Shader GetRealtimeShadowShader()
    {
        // The shader is found once and cached. If Shader.Find returns null, the lookup is repeated
        // on the next call.
        if (m_shadow_shader == null)
        {
            m_shadow_shader = Shader.Find("NewP/Character_ShowSpec_H");
        }
        return m_shadow_shader;
    }

    public static void EnableCharacterRealtimeShadow(Transform trans, string path)
    {
        // Only active renderers whose first shared material uses "NewP/Character_ShowSpec" are
        // switched. Reading renderer.material creates a per-renderer copy, so the shared material
        // asset and other objects keep the original shader.
        trans = JALVERIO.GetTrans(trans, path);
        if (trans != null)
        {
            Shader shadow_shader = GetRealtimeShadowShader();
            var renderers = trans.GetComponentsInChildren<Renderer>();
            for (int n = 0,nmax = renderers.Length; n < nmax; n++)
            {
                Renderer renderer = renderers[n];
                if(renderer.sharedMaterial != null && renderer.sharedMaterial.shader.name == "NewP/Character_ShowSpec")
                {
                    Material mat = renderer.material;
                    mat.shader = shadow_shader;
                }
            }
        }
    }

    public static string[] GetCardSkillEffAssetListById(int id)
    {
        return BattleStateManager.GetInstance().GetCardSkillEffAssetListById(id); 
    }

    public static string[] GetCardSkillMusicAssetListById(int id)
    {
        return BattleStateManager.GetInstance().GetCardSkillMusicAssetListById(id);
    }

    public static float GetTimeScale()
    {
        return Time.timeScale;
    }

    public static void StartDragonFeed(string input, string config)
    {
        // The start and change actions send the same "input" and "config" payload and differ only
        // in the action name.
        Hashtable table = new Hashtable();

        table.Add("input", input);
        table.Add("config", config);
        MsgManager.Broadcast(MsgHelper.Action("DragonFeed", "action_start_feed"), table);
    }

    public static void ChangeFeedDragon(string input, string config)
    {
        Hashtable table = new Hashtable();

        table.Add("input", input);
        table.Add("config", config);
        MsgManager.Broadcast(MsgHelper.Action("DragonFeed", "action_change_feed_dragon"), table);
    }

    public static Vector3 GetDragonFeedDragonPosition()
    {
        return DragonFeedSceneManager.GetDragonPosition();
    }
    /// <summary>
    /// 获取安全区域
    /// </summary>
    /// <returns></returns>
    public static Rect GetScreenSafeArea()
    {
        // Returns the whole screen with origin (0,0) and no insets, whatever the device's actual
        // safe area is.
        float x = 0;
        float y = 0;
        float w = Screen.width;
        float h = Screen.height;

        return new Rect(x, y, w, h);
    }


    #region SLG战斗调用
    public static string[] GetSLGCardSkillEffectAssetList(int[] cardTypeIdList)
    {
        return SLGBattleUtil.GetSLGCardSkillEffectAssetList(cardTypeIdList);
    }
    #endregion

    public static string GetDragonModelName(int id, int form_stage)
    {
        // For example, id 3 at form stage 2 gives "dragon_3_2".
        return "dragon_" + id + "_" + form_stage;
    }

    public static float PlayCardBattlePlayerWinAnimation()
    {
        return BattleDisplayManager.instance.PlayCardBattlePlayerWinAnimation();
    }

    public static void NotifyCardBattleModelClicked(Transform trans)
    {
        Hashtable table = new Hashtable();
        // The Transform itself, not its name, is placed in the table under "trans".
        table.Add("trans", trans);

        MsgManager.Broadcast(MsgHelper.Action("CardBattle", "action_guide_model_clicked"), table);
    }
    #region  全局变量

    /// <summary>
    /// Used by GetTransAllNodeCount as its breadth-first work queue, and cleared at the start of
    /// each call.
    /// </summary>
    private static Queue<Transform> s_queue_tran = new Queue<Transform>();
    #endregion
}
