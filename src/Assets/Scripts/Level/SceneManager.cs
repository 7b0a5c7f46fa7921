/*
 * Keeps the current scene name in a static string and maps it to a numeric scene type. It also
 * finds the scene that a transform belongs to by walking up its parents to the first name ending
 * in "_scene". Init creates the scene table and resets the current scene to "FreeMap", so it must
 * run before s_scene_hash is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using JsonFx.Json;

public class SceneManager : Manager {
	public static string s_root_name = "prefab/UI_root";
	public static string s_scene_path = "prefab/scene/";

	//记录所有load的scene
	public static Hashtable s_scene_hash;
	
	public static string SCENE_END = "_scene";
	static private string m_cur_scene = "FreeMap";

	public static void Init() {

		s_scene_hash = new Hashtable();

		m_cur_scene = "FreeMap";
	}

	public static void UnInit() {

    }

	public static Transform GetPluginTrans(string plugin_name, bool force) {
		Transform scene_trans = null;

		return scene_trans;
	}

    public static void SetCurScene(string scene) {
        m_cur_scene = scene;
    }

    //场景类型
    //　地图场景：FreeMap
    //　世界地图：WorldMap
    //　大厅场景：ServerMap（进入游戏服务器使用）
    //　巨龙场景：DragonScene
    static public int GetCurSceneType() {
        // The match is exact and case-sensitive: FreeMap gives 1, WorldMap 2, ServerMap 3 and
        // DragonScene 4. Any other name stored through SetCurScene gives 0.
        if (m_cur_scene == "FreeMap") {
            return 1;
        }
        else if (m_cur_scene == "WorldMap") {
            return 2;
        }
        else if (m_cur_scene == "ServerMap") {
            return 3;
        }
        else if (m_cur_scene == "DragonScene") {
            return 4;
        }
        return 0;
    }
	
	static public string GetCurScene() {
		return string.Empty;
	}

	//获取trans所在场景的名称
	static public string GetSecneName(Transform trans) {
		// The walk starts at trans itself, so trans must not be null on entry because its name is
		// read first. It stops at the first name ending in "_scene", or when the parent chain runs
		// out.
		while (trans.name.EndsWith(SCENE_END) == false) {
			trans = trans.parent;
			if (trans == null) {
				break;
			}
		}
		if (trans != null && trans.name.EndsWith(SCENE_END)) {
			// For example, "Battle_scene" gives "Battle". Replace removes every occurrence of the
			// suffix, so "a_scene_b_scene" gives "a_b".
			return trans.name.Replace(SCENE_END, string.Empty);
		}

		return string.Empty;
	}
	
    static public List<Transform> GetAllScene() {
		List<Transform> ls = new List<Transform>();
        
		return ls;
	}
}
