/*
 * Tests for JALVERIO, a static facade whose calls mostly take a root transform and a relative path
 * and change the node found there. Each test builds nodes under the "Bag_uiwindow" root made in
 * the constructor, calls the facade, and checks the result on the engine component or through the
 * facade's matching getter. Tweens, springs and shakes are driven with PlayerLoop.Advance so their
 * end values can be read. Dispose sets the error level back to Error because the last test raises
 * it to Exception; under that level, a node that cannot be found throws instead of logging.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Xunit;

// The JALVERIO facade, one test per purpose group, each through its real calls.
public class JalverioTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance per test, so every test gets its own window root.
    /// </summary>
    readonly Transform m_win;

    public JalverioTests()
    {
        PlayerLoop.Reset();
        m_win = UiTree.Root("Bag_uiwindow");
    }

    public void Dispose()
    {
        JALVERIO.SetErrorLevel(JALVERIO.JALVERIOErrorLevel.Error);
        PlayerLoop.Reset();
    }

    [Fact]
    public void Tree_finds_activates_adds_and_destroys_nodes()
    {
        // Two nodes are named "b". FindTrans by name returns the one under page/a, which was
        // created first, and GetAllTrans returns both.
        Transform b = UiTree.Node(m_win, "page/a/b");
        UiTree.Node(m_win, "page/x/b");
        Assert.Same(b, JALVERIO.GetTrans(m_win, "page/a/b"));
        Assert.Same(b, JALVERIO.FindTrans(m_win, "b"));
        Assert.Equal(2, JALVERIO.GetAllTrans(m_win, "b").Count);

        // b's own active flag stays on, yet GetActive reports false once its parent is off, so it
        // reads the state in the hierarchy.
        JALVERIO.SetActive(false, m_win, "page/a");
        Assert.False(JALVERIO.GetActive(b));
        JALVERIO.SetActive(true, m_win, "page/a");
        Assert.True(JALVERIO.GetActive(b));

        // The component type is given by name as a string and resolves to LYDrag.
        JALVERIO.AddComponent("LYDrag", m_win, "page/a");
        Assert.IsType<LYDrag>(JALVERIO.GetComponent("LYDrag", m_win, "page/a"));
        JALVERIO.SetComponentEnable("LYDrag", false, m_win, "page/a");
        Assert.False(m_win.Find("page/a").GetComponent<LYDrag>().enabled);

        // Setting the layer on page reaches the grandchild b, so the whole subtree changes.
        JALVERIO.SetLayer(5, m_win, "page");
        Assert.Equal(5, b.gameObject.layer);
        // AddChild copies page/x, including its child b, under page. DestroyAllChilds then removes
        // every child, the copy too, and childCount reads 0 right away.
        GameObject copy = JALVERIO.AddChild(m_win.Find("page").gameObject, m_win.Find("page/x").gameObject);
        Assert.Same(m_win.Find("page"), copy.transform.parent);
        Assert.NotNull(copy.transform.Find("b"));
        JALVERIO.DestroyAllChilds(m_win.Find("page").gameObject);
        Assert.Equal(0, m_win.Find("page").childCount);
    }

    [Fact]
    public void Text_fills_labels_and_doc_templates()
    {
        UILabel label = UiTree.Add<UILabel>(m_win, "a/name");
        // With no template on the node, the single string is shown as is, and the length counts
        // its two characters.
        JALVERIO.SetText(new[] { "hi" }, m_win, "a/name");
        Assert.Equal("hi", JALVERIO.GetText(m_win, "a/name"));
        Assert.Equal(2, JALVERIO.GetTextLength(m_win, "a/name"));
        UiTree.Add<UILabel>(m_win, "a/level");
        // With an LYDynDoc on the node, the array fills its template: "STRING0" becomes the first
        // entry, so the label reads "Lv 3".
        UiTree.Add<LYDynDoc>(m_win, "a/level").m_doc = "Lv STRING0";
        JALVERIO.SetText(new[] { "3" }, m_win, "a/level");
        Assert.Equal("Lv 3", JALVERIO.GetText(m_win, "a/level"));

        JALVERIO.SetTextSpace(2, 4, m_win, "a/name");
        JALVERIO.SetTextBold(true, m_win, "a/name");
        Assert.Equal(new[] { 2, 4 }, new[] { label.spacingX, label.spacingY });
        Assert.Equal(FontStyle.Bold, label.fontStyle);
        // The eight hex digits become a lowercase six-digit colour tag around the text, closed
        // with "[-]"; the alpha pair is left out.
        Assert.Equal("[ff0000]x[-]", JALVERIO.InsertColorForString("FF0000FF", "x"));
        Assert.Equal("a-b", JALVERIO.StringReplace("a_b", "_", "-"));
    }

    [Fact]
    public void Image_sets_sprites_sizes_colours_and_fills()
    {
        UISprite sprite = UiTree.Add<UISprite>(m_win, "icon");
        UITexture tex = UiTree.Add<UITexture>(m_win, "icon/pic");
        JALVERIO.SetSprite("item_3", m_win, "icon");
        // A size of -1 leaves that side unchanged, so the width becomes 40 while the height stays
        // 100.
        JALVERIO.SetImgSize(40, -1, m_win, "icon");
        JALVERIO.SetColor("#FF0000", m_win, "icon");
        JALVERIO.SetWidgetDepth(7, m_win, "icon");
        Assert.Equal("item_3", sprite.spriteName);
        Assert.Equal(new Vector2(40, 100), JALVERIO.GetWidgetSize(m_win, "icon"));
        Assert.Equal(Color.red, sprite.color);
        Assert.Equal(7, JALVERIO.GetWidgetDepth(m_win, "icon"));

        // Setting the alpha on icon reaches the texture on its child node as well.
        JALVERIO.SetWidgetsAlpha(0.5f, m_win, "icon");
        Assert.Equal(0.5f, tex.alpha);
        // A 200 by 100 texture limited to 50 by 50 keeps its 2:1 ratio: the wider side takes the
        // limit, giving 50 by 25.
        tex.mainTexture = new Texture2D(200, 100);
        JALVERIO.SetImgLimitSize(50, 50, m_win, "icon/pic");
        Assert.Equal(new Vector2(50, 25), tex.localSize);
        JALVERIO.SetTextureTypeFilled(m_win, "icon/pic");
        JALVERIO.SetTextureFillAmount(0.3f, m_win, "icon/pic");
        Assert.Equal(UIBasicSprite.Type.Filled, tex.type);
        Assert.Equal(0.3f, tex.fillAmount);
        // The "dark" style gives the texture below icon the colour 555555 at full alpha.
        JALVERIO.SetDisplayStyle(m_win.Find("icon"), "dark");
        Assert.Equal(UiUtil.IntToColor("#555555FF"), tex.color);
    }

    [Fact]
    public void Input_holds_limited_text_and_runs_its_callbacks()
    {
        UIInput input = UiTree.Add<UIInput>(m_win, "chat/input");
        List<string> calls = new List<string>();
        // All three callbacks and the limit of 5 are set before any text is entered.
        JALVERIO.SetInputChangeCallback(() => calls.Add("change:" + input.value), m_win, "chat/input");
        JALVERIO.SetInputSubmitCallback(() => calls.Add("submit"), m_win, "chat/input");
        JALVERIO.SetInputSelectCallback(() => calls.Add("select"), m_win, "chat/input");
        JALVERIO.SetInputCharacterLimit(5, m_win, "chat/input");

        // "hello world" is cut to "hello" by the limit and fires the change callback. The call
        // with true sets "quiet" without firing it, as the recorded list shows. Selecting then
        // fires the select callback, and Submit fires the submit callback.
        JALVERIO.SetInputText("hello world", m_win, "chat/input");
        JALVERIO.SetInputText("quiet", m_win, "chat/input", true);
        Assert.Equal("quiet", JALVERIO.GetInputText(m_win, "chat/input"));
        JALVERIO.SetInputSelected(true, m_win, "chat/input");
        Assert.Same(input.gameObject, UICamera.selectedObject);
        input.Submit();
        Assert.Equal(new[] { "change:hello", "select", "submit" }, calls);
    }

    [Fact]
    public void Toggle_tab_and_click_helpers_keep_one_on_and_make_nodes_clickable()
    {
        UIToggle one = UiTree.Add<UIToggle>(m_win, "opts/one"), two = UiTree.Add<UIToggle>(m_win, "opts/two");
        // Both toggles share group 3, so turning on the second one turns the first off.
        JALVERIO.SetCheckBoxGroup(3, m_win, "opts/one");
        JALVERIO.SetCheckBoxGroup(3, m_win, "opts/two");
        JALVERIO.SetCheckBox(true, m_win, "opts/one");
        JALVERIO.SetCheckBox(true, m_win, "opts/two");
        Assert.False(JALVERIO.GetCheckBox(m_win, "opts/one"));
        Assert.True(JALVERIO.GetCheckBox(m_win, "opts/two"));

        UiTree.Node(m_win, "tabs/hero");
        UiTree.Node(m_win, "tabs/item");
        // The tab group on "tabs" uses its children as tabs: making tabs/item active hides
        // tabs/hero.
        UiTree.Add<LYTabGroup>(m_win, "tabs");
        JALVERIO.SetTab(m_win, "tabs/item");
        Assert.Equal("item", JALVERIO.GetTabActiveName(m_win, "tabs"));
        Assert.False(m_win.Find("tabs/hero").gameObject.activeSelf);

        UiTree.Add<UISprite>(m_win, "list/buy_btn").width = 80;
        // With true, buy_btn under "list" gets a box collider 80 wide, matching its sprite, and a
        // click handle that broadcasts under the window prefix. Calling again with false removes
        // the handle.
        JALVERIO.SetClickableNew(m_win, "list", true);
        Transform btn = m_win.Find("list/buy_btn");
        Assert.Equal(80f, btn.GetComponent<BoxCollider>().size.x);
        using (Heard heard = new Heard("Bag:action_buy_btn"))
        {
            UICamera.Click(btn.gameObject);
            Assert.Single(heard.Got);
        }
        JALVERIO.SetClickableNew(m_win, "list", false);
        Assert.Null(btn.GetComponent<OnClickHandle>());

        // After SetTransPressed, a press down sends the node's name with "press_" in front.
        JALVERIO.SetTransPressed(btn, true);
        using (Heard heard = new Heard("Bag:action_press_buy_btn"))
        {
            UICamera.Press(btn.gameObject, true);
            Assert.Single(heard.Got);
        }
    }

    [Fact]
    public void Progress_sets_reports_and_tweens_sliders_and_numbers()
    {
        UISlider slider = UiTree.Add<UISlider>(m_win, "hp");
        int changes = 0;
        JALVERIO.SetProgressBarCallback(() => changes++, m_win, "hp");
        // The callback fires on each set, so two sets count 2. The value 1.5 is clamped to 1.
        JALVERIO.SetProgressBar(0.4f, m_win, "hp");
        Assert.Equal(0.4f, JALVERIO.GetProgressBar(m_win, "hp"));
        JALVERIO.SetProgressBar(1.5f, m_win, "hp");
        Assert.Equal(1f, slider.value);
        Assert.Equal(2, changes);

        // The tween runs from the current value 1 to 0.2 over 1 second with a linear ease. At 0.5
        // seconds the value is about 0.6; after 1.1 seconds it is 0.2.
        JALVERIO.TweenProgressBar(0.2f, 1f, Ease.Linear, m_win, "hp");
        PlayerLoop.Advance(0.5f);
        Assert.Equal(0.6f, slider.value, 1);
        PlayerLoop.Advance(0.6f);
        Assert.Equal(0.2f, slider.value, 4);

        UILabel gold = UiTree.Add<UILabel>(m_win, "gold");
        // The label text counts from 0 to 10 over 1 second: at the midpoint it lies between 3 and
        // 7, and at the end it is exactly "10".
        Assert.NotNull(JALVERIO.TweenNumber(gold.transform, 0, 10, 1f));
        PlayerLoop.Advance(0.5f);
        Assert.InRange(int.Parse(gold.text), 3, 7);
        PlayerLoop.Advance(0.6f);
        Assert.Equal("10", gold.text);
    }

    [Fact]
    public void Layout_reads_block_spacing_and_sets_containers_and_the_ui_root()
    {
        float spacing = 0;
        // The spacing between a "title" block and an "item" block is found as 12. An unknown pair
        // returns false.
        Assert.True(JALVERIO.GetBlockSpacingInfo("title", "item", ref spacing));
        Assert.Equal(12f, spacing);
        Assert.False(JALVERIO.GetBlockSpacingInfo("item", "nothing", ref spacing));

        RenderContainer rc = UiTree.Add<RenderContainer>(m_win, "box");
        UiTree.Add<UISprite>(m_win, "box/bg").width = 120;
        // The forced size has width 0 and height 30, yet the reported size is 120 by 30; the 120
        // matches the sprite inside.
        JALVERIO.ForceSetRenderContainer(m_win, "box", 0, 30);
        JALVERIO.ForceSetRenderContainerMargin(m_win, "box", 4, 6);
        // The dirty flag is cleared first so that the later assertion shows SetDirty set it.
        rc.m_is_dirty = false;
        JALVERIO.SetDirty(m_win, "box");
        Assert.Equal(new Vector2(120, 30), JALVERIO.GetRenderContainerSize(m_win, "box"));
        Assert.Equal(new Vector2(4, 6), JALVERIO.GetRenderContainerMargin(m_win, "box"));
        Assert.True(rc.m_is_dirty);

        Transform root = UiTree.Root("UI_root");
        root.gameObject.AddComponent<UIRoot>();
        // The window is moved under a node with UIRoot, so a lookup starting from "box" reaches
        // that root. The override sets the width to 1000, and the reset brings back 750.
        m_win.SetParent(root, false);
        JALVERIO.SetUIRootSize(1000, 2000);
        Assert.Equal(1000f, JALVERIO.GetUIRootSize(m_win, "box").x);
        JALVERIO.ResetUIRootSize();
        Assert.Equal(750f, JALVERIO.GetUIRootSize(m_win, "box").x);
    }

    [Fact]
    public void Panel_and_sort_helpers_set_panels_renderers_and_springs()
    {
        UIPanel panel = UiTree.Add<UIPanel>(m_win, "scroll");
        MeshRenderer fx = UiTree.Add<MeshRenderer>(m_win, "scroll/fx");
        JALVERIO.SetPanelDepth(4, m_win, "scroll");
        JALVERIO.SetPanelAlhpa(0.5f, m_win, "scroll");
        JALVERIO.SetPanelClipOffset(new Vector2(0, 30), m_win, "scroll");
        JALVERIO.SetUIPanelSortingLayerId(2, m_win, "scroll");
        // Setting the sort order on the window sets 9 on both the panel and the mesh renderer
        // below it.
        JALVERIO.SetSortOrder(m_win, 9);
        Assert.Equal(new[] { 4, 2, 9, 9 }, new[] { panel.depth, panel.sortingLayerId, panel.sortingOrder, fx.sortingOrder });
        Assert.Equal(0.5f, panel.alpha);
        Assert.Equal(new Vector2(0, 30), panel.clipOffset);
        // The arrays are read in parallel by index: the renderer at index 0 gets its order, 7,
        // from the second array.
        JALVERIO.SetListRenderLayerOrder(new[] { 3 }, new[] { 7 }, new[] { fx.transform });
        Assert.Equal(7, fx.sortingOrder);

        SpringPanel spring = panel.gameObject.AddComponent<SpringPanel>();
        // The spring target is stored and read back. After 2 seconds of frames, the panel sits at
        // y 200.
        JALVERIO.SetSpringPanelTarget(new Vector3(0, 200, 0), m_win, "scroll");
        Assert.Equal(new Vector3(0, 200, 0), JALVERIO.GetSpringPanelTarget(m_win, "scroll"));
        PlayerLoop.Advance(2f);
        Assert.Equal(200f, panel.transform.localPosition.y, 2);

        // A fade to 0 lasting 0.5 seconds is complete after 0.6 seconds.
        JALVERIO.TweenPanelAlpha(0f, 0.5f, m_win, "scroll");
        PlayerLoop.Advance(0.6f);
        Assert.Equal(0f, panel.alpha);
    }

    [Fact]
    public void Tween_helpers_play_tweens_fades_shakes_and_animator_states()
    {
        Transform btn = UiTree.Node(m_win, "btn");
        // The scale tween starts disabled and runs only when BeginPlayTween plays it through the
        // UIPlayTween on btn. After its 0.5 seconds the scale is 2.
        TweenScale scale = UiTree.Add<TweenScale>(btn, "icon");
        scale.enabled = false;
        scale.to = new Vector3(2, 2, 2);
        scale.duration = 0.5f;
        btn.gameObject.AddComponent<UIPlayTween>();
        JALVERIO.BeginPlayTween(true, m_win, "btn");
        PlayerLoop.Advance(0.6f);
        Assert.Equal(2f, btn.Find("icon").localScale.x, 3);

        UISprite veil = UiTree.Add<UISprite>(m_win, "veil");
        TweenAlpha fade = veil.gameObject.AddComponent<TweenAlpha>();
        fade.enabled = false;
        // With true, the TweenAlpha already on the veil brings its alpha to 1 within the 0.4
        // seconds.
        JALVERIO.SetFade(veil.transform, true, 0.4f);
        PlayerLoop.Advance(0.5f);
        Assert.Equal(1f, veil.alpha, 3);

        Transform shake = UiTree.Node(m_win, "shake");
        shake.localPosition = new Vector3(1, 2, 0);
        // The shake moves the node on the first frame. Once its 0.3 seconds are over, the node is
        // back exactly at its start position.
        JALVERIO.DOShakePosition(0.3f, new Vector3(5, 5, 0), 10, m_win, "shake");
        PlayerLoop.Frame();
        Assert.NotEqual(new Vector3(1, 2, 0), shake.localPosition);
        PlayerLoop.Advance(0.4f);
        Assert.Equal(new Vector3(1, 2, 0), shake.localPosition);

        Animator animator = UiTree.Add<Animator>(m_win, "hero");
        animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "attack", length = 0.5f } } };
        // The trigger call returns the length of the clip named "attack", 0.5, and the animator
        // then reports that state.
        Assert.Equal(0.5f, JALVERIO.SetAnimatorTrigger("attack", animator.transform));
        Assert.True(JALVERIO.GetAnimatorStateInfo(m_win, "hero", "attack"));
    }

    [Fact]
    public void Material_and_particle_helpers_swap_shaders_set_values_and_stop_particles()
    {
        UITexture tex = UiTree.Add<UITexture>(m_win, "card/pic");
        MeshRenderer mesh = UiTree.Add<MeshRenderer>(m_win, "card/mesh");
        // Both the texture and the mesh under "card" get the shader.
        JALVERIO.SetShader("Unlit/Gray", m_win, "card", true);
        Assert.Equal("Unlit/Gray", tex.material.shader.name);
        Assert.Equal("Unlit/Gray", mesh.material.shader.name);
        // The JSON lists float and int values by key, and the int 1 reads back as 1f from the
        // material.
        JALVERIO.SetShaderValues(mesh.transform, "{\"floatValues\":[{\"key\":\"_Alpha\",\"value\":0.5}],\"intValues\":[{\"key\":\"_IsGray\",\"value\":1}]}", false);
        Assert.Equal(0.5f, mesh.material.GetFloat("_Alpha"));
        Assert.Equal(1f, mesh.material.GetFloat("_IsGray"));

        ParticleSystem ps = UiTree.Add<ParticleSystem>(m_win, "card/fx");
        ps.startSize = 2f;
        ps.Play();
        // Scaling multiplies the start size: 2 times 3 gives 6.
        JALVERIO.ScaleParticles(3f, m_win, "card");
        Assert.Equal(6f, ps.startSize);
        JALVERIO.StopAllParticles(m_win, "card");
        Assert.False(ps.isPlaying);
    }

    [Fact]
    public void Camera_helpers_find_the_window_camera_and_place_nodes()
    {
        Camera cam = UiTree.Add<Camera>(m_win, "UICamera");
        Transform deep = UiTree.Node(m_win, "page/a/b");
        // The camera is found from a node three levels below the window, in a different branch
        // from the camera itself.
        Assert.Same(cam, JALVERIO.GetTransCamera(deep));
        JALVERIO.SetCameraDepth(6, m_win, "UICamera");
        Assert.Equal(6f, cam.depth);

        LYViewport viewport = UiTree.Add<LYViewport>(m_win, "model_cam");
        // The viewport on model_cam takes the camera found at the "UICamera" path and the two
        // given transforms as its corners.
        JALVERIO.SetLYViewPortRect(m_win, "UICamera", deep, deep.parent, m_win, "model_cam");
        Assert.Same(cam, viewport.sourceCamera);
        Assert.Same(deep.parent, viewport.bottomRight);

        // SetTransPos sets local positions. With page at (1, 2, 3) and scale 2, a local (1, 0, 0)
        // for page/a lands at (3, 2, 3), which is where b sits.
        JALVERIO.SetTransPos(1, 2, 3, m_win, "page");
        JALVERIO.SetLocalScale(2, 2, 2, m_win, "page");
        JALVERIO.SetTransPos(1, 0, 0, m_win, "page/a");
        Assert.Equal(new Vector3(3, 2, 3), deep.position);

        cam.transform.position = new Vector3(0, 0, -10);
        UiTree.Add<BoxCollider>(m_win, "target").transform.position = Vector3.zero;
        // A ray from the camera at z -10 through the screen centre hits the box at the origin
        // first.
        RaycastHit[] hits = JALVERIO.GetRaycastHitList(cam, new Vector2(Screen.width / 2f, Screen.height / 2f));
        Assert.Equal("target", hits[0].collider.name);
    }

    [Fact]
    public void App_calls_switch_the_quick_login_uid_and_ask_for_a_reload()
    {
        using (Heard reload = new Heard("system:reload"))
        using (Heard loading = new Heard("Loading:action_close"))
        {
            // SetUid stores the uid as the quick-login config value and broadcasts one reload.
            // LoadMainSceneFinish sends one loading-close message.
            JALVERIO.SetUid(42);
            Assert.Equal(42, ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY));
            Assert.Single(reload.Got);
            JALVERIO.LoadMainSceneFinish();
            Assert.Single(loading.Got);
        }
        // The config value is set back to 0 so that later tests do not read 42.
        ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(0));
    }

    [Fact]
    public void A_missing_node_is_logged_or_thrown_by_the_error_level()
    {
        using (Errors errors = new Errors())
        {
            // At the Error level, a null node logs an error with the "[JALVERIO Error]" prefix and
            // returns false.
            Assert.False(JALVERIO.GetActive(null));
            Assert.Contains("[JALVERIO Error]:GetActive trans null", errors.Got);
        }
        // At the Exception level the same kind of miss, here a path that does not exist, throws
        // instead of logging.
        JALVERIO.SetErrorLevel(JALVERIO.JALVERIOErrorLevel.Exception);
        Assert.Throws<Exception>(() => JALVERIO.SetText(new[] { "x" }, m_win, "no/such"));
    }
}
