// Stand-in for the UniWebView plug-in (not its code): keeps the url, completes a load without fetching anything,
// and prints what it would show.
using System.Collections.Generic;
using UnityEngine;

public class UniWebViewMessage
{
	public string rawMessage;
	public string path;
	public Dictionary<string, string> args = new Dictionary<string, string>();
}

public class UniWebView : MonoBehaviour, IDescribe
{
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event LoadCompleteDelegate OnLoadComplete;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public string url;
	public bool shown { get; private set; }

	public void SetTransparentBackground(bool transparent) { }
	public void Show() { shown = true; Host.Print("webview", "show " + url); }
	public void Hide() { shown = false; Host.Print("webview", "hide"); }
	public void CleanCache() { }
	public void CleanCookie(string key) { }
	/// <summary>The load completes at once: nothing is fetched here.</summary>
	public void Load()
	{
		Host.Print("webview", "load " + url);
		OnLoadComplete?.Invoke(this, true, null);
	}
	string IDescribe.Describe() { return "webview=" + url + (shown ? "" : " (hidden)"); }
}
