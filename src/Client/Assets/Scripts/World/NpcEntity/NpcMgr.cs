using System.Collections.Generic;
using UnityEngine;

// The castle NPCs' world: the walk grid of each sub scene, the NPC list with the march and fly flags, and the NPC
// settings. The human and dragon NPCs are its children; they ask it for grid cells, walk paths (searched on the grid),
// fly paths with their Bezier curves, and animation names.
public class NpcMgr : MonoBehaviour
{
    // How far an NPC's model is lifted while the player places it (nothing in src pins it).
    private static readonly Vector3 EditPositionOffset = new Vector3(0f, 0.5f, 0f);
    private static readonly int[] StepX = { 1, -1, 0, 0 };
    private static readonly int[] StepY = { 0, 0, 1, -1 };

    private Dictionary<int, Dictionary<int, PathBlockNode>> m_scene_grids = new Dictionary<int, Dictionary<int, PathBlockNode>>();
    private Dictionary<int, Vector3> m_scene_centres = new Dictionary<int, Vector3>();
    private NpcList m_npc_list = new NpcList();

    // Sets the NPC settings too (nothing else does), before any NPC asks for them.
    public void Init(SceneGridDataList grid_data, NpcList npc_list, NpcOpConfiguration op_config, NpcLocalConfiguration local_config)
    {
        NpcConfiguration.SetNpcConfiguration(op_config, local_config);
        m_npc_list = npc_list;
        m_scene_grids.Clear();
        m_scene_centres.Clear();
        for (int i = 0; i < grid_data.subcene_list.Count; i++)
        {
            SceneGridData scene = grid_data.subcene_list[i];
            Dictionary<int, PathBlockNode> grids = new Dictionary<int, PathBlockNode>();
            foreach (SceneGrid grid in scene.grid_list)
            {
                grids[Key(grid.x, grid.y)] = new PathBlockNode { x = grid.x, y = grid.y, Pos = grid.position, IsWall = grid.can_walk == 0 };
            }
            m_scene_grids[scene.subscene_id] = grids;
            if (grid_data.subscene_central_pos_list != null && i < grid_data.subscene_central_pos_list.Count)
            {
                m_scene_centres[scene.subscene_id] = grid_data.subscene_central_pos_list[i];
            }
        }
    }

    private static int Key(int x, int y)
    {
        return x * 10000 + y;
    }

    public bool IsSceneValid(int scene_id)
    {
        return m_scene_grids.ContainsKey(scene_id);
    }

    public PathBlockNode GetSceneGrid(int scene_id, int x, int y)
    {
        Dictionary<int, PathBlockNode> grids;
        PathBlockNode node;
        return m_scene_grids.TryGetValue(scene_id, out grids) && grids.TryGetValue(Key(x, y), out node) ? node : null;
    }

    // A random walkable cell (null when the scene has none).
    public PathBlockNode FindAvailableGrid(int scene_id)
    {
        List<PathBlockNode> free = new List<PathBlockNode>();
        Dictionary<int, PathBlockNode> grids;
        if (m_scene_grids.TryGetValue(scene_id, out grids))
        {
            foreach (PathBlockNode node in grids.Values)
            {
                if (!node.IsWall)
                {
                    free.Add(node);
                }
            }
        }
        return free.Count > 0 ? free[Random.Range(0, free.Count)] : null;
    }

    public Vector2 FindNextWalkDestination(int scene_id)
    {
        PathBlockNode node = FindAvailableGrid(scene_id);
        return node == null ? Vector2.zero : new Vector2(node.x, node.y);
    }

    // A shortest path over walkable cells, one side step at a time (breadth first): the cells after the start up to the
    // destination. When the destination can't be reached (or is the start) the path is the start cell alone: the NPC stays.
    public LinkedList<PathBlockNode> GenerateWalkPath(int scene_id, Vector2 start, Vector2 destination)
    {
        LinkedList<PathBlockNode> path = new LinkedList<PathBlockNode>();
        PathBlockNode from = GetSceneGrid(scene_id, Mathf.RoundToInt(start.x), Mathf.RoundToInt(start.y)) ?? FindAvailableGrid(scene_id);
        PathBlockNode to = GetSceneGrid(scene_id, Mathf.RoundToInt(destination.x), Mathf.RoundToInt(destination.y));
        if (from == null)
        {
            return path;
        }
        Dictionary<PathBlockNode, PathBlockNode> came_from = new Dictionary<PathBlockNode, PathBlockNode>();
        Queue<PathBlockNode> open = new Queue<PathBlockNode>();
        came_from[from] = null;
        open.Enqueue(from);
        while (open.Count > 0 && to != null && !came_from.ContainsKey(to))
        {
            PathBlockNode cur = open.Dequeue();
            for (int i = 0; i < StepX.Length; i++)
            {
                PathBlockNode next = GetSceneGrid(scene_id, cur.x + StepX[i], cur.y + StepY[i]);
                if (next != null && !next.IsWall && !came_from.ContainsKey(next))
                {
                    came_from[next] = cur;
                    open.Enqueue(next);
                }
            }
        }
        if (to != null && came_from.ContainsKey(to))
        {
            for (PathBlockNode node = to; node != from; node = came_from[node])
            {
                path.AddFirst(node);
            }
        }
        if (path.Count == 0)
        {
            path.AddFirst(from);
        }
        return path;
    }

