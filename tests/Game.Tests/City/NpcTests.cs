/*
 * Drives the castle NPC controllers through a small built world. NpcWorld builds the grid scene,
 * the NPC list and both configurations, hands them to NpcMgr.Init, and spawns models under the
 * manager whose names carry id, type and scene. Each test then steps the frame loop and reads each
 * controller's state, current cell and animator. The constructor resets the frame loop, seeds
 * Random with 3 and records every message sent to Lua in m_lua; Dispose removes that callback and
 * stops the game. The op config fixes the next state: human_state_rate puts all 100 on walking and
 * dragon_state_rate all on its last entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A castle sub scene for the NPCs: a 5 x 5 grid of 2-unit cells (x right, y forward) with a wall at x = 2 for y 0..3.
internal static class NpcWorld
{
    /// <summary>
    /// Operating settings read through JsonUtility into NpcOpConfiguration; the first test expects
    /// walk speeds of 2, a human walk of 30 to 31 seconds, 2 flights, and a tips time of 3 seconds
    /// with tips and 1 without.
    /// </summary>
    internal const string OpConfig = "{\"dragon_walk_speed\":20000,\"dragon_state_rate\":[0,0,0,0,100],\"dragon_walk_time_scale\":[5,8],"
        + "\"dragon_stand_time_scale\":[2,3],\"dragon_special_repeat_times\":[1,2],\"dragon_sleep_time_scale\":[4,6],\"dragon_fly_num\":[2,2],"
        + "\"max_login_castle_dragon_fly_num\":1,\"human_state_rate\":[100,0,0],\"human_walk_time_scale\":[30,30],\"human_stand_time_scale\":[2,3],"
        + "\"human_special_repeat_times\":[1,2],\"human_tips_last_time_scale\":3,\"human_tips_max_times\":2,\"human_no_tips_last_time_scale\":1}";

    /// <summary>
    /// Local settings for the fly path, offsets, and animation and sound names; FlyHeight 5 is the
    /// height the dragon test expects while flying, and the animation names are what the state
    /// lookups return.
    /// </summary>
    internal const string LocalConfig = "{\"DragonFlySpeed\":6,\"DragonFlySpeedList\":[6,7,8,8,7,6],\"FlyHeight\":5,\"DragonFlyBezierPoint\":6,"
        + "\"DragonNeedWavePoint\":2,\"DragonNeedTurnSlowPoint\":3,\"DragonFlyAreaX\":20,\"DragonFlyAreaZ\":20,\"DragonFlyControlAreaX\":6,"
        + "\"DragonFlyControlAreaZ\":6,\"DragonCanFlyToLockBlock\":false,\"DragonFlyAriseOffset\":{\"x\":0,\"y\":0,\"z\":1},"
        + "\"DragonFlyLandOffset\":{\"x\":0,\"y\":0,\"z\":0},\"DragonMarchReturnFlyOffset\":{\"x\":0,\"y\":0,\"z\":0},\"DragonAriseLandHigh\":1.5,"
        + "\"DragonTurnSlowFlyAnimSpeed\":0.8,\"DragonNormalFlyAnimSpeed\":1,\"DragonFlyAnimPoint\":[1,3],\"DragonFlyGapTime\":10,"
        + "\"DragonNpcIdleAnimName\":\"Idle\",\"DragonNpcWalkAnimName\":\"Walk\",\"DragonNpcFlyAnimName\":\"Fly\",\"DragonNpcFlyUpAnimName\":\"Fly_up\","
        + "\"DragonNpcFlyDownAnimName\":\"Fly_down\",\"DragonNpcSleepAnimName\":\"Sleep\",\"DragonNpcClickShowAnimName\":\"Click_feedback\","
        + "\"DragonNpcSpecialAnimName\":\"Special\",\"DragonClickSoundName\":\"Dragon_Click\",\"HumanClickSoundName\":\"Human_Click\","
        + "\"DragonClickSoundPlayDelay\":0.2,\"HumanNpcIdleAnimName\":\"Idle\",\"HumanNpcWalkAnimName\":\"Walk\",\"HumanNpcClickAnimName\":\"Click\","
        + "\"HumanNpcSpecial1AnimName\":\"Special01\",\"HumanNpcSpecial2AnimName\":\"Special02\",\"DragonTurnAroundFlySpeed\":4,\"DragonTurnAroundFlyTime\":0.6}";

    /// <summary>
    /// The four cells at x = 2 with y 0 to 3 are walls, so (2, 4) is the only way between the left
    /// and right halves.
    /// </summary>
    internal static bool IsWall(int x, int y)
    {
        return x == 2 && y < 4;
    }

    internal static NpcMgr Create()
    {
        SceneGridData scene = new SceneGridData { subscene_id = 1, grid_list = new List<SceneGrid>() };
        for (int x = 0; x < 5; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                Vector3 pos = new Vector3(x * 2f, 0f, y * 2f);
                // Ids are (x + 1) * 100 + y + 1, so cell (2, 3) gets 304; the position is twice
                // the grid coordinates, (4, 0, 6) for that cell, and wall cells get can_walk 0.
                scene.grid_list.Add(new SceneGrid { grid_id = (x + 1) * 100 + y + 1, x = x, y = y, can_walk = IsWall(x, y) ? 0 : 1, local_position = pos, position = pos });
            }
        }
        SceneGridDataList grids = new SceneGridDataList
        {
            subcene_list = new List<SceneGridData> { scene },
            subscene_central_pos_list = new List<Vector3> { new Vector3(4f, 0f, 4f) },
        };
        // One human and one dragon, both in scene 1; the spawned model names repeat these ids:
        // [1][1][1] for the human, [11][1][1] for the dragon.
        NpcList npcs = new NpcList
        {
            castle_scene_id = 1,
            march_return_pos = new Vector3(20f, 0f, 20f),
            human = new HumanData { id = 1, type_id = 1, scene_id = 1 },
            dragon_list = new List<DragonData> { new DragonData(11, 1, 1, false, 2) },
        };
        // Init needs a GameObject for the manager; Spawn later parents each NPC model under it.
        NpcMgr mgr = new GameObject("npc_root").AddComponent<NpcMgr>();
        mgr.Init(grids, npcs, JsonUtility.FromJson<NpcOpConfiguration>(OpConfig), JsonUtility.FromJson<NpcLocalConfiguration>(LocalConfig));
        return mgr;
    }

    // An NPC model under the manager: name[id][type][scene], an animator, a collider and its model node.
    internal static T Spawn<T>(NpcMgr mgr, string name) where T : MonoBehaviour
    {
        GameObject go = new GameObject(name, typeof(Animator), typeof(BoxCollider));
        new GameObject("Revise").transform.SetParent(go.transform, false);
        go.transform.SetParent(mgr.transform, false);
        // The model node, animator and collider already exist when the controller is attached
        // here.
        return go.AddComponent<T>();
    }
}

public class NpcTests : IDisposable
{
    readonly List<string> m_lua = new List<string>();
    readonly NpcMgr m_mgr;

    public NpcTests()
    {
        // Frame loop and Random seed 3 are reset first, so each run makes the same random walk and
        // fly choices.
        PlayerLoop.Reset();
        UnityEngine.Random.InitState(3);
        Manager.Init();
        // Each message to Lua is stored as "message json"; the human test looks for the tips open
        // and close entries here.
        MsgManager.SetMsgToLuaCbk((msg, json) => m_lua.Add(msg + " " + json));
        m_mgr = NpcWorld.Create();
    }

    public void Dispose()
    {
        MsgManager.SetMsgToLuaCbk(null);
        TestSupport.StopGame();
    }

    [Fact]
    public void NpcConfiguration_applies_the_op_and_local_settings()
    {
        NpcConfiguration config = NpcConfiguration.GetConfiguration();
        Assert.Equal(2f, config.HumanWalkSpeed);
        Assert.Equal(2f, config.DragonWalkSpeed);
        // The walk time scale is [30, 30]; the test accepts 30 to 31 seconds.
        Assert.InRange(config.GetHumanNpcWalkStateDuration(), 30f, 31f);
        Assert.Equal(2, config.GetFlyTimes());
        // human_tips_last_time_scale 3 applies with tips, human_no_tips_last_time_scale 1 without.
        Assert.Equal(3f, config.GetHumanNpcClickStateDuration(true));
        Assert.Equal(1f, config.GetHumanNpcClickStateDuration(false));
        Assert.Equal("Fly_up", config.GetDragonNpcFlyStateAnimName(FlyState.Arising));
        Assert.Equal("Click_feedback", config.GetDragonNpcStateAnimName(DragonNpcState.Click));
        Assert.Equal("Special02", config.GetHumanNpcStateAnimName(HumanNpcState.Special2));
        Assert.Equal(new Vector3(0f, 0f, 1f), config.DragonFlyAriseOffset);
    }

    [Fact]
    public void The_human_walks_grid_paths_cell_by_cell_and_a_click_opens_and_closes_its_tips()
    {
        HumanNpcCtl human = NpcWorld.Spawn<HumanNpcCtl>(m_mgr, "castle_human[1][1][1]");
        // The scene id is taken from the last bracket of the name; the human starts on a cell, at
        // that cell's position.
        Assert.Equal(1, human.m_scene_id);
        PathBlockNode cell = human.m_last_grid;
        DragonFeedTests.Near(cell.Pos, human.transform.position);

        int steps = 0;
        // 600 frames; human_state_rate keeps the human walking the whole time, so every frame must
        // report Walk.
        for (int frame = 0; frame < 30 * 20; frame++)
        {
            PlayerLoop.Frame();
            Assert.Equal(HumanNpcState.Walk, human.m_state);
            PathBlockNode next = human.m_last_grid;
            if (next != cell)
            {
                // the previous cell was reached; the next one is a walkable side neighbour
                Assert.True((human.transform.position - cell.Pos).magnitude < 0.1f);
                Assert.Equal(1, Math.Abs(next.x - cell.x) + Math.Abs(next.y - cell.y));
                Assert.False(next.IsWall);
                cell = next;
                steps++;
            }
        }
        // At least 15 cell changes in the run, each to a walkable side neighbour, such as from (1,
        // 4) to (2, 4) through the gap in the wall.
        Assert.True(steps >= 15, "steps " + steps);

        // The click opens the tips with open_duration 3, from human_tips_last_time_scale; after
        // 3.1 seconds the tips are closed and the human walks again.
        human.ClickHuman(0);
        PlayerLoop.Frame();
        Assert.Equal(HumanNpcState.Click, human.m_state);
        Assert.Contains("MainCity:action_open_npc_tips {\"open_duration\":3,\"have_tips\":true}", m_lua);
        PlayerLoop.Advance(3.1f);
        Assert.Equal(HumanNpcState.Walk, human.m_state);
        Assert.Contains("MainCity:action_close_npc_tips ", m_lua);
    }

    [Fact]
    public void Placing_the_human_off_the_grid_cancels_the_edit()
    {
        HumanNpcCtl human = NpcWorld.Spawn<HumanNpcCtl>(m_mgr, "castle_human[1][1][1]");
        PathBlockNode cell = human.m_last_grid;
        human.EditBegin();
        // Grid (9, 9) lies outside the 5 x 5 grid, so the edit ends with the human still on its
        // old cell and walking.
        human.EditEnd(true, 1, 9, 9);
        Assert.Same(cell, human.m_last_grid);
        Assert.Equal(HumanNpcState.Walk, human.m_state);
    }

    [Fact]
    public void The_dragon_rises_flies_its_curves_at_fly_height_and_lands_on_a_walkable_cell()
    {
        DragonNpcCtl dragon = NpcWorld.Spawn<DragonNpcCtl>(m_mgr, "castle_dragon[11][1][1]");
        Animator animator = dragon.GetComponent<Animator>();
        // With all state weight on Fly, the first frame already starts a flight.
        PlayerLoop.Frame();
        Assert.Equal(DragonNpcState.Fly, dragon.m_state);

        List<FlyState> stages = new List<FlyState> { dragon.m_fly_state };
        int flying_frames = 0;
        // Collects each change of fly stage, up to four, with 60 seconds of game time as the
        // limit.
        while (stages.Count < 4 && Time.time < 60f)
        {
            PlayerLoop.Frame();
            if (dragon.m_fly_state != stages[stages.Count - 1])
            {
                stages.Add(dragon.m_fly_state);
            }
            // Only frames of the first Flying stage count; the height must be FlyHeight 5, and
            // from the second such frame on the animator must be in Fly.
            if (dragon.m_fly_state == FlyState.Flying && stages.Count == 2)
            {
                flying_frames++;
                Assert.Equal(5f, dragon.transform.position.y, 3);
                Assert.True(flying_frames == 1 || animator.GetCurrentAnimatorStateInfo(0).IsName("Fly"));
            }
        }
        // dragon_fly_num [2, 2] gives two flights, so after the first landing a second rising
        // starts.
        Assert.Equal(new[] { FlyState.Arising, FlyState.Flying, FlyState.Landing, FlyState.Arising }, stages);
        Assert.True(flying_frames > 30);
        // landed: on the cell its fly path ended at, and ready for the next state
        Assert.Same(dragon.m_fly_land_grid, dragon.m_last_grid);
        Assert.False(dragon.m_last_grid.IsWall);
        DragonFeedTests.Near(dragon.m_last_grid.Pos, dragon.transform.position);
        Assert.Equal(DragonNpcState.Fly, dragon.m_state);     // the state rates pick the next state: here always Fly
        // The animator has the parameters for going into flight and for landing.
        Assert.Contains(animator.parameters, p => p.name == "any_2_fly");
        Assert.Contains(animator.parameters, p => p.name == "fly_landing");
    }
}
