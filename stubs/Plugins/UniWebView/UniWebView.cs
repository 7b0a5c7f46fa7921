// Stand-in for the UniWebView plug-in (no web view here): the component, its events and the delegate types that DelegateFactory
// lists, and the layout values TelnoNex sets. There is no page: Load reports at once, inside the call, that loading failed.
using System.Collections.Generic;
using UnityEngine;

public struct UniWebViewMessage
{
    public string path;
    public Dictionary<string, string> args;
}

public struct UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }
}

public static class UniWebViewHelper
{
    // The screen height in the web view's points (here: pixels)
    public static int screenHeight { get { return Screen.height; } }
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

    public event ReceivedMessageDelegate OnReceivedMessage;
    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public UniWebViewEdgeInsets insets;
    public string url;
    public bool showSpinnerWhenLoading = true;
    public readonly List<string> urlSchemes = new List<string>();

    public void AddUrlScheme(string scheme)
    {
        urlSchemes.Add(scheme);
    }

    public void SetShowSpinnerWhenLoading(bool show)
    {
        showSpinnerWhenLoading = show;
    }

    public void Load()
    {
        if (OnLoadComplete != null)
        {
            OnLoadComplete(this, false, "no web view here");
        }
    }
}
