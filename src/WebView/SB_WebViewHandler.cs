/*
 * Drives a UniWebView on the same object to show a promo page. Start clears the cache and cookies
 * when the stored expiry time has passed and points the view at a bundled offline page. It
 * switches to the online page with platform and locale parameters when the network is reachable,
 * loads it, then attaches handlers. Page messages with path "loadcomplete" show the view, and
 * "exitlink" opens the given url externally or passes it to OnExitLinkDelegate. Handlers are
 * detached on load failure and on destroy.
 */
using System;
using System.Collections;
using ValnoNor.Utils;
using UnityEngine;

using ValnoNor.Appstore;

namespace ValnoNor.WebView
{
    public class SB_WebViewHandler : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key holding the next cache-clear time as a DateTime string.
        /// </summary>
        private const string WEBVEW_EXPIRY_KEY = "WebviewExpiryDate";

        public delegate void ExitLinkDelegate(string url);

        public event ExitLinkDelegate OnExitLinkDelegate;

        private UniWebView _webView;

        //--------------------------------------------------------------------------
        //  PUBLIC METHODS
        //--------------------------------------------------------------------------

        void Start()
        {
            _webView = GetComponent<UniWebView>();

            _webView.SetTransparentBackground(true);
            _webView.Show();

            CacheClearCheck();

            string url = SB_Utils.GetNodeValueFromConfigXML("config/links/link", "parents_promo_webview");
            string urlOffline = SB_Utils.GetNodeValueFromConfigXML("config/links/link", "parents_promo_webview_offline");

            // The offline page is read from the Android asset folder and stays the url when there
            // is no connection.
            _webView.url = "file:///android_asset/" + urlOffline;
            
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // Appends the platform id as an integer and the locale id as query parameters.
                url = url + "?pl=" + (int)SB_Globals.PLATFORM_ID + "&loc=" + SB_Globals.LOCALE_ID;

                _webView.url = url;
            }

            Debug.LogWarning("[SB_WebViewHandler] url: " + url);

            _webView.Load();

            AddDelegates();
        }

        //--------------------------------------------------------------------------
        //  PROPERTIES
        //--------------------------------------------------------------------------

        public UniWebView WebView { get { return _webView; } }

        //--------------------------------------------------------------------------
        //  EVENT HANDLERS
        //--------------------------------------------------------------------------
        private void AddDelegates()
        {
            _webView.OnReceivedMessage += OnReceivedMessage;
            _webView.OnLoadComplete += OnLoadComplete;
            _webView.OnWebViewShouldClose += OnWebViewShouldClose;
        }

        private void RemoveDelegates()
        {
            // The null check lets OnDestroy call this even when Start never assigned the view.
            if (_webView != null)
            {
                _webView.OnReceivedMessage -= OnReceivedMessage;
                _webView.OnLoadComplete -= OnLoadComplete;
                _webView.OnWebViewShouldClose -= OnWebViewShouldClose;
            }
        }

        private void CacheClearCheck()
        {
            var cacheKey = PlayerPrefs.GetString(WEBVEW_EXPIRY_KEY);

            var today = DateTime.Now;
            // With no stored key the expiry defaults to a day ago, so the first run always clears.
            var expireTime = today.AddDays(-1f);  // Default to yesterday

            if (cacheKey.Length > 0)
            {
                // The stored string was written with DateTime.ToString and is parsed back with
                // DateTime.Parse, both in the current culture.
                expireTime = DateTime.Parse(cacheKey);
            }

            if (today > expireTime)
            {
                Debug.LogError("CacheClearCheck() Expired!");

                _webView.CleanCache();
                _webView.CleanCookie(null);
                
                // The next clear is due one day after this one.
                expireTime = today.AddDays(1f);
                Debug.LogError("CacheClearCheck() Setting new expiry date: " + expireTime.ToString());
                PlayerPrefs.SetString(WEBVEW_EXPIRY_KEY, expireTime.ToString());
            }
        }

        private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
        {
            Debug.Log("OnLoadComplete " + success);
            if (!success)
            {
                Debug.Log("Something wrong in webview loading: " + errorMessage);
                // After a failed load, the page's messages and close requests no longer reach
                // these handlers.
                RemoveDelegates();
            }
        }

        /// <summary>
        /// Coroutine that shows the view one second after it is started.
        /// </summary>
        protected virtual IEnumerator WaitThenShow()
        {
            yield return new WaitForSeconds(1f);
            _webView.Show();
            yield break;
        }

        private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
            Debug.Log(message.rawMessage);

            if (string.Equals(message.path, "loadcomplete"))
            {
                webView.Show();
            }
            else if (string.Equals(message.path, "exitlink"))
            {
                var url = message.args["url"];

                url = url.Replace("https", "https://");
                
                string awsPackageName = string.Empty;
                string SKUrl = string.Empty;
                string SKUrlCN = string.Empty;
                
                // A non-empty url is logged through LogSceneEvent and opened outside the app.
                if (url.Length > 0)
                {
                    Debug.Log("Opening URL " + url);
                    
                    LogSceneEvent("OpenLink_" + url);
                    Application.OpenURL(url);
                }
                else if (awsPackageName.Length > 0 && SKUrl.Length > 0)
                {
                    LogSceneEvent("OpenLink_NativeAppstore_" + SKUrl);
                    AppstoreGameDataVO appstoreGameData = new AppstoreGameDataVO(
                        int.Parse(awsPackageName),
                        SKUrl,
                        SKUrlCN
                    );
                    
                    AppstoreHandler.instance.openAppInStore(appstoreGameData);
                }
                else if (OnExitLinkDelegate != null)
                {
                    OnExitLinkDelegate(url);
                }

                // Every exitlink message is reported to analytics with its raw text, whichever
                // branch ran.
                SB_Analytics.instance.PromoEvent(message.rawMessage, true);
            }
        }

        public virtual string GetSceneTrackingName()
        {
            return Application.loadedLevelName;
        }

        /// <summary>
        /// Empty here; subclasses can override it to record link events.
        /// </summary>
        public virtual void LogSceneEvent(string eventName)
        {
        }

        /// <summary>
        /// Returning true lets the web view close when it asks to.
        /// </summary>
        private bool OnWebViewShouldClose(UniWebView webView)
        {
            return true;
        }

        void OnDestroy()
        {
            RemoveDelegates();

            if (_webView != null)
            {
                _webView.Hide();
                Destroy(_webView);
                _webView = null;
            }

            // Drops all subscribers, so the handler holds no references to them after destruction.
            OnExitLinkDelegate = null;
        }
    }
}
