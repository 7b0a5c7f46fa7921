using System.Collections;

// Controller of the Loading window (LoadingView): open and check_progress hand the view
// {progress, max_progress, rate, tip_label, loaded_size, total_size, extra_info}.
public class LoadingCtl : WindowBaseCtl
{
    private static readonly string[] PROGRESS_KEYS = { "progress", "max_progress", "rate", "tip_label", "loaded_size", "total_size", "extra_info" };

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        PassProgress(map);
        RenderView(map);
    }

    public IEnumerator action_check_progress(Hashtable map)
    {
        PassProgress(map);
        RenderView(map);
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    // The view reads these keys from its own param, beside "action_param".
    private void PassProgress(Hashtable map)
    {
        for (int i = 0; i < PROGRESS_KEYS.Length; i++)
        {
            if (map.ContainsKey(PROGRESS_KEYS[i]))
            {
                AddParam(map, PROGRESS_KEYS[i], map[PROGRESS_KEYS[i]]);
            }
        }
    }

    // The main scene is ready: the loading window closes.
    public static void LoadMainScenFinish()
    {
        MsgManager.Broadcast(MsgHelper.Action("Loading", "action_close"), null);
    }
}
