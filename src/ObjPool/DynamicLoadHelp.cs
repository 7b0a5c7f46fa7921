/*
 * Drives deferred asset work from Update. It waits until a package download is done before running
 * the callbacks registered for that path, unloads queued icons in batches, and feeds every ResMgr
 * object pool. For each pool it moves queued loads into active requests while that kind is below
 * ResMgr.m_max_load_num, and polls active requests for completion. Finished results are stored in
 * the pool and the callbacks waiting on that path are run. Init must run before anything is
 * queued, since most static collections are created there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DynamicLoadHelp : MonoBehaviour
{
	/// <summary>
	/// Path to pending callbacks; down_load_prefab_keys keeps the paths in order for index-based
	/// polling, and path_pkg_name_dic gives each path's package.
	/// </summary>
	static Dictionary<string, List<Callback>> down_load_prefab_dic;
	static List<string> down_load_prefab_keys;	
	static Dictionary<string, string> path_pkg_name_dic;

	static List<string> remove_key_list;
	

	static List<string> unload_icon_list;

	public static void Init()
	{
		down_load_prefab_dic = new Dictionary<string, List<Callback>>();
		down_load_prefab_keys = new List<string>();
		path_pkg_name_dic = new Dictionary<string, string>();
		unload_icon_list = new List<string>();

		remove_key_list = new List<string>();

		lua_func_call_dic = new Dictionary<string, int>();
		call_func_json = new JSONObject(JSONObject.Type.OBJECT);
		call_func_count = 0;
	}

	public static void AddUnloadIcon(string icon_name)
	{
		unload_icon_list.Add(icon_name);
	}

	static Dictionary<string, int> lua_func_call_dic = new Dictionary<string, int>();

	/// <summary>
	/// Counts calls for each name, starting a new name at 0 before incrementing.
	/// </summary>
	public static void AddNewLuaCallFunc(string name)
	{
		if(!lua_func_call_dic.ContainsKey(name))
		{
			lua_func_call_dic.Add(name, 0);
		}
		lua_func_call_dic[name] = lua_func_call_dic[name] + 1;
	}

	static JSONObject call_func_json = new JSONObject(JSONObject.Type.OBJECT);

	static int call_func_count = 0;

	/// <summary>
	/// A path keeps the package name from its first registration. Repeated calls only append more
	/// callbacks.
	/// </summary>
	public static void DownLoadPrefabPath(string pkg_name, string prefab_path, Callback func_callback)
	{
		if(!path_pkg_name_dic.ContainsKey(prefab_path))
		{
			path_pkg_name_dic.Add(prefab_path, pkg_name);
		}

		if(!down_load_prefab_dic.ContainsKey(prefab_path))
		{
			down_load_prefab_dic.Add(prefab_path, new List<Callback>());
		}
		
		if(!down_load_prefab_keys.Contains(prefab_path))
		{
			down_load_prefab_keys.Add(prefab_path);
		}
		
		down_load_prefab_dic[prefab_path].Add(func_callback);
	}

	/// <summary>
	/// Removes each listed key from the given dictionary, then clears the list so it is not applied
	/// twice.
	/// </summary>
	static void RemoveDic<T>(Dictionary<string, T> remove_dic)
	{
		for(int i = 0; i < remove_key_list.Count; i ++)
		{
			remove_dic.Remove(remove_key_list[i]);
		}
		remove_key_list.Clear();
	}

	void Update()
	{
		// Download checks run every fifth frame and only after login.
		if (Time.frameCount % 5 == 0 && BinDatabase.LoginOver)
		{
			for(int i = 0; i < down_load_prefab_keys.Count; i ++)
			{
				string path = down_load_prefab_keys[i];
				string real_path = path;
				string pkg_name = path_pkg_name_dic[path];
				if(AssetUpdateManager.IsAssetDownloaded(pkg_name, real_path + ".assetbundle", false, 10))
				{
					List<Callback> list = down_load_prefab_dic[down_load_prefab_keys[i]];
					// The entry is removed before the callbacks run, so a callback that registers
					// the same path again starts a new list. The decrement keeps the next key from
					// being skipped.
					down_load_prefab_keys.RemoveAt(i);
					down_load_prefab_dic.Remove(path);
					i --;
					
					for(int j = 0; j < list.Count; j ++)
					{
						Callback callback = list[j];
						if(callback != null)
						{
							callback();
						}
					}
				}
			}
		}

		// Icon unloads are batched every tenth frame.
		if (Time.frameCount % 10 == 0)
		{
			for(int i = 0; i < unload_icon_list.Count; i ++)
			{
				ResMgr.UnLoadIcon(unload_icon_list[i]);
			}
			unload_icon_list.Clear();
		}

		for(int i = 0; i < ResMgr.pool_keys.Count; i ++)
		{
			string pool_name = ResMgr.pool_keys[i];
			ObjectPoolPro pool = ResMgr.pool_dic[pool_name];
			for(int j = 0; j < pool.ab_create_wait_keys.Count; j ++)
			{
				// The limit is checked before each queued item. Once it is reached, the rest wait
				// for a later frame.
				if(pool.assetbundle_create_request_dic.Count < ResMgr.m_max_load_num)
				{
					string path = pool.ab_create_wait_keys[j];
					// If the bundle is already in the pool, its waiting callbacks run now and no
					// new load starts.
					if(!pool.HasAssetBundle(path))
					{
						pool.AddCreateAssetBundleReq(pool.ab_create_wait_dic[path]);
					}
					else
					{
						List<Callback> ab_callback_list = pool.GetAbCallBack(path);
						pool.ClearAbCallBack(path);
						for(int m = 0; m < ab_callback_list.Count; m ++)
						{
							Callback callback = ab_callback_list[m];
							if(callback != null)
							{
								callback();
							}
						}
					}

					pool.ab_create_wait_dic.Remove(pool.ab_create_wait_keys[j]);
					pool.ab_create_wait_keys.RemoveAt(j);
					j--;
				}
				else
				{
					break;
				}
			}

			for(int j = 0; j < pool.ab_wait_keys.Count; j ++)
			{
				string path = pool.ab_wait_keys[j];
				AssetBundle ab = pool.ab_wait_dic[path];
				if(pool.assetbundle_request_dic.Count < ResMgr.m_max_load_num)
				{
					pool.AddAssetBundleReq(path, ab);
					pool.ab_wait_dic.Remove(path);
					pool.ab_wait_keys.RemoveAt(j);
					j --;
				}
				else
				{
					break;
				}
			}

			for(int j = 0; j < pool.rc_wait_list.Count; j ++)
			{
				if(pool.resource_request_dic.Count < ResMgr.m_max_load_num)
				{
					pool.AddResourceReq(pool.rc_wait_list[j]);
					pool.rc_wait_list.RemoveAt(j);
					j--;
				}
				else
				{
					break;
				}
			}

			for(int j = 0; j < pool.assetbundle_create_request_keys.Count; j ++)
			{
				string path_id = pool.assetbundle_create_request_keys[j];
				AssetBundleCreateRequest req = pool.assetbundle_create_request_dic[path_id];
				if(req.isDone)
				{
					AssetBundle ab = req.assetBundle;
					pool.assetbundle_create_request_dic.Remove(path_id);
					pool.assetbundle_create_request_keys.RemoveAt(j);
					j --;
					
					// Callbacks run even when the bundle is null, so callers must handle a missing
					// result.
					if(ab != null)
					{
						pool.AddAssetBundle(path_id, ab);
					}
					else
					{
						Debug.LogError("get assete bundle error path = " + path_id);
					}

					List<Callback> ab_callback_list = pool.GetAbCallBack(path_id);
					pool.ClearAbCallBack(path_id);
					for(int m = 0; m < ab_callback_list.Count; m ++)
					{
						Callback callback = ab_callback_list[m];
						if(callback != null)
						{
							callback();
						}
					}
				}
			}

			for(int j = 0; j < pool.assetbundle_request_keys.Count; j ++)
			{
				string path_id = pool.assetbundle_request_keys[j];
				AssetBundleRequest req = pool.assetbundle_request_dic[path_id];
				if(req.isDone)
				{
					object obj = req.asset;
					pool.assetbundle_request_dic.Remove(path_id);

					pool.assetbundle_request_keys.RemoveAt(j);
					j --;
					
					if(obj != null)
					{
						pool.AddObject(path_id, obj);
					}
					else
					{
						Debug.LogError("get obj from assetbundle error path = " + path_id);
					} 

					// As with bundles, object callbacks run whether or not the asset loaded.
					List<Callback> obj_callback_list = pool.GetObjCallBack(path_id);
					pool.ClearObjCallBack(path_id);
					for(int m = 0; m < obj_callback_list.Count; m ++)
					{
						Callback callback = obj_callback_list[m];
						if(callback != null)
						{
							callback();
						}
					}
				}
			}
			RemoveDic(pool.assetbundle_request_dic);

			for(int j = 0; j < pool.resource_request_keys.Count; j ++)
			{
				string path_id = pool.resource_request_keys[j];
				ResourceRequest req = pool.resource_request_dic[path_id];
				if(req.isDone)
				{
					object obj = req.asset;
					pool.resource_request_dic.Remove(path_id);
					pool.resource_request_keys.RemoveAt(j);
					j --;

					int count = 0;
					if(obj != null)
					{
						pool.AddObject(path_id, obj);
					}
					else
					{
						// On a failed load the retry count is bumped. When it returns 4 or more,
						// the callbacks are cleared without running.
						count = pool.AddRetryCount(path_id);
						Debuger.Log("get obj from resources error path = " + path_id);
					}

					List<Callback> obj_callback_list = pool.GetObjCallBack(path_id);
					pool.ClearObjCallBack(path_id);
					if(count < 4)
					{
						for(int m = 0; m < obj_callback_list.Count; m ++)
						{
							Callback callback = obj_callback_list[m];
							if(callback != null)
							{
								callback();
							}
						}
					}
				}
			}
		}
	}

}
