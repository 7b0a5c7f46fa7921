/*
 * Exercises the LY* UI components with Lua in control. Each test builds GameObjects or a UiTree,
 * calls the component from a Lua chunk, and advances PlayerLoop. It then checks the globals that
 * the Lua callbacks set, along with the resulting transforms, names and parents. Static callbacks
 * are reset in finally blocks, so a failed assertion does not leave them set for later tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The widget wraps from Lua: the Lua callbacks run when the widgets finish
public class LuaWidgetTests : LuaTestBase
{
    [Fact]
    public void CurveMoveCallsTheLuaCallbackAtTheEnd()
    {
        LYCurveMove mover = new GameObject("mover").AddComponent<LYCurveMove>();
        // Three points over 1 second: at 0.5 s the mover is partway along, so its x lies strictly
        // between 0.2 and 1.8, and the callback has not run yet.
        Run("local mover = ... mover:Begin({ {x = 0, y = 0, z = 0}, {x = 1, y = 2, z = 0}, {x = 2, y = 0, z = 0} }, 1, function() arrived = true end)", mover);
        PlayerLoop.Advance(0.5f);
        Assert.Null(Eval("arrived"));
        Assert.True(mover.transform.position.x > 0.2f && mover.transform.position.x < 1.8f);
        // 0.5 s plus 0.6 s makes 1.1 s, which passes the 1 s duration. The callback has then run,
        // and the mover sits exactly on the last point, (2, 0, 0).
        PlayerLoop.Advance(0.6f);
        Assert.Equal(true, Eval("arrived"));
        Assert.Equal(new Vector3(2, 0, 0), mover.transform.position);

        // Calling Stop straight after Begin means the callback never runs, even after 1.2 s, which
        // is longer than the 1 s duration.
        Run("local mover = ... mover:Begin({ {x = 0, y = 0, z = 0}, {x = 5, y = 0, z = 0} }, 1, function() stopped_early = true end) mover:Stop()", mover);
        PlayerLoop.Advance(1.2f);
        Assert.Null(Eval("stopped_early"));
    }

    [Fact]
    public void TweenLabelShowsTheTextThenCallsLua()
    {
        GameObject go = new GameObject("label");
        UILabel label = go.AddComponent<UILabel>();
        // The label shows "Level up" right after Begin. The finish callback, set afterwards from
        // Lua, has not run at 0.3 s but has run by 0.7 s.
        Run("LYTweenLabel.Begin(..., 'Level up', 1.5, 0.5)", go);
        LYTweenLabel tween = go.GetComponent<LYTweenLabel>();
        Run("local tween = ... tween:SetOnFinished(function() shown = true end) return tween.tweenParams", tween);
        Assert.Equal("Level up", label.text);
        PlayerLoop.Advance(0.3f);
        Assert.Null(Eval("shown"));
        PlayerLoop.Advance(0.4f);
        Assert.Equal(true, Eval("shown"));
        // tweenParams read through Lua is the very object the component holds, not a copy.
        Assert.Same(tween.tweenParams, Eval("(...).tweenParams", tween));
    }

    [Fact]
    public void DragCallsTheLuaSideOfTheSwipe()
    {
        LYDrag drag = new GameObject("drag").AddComponent<LYDrag>();
        Run("local drag = ... drag:SetCallback(function() left = true end, function() right = true end, 20)", drag);
        // The third argument to SetCallback, 20, is stored as CanCallBackDistance.
        Assert.Equal(20.0, Eval("(...).CanCallBackDistance", drag));
        Run("(...):OnPress(true)", drag);
        // A drag of -30 on x, which is past the distance of 20, has set left by the time of the
        // release, while right stays nil.
        drag.SendMessage("OnDrag", new Vector2(-30, 5));
        Run("(...):OnPress(false)", drag);
        Assert.Equal(true, Eval("left"));
        Assert.Null(Eval("right"));
        // Assigning DragRightCallback from Lua replaces the function given to SetCallback, so a
        // +25 drag to the right sets right to 'set'.
        Run("local drag = ... drag.DragRightCallback = function() right = 'set' end drag:OnPress(true)", drag);
        drag.SendMessage("OnDrag", new Vector2(25, 0));
        Run("(...):OnPress(false)", drag);
        Assert.Equal("set", Eval("right"));
    }

    [Fact]
    public void SvrMapUtilKeepsTheShownPrefab()
    {
        Transform pool = new GameObject("pool").transform;
        Transform root = new GameObject("root").transform;
        new GameObject("city_1").transform.SetParent(root, false);
        // SetPrefab is given a name that already exists under root, and city_1 is still root's
        // first child afterwards. New returns an LYSvrMapUtil object to Lua.
        object[] r = Run("local pool, root = ... LYSvrMapUtil.InitPrefabRoot(pool) LYSvrMapUtil.SetPrefab(root, 'Map/', 'city_1') return LYSvrMapUtil.New()", pool, root);
        Assert.IsType<LYSvrMapUtil>(r[0]);
        Assert.Equal("city_1", root.GetChild(0).name);
    }

    [Fact]
    public void ItemPoolHandsOutCopiesOfItsTemplates()
    {
        Transform root = new GameObject("root").transform;
        new GameObject("cell").transform.SetParent(root, false);
        // GetItem makes a new Transform from the template named 'cell' on each call. The two
        // results are distinct, are named 'cell' and are parented to root. HasItem is false for a
        // name with no template.
        object[] r = Run(@"local root = ...
            local pool = LYItemPool.New()
            pool:Init(root)
            local a = pool:GetItem('cell', 0)
            local b = pool:GetItem('cell', 1)
            return pool:HasItem('cell'), pool:HasItem('none'), a, b, pool:GetParent()", root);
        Assert.Equal(true, r[0]);
        Assert.Equal(false, r[1]);
        Transform a = Assert.IsType<Transform>(r[2]);
        Assert.NotSame(a, r[3]);
        Assert.Equal("cell", a.name);
        Assert.Same(root, a.parent);
        Assert.Same(root, r[4]);
    }

    [Fact]
    public void AnimatorEventCallsTheLuaCallbackWithTheEvent()
    {
        Transform door = UiTree.Node(UiTree.Root("Bag_uiwindow"), "door", typeof(Animator), typeof(LYAnimatorEvent));
        door.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "Door_Ctrl" };
        try
        {
            // The message is built from the window name without its _uiwindow part plus
            // action_anim_event, the controller name in lower case, and the event id. For example
            // "Bag_uiwindow" and "Door_Ctrl" give "Bag:action_anim_event|door_ctrl|open".
            Run("LYAnimatorEvent.SetAnimCallback(function(msg, ctrl, id) ev = msg .. '|' .. ctrl .. '|' .. id end); (...):TriggerEvent('open')",
                door.GetComponent<LYAnimatorEvent>());
            Assert.Equal("Bag:action_anim_event|door_ctrl|open", Eval("ev"));
        }
        finally
        {
            // The callback is static, so it is cleared even when an assertion fails.
            LYAnimatorEvent.SetAnimCallback(null);
        }
    }

    [Fact]
    public void SelectPlacesTheLuaItemsAndCallsLuaForEach()
    {
        LYSelect sel = UiTree.Root("Select").gameObject.AddComponent<LYSelect>();
        sel.m_objects_panel_trans = UiTree.Node(sel.transform, "objects");
        UiTree.Node(sel.m_objects_panel_trans, "hero");
        // SetOffsetListData(2, '-50,0;50,0') gives two x,y offsets separated by ';'. With two
        // items, the active copies of hero land at x -50 and 50, and the fill callback receives
        // each data value with its zero-based index.
        object[] r = Run(@"local sel = ...
            placed = {}
            sel:SetOffsetListData(2, '-50,0;50,0')
            sel:AddItems('hero', { 'a', 'b' }, function(t, data, idx) placed[#placed + 1] = data .. '@' .. idx end)
            sel:UpdateView()
            return table.concat(placed, ' '), sel.offset_list_2", sel);
        Assert.Equal("a@0 b@1", r[0]);
        Assert.Same(sel.offset_list_2, r[1]);
        List<float> xs = new List<float>();
        // Only active children are measured. The x values are sorted, so the order of the children
        // does not matter.
        foreach (Transform t in sel.m_objects_panel_trans)
        {
            if (t.gameObject.activeSelf)
            {
                xs.Add(t.localPosition.x);
            }
        }
        xs.Sort();
        Assert.Equal(new[] { -50f, 50f }, xs);
    }

    [Fact]
    public void GridTakesItsSettingsAndItemsFromLua()
    {
        Transform root = UiTree.Root("Rank_uiwindow");
        UiTree.Rc(root, null, 600, 600);
        Transform grid = UiTree.Node(root, "grid");
        UiTree.Rc(grid, null, 600, 0);
        LYGrid ly = grid.gameObject.AddComponent<LYGrid>();
        Transform pool = UiTree.Node(grid, "pool");
        UiTree.GridPool(pool, 40);

        object[] r = Run(@"local grid, root, objects, pool = ...
            grid.m_grid_root_trans = root
            grid.m_objects_panel_trans = objects
            grid.m_grid_pool_root = pool
            grid.m_col_style = '1:1'
            grid.m_row_width = 600
            grid.m_row_min_height = 60
            filled = {}
            grid:AddItems('score', { 10, 20, 30 }, function(t, data, idx) filled[#filled + 1] = string.format('%d@%d', data, idx) end, nil)
            return grid.m_col_style, grid.m_row_width", ly, grid, UiTree.Node(grid, "objects"), pool);
        // A Transform assigned from Lua lands on the C# field as the same object.
        Assert.Same(grid, ly.m_grid_root_trans);
        // UpdateView runs only after all the settings and items have been given from Lua.
        Run("(...):UpdateView(2, 0)", ly);
        Assert.Equal("1:1", r[0]);
        Assert.Equal(600.0, r[1]);
        // The format '%d@%d' writes data@index, so the indices run 0, 1, 2 over the three values.
        Assert.Equal("10@0 20@1 30@2", Eval("table.concat(filled, ' ')"));
        // The callback has run for all three items, yet the objects panel holds grid_list_item[1]
        // but no grid_list_item[2].
        Assert.NotNull(ly.m_objects_panel_trans.Find("grid_list_item[1]"));
        Assert.Null(ly.m_objects_panel_trans.Find("grid_list_item[2]"));
    }
}
