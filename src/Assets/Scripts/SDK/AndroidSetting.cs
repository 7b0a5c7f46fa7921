/*
 * Fetches an id named idfa through a Java plugin class on Android, caching the current Unity
 * activity and the result in static fields shared by both methods. GetIdfa asks the plugin whether
 * Google Play services are available, taking the plugin's id if so and
 * SystemInfo.deviceUniqueIdentifier if not. Failures log an error and return empty, leaving the
 * cache empty so the next call tries again.
 */
using UnityEngine;
public class AndroidSetting
{
	private static string idfa = string.Empty;
	private const string LIB_NAME_PREFIX = "symera.android.notification.";
	//用来保存当前活动的Activity
	private static AndroidJavaObject activityContext;
	//方法，返回idfa
	public static string GetIdfa()
	{
		// Empty is the not-yet-fetched marker, so only a non-empty result is served from cache.
		if (idfa != string.Empty) {
			return idfa;
		}
		//如果当前没有引用则去引用当前的进程中的
		if (activityContext == null) {
			//声明一个AndroidJavaClass 拿到 com.unity3d.player.UnityPlayer
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			if (jc != null) {
			    //拿到当前进程的Activity
			    activityContext = jc.GetStatic<AndroidJavaObject> ("currentActivity");
			} else {
				Debug.LogError ("Android Player Null!");
				return string.Empty;
			}
		}
		//如果没有成功拿到则不再走下面
		if (activityContext == null) {
			Debug.LogError ("Android Context Null!");
			return string.Empty;
		}
		//直接调用插件方法
		try {
			AndroidJavaClass GooglePlayServiceProxy = new AndroidJavaClass (LIB_NAME_PREFIX + "GooglePlayServiceProxy");
			if (GooglePlayServiceProxy!=null) {
				// Java-side exceptions surface as AndroidJavaException and are caught below,
				// returning empty.
				if (GooglePlayServiceProxy.CallStatic<bool> ("IsGooglePlayServicescEnable", new object[]{ activityContext })) {
					idfa = GooglePlayServiceProxy.CallStatic<string> ("GetIdfa", new object[]{ activityContext });
				} else {
					idfa = SystemInfo.deviceUniqueIdentifier;
				}
			} else {
				Debug.LogError ("Android GooglePlayServiceProxy NULL!");
				return string.Empty;
			}
		} catch (AndroidJavaException e) {
			Debug.LogError ("AndroidJavaException:" + e.Message);
			return string.Empty;
		}
		// A returned string containing "Exception" is discarded and left empty for a later retry.
		if (idfa.Contains ("Exception")) {
			idfa = string.Empty;
		}
		return idfa;
	}

	// 是否支持GooglePlayService，也就是是否支持GoogleAD
	// @return Boolean
	public static bool IsGooglePlayServiceEnabled () {
		//如果当前没有引用则去引用当前的进程中的
		if (activityContext == null) {
			//声明一个AndroidJavaClass 拿到 com.unity3d.player.UnityPlayer
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (jc!=null) {
				//拿到当前进程的Activity
				activityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
			} else {
				Debug.LogError ("Android Player Null!");
				return false;
			}
		}
		//如果没有成功拿到则不再走下面
		if (activityContext == null)
		{
			Debug.LogError("Android Context Null!");
			return false;
		}
		AndroidJavaClass GooglePlayServiceProxy = new AndroidJavaClass(LIB_NAME_PREFIX + "GooglePlayServiceProxy");
		if (GooglePlayServiceProxy == null)
			return false;
		// Unlike GetIdfa, this call has no try block, so a Java exception reaches the caller.
		return GooglePlayServiceProxy.CallStatic<bool>("IsGooglePlayServicescEnable", new object[]{activityContext});
	}
}
