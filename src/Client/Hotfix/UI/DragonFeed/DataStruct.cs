/// <summary>
/// Serializable data holders for a scene's walkable grid and its subscenes, and for the dragons and
/// the human that make up an NPC list; DataStruct itself has no members.
/// </summary>
public class DataStruct
{
}

[System.Serializable]
public class SceneGridDataList
{
    /// <summary>
    /// Both lists start null and are filled only when the object is deserialized or assigned.
    /// </summary>
    public System.Collections.Generic.List<SceneGridData> subcene_list = null;

    public System.Collections.Generic.List<UnityEngine.Vector3> subscene_central_pos_list = null;
}

[System.Serializable]
public class SceneGridData
{
    public int subscene_id;
    public System.Collections.Generic.List<SceneGrid> grid_list;
}

[System.Serializable]
public class SceneGrid
{
    public int grid_id;
    public int x;
    public int y;
    public int can_walk;
    public UnityEngine.Vector3 local_position;
    /// <summary>
    /// Holds both local_position and position, so code that reads the grid can use either space.
    /// </summary>
    public UnityEngine.Vector3 position;
}


/// <summary>
/// 龙数据
/// </summary>
[System.Serializable]
public class DragonData
{
    public int id;
    public int type_id;
    public int scene_id;
    public bool on_march;
    public int stage;
    public bool is_login_fly; // 龙是否飞，在登录场景中的逻辑
    /// <summary>
    /// is_login_fly is not a parameter and always starts false, whatever the other arguments are.
    /// </summary>
    public DragonData(int dragonId, int typeId, int scemeId, bool onMarch, int _stage)
    {
        id = dragonId; type_id = typeId; scene_id = scemeId;
        on_march = onMarch;
        is_login_fly = false;
        stage = _stage;
    }
}

/// <summary>
/// 人物数据
/// </summary>
[System.Serializable]
public class HumanData
{
    public int id;
    public int type_id;
    public int scene_id;
    public bool on_march;
}

[System.Serializable]
public class NpcList
{
    public UnityEngine.Vector3 march_return_pos;
    public int castle_scene_id;
    public HumanData human;
    /// <summary>
    /// Holds the dragons that go with the single human in this NPC list.
    /// </summary>
    public System.Collections.Generic.List<DragonData> dragon_list;
}
