// Stand-in for the UniWebView plug-in (no web view here): the component and the delegate types that DelegateFactory lists.
using System.Collections.Generic;
using UnityEngine;

public struct UniWebViewMessage
{
    public string path;
    public Dictionary<string, string> args;
}

public class UniWebView : MonoBehaviour
{
    // Forms of the three that TelnoNex subscribes; nothing in src pins the other four, so they take the view only.
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void LoadBeginDelegate(UniWebView webView);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void ReceivedKeyCodeDelegate(UniWebView webView);
    public delegate void InsetsForScreenOreitationDelegate(UniWebView webView);
}
