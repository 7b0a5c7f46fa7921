/*
 * Chooses walker routes over one scene's nav graph. In this graph, vertices are 1-based indices
 * into point_pos and each path is a list of vertices. The manager fills the public graph fields
 * from config and switches building vertices on or off. Each GetPathList call releases the
 * caller's previous path, picks a new path that leaves the current vertex, returns its positions
 * and records the path as held by that instance id. Clear drops only these holdings.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFinder
{
    public List<Vector3> point_pos;
    public Dictionary<int, List<int>> point_idx_2_path_idx;
    public List<List<int>> path_list;
    public Dictionary<int, bool> building_point_idx;
    public Dictionary<int, int> build_pos_id_to_point_idx;

    /// <summary>
    /// Each instance id holds at most one path. The set stores held path indices without counts, so
    /// when two walkers hold the same path, releasing one frees it for both.
    /// </summary>
    private Dictionary<int, int> instance_id_2_path_idx = new Dictionary<int, int>();
    private HashSet<int> occupy_path_idx_set = new HashSet<int>();

    public PathFinder() { }

    public void Clear()
    {
        instance_id_2_path_idx.Clear();
        occupy_path_idx_set.Clear();
    }

    // 如果物体存在，则找到该物体的cur_point到下个导航点的current_path，并将其占用标记为false
    public void RemoveObjOccupyPath(int instanceId)
    {
        if (instance_id_2_path_idx.ContainsKey(instanceId))
        {
            occupy_path_idx_set.Remove(instance_id_2_path_idx[instanceId]);
            instance_id_2_path_idx.Remove(instanceId);
        }
    }
    // 对物体占用current_point到下个导航点的current_path
    public void SetObjOccupyPath(int instanceId, int path_idx)
    {
        // Add throws if the id already holds a path, so the old path must be released first, as
        // GetPathList does.
        instance_id_2_path_idx.Add(instanceId, path_idx);
        occupy_path_idx_set.Add(path_idx);
    }

    // 设置当前可搜寻的建筑物id列表
    public void SetAvailableBuildingList(List<int> build_pos_list)
    {
        // The keys are copied to a list so that values can be rewritten without enumerating a
        // dictionary that is changing.
        List<int> point_idx_list = new List<int>(building_point_idx.Keys);
        for(int i = 0; i < point_idx_list.Count; i++)
        {
            building_point_idx[point_idx_list[i]] = false;
        }
        for (int i = 0; i < build_pos_list.Count; i++)
        {
            // A build id that is not in the config throws here.
            int point_idx = build_pos_id_to_point_idx[build_pos_list[i]];
            // 如果是house类型无法被回收，导致不为建筑
            if (building_point_idx.ContainsKey(point_idx))
            {
                building_point_idx[point_idx] = true;
            }
        }
    }

    // 刷新顶点path_pos_list-消耗操作
    public List<Vector3> GetPathList(int instanceId, int currentIdx, int lastIdx, bool find_build_point, out bool find_build_point_success, out int newLastIdx)
    {
        RemoveObjOccupyPath(instanceId);
        find_build_point_success = false;

        // Throws for a vertex with no entry. An empty entry leaves the final fallback indexing an
        // empty list.
        List<int> path_list_candidate = point_idx_2_path_idx[currentIdx];
        int path_idx = 0;
        List<int> legal_path_list = new List<int>();
        List<int> legal_house_or_build_path_list = new List<int>();
        for (int i = 0; i < path_list_candidate.Count; i++)
        {
            int path_idx_after_currentIdx = path_list_candidate[i];
            List<int> path_after_currentIdx = path_list[path_idx_after_currentIdx];
            int end_point_idx = path_after_currentIdx[path_after_currentIdx.Count - 1];
            // Paths that end at an enabled building are kept in their own list, whatever their
            // occupancy or end. Other paths qualify only if they neither end at lastIdx nor are
            // held by a walker.
            if (building_point_idx.ContainsKey(end_point_idx) && building_point_idx[end_point_idx])
            {
                legal_house_or_build_path_list.Add(path_idx_after_currentIdx);
            }
            else if (end_point_idx != lastIdx && !occupy_path_idx_set.Contains(path_idx_after_currentIdx))
            {
                legal_path_list.Add(path_idx_after_currentIdx);
            }
        }
        if (find_build_point && legal_house_or_build_path_list.Count > 0)
        {
            find_build_point_success = true;
            path_idx = legal_house_or_build_path_list[Random.Range(0, legal_house_or_build_path_list.Count)];
        }
        else if (legal_path_list.Count > 0)
        {
            path_idx = legal_path_list[Random.Range(0, legal_path_list.Count)];
        }
        else
        {
            // This is the fallback when nothing qualifies, and it may pick a held path or one
            // leading back. Example: candidates 4, 7 and 9, where 4 ends at a building, 7 ends at
            // lastIdx and 9 is held. Without find_build_point the legal list is empty, so one of
            // the three is picked at random.
            path_idx = path_list_candidate[Random.Range(0, path_list_candidate.Count)];
        }
        List<int> temp_path_idx_list = path_list[path_idx];
        List<Vector3> ret_path_list = new List<Vector3>();
        for (int i = 0; i < temp_path_idx_list.Count; i++)
        {
            ret_path_list.Add(point_pos[temp_path_idx_list[i] - 1]);
        }
        // Callers store this last vertex as the vertex to query from next time.
        newLastIdx = temp_path_idx_list[temp_path_idx_list.Count - 1];

        SetObjOccupyPath(instanceId, path_idx);
        return ret_path_list;
    }
}
