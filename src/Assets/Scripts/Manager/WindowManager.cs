// Started for JALVERIO; the window issue completes it.
public class WindowManager
{
    // Window roots are named <plugin> + WINDOW_END.
    public const string WINDOW_END = "_uiwindow";
}
