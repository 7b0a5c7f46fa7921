/*
 * Plays background music and sound effects as AudioSource components on the SoundHelper object, or
 * forwards to NewSoundManager when Const.USE_WWISE is set. s_playing_dict maps each sound name to
 * its source, and clips come from a 15-entry pool that unloads through ResMgr but may only evict
 * clips not in that dictionary. PlayBG swaps or crossfades the single background track, Play can
 * duck it under an effect, and one-shot sounds are destroyed after they finish. Init must run
 * first, since it creates the pool and the helper.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager
{
	static string s_sound_path = "Music/";
	static Dictionary<string, SoundData> s_playing_dict = new Dictionary<string, SoundData>();
	static ObjectPool<string, AudioClip> s_music_pool;
	static bool s_music_switch =true, s_sound_switch = true;
	static SoundHelper s_helper = null;
	static bool s_has_init = false;

	static AudioSource s_cur_bgm = null;
	static string s_cur_bgm_name = string.Empty;

	public static void Init()
	{
		// Only the first Init after start or UnInit does work; UnInit only clears the flag.
		if(!s_has_init)
		{
			s_has_init = true;
			s_music_pool = new ObjectPool<string, AudioClip>(15);
			s_music_pool.HandleRemove = UnloadMusic;
			s_music_pool.CanRemove = CheckCanRemove;
			Manager.GetManagerObj().AddComponent<AudioListener>();
			s_helper = Manager.GetManagerObj().AddComponent<SoundHelper>();
			s_playing_dict.Clear();
		}
	}

	public static void UnInit()
	{
		s_has_init = false;
	}

	public static void SetSoundSwitch(bool music_on, bool sound_on)
	{
		if(Const.USE_WWISE)
		{
			string name = sound_on ? "Play_Sound" : "Stop_Sound";
			string musicName = music_on ? "Play_BGM" : "Stop_BGM";
			NewSoundManager.Play(name);
			NewSoundManager.Play(musicName);
		}
		else
		{
			if(sound_on != s_sound_switch)
			{
				s_sound_switch = sound_on;
				// Turning sound off mutes every non-background source and removes fades that could
				// raise their volume again.
				if(!s_sound_switch)
				{
					foreach(KeyValuePair<string, SoundData> pair in s_playing_dict)
					{
						if(!pair.Value.m_is_bg)
						{
							pair.Value.m_audio_source.volume = 0;
						}
					}

					TweenVolume[] tweens = s_helper.GetComponents<TweenVolume>();
					foreach(TweenVolume tv in tweens)
					{
						if(s_playing_dict.ContainsKey(tv.audioSource.name))
						{
							GameObject.Destroy(tv);
						}
					}
				}
			}
			if(music_on != s_music_switch)
			{
				s_music_switch = music_on;
				// Music off zeroes the current track and destroys its fades so they cannot undo
				// the mute; music on sets it back to full volume.
				if(!s_music_switch && s_cur_bgm != null)
				{
					s_cur_bgm.volume = 0;
					TweenVolume[] tweens = s_helper.GetComponents<TweenVolume>();
					foreach(TweenVolume tv in tweens)
					{
						if(tv.audioSource == s_cur_bgm)
						{
							GameObject.Destroy(tv);
						}
					}
				}
				else if(s_music_switch && s_cur_bgm != null)
				{
					s_cur_bgm.volume = 1;
				}
			}
		}
	}

	public static bool PlayBG(string sound_name, float wait_time = 0)
	{
		if(Const.USE_WWISE)
		{
			NewSoundManager.Play(sound_name);
			return true;
		}
		// Asking for the track already playing does nothing and reports success.
		if(s_cur_bgm_name == sound_name)
		{
			return true;
		}
	
		AudioSource cur_source;
		
		if(s_playing_dict.ContainsKey(sound_name))
		{
			cur_source = s_playing_dict[sound_name].m_audio_source;
			cur_source.volume = s_music_switch ? 1 : 0;
		}
		else
		{
			cur_source = GetAudioSource(sound_name, true, s_music_switch, true);
		}
		
		if(cur_source == null)
		{
			return false;
		}

		// Cancels any fade still running on the new clip, such as an earlier fade-out.
		s_helper.StopTween(cur_source.clip.name);

		// Crossfade: the old track fades to 0 and is then unregistered, destroyed and deleted from
		// the pool, while the new one rises from 0 to 1 after 0.1 s. Otherwise the old track stops
		// at once.
		if(s_music_switch && (s_cur_bgm != null) && wait_time > 0.001f)
		{
			string cur_name = s_cur_bgm.clip.name;
			s_helper.TweenVolume(s_cur_bgm, 0, wait_time, 0, ()=>{
				if(s_playing_dict.ContainsKey(cur_name))
				{
					SoundData cur_data = s_playing_dict[cur_name];
					s_playing_dict.Remove(cur_name);
					GameObject.Destroy(cur_data.m_audio_source);
					s_music_pool.DeleteObject(cur_name);
				}
			});
			cur_source.volume = 0;
			s_helper.TweenVolume(cur_source, 1, wait_time, 0.1f, ()=>{});
		}
		else if(s_cur_bgm != null)
		{
			string cur_name = s_cur_bgm.clip.name;
			Stop(cur_name, 0);
		}

		cur_source.Play();
		s_cur_bgm = cur_source;
		s_cur_bgm_name = sound_name;
		return true;
	}

	public static bool Play(string sound_name, bool reset = false, bool loop = false, float weak_bg_time = 0)
	{
		if(Const.USE_WWISE)
		{
			NewSoundManager.Play(sound_name);
			return true;
		}
		if(!s_sound_switch)
		{
			return true;
		}

		// A sound already playing is not restarted unless reset is set.
		if(s_playing_dict.ContainsKey(sound_name) && !reset)
		{
			return true;
		}

		AudioSource cur_source = GetAudioSource(sound_name, loop, s_sound_switch, false);
		
		if(cur_source == null)
		{
			return false;
		}
		
		if(s_cur_bgm != null && weak_bg_time > 0.001f)
		{
			// Example: a 3 s clip with weak_bg_time 0.5 dips the music by 0.5 s, waits max(0, 3 -
			// 1) = 2 s, and rises over 0.5 s, reaching full volume as the clip ends.
			float cur_length = cur_source.clip.length;
			s_helper.TweenVolume(cur_source, 1, weak_bg_time, 0, null);
			cur_source.volume = 0;
			// SoundHelper keeps one tween per clip, so the rise starts when the dip ends
			AudioSource cur_bgm = s_cur_bgm;
			s_helper.TweenVolume(cur_bgm, 0.05f, weak_bg_time, 0, ()=>{
				s_helper.TweenVolume(cur_bgm, 1, weak_bg_time, Mathf.Max(0, cur_length - 2 * weak_bg_time), null);
			});
			cur_source.Play();
		}
		else
		{
			cur_source.Play();
		}

		if(!loop)
		{	
			s_helper.StartCoroutine(DelayDestroyAudioSource(cur_source, sound_name));
		}
		return true;
	}
	
	public static void Stop(string sound_name, float weak_time = 0)
	{
		if(Const.USE_WWISE)
		{
			NewSoundManager.Stop(sound_name);
		}
		else
		{
			s_helper.StopTween(sound_name);
			if(s_playing_dict.ContainsKey(sound_name))
			{
				SoundData data = s_playing_dict[sound_name];
				s_playing_dict.Remove(sound_name);
				// Stopping the current track clears both background references so PlayBG will not
				// treat it as still playing.
				if(data.m_audio_source == s_cur_bgm)
				{
					s_cur_bgm = null;
					s_cur_bgm_name = string.Empty;
				}
				
				// With a fade, destruction waits for the fade to end; the null check covers a
				// source destroyed meanwhile.
				if(weak_time > 0.001f)
				{
					s_helper.TweenVolume(data.m_audio_source, 0, weak_time, 0, ()=>{
						if(data.m_audio_source != null)
						{
							GameObject.Destroy(data.m_audio_source);
						}
					});
				}
				else
				{
					GameObject.Destroy(data.m_audio_source, weak_time);
				}
			}
		}
	}
	
	/// <summary>
	/// Clips come from the pool, or are loaded on a miss; a null clip returns null with nothing
	/// added. Volume starts at 1 or 0 according to the switch.
	/// </summary>
	private static AudioSource GetAudioSource(string sound_name, bool loop, bool switch_on, bool is_bg)
	{
		AudioClip cur_audio = null;
		
		if(!s_music_pool.GetObject(sound_name, ref cur_audio))
		{
			cur_audio = LoadMusic(sound_name);
		}
		
		if(cur_audio == null)
		{
			return null;
		}
		
		AudioSource cur_source = s_helper.gameObject.AddComponent<AudioSource>();
		cur_source.clip = cur_audio;
		cur_source.loop = loop;
			
		cur_source.volume = switch_on ? 1 : 0;
		
		// If the name is already registered, the new source is still returned, but the dictionary
		// keeps the earlier one.
		if(!s_playing_dict.ContainsKey(sound_name))
		{
			s_playing_dict.Add(sound_name, new SoundData{m_audio_source = cur_source, m_is_bg = is_bg});
		}
		
		return cur_source;
	}
	
	private static IEnumerator DelayDestroyAudioSource(AudioSource cur_source, string sound_name)
	{
		// Waits the clip length in real time, then one frame at a time while it still plays,
		// before unregistering and destroying it.
		yield return new WaitForSecondsRealtime(cur_source.clip.length);
		while(cur_source != null && cur_source.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		if(cur_source != null)
		{
			if(s_playing_dict.ContainsKey(sound_name))
			{
				s_playing_dict.Remove(sound_name);
			}

			if(cur_source.clip != null)
			{
				s_helper.StopTween(cur_source.clip.name);
			}
		
			GameObject.DestroyObject(cur_source);
		}
	}

	public static AudioClip LoadMusic(string name)
	{
		if(Const.USE_WWISE)
		{
			return null;
		}
		// A pooled clip is returned directly; a newly loaded one is added to the pool only if it
		// is not null.
		if(s_music_pool.ContainsKey(name))
		{
			AudioClip clip = null;
			s_music_pool.GetObject(name, ref clip);
			return clip;
		}
		
		AudioClip return_clip = ResMgr.GetMusic(name) as AudioClip;
		if(return_clip != null)
		{
			s_music_pool.AddObject(name, return_clip, string.Empty);
		}
		return return_clip;
	}

	private static void UnloadMusic(string cur_music, AudioClip cur_audio)
	{
		ResMgr.UnLoadMusic(cur_music);
	}

	/// <summary>
	/// The pool may evict a clip only when no playing entry has that name.
	/// </summary>
	private static bool CheckCanRemove(string music, AudioClip audio)
	{
		bool ret = !s_playing_dict.ContainsKey(music);
		return ret;
	}


	private struct SoundData{
		public AudioSource m_audio_source;
		public bool m_is_bg;
	}
}
