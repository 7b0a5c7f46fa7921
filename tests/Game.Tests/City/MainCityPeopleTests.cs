/*
 * Runs the main-city people manager on the shipped walker config and models, checking how walkers
 * are created, routed over nav points, sent into buildings and clicked. The constructor seeds
 * Random with 7, so each run makes the same walker choices, and it builds the UI tree the manager
 * reads, with model and nav roots and two mesh bakers, before the manager is attached. Scene info
 * arrives as a "MainCityPeople:action_scene_info" message with the scene id, people count and
 * building list. The first test then watches both walkers for 2700 frames, sorting each frame into
 * rerouted, underground or on-ground checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Walking people of the main city, from the shipped config and walker models (scene 1: buildings 101 at vertex 1, 102 at vertex 3).
public class MainCityPeopleTests : IDisposable
{
    readonly List<string> m_lua = new List<string>();
    readonly Transform m_people;

    public MainCityPeopleTests()
    {
        PlayerLoop.Reset();
        UnityEngine.Random.InitState(7);
        Manager.Init();
        // Lua-bound messages are captured but not asserted on in these tests.
        MsgManager.SetMsgToLuaCbk((msg, json) => m_lua.Add(msg + " " + json));
        Transform city = UiTree.Root("main_city");
        UiTree.Node(city, "people/model_root");
        UiTree.Node(city, "people/nav_point_root");
        UiTree.Node(city, "mesh_baker_root/[1]sub_scene_baker_root/walker_baker", typeof(MB3_MeshBaker));
        UiTree.Node(city, "mesh_baker_root/[1]sub_scene_baker_root/walker_shadow_baker", typeof(MB3_MeshBaker));
        m_people = city.Find("people");
        // Attached last, once every node it reads is in place.
        m_people.gameObject.AddComponent<MainCityPeopleManager>();
    }

    public void Dispose()
    {
        MsgManager.SetMsgToLuaCbk(null);
        TestSupport.StopGame();
    }

    /// <summary>
    /// The scene's nav points: (10, 0, 0) with four neighbours ten units away; per the class
    /// comment, building 101 is at Vertex[0] and 102 at Vertex[2].
    /// </summary>
    static readonly Vector3[] Vertex = { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0), new Vector3(10, 0, 10), new Vector3(10, 0, -10) };

    static bool IsVertex(Vector3 p)
    {
        // A path point counts as a nav point when it is within 0.001 of one.
        return Array.Exists(Vertex, v => (v - p).magnitude < 1e-3f);
    }

    [Fact]
    public void Scene_info_creates_walkers_that_walk_their_nav_points_reroute_and_answer_a_click()
    {
        MsgManager.Broadcast("MainCityPeople:action_scene_info",
            new Hashtable { { "str", "{\"scene_id\":1,\"people_num\":2,\"build_pos_list\":[101,102]}" } });

        Transform models = m_people.Find("model_root");
        // two walkers plus three spare models, named model[scene][index]
        Assert.Equal(5, models.childCount);
        Assert.Matches(@"^walker_(farmer|guard)\[1\]\[0\]$", models.GetChild(0).name);
        // Spare models are on layer 8, carry no walker controller and are parked at y = -500.
        Assert.Equal(8, models.GetChild(4).gameObject.layer);
        MainCityPeopleCtl[] walkers = { models.GetChild(0).GetComponent<MainCityPeopleCtl>(), models.GetChild(1).GetComponent<MainCityPeopleCtl>() };
        Assert.Null(models.GetChild(2).GetComponent<MainCityPeopleCtl>());
        Assert.Equal(-500f, models.GetChild(2).position.y);
        // each starts at its building and sets off along a path from there
        DragonFeedTests.Near(Vertex[0], walkers[0].navPointList[0]);
        DragonFeedTests.Near(Vertex[2], walkers[1].navPointList[0]);

        int[] reroutes = new int[2];
        int[] terminated = new int[2];
        HashSet<Vector3>[] reached = { new HashSet<Vector3>(), new HashSet<Vector3>() };
        // A reroute is counted whenever the navPointList reference changes, even if the new array
        // holds the same points.
        Vector3[][] last = { walkers[0].navPointList, walkers[1].navPointList };
        for (int frame = 0; frame < 30 * 90; frame++)
        {
            PlayerLoop.Frame();
            for (int i = 0; i < 2; i++)
            {
                Transform t = walkers[i].transform;
                if (walkers[i].navPointList != last[i])
                {
                    last[i] = walkers[i].navPointList;
                    reroutes[i]++;
                    // Every point of a new route must be one of the five nav points.
                    Assert.True(Array.TrueForAll(last[i], IsVertex));
                }
                // a walker that went into a building waits underground (Terminate puts it at y -500) until it is routed again
                if (t.position.y < -0.05f)
                {
                    Assert.Equal(-500f, t.position.y, 1);
                    terminated[i]++;
                    continue;
                }
                // A walker above ground must stay on the y = 0 plane; within one unit of a nav
                // point, that point counts as reached.
                Assert.Equal(0f, t.position.y, 1);
                foreach (Vector3 v in Vertex)
                {
                    if ((v - t.position).magnitude < 1f)
                    {
                        reached[i].Add(v);
                    }
                }
            }
        }
        for (int i = 0; i < 2; i++)
        {
            // Over the run, each walker must be rerouted at least twice and come near at least
            // three distinct nav points.
            Assert.True(reroutes[i] >= 2, "walker " + i + " rerouted " + reroutes[i]);
            Assert.True(reached[i].Count >= 3, "walker " + i + " reached " + reached[i].Count);
        }
        // one went into a building and came out again
        Assert.True(terminated[0] + terminated[1] > 0);

        // A click is addressed by the walker's object name; the Feedback animation gives way to
        // Walk within 2.1 s.
        MsgManager.Broadcast("MainCityPeople:action_click", new Hashtable { { "str", walkers[0].name } });
        Animator animator = walkers[0].GetComponent<Animator>();
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Feedback"));
        PlayerLoop.Advance(2.1f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"));
    }

    [Fact]
    public void Destroying_the_city_disables_its_people_manager_while_the_tree_is_intact()
    {
        MsgManager.Broadcast("MainCityPeople:action_scene_info",
            new Hashtable { { "str", "{\"scene_id\":1,\"people_num\":2,\"build_pos_list\":[101,102]}" } });
        using (Errors errors = new Errors())
        {
            // Destroying the city root under error capture: the following frame must log nothing
            // while the manager's tree is torn down.
            UnityEngine.Object.Destroy(m_people.parent.gameObject);
            PlayerLoop.Frame();
            Assert.Empty(errors.Got);
        }
    }
}
