/*
 * Tests for the marquee, percent tabs, progress bars and counting label. Each builds a tree with
 * UiTree, calls the widget's setup or UpdateView, and where motion is involved advances the player
 * loop by whole seconds. The expected positions and values are worked out from the widths and
 * numbers given in each test. Manager.Init runs first because the widgets start along with the
 * game, and TestSupport.StopGame tears it down after each test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Marquee, percent tabs, progress bars and the counting label, stepped by the player loop.
public class ProgressTests : IDisposable
{
    public ProgressTests()
    {
        PlayerLoop.Reset();
        Manager.Init();      // the loaders start with the game
    }

    public void Dispose()
    {
        TestSupport.StopGame();
    }

    /// <summary>
    /// Foreground and background get the same width, so positions computed from that width match
    /// the bar's full span; a null path puts the slider on root itself.
    /// </summary>
    static UISlider Slider(Transform root, string path, int width)
    {
        UISlider slider = UiTree.Add<UISlider>(root, path);
        slider.foregroundWidget = UiTree.Add<UISprite>(root, path + "_fg");
        slider.foregroundWidget.width = width;
        slider.backgroundWidget = UiTree.Add<UISprite>(root, path + "_bg");
        slider.backgroundWidget.width = width;
        return slider;
    }

    [Fact]
    public void Marquee_slides_each_queued_text_across_then_the_next_and_stops_after_its_loops()
    {
        Transform m = UiTree.Root("notice_marquee");
        UiTree.Rc(m, null, 600, 40);
        LYMarquee marquee = m.gameObject.AddComponent<LYMarquee>();
        marquee.m_objects_panel_trans = UiTree.Node(m, "objects");
        // A 600 wide marquee scrolls 300 wide "notice" clones, and the label inside each is 200
        // wide.
        UiTree.Rc(marquee.m_objects_panel_trans, "notice", 300, 40);
        UiTree.Rc(marquee.m_objects_panel_trans, "notice/label", 200, 40).gameObject.AddComponent<UILabel>();
        marquee.SetEditorItems(0, 1, null, "h:2");

        marquee.AddItems("notice", new object[] { "a", "b" }, (t, data, idx) => t.GetComponentInChildren<UILabel>().text = (string)data, true);
        marquee.UpdateView(0.5f, 1);
        Transform first = null, second = null;
        foreach (Transform t in marquee.m_objects_panel_trans)
        {
            if (t.name == "notice" && t.GetComponentInChildren<UILabel>(true).text == "a") first = t;
            if (t.name == "notice" && t.GetComponentInChildren<UILabel>(true).text == "b") second = t;
        }
        // The first item starts just past the right edge: 600/2 + 300/2 = 450.
        Assert.Equal(450f, first.localPosition.x);
        // Only one queued text moves at a time; the second stays hidden until the first has
        // finished.
        Assert.False(second.gameObject.activeSelf);

        PlayerLoop.Advance(1.5f);
        // About 1.5 seconds in, the first item has slid back to about the centre.
        Assert.InRange(first.localPosition.x, -20f, 20f);
        PlayerLoop.Advance(1.1f);
        Assert.Equal(0f, first.localPosition.x);
        // By 2.6 seconds the first item is done, reset to 0 and hidden, and the second has started
        // from the right.
        Assert.False(first.gameObject.activeSelf);
        Assert.True(second.gameObject.activeSelf);
        Assert.True(second.localPosition.x > 0f);

        PlayerLoop.Advance(2.6f);
        Assert.Equal(0f, second.localPosition.x);
        // Three more seconds leave the second at 0 and the first still hidden, so after its loops
        // the queue does not start again.
        PlayerLoop.Advance(3f);
        Assert.Equal(0f, second.localPosition.x);
        Assert.False(first.gameObject.activeSelf);
    }

    [Fact]
    public void Percent_tabs_share_sixty_percent_equally_and_forty_by_chance()
    {
        Transform p = UiTree.Root("quality_percent");
        UiTree.Rc(p, null, 600, 60);
        for (int i = 0; i < 3; i++)
        {
            string btn = "grid_root/[" + i + "]equip_quality_btn";
            UiTree.Node(p, btn, typeof(UISprite));
            UiTree.Node(p, btn + "/selected_tab_status", typeof(UISprite));
            UiTree.Node(p, btn + "/unselect_tab_status");
            UiTree.Node(p, btn + "/desc", typeof(UILabel));
            LYTabGroup group = UiTree.Add<LYTabGroup>(p, btn);
            group.m_trans_list.Add(p.Find(btn + "/selected_tab_status"));
            group.m_trans_list.Add(p.Find(btn + "/unselect_tab_status"));
        }
        LYPercent percent = p.gameObject.AddComponent<LYPercent>();
        // Three tabs with weights 50, 30 and 20; the last argument picks tab 1 as the selected
        // one.
        percent.SetData(3, new object[] { 50, 30, 20 }, 1);
        percent.UpdateView();

        Transform root = p.Find("grid_root");
        int[] widths = new int[3];
        for (int i = 0; i < 3; i++)
        {
            widths[i] = root.Find("[" + i + "]equip_quality_btn").GetComponent<UISprite>().width;
        }
        // 60% of 600 is 360, shared equally as 120 each; 40% is 240, shared by weight as 120, 72
        // and 48, giving 240, 192 and 168.
        Assert.Equal(new[] { 240, 192, 168 }, widths);
        Transform second = root.Find("[1]equip_quality_btn");
        // Tabs are laid out from the left edge at -300: the second starts after 240 and its centre
        // is half of 192 further on.
        Assert.Equal(-300f + 240 + 96, second.localPosition.x);
        Assert.Equal("30%", second.Find("desc").GetComponent<UILabel>().text);
        Assert.True(second.Find("selected_tab_status").gameObject.activeSelf);
        // Only the chosen tab shows its selected state.
        Assert.False(root.Find("[0]equip_quality_btn/selected_tab_status").gameObject.activeSelf);
    }

    [Fact]
    public void Gain_progress_shows_the_value_and_the_value_with_its_gain()
    {
        Transform p = UiTree.Root("exp_progress");
        UISlider before = UiTree.Add<UISlider>(p, "progress_before");
        UISlider after = UiTree.Add<UISlider>(p, "progress_after");
        LYProgress progress = p.gameObject.AddComponent<LYProgress>();
        progress.UpdateView(30, 100, 20);
        // The first bar shows 30 / 100 and the second shows (30 + 20) / 100.
        Assert.Equal(0.3f, before.value, 4);
        Assert.Equal(0.5f, after.value, 4);
        progress.UpdateView(40, 100, 0);
        Assert.Equal(0.4f, before.value, 4);
        // With no gain, the second bar is cleared to 0 rather than showing the value again.
        Assert.Equal(0f, after.value);
    }

    [Fact]
    public void Step_bar_fills_equal_segments_per_step_and_labels_them()
    {
        Transform p = UiTree.Root("step_bar");
        UISlider slider = Slider(p, null, 300);
        UiTree.Node(p, "step_root/step_item/label_desc", typeof(UILabel));
        UiTree.Node(p, "step_root/step_item/split_sp");
        LYProgressStepBar bar = p.gameObject.AddComponent<LYProgressStepBar>();
        bar.UpdateView(150, new long[] { 100, 200, 300 });
        // The last step, 300, is the bar's maximum, so 150 gives 0.5.
        Assert.Equal(0.5f, slider.value, 4);

        List<string> steps = new List<string>();
        foreach (Transform t in p.Find("step_root"))
        {
            if (t.gameObject.activeSelf)
            {
                steps.Add(t.localPosition.x + t.Find("label_desc").GetComponent<UILabel>().text + t.Find("split_sp").gameObject.activeSelf);
            }
        }
        // Across a 300 wide bar from -150 to 150, steps at 100, 200 and 300 sit at -50, 50 and
        // 150; only the last one hides its divider.
        Assert.Equal(new[] { "-50(100)True", "50(200)True", "150(300)False" }, steps);
        // A value above the last step keeps the bar full at 1.
        bar.UpdateView(350, null);
        Assert.Equal(1f, slider.value);
    }

    [Fact]
    public void Tick_progress_places_a_tick_per_value_and_the_thumb_at_the_value()
    {
        Transform p = UiTree.Root("level_progress");
        UISlider slider = Slider(p, null, 200);
        slider.foregroundWidget.transform.localPosition = new Vector3(-100, 0, 0);
        Transform thumb = slider.thumb = UiTree.Node(p, "thumb");
        UiTree.Node(p, "exp_value", typeof(UILabel));
        MyProgress progress = p.gameObject.AddComponent<MyProgress>();
        List<int> levels = new List<int> { 10, 20 };
        progress.InitProgress(levels, 15);
        // The caller's list is unchanged even though a 0 tick is drawn below.
        Assert.Equal(new[] { 10, 20 }, levels);

        // The last level, 20, is the maximum, so 15 gives 0.75, and the thumb sits at -100 + 0.75
        // * 200 = 50.
        Assert.Equal(0.75f, slider.value, 4);
        Assert.Equal(50f, thumb.localPosition.x, 3);
        Assert.Equal("15", p.Find("exp_value").GetComponent<UILabel>().text);
        List<string> ticks = new List<string>();
        foreach (Transform t in p)
        {
            if (t.name == "progress_thumb" && t.gameObject.activeSelf)
            {
                ticks.Add(t.localPosition.x + ":" + t.Find("label").GetComponent<UILabel>().text);
            }
        }
        // Ticks for 0, 10 and 20 are spread over the 200 wide bar from -100 to 100.
        Assert.Equal(new[] { "-100:0", "0:10", "100:20" }, ticks);
    }

    [Fact]
    public void Offset_progress_keeps_the_ticks_inside_its_rim_and_slides_the_foreground()
    {
        Transform p = UiTree.Root("box_progress");
        // The component's own slider borrows the widgets built on another root, so the ticks below
        // are the only children of p.
        UISlider own = p.gameObject.AddComponent<UISlider>();
        UISlider widgets = Slider(UiTree.Root("widgets"), null, 200);
        own.foregroundWidget = widgets.foregroundWidget;
        own.backgroundWidget = widgets.backgroundWidget;
        UiTree.Node(p, "tick/label_desc", typeof(UILabel));
        UiTree.Node(p, "tick/split_sp");
        MyOffsetProgress progress = p.gameObject.AddComponent<MyOffsetProgress>();
        progress.offset = 0.1f;
        progress.InitProgress(new List<int> { 100, 200 }, 150);

        Assert.Equal(0.75f, own.value, 4);
        // The foreground is shifted by width * offset * (1 - value): 200 * 0.1 * 0.25 = 5.
        Assert.Equal(200 * 0.1f * 0.25f, own.foregroundWidget.transform.localPosition.x, 3);
        List<string> ticks = new List<string>();
        foreach (Transform t in p)
        {
            if (t.gameObject.activeSelf)
            {
                ticks.Add(t.localPosition.x + t.Find("label_desc").GetComponent<UILabel>().text);
            }
        }
        // The rim takes 200 * 0.1 = 20 from each side, leaving -80 to 80; 100 of 200 lands at 0
        // and 200 at 80.
        Assert.Equal(new[] { "0(100)", "80(200)" }, ticks);

        progress.SetSliderValue(0);
        Assert.Equal(0f, own.value);
        // At 0 the shift is the full width * offset = 20.
        Assert.Equal(200 * 0.1f, own.foregroundWidget.transform.localPosition.x, 3);
        // Calling InitProgress again with one level recomputes the value from the new list: 50 /
        // 100 = 0.5.
        progress.InitProgress(new List<int> { 100 }, 50);
        Assert.Equal(0.5f, own.value, 4);
    }

    [Fact]
    public void Tween_label_counts_up_to_its_number_and_shows_texts_then_reports_the_end()
    {
        Transform l = UiTree.Root("gold_label");
        UILabel label = l.gameObject.AddComponent<UILabel>();
        LYTweenLabel tween = l.gameObject.AddComponent<LYTweenLabel>();
        // The count runs from 1 to 10; half a second in, the label shows a number strictly between
        // the ends.
        tween.TweenNum(l.gameObject, 1, 10, 1.2f, 1f);
        PlayerLoop.Advance(0.5f);
        Assert.InRange(int.Parse(label.text), 2, 9);
        PlayerLoop.Advance(1f);
        Assert.Equal("10", label.text);
        // Once the count is over, the component removes itself from the object.
        Assert.Null(l.GetComponent<LYTweenLabel>());

        LYTweenLabel.Begin(l.gameObject, "x2", 1.5f, 0.5f);
        int done = 0;
        l.GetComponent<LYTweenLabel>().SetOnFinished(() => done++);
        // Begin shows its text at once and adds a new component, which the callback is then
        // attached to.
        Assert.Equal("x2", label.text);
        PlayerLoop.Advance(0.3f);
        Assert.Equal(0, done);
        PlayerLoop.Advance(0.3f);
        // The end callback fires once, between 0.3 and 0.6 seconds in, and the 1.5 passed to Begin
        // ends up as the scale.
        Assert.Equal(1, done);
        Assert.Equal(1.5f, l.localScale.x, 3);
    }
}
