/*
 * Plays audio clips by name on AudioSource components added to the manager object. Loaded clips
 * are cached in a ten-entry pool, and live sources are tracked per name in m_playing_hash. Play
 * loads or reuses a clip, starts a source and launches a coroutine that destroys the source and
 * prunes the map when playback stops. Names given to InitBackgoundMusic count as background music
 * and follow the music switch; every other name follows the sound switch. Fades run as coroutines
 * started by name on the single component that Init creates, so Init must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : Manager {
	static ObjectPool<string, AudioClip> m_music_pool;
	static Dictionary<string, List<AudioSource>> m_playing_hash;
	static string music_source_path = "Music/";
	/// <summary>
	/// The component instance that hosts every coroutine this class starts.
	/// </summary>
	static MusicManager music_manager;

	//背景音乐
	static List<string> m_scene_music_array = new List<string>();
	static bool m_music_switch = true;
	static bool m_sound_switch = true;
	/// <summary>
	/// Number of prominent tracks started and not yet finished; PlayProminentMusic restores the
	/// background volume only after this falls back to zero.
	/// </summary>
	static int m_cur_prominent_music_num = 0;

	public static void Init(){
		m_music_pool = new ObjectPool<string, AudioClip>(10);
		m_music_pool.HandleRemove = UnloadMusic;
		// The pool may evict a clip only while no source for it is in the playing map; eviction
		// unloads the resource.
		m_music_pool.CanRemove = CheckCanRemove;

		m_playing_hash = new Dictionary<string, List<AudioSource>>();
		music_manager = GetManagerObj().AddComponent<MusicManager>();
		// Unity plays no AudioSource audibly without an AudioListener in the scene.
		GetManagerObj().AddComponent<AudioListener>();
	}

	public static void UnInit(){
		m_playing_hash.Clear();
	}

	public static void InitBackgoundMusic(List<string> music_list)
	{
		for (int i=0; i<music_list.Count; ++i)
		{
			// Appends without clearing, so repeated calls add to the list and may repeat names.
			m_scene_music_array.Add(music_list[i]);
		}
	}

	public static void InitMusicSwitch(bool backgound_switch=true, bool sound_switch=true)
	{
		m_music_switch = backgound_switch;
		m_sound_switch = sound_switch;
	}

	public static bool Play(string music, bool restart=false, float volume = 1.0f, bool is_loop = false) {
		if (m_playing_hash == null) {
			return false;
		}
		// Map keys are mapped names, while Stop, IsPlaying and the volume methods use the name as
		// given.
		music = AudioModel.MapAudioClip (music);
		if (string.IsNullOrEmpty (music)) {
			return false;
		}
		// Without restart, an already-tracked clip gets no second source; with restart, another
		// source plays beside the existing ones.
		if (m_playing_hash.ContainsKey (music) && !restart) {
			return true;
		}
		AudioClip audio = null;
		if (!m_music_pool.GetObject (music, ref audio)) {
			audio = LoadMusic (music);
		}
		if (audio == null) {
			return false;
		}
		AudioSource source = GetManagerObj ().AddComponent<AudioSource> ();
		source.clip = audio;
		// When the matching switch is off, the volume is set to 0 but the source still plays and
		// is tracked.
		if (m_scene_music_array.Contains(music))
		{
			volume = m_music_switch ? volume : 0;
		}
		else
		{
			volume = m_sound_switch ? volume : 0;
		}
		source.loop = is_loop;
		source.volume = volume;
		source.Play ();
		if (m_playing_hash.ContainsKey (music)) {
			m_playing_hash [music].Add (source);
		} else {
			List<AudioSource> list = new List<AudioSource> ();
			list.Add (source);
			m_playing_hash.Add (music, list);
		}

		// Cleanup runs on the manager component and removes the source once it stops.
		music_manager.StartCoroutine (DestroyAudio (source));
		return true;
	}

	public static void SetBackgoundSwitch(bool turn_on)
	{
		m_music_switch = turn_on;
		foreach(string key in m_scene_music_array)
		{
			if (m_playing_hash.ContainsKey(key))
			{
				List<AudioSource> source_list = m_playing_hash[key];
				foreach(AudioSource source in source_list)
				{
					// Sources are set to full volume or 0, not back to the volume they started
					// with.
					source.volume = turn_on ? 1 : 0;
				}
			}
		}
	}

	public static void SetSoundSwitch(bool turn_on)
	{
		m_sound_switch = turn_on;
		foreach(KeyValuePair<string, List<AudioSource>> kv in m_playing_hash)
		{
			if (!m_scene_music_array.Contains(kv.Key))
			{
				List<AudioSource> source_list = m_playing_hash[kv.Key];
				foreach(AudioSource source in source_list)
				{
					source.volume = m_sound_switch ? 1 : 0;
				}
			}
		}
	}

	public static void Stop(string music) {
		if (string.IsNullOrEmpty (music)) {
			return;
		}
		if (!m_playing_hash.ContainsKey (music)) {
			return;
		}
		List<AudioSource> list = m_playing_hash [music];
		// The entry is removed before the sources are destroyed, so DestroyAudio finds nothing
		// left to prune for them.
		m_playing_hash.Remove (music);
		for (int i = 0; i < list.Count; ++i) {
			AudioSource source = list [i];
			UnityEngine.Object.Destroy(source);
		}
	}

	public static bool IsPlaying(string music){
		if (string.IsNullOrEmpty (music)) {
			return false;
		}
		return m_playing_hash.ContainsKey (music);
	}

	public static bool IsLoop(string music) {
		if (string.IsNullOrEmpty (music)) {
			return false;
		}
		List<AudioSource> list = m_playing_hash [music];
		for (int i = 0; i < list.Count; ++i) {
			AudioSource source = list [i];
			if (source.loop) {
				return true;
			}
		}

		return false;
	}

	public static void SetLoop(string music, bool flag) {
		if (string.IsNullOrEmpty (music)) {
			return;
		}
		List<AudioSource> list = m_playing_hash [music];
		for (int i = 0; i < list.Count; ++i) {
			AudioSource source = list [i];
			source.loop = flag;
		}
	}

	/// <summary>
	/// Pool hook that keeps a clip while any source for it is tracked.
	/// </summary>
	static bool CheckCanRemove(string music, AudioClip audio) {
		if (m_playing_hash.ContainsKey (music)) {
			return false;
		}
		return true;
	}

	public static void SetMusicVolume(string music, float volume) {
		if (string.IsNullOrEmpty(music)) {
			return;
		}
		if (!m_playing_hash.ContainsKey (music)) {
			return;
		}
		List<AudioSource> list = m_playing_hash [music];
		for (int i = 0; i < list.Count; ++i) {
			AudioSource source = list [i];
			source.volume = volume;
		}
	}

	public static float GetMusicVolume(string music) {
		if(string.IsNullOrEmpty(music)) {
			return 0f;
		}
		if (!m_playing_hash.ContainsKey (music)) {
			return 0f;
		}
		List<AudioSource> list = m_playing_hash [music];
		// Only the first source's volume is returned.
		for (int i = 0; i < list.Count; ++i) {
			AudioSource source = list [i];
			return source.volume;
		}
		return 0f;
	}

	//获取当前播放的背景音乐
	public static string GetCurPlayingBGM() {
		// Checks background tracks in the order they were registered and returns the first one in
		// the playing map.
		for(int i=0;i<m_scene_music_array.Count;++i)
		{
			if (IsPlaying(m_scene_music_array[i]))
			{
				return m_scene_music_array[i];
			}
		}
		return string.Empty;
	}

	public static void DelayChangeBGM(string music, float reduce_duration = 2f, float add_duration = 1f)
	{
		Hashtable hash = new Hashtable();
		hash.Add("music",music);
		hash.Add("reduce_duration",reduce_duration);
		hash.Add("add_duration",add_duration);
		// Started by method name, so the arguments travel in a Hashtable; the coroutine unboxes
		// them by these keys, which needs the exact stored types.
		music_manager.StartCoroutine("RealDelayChangeBGM",hash);
	}

	public IEnumerator RealDelayChangeBGM(Hashtable hash_param)
	{
		string old_bgm = string.Empty;
		float reduce_duration = (float)hash_param["reduce_duration"];
		float add_duration = (float)hash_param["add_duration"];
		string music = (string)hash_param["music"];

		if (string.IsNullOrEmpty(music)){
			yield break;
		}

		for(int i=0;i<m_scene_music_array.Count;++i)
		{
			if (IsPlaying(m_scene_music_array[i]))
			{
				old_bgm = m_scene_music_array[i];
				break;
			}
		}
		// If no background track is playing, the new one fades in at once. Otherwise the old one
		// fades out first, and the switch happens after reduce_duration.
		if (string.IsNullOrEmpty(old_bgm))
		{
			Play(music, false, 0.05f, true);
			DynamicAddMusicVolume(music, 0.05f, add_duration, 0);
		}
		else
		{
			DynamicReduceMusicVolume(old_bgm, 0f, reduce_duration, 0);
 
			yield return new WaitForSeconds(reduce_duration);
			// When the same track is requested again, it is not stopped; Play without restart then
			// adds no source, and only the fade-in runs.
			if (old_bgm != music)
			{
				Stop(old_bgm);
			}

			Play(music, false, 0.05f, true);
			DynamicAddMusicVolume(music, 0.05f, add_duration, 0);
		}
	}

	//动态减背景音乐音量
	public static void DynamicReduceMusicVolume(string music, float target, float duration, int type, string callback="") {
		// With the music switch off, no fade runs, so muted tracks stay at 0.
		if (!m_music_switch)
		{
			return;
		}

		Hashtable hash = new Hashtable();
		hash.Add("target",target);
		hash.Add("music",music);
		hash.Add("duration",duration);
		hash.Add("type",type);
		hash.Add("callback",callback);
		music_manager.StartCoroutine("RealDynamicReduceMusicVolume",hash);
	}

	public static void DynamicAddMusicVolume(string music, float start, float duration, int type)
	{
		if (!m_music_switch)
		{
			return;
		}

		Hashtable hash = new Hashtable();
		hash.Add("start",start);
		hash.Add("music",music);
		hash.Add("duration",duration);
		hash.Add("type",type);
		music_manager.StartCoroutine("RealDynamicAddMusicVolume",hash);
	}

	public IEnumerator RealDynamicAddMusicVolume(Hashtable hash_param)
	{
		string music = (string)hash_param["music"];
		float start = (float)hash_param["start"];		
		float duration = (float)hash_param["duration"];
		int type = (int)hash_param["type"];

		// Fades only clips still held in the pool.
		if (string.IsNullOrEmpty(music) || !m_music_pool.ContainsKey(music)) {
			yield break;
		}

		SetMusicVolume(music, start);

		yield return new WaitForSeconds(0.1f);

		// Step per 0.02 s tick, so the volume climbs from start toward 1 over about duration
		// seconds. Example: start 0.05 and duration 1 give 50 ticks of 0.019.
		float count = (1 - start)/(duration/0.02f);
		if (type == 0) {
			while (start <= 1)
			{
				start = start + count;
				MusicManager.SetMusicVolume(music, start);
 
				yield return new WaitForSeconds(0.02f);
			}
		}
	}

	public IEnumerator RealDynamicReduceMusicVolume(Hashtable hash_param)
	{
		string music = (string)hash_param["music"];
		float target = (float)hash_param["target"];
		float duration = (float)hash_param["duration"];
		int type = (int)hash_param["type"];

		if (string.IsNullOrEmpty(music) || !m_music_pool.ContainsKey(music)) {
			yield break;
		}		

		// Waits 0.1 s before reading the current volume that the fade starts from.
		yield return new WaitForSeconds(0.1f);

		float cur_volume = MusicManager.GetMusicVolume(music);
		float change = cur_volume - target;
		if (type == 0) {
			// Example: volume 1, target 0 and duration 2 give 100 ticks that each remove 0.01.
			float count = change/(duration/0.02f);
			while(cur_volume > target)
			{
				cur_volume = cur_volume - count;
				MusicManager.SetMusicVolume(music, cur_volume);

				yield return new WaitForSeconds(0.02f);
			}
		}
	}

	//开始播放音乐
	public static void StartPlayProminentMusic(string music, float reduce_duration = 0.5f, float add_duration = 0.5f)
	{
		// The counter is raised before the switch check and lowered again on early return, so it
		// counts only coroutines actually started.
		m_cur_prominent_music_num += 1; //防止前一个音乐还没播完，播下一个

		if (!m_music_switch)
		{
			m_cur_prominent_music_num -= 1;
			return;
		}

		// The background track is captured now; this track is faded out and later faded back in.
		string bgm =  MusicManager.GetCurPlayingBGM();
		Hashtable hash = new Hashtable();
		hash.Add("bgm",bgm);
		hash.Add("music",music);
		hash.Add("reduce_duration",reduce_duration);
		hash.Add("add_duration",add_duration);
		music_manager.StartCoroutine("PlayProminentMusic",hash);
	}

	public IEnumerator PlayProminentMusic(Hashtable hash_param)
	{
		string music = (string)hash_param["music"];
		string bgm = (string)hash_param["bgm"];
		float reduce_duration = (float)hash_param["reduce_duration"];
		float add_duration = (float)hash_param["add_duration"];

		if (string.IsNullOrEmpty(music)){
			m_cur_prominent_music_num -= 1;
			yield break;
		}		

		DynamicReduceMusicVolume(bgm, 0f, reduce_duration, 0);

		// Plays once at full volume, subject to the sound switch.
		Play(music);

		if (m_playing_hash.ContainsKey(music))
		{
			List<AudioSource> source_list = m_playing_hash[music];
			if (source_list.Count != 0)
			{
				// Waits on the first tracked source until it ends or is destroyed.
				AudioSource cur_music = source_list[0];
				while(cur_music != null && cur_music.isPlaying)
				{
					yield return new WaitForSeconds(0.1f);
				}
			}
		}

		m_cur_prominent_music_num -= 1;

        // Every overlapping prominent coroutine waits here until none is left, then each fades the
        // captured background track back in from 0.
        while (m_cur_prominent_music_num > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }

		DynamicAddMusicVolume(bgm, 0f, add_duration, 0);		
	}

	public static MusicManager GetMusicManager()
	{
		return music_manager;
	}

	//music pool
	static void UnloadMusic(string cur_music, AudioClip cur_audio) {
		ResourceManager.UnLoad (music_source_path + cur_music);
	}

	static AudioClip LoadMusic(string cur_music) {
		// Clips load from the Music/ resource folder; a failed load returns null and nothing is
		// pooled.
		AudioClip audio = (AudioClip)ResourceManager.Load (music_source_path + cur_music);
		if (audio != null) {
			m_music_pool.AddObject (cur_music, audio);
		}
		return audio;
	}

	static IEnumerator DestroyAudio(AudioSource source) {
		// Polls every 0.1 s; a looping source keeps this coroutine waiting until the source stops
		// or is destroyed.
		while (source != null && source.isPlaying) {
			yield return new WaitForSeconds (0.1f);
		}
		// The map entry is found by the clip's asset name, so pruning happens only when that name
		// equals the key Play stored.
		if (source != null && source.clip != null && source.clip.name != null && m_playing_hash.ContainsKey (source.clip.name)) {
			List<AudioSource> list = m_playing_hash [source.clip.name];
			list.Remove (source);
			if (list.Count == 0) {
				m_playing_hash.Remove (source.clip.name);
			}
			UnityEngine.Object.Destroy (source);
		}
	}

	public static Dictionary<string, List<AudioSource>> GetPlayingDic()
	{
		return m_playing_hash;
	}
}
