/*
 * Tests for the UI input handlers. Each builds a small node tree with UiTree, fires a click,
 * press, drag or animator event through UICamera or SendMessage, and checks what reaches the game.
 * The window or scene root, named with "_uiwindow" or "_scene", supplies the message prefix. When
 * that root carries ViewBaseLua, the static Lua callback is called instead of a broadcast. Dispose
 * clears the three static callbacks so one test's callback cannot catch another test's events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// UI events (through the UICamera entry) reaching the game as "Form:action_<name>" messages or Lua callbacks.
public class HandleTests : IDisposable
{
    public HandleTests()
    {
        PlayerLoop.Reset();
    }

    public void Dispose()
    {
        OnClickHandle.SetClickCallback(null);
        OnPressHandle.SetPressCallback(null);
        LYAnimatorEvent.SetAnimCallback(null);
        PlayerLoop.Reset();
    }

    [Fact]
    public void Click_under_a_window_broadcasts_the_action_with_the_button_and_form_params()
    {
        Transform win = UiTree.Root("Shop_uiwindow");
        // The form gathers its FormParam children: the "count" input's value "3" travels in the
        // message next to the button.
        Transform form = UiTree.Node(win, "page/form", typeof(Form));
        UiTree.Add<UIInput>(form, "count").value = "3";
        UiTree.Add<FormParam>(form, "count");
        Transform btn = UiTree.Node(form, "buy_btn", typeof(OnClickHandle));
        // The message name is the window prefix, ":action_", then the button's node name.
        using (Heard heard = new Heard("Shop:action_buy_btn"))
        {
            UICamera.Click(btn.gameObject);
            Assert.Single(heard.Got);
            Assert.Same(btn, heard.Got[0]["button"]);
            Assert.Equal("3", heard.Got[0]["count"]);
        }
    }

    [Fact]
    public void Click_under_a_lua_window_calls_the_lua_callback_without_the_brackets()
    {
        Transform win = UiTree.Root("Bag_uiwindow");
        win.gameObject.AddComponent<ViewBaseLua>();
        // The node name carries a bracketed param.
        Transform btn = UiTree.Node(win, "item[3]", typeof(OnClickHandle));
        List<string> calls = new List<string>();
        // The Lua callback gets the message name with "[3]" removed, the transform under its full
        // name, and a delay of 0.14. No C# message is broadcast.
        OnClickHandle.SetClickCallback((msg, t, delay) => calls.Add(msg + "|" + t.name + "|" + delay));
        using (Heard heard = new Heard("Bag:action_item[3]"))
        {
            UICamera.Click(btn.gameObject);
            Assert.Empty(heard.Got);
        }
        Assert.Equal(new[] { "Bag:action_item|item[3]|0.14" }, calls);
    }

    [Fact]
    public void Click_outside_any_window_or_scene_logs_and_sends_nothing()
    {
        // "loose" has neither suffix, so the click finds no window: an error is logged and nothing
        // is broadcast.
        Transform btn = UiTree.Node(UiTree.Root("loose"), "ok_btn", typeof(OnClickHandle));
        using (Errors errors = new Errors())
        using (Heard heard = new Heard("loose:action_ok_btn"))
        {
            UICamera.Click(btn.gameObject);
            Assert.Empty(heard.Got);
            Assert.Contains("uiwindow not exist!", errors.Got);
        }
    }

    [Fact]
    public void Press_trigger_clicks_on_the_press_and_the_press_handle_reports_the_state_to_lua()
    {
        Transform scene = UiTree.Root("Battle_scene");
        OnClickHandle click = UiTree.Add<OnClickHandle>(scene, "skill_btn");
        // With the OnPress trigger a plain click is ignored, and pressing down sends the action
        // exactly once.
        click.trigger = OnClickHandle.Trigger.OnPress;
        using (Heard heard = new Heard("Battle:action_skill_btn"))
        {
            UICamera.Click(click.gameObject);
            Assert.Empty(heard.Got);
            UICamera.Press(click.gameObject, true);
            Assert.Single(heard.Got);
        }

        // Once the scene root has ViewBaseLua, the press handle goes to Lua with "press_" before
        // the node name, reporting both down and up.
        scene.gameObject.AddComponent<ViewBaseLua>();
        Transform hold = UiTree.Node(scene, "hold_btn", typeof(OnPressHandle));
        List<string> calls = new List<string>();
        OnPressHandle.SetPressCallback((msg, t, pressed) => calls.Add(msg + "|" + pressed));
        UICamera.Press(hold.gameObject, true);
        UICamera.Press(hold.gameObject, false);
        Assert.Equal(new[] { "Battle:action_press_hold_btn|True", "Battle:action_press_hold_btn|False" }, calls);
    }

    [Fact]
    public void Drag_broadcasts_the_delta()
    {
        Transform win = UiTree.Root("Map_uiwindow");
        Transform map = UiTree.Node(win, "map_bg", typeof(OnDragHandle));
        using (Heard heard = new Heard("Map:action_drag_map_bg"))
        {
            // The drag message puts "drag_" before the node name and carries both the node and the
            // delta.
            UICamera.Drag(map.gameObject, new Vector2(5, 0));
            Assert.Same(map, heard.Got[0]["button"]);
            Assert.Equal(new Vector2(5, 0), heard.Got[0]["delta"]);
        }
    }

    [Fact]
    public void Polygon_press_on_a_handle_of_another_name_runs_without_error()
    {
        // The polygon handle sits on rune_bg, and slot_1 has no click handle of its own. The press
        // at (2, 2) falls inside slot_1's triangle, and only the absence of logged errors is
        // checked.
        Transform bg = UiTree.Node(UiTree.Root("Rune_uiwindow"), "rune_bg");
        PolygonCollider2D poly = UiTree.Add<PolygonCollider2D>(bg, "slot_1/poly");
        poly.points = new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(0, 10) };
        bg.gameObject.AddComponent<OnClickPolyHandle>().pc2ds = new Collider2D[] { poly };
        UICamera.lastWorldPosition = new Vector3(2, 2, 0);
        using (Errors errors = new Errors())
        {
            UICamera.Press(bg.gameObject, true);
            Assert.Empty(errors.Got);
        }
    }

    [Fact]
    public void Polygon_click_reaches_only_the_slot_whose_polygon_holds_the_touch()
    {
        Transform win = UiTree.Root("Totem_uiwindow");
        Transform bg = UiTree.Node(win, "totem_inlay_bg");
        // The two triangles split the 10 by 10 square along its diagonal: slot_1 holds points with
        // x + y below 10, and slot_2 holds those above.
        PolygonCollider2D left = UiTree.Add<PolygonCollider2D>(bg, "slot_1/poly");
        left.points = new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(0, 10) };
        PolygonCollider2D right = UiTree.Add<PolygonCollider2D>(bg, "slot_2/poly");
        right.points = new[] { new Vector2(10, 0), new Vector2(10, 10), new Vector2(0, 10) };
        UiTree.Node(bg, "slot_1", typeof(OnClickHandle));
        UiTree.Node(bg, "slot_2", typeof(OnClickHandle));
        OnClickPolyHandle poly = bg.gameObject.AddComponent<OnClickPolyHandle>();
        poly.pc2ds = new Collider2D[] { left, right };
        using (Heard one = new Heard("Totem:action_slot_1"))
        using (Heard two = new Heard("Totem:action_slot_2"))
        {
            // (8, 7) sums to 15, so only slot_2 hears the click.
            UICamera.lastWorldPosition = new Vector3(8, 7, 0);
            UICamera.Click(bg.gameObject);
            Assert.Empty(one.Got);
            Assert.Single(two.Got);
            // (20, 20) lies outside both triangles, so neither count changes.
            UICamera.lastWorldPosition = new Vector3(20, 20, 0);
            UICamera.Click(bg.gameObject);
            Assert.Empty(one.Got);
            Assert.Single(two.Got);
        }
    }

    [Fact]
    public void Animator_event_goes_to_csharp_as_a_message_and_to_lua_by_the_callback()
    {
        Transform scene = UiTree.Root("Battle_scene");
        Animator hero = UiTree.Add<Animator>(scene, "hero");
        // The controller name "Hero_Ctrl " arrives as "hero_ctrl", lowercased and without the
        // trailing space, as event_name; the event string comes as event_id.
        hero.runtimeAnimatorController = new RuntimeAnimatorController { name = "Hero_Ctrl " };
        hero.gameObject.AddComponent<LYCSharpAnimatorEvent>();
        using (Heard heard = new Heard("Battle:action_anim_event"))
        {
            hero.gameObject.SendMessage("TriggerEvent", "hit");
            Assert.Equal("hero_ctrl", heard.Got[0]["event_name"]);
            Assert.Equal("hit", heard.Got[0]["event_id"]);
        }

        Animator dragon = UiTree.Add<Animator>(scene, "dragon");
        dragon.runtimeAnimatorController = new RuntimeAnimatorController { name = "Dragon_Ctrl" };
        dragon.gameObject.AddComponent<LYAnimatorEvent>();
        List<string> calls = new List<string>();
        // LYAnimatorEvent passes the same message name to the Lua callback, with the lowercased
        // controller name and the event id as separate arguments.
        LYAnimatorEvent.SetAnimCallback((msg, ctrl, id) => calls.Add(msg + "|" + ctrl + "|" + id));
        dragon.gameObject.SendMessage("TriggerEvent", "fly");
        Assert.Equal(new[] { "Battle:action_anim_event|dragon_ctrl|fly" }, calls);
    }
}
