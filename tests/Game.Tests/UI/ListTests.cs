/*
 * Tests for the scrolling and list widgets, each building its own UI tree through UiTree and
 * driving it with the PlayerLoop and UICamera fakes. A test adds items with a fill callback, calls
 * UpdateView, then moves time forward (Frame, Frames, Advance) or feeds press and drag events.
 * Assertions then check which indices were filled, where the cells ended up and the sizes read
 * back from RenderContainer. Every test builds new root objects, and the player loop is reset
 * before and after each one, so no test depends on another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The lists: the virtual LYListView over its scroll view, LYList, LYGrid and LYSelect.
public class ListTests : IDisposable
{
    /// <summary>
    /// Each test starts from a fresh player loop, so tweens and springs left running by an earlier
    /// test cannot move this one's objects.
    /// </summary>
    public ListTests()
    {
        PlayerLoop.Reset();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    // A 600x800 vertical list view whose template "cell" is 600x100, started.
    static LYListView ListView()
    {
        // The BoxCollider on the list node is the target that UICamera presses and drags in the
        // tests below.
        Transform list = UiTree.Node(UiTree.Root("Rank_uiwindow"), "rank_list", typeof(BoxCollider));
        UiTree.Rc(list, null, 600, 800);
        LYListView view = list.gameObject.AddComponent<LYListView>();
        view.m_camera_trans = UiTree.Node(list, "camera", typeof(Camera), typeof(UIDraggableCamera));
        view.m_objects_panel_trans = UiTree.Node(list, "objects");
        // The "cell" RenderContainer under the objects panel is the template that AddItems("cell",
        // ...) clones, and its 100 height sets the row step.
        UiTree.Rc(view.m_objects_panel_trans, "cell", 600, 100);
        view.m_box_collider = list.GetComponent<BoxCollider>();
        // One frame lets the view's start-up code run before the caller adds items.
        PlayerLoop.Frame();
        return view;
    }

    /// <summary>
    /// Only active children with the given name are collected, so pooled clones that were hidden
    /// are left out of the counts.
    /// </summary>
    static List<Transform> Shown(Transform panel, string name)
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform t in panel)
        {
            if (t.name == name && t.gameObject.activeSelf)
            {
                list.Add(t);
            }
        }
        return list;
    }

    [Fact]
    public void List_view_fills_only_the_visible_cells_top_down()
    {
        LYListView view = ListView();
        List<int> filled = new List<int>();
        // The data is 100 nulls; the fill callback only records the index it was given, so only
        // the fill order matters here.
        view.AddItems("cell", true, new object[100], (t, data, idx) => filled.Add(idx));
        view.UpdateView(true);

        // An 800 high view with 100 high cells shows 8 rows, and the range leaves room for a few
        // spare cells but rules out filling all 100.
        Assert.InRange(filled.Count, 8, 16);
        Assert.Equal(Enumerable.Range(0, filled.Count), filled);
        List<float> ys = Shown(view.m_objects_panel_trans, "cell").Select(t => t.localPosition.y).OrderByDescending(y => y).ToList();
        // 350 equals 800/2 - 100/2, the centre of a 100 high cell sitting against the top of an
        // 800 high view centred on 0.
        Assert.Equal(350f, ys[0]);
        Assert.Equal(-100f, ys[1] - ys[0]);
        Assert.True(view.IsPreviewIndex(0));
        Assert.False(view.IsPreviewIndex(50));
    }

    [Fact]
    public void List_view_reuses_its_cells_while_dragged_and_scrolls_to_an_index()
    {
        LYListView view = ListView();
        List<int> filled = new List<int>();
        view.AddItems("cell", true, new object[100], (t, data, idx) => filled.Add(idx));
        view.UpdateView(true);
        // The child count after the first fill is the baseline for checking that dragging reuses
        // cells rather than cloning one per index.
        int made = view.m_objects_panel_trans.childCount;

        GameObject box = view.m_box_collider.gameObject;
        UICamera.Press(box, true);
        // 25 drags of 100 each move the content by about 25 rows, one frame apart so the view can
        // recycle cells between moves.
        for (int i = 0; i < 25; i++)
        {
            UICamera.Drag(box, new Vector2(0, 100));
            PlayerLoop.Frame();
        }
        UICamera.Press(box, false);
        PlayerLoop.Frames(3);

        // After that travel the visible window has moved past index 0 and covers index 30.
        Assert.Contains(30, filled);
        Assert.True(view.IsPreviewIndex(30));
        Assert.False(view.IsPreviewIndex(0));
        // At most 4 extra clones may exist after the scroll, so the pool stays near one screen of
        // cells rather than 100.
        Assert.InRange(view.m_objects_panel_trans.childCount, made, made + 4);

        // Passing true jumps straight to index 80 with no spring, so the check can follow on the
        // same line with no time advanced.
        view.PreviewIndex(80, true, null);
        Assert.True(view.IsPreviewIndex(80));
        Assert.Contains(80, filled);
    }

    [Fact]
    public void List_view_springs_to_an_index_and_then_reports_it()
    {
        LYListView view = ListView();
        view.AddItems("cell", true, new object[40], null);
        view.UpdateView(true);
        int done = 0;
        // Passing false starts a spring, so index 20 is not yet in view on the next line and the
        // callback only runs once the motion ends.
        view.PreviewIndex(20, false, () => done++);
        Assert.False(view.IsPreviewIndex(20));
        // Two seconds is enough for the spring to settle; done must then be exactly 1, so the
        // callback fires once.
        PlayerLoop.Advance(2f);
        Assert.Equal(1, done);
        Assert.True(view.IsPreviewIndex(20));
    }

    [Fact]
    public void Scroll_view_pull_past_the_top_asks_for_a_refresh_on_release()
    {
        LYListView view = ListView();
        view.AddItems("cell", true, new object[20], null);
        view.UpdateView(true);
        List<string> calls = new List<string>();
        // The 50 passed here is the pull distance the drags below are measured against.
        view.SetDragCallback(() => calls.Add("in"), () => calls.Add("out"), () => calls.Add("refresh"), 50);
        view.SetDragBottomCallback(() => calls.Add("bottom"));

        GameObject box = view.m_box_collider.gameObject;
        // The drags add up to -40, -80, -30 and then -110, crossing the 50 mark out, back in and
        // out again before release.
        UICamera.Press(box, true);
        UICamera.Drag(box, new Vector2(0, -40));
        UICamera.Drag(box, new Vector2(0, -40));
        UICamera.Drag(box, new Vector2(0, 50));
        UICamera.Drag(box, new Vector2(0, -80));
        UICamera.Press(box, false);
        // This exact sequence is the contract: one call per crossing and a single "refresh" on
        // release.
        Assert.Equal(new[] { "out", "in", "out", "refresh" }, calls);

        PlayerLoop.Advance(2f);
        Vector3 top = view.m_camera_trans.localPosition;
        // The jump to the last index puts the list at its bottom edge, so the upward drag that
        // follows pulls past the end.
        view.PreviewIndex(19, true, null);
        UICamera.Press(box, true);
        UICamera.Drag(box, new Vector2(0, 80));
        UICamera.Press(box, false);
        // Pulling past the end reports "bottom" as the last call, after the earlier callbacks.
        Assert.Equal("bottom", calls.Last());
        PlayerLoop.Advance(2f);
        Assert.True(view.IsPreviewIndex(19));
        // After springing back, index 19 is still in view and the camera sits lower than it did at
        // the top.
        Assert.True(view.m_camera_trans.localPosition.y < top.y);
    }

    [Fact]
    public void Scroll_view_starts_at_the_top_springs_to_a_named_node_and_hides_its_bar_at_rest()
    {
        Transform sv = UiTree.Node(UiTree.Root("Shop_uiwindow"), "goods_scroll", typeof(BoxCollider));
        // The view is 400 by 300; the six 100 high goods below are centred at -50 down to -550, so
        // the content spans 600 from 0 to -600.
        UiTree.Rc(sv, null, 400, 300);
        LYScrollView view = sv.gameObject.AddComponent<LYScrollView>();
        view.m_camera_trans = UiTree.Node(sv, "camera", typeof(Camera), typeof(UIDraggableCamera));
        view.m_objects_panel_trans = UiTree.Node(sv, "objects");
        for (int i = 0; i < 6; i++)
        {
            UISprite goods = UiTree.Add<UISprite>(view.m_objects_panel_trans, "goods_" + i);
            goods.width = 400;
            goods.transform.localPosition = new Vector3(0, -50 - 100 * i, 0);
        }
        view.m_scroll_bar = UiTree.Add<UISprite>(sv, "bar");
        view.m_scroll_bar.width = 10;
        view.m_float_window = UiTree.Node(sv, "tip");
        view.m_float_target = view.m_objects_panel_trans.Find("goods_5");
        // One frame lets the scroll view start before UpdateView measures the content.
        PlayerLoop.Frame();

        view.UpdateView(true);
        // Starting at the top puts the camera at -150, half of the 300 view below the content's
        // top edge at 0.
        Assert.Equal(-150f, view.m_camera_trans.localPosition.y, 2);
        // The bar height is the view's share of the content: 300 * 300 / 600 = 150.
        Assert.Equal(150, view.m_scroll_bar.height);
        Assert.True(view.m_scroll_bar.gameObject.activeSelf);

        int done = 0;
        // goods_5 exists, so PreviewTrans returns true and the spring starts.
        Assert.True(view.PreviewTrans("goods_5", false, () => done++));
        PlayerLoop.Advance(2f);
        Assert.Equal(1, done);
        // goods_5 at -550 would need the camera at -550, but the content ends at -600, so the
        // camera stops at -600 + 150 = -450.
        Assert.Equal(-450f, view.m_camera_trans.localPosition.y, 1);
        // At the bottom of its travel the bar's centre sits at -(300/2 - 150/2) = -75.
        Assert.Equal(-75f, view.m_scroll_bar.transform.position.y, 1);
        // The float window follows its target: goods_5 at -550 seen from the camera at -450 gives
        // y = -100.
        Assert.Equal(new Vector3(0, -100, 0), view.m_float_window.position);
        Assert.False(view.m_scroll_bar.gameObject.activeSelf);
        // An unknown node name returns false, and nothing is left to spring.
        Assert.False(view.PreviewTrans("goods_9", true, null));
    }

    [Fact]
    public void Simple_list_shows_pooled_clones_and_takes_its_size()
    {
        Transform list = UiTree.Node(UiTree.Root("Mail_uiwindow"), "mail_list");
        RenderContainer rc = UiTree.Rc(list, null, 400, 10);
        LYList ly = list.gameObject.AddComponent<LYList>();
        ly.m_objects_panel_trans = UiTree.Node(list, "objects");
        // The panel's height starts at 0 and m_auto_height is set, so it grows with the shown rows
        // and the outer container takes its size from it.
        UiTree.Rc(ly.m_objects_panel_trans, null, 400, 0).m_auto_height = true;
        UiTree.Rc(ly.m_objects_panel_trans, "mail", 400, 50);
        List<int> filled = new List<int>();

        ly.AddItems("mail", new object[] { "a", "b", "c" }, (t, data, idx) => filled.Add(idx));
        ly.UpdateView();
        Assert.Equal(new[] { 0, 1, 2 }, filled);
        Assert.Equal(3, Shown(ly.m_objects_panel_trans, "mail").Count);
        // The outer size started at 400 by 10 and now reads 3 rows * 50 = 150.
        Assert.Equal(new Vector2(400, 150), rc.m_size);

        // A second AddItems replaces the list rather than appending, so only one clone stays
        // visible and the height drops to 50.
        ly.AddItems("mail", new object[] { "d" }, null);
        ly.UpdateView();
        Assert.Single(Shown(ly.m_objects_panel_trans, "mail"));
        Assert.Equal(new Vector2(400, 50), rc.m_size);
    }

    [Fact]
    public void Grid_makes_rows_of_columns_sized_by_the_column_style_and_highlights_a_row()
    {
        Transform root = UiTree.Root("Rank_uiwindow");
        UiTree.Rc(root, null, 900, 600);
        Transform grid = UiTree.Node(root, "grid");
        UiTree.Rc(grid, null, 900, 0);
        LYGrid ly = grid.gameObject.AddComponent<LYGrid>();
        ly.m_grid_root_trans = grid;
        ly.m_objects_panel_trans = UiTree.Node(grid, "objects");
        ly.m_grid_pool_root = UiTree.Node(grid, "pool");
        ly.m_col_style = "1:3";
        ly.m_row_width = 900;
        ly.m_row_min_height = 60;
        Transform pool = ly.m_grid_pool_root;
        // Score cells are 80 high; with the 5 padding set below, a row's background comes out 90.
        UiTree.GridPool(pool, 80);
        ly.m_cell_tb_padding = 5;

        ly.AddItems("score", new object[] { 1, 2, 3, 4, 5, 6 }, (t, data, idx) => t.GetComponent<UILabel>().text = data.ToString(), null);
        // Six items in 3 columns fill exactly rows 0 and 1; row 1 is the one expected to show the
        // highlight background.
        ly.UpdateView(3, 1);

        Transform row1 = ly.m_objects_panel_trans.Find("grid_list_item[1]");
        Assert.NotNull(ly.m_objects_panel_trans.Find("grid_list_item[0]"));
        // No third row exists, so rows are created only for the data present.
        Assert.Null(ly.m_objects_panel_trans.Find("grid_list_item[2]"));
        float[] xs = new float[3];
        for (int c = 1; c <= 3; c++)
        {
            // Cells inside a row are named by 1-based column, "[1]cell_item" to "[3]cell_item".
            Transform cell = row1.Find("cell_content/cell_item_content/[" + c + "]cell_item");
            xs[c - 1] = cell.localPosition.x;
            UILabel label = cell.Find("score").GetComponent<UILabel>();
            // Row 1 holds items 4 to 6, so column c shows 3 + c.
            Assert.Equal((3 + c).ToString(), label.text);
            Assert.Equal(270, label.width);
        }
        // A 900 wide row split into three 300 wide columns puts the column centres at -300, 0 and
        // 300.
        Assert.Equal(new[] { -300f, 0f, 300f }, xs);
        Assert.Equal("highlight_bg", row1.Find("row_bg_status").GetComponent<LYTabGroup>().ActiveTabName);
        // The row background is 80 + 2 * 5 = 90 high: the cell height plus the top and bottom
        // padding.
        Assert.Equal(90, row1.Find("row_bg_status/normal_bg").GetComponent<UIWidget>().height);
        // Three columns have two dividers between them, so the line container holds 2 children.
        Assert.Equal(2, row1.Find("cell_content/cell_line_content").childCount);
    }

    [Fact]
    public void Select_list_puts_its_items_at_the_places_for_their_count()
    {
        Transform sel = UiTree.Root("Select");
        LYSelect ly = sel.gameObject.AddComponent<LYSelect>();
        ly.m_objects_panel_trans = UiTree.Node(sel, "objects");
        UiTree.Node(ly.m_objects_panel_trans, "hero");
        // This sets the offsets used for 3 items: x = -100, 0 and 100, with the middle one 20
        // higher.
        ly.SetOffsetListData(3, "-100,0;0,20;100,0");
        List<string> filled = new List<string>();

        // The fill callback reads localPosition, so the item is already placed when its data is
        // filled in.
        ly.AddItems("hero", new object[] { "a", "b", "c" }, (t, data, idx) => filled.Add(data + "@" + t.localPosition.x));
        ly.UpdateView();
        Assert.Equal(new[] { "a@-100", "b@0", "c@100" }, filled);
        Assert.Equal(new[] { -100f, 0f, 100f }, Shown(ly.m_objects_panel_trans, "hero").Select(t => t.localPosition.x).OrderBy(x => x));

        // As with LYList, adding items again replaces the old set, and only one "hero" stays
        // active.
        ly.AddItems("hero", new object[] { "d" }, null);
        ly.UpdateView();
        Assert.Single(Shown(ly.m_objects_panel_trans, "hero"));
    }
}
