using System.Collections;

// Controller of the Loading window (LoadingView): open and check_progress pass
// {progress, max_progress, rate, tip_label, loaded_size, total_size} to the view.
public class LoadingCtl : WindowBaseCtl
{
    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        RenderView(map);
    }

    public IEnumerator action_check_progress(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    // The main scene is ready: the loading window closes.
    public static void LoadMainScenFinish()
    {
        MsgManager.Broadcast(MsgHelper.Action("Loading", "action_close"), null);
    }
}
