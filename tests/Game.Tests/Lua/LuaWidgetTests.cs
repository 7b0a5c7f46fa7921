using UnityEngine;
using Xunit;

// The widget wraps from Lua: the Lua callbacks run when the widgets finish
public class LuaWidgetTests : LuaTestBase
{
    [Fact]
    public void CurveMoveCallsTheLuaCallbackAtTheEnd()
    {
        LYCurveMove mover = new GameObject("mover").AddComponent<LYCurveMove>();
        Run("local mover = ... mover:Begin({ {x = 0, y = 0, z = 0}, {x = 1, y = 2, z = 0}, {x = 2, y = 0, z = 0} }, 1, function() arrived = true end)", mover);
        PlayerLoop.Advance(0.5f);
        Assert.Null(Eval("arrived"));
        Assert.True(mover.transform.position.x > 0.2f && mover.transform.position.x < 1.8f);
        PlayerLoop.Advance(0.6f);
        Assert.Equal(true, Eval("arrived"));
        Assert.Equal(new Vector3(2, 0, 0), mover.transform.position);

        Run("local mover = ... mover:Begin({ {x = 0, y = 0, z = 0}, {x = 5, y = 0, z = 0} }, 1, function() stopped_early = true end) mover:Stop()", mover);
        PlayerLoop.Advance(1.2f);
        Assert.Null(Eval("stopped_early"));
    }

    [Fact]
    public void TweenLabelShowsTheTextThenCallsLua()
    {
        GameObject go = new GameObject("label");
        UILabel label = go.AddComponent<UILabel>();
        Run("LYTweenLabel.Begin(..., 'Level up', 1.5, 0.5)", go);
        LYTweenLabel tween = go.GetComponent<LYTweenLabel>();
        Run("local tween = ... tween:SetOnFinished(function() shown = true end) return tween.tweenParams", tween);
        Assert.Equal("Level up", label.text);
        PlayerLoop.Advance(0.3f);
        Assert.Null(Eval("shown"));
        PlayerLoop.Advance(0.4f);
        Assert.Equal(true, Eval("shown"));
        Assert.Same(tween.tweenParams, Eval("(...).tweenParams", tween));
    }

    [Fact]
    public void DragCallsTheLuaSideOfTheSwipe()
    {
        LYDrag drag = new GameObject("drag").AddComponent<LYDrag>();
        Run("local drag = ... drag:SetCallback(function() left = true end, function() right = true end, 20)", drag);
        Assert.Equal(20.0, Eval("(...).CanCallBackDistance", drag));
        Run("(...):OnPress(true)", drag);
        drag.SendMessage("OnDrag", new Vector2(-30, 5));
        Run("(...):OnPress(false)", drag);
        Assert.Equal(true, Eval("left"));
        Assert.Null(Eval("right"));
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
        object[] r = Run("local pool, root = ... LYSvrMapUtil.InitPrefabRoot(pool) LYSvrMapUtil.SetPrefab(root, 'Map/', 'city_1') return LYSvrMapUtil.New()", pool, root);
        Assert.IsType<LYSvrMapUtil>(r[0]);
        Assert.Equal("city_1", root.GetChild(0).name);
    }

    [Fact]
    public void ItemPoolHandsOutCopiesOfItsTemplates()
    {
        Transform root = new GameObject("root").transform;
        new GameObject("cell").transform.SetParent(root, false);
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
}
