using LuaInterface;

/// <summary>
/// Lua 绑定: registers every *Wrap class that is in the build (LuaManager and LuaClient call it).
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        NetReqWrap.Register(L);
        NetHttpProtocolWrap.Register(L);
        IapUtilWrap.Register(L);
        IapPurchaseWrap.Register(L);
        LYFileUtilWrap.Register(L);
        LYCurveMoveWrap.Register(L);
        LYTweenLabelWrap.Register(L);
        LYDragWrap.Register(L);
        LYSvrMapUtilWrap.Register(L);
        LYItemPoolWrap.Register(L);
        LYAnimatorEventWrap.Register(L);
        LYSelectWrap.Register(L);
        LYGridWrap.Register(L);
        UnityEngine_QueueModeWrap.Register(L);
    }
}
