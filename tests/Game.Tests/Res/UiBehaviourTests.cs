/*
 * Tests RenderUtil's layout of RenderContainer trees and several small UI behaviours:
 * ModelController turning and scaling a model on drag, ButtonAnimator's press animation and scale
 * copy, RestoreGrayColor graying and restoring a button, WidgetOffsetOrder's depths, and
 * WeakLoadController following a rebuilt button. Container makes a centre-pivoted container of a
 * given size and layout under a parent. The player loop is reset before and after each test.
 */
using System;
using SymeRa.Xml2Prefab;
using UnityEngine;
using Xunit;

// Auto-layout of RenderContainer trees and the small UI behaviours: model drag, button press animation,
// gray-out, widget depth order, the weak guide that follows its button
public class UiBehaviourTests : IDisposable
{
    public UiBehaviourTests()
    {
        PlayerLoop.Reset();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    static RenderContainer Container(string name, Transform parent, float w, float h, LayoutType type = LayoutType.Horizontal)
    {
        RenderContainer rc = new GameObject(name).AddComponent<RenderContainer>();
        rc.transform.parent = parent;
        rc.m_size = new Vector2(w, h);
        rc.m_layout_type = type;
        rc.m_pivot = UIWidget.Pivot.Center;
        return rc;
    }

    [Fact]
    public void RenderUtil_lays_out_containers_by_their_sizes_and_margins()
    {
        RenderContainer root = Container("root", null, 400, 300);
        RenderContainer a = Container("a", root.transform, 100, 50);
        RenderContainer b = Container("b", root.transform, 100, 50);
        RenderContainer corner = Container("corner", root.transform, 50, 50, LayoutType.Aim);
        corner.m_align = Anchor.BottomRight;
        corner.m_margin = new Vector2(10, 10);

        // The 400x300 root spans x -200..200 and y -150..150. a fills 0..100 of the first line, so
        // x = -200 + 50 = -150 and y = 150 - 25 = 125. b follows at -50. The Aim corner sits
        // bottom right, inset by its 10 margin: x = 200 - 25 - 10 = 165, y = -150 + 25 + 10 =
        // -115.
        RenderUtil.UpdateUI(RenderUtil.GenerateRenderTree(root.transform));
        Assert.Equal(new Vector3(-150, 125, 0), a.transform.localPosition);
        Assert.Equal(new Vector3(-50, 125, 0), b.transform.localPosition);
        Assert.Equal(new Vector3(165, -115, 0), corner.transform.localPosition);

        // a third one no longer fits the line; an auto-height root shrinks to its two lines
        RenderContainer c = Container("c", root.transform, 300, 40);
        c.m_margin = new Vector2(0, 10);
        root.m_auto_height = true;
        RenderUtil.UpdateUI(RenderUtil.GenerateRenderTree(root.transform));
        Assert.Equal(100f, root.m_size.y);
        Assert.Equal(new Vector3(-50, -30, 0), c.transform.localPosition);
        Assert.Equal(new Vector3(-150, 25, 0), a.transform.localPosition);
    }

    [Fact]
    public void A_drag_turns_the_model_sideways_and_zooms_it_upwards()
    {
        Transform model = new GameObject("model").transform;
        ModelController ctl = new GameObject("ctl").AddComponent<ModelController>();
        ctl.SetModel(model);
        PlayerLoop.Frame();
        ctl.SendMessage("OnDrag", new Vector2(10, 0));
        // A horizontal drag of 10 turns the model by -100 * deltaTime degrees, which reads as 360
        // minus that. Its scale stays 1.
        Assert.Equal(360 - 100 * Time.deltaTime, model.eulerAngles.y, 3);
        Assert.Equal(Vector3.one, model.localScale);

        ctl.SendMessage("OnDrag", new Vector2(0, 10));
        // A vertical drag scales the model up instead of turning it.
        Assert.True(model.localScale.x > 1.01f);
    }

    [Fact]
    public void A_pressed_button_plays_its_animation_and_follows_its_scale()
    {
        GameObject button = new GameObject("button");
        button.layer = 5;
        button.AddComponent<OnClickHandle>();
        button.AddComponent<ButtonAnimator>();
        // ButtonAnimator adds a button_animator child on the button's layer 5.
        Transform anim = button.transform.Find("button_animator");
        Assert.Equal(5, anim.gameObject.layer);

        button.SendMessage("OnPress", true);
        // Pressing plays button_animation_on. On the next frame the animator child's scale is
        // copied to the button.
        Assert.True(anim.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("button_animation_on"));
        anim.localScale = new Vector3(1.2f, 1.2f, 1);
        PlayerLoop.Frame();
        Assert.Equal(new Vector3(1.2f, 1.2f, 1), button.transform.localScale);
    }

    [Fact]
    public void Gray_widgets_restore_their_colours_when_disabled_and_offsets_order_depths()
    {
        GameObject button = new GameObject("button");
        UISprite sprite = new GameObject("bg").AddComponent<UISprite>();
        sprite.transform.parent = button.transform;
        sprite.color = Color.red;
        UILabel label = new GameObject("text").AddComponent<UILabel>();
        label.transform.parent = button.transform;
        BoxCollider box = button.AddComponent<BoxCollider>();
        RestoreGrayColor gray = button.AddComponent<RestoreGrayColor>();

        // SetGray turns sprites black and labels #c7c8c8ff and disables the collider. Deactivating
        // the button restores the red sprite, the white label and the collider.
        gray.SetGray();
        Assert.Equal(Color.black, sprite.color);
        Assert.Equal(UiUtil.IntToColor("#c7c8c8ff"), label.color);
        Assert.False(box.enabled);
        button.SetActive(false);
        Assert.Equal(Color.red, sprite.color);
        Assert.Equal(Color.white, label.color);
        Assert.True(box.enabled);

        WidgetOffsetOrder order = button.AddComponent<WidgetOffsetOrder>();
        order.offset = 10;
        order.widgets = new UIWidget[] { label, sprite };
        // Depths follow the array order from the offset: label gets 10 and sprite gets 11.
        order.UpdateOffset();
        Assert.Equal(10, label.depth);
        Assert.Equal(11, sprite.depth);
    }

    [Fact]
    public void The_weak_guide_follows_the_rebuilt_button_and_goes_with_it()
    {
        GameObject old_button = new GameObject("task_btn[1]", typeof(UIButton));
        old_button.transform.position = new Vector3(1, 2, 0);
        WeakLoadController guide = new GameObject("guide").AddComponent<WeakLoadController>();
        guide.button = old_button.transform;
        // The guide hides the button it is given.
        Assert.False(old_button.activeSelf);

        // the list is rebuilt: the old button shows again elsewhere, a new one takes its place
        old_button.transform.position = new Vector3(5, 5, 0);
        old_button.SetActive(true);
        GameObject new_button = new GameObject("task_btn[2]", typeof(UIButton));
        new_button.transform.position = new Vector3(1, 2, 0);
        // The new button sitting at the old spot, (1, 2), is hidden, and the guide stays there.
        PlayerLoop.Frame();
        Assert.False(new_button.activeSelf);
        Assert.Equal(new Vector3(1, 2, 0), guide.transform.position);

        // Once that button is shown somewhere else, the guide destroys itself and leaves the
        // button active.
        new_button.transform.position = new Vector3(9, 9, 0);
        new_button.SetActive(true);
        PlayerLoop.Frame();
        Assert.True(guide == null);
        Assert.True(new_button.activeSelf);
    }
}
