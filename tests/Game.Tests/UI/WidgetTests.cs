/*
 * Drives UI widget components through a simulated frame loop and checks what they show: pooled
 * item clones, icon loading and fitting, templated label text, font and sprite animations, tab
 * selection, swipe callbacks, curve movement and pop-window scaling. Each fact builds its own
 * transforms with UiTree and adds the component under test. It then moves time on with
 * PlayerLoop.Frame or Advance before asserting. xUnit builds a new instance for every fact, so the
 * constructor and Dispose run around each one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Pools, icon, label effects, tab groups, swipe, curve move and pop-window zoom.
public class WidgetTests : IDisposable
{
    public WidgetTests()
    {
        // The loop is reset before Manager.Init so each fact starts from frame zero with freshly
        // started loaders.
        PlayerLoop.Reset();
        Manager.Init();      // the loaders start with the game
    }

    public void Dispose()
    {
        TestSupport.StopGame();
    }

    [Fact]
    public void Item_pool_clones_its_templates_and_gives_back_the_same_item_for_an_index()
    {
        Transform panel = UiTree.Root("panel");
        Transform template = UiTree.Node(panel, "a");
        LYItemPool pool = new LYItemPool();
        pool.Init(panel);
        // GetItem clones the panel's child named "a" for a new index, so indexes 0 and 1 give two
        // different transforms, neither of them the template, both parented to the panel.
        Transform one = pool.GetItem("a", 0), two = pool.GetItem("a", 1);
        Assert.NotSame(one, two);
        Assert.NotSame(template, one);
        Assert.Same(panel, two.parent);

        pool.AddItem(one, true, 0);
        pool.AddItem(two, true, 1);
        // Both items were added back, yet after SetOtherDeactive item 0 and the template are
        // inactive; GetItem on an index already used hands back that same transform and activates
        // it again.
        pool.SetOtherDeactive();
        Assert.False(one.gameObject.activeSelf);
        Assert.False(template.gameObject.activeSelf);
        Assert.Same(two, pool.GetItem("a", 1));
        Assert.True(two.gameObject.activeSelf);
        Assert.Same(one, pool.GetItem("a", 0));
    }

    [Fact]
    public void Icon_loads_its_texture_and_fits_it_into_the_merge_box()
    {
        Transform icon = UiTree.Root("hero_icon");
        UITexture tex = icon.gameObject.AddComponent<UITexture>();
        LYIcon ly = icon.gameObject.AddComponent<LYIcon>();
        // In a 100 by 50 box the texture ends up 50 by 50, so here the 50-unit height is the bound
        // that decides the size.
        ly.SetLoadMergeSize(true, 100, 50);
        ly.SetIconName("1001-31", true);
        // The texture is only in place after a frame.
        PlayerLoop.Frame();
        Assert.Equal("1001-31", tex.mainTexture.name);
        Assert.Equal("1001-31", ly.IconName);
        Assert.Equal(50, tex.width);
        Assert.Equal(50, tex.height);
    }

    [Fact]
    public void Dyn_doc_fills_its_template_and_font_animation_zooms_the_label_then_restores_it()
    {
        Transform l = UiTree.Root("title");
        UILabel label = l.gameObject.AddComponent<UILabel>();
        LYDynDoc doc = l.gameObject.AddComponent<LYDynDoc>();
        doc.m_doc = "Lv STRING0 / STRING1";
        // Each STRINGn in m_doc is replaced by the n-th value: STRING0 becomes "3" and STRING1
        // becomes "9".
        doc.SetLocalText(new[] { "3", "9" });
        Assert.Equal("Lv 3 / 9", label.text);

        label.fontSize = 20;
        MyFontAnimation anim = l.gameObject.AddComponent<MyFontAnimation>();
        int over = 0;
        anim.Init(label, 20, 40, 0.5f, new List<string> { "1", "2", "3" }, 0.3f);
        anim.animationOver = () => over++;
        // Play sets the zoomed size 40 and start scale 0.5 at once; the scale is back to 1 by 0.6
        // s and the label shows the last text "3" by 1.0 s. Only by 1.7 s has animationOver fired,
        // the font returned to 20 and the component removed itself.
        anim.Play();
        Assert.Equal(40, label.fontSize);
        Assert.Equal(0.5f, l.localScale.x, 3);
        PlayerLoop.Advance(0.6f);
        Assert.Equal(1f, l.localScale.x, 3);
        PlayerLoop.Advance(0.4f);
        Assert.Equal("3", label.text);
        Assert.Equal(0, over);
        PlayerLoop.Advance(0.7f);
        Assert.Equal(1, over);
        Assert.Equal(20, label.fontSize);
        Assert.Equal(1f, l.localScale.x, 3);
        Assert.Null(l.GetComponent<MyFontAnimation>());
    }

    [Fact]
    public void Flip_book_cycles_the_atlas_sprites_of_its_prefix()
    {
        Transform t = UiTree.Root("fx");
        UIAtlas atlas = UiTree.Add<UIAtlas>(t, "atlas");
        // bg_1 lacks the prefix and the fx_ names are out of order, so the animation has to filter
        // and sort them.
        foreach (string n in new[] { "fx_3", "fx_1", "bg_1", "fx_2" })
        {
            atlas.spriteList.Add(new UISpriteData { name = n, width = 10, height = 10 });
        }
        UISprite sprite = t.gameObject.AddComponent<UISprite>();
        sprite.atlas = atlas;
        MyUIAnimation anim = t.gameObject.AddComponent<MyUIAnimation>();
        anim.mPrefix = "fx_";
        anim.mFPS = 10;
        // At 10 FPS a frame lasts 0.1 s; the first 0.05 s step already shows fx_1, the lowest
        // matching name.
        PlayerLoop.Frame(0.05f);
        Assert.Equal("fx_1", sprite.spriteName);
        List<string> seen = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            // Each 0.11 s step passes one 0.1 s frame: fx_2, fx_3, then back round to fx_1.
            PlayerLoop.Frame(0.11f);
            seen.Add(sprite.spriteName);
        }
        Assert.Equal(new[] { "fx_2", "fx_3", "fx_1" }, seen);
        // The sprite takes its 10-pixel width from the sprite data.
        Assert.Equal(10, sprite.width);
    }

    [Fact]
    public void Tab_groups_keep_exactly_one_tab_selected()
    {
        Transform bar = UiTree.Root("tab_bar");
        // The bar is built inactive; once it is activated, the first button shows as selected.
        bar.gameObject.SetActive(false);
        LYButtonGroup group = bar.gameObject.AddComponent<LYButtonGroup>();
        foreach (string n in new[] { "hero_group_btn", "item_group_btn" })
        {
            // Each button needs a collider for UICamera.Click, plus a selected and an unselect
            // status child.
            Transform btn = UiTree.Node(bar, n, typeof(BoxCollider));
            UiTree.Node(btn, "selected_tab_status");
            UiTree.Node(btn, "unselect_tab_status");
            btn.gameObject.AddComponent<LYTabGroup>();
            group.m_trans_list.Add(btn);
        }
        LYTabGroup pages = UiTree.Add<LYTabGroup>(bar, "pages");
        UiTree.Node(pages.transform, "hero_tab_status");
        UiTree.Node(pages.transform, "item_tab_status");
        group.m_tab_group_list.Add(pages);
        bar.gameObject.SetActive(true);
        Assert.True(bar.Find("hero_group_btn/selected_tab_status").gameObject.activeSelf);

        UICamera.Click(bar.Find("item_group_btn").gameObject);
        Assert.True(bar.Find("item_group_btn/selected_tab_status").gameObject.activeSelf);
        Assert.False(bar.Find("item_group_btn/unselect_tab_status").gameObject.activeSelf);
        Assert.False(bar.Find("hero_group_btn/selected_tab_status").gameObject.activeSelf);
        // The page child is picked from the button name: item_group_btn gives item_tab_status, and
        // hero_tab_status is hidden.
        Assert.Equal("item_tab_status", pages.ActiveTabName);
        Assert.False(bar.Find("pages/hero_tab_status").gameObject.activeSelf);

        // ButtonGroup is a plain object that toggles tab_selected_bg and tab_unselect_bg children,
        // and ClickOnObject finds a button by name.
        ButtonGroup plain = new ButtonGroup();
        foreach (string n in new[] { "tabA", "tabB" })
        {
            Transform tab = UiTree.Node(bar, "plain/" + n);
            UiTree.Node(tab, "tab_selected_bg");
            UiTree.Node(tab, "tab_unselect_bg");
            plain.AddButtonInGroup(tab);
        }
        Assert.True(plain.ClickOnObject("tabB"));
        Assert.True(bar.Find("plain/tabB/tab_selected_bg").gameObject.activeSelf);
        Assert.False(bar.Find("plain/tabA/tab_selected_bg").gameObject.activeSelf);
        Assert.True(bar.Find("plain/tabA/tab_unselect_bg").gameObject.activeSelf);
        Assert.Equal("tabB", plain.LastClickObj().name);
    }

    [Fact]
    public void Swipe_calls_left_or_right_only_for_a_mostly_sideways_drag_past_the_distance()
    {
        Transform page = UiTree.Node(UiTree.Root("Hero_uiwindow"), "swipe_area", typeof(BoxCollider));
        LYDrag drag = page.gameObject.AddComponent<LYDrag>();
        List<string> calls = new List<string>();
        JALVERIO.SetDragCallback(page, () => calls.Add("left"), () => calls.Add("right"), 10);
        // Each swipe is pressed, dragged in two halves and released. Each half of (-15, 2) moves
        // only 7.5 sideways, so the callback must judge the summed delta against the 10 limit.
        Action<Vector2> swipe = d =>
        {
            UICamera.Press(page.gameObject, true);
            UICamera.Drag(page.gameObject, d * 0.5f);
            UICamera.Drag(page.gameObject, d * 0.5f);
            UICamera.Press(page.gameObject, false);
        };
        // (-15, 2) gives left and (30, 5) gives right. (8, 0) is too short, and (12, -20) is more
        // vertical than sideways, so there are only two calls.
        swipe(new Vector2(-15, 2));
        swipe(new Vector2(30, 5));
        swipe(new Vector2(8, 0));
        swipe(new Vector2(12, -20));
        Assert.Equal(new[] { "left", "right" }, calls);
    }

    [Fact]
    public void Curve_move_follows_the_bezier_points_and_calls_back_once_at_the_end()
    {
        Transform t = UiTree.Root("reward_fly");
        LYCurveMove move = t.gameObject.AddComponent<LYCurveMove>();
        int done = 0;
        // Three points over 1 s; a quadratic Bézier through them is at (50, 50) at half time, and
        // the ranges below leave room for frame timing.
        move.Begin(new[] { new Vector3(0, 0, 0), new Vector3(50, 100, 0), new Vector3(100, 0, 0) }, 1f, () => done++);
        PlayerLoop.Advance(0.5f);
        Assert.InRange(t.position.x, 20f, 80f);
        Assert.InRange(t.position.y, 40f, 51f);
        Assert.Equal(0, done);
        // By 1.1 s the move ends exactly on the last point with one callback, and later time adds
        // none.
        PlayerLoop.Advance(0.6f);
        Assert.Equal(new Vector3(100, 0, 0), t.position);
        Assert.Equal(1, done);
        PlayerLoop.Advance(0.5f);
        Assert.Equal(1, done);
    }

    [Fact]
    public void Pop_window_copies_the_animated_scale_to_its_page_and_reports_the_open_and_close_ends()
    {
        Transform win = UiTree.Root("Tip_uiwindow");
        Transform body = UiTree.Node(win, "tip_pop_page/body");
        Transform bg = UiTree.Node(win, "tip_pop_page/win_bg_frame");
        PopWindowAnimator pop = win.gameObject.AddComponent<PopWindowAnimator>();
        // Adding PopWindowAnimator creates the pop_window_animator child, whose scale drives the
        // pages.
        Transform animator = win.Find("pop_window_animator");
        int opened = 0, closed = 0;
        float open_scale = 0f;
        // open_scale keeps the body scale at the moment the open callback runs, which is 1 at the
        // end of the open.
        pop.RegisterOpenCallback(() => { opened++; open_scale = body.localScale.x; });
        pop.RegisterCloseCallback(() => closed++);
        pop.PlayOpenAnim();
        PlayerLoop.Frame();

        // Setting the animator scale by hand shows the copy: a frame later the tip_pop_page body
        // has 0.6, while win_bg_frame keeps scale 1.
        animator.localScale = new Vector3(0.6f, 0.6f, 1);
        PlayerLoop.Frame();
        Assert.Equal(0.6f, body.localScale.x, 3);
        Assert.Equal(1f, bg.localScale.x);

        // the shipped clips' events at their ends
        PlayerLoop.Advance(0.3f);
        Assert.Equal(1, opened);
        Assert.Equal(1f, open_scale);
        // The close end fires the close callback once and does not repeat the open one.
        pop.PlayCloseAnim();
        PlayerLoop.Advance(0.25f);
        Assert.Equal(1, opened);
        Assert.Equal(1, closed);
    }
}
