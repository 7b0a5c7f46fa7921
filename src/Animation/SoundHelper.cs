/*
 * Fades AudioSource volume by adding TweenVolume components to this object. It tracks them in a
 * static dictionary keyed by clip name, so each clip has at most one live fade, and starting a new
 * fade on a clip replaces the old one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundHelper : MonoBehaviour
{
	public static Dictionary<string, TweenVolume> cur_tween_dic = new Dictionary<string, TweenVolume>();

	public void TweenVolume(AudioSource source, float to, float duration, float delay = 0, Action call_func = null)
	{
		string cur_name = source.clip.name;

		if(cur_tween_dic.ContainsKey(cur_name))
		{
			GameObject.Destroy(cur_tween_dic[cur_name]);
			cur_tween_dic.Remove(cur_name);
		}

		TweenVolume tv = gameObject.AddComponent<TweenVolume>();
		tv.audioSource = source;
		tv.from = source.volume;
		tv.to = to;
		tv.duration = duration;
		tv.delay = delay;
		// On finish, the entry and component are removed before the caller's callback runs, so
		// that callback can start a fresh fade on the same clip.
		tv.SetOnFinished(()=>{
			if(cur_tween_dic.ContainsKey(cur_name))
			{
				cur_tween_dic.Remove(cur_name);
			}
			GameObject.Destroy(tv);
			if(call_func != null)
			{
				call_func();
			}
		});
		tv.PlayForward();

		cur_tween_dic.Add(cur_name, tv);
	}

	/// <summary>
	/// Does nothing if the name has no fade.
	/// </summary>
	public void StopTween(string name)
	{
		if(cur_tween_dic.ContainsKey(name))
		{
			GameObject.Destroy(cur_tween_dic[name]);
			cur_tween_dic.Remove(name);
		}
	}
}
