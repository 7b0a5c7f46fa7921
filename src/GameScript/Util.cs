/*
 * Static helpers for a Unity game, covering scene-hierarchy search and activation, time and number
 * formatting, bracketed parameter strings, name and coordinate parsing, render-order tweaks and
 * cached device details. Most hierarchy searches walk Transforms either recursively (depth-first)
 * or breadth-first through the shared static queue m_queue_tran. That queue is cleared at the
 * start of each use, so one such traversal must finish before another begins. Time helpers turn
 * either second counts (through TimeSpan) or Unix timestamps (through UnixTimeToDateTime) into
 * strings. Several results are cached in static fields on first use: device and OS strings, the UI
 * root object and the streaming-assets path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System;
using System.Text.RegularExpressions;

public class Util
{
	public enum iOSDeviceType
	{
		Unknown,
		iPhone,
		iPad,
		iPod
	}

	/// <summary>
	/// Parses SystemInfo.deviceModel. For example, "iPhone9,1" is cut at the comma to "iPhone9" and
	/// the prefix is removed, leaving id 9 and a return of true. If the family prefix matches but
	/// the rest is not an integer, device_type is still set and false is returned. An unknown
	/// family returns false with Unknown and 0.
	/// </summary>
	public static bool GetiOSDeviceType(out iOSDeviceType device_type, out int device_type_id)
	{
		device_type = iOSDeviceType.Unknown;
		device_type_id = 0;
		string device_model = SystemInfo.deviceModel;

		// iPhone
		if (device_model.StartsWith("iPhone"))
		{
			device_type = iOSDeviceType.iPhone;
			string iphone = device_model.Split(',')[0].Replace("iPhone", string.Empty);
			if (int.TryParse(iphone, out device_type_id))
				return true;
			else
				return false;
		}
		// iPad
		if (device_model.StartsWith("iPad"))
		{
			device_type = iOSDeviceType.iPad;
			string iphone = device_model.Split(',')[0].Replace("iPad", string.Empty);
			if (int.TryParse(iphone, out device_type_id))
				return true;
			else
				return false;
		}
		//ipod
		if (device_model.StartsWith("iPod"))
		{
			device_type = iOSDeviceType.iPod;
			string iphone = device_model.Split(',')[0].Replace("iPod", string.Empty);
			if (int.TryParse(iphone, out device_type_id))
				return true;
			else
				return false;
		}

		return false;
	}

	public static int RandomRange(int min, int max)
	{
		if (min == max)
		{
			return min;
		}
		// Random.Range for ints excludes its upper bound, so max + 1 makes the range inclusive.
		// For example, RandomRange(3, 5) can return 3, 4 or 5.
		return UnityEngine.Random.Range(min, max + 1);
	}
	public static string GetHierarchy (GameObject obj)
	{
		// Walks up to the scene root, prefixing each parent's name, so a leaf under Root/Panel
		// yields "Root/Panel/Leaf".
		string path = obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			path = obj.name + "/" + path;
		}
		// 为了外面log换行后粘贴出来字符串系统自动加\n
		return "\"" + path + "\"";
	}
	public static bool fileAccess
	{
		get{
			// False only on the two web-player platforms; every other platform reports file
			// access.
			return Application.platform != RuntimePlatform.WindowsWebPlayer && Application.platform != RuntimePlatform.OSXWebPlayer;
		}
	}
	static public T[] FindActive<T> () where T : Component { return UnityEngine.Object.FindObjectsOfType(typeof(T)) as T[]; }

	static public Camera FindCameraForLayer (int layer)
	{
		// For example, layer 5 gives mask 32. The first camera found whose cullingMask has that
		// bit is returned; if several cameras match, the search order decides which.
		int layerMask = 1 << layer;

		Camera[] cameras = FindActive<Camera>();

		for (int i = 0, imax = cameras.Length; i < imax; ++i)
		{
			Camera cam = cameras[i];
			if ((cam.cullingMask & layerMask) != 0)
				return cam;
		}
		return null;
	}
	static public string GetName<T> () where T : Component
	{
		string s = typeof(T).ToString();
		// Only one prefix is removed, "UI" or "UnityEngine." (12 characters), so UILabel becomes
		// "Label" and UnityEngine.Camera becomes "Camera".
		if (s.StartsWith("UI")) s = s.Substring(2);
		else if (s.StartsWith("UnityEngine.")) s = s.Substring(12);
		return s;
	}
	static public GameObject AddChild (GameObject parent)
	{
		// The new object gets a reset local transform and the parent's layer, but only on itself.
		// With a null parent it stays at the scene root.
		GameObject go = new GameObject();
		
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			
			go.layer = parent.layer;
		}
		return go;
	}
	
	static public GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = GameObject.Instantiate(prefab) as GameObject;
		
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;

			// Unlike the parameterless overload, this sets the layer on the whole instance subtree
			// and then forces every node in it active.
			SetLayer(go,parent.layer);
            SetActive(t);
		}
		return go;
	}
	static public T AddChild<T> (GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		// Names the new object after the component type, stripped as in GetName.
		go.name = GetName<T>();
		return go.AddComponent<T>();
	}
	/// <summary>
	/// Finds the specified component on the object, then up through the parents if it's not found.
	/// </summary>
	static public T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return default(T);
		// Checks the object itself first, then each ancestor in turn; default(T) means no match
		// was found anywhere up to the root.
		Component comp = go.GetComponent<T>();
		if (comp == null)
		{
			Transform t = go.transform.parent;
			while (t != null && comp == null)
			{
				comp = t.gameObject.GetComponent<T>();
				t = t.parent;
			}
		}
		return (T)comp;
	}

	/// <summary>
	/// 查找相对关系
	/// </summary>
	static public bool IsChild(Transform parent,Transform child)
	{
		if(parent == null || child == null)
			return false;
		// The walk starts at child itself, so an object counts as a child of itself.
		while(child != null)
		{
			if(child == parent)
				return true;
			child = child.parent;
		}
		return false;
	}

	/// <summary>
	/// Top-down: sets activeSelf on this node, then recurses. Every descendant's own flag is
	/// overwritten, so children that had been hidden on purpose become active too.
	/// </summary>
	static private void Activate (Transform t)
	{
		SetActiveSelf(t.gameObject, true);

		for (int i = 0, imax = t.childCount; i < imax; i++)
		{
			Transform child = t.GetChild(i);
			Activate(child);
		}
	}
	/// <summary>
	/// Bottom-up: clears every descendant's activeSelf before the node's own, the reverse order of
	/// Activate.
	/// </summary>
	static private void Deactivate (Transform t)
	{
		for (int i = 0, imax = t.childCount; i < imax; i++)
		{
			Transform child = t.GetChild(i);
			Deactivate(child);
		}
		
		SetActiveSelf(t.gameObject, false);
	}

	/// <summary>
	/// 设置状态，其子对象状态一起改变
	/// </summary>
	static public void SetActive(GameObject go, bool state = true)
	{
        if (go != null)
        {
            if (state)
            {
                Activate(go.transform);
            }
            else
            {
                Deactivate(go.transform);
            }
        }
        else
        {
            Debuger.LogError("[SetActive go null].");
        }
	}

    static public void SetActive(Transform go, bool state = true)
	{
        if (go != null)
        {
			SetActive (go.gameObject, state);
        }
        else
        {
            Debuger.LogError("[SetActive go null].");
        }
	}
	
    /// <summary>
    /// Changes every descendant but leaves go's own activeSelf as it is. A null go throws, since
    /// there is no null check.
    /// </summary>
    static public void SetActiveChildren(GameObject go, bool state)
    {
        Transform t = go.transform;
        if (state)
        {
            for (int i = 0, imax = t.childCount; i < imax; i++)
            {
                Transform child = t.GetChild(i);
                Util.Activate(child);
            }
        }
        else
        {
            for (int i = 0, imax = t.childCount; i < imax; i++)
            {
                Transform child = t.GetChild(i);
                Util.Deactivate(child);
            }
        }
    }
    static public bool GetActive(GameObject go)
    {
        // Unity's implicit bool conversion returns false for null or destroyed objects before
        // activeInHierarchy is read.
        return go && go.activeInHierarchy;
    }
    static public void SetActiveSelf(GameObject go, bool state)
    {
        go.SetActive(state);
    }
	/// <summary>
	/// Recursive, so the whole subtree ends up on the given layer.
	/// </summary>
	static public void SetLayer (GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		
		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			Transform child = t.GetChild(i);
			SetLayer(child.gameObject, layer);
		}
	}
	/// <summary>
	/// 对浮点数进行四舍五入
	/// </summary>
	static public Vector3 Round(Vector3 v)
	{
		// Mathf.Round sends .5 to the even neighbour, so (2.5, 3.5, -0.5) becomes (2, 4, 0).
		v.x = Mathf.Round(v.x);
		v.y = Mathf.Round(v.y);
		v.z = Mathf.Round(v.z);
		return v;
	}
	/// <summary>
	/// 寻找兄弟节点？currently test
    ///先搜索兄弟节点，再搜索父节点中对应的组件
	/// </summary>
	static public T FindInBrother<T>(GameObject go) where T : Component
	{
		if (go == null)
			return default(T);
		Component comp = go.GetComponent<T>();
		if (comp == null)
		{
			Transform t = go.transform.parent;
			while (t != null && comp == null)
			{
				// GetComponentInChildren searches the ancestor itself and its whole subtree, which
				// includes siblings of go and their descendants, but only active objects by
				// default. Each step up therefore widens the search.
				comp = t.gameObject.GetComponentInChildren<T>();
				t = t.parent;
			}
		}
		return (T)comp;
	}
	/// <summary>
	/// 取出一个组件,深度遍历
	/// </summary>
	static public T GetOneWidget<T>(Transform go) where T : Component
	{
        if (go == null)
        {
            Debuger.LogError("Get one Widget trans null!!");
            return default(T);
        }
		// Depth-first pre-order: the node is checked before its children, and children are checked
		// in index order, so the first match on that path wins.
		T ret = go.GetComponent<T>();
		if (ret != null) return ret;
		
		for (int i = 0, imax = go.childCount; i < imax; ++i)
		{
			ret = GetOneWidget<T>(go.GetChild(i));
			if(ret != null)
				return ret;
		}
		return default(T);
	}
	/// <summary>
	/// 取出所有组件
	/// </summary>
	static public void GetAllWidget<T>(Transform go, ref List<T> res_list) where T : Component
	{
		// Pre-order and recursive; inactive objects are included. res_list must be non-null, and
		// it is appended to rather than cleared.
		T ret = go.GetComponent<T>();
		if (ret != null)
		{
			res_list.Add(ret);
		}
		for (int i = 0, imax = go.childCount; i < imax; ++i)
		{
			GetAllWidget<T>(go.GetChild(i),ref res_list);
		}
	}

	/// <summary>
	/// 计算小时分钟秒
	/// </summary>
	/// <param name="sec"></param>
	/// <returns></returns>
	static public string SecToHMS(int sec)
	{
        if (sec < 0)
        {
            sec = 0;
        }
		// Days are folded into the hour field, so 90061 seconds (1 d 1 h 1 m 1 s) gives
		// "25:01:01". Negative input is clamped to 0 first.
		TimeSpan t = new TimeSpan(0, 0, sec);
        string s = TimeFormat(t.Days * 24 + t.Hours) + ":" + TimeFormat(t.Minutes) + ":" + TimeFormat(t.Seconds);			
		return s;
	}
	
	/// <summary>
	/// 计算小时分钟
	/// </summary>
	/// <param name="sec"></param>
	/// <returns></returns>
	static public string SecToHM(int sec)
	{
        if (sec < 0)
        {
            sec = 0;
        }
		TimeSpan t = new TimeSpan(0, 0, sec);
		// Same day folding as SecToHMS with seconds dropped, so 90061 seconds gives "25:01".
		string s = TimeFormat(t.Days * 24 + t.Hours) + ":" + TimeFormat(t.Minutes);			
		return s;
	}
	/// <summary>
	/// 显示某一天某个时间
	/// </summary>
	/// <param name="sec"></param>
	/// <returns></returns>
	static public string SecToDHMS(long sec)
	{
        if (sec < 0)
        {
            sec = 0;
        }
		// Days and hours are shown only when non-zero: 90061 gives "1d 01:01:01", 3661 gives
		// "01:01:01" and 61 gives "01:01".
		TimeSpan t = new TimeSpan(sec * TimeSpan.TicksPerSecond);
		string s = string.Empty;
		if(t.Days > 0)
		{
			s = t.Days + "d ";
		}
		if(t.Hours > 0)
		{
			s = s + TimeFormat(t.Hours) + ":";
		}
        s = s + TimeFormat(t.Minutes) + ":" + TimeFormat(t.Seconds);	
		return s;
	}
	/// <summary>
	/// 从unix时间戳到年月日时分秒
	/// </summary>
	/// <param name="sec"></param>
	/// <returns></returns>
	static public string SecToYMDHMS(long unix_time)
	{
		// All Unix-time formatters go through UnixTimeToDateTime, so they show UTC wall-clock
		// time.
		DateTime dt = UnixTimeToDateTime(unix_time);	
		return dt.ToString("MM/dd/yyyy HH:mm:ss");	
	}

	static public string SecTo24HM(long unix_time)
	{
		DateTime dt = UnixTimeToDateTime(unix_time);	
		return dt.ToString("HH:mm");	
	}

	static public string SecTo24HMS(long unix_time)
	{
		DateTime dt = UnixTimeToDateTime(unix_time);	
		return dt.ToString("HH:mm:ss");	
	}

    static public string TimeFormat(int time)
    {
        // Pads one-digit values, so 7 becomes "07" while 12 stays "12".
        if (time < 10)
        {
            return "0" + time.ToString();
        }

        return time.ToString();
    }

    public static string GetHourTime(long unix_time)
    {
        // Gives the same result as the "HH:mm" format, for example 09:05.
        DateTime dt = UnixTimeToDateTime(unix_time);
        string ret_str = string.Empty;
        if(dt.Hour < 10)
        {
            ret_str += "0" + dt.Hour;
        }
        else
        {
            ret_str += dt.Hour;
        }
        ret_str += ":";

        if (dt.Minute < 10)
        {
            ret_str += "0" + dt.Minute;
        }
        else
        {
            ret_str += dt.Minute;
        }
        return ret_str;
    }

    //unix时间戳到DateTime
    public static DateTime UnixTimeToDateTime(long unix_time)
    {
        // The epoch has unspecified Kind and no local-time conversion is applied, so the result is
        // the UTC clock time of the timestamp.
        System.DateTime dt_start = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        dt_start = dt_start.AddSeconds(unix_time);
        return dt_start;
    }
    //秒换算成易读文本
    public static string SecToString(long sec)
    {
        // Zero or negative input gives "0s". Otherwise only non-zero units are written with no
        // separators, so 90061 gives "1d1h1m1s" and 3600 gives "1h".
        if (sec <= 0)
        {
            return "0s";
        }
        TimeSpan t = new TimeSpan(sec * TimeSpan.TicksPerSecond);
        string s = string.Empty;
        if (t.Days > 0)
        {
            s = s + t.Days + "d";
        }
        if (t.Hours > 0)
        {
            s = s + t.Hours + "h";
        }
        if (t.Minutes > 0)
        {
            s = s + t.Minutes + "m";
        }
        if (t.Seconds > 0)
        {
            s = s + t.Seconds + "s";
        }
        return s;
    }

    public static string GetTimeString(long unix_time)
    {
        DateTime time = UnixTimeToDateTime(unix_time);
        string ret_str = string.Empty;
        // Month-day and short-time patterns come from the current culture, then the AM/PM
        // designator is appended after a space.
        ret_str += time.GetDateTimeFormats('M')[0];
        ret_str += ",";
        ret_str += time.GetDateTimeFormats('t')[0];
        ret_str = ret_str + " " + time.ToString("tt");
        return ret_str;
    }

    public static string GetMonthDayTimeTelve(long unix_time)
    {
        DateTime time = UnixTimeToDateTime(unix_time);
        // 12-hour clock with month abbreviation, for example "Mar 05,02:07 PM" in an English
        // culture.
        return time.ToString("MMM dd,hh:mm tt");
    }

    public static string GetMonthDayTime(long unix_time)
    {
        DateTime time = UnixTimeToDateTime(unix_time);
        return time.ToString("MM-dd HH:mm:ss");
    }
	/// <summary>
	/// 带年月日时分秒
	/// </summary>
	public static string GetYearMonthDayTime(long unix_time)
	{
		DateTime time = UnixTimeToDateTime(unix_time);
		return time.ToString("yyyy.MM.dd HH:mm:ss");
	}

    static public string GetFormatTime(long time)
    {
        // Repeats the epoch conversion inline; "hh" with "tt" gives a 12-hour time.
        System.DateTime dt_start = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        dt_start = dt_start.AddSeconds(time);

        return dt_start.ToString("yyyy-MM-dd hh:mm tt");
    }

    //数字显示
    static public string LongValueToString(long cur_value,int point_length = 1)
    {
        // point_length sets how many optional decimal places the pattern has: 1 gives ".#", 2
        // gives ".##", and 0 leaves the pattern empty.
        string point_str = string.Empty;
        if(point_length > 0)
        {
            point_str = ".";
        }
        for (int i = 0;i < point_length;i++)
        {
            point_str += "#";
        }
        // Values below 1000, negatives included, are returned unscaled. 1500 with ".#" gives
        // "1.5k"; 2000 gives "2k", because "#" drops trailing zeros.
        if (cur_value < 1000L)
        {
            return cur_value.ToString();
        }
        else if (cur_value < 1000000L)
        {   
            return (cur_value / 1000f).ToString(point_str) + "k";
        }
        else if (cur_value < 1000000000L)
        {
            return (cur_value / 1000000f).ToString(point_str) + "m";
        }
        else if (cur_value < 1000000000000f)
        {
            return (cur_value / 1000000000f).ToString(point_str) + "b";
        }
        else if (cur_value < 1000000000000000f)
        {
            return (cur_value / 1000000000000f).ToString(point_str) + "t";
        }
        // Reached only for values of 10^15 and above.
        return "999.99t";
    }

    public static long CommaStringToLongValue(string val)
    {
        if (string.IsNullOrEmpty(val))
            return 0L;

        // Removes thousands separators before parsing, so "1,234,567" gives 1234567. Unparseable
        // text gives 0, because TryParse writes 0 on failure.
        string val2 = val.Replace(",", string.Empty);
        long ret_value = 0;
        long.TryParse(val2, out ret_value);
        return ret_value;
    }

    public static string LongValueToCommaString(long val)
    {
        int count = 0;
        long remain_part = 0;
        string ret_str = string.Empty;          
        bool is_neg = val < 0 ? true : false;
        if (is_neg)
        {
            val *= -1;
        }
        if (val == 0)
        {
            ret_str = "0";
        }
        // Digits are peeled off from the right, and a comma is inserted before each fourth digit.
        // For 1234567, the digits 7, 6, 5 build "567", then 4 makes "4,567" and resets the count,
        // and the end result is "1,234,567".
        while (val > 0L)
        {
			remain_part = val % 10L;
            val /= 10L;
            count += 1;
            if(count > 3)
            {
                ret_str = remain_part.ToString() + "," + ret_str;
                count = 1;
            }
            else
            { 
                ret_str = remain_part.ToString() + ret_str;
            }
        }

        return (is_neg) ? "-" + ret_str : ret_str;
    }

	/// <summary>
	/// 得到路径
	/// </summary>
	static public Transform GetTrans(GameObject parentTrans,string name)
	{
		// Thin overload; throws if parentTrans is null, because .transform is read before the null
		// check in the Transform overload.
		return GetTrans(parentTrans.transform,name);
	}
	/// <summary>
	/// 寻找所属相机
	/// </summary>
	static public Camera FindListCamera(Transform trans)
	{
		if(trans == null)
			return null;
		Camera ret_cam = null;
		// Starts from the parent, not trans itself. At each ancestor level it checks only direct
		// children for a Camera, so the camera is expected as a sibling of some ancestor.
		Transform t = trans.parent;
		//目前一个UIroot只有一个相机
		while(t != null)
		{
			for(int i = 0; i < t.childCount; ++i)
			{
				ret_cam = t.GetChild(i).GetComponent<Camera>();
				if(ret_cam != null)
				{
					return ret_cam;
				}
			}
			t = t.parent;
		}
		return ret_cam;
	}
	/// <summary>
	/// 得到路径
	/// </summary>
	static public Transform GetTrans(Transform parentTrans,string name)
	{
		if(parentTrans == null)
		{
			Debuger.LogError("[GetTrans error.]: " + name);
            return null;
		}
		// Breadth-first search that includes the root itself, so it returns the shallowest match,
		// and the first in child order at that depth.
		m_queue_tran.Clear();
		m_queue_tran.Enqueue(parentTrans);
        while (m_queue_tran.Count > 0)
        {
            Transform item_trans = m_queue_tran.Dequeue();
            if (item_trans.name == name)
            {
                return item_trans;
            }

            for (int i = 0, imax = item_trans.childCount; i < imax; i++)
            {
                m_queue_tran.Enqueue(item_trans.GetChild(i));
            }
        }
		return null;
	}
    /// <summary>
    /// has no inactive objs
    /// </summary>
    static public Transform GetActiveTrans(Transform parentTrans, string name)
    {
        // The root must be activeSelf. Children whose own activeSelf is false are never queued, so
        // their whole subtrees are skipped.
        if (parentTrans == null || !parentTrans.gameObject.activeSelf)
        {
            Debuger.LogError("[GetTrans error.]: " + name);
            return null;
        }
        Transform ret = null;
        m_queue_tran.Clear();
        m_queue_tran.Enqueue(parentTrans);
        while (m_queue_tran.Count > 0)
        {
            Transform item_trans = m_queue_tran.Dequeue();
            if (item_trans.name == name)
            {
                return item_trans;
            }

            for (int i = 0, imax = item_trans.childCount; i < imax; i++)
            {
                ret = item_trans.GetChild(i);
                if (ret.gameObject.activeSelf)
                {
                    m_queue_tran.Enqueue(ret);
                }
            }
        }
        return null;
    }
    static public List<Transform> GetAllTransContains(Transform parentTrans, string name)
    {
        if (parentTrans == null)
        {
            Debuger.LogError("[GetTrans error.]: " + name);
            return null;
        }
        List<Transform> res_list = new List<Transform>();

        Transform ret = null;
        m_queue_tran.Clear();
        m_queue_tran.Enqueue(parentTrans);
        while (m_queue_tran.Count > 0)
        {
            Transform item_trans = m_queue_tran.Dequeue();
            // Substring match, so an empty name matches every node, the root included.
            if (item_trans.name.Contains(name))
            {
                res_list.Add(item_trans);
            }

            for (int i = 0, imax = item_trans.childCount; i < imax; i++)
            {
                ret = item_trans.GetChild(i);
                m_queue_tran.Enqueue(ret);
            }
        }
        return res_list;
    }
    /// <summary>
    /// Depth-first and recursive. Unlike GetAllTransContains it leaves out parentTrans itself, and
    /// it keeps descending below matched nodes.
    /// </summary>
    static public void GetContainTrans(Transform parentTrans, string name, ref List<Transform> tran_list)
    {
        if (parentTrans == null)
        {
            return;
        }
        Transform item_trans = null;
        for (int i = 0, imax = parentTrans.childCount; i < imax; ++i)
        {
            item_trans = parentTrans.GetChild(i);
            if (item_trans.name.Contains(name))
            {
            tran_list.Add(item_trans);
        }
            GetContainTrans(item_trans, name, ref tran_list);
        }
    }
    
    /// <summary>
    /// for item_1234;
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    static public string SkipAndGetSymble(string str, ref string head, ref string tail)
    {
        // Splits off leading and trailing characters that are not ASCII letters. "item_1234" keeps
        // head empty, collects tail "_1234" and returns "item". A string with no letters, such as
        // "123", returns empty with everything in head and tail left empty.
        head = string.Empty;
        tail = string.Empty;
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }
        while (str.Length >= 1 && ((str[0] > 'z' || str[0] < 'a') && (str[0] > 'Z' || str[0] < 'A')))
        {
            head = head + str[0];
            if (str.Length == 1)
            {
                str = string.Empty;
                return str;
            }
            str = str.Substring(1, str.Length - 1);
        }
        while (str.Length >= 1 && ((str[str.Length - 1] > 'z' || str[str.Length - 1] < 'a') && (str[str.Length - 1] > 'Z' || str[str.Length - 1] < 'A')))
        { 
            tail = str[str.Length - 1] + tail;
            if (str.Length == 1)
            {
                str = string.Empty;
                return str;
            }
            str = str.Substring(0, str.Length - 1);
        }
        return str;
    }

    static public void SkipAndGetNumStr(string str, ref List<string> num_list)
    {
        string tmp = string.Empty;
        for (int i = 0; str.Length > i; i++)
        {
            // Collects each run of ASCII digits: "a12b3" appends "12" and "3". The list is
            // appended to, not cleared.
            if (str[i] < '0' || str[i] > '9')
            {
                if (!string.IsNullOrEmpty(tmp))
                {
                    num_list.Add(tmp);
                    tmp = string.Empty;
                }
                continue;
            }
            tmp += str[i];
        }
        if (!string.IsNullOrEmpty(tmp))
        {
            num_list.Add(tmp);
            tmp = string.Empty;
        }
    }
	
	static public void GetAllTrans(Transform get_trans,List<string> needAddWidgetObj,ref Hashtable res_hash)
	{
		Hashtable all_need_trans = new Hashtable();//keep all thing be needed transform
		for(int i=0;i<needAddWidgetObj.Count;i++)
		{
			// Duplicate names are dropped here, unlike the array overload, where Hashtable.Add
			// throws on a repeated name.
			if(!all_need_trans.Contains(needAddWidgetObj[i]))
				all_need_trans.Add(needAddWidgetObj[i],1);
		}
		GetAllNeedTrans(get_trans,ref all_need_trans,ref res_hash);
	}
	static public void GetAllTrans(Transform get_trans,string[] needAddWidgetObj,ref Hashtable res_hash)
	{
		Hashtable all_need_trans = new Hashtable();//keep all thing be needed transform
		for(int i=0;i<needAddWidgetObj.Length;i++)
		{
			all_need_trans.Add(needAddWidgetObj[i],1);
		}
		GetAllNeedTrans(get_trans,ref all_need_trans,ref res_hash);
	}
    /// <summary>
    /// 获取根节点下所有名字相同的子物体
    /// </summary>
    /// <param name="root"></param>
    /// <param name="tran_name"></param>
    /// <returns></returns>
    static public  List<Transform> GetAllTrans(Transform root, string tran_name)
    {
        List<Transform> tran_list = new List<Transform>();
        // Only direct children are checked at each level, and recursion stops at a matching child,
        // so matches nested inside a match are not returned. The root itself is never tested.
        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            if (child.name == tran_name)
            {
                tran_list.Add(child);
            }
            else
            {
                tran_list.AddRange(GetAllTrans(child, tran_name));
            }
        }
        return tran_list;
    }
	
	/// <summary>
	/// Shared by GetTrans, GetActiveTrans, GetAllTransContains and GetAllNeedTrans; each clears it
	/// before use.
	/// </summary>
	static private Queue<Transform> m_queue_tran = new Queue<Transform>();
	
	static private void GetAllNeedTrans(Transform trans,ref Hashtable needName,ref Hashtable res_hash )
	{
		Transform child = null;
		m_queue_tran.Clear();
		m_queue_tran.Enqueue(trans);
        while (m_queue_tran.Count > 0)
        {
            Transform item_trans = m_queue_tran.Dequeue();
			if(needName.Contains(item_trans.name))
			{
				// Removing the name means only the first breadth-first match, the shallowest, is
				// recorded. Adding to res_hash throws if it already holds that name. The whole
				// tree is still walked after every name is found.
				needName.Remove(item_trans.name);
                res_hash.Add(item_trans.name, item_trans);
			}	
			for(int i = 0,imax = item_trans.childCount; i < imax; i++)
			{
				child = item_trans.GetChild(i);
				m_queue_tran.Enqueue(child);
			}
		}
	}
	// MD5 转String
	static public string GetMd5(byte[] md5_object)
	{
		MD5 md5 =  MD5.Create();
		byte[] textBytes = md5.ComputeHash(md5_object);
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < textBytes.Length; i++)
		{
			// Lowercase two-digit hex per byte, so the 16-byte MD5 digest becomes a 32-character
			// string.
			sb.Append(textBytes[i].ToString("x2"));
		}
		return sb.ToString();
	}
	static public void SetDirty(UnityEngine.Object obj)
	{
	}
	/// <summary>
	/// 得到类型名字
	/// </summary>
	static public string GetTypeName<T>()
	{
		string s = typeof(T).ToString();
		if (s.StartsWith("UI")) s = s.Substring(2);
		else if (s.StartsWith("UnityEngine.")) s = s.Substring(12);
		return s;
	}

	static public string GetTypeName(UnityEngine.Object obj)
	{
		// Unity's overloaded == also treats destroyed objects as null here.
		if(obj == null)return "Null";
		string s = obj.GetType().ToString();
		if (s.StartsWith("UI")) s = s.Substring(2);
		else if (s.StartsWith("UnityEngine.")) s = s.Substring(12);
		return s;
	}
	/// <summary>
	/// Enables or disables the children.设置了自己，相应孩子也改变
	/// </summary>
	static public void SetActiveSelf(Transform trans, bool state)
	{
		// Changes only this object's own activeSelf, leaving children's flags untouched; a null
		// transform is ignored.
		if(trans != null)
			Util.SetActiveSelf(trans.gameObject,state);
	}
	static public string GetAssetPath()
	{
        string path = "jar:file://" + Application.dataPath + "!/assets/";
        Debuger.LogError("GetAssetPath " + path);
		Debuger.LogError("GetAssetPath " + path);
		return path;
	}
    static public string GetPersistentDataPath()
    {
        string path = Application.persistentDataPath + "/";
        return path;
    }
    static public string GetProtocolPath()
    {
        string path = GetPersistentDataPath() + "Protocol/";
        // Creates the folder on demand, so callers can write into the returned path right away.
        if (!Directory.Exists(path))
        {
            CFileUtil.CreateDirectory(path);
        }
        return path;
    }
	#region Character
	static public string SubCharArray(byte[] array, int begin, int length)
	{
		// Throws if begin + length runs past the array. The copied bytes are decoded as UTF-8, so
		// a slice that splits a multi-byte character yields a replacement character.
		byte[] tmp = new byte[length];
		Array.Copy(array, begin, tmp, 0, length);
		return Encoding.UTF8.GetString(tmp);
	}
	static public string SubCharArray(char[] array, int begin, int length)
	{
		StringBuilder tmp = new StringBuilder();
		for(int i = begin; i < begin + length; i++)
		{
			tmp.Append(array[i]);
		}
		return tmp.ToString();
	}
	#endregion
	/// <summary>
	/// 标识符(GG或者FB的，但是android6.0与FB的冲突)
	/// </summary>
	/// <returns></returns>
	static public string GetDeviceId()
	{
        return AndroidSetting.GetIdfa();
	}
	static public string GetAdvertiseId()
	{
		// Returns the same value as GetDeviceId.
		return GetDeviceId();
	}
	static public string GameCenterId()
	{
		return CGameCenter.GetLocalUser();
	}
	static private string m_device_desc = null;
	static private string m_os_desc = null;
	/// <summary>
	/// 设备型号
	/// </summary>
	/// <returns></returns>
	static public string GetDevice()
	{
		// Cached after the first call. "iPhone9,1" becomes "iPhone9". An empty model becomes
		// "none", and spaces and newlines become underscores before URL escaping.
		if(!string.IsNullOrEmpty(m_device_desc)) return m_device_desc;
		
		m_device_desc = SystemInfo.deviceModel;
		
		if(m_device_desc == string.Empty) 
			m_device_desc = "none";
        m_device_desc = m_device_desc.Split(',')[0];
		m_device_desc = m_device_desc.Replace(" ","_");
		m_device_desc = m_device_desc.Replace("\n","_");
		m_device_desc = WWW.EscapeURL(m_device_desc);
		return m_device_desc;
	}
	/// <summary>
	/// 操作系统
	/// </summary>
	/// <returns></returns>
	static public string GetOS()
	{
		// Same caching and cleaning as GetDevice, but without cutting at a comma.
		if(!string.IsNullOrEmpty(m_os_desc)) return m_os_desc;
		
		m_os_desc = SystemInfo.operatingSystem;
		
		if(m_os_desc == string.Empty) 
			m_os_desc = "none";
		m_os_desc = m_os_desc.Replace(" ","_");
		m_os_desc = m_os_desc.Replace("\n","_");
		m_os_desc = WWW.EscapeURL(m_os_desc);
		return m_os_desc;
	}

	static public int GetiOSVersion()
	{
		int ret = 0;
		return ret;
	}
	static public string AddParam(object val)
	{
		if (val == null) return string.Empty;
		// Wraps a value in brackets; GetParamList reverses this, so AddParamList of 12 and 34
		// gives "[12][34]", which parses back to "12" and "34".
		return "[" + val.ToString() + "]";
	}

	static public string AddParamList(List<object> list)
	{
		if (list == null) return string.Empty;
		string ret = string.Empty;
		for (int i = 0; i < list.Count; i++)
		{
			ret += AddParam(list[i]);
		}
		return ret;
	}
	static public long GetLongParam(string name)
	{
		long ret = - 1;
		List<string> tmp_str = GetParamList(name);
		// Returns -1 when there is no bracketed value. If the first value is not a number it
		// returns 0, because TryParse writes 0 on failure.
		if (tmp_str.Count > 0) long.TryParse(tmp_str[0], out ret);
		return ret;
	}
	static public List<string> GetParamList(string name)
	{
		List<string> ret = new List<string>();
		if (string.IsNullOrEmpty(name)) return ret;
		int start_point = 0;
		int end_point = 0;
		// For "[12][34]", the '[' at 0 sets start 1 and the ']' at 3 yields "12", then "34"
		// follows. Empty brackets are skipped because start is not below end. Text before a ']'
		// with no earlier '[' is also returned, since start begins at 0.
		for (int i = 0; i < name.Length; i++)
		{
			if (name[i] == '[')
			{
				start_point = i + 1;
				if (start_point >= name.Length) break;
			}
			if (name[i] == ']')
			{
				end_point = i;
			}
			if (name[i] == ']' && start_point < end_point)
			{
				string pn = name.Substring(start_point, end_point - start_point);
				ret.Add(pn);
			}
		}
		return ret;
	}
	static public List<string> GetParamListByPattern(string name, string pattern)
	{
		List<string> ret = new List<string>();
		Regex reg = new Regex(pattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
		for (Match mac = reg.Match(name); mac.Success; mac = mac.NextMatch())
		{
			// Each successive match's text is added; Multiline and IgnoreCase apply to the
			// pattern.
			ret.Add(mac.ToString());
		}
		return ret;
	}

	/// <summary>
	/// 排除名字集合后深度遍历取transform
	/// </summary>
	static public List<Transform> GetExcludeContainTrans(Transform parentTrans, List<string> exclude_names)
	{
		if (parentTrans == null)
		{
			Debuger.LogError("[GetExcludeContainTrans error.]: ");
			return null;
		}
		List<Transform> res_list = new List<Transform>();

		Transform ret = null;
		// A local queue is used because IsInExcludeList calls GetTrans, which clears the shared
		// m_queue_tran.
		Queue<Transform> queue_tran = new Queue<Transform>();
		queue_tran.Enqueue(parentTrans);
		while (queue_tran.Count > 0)
		{
			Transform item_trans = queue_tran.Dequeue();
			// A node whose subtree contains no excluded name is taken whole; otherwise its
			// non-excluded children are queued and tested in turn. If root has children A and B,
			// and X sits under B, excluding "X" returns just [A].
			bool is_in_hash = IsInExcludeList(exclude_names, item_trans);
			if (!is_in_hash)
			{
				res_list.Add(item_trans);
			}
			else
			{
				for (int i = 0, imax = item_trans.childCount; i < imax; i++)
				{
					ret = item_trans.GetChild(i);
					if (!exclude_names.Contains(ret.name))
						queue_tran.Enqueue(ret);
				}
			}
		}
		return res_list;
	}
	static private bool IsInExcludeList(List<string> exclude_names, Transform trans)
	{
		for (int i = 0; i < exclude_names.Count; i++)
		{
			// GetTrans also tests the node itself, so this is true if the node or any descendant
			// has an excluded name. This is one search per name per visited node.
			if (GetTrans(trans, exclude_names[i]) != null)
				return true;
		}
		return false;
	}
	/// <summary>
	/// 得到相对于root节点的相对路径
	/// </summary>
	static public Transform GetTransByPath(Transform root, string path)
	{
		Transform item = root;
		// Comma-separated names, one per level, matched against direct children only.
		// "Panel,Button" finds root/Panel/Button, taking the first child with each name; any miss
		// returns null.
		string[] ary = path.Split(',');
		int idx = 0;
		while (item != null && idx < ary.Length)
		{
			bool found = false;
			for (int i = 0, imax = item.childCount; i < imax; i++)
			{
				Transform tmp = item.GetChild(i);
				if (tmp.name == ary[idx])
				{
					idx += 1;
					item = tmp;
					found = true;
					break;
				}
			}
			if (!found)
			{
				item = null;
			}
		}
		return item;
	}
	static public void LogHash(Hashtable map)
	{
		foreach (DictionaryEntry entry in map)
		{
			Debuger.LogWarning(entry.Key + "  ,  " + entry.Value);
		}
	}
	static public EnumErrType CheckInputName(string new_name, int shortest = 3)
	{
		// 长度限制
		if (string.IsNullOrEmpty(new_name)) return EnumErrType.name_empty_err;
		// Empty text is checked first, then length against shortest (default 3). After that only
		// ASCII letters, digits and '_' are allowed, so "ab" is too short and "a b c" fails on its
		// spaces.
		if (new_name.Length < shortest) return EnumErrType.name_short_err;
		// 特殊字符限制
		for (int i = 0; i < new_name.Length; i++)
		{
			if (new_name[i] < 'a' || new_name[i] > 'z')
			{
				if (new_name[i] < 'A' || new_name[i] > 'Z')
				{
					if (new_name[i] < '0' || new_name[i] > '9')
					{
						if (new_name[i] != '_')
						{
							return EnumErrType.name_sp_char_err;
						}
					}
				}
			}
		}
		return EnumErrType.none;
	}

	static public EnumErrType CheckInputNickName(string new_name)
	{
		// 长度限制
		if (string.IsNullOrEmpty(new_name)) return EnumErrType.name_empty_err;
		// Only lengths 3 and 4 are accepted, and unlike CheckInputName an underscore is rejected.
		if (new_name.Length != 4 && new_name.Length != 3) return EnumErrType.name_length_err;
		// 特殊字符限制
		for (int i = 0; i < new_name.Length; i++)
		{
			if(new_name[i] < 'a' || new_name[i] > 'z')
			{
				if(new_name[i] < 'A' || new_name[i] > 'Z')
				{
					if(new_name[i] < '0' || new_name[i] > '9')
					{
						return EnumErrType.name_sp_char_err;
					}
				}
			}
		}
		return EnumErrType.none;
	}

	static public Coord StringToCrood(string coord_str)
	{
		Coord item = new Coord();
		if(coord_str.Length < 3)
		{
			return item;
		}
		string tmp = string.Empty;
		// The first and last characters are dropped without being checked, so "(12,34)" becomes
		// "12,34", giving x 12 and y 34. Input shorter than 3 returns a default Coord; non-numeric
		// parts make int.Parse throw.
		tmp = coord_str.Substring(1, coord_str.Length-1);
		coord_str = tmp;
		tmp = coord_str.Substring(0, coord_str.Length-1);
		string[] str = new string[2]; 
		str = tmp.Split(',');
		item.m_x = int.Parse(str[0]);
		item.m_y = int.Parse(str[1]);
		return item;
	}

	static public Coord StringToKindomCoords(string coord_str, ref int kingdom_id)
	{
		Coord item = new Coord();
		if(coord_str.Length < 3)
		{
			return item;
		}
		string tmp = string.Empty;
		tmp = coord_str.Substring(1, coord_str.Length-1);
		coord_str = tmp;
		tmp = coord_str.Substring(0, coord_str.Length-1);
		
		string[] str = new string[3]; 
		str = tmp.Split(',');
		// Each part loses its leading non-digits first, so "(k1,x20,y30)" gives kingdom 1, x 20
		// and y 30. A part with no digits becomes empty, and int.Parse throws on it.
		kingdom_id = int.Parse(RemoveNoNumString(str[0]));
		item.m_x = int.Parse(RemoveNoNumString(str[1]));
		item.m_y = int.Parse(RemoveNoNumString(str[2]));
		
		return item;
	}

	/// <summary>
	/// 移除string前面的非数字数据
	/// </summary>
	/// <returns>The no number string.</returns>
	static public string RemoveNoNumString(string str)
	{
		int i = 0;
		for (int length = str.Length; i < length; ++i)
		{
			// 48 and 57 are the character codes of '0' and '9'. Everything before the first digit
			// is dropped, including a minus sign, so "ab-12" gives "12".
			if (str[i] >= 48 && str[i] <= 57)
				break;
		}
		if (i >= str.Length) return string.Empty;
		return str.Substring(i);
	}
    /// <summary>
    /// 比较字符串
    /// </summary>
    /// <param name="source_name"></param>
    /// <param name="target_name"></param>
    /// <returns></returns>
    static public bool CompareStringCaseInsensitive(string source_name, string target_name)
    {
        // Despite the summary, this is a containment test: it is true when target appears anywhere
        // in source, ignoring case under the current culture. Null arguments throw.
        source_name = source_name.ToLower();
        target_name = target_name.ToLower();

        return source_name.Contains(target_name);
    }

	static public Coord IntToCoord(int pos)
	{
		Coord c = new Coord();

		return c;
	}

	static public int CoordToInt(Coord coord)
	{
		int pos = 0;
		
		return pos;
	}
	
	static public string CoordToString(long city_id)
	{
		Coord c = new Coord ();
		// The id packs x * 10000 + y, so 1230045 gives "(123,45)".
		c.m_x = (int)(city_id / 10000);
		c.m_y = (int)(city_id % 10000);
		return "(" + c.m_x + "," + c.m_y + ")";		
	}

	static public string CoordToString(long x, long y)
	{
		return "(" + x + "," + y + ")";		
	}

	static public string CoordToString(Coord coord)
	{
		return "(" + coord.m_x + "," + coord.m_y + ")";		
	}
	public static char OnValidate(string text, int pos, char ch)
	{
		// 支持字母与数字
		if(ch >= 'A' && ch <= 'Z')
			return ch;
		
		if(ch >= 'a' && ch <= 'z')
			return ch;

		if(ch >= '0' && ch <= '9')
			return ch;

		// 支持下划线
		if(ch == '_')
			return ch;
		
		return (char)0;
	}

	public static string SecToHourTime(int sec)
	{
		string rt = string.Empty;
        if (sec < 0)
        {
            sec = 0;
        }
		if(sec < 60)
		{
			rt = sec + "s";
		}
		else if(sec < 3600)
		{
			// Fractional units are kept: 90 gives "1.5m", and the decimal separator follows the
			// current culture.
			rt = ((float)sec /60).ToString() + "m";
		}
		else if(sec < 3600*24)
		{
			rt = ((float)sec /3600).ToString() + "h";
		}
		else
		{
			rt = ((float)sec /(3600*24)).ToString() + "d";
		}

		return rt;

	}

    //秒换算成易读文本
    public static string SecToShortHourTime(int sec)
    {
        string rt = string.Empty;
        if (sec < 0)
        {
            sec = 0;
        }
        // Integer split into units with zero units omitted, so 3725 gives "1h2m5s". Unlike
        // SecToString, zero gives an empty string.
        int d = sec / 86400;
        int h = (sec % 86400) / 3600;
        int m = (sec % 86400 %3600) / 60;
        int s = (sec % 86400 %3600 %60) ;
        if (d > 0)
        {
            rt = rt + d.ToString() + "d";
        }
        if (h > 0)
        {
            rt = rt + h.ToString() + "h";
        }
        if (m > 0)
        {
            rt = rt + m.ToString() + "m";
        }
        if (s > 0)
        {
            rt = rt + s.ToString() + "s";
        }
        return rt;
    }
    public static GameObject UI_root
    {
        get {
            // Looked up by name on first use and again whenever the cached object is null or
            // destroyed.
            if (ui_root == null)
            {
                ui_root = GameObject.Find("UI_root");
            }
            return ui_root;
        }
    }
    static private GameObject ui_root = null;
    static public void AdaptParticles(Transform root)
    {
        List<ParticleSystem> list = new List<ParticleSystem>();
        Util.GetAllWidget<ParticleSystem>(root, ref list);
        int list_cnt = list.Count;
        GameObject ui_root = Util.UI_root;
        if (ui_root == null)
        {
            return;
        }
        UIRoot window = ui_root.transform.GetComponent<UIRoot>();
        // For example, activeHeight 1280 and manualHeight 640 give 2, halving each start size.
        // Sizes are divided again on every call.
        float TimeScale = (float)window.activeHeight / (float)window.manualHeight;
        for (int i = 0; i < list_cnt; i++)
        {
            ParticleSystem cur = list[i];
            if (cur != null)
            {
                // Reading .materials gives the renderer its own material copies before their queue
                // is raised.
                foreach (var mat in cur.GetComponent<Renderer>().materials)
                {
                    mat.renderQueue = 4000;
                }
                cur.startSize = cur.startSize / TimeScale;
                cur.Play();
            }
        }
    }
    /// <summary>
	/// 给widget节点以及特效tag的物体设置SortingOrder,远端特效往往需要先设置节点为widget
	/// </summary>
	/// <param name="root">Root.</param>
	/// <param name="sortingorder">Sortingorder.</param>
	public static void AdjustSortingOrder(Transform root, int sortingorder)
	{
		// Everything under root gets the base order first. Each ResetSortingOrder subtree,
		// inactive ones included, is then overwritten with base plus its m_sortorder, so base 10
		// with offset 2 gives 12.
		RealAdjustSortingOrder(root, sortingorder);
		ResetSortingOrder[] reset_tags = root.GetComponentsInChildren<ResetSortingOrder>(true);
		for(int i = 0, imax = reset_tags.Length; i < imax; i++)
		{
			RealAdjustSortingOrder(reset_tags[i].transform, sortingorder + reset_tags[i].m_sortorder);
		}
	}
	
	static private void RealAdjustSortingOrder(Transform root, int sortingorder)
	{
		// Both Renderers and UIPanels are found with inactive objects included.
		Renderer[] renders = root.GetComponentsInChildren<Renderer>(true);
		for(int i = 0, imax = renders.Length; i < imax; i++)
		{
			renders[i].sortingOrder = sortingorder;
		}
		
		UIPanel[] panels = root.GetComponentsInChildren<UIPanel>(true);
		for(int i = 0, imax = panels.Length; i < imax; i++)
		{
			panels[i].sortingOrder = sortingorder;
		}
	}
	/// <summary>
	/// 调整render队列和渲染序列
	/// </summary>
	/// <param name="root">Root.</param>
	/// <param name="RendererQueue">Renderer queue.</param>
	/// <param name="SortingOrder">Sorting order.</param>
	public static void AdjustRenderQueue(Transform root, int RendererQueue = -1, int SortingOrder = -1)
	{
		List<Renderer> list = new List<Renderer>();
		Util.GetAllWidget<Renderer>(root, ref list);
		int list_cnt = list.Count;
		for(int i = 0; i < list_cnt; i++)
		{
			Renderer cur = list[i];
			// -1 in either argument leaves that setting unchanged, so AdjustRenderQueue(root,
			// 3100) changes only the material queues.
			if(SortingOrder != -1)
			{
				cur.sortingOrder = SortingOrder;
			}
			if (cur != null)
			{
				foreach (var mat in cur.materials)
				{
					if(RendererQueue != -1)
					{
						mat.renderQueue = RendererQueue;
					}
				}
			}
		}
	}
	/// <summary>
	/// 判断是否为ipad
	/// </summary>
	public static bool IsIpad()
	{
		bool is_ipad = false;
		is_ipad = Const.IS_IPAD;
		//根据宽高比再次判定
		double width_height = (double)(Screen.height) / (double)(Screen.width);
		if (width_height < 1.45)
		{
			is_ipad = true;
		}
		else if (width_height > 1.55)
		{
			is_ipad = false;
		}
		return is_ipad;
	}
	/// <summary>
	/// 获取windows平台（临时处理，非正式版本）
	/// </summary>
	public static string GetPlatform()
	{
		return "android";
	}
	static private float time = 0f;
	static private float timeIdx = 0f;
	static private float delta_time = 0f;
	/// <summary>
	/// for debug, 显示时间差,i 保证debug setting 中index 一致
	/// </summary>
	static public float ShowDeltaTime(int index = 0, bool init = false)
	{
		// A non-zero index relabels the counter; init resets the timer so the delta is measured
		// from startup. Each call logs and returns the time since the previous call.
		if(index != 0)
		{
			timeIdx = index;
		}
		
		if(init)
		{
			time = 0;
			timeIdx = 0;
		}
		
		delta_time = Time.realtimeSinceStartup - time;
		Debug.Log(timeIdx + " === " + (Time.realtimeSinceStartup - time));
		timeIdx += 1;
		time = Time.realtimeSinceStartup;
		return delta_time;
	}
	static public void ShowDebugInfo(params object[] objs)
	{
		string res_str = "debug ===> ";
		foreach(object tmp in objs)
		{
			// Every argument must be non-null, since ToString is called on each one.
			res_str += tmp.ToString();
			res_str += ", ";
		}
		
		Debug.Log(res_str);
	}
	
	static public long Max(params long[] vals)
	{
		// An empty argument list returns long.MinValue; Min returns long.MaxValue in that case.
		long res = long.MinValue;
		foreach(long tmp in vals)
		{
			if(tmp > res)
			{
				res = tmp;
			}
		}
		
		return res;
	}
	
	static public long Min(params long[] vals)
	{
		long res = long.MaxValue;
		foreach(long tmp in vals)
		{
			if(tmp < res)
			{
				res = tmp;
			}
		}
		
		return res;
	}

    static public void ChangeWindowPos(string window_name, int offset, bool isRelative = true)
    {
    }

    static public long GetIapInstantIdByItemName(string name)
    {
        //固定是name参数中的第一个，项目ID是第二个
        List<string> param_list = GetParamList(name);
        long instant_id = 0;
        long.TryParse(param_list[0], out instant_id);
        return instant_id;
    }
    static public long GetIapProjectIdByItemName(string name)
    {
        List<string> param_list = GetParamList(name);
        long project_id = 0;
        long.TryParse(param_list[1], out project_id);
        return project_id;
    }

	public static int GetChildCount(Transform root)
	{
		// Counts root plus every descendant, so a leaf gives 1 and null gives 0.
		int count = 0;
		if(root != null)
		{
			count++;
			for(int i = 0; i < root.childCount; i++)
			{
				count += GetChildCount(root.GetChild(i));
			}
		}
		return count;
	}

    public static void ReStartAnimtor(Transform parent)
    {
        if(parent != null)
        {
            Animator[] animators = parent.GetComponentsInChildren<Animator>(true);
            foreach (Animator anim in animators)
            {
                // Restarts each Animator's current layer-0 state from normalized time 0, including
                // Animators on inactive objects.
                anim.Play(anim.GetCurrentAnimatorStateInfo(0).shortNameHash , 0 , 0.0f);
            }
        }
    }

	/// <summary>
	/// 获取父轴所有Animation的最大时间
	/// </summary>
	public static float GetAnimtorLength(Transform parent)
	{
		float length = 0.0f;
		if (parent != null)
		{
			Animator[] animators = parent.GetComponentsInChildren<Animator>(true);
			foreach (Animator anim in animators)
			{
				// Only the current layer-0 state of each Animator is counted.
				length = Mathf.Max(length , anim.GetCurrentAnimatorStateInfo(0).length);
			}

            ParticleSystem[] particles = parent.GetComponentsInChildren<ParticleSystem>(true);
            foreach(ParticleSystem particle in particles)
            {
                // Looping or non-emitting systems are ignored. With a delay of 0.5, a duration of
                // 2 and a lifetime of 1 the result is 0.5 + 2 = 2.5; a zero emission rate uses 0.5
                // + 1 instead.
                if(particle.enableEmission && !particle.loop)
                {
                    float particle_length = 0.0f;
                    if(particle.emissionRate <= 0.0f)
                    {
                        particle_length = particle.startDelay + particle.startLifetime;
                    }
                    else
                    {
                        particle_length = particle.startDelay + Mathf.Max(particle.duration, particle.startLifetime);
                    }
                    length = Mathf.Max(length, particle_length);
                }
            }
		}
		return length;
	}

    static private string S_STREAMING_ASSETS_PATH = string.Empty;
    static public string GetStreamingAssetsPath()
    {
        // Built once from Application.streamingAssetsPath with a trailing slash, then reused.
        if(S_STREAMING_ASSETS_PATH == string.Empty)
        {
            S_STREAMING_ASSETS_PATH = Application.streamingAssetsPath + "/";
        }
        return S_STREAMING_ASSETS_PATH;
    }
    /// <summary>
    /// 获取语言字符串，用于资源文件夹下的语言字符串
    /// </summary>
    /// <param name="language"></param>
    /// <returns></returns>
    public static string GetCurLanguageString(int language)
    {
        string res_string = "english";
        return res_string;
    }
}
