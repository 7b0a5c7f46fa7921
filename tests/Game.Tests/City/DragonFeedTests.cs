/*
 * Drives the dragon-feed scene through the message bus and simulated mouse input, checking the
 * scene layout, dragon spawning and swapping, dragging and throwing food, the dragon's
 * turn-and-eat cycle and the basket messages. The constructor builds the named node tree and a
 * camera with SceneCamera before it adds DragonFeedSceneManager. Every message sent toward Lua is
 * captured in m_lua, and tests assert on those strings. Each test begins with action_start_feed
 * through Start, which gives the manager the shipped config. Touch writes a screen point into
 * Input and runs one frame, so a press, drag or release takes effect during that frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The dragon-feed mini game driven as Lua and the player drive it: messages, presses and drags on the scene camera.
// The camera looks down -x at the feed plane x = 0 (screen right is +z); the dragon walks left of the basket (z < 0).
public class DragonFeedTests : IDisposable
{
    /// <summary>
    /// The two inputs differ in model, dragon_type and is_guiding; the first test shows dragon_type
    /// 1 gives EnumDargonType.YoungDragon and 2 gives AdultDragon.
    /// </summary>
    const string YoungDragon = "{\"dragon_model_name\":\"dragon_10001_1\",\"dragon_type\":1,\"is_guiding\":true}";
    const string AdultDragon = "{\"dragon_model_name\":\"dragon_10002_1\",\"dragon_type\":2,\"is_guiding\":false}";

    /// <summary>
    /// Each entry is "message json" joined by one space, so lookups match a message name plus its
    /// trailing space, and Substring(32) cuts exactly the 32 characters of
    /// "DragonEatDetail:action_eat_food " to leave the JSON.
    /// </summary>
    readonly List<string> m_lua = new List<string>();
    readonly Transform m_root;
    readonly Camera m_camera;

    public DragonFeedTests()
    {
        PlayerLoop.Reset();
        Manager.Init();
        MsgManager.SetMsgToLuaCbk((msg, json) => m_lua.Add(msg + " " + json));
        m_root = new GameObject("dragon_feed").transform;
        // Paths are walked one segment at a time, and an existing node is found before a new one
        // is made, so "collider_root" is created once by "collider_root/top" and reused by the
        // other four collider paths.
        foreach (string path in new[] { "scene_root", "dragon_root", "food_root", "food_cache", "food_in_basket_cache", "effect_root",
            "effect_cache_root", "collider_root/top", "collider_root/bottom", "collider_root/left", "collider_root/right", "collider_root/lean" })
        {
            Transform parent = m_root;
            foreach (string name in path.Split('/'))
            {
                parent = parent.Find(name) ?? Child(parent, name);
            }
        }
        m_camera = Child(m_root, "UICamera").gameObject.AddComponent<Camera>();
        m_camera.gameObject.AddComponent<SceneCamera>();
        // At x = 10 the camera sits 10 units in front of the feed plane; the viewport-to-plane
        // checks in the tests depend on this pose.
        m_camera.transform.position = new Vector3(10f, 2f, 3f);
        m_camera.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
        // The manager is attached only after every named node and the camera exist.
        m_root.gameObject.AddComponent<DragonFeedSceneManager>();
    }

    public void Dispose()
    {
        // Ends any feed still running, as a test would, before the Lua callback is dropped and the
        // game stopped.
        MsgManager.Broadcast("DragonFeed:action_end_feed", new Hashtable());
        MsgManager.SetMsgToLuaCbk(null);
        // Releases the simulated button so a press left by a drag test does not carry into the
        // next test.
        Input.SetMouseButton(0, false);
        TestSupport.StopGame();
    }

    static Transform Child(Transform parent, string name)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        return t;
    }

    internal static void Near(Vector3 expected, Vector3 actual)
    {
        // Passes when the two points are less than 0.001 apart; other test classes call it too, so
        // it is internal.
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
    }

    static string Config
    {
        // Loaded again on each read and sent unchanged as the "config" entry, so the shipped
        // config supplies values such as the release speed limit.
        get { return Resources.Load<TextAsset>("ui/scene/dragonfeed/config").text; }
    }

    void Start(string input)
    {
        // The start and change handlers take the dragon JSON under "input" and the config text
        // under "config".
        MsgManager.Broadcast("DragonFeed:action_start_feed", new Hashtable { { "input", input }, { "config", Config } });
    }

    void FromLua(string msg, string json)
    {
        // Messages that Lua sends carry their JSON under "str", unlike the start message.
        MsgManager.Broadcast("DragonFeed:" + msg, new Hashtable { { "str", json } });
    }

    Transform Find(string path)
    {
        return m_root.Find(path);
    }

    DragonFeedCtl Dragon
    {
        get { return Find("dragon_root").GetComponentInChildren<DragonFeedCtl>(); }
    }

    // Where the camera ray through a viewport point meets the feed plane.
    Vector3 OnPlane(float vx, float vy)
    {
        Ray ray = m_camera.ViewportPointToRay(new Vector3(vx, vy, 0f));
        // Solves origin.x + t * direction.x = 0 for t, so the point lands on x = 0; for example,
        // origin.x 10 and direction.x -1 give t = 10.
        return ray.origin + ray.direction * (-ray.origin.x / ray.direction.x);
    }

    void Touch(Vector3 world, bool down)
    {
        // The world point becomes a screen position; two calls with down = true at different
        // points make a drag, and a call with false releases.
        Input.mousePosition = m_camera.WorldToScreenPoint(world);
        Input.SetMouseButton(0, down);
        PlayerLoop.Frame();
    }

    // The basket collider stands right of the eatable border (z = 0), as the scene lays it out.
    Transform PlaceBasket()
    {
        Transform basket = Find("scene_root/EN_weilong_01/basket_root");
        // With a 2 x 2 collider at z = 4, the basket spans z 3..5, wholly right of z = 0 and with
        // its top at y = 1.5.
        basket.position = new Vector3(0f, 1f, 4f);
        basket.Find("collider_basket").GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
        return basket;
    }

    [Fact]
    public void Start_loads_the_scene_and_an_idle_dragon_at_its_distance_and_change_and_end_clean_up()
    {
        Start(YoungDragon);

        // The left border collider sits where viewport (0, 0.9) meets the plane, and the dragon is
        // placed 1.5 units right of it, as checked below.
        float left = OnPlane(0f, 0.9f).z;
        Assert.Equal(left, Find("collider_root/left").position.z, 3);
        Assert.Equal(OnPlane(1f, 1f).z, Find("collider_root/right").position.z, 3);
        Assert.Equal(OnPlane(0f, 0.9f).y, Find("collider_root/top").position.y, 3);
        Assert.NotNull(Find("scene_root/EN_weilong_01/basket_root/collider_basket"));
        DragonFeedCtl dragon = Dragon;
        Assert.Equal("dragon_10001_1", dragon.name);
        Assert.Equal(DragonFeedState.Idle, dragon.State);
        Assert.Equal(EnumDargonType.YoungDragon, dragon.DragonType);
        Assert.Equal(left + 1.5f, dragon.transform.position.z, 3);
        Assert.True(dragon.transform.Find("head").GetComponent<BoxCollider>().isTrigger);

        // Swapping the dragon takes a frame, after which only the new dragon is under dragon_root.
        MsgManager.Broadcast("DragonFeed:action_change_feed_dragon", new Hashtable { { "input", AdultDragon }, { "config", Config } });
        PlayerLoop.Frame();
        Assert.Equal(1, Find("dragon_root").childCount);
        dragon = Dragon;
        Assert.Equal("dragon_10002_1", dragon.name);
        Assert.Equal(EnumDargonType.AdultDragon, dragon.DragonType);
        // The adult dragon's head centre has its own local offset, (0, 0.5, 0.3).
        Near(new Vector3(0f, 0.5f, 0.3f), dragon.DragonHeadCenterTrans.localPosition);

        // Ending clears the scene and dragon roots and resets the reported dragon position to
        // zero.
        MsgManager.Broadcast("DragonFeed:action_end_feed", new Hashtable());
        PlayerLoop.Frame();
        Assert.Equal(0, Find("scene_root").childCount);
        Assert.Equal(0, Find("dragon_root").childCount);
        Assert.Equal(Vector3.zero, DragonFeedSceneManager.GetDragonPosition());
        // Right after an end, a new start adds no dragon at once, unlike the first start above.
        Start(YoungDragon);
        Assert.Equal(0, Find("dragon_root").childCount);
    }

    [Fact]
    public void A_food_pressed_out_of_the_basket_follows_the_drag_and_is_thrown_on_release()
    {
        Start(YoungDragon);
        Vector3 basket = PlaceBasket().position;
        // An empty basket with can_feed true makes a press on the basket spawn a loose food, not
        // send a basket click.
        FromLua("action_update_food_basket", "{\"is_basket_empty\":true,\"can_feed\":true}");

        Touch(basket, true);
        Assert.Equal(1, Find("food_root").childCount);
        Transform food = Find("food_root").GetChild(0);
        Assert.StartsWith("food_", food.name);
        // While held, the food rides 0.3 above the touch point with gravity off, and it keeps that
        // offset as the drag moves.
        Near(basket + new Vector3(0f, 0.3f, 0f), food.position);
        Assert.False(food.GetComponent<Rigidbody>().useGravity);

        Vector3 aim = new Vector3(0f, 3f, -2f);
        Touch(aim, true);
        Near(aim + new Vector3(0f, 0.3f, 0f), food.position);
        Touch(aim, false);

        Rigidbody body = food.GetComponent<Rigidbody>();
        Assert.True(body.useGravity);
        Assert.True(food.GetComponent<DragonFoodCtl>().Released);
        // thrown up and to the left, each axis at most food_release_speed_limit
        Assert.Equal(0f, body.velocity.x);
        Assert.Equal(8f, body.velocity.y);
        Assert.Equal(-8f, body.velocity.z);
        Vector3 view = m_camera.WorldToViewportPoint(food.position);
        // The eat message reports the food's viewport position after release; the substring drops
        // the message name and space to parse the JSON.
        JSONObject sent = new JSONObject(m_lua.FindLast(s => s.StartsWith("DragonEatDetail:action_eat_food ")).Substring(32));
        Assert.Equal(view.x, sent["x"].AsFloat(), 4);
        Assert.Equal(view.y, sent["y"].AsFloat(), 4);
        // the landed food is locked by the dragon (it is left of the eatable border)
        PlayerLoop.Frame();
        // One more frame is enough for the dragon to take the landed food as its target.
        Assert.Same(food, Dragon.GetFood());
    }

    [Fact]
    public void A_landed_food_is_found_walked_to_turned_to_and_eaten_and_the_head_collision_eats_it()
    {
        Start(YoungDragon);
        FromLua("action_update_food_basket", "{\"is_basket_empty\":true,\"can_feed\":true}");
        // An automatic feed spawns one food; the test then moves it to a fixed spot so the
        // dragon's path is predictable.
        FromLua("action_auto_feed_once", "{\"throw_distance\":1}");
        Transform food = Find("food_root").GetChild(0);
        DragonFeedCtl dragon = Dragon;
        float start_z = dragon.transform.position.z;
        // it lands left of the dragon, at head height
        food.position = new Vector3(0f, 0.3f, start_z - 0.75f);

        List<DragonFeedState> states = new List<DragonFeedState>();
        // Only state changes are recorded over 60 frames; the first entry is the state at the
        // first frame, so the check below skips it with GetRange(1, 4).
        for (int i = 0; i < 60; i++)
        {
            PlayerLoop.Frame();
            if (states.Count == 0 || states[states.Count - 1] != dragon.State)
            {
                states.Add(dragon.State);
            }
        }
        Assert.Equal(new[] { DragonFeedState.Rotate, DragonFeedState.RotateOver, DragonFeedState.Eat, DragonFeedState.EatOver },
            states.GetRange(1, 4));
        // A yaw of 180 turns the dragon toward -z, where the food lies.
        Assert.Equal(180f, dragon.transform.localEulerAngles.y, 3);
        // it stops on the food's right, eat distance away
        Assert.InRange(dragon.transform.position.z, food.position.z + 0.3f, food.position.z + 0.7f);

        Transform head = dragon.transform.Find("head");
        // The head trigger is called directly, with no physics contact, and 0.5 s is then run so
        // the eat can finish.
        head.GetComponent<DragonFeedHeadCollision>().OnTriggerEnter(food.GetComponentInChildren<BoxCollider>());
        PlayerLoop.Advance(0.5f);
        Assert.Same(Find("food_cache"), food.parent);
        // An eaten food is parked in food_cache at (1000, 0, 0), and the dragon no longer holds
        // it.
        Near(new Vector3(1000f, 0f, 0f), food.position);
        Assert.Null(dragon.GetFood());
        // The guide message is expected here, where the started dragon's input has is_guiding set.
        Assert.Contains("user:action_guide_dragon_eat_food ", m_lua);
        Transform effect = Find("effect_root/Eff_feed_posui");
        // The crumb effect follows the head centre and starts on it.
        Assert.Same(dragon.DragonHeadCenterTrans, effect.GetComponent<Follow>().Target);
        Near(dragon.DragonHeadCenterTrans.position, effect.position);
        // By 1.7 s after the eat, the effect is back in its cache and inactive.
        PlayerLoop.Advance(1.2f);
        Assert.Same(Find("effect_cache_root"), effect.parent);
        Assert.False(effect.gameObject.activeSelf);
    }

    [Fact]
    public void Lua_fills_and_empties_the_basket_feeds_once_and_plays_the_level_up_and_a_click_plays_with_the_dragon()
    {
        Start(YoungDragon);
        Transform basket = PlaceBasket();
        // With no basket update yet, a press and release on the basket only reports a click to Lua
        // and spawns no food.
        Touch(basket.position, true);
        Touch(basket.position, false);
        Assert.Contains("DragonEatDetail:action_food_basket_clicked ", m_lua);
        Assert.Equal(0, Find("food_root").childCount);

        // A full basket puts a "food_" model in every pos_root slot, and emptying it moves 12
        // basket foods into food_in_basket_cache.
        FromLua("action_update_food_basket", "{\"is_basket_empty\":false,\"can_feed\":true}");
        Transform pos_root = basket.Find("pos_root");
        for (int i = 0; i < pos_root.childCount; i++)
        {
            Assert.StartsWith("food_", pos_root.GetChild(i).GetChild(0).name);
        }
        FromLua("action_update_food_basket", "{\"is_basket_empty\":true,\"can_feed\":true}");
        Assert.Equal(12, Find("food_in_basket_cache").childCount);

        FromLua("action_auto_feed_once", "{\"throw_distance\":0.5}");
        Transform food = Find("food_root").GetChild(0);
        // With throw_distance 0.5, the automatic throw starts the food at (0, 1.4, 2.8), just left
        // of the basket's z 3..5 span.
        Near(new Vector3(0f, 1.4f, 2.8f), food.position);
        // thrown from under the basket's lean side: straight up and left at the speed limit
        Near(new Vector3(0f, 8f, -8f), food.GetComponent<Rigidbody>().velocity);
        Assert.Contains(m_lua, s => s.StartsWith("DragonEatDetail:action_eat_food {"));

        FromLua("action_play_dragon_level_up_effect", "");
        // The level-up effect appears under the dragon after one frame.
        PlayerLoop.Frame();
        Assert.NotNull(Dragon.transform.Find("eff_longweiyangshengji"));

        // SceneCamera.onClick is called directly with the dragon, which enters Fun and is back to
        // Idle two frames later.
        m_camera.GetComponent<SceneCamera>().onClick(Dragon.gameObject);
        Assert.Equal(DragonFeedState.Fun, Dragon.State);
        PlayerLoop.Frame();
        PlayerLoop.Frame();
        Assert.Equal(DragonFeedState.Idle, Dragon.State);
        Vector3 head_top = Dragon.transform.position + new Vector3(0f, 1f, 0f);
        // The reported dragon position is the viewport point one unit above the dragon's origin.
        Near(m_camera.WorldToViewportPoint(head_top), DragonFeedSceneManager.GetDragonPosition());
    }
}
