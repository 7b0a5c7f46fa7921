/*
 * Tests a hand-built PathFinder (from Finder) and an NpcMgr from NpcWorld.Create, repeating random
 * path choices many times to cover every outcome. The constructor resets the player loop and seeds
 * UnityEngine.Random with 5 so each run draws the same sequence; Dispose resets the loop again.
 * End wraps GetPathList and checks that the path starts at the from point and stops at the end
 * point it reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules of the walkers' path choice (PathFinder) and of the NPCs' grid paths, fly paths and Bezier curves (NpcMgr).
public class CityRulesTests : IDisposable
{
    public CityRulesTests()
    {
        PlayerLoop.Reset();
        UnityEngine.Random.InitState(5);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    // Points 1..5 (1-based): buildings at 1 and 3, the junction 2, the plaza 4 and the gate 5; paths run between 1, 3, 4 and 5.
    static PathFinder Finder()
    {
        // Each path is a list of 1-based point indices from its start; point_idx_2_path_idx maps a
        // start point to indices in this list, e.g. point 4 to paths 2, 3 and 4.
        List<List<int>> paths = new List<List<int>>
        {
            new List<int> { 1, 2, 4 }, new List<int> { 1, 2, 5 },
            new List<int> { 4, 2, 1 }, new List<int> { 4, 2, 3 }, new List<int> { 4, 2, 5 },
            new List<int> { 5, 2, 4 }, new List<int> { 5, 2, 1 }, new List<int> { 5, 2, 3 },
        };
        // point_pos is 0-based, so point n sits at point_pos[n - 1], as End relies on.
        PathFinder finder = new PathFinder
        {
            point_pos = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0), new Vector3(10, 0, 10), new Vector3(10, 0, -10) },
            path_list = paths,
            point_idx_2_path_idx = new Dictionary<int, List<int>> { { 1, new List<int> { 0, 1 } }, { 4, new List<int> { 2, 3, 4 } }, { 5, new List<int> { 5, 6, 7 } } },
            building_point_idx = new Dictionary<int, bool> { { 1, true }, { 3, true } },
            build_pos_id_to_point_idx = new Dictionary<int, int> { { 101, 1 }, { 102, 3 } },
        };
        // No building is open until a test sets building position ids here.
        finder.SetAvailableBuildingList(new List<int>());
        return finder;
    }

    static int End(PathFinder finder, int instance, int from, int last, bool building, out bool found)
    {
        int end;
        // last is the point the walker came from; -1 means none.
        List<Vector3> path = finder.GetPathList(instance, from, last, building, out found, out end);
        Assert.Equal(finder.point_pos[from - 1], path[0]);
        Assert.Equal(finder.point_pos[end - 1], path[path.Count - 1]);
        return end;
    }

    [Fact]
    public void A_walker_never_turns_back_along_the_path_it_came_while_another_way_is_open()
    {
        PathFinder finder = Finder();
        HashSet<int> ends = new HashSet<int>();
        bool found;
        for (int i = 0; i < 40; i++)
        {
            // From 4, having come from 5, forty draws must reach both 1 and 3 and never 5.
            ends.Add(End(finder, 1, 4, 5, false, out found));
        }
        Assert.Equal(new[] { 1, 3 }, ends.OrderBy(e => e));
    }

    [Fact]
    public void A_walker_takes_a_free_path_over_one_another_walker_holds_and_frees_its_own_when_it_moves_on()
    {
        PathFinder finder = Finder();
        bool found;
        for (int i = 0; i < 20; i++)
        {
            // From point 1 the paths end at 4 or 5; walker 1 holds its path, so walker 2 must get
            // the other.
            int first = End(finder, 1, 1, -1, false, out found);
            int second = End(finder, 2, 1, -1, false, out found);
            Assert.NotEqual(first, second);
            // Freeing both walkers' paths lets the next iteration start with every path free.
            finder.RemoveObjOccupyPath(1);
            finder.RemoveObjOccupyPath(2);
        }
        // both ways from point 1 held: any of them
        End(finder, 1, 1, -1, false, out found);
        End(finder, 2, 1, -1, false, out found);
        // With both ways held, a third walker still gets one of them.
        Assert.Contains(End(finder, 3, 1, -1, false, out found), new[] { 4, 5 });
    }

    [Fact]
    public void Open_buildings_are_the_goal_only_when_asked_for()
    {
        PathFinder finder = Finder();
        // Building position 102 maps to point 3.
        finder.SetAvailableBuildingList(new List<int> { 102 });
        bool found;
        for (int i = 0; i < 20; i++)
        {
            // Asked for a building, the walker from 4 always heads for open point 3 and found is
            // true; otherwise it never ends there and found is false.
            Assert.Equal(3, End(finder, 1, 4, -1, true, out found));
            Assert.True(found);
            Assert.NotEqual(3, End(finder, 1, 4, -1, false, out found));
            Assert.False(found);
        }
        // all buildings closed: asking finds none and the walker goes on (not back the way it came)
        finder.SetAvailableBuildingList(new List<int>());
        // Coming from 4 to 5 with no building open, found is false and the walker does not return
        // to 4.
        Assert.NotEqual(4, End(finder, 1, 5, 4, true, out found));
        Assert.False(found);
    }

    [Fact]
    public void The_grid_path_is_a_shortest_way_round_walls_and_an_unreachable_goal_keeps_the_npc_in_place()
    {
        NpcMgr mgr = NpcWorld.Create();
        LinkedList<PathBlockNode> path = mgr.GenerateWalkPath(1, new Vector2(0, 0), new Vector2(4, 0));
        // round the wall at x = 2 through its gap at y = 4: 4 steps across, 4 up and 4 down
        Assert.Equal(12, path.Count);
        PathBlockNode prev = mgr.GetSceneGrid(1, 0, 0);
        foreach (PathBlockNode node in path)
        {
            // Every step moves exactly one cell horizontally or vertically, onto a non-wall cell.
            Assert.Equal(1, Math.Abs(node.x - prev.x) + Math.Abs(node.y - prev.y));
            Assert.False(node.IsWall);
            prev = node;
        }
        Assert.Contains(path, n => n.x == 2 && n.y == 4);
        // The path ends on the goal cell itself; the start cell is not in the list, so 12 nodes
        // are 12 steps.
        Assert.Same(mgr.GetSceneGrid(1, 4, 0), path.Last.Value);

        // The goal here cannot be reached, so the path is just the start cell.
        LinkedList<PathBlockNode> stay = mgr.GenerateWalkPath(1, new Vector2(1, 1), new Vector2(2, 1));
        Assert.Same(mgr.GetSceneGrid(1, 1, 1), stay.Single());
        // A cell outside the grid is null, and scene 2 does not exist.
        Assert.Null(mgr.GetSceneGrid(1, 5, 0));
        Assert.False(mgr.IsSceneValid(2));
    }

    [Fact]
    public void The_fly_curve_is_the_quadratic_bezier_and_a_fly_path_is_legs_of_control_and_end_points_ending_on_a_free_cell()
    {
        NpcMgr mgr = NpcWorld.Create();
        List<Vector3> curve = mgr.GenerateCurve(new Vector3(0, 0, 0), new Vector3(10, 0, 10), new Vector3(20, 0, 0));
        // Six points for t = 1/6 up to 1; the start point p0 is not included.
        Assert.Equal(6, curve.Count);
        // B(t) = (1-t)^2 p0 + 2 t (1-t) p1 + t^2 p2 at t = 1/6 .. 1
        DragonFeedTests.Near(new Vector3(10f / 3f, 0f, 50f / 18f), curve[0]);
        DragonFeedTests.Near(new Vector3(10f, 0f, 5f), curve[2]);
        DragonFeedTests.Near(new Vector3(20f, 0f, 0f), curve[5]);

        PathBlockNode land = null;
        // land is set through ref to the cell where the flight ends; a count of 3 gives four
        // points and a count of 0 gives two.
        List<Vector3> legs = mgr.GenerateFlyPath(1, new Vector3(3f, 0f, 3f), 3, ref land);
        Assert.Equal(4, legs.Count);
        Assert.False(land.IsWall);
        // The last point is the landing cell's position.
        Assert.Equal(land.Pos, legs[3]);
        // the first leg ends inside the 20 x 20 fly area round the centre (4, 0, 4); its control point near the leg's middle
        Assert.InRange(legs[1].x, -6f, 14f);
        Assert.InRange(legs[1].z, -6f, 14f);
        Vector3 middle = (new Vector3(3f, 0f, 3f) + legs[1]) * 0.5f;
        Assert.InRange(legs[0].x - middle.x, -3f, 3f);
        Assert.InRange(legs[0].z - middle.z, -3f, 3f);

        Assert.Equal(2, mgr.GenerateFlyPath(1, Vector3.zero, 0, ref land).Count);
    }
}
