/*
 * Serializable pair linking a building id to a point index.
 */
using System;

[Serializable]
public class BuildPosId
{
    public int build_id;
    public int point_idx;
}
