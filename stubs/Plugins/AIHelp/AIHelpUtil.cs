// Stand-in for the AIHelp customer-support SDK wrapper (AIHelpUtil): it only records the calls.
using System.Collections.Generic;

public static class AIHelpUtil
{
    public static readonly List<string> s_calls = new List<string>();

    public static void InitAIHelp()
    {
        s_calls.Add("InitAIHelp");
    }
}
