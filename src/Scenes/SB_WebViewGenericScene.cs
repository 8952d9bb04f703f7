using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Base;

namespace ValnoNor.Scenes
{
	/// <summary>
	/// A web page named by the scene before: its "url", or its bundled "url_offline" page when there is no
	/// internet. Back returns.
	/// </summary>
	public class SB_WebViewGenericScene : SB_BaseScene
	{
		protected override void Start()
		{
			base.Start();
			_uiControls.ShowButtons(new List<string> { "ui_back_btn" });

			UniWebView webView = GetComponent<UniWebView>();
			webView.url = (string)SCENE_CONFIG_OBJECT.GetValue("url");
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				webView.url = "file:///android_asset/" + SCENE_CONFIG_OBJECT.GetValue("url_offline");
			}
			webView.Load();
			webView.Show();
		}
	}
}
