/*
 * Exercises two main-city tools: the walker path editor on the scene camera and the relay of the
 * city camera's animation events. The editor test writes a two-point config under
 * Application.dataPath, lays a ground collider whose top face is at y = 0 under a camera looking
 * straight down, adds one point by clicking, saves, and reopens the editor to read the result. The
 * camera test sends the event methods by name and expects three Lua messages in order. Dispose
 * releases the simulated mouse button and resets the loop, since the editor test leaves the game
 * state to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The walker path editor (a developer tool on the scene camera) and the main-city camera's animation events.
public class MainCityToolsTests : IDisposable
{
    readonly List<string> m_lua = new List<string>();

    public MainCityToolsTests()
    {
        PlayerLoop.Reset();
        MsgManager.SetMsgToLuaCbk((msg, json) => m_lua.Add(msg + " " + json));
    }

    public void Dispose()
    {
        MsgManager.SetMsgToLuaCbk(null);
        Input.SetMouseButton(0, false);
        PlayerLoop.Reset();
    }

    static MainCityPersonPathEditTool Editor(Camera camera)
    {
        // The points root and prefab are set on the tool before the frame runs, and the assertions
        // made right after this helper show the config points are loaded by then.
        MainCityPersonPathEditTool tool = camera.gameObject.AddComponent<MainCityPersonPathEditTool>();
        tool.point_list_root = new GameObject("points").transform;
        tool.point_prefab = new GameObject("point_prefab");
        PlayerLoop.Frame();
        return tool;
    }

    [Fact]
    public void The_path_editor_reads_the_points_adds_a_clicked_one_linked_to_the_last_and_saves_vertex_and_edge_lists()
    {
        string file = Application.dataPath + "/Resources/prefab/model/main_city_walk_character/config.json";
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // The editor starts from two vertices and one edge; edge indices are 1-based, so [1,2]
        // joins the two vertices.
        File.WriteAllText(file, "{\"vertex\":[[0,0,0],[4,0,2]],\"edge\":[[1,2]]}");
        Transform ground = new GameObject("ground", typeof(BoxCollider)).transform;
        ground.SetParent(new GameObject("city").transform, false);
        // A 100 x 1 x 100 box centred at y = -0.5 has its top face at y = 0, where the clicked
        // point must land.
        ground.position = new Vector3(0f, -0.5f, 0f);
        ground.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        Camera camera = new GameObject("editor_camera", typeof(Camera), typeof(SceneCamera)).GetComponent<Camera>();
        camera.transform.position = new Vector3(0f, 20f, 0f);
        // Pitch 90 aims the camera straight down from 20 units above the ground.
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

        MainCityPersonPathEditTool tool = Editor(camera);
        Assert.Equal(2, tool.vec_pos_list.Count);
        Assert.Equal(new Vector3(4f, 0f, 2f), tool.vec_pos_list[1].localPosition);
        Assert.Single(tool.line_pos1_list);

        Input.mousePosition = camera.WorldToScreenPoint(new Vector3(6f, 0f, 8f));
        // Press in one frame and release in the next; the point appears only after the release, at
        // the ground hit.
        Input.SetMouseButton(0, true);
        PlayerLoop.Frame();
        Input.SetMouseButton(0, false);
        PlayerLoop.Frame();
        Assert.Equal(3, tool.vec_pos_list.Count);
        DragonFeedTests.Near(new Vector3(6f, 0f, 8f), tool.vec_pos_list[2].position);

        tool.SendMessage("WriteConfig");
        string text = File.ReadAllText(file);
        // The save writes tab-indented JSON beginning with max_people, max_speed and min_speed
        // ahead of the vertex list.
        Assert.StartsWith("{\n\t\"max_people\": 15,\n\t\"max_speed\": 2.5,\n\t\"min_speed\": 1,\n\t\"vertex\": [\n\t\t[0, 0, 0],\n\t\t[4, 0, 2],\n", text);
        JSONObject saved = new JSONObject(text);
        Assert.Equal(6f, saved["vertex"][2][0].AsFloat(), 3);
        Assert.Equal(8f, saved["vertex"][2][2].AsFloat(), 3);
        // the new point (3) is linked to the one clicked before it (2)
        Assert.Equal("[[1,2],[3,2]]", saved["edge"].ToString());
        Assert.Equal("point", tool.vec_pos_list[2].name);

        // A second editor reads the saved file: three points and two edges.
        MainCityPersonPathEditTool again = Editor(camera);
        Assert.Equal(3, again.vec_pos_list.Count);
        Assert.Equal(2, again.line_pos1_list.Count);
    }

    [Fact]
    public void The_camera_animation_events_are_relayed_to_lua_and_the_animator_can_be_dropped()
    {
        GameObject camera = new GameObject("main_city_camera", typeof(Animator));
        MainCityAnimatorCtl ctl = camera.AddComponent<MainCityAnimatorCtl>();
        camera.SendMessage("NearToFarOver");
        camera.SendMessage("FarToNearOver");
        camera.SendMessage("TimeAgeOVer");
        // Each event method sends a MainCity message with the payload "nothing", in call order;
        // the method name TimeAgeOVer is used as it stands.
        Assert.Equal(new[] { "MainCity:action_near_to_far_over nothing", "MainCity:action_far_to_near_over nothing", "MainCity:action_time_age_over nothing" }, m_lua);

        ctl.DestroyAnimator();
        // The Animator is gone only after a frame passes.
        PlayerLoop.Frame();
        Assert.Null(camera.GetComponent<Animator>());
    }
}
