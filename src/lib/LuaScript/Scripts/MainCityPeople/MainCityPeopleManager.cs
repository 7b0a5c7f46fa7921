/*
 * Spawns and recycles the walking townspeople of each city scene. Awake indexes the walker
 * prefabs, creates the resource manager and loads the JSON config, from which one PathFinder per
 * scene is built. A scene_info message sets a scene's people count and building list:
 * SetScenePeople claims models, attaches a MainCityPeopleCtl to each one and starts it from a
 * building. Every walker reports back through HandleEndActionDealy when its trip ends, and is then
 * either sent out again or handed back. OnDisable keeps each scene's count so that OnEnable can
 * request those resources again.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainCityPeopleManager : MonoBehaviour 
{
    private const string JSON_EDGE_NAME = "edge";
    private const string JSON_VERTEX_NAME = "vertex";

    // setting
    private GameObject[] m_prefab_list;
    private Transform m_model_root;
    private Transform m_nav_point_root;
    /// <summary>
    /// Maps prefab name to prefab; Awake passes this same dictionary to the resource manager by
    /// reference.
    /// </summary>
    private Dictionary<string, GameObject> characterNamePrefabMap = new Dictionary<string, GameObject>();
    // control
    private Dictionary<int, List<int>> scene2BuildPosMap = new Dictionary<int, List<int>>(); // scene对应的build pos list
    private Dictionary<int, int> scene2PeopleNum = new Dictionary<int, int>(); // scene-人的数量map
    private Dictionary<int, int> oldScene2PeopleNum = new Dictionary<int, int>(); // scene-人的数量map 切出场景的时候遗留下的数据拷贝

    private MainCityPeopleConfig m_mainCityPeopleConfig;
    private MainCityPeopleResourceManager m_peopleResourceManager;

    // 场景 - 路径搜寻类相关
    private Dictionary<int, PathFinder> scene2PathFinder = new Dictionary<int, PathFinder>();

    private void Awake()
    {
        // load
        m_prefab_list = Resources.LoadAll<GameObject>("prefab/model/main_city_walk_character");
        for (int i = 0; i < m_prefab_list.Length; i++)
        {
            // Dictionary.Add throws on a second prefab with the same name, so prefab names in the
            // folder must be unique.
            characterNamePrefabMap.Add(m_prefab_list[i].name, m_prefab_list[i]);
        }

        m_peopleResourceManager = new MainCityPeopleResourceManager();
        m_peopleResourceManager.characterNamePrefabMap = characterNamePrefabMap;
        m_model_root = transform.Find("model_root");
        m_peopleResourceManager.model_root = m_model_root;
        m_nav_point_root = transform.Find("nav_point_root");

        // The config callback fills m_mainCityPeopleConfig and scene2PathFinder, which
        // SetScenePeople and UpdateSinglePeople index, so scene messages must not be handled
        // before it has run.
        ReadConfig2();
    }

    private void OnEnable()
    {
        MsgManager.AddListener(MsgHelper.Action("MainCityPeople", "action_click"), new Callback<Hashtable>(action_click));
        MsgManager.AddListener(MsgHelper.Action("MainCityPeople", "action_scene_info"), new Callback<Hashtable>(action_scene_info));

        // Only resources are requested again here. Walkers are spawned by the next scene_info
        // message, and because OnDisable emptied scene2PeopleNum, SetScenePeople then spawns the
        // whole count from zero.
        foreach (int scene_id in oldScene2PeopleNum.Keys)
        {
            m_peopleResourceManager.UpdateResource(scene_id, oldScene2PeopleNum[scene_id]);
        }

    }

    private void OnDisable()
    {
        MsgManager.RemoveListener(MsgHelper.Action("MainCityPeople", "action_click"), new Callback<Hashtable>(action_click));
        MsgManager.RemoveListener(MsgHelper.Action("MainCityPeople", "action_scene_info"), new Callback<Hashtable>(action_scene_info));
        m_peopleResourceManager.UnLoad();

        scene2BuildPosMap.Clear();
        // The counts are copied before scene2PeopleNum is cleared at the end, so OnEnable can
        // request the same amounts again.
        oldScene2PeopleNum.Clear();
        foreach (int scene_id in scene2PeopleNum.Keys)
        {
            oldScene2PeopleNum.Add(scene_id, scene2PeopleNum[scene_id]);
        }
        // Only path occupancy is dropped; the graphs built from config stay for the next enable.
        foreach (int scene_id in scene2PathFinder.Keys)
        {
            scene2PathFinder[scene_id].Clear();
        }


        // Both baker calls receive scene2PeopleNum, so they must run before it is cleared below.
        MainCityPeopleUtil.ClearShadowMeshBakers(transform, scene2PeopleNum);
        MainCityPeopleUtil.ClearWalkerMeshBakers(transform, scene2PeopleNum);

        scene2PeopleNum.Clear();
    }

    // scene_id对应的楼的idlist、人数量
    private void action_scene_info(Hashtable msg_param)
    {
        // The message must hold a JSON string under "str" with scene_id, people_num and
        // build_pos_list; each list entry's text must parse as an integer, or int.Parse throws.
        string str = (string)msg_param["str"];
        JSONObject json_object = new JSONObject(str);

        int scene_id = json_object.GetField("scene_id").AsInt();
        int people_num = json_object.GetField("people_num").AsInt();
        List<TinyJSON.Node> build_pos_list = json_object.GetField("build_pos_list").AsArray();
        
        List<int> temp_build_pos_list = new List<int>();
        for (int i = 0; i < build_pos_list.Count; i++)
        {
            int build_id = int.Parse(build_pos_list[i].ToString());
            temp_build_pos_list.Add(build_id);
        }
        SetScenePeople(scene_id, people_num, temp_build_pos_list);
    }

    // 点击人物
    private void action_click(Hashtable msg_param)
    {
        // resource名
        string str = (string)msg_param["str"];
        // The message string is the walker's child name under model_root; unknown names and
        // objects without a controller are ignored.
        UnityEngine.Transform walker_trans = m_model_root.Find(str);
        if (walker_trans)
        {
            var ctl = walker_trans.GetComponent<MainCityPeopleCtl>();
            if (ctl)
            {
                ctl.ClickAction();
            }
        }
    }

    // 设置某场景显示的人数和停留的坐标
    private void SetScenePeople(int scene_id, int people_num, List<int> build_pos_list)
    {
        // Throws KeyNotFoundException for a scene id that has no entry in the config.
        var path_finder = scene2PathFinder[scene_id];

        m_peopleResourceManager.UpdateResource(scene_id, people_num);
        if (!scene2BuildPosMap.ContainsKey(scene_id))
        {
            scene2BuildPosMap.Add(scene_id, build_pos_list);
        }
        else
        {
            scene2BuildPosMap[scene_id] = build_pos_list;
        }
        // This is the count from this scene's previous message, or 0 on first use and after
        // OnDisable.
        int origin_people_num = 0;
        if (scene2PeopleNum.ContainsKey(scene_id))
        {
            origin_people_num = scene2PeopleNum[scene_id];
        }

        path_finder.SetAvailableBuildingList(build_pos_list);

        scene2PeopleNum[scene_id] = people_num;
  
        // Only the increase is spawned. Going from 3 to 5 people spawns 2. Going from 5 to 3
        // spawns none, and the surplus is handed back later in HandleEndActionCoroutine as walkers
        // finish.
        for (int i = 0; i < people_num - origin_people_num; i++)
        {
            MainCityPeopleModelItem item = m_peopleResourceManager.GetModel(scene_id);
            // Stops early when the resource manager has no model to hand out.
            if (item == null)
            {
                break;
            }
            item.Used = true;
            // Setting modelTrans reads the Animator's clip lengths, so it has to happen before the
            // walker is started.
            var ctl = item.modelObj.AddComponent<MainCityPeopleCtl>();
            ctl.scene_id = scene_id;
            ctl.modelTrans = item.modelObj.transform;
            ctl.speed = item.modelConfig.speed;
            ctl.sound_name = item.modelConfig.sound_name;
            ctl.pathFinder = path_finder;
            int to_pos;
            // On a scene's first fill, the i-th walker starts at the i-th building. For example, 5
            // people and 3 buildings give buildings 0, 1 and 2, then two random picks.
            // build_pos_list must not be empty here: Random.Range(0, 0) returns 0, and indexing an
            // empty list throws.
            if (i < build_pos_list.Count && origin_people_num == 0)
            {
                to_pos = build_pos_list[i];
            }
            else
            {
                to_pos = build_pos_list[Random.Range(0, build_pos_list.Count)];
            }
            UpdateSinglePeople(ctl, to_pos);
            // The listener is invoked from the walker's Terminate when its trip ends.
            ctl.SetEndListener(HandleEndActionDealy);           
        }
        m_peopleResourceManager.DeActiveUnUsedItem(scene_id);
        // 如果有合批物体，则重新计算包围盒
        MainCityPeopleUtil.MeshBakerUpdateWalkerBounds(transform, scene_id);
        MainCityPeopleUtil.MeshBakerUpdateWalkerShadowBounds(transform, scene_id);
    }

    // 当一个人结束到一个建筑物的站立并且执行完动作后
    private void UpdateSinglePeople(MainCityPeopleCtl ctl, int build_pos_id)
    {
        // Build pos ids map to nav point indices through the scene config; an id missing there
        // throws.
        int point_idx = ctl.pathFinder.build_pos_id_to_point_idx[build_pos_id];

        ctl.walk_time_limit = Random.Range(m_mainCityPeopleConfig.walk_time_lower_limit, m_mainCityPeopleConfig.walk_time_upper_limit);
        ctl.stay_time_after_sign_action = Random.Range(m_mainCityPeopleConfig.stay_time_after_sign_action_lower_limit, m_mainCityPeopleConfig.stay_time_after_sign_action_upper_limit);
        ctl.stay_time = Random.Range(m_mainCityPeopleConfig.stay_time_lower_limit, m_mainCityPeopleConfig.stay_time_upper_limit);
        // The int overload of Random.Range excludes its max, so + 1 makes the configured upper
        // limit reachable; limits 2 and 4 give 2, 3 or 4.
        ctl.round = Random.Range(m_mainCityPeopleConfig.round_lower_limit, m_mainCityPeopleConfig.round_upper_limit + 1);
        ctl.sign_action_count = Random.Range(m_mainCityPeopleConfig.sign_action_lower_limit, m_mainCityPeopleConfig.sign_action_upper_limit + 1);
        int path_idx;
        bool success;
        // Passing -1 as the last index excludes no path, because path vertices are 1-based. The
        // out value named path_idx is the chosen path's end vertex. The building's vertex becomes
        // the start vertex to avoid on the next pick.
        ctl.navPointList = ctl.pathFinder.GetPathList(ctl.GetInstanceID(), point_idx, -1, false, out success, out path_idx).ToArray();
        ctl.path_end_point_idx = path_idx;
        ctl.last_path_start_point_idx = point_idx;

        // Relocate(0) puts the model on the path's first point and sets its first target before
        // Walk starts the tween. enabled is set last because Terminate turned it off.
        ctl.Relocate(0);
        ctl.Walk();
        ctl.enabled = true;
    }

    private void HandleEndActionDealy(int scene_id, MainCityPeopleCtl ctl)
    {
        // The wait runs as a coroutine of the manager, while the walker stays disabled at the
        // position where Terminate parked it.
        StartCoroutine(HandleEndActionCoroutine(scene_id, ctl));
    }

    private IEnumerator HandleEndActionCoroutine(int scene_id, MainCityPeopleCtl ctl)
    {
        // The int overload makes the delay 2, 3 or 4 whole seconds.
        yield return new WaitForSeconds(Random.Range(2, 5));
        // The building list is read after the wait, so it reflects the newest scene_info message.
        var build_pos_list = scene2BuildPosMap[scene_id];
        int build_pos_id = build_pos_list[Random.Range(0, build_pos_list.Count)];
        int peopleNum;
        bool success = scene2PeopleNum.TryGetValue(scene_id, out peopleNum);
        // 如果没有找到场景人数，就设置为0，防止在Relase中bug
        if (!success)
        {
            peopleNum = 0;
        }
        // While the used-model count does not exceed the target, the walker restarts from a random
        // building; otherwise it goes back through ReuseModelItem. With a target of 3 and 5 models
        // in use, the finishing walker is returned.
        if (peopleNum >= m_peopleResourceManager.GetUsedItemCount(scene_id))
        {
            UpdateSinglePeople(ctl, build_pos_id);
        }
        else
        {
            m_peopleResourceManager.ReuseModelItem(scene_id, ctl.modelTrans.gameObject);
        }
    }

    // 读config2
    private void ReadConfig2()
    {
        // JsonUtility fills fields by name, so the config keys must match MainCityPeopleConfig's
        // field names; a repeated scene id makes Dictionary.Add throw.
        ResMgr.LoadObject("prefab/model/main_city_walk_character/config", delegate (object text_asset)
        {
            TextAsset t_a = (TextAsset)text_asset;
            m_mainCityPeopleConfig = JsonUtility.FromJson<MainCityPeopleConfig>(t_a.text);

            m_peopleResourceManager.modelConfigList = m_mainCityPeopleConfig.walk_people;
            for(int i = 0; i < m_mainCityPeopleConfig.scene.Count; i++)
            {
                scene2PathFinder.Add(m_mainCityPeopleConfig.scene[i].id, GeneratePathFinder(m_mainCityPeopleConfig.scene[i]));
            }
        });
    }

    // 生成路径搜寻类
    private PathFinder GeneratePathFinder(SceneConfig sceneConfig)
    {
        PathFinder pathFinder = new PathFinder();
        List<Vector3> point_list = new List<Vector3>();
        for (int i = 0; i < sceneConfig.vertex_list.Count; i++)
        {
            Vector3 pos = sceneConfig.vertex_list[i];
            point_list.Add(pos);
        }
        // Callers treat vertices as 1-based: GetPathList reads vertex n at point_pos[n - 1].
        pathFinder.point_pos = point_list;

        Dictionary<int, int> build_pos_id_to_point_idx = new Dictionary<int, int>();
        Dictionary<int, bool> building_point_idx = new Dictionary<int, bool>();
        for (int i = 0; i < sceneConfig.build_pos_point_idx.Count; i++)
        {
            build_pos_id_to_point_idx.Add(sceneConfig.build_pos_point_idx[i].build_id, sceneConfig.build_pos_point_idx[i].point_idx);
            // Every building vertex starts enabled, and SetAvailableBuildingList narrows this
            // later. A repeated build id or point index makes Add throw.
            building_point_idx.Add(sceneConfig.build_pos_point_idx[i].point_idx, true);
        }
        pathFinder.build_pos_id_to_point_idx = build_pos_id_to_point_idx;
        pathFinder.building_point_idx = building_point_idx;

        Dictionary<int, List<int>> point_idx_2_path_idx = new Dictionary<int, List<int>>();
        List<List<int>> path_list = new List<List<int>>();
        for (int i = 0; i < sceneConfig.total_path_list.Count; i++)
        {
            // Path index i is the i-th entry of total_path_list. The inner lists are the config's
            // own List objects, not copies.
            path_list.Add(sceneConfig.total_path_list[i].path);
        }
        for (int i = 0; i < sceneConfig.point_idx_path_idx_list.Count; i++)
        {
            PointPathList point_path_list = sceneConfig.point_idx_path_idx_list[i];
            // Maps a vertex to the indices of the paths that GetPathList may choose when a walker
            // stands there.
            point_idx_2_path_idx.Add(point_path_list.point_idx, point_path_list.path_idx_list);
        }
        pathFinder.path_list = path_list;
        pathFinder.point_idx_2_path_idx = point_idx_2_path_idx;
        return pathFinder;
    }

    private T[] ConcatArray<T>(T[] a, T[] b)
    {
        // Null arrays count as empty: [1,2] with null gives [1,2], and [1,2] with [3] gives
        // [1,2,3].
        int a_length = a == null ? 0 : a.Length;
        int b_length = b == null ? 0 : b.Length;
        T[] result = new T[a_length + b_length];
        for (int i = 0; i < a_length; i++)
        {
            result[i] = a[i];
        }
        for(int i = a_length; i < a_length + b_length; i++)
        {
            result[i] = b[i - a_length];
        }
        return result;
    }

    private T[] ReverseArray<T>(T[] a)
    {
        // Returns null for null input, otherwise a new reversed copy: [1,2,3] gives [3,2,1].
        if(a != null)
        {
            T[] result = new T[a.Length];
            for (int i = a.Length - 1; i >= 0; i--)
            {
                result[a.Length - 1 - i] = a[i];
            }
            return result;
        }
        return null;
    }
}