    public static Vector3 GetEditPositionOffset()
    {
        return EditPositionOffset;
    }

    private DragonData GetDragon(int id)
    {
        return m_npc_list.dragon_list == null ? null : m_npc_list.dragon_list.Find(d => d.id == id);
    }

    public bool IsHumanOnMarch()
    {
        return m_npc_list.human != null && m_npc_list.human.on_march;
    }

    public bool IsDragonLoginFly(int id)
    {
        DragonData dragon = GetDragon(id);
        return dragon != null && dragon.is_login_fly;
    }

    public bool IsDragonOnMarch(int id)
    {
        DragonData dragon = GetDragon(id);
        return dragon != null && dragon.on_march;
    }

    // A dragon past its first growth stage can fly (nothing in src pins the stage numbers; the first is 1).
    public bool IsDragonCanFly(int id)
    {
        DragonData dragon = GetDragon(id);
        return dragon != null && dragon.stage > 1;
    }

    public int GetCastleSceneId()
    {
        return m_npc_list.castle_scene_id;
    }

    public Vector3 GetDragonMarchReturnPos()
    {
        return m_npc_list.march_return_pos;
    }

    public string GetDragonNpcAnimateName(DragonNpcState state)
    {
        return NpcConfiguration.GetConfiguration().GetDragonNpcStateAnimName(state);
    }

    public string GetDragonNpcFlyAnimateName(FlyState state)
    {
        return NpcConfiguration.GetConfiguration().GetDragonNpcFlyStateAnimName(state);
    }

    // The quadratic Bezier curve from p0 by control point p1 to p2: DragonFlyBezierPoint points after p0, the last one p2.
    public List<Vector3> GenerateCurve(Vector3 p0, Vector3 p1, Vector3 p2)
    {
        int count = Mathf.Max(1, NpcConfiguration.GetConfiguration().DragonFlyBezierPoint);
        List<Vector3> points = new List<Vector3>();
        for (int i = 1; i <= count; i++)
        {
            float t = (float)i / count;
            float u = 1f - t;
            points.Add(p0 * (u * u) + p1 * (2f * u * t) + p2 * (t * t));
        }
        return points;
    }

    // Ground points in pairs (control point, end point), one pair per leg: a flight of (num + 1) / 2 legs, at least one. A leg
    // ends at a random point of the fly area around the scene centre, its control point lies around the leg's middle, and the
    // last leg ends on a walkable cell, given back as land_grid.
    public List<Vector3> GenerateFlyPath(int scene_id, Vector3 start, int num, ref PathBlockNode land_grid)
    {
        NpcConfiguration config = NpcConfiguration.GetConfiguration();
        Vector3 centre;
        m_scene_centres.TryGetValue(scene_id, out centre);
        int legs = Mathf.Max(1, (num + 1) / 2);
        List<Vector3> path = new List<Vector3>();
        Vector3 from = new Vector3(start.x, 0f, start.z);
        for (int i = 0; i < legs; i++)
        {
            Vector3 to;
            if (i == legs - 1)
            {
                land_grid = FindAvailableGrid(scene_id);
                to = land_grid.Pos;
            }
            else
            {
                to = centre + RandomIn(config.DragonFlyAreaX, config.DragonFlyAreaZ);
            }
            path.Add((from + to) * 0.5f + RandomIn(config.DragonFlyControlAreaX, config.DragonFlyControlAreaZ));
            path.Add(to);
            from = to;
        }
        return path;
    }

    private static Vector3 RandomIn(float size_x, float size_z)
    {
        return new Vector3(Random.Range(-size_x, size_x) * 0.5f, 0f, Random.Range(-size_z, size_z) * 0.5f);
    }
}
