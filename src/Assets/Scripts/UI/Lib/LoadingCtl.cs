// Controller of the Loading window. A plain class for now: the window framework (WindowBaseCtl) is not built yet.
public class LoadingCtl
{
    // The main scene is ready: the loading window closes.
    public static void LoadMainScenFinish()
    {
        MsgManager.Broadcast(MsgHelper.Action("Loading", "action_close"), null);
    }
}
