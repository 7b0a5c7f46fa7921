/*
 * Serializable per-scene data: an id, building-to-point links, vertex positions, edges, paths and
 * path index lists for each point.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class SceneConfig
{
    public int id;
    public List<BuildPosId> build_pos_point_idx;
    public List<Vector3> vertex_list;
    public List<PeoplePathEdge> edge_list;
    public List<PeoplePath> total_path_list;
    public List<PointPathList> point_idx_path_idx_list;
}
