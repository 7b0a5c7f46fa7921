/*
 * Serializable link from one point index to a list of path indices.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PointPathList
{
    public int point_idx;
    public List<int> path_idx_list;
}
