// Receives what the native plug-ins report to the game (here: the soft keyboard).
public class PluginMsgHandler
{
    private static PluginMsgHandler s_inst;

    public static PluginMsgHandler getInst()
    {
        if (s_inst == null)
        {
            s_inst = new PluginMsgHandler();
        }
        return s_inst;
    }

    // No native keyboard reports its height here, so it is 0.
    public float GetCurrentKeyboardHeight()
    {
        return 0f;
    }
}
