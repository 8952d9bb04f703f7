/*
 * Builds four menu scenes on top of SB_BaseScene: a help browser, an information page, a parents'
 * hub and a code redemption screen. Each scene follows the same order: Start calls base.Start,
 * shows only the back button and picks a random decorative sprite, then Init looks up child
 * objects and fills labels from the config XML. Button presses arrive through OnBtnHandler, which
 * acts only on "MouseUp" and then loads another scene, opens a web view scene or opens an external
 * link. The redeem scene also polls an on-screen keyboard every ready frame and checks the typed
 * text against SB_Globals.PACK_CODES to unlock content packs. Each OnDestroy releases its
 * references before calling base.OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValnoNor.Base; 
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.Games.Common;
using ValnoNor.User;
using ValnoNor.Utils;
using ValnoNor.WebView;

namespace ValnoNor.Scenes
{
	// ------------------------------------------------------------
	// HELP SCENE
	// ------------------------------------------------------------

	public class SB_HelpScene : SB_BaseScene
	{
	    /// <summary>
	    /// Rows pair a game ID, taken from SB_Globals.GAME_ORDER_IDS in play order, with the
	    /// Resources path of that game's help prefab. Column 0 forms the config title key "title_"
	    /// + gameID and column 1 is passed to Resources.Load, so both columns must stay in step and
	    /// each path must exist under a Resources folder.
	    /// </summary>
	    public static string[,] HELP_PREFABS =
        {
            { SB_Globals.GAME_ORDER_IDS[0].ToString(), "Games/SameBread/SameBread_GameHelp_Prefab" },
            { SB_Globals.GAME_ORDER_IDS[1].ToString(), "Games/DanceMat/DanceMat_GameHelp_Prefab" },
            { SB_Globals.GAME_ORDER_IDS[2].ToString(), "Games/ToyTidy/ToyTidy_GameHelp_Prefab" },
            { SB_Globals.GAME_ORDER_IDS[3].ToString(), "Games/StarSymphony/StarSymphony_GameHelp_Prefab" },
            { SB_Globals.GAME_ORDER_IDS[4].ToString(), "Games/TeethClean/TeethClean_GameHelp_Prefab" },
            { SB_Globals.GAME_ORDER_IDS[5].ToString(), "Games/Dreaming/Dreaming_GameHelp_Prefab" }
        };
	    
	    /// <summary>
	    /// The help instance currently on screen; it is destroyed before the next one is created,
	    /// so at most one exists at a time.
	    /// </summary>
	    private GameObject _currentHelp;
	    /// <summary>
	    /// Starts at -1 so that the first ShowNextHelp call from Init moves it to 0 and shows the
	    /// first row.
	    /// </summary>
	    private int _helpIndex = -1;
	    private SB_TextField _titleText;


	    protected override void Start()
		{
			base.Start();
			
			// setup UI controls
			List<string> uiControlList = new List<string>{ "ui_back_btn" }; // NOTE: back button allowed (no fade)
			_uiControls.ShowButtons(uiControlList);

			// Cached here so that each CreateHelpPrefab call can replace the title text.
			_titleText = transform.Find("text/title").GetComponent<SB_TextField>();
			
			// Show random bugbies image
			int index = 1 + UnityEngine.Random.Range(0, 7);
			tk2dBaseSprite bugbies = transform.Find("bugbies").GetComponent<tk2dBaseSprite>();
			bugbies.SetSprite("bugbies_0" + index);
        }

        protected override void Init()
        {
            // Moves _helpIndex from -1 to 0, so the scene opens on the first game's help.
            ShowNextHelp();
        }

        private void ShowNextHelp()
        {
            _helpIndex++;
            // Wraps forward: with six rows, pressing next on index 5 makes it 6, which is reset to
            // 0.
            if (_helpIndex >= HELP_PREFABS.GetLength(0))
            {
                _helpIndex = 0;
            }

            CreateHelpPrefab();
        }

        private void ShowPreviousHelp()
        {
            _helpIndex--;
            // Wraps backward: pressing previous on index 0 makes it -1, which becomes GetLength(0)
            // - 1, the last row (5 with six rows).
            if (_helpIndex < 0)
            {
                _helpIndex = HELP_PREFABS.GetLength(0) - 1;
            }

            CreateHelpPrefab();
        }

        /// <summary>
        /// Replaces the title and the help content for the row at _helpIndex; the index must
        /// already be in range, which ShowNextHelp and ShowPreviousHelp ensure before calling it.
        /// </summary>
        private void CreateHelpPrefab()
        {
            // Grab GameID and prefab asset string
            string gameID = HELP_PREFABS[_helpIndex, 0];
            string prefabPath = HELP_PREFABS[_helpIndex, 1];

            // Create title
            _titleText.text = SB_Utils.GetNodeValueFromConfigXML("config/copy/help/text", "title_" + gameID, "id");

            // Setup Help GameObject holder
            GameObject helpHolder = transform.Find("help_holder").gameObject;

            // Get rid of the old clone
            if (_currentHelp != null)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old instance can
                // remain for the rest of this frame while the new one is created.
                Destroy(_currentHelp);
                _currentHelp = null;
            }

            // Grab game asset and create new help gameObject
            GameObject helpPrefab = (GameObject) Resources.Load(prefabPath, typeof (GameObject));
            // Created at the holder's world position with no rotation, then attached to the holder
            // below.
            _currentHelp = (GameObject) Instantiate(helpPrefab, helpHolder.transform.position, Quaternion.identity);

            // Set up
            _currentHelp.transform.parent = helpHolder.transform;
            // Assigning transform.parent keeps the world transform, so the scale is then set
            // explicitly to the holder's localScale.
            _currentHelp.transform.localScale = helpHolder.transform.localScale;

            // Hide the Panel background
            _currentHelp.transform.Find("bg_trans_60pc").gameObject.SetActive(false);

            //  Hide the X button
            _currentHelp.transform.Find("panel/close_btn").gameObject.SetActive(false);

            // Skip playing the intro
            Help help = _currentHelp.GetComponent<Help>();
            // Set in the same frame as Instantiate, so it is already true before Unity calls the
            // new instance's Start.
            help.skipIntro = true;
        }


        // ----------------------------------------------
        // EVENT HANDLERS
        // ----------------------------------------------

        protected override void OnBtnHandler(SB_Button btn, string eventType)
        {
            // The base handler runs first for every event, so shared behaviour such as the back
            // button still works before the button names are checked here.
            base.OnBtnHandler(btn, eventType);

            if (eventType == "MouseUp")
            {
                // Only the previous and next buttons are handled here; other names fall through
                // with no action.
                switch (btn.name)
                {
                    case "prev_btn":

                        ShowPreviousHelp();

                        break;

                    case "next_btn":

                        ShowNextHelp();

                        break;
                }
            }
        }

        protected override void OnDestroy()
        {
            // The help instance is a child of this scene's hierarchy, so only the reference is
            // cleared here.
            _currentHelp = null;
            _titleText = null;
            base.OnDestroy();
        }
	}


	// ------------------------------------------------------------
	// MORE INFO SCENE
	// ------------------------------------------------------------

	public class SB_MoreInfoScene : SB_BaseScene
	{
	    private SB_TextField _titleText;

        /// <summary>
        /// Buttons found in Init; each opens the generic web view scene with its own pair of config
        /// links.
        /// </summary>
        private SB_Button _termsBtn;
        private SB_Button _privacyBtn;
        private SB_Button _contactBtn;
        private SB_Button _disclaimerBtn;


        /// <summary>
        /// Same set-up as the help scene: only the back button is shown, and one of seven bugbies
        /// sprites is picked at random.
        /// </summary>
        protected override void Start()
		{
            base.Start();

            // setup UI controls
            List<string> uiControlList = new List<string> { "ui_back_btn" }; // NOTE: back button allowed (no fade)
            _uiControls.ShowButtons(uiControlList);

            // Show random bugbies image
            int index = 1 + UnityEngine.Random.Range(0, 7);
            tk2dBaseSprite bugbies = transform.Find("logos/bugbies").GetComponent<tk2dBaseSprite>();
            bugbies.SetSprite("bugbies_0" + index);
        }

        protected override void Init()
        {
            // Title
            _titleText = GameObject.Find("text/title").GetComponent<SB_TextField>();
            _titleText.text = SB_Utils.GetNodeValueFromConfigXML("config/copy/more_info/text", "title", "id");

            // Setup buttons
            _termsBtn = transform.Find("terms_btn").gameObject.GetComponent<SB_Button>();
            _privacyBtn = transform.Find("privacy_btn").gameObject.GetComponent<SB_Button>();
            _contactBtn = transform.Find("contact_btn").gameObject.GetComponent<SB_Button>();
            _disclaimerBtn = transform.Find("disclaimer_btn").gameObject.GetComponent<SB_Button>();

            // Set button labels
            _termsBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "terms", "id");
            _privacyBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "privacy", "id");
            _contactBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "contact", "id");
            _disclaimerBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "disclaimer", "id");
        }

		

		// ----------------------------------------------
		// EVENT HANDLERS
		// ----------------------------------------------
		
		protected override void OnBtnHandler( SB_Button btn, string eventType )
		{
			base.OnBtnHandler( btn, eventType );
			
			if( eventType == "MouseUp" )
			{
                string url = string.Empty;

                switch (btn.name)
                {
                    case "terms_btn":
                        // Every branch follows the same steps: log the button, send a scene event
                        // to analytics, then pass a name, an online URL and an offline URL from
                        // config to the "WebViewGeneric" scene.
                        LogButtonEvent("terms");
                        SB_Analytics.instance.SceneEvent("TermsBtn");

                        KeyValueObject termsData = new KeyValueObject();
                        termsData.SetKeyValue("name", "Webview_Terms");
                        termsData.SetKeyValue("url", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "moreinfo_terms", "id"));
                        termsData.SetKeyValue("url_offline", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "moreinfo_terms_offline", "id"));

                        LoadScene("WebViewGeneric", termsData, true);

                        break;

                    case "privacy_btn":
                        LogButtonEvent("privacy");
                        SB_Analytics.instance.SceneEvent("PrivacyBtn");

                        KeyValueObject privacyData = new KeyValueObject();
                        privacyData.SetKeyValue("name", "Webview_Privacy");
                        privacyData.SetKeyValue("url", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "moreinfo_privacy", "id"));
                        privacyData.SetKeyValue("url_offline", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "moreinfo_privacy_offline", "id"));

                        LoadScene("WebViewGeneric", privacyData, true);
                        break;

                    case "contact_btn":
                        LogButtonEvent("contact");
                        SB_Analytics.instance.SceneEvent("ContactBtn");

                        KeyValueObject contactData = new KeyValueObject();
                        contactData.SetKeyValue("name", "Webview_ContactUs");
                        contactData.SetKeyValue("url", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "moreinfo_contact_us", "id"));
						contactData.SetKeyValue("url_offline", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "moreinfo_contact_us_offline", "id"));
						
                        LoadScene("WebViewGeneric", contactData, true);

                        break;

                    case "disclaimer_btn":
                        LogButtonEvent("disclaimer");
                        // The analytics event name here is "PermissionBtn", not one derived from
                        // the button name, so reports list the disclaimer under that name.
                        SB_Analytics.instance.SceneEvent("PermissionBtn");

                        KeyValueObject disclaimerData = new KeyValueObject();
                        disclaimerData.SetKeyValue("name", "Webview_Disclaimer");
                        disclaimerData.SetKeyValue("url", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "moreinfo_disclaimer", "id"));
						disclaimerData.SetKeyValue("url_offline", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "moreinfo_disclaimer_offline", "id"));
						
                        LoadScene("WebViewGeneric", disclaimerData, true);

                        break;
				}

                if (url != string.Empty)
                {
                    OpenExternalLink(url);
                }
			}
		}

        /// <summary>
        /// Builds a mailto link from the config email address, subject and body and passes it to
        /// Application.OpenURL, which hands it to the platform's mail handler.
        /// </summary>
        protected void DoContactUs()
        {
            string email = SB_Utils.GetNodeValueFromConfigXML("config/links/link", "moreinfo_contact_us_email", "id");
            // Subject and body are passed through SB_Utils.EscapeString with "+" and "%20" before
            // they are placed in the query string.
            string subject = SB_Utils.EscapeString(SB_Utils.GetNodeValueFromConfigXML("config/copy/more_info/text", "contact_us_title", "id"), "+", "%20");
            string body = SB_Utils.EscapeString(SB_Utils.GetNodeValueFromConfigXML("config/copy/more_info/text", "contact_us_body", "id"), "+", "%20");
            print("DoContactUs() mailto:" + email + "?subject=" + subject + "&body=" + body);
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        } 

        protected override void OnDestroy()
        {
            if (_titleText != null)
            {
                // Destroy on a component removes only that component, not its GameObject; the
                // field is then cleared so the destroyed object is not referenced again.
                Destroy(_titleText);
                _titleText = null;
            }

            if (_termsBtn != null)
            {
                Destroy(_termsBtn);
                _termsBtn = null;
            }

            if (_privacyBtn != null)
            {
                Destroy(_privacyBtn);
                _privacyBtn = null;
            }

            if (_contactBtn != null)
            {
               Destroy(_contactBtn);
               _contactBtn = null;
            }

            if (_disclaimerBtn != null)
            {
                Destroy(_disclaimerBtn);
                _disclaimerBtn = null;
            }

            // The base class is cleaned up last, after this scene's own references.
            base.OnDestroy();
        }
    }

	
	// ------------------------------------------------------------
	// PARENTS AREA SCENE
	// ------------------------------------------------------------
	
	public class SB_ParentsAreaScene : SB_BaseScene
	{
	    // NOTE: Custom based on what buttons are visible/hidden
	    private int[] BUTTON_POSITIONS = new int[5] { -162,-81,0,81,162 };
	    private SB_TextField _titleText;
		
		/// <summary>
		/// Found by tag in Init; it stays null when no object tagged "WebView" exists.
		/// </summary>
		protected SB_WebViewHandler _webViewHandler;

        private SB_Button _redeemCodeBtn;
        private SB_Button _moreGamesBtn;
        private SB_Button _moreInfoBtn;
        private SB_Button _helpBtn;
        private SB_Button _rateAppBtn;


        protected override void Start()
		{
            // The lookup runs before base.Start, and the result is not stored in any field.
            GameObject webViewHolder = transform.Find("WebViewHolder").gameObject;

            base.Start();

            // setup UI controls
            List<string> uiControlList = new List<string> { "ui_back_btn" }; // NOTE: back button allowed (no fade)
            _uiControls.ShowButtons(uiControlList);

            // Show random bugbies image
            int index = 1 + UnityEngine.Random.Range(0, 7);
            tk2dBaseSprite bugbies = transform.Find("logos/bugbies").GetComponent<tk2dBaseSprite>();
            bugbies.SetSprite("bugbies_0" + index);
        }


        /// <summary>
        /// The title and labels come from config, then SetupButtons lays out the row, which needs
        /// all five button fields assigned first.
        /// </summary>
        protected override void Init()
        {
            // Title
            _titleText = transform.Find("text/title").GetComponent<SB_TextField>();
            _titleText.text = SB_Utils.GetNodeValueFromConfigXML("config/copy/parents/text", "title", "id");

            // Setup buttons
            _redeemCodeBtn = transform.Find("redeem_code_btn").gameObject.GetComponent<SB_Button>();
            _moreGamesBtn = transform.Find("more_games_btn").gameObject.GetComponent<SB_Button>();
            _moreInfoBtn = transform.Find("more_info_btn").gameObject.GetComponent<SB_Button>();
            _helpBtn = transform.Find("help_btn").gameObject.GetComponent<SB_Button>();
            _rateAppBtn = transform.Find("rate_app_btn").gameObject.GetComponent<SB_Button>();

            // Set button labels
            _redeemCodeBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "redeemcode", "id");
            _moreGamesBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "moregames", "id");
            _moreInfoBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "moreinfo", "id");
            _helpBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "help", "id");
            _rateAppBtn.label = SB_Utils.GetNodeValueFromConfigXML("config/buttons/button", "rateapp", "id");


            // Must run after the button lookups above, because it reads the help button's position
            // and dereferences every button field.
            SetupButtons();
            
            
            // Reset webview object
            GameObject webViewObj = GameObject.FindGameObjectWithTag("WebView");
            if (webViewObj != null)
            {
                 _webViewHandler = webViewObj.GetComponent<SB_WebViewHandler>();
            }
        }


        /// <summary>
        /// Setups the buttons
        /// </summary>
	    private void SetupButtons()
	    {
	        // Every button position set below reuses the help button's current y, so only the x
	        // changes.
	        float yPos = _helpBtn.transform.position.y;
	        // Reachability is checked once, when Init calls this, so a connection change while the
	        // scene is open does not change the layout.
	        if (Application.internetReachability != NetworkReachability.NotReachable)
	        {
                // Show REDEEM, GAMES, INFO, HELP, RATE
                _redeemCodeBtn.gameObject.SetActive(true);
                _moreGamesBtn.gameObject.SetActive(true);
                _moreInfoBtn.gameObject.SetActive(true);
                _helpBtn.gameObject.SetActive(true);
                _rateAppBtn.gameObject.SetActive(true);

                // Vector2 converts to Vector3 with z set to 0, so the redeem button's z becomes 0;
                // online it sits at -162, the leftmost of five slots.
                _redeemCodeBtn.transform.position = new Vector2(BUTTON_POSITIONS[0], yPos);
	        }
	        else
	        {
	            // Hide GAMES, RATE
                _moreGamesBtn.gameObject.SetActive(false);
                // Offline the games and rate buttons are hidden, and the redeem button moves one
                // slot right to -81.
                _rateAppBtn.gameObject.SetActive(false);

                _redeemCodeBtn.transform.position = new Vector2(BUTTON_POSITIONS[1], yPos);
            }
	    }

		
		
		// ----------------------------------------------
		// EVENT HANDLERS
		// ----------------------------------------------
		
		protected override void OnBtnHandler( SB_Button btn, string eventType )
		{
			base.OnBtnHandler( btn, eventType );
			
			if( eventType == "MouseUp" )
			{
			    // Only the rate branch sets this; the other branches change scene themselves and
			    // leave it empty, so nothing is opened below.
			    string url = string.Empty;

                switch (btn.name)
				{
                    case "redeem_code_btn":
                        LogButtonEvent("redeem");
                        SB_Analytics.instance.SceneEvent("RedeemCodeBtn");

                        // Scene changes within the app use PlayOutroAndLoad with the "Outro"
                        // animation, while the web link branch uses LoadScene with a data object.
                        PlayOutroAndLoad("RedeemCode", "Outro", null);
                        break;

                    case "more_info_btn":
                        LogButtonEvent("moreinfo");
                        SB_Analytics.instance.SceneEvent("InfoBtn");

                        PlayOutroAndLoad("MoreInfo", "Outro", null);
                        break;

                    case "more_games_btn":
                        LogButtonEvent("moregames");
                        SB_Analytics.instance.SceneEvent("MoreGamesBtn");

                        KeyValueObject data = new KeyValueObject();
                        data.SetKeyValue("name", "Webview_MoreGames");
                        data.SetKeyValue("url", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "parents_more_games", "id"));
						data.SetKeyValue("url_offline", SB_Utils.GetNodeValueFromConfigXML("config/links/link", "parents_more_games_offline", "id"));
						
                        LoadScene("WebViewGeneric", data, true);

                        break;

                    case "help_btn":
                        LogButtonEvent("help");
                        SB_Analytics.instance.SceneEvent("HelpBtn");

                        PlayOutroAndLoad("Help", "Outro", null);
                        break;

                    case "rate_app_btn":
                        LogButtonEvent("rateapp");
                        SB_Analytics.instance.SceneEvent("RateBtn");

                        // Default = iTunes
                        url = SB_Utils.GetNodeValueFromConfigXML("config/links/link", "parents_rate_app_ios", "id");

                        // Android Store
                        if (SB_Globals.PLATFORM_ID == SB_BuildPlatforms.GooglePlay)
                        {
                            url = SB_Utils.GetNodeValueFromConfigXML("config/links/link", "parents_rate_app_android", "id");
                        }

                        else if (SB_Globals.PLATFORM_ID == SB_BuildPlatforms.Amazon)
                        {
                            // Amazon Store
                             url = SB_Utils.GetNodeValueFromConfigXML("config/links/link", "parents_rate_app_android_amazon", "id");
                             // For Amazon the config value is passed through
                             // SB_Utils.ParseAmazonStoreLink before it is opened.
                             url = SB_Utils.ParseAmazonStoreLink(url);
                        }

                        else if (SB_Globals.PLATFORM_ID == SB_BuildPlatforms.Samsung)
                        {
                            // Samsung Store
                            url = SB_Utils.GetNodeValueFromConfigXML("config/links/link", "parents_rate_app_android_samsung", "id");
                        }
                        break;
				}

                // An external link opens only when a branch has set a non-empty URL, which in this
                // switch happens only for the rate button.
                if (url != string.Empty)
                {
                    log("url: " + url);
                    OpenExternalLink(url);
                }
			 }
		}


        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_titleText != null)
            {
                Destroy(_titleText);
                _titleText = null;
            }

            if (_webViewHandler != null)
            {
                // Removes the handler component that Init found by tag, not its GameObject.
                Destroy(_webViewHandler);
                _webViewHandler = null;
            }

            // The buttons are only dereferenced here, not destroyed, unlike the title and the web
            // view handler.
            _redeemCodeBtn = null;
            _moreGamesBtn = null;
            _moreInfoBtn = null;
            _helpBtn = null;
            _rateAppBtn = null;

            base.OnDestroy();
        }
	}
	

	
	// ------------------------------------------------------------
	// REDEEM CODE SCENE
	// ------------------------------------------------------------
	
	public class SB_RedeemCodeScene : SB_BaseScene
	{
	    private SB_TextField _titleText;
        /// <summary>
        /// Shows the code typed on the on-screen keyboard; it shares its space with the status
        /// message, and only one of the two is active at a time.
        /// </summary>
        private SB_TextField _codeInputText;
        private SB_TextField _statusMsgText;

        private GameObject _textInputGameObj;
        private GameObject _statusMsgGameObj;

        /// <summary>
        /// Config copy read once in Init and reused by ShowStatusMessage.
        /// </summary>
        private string _codePromptTxt;
        private string _codeIncorrectTxt;
        private string _codeCorrectTxt;
        private string _codeUsedTxt;


        private SB_Button _okButton;

        private SB_Keyboard _keyboard;
        /// <summary>
        /// This field is declared but the keyboard comparison in UpdateReady reads
        /// _codeInputText.text instead.
        /// </summary>
        private string _lastKeyboardText = String.Empty;
	    /// <summary>
	    /// Upper-cased text of the last code checked, so pressing OK again with the same text does
	    /// nothing.
	    /// </summary>
	    private string _lastTested = string.Empty;

		protected override void Start()
		{
            base.Start();
		    
            // setup UI controls
            List<string> uiControlList = new List<string> { "ui_back_btn" }; // NOTE: back button allowed (no fade)
            _uiControls.ShowButtons(uiControlList);

            // The OK button and keyboard are looked up in Start, before Init, and UpdateReady
            // depends on _keyboard being set.
            _okButton = transform.Find("ok_btn").GetComponent<SB_Button>();
            _keyboard = transform.Find("KeyboardContainer/Keyboard").GetComponent<SB_Keyboard>();


            // Show random bugbies image
            int index = 1 + UnityEngine.Random.Range(0, 7);
            tk2dBaseSprite bugbies = transform.Find("logos/bugbies").GetComponent<tk2dBaseSprite>();
            bugbies.SetSprite("bugbies_0" + index);
        }


        protected override void Init()
        {
            // Title
            _titleText = transform.Find("text/title").GetComponent<SB_TextField>();
            _titleText.text = SB_Utils.GetNodeValueFromConfigXML("config/copy/redeem/text", "title", "id");

            // Four messages for the status line: a prompt, a wrong code, a correct code and a code
            // whose pack is already unlocked.
            _codePromptTxt = SB_Utils.GetNodeValueFromConfigXML("config/copy/redeem/text", "enter_code", "id");
            _codeIncorrectTxt = SB_Utils.GetNodeValueFromConfigXML("config/copy/redeem/text", "incorrect_code", "id");
            _codeCorrectTxt = SB_Utils.GetNodeValueFromConfigXML("config/copy/redeem/text", "correct_code", "id");
            _codeUsedTxt = SB_Utils.GetNodeValueFromConfigXML("config/copy/redeem/text", "already_used", "id");

            _titleText = GameObject.Find("text/title").GetComponent<SB_TextField>();
            _textInputGameObj = GameObject.Find("input_code/text_input");
            _codeInputText = _textInputGameObj.GetComponent<SB_TextField>();

            _statusMsgGameObj = GameObject.Find("input_code/status_msg");
            _statusMsgText = _statusMsgGameObj.GetComponent<SB_TextField>();
            // The status line starts hidden so that the input text shows first.
            _statusMsgGameObj.SetActive(false);
        }

		
		
		// ----------------------------------------------
		// EVENT HANDLERS
		// ----------------------------------------------
		
		protected override void OnBtnHandler( SB_Button btn, string eventType )
		{
			base.OnBtnHandler( btn, eventType );
			
			if( eventType == "MouseUp" )
			{
                switch (btn.name)
				{
                    case "ok_btn":
                        OKBtnPressed();								
						break;
				}
			}
		}


        /// <summary>
        /// Polls the keyboard on every ready update; when its string differs from the shown text,
        /// the status message is hidden and the text is copied across. For example, after a wrong
        /// code both are set to empty, so they match and the message stays until the user types a
        /// key.
        /// </summary>
        protected override void UpdateReady()
        {
            base.UpdateReady();
            string tempString = _keyboard.GetString();

            if (tempString != _codeInputText.text)
            {
                HideStatusMessage();
                _codeInputText.text = tempString;
            }
        }
        

        // ----------------------------------------------
		// BUTTON CLICK LOGIC
		// ----------------------------------------------
        
        private void OKBtnPressed()
        {
            // Check this text isn't already the one we did
            string tempString = _codeInputText.text.ToUpper();
            // Any repeat is ignored, including retyping a code that has just failed, because
            // _lastTested keeps its value after the input is cleared.
            if (tempString == _lastTested)
			{
                return;
            }
            _lastTested = tempString;
            
            // Loop through SB_Globals PACK_CODES
            for (int i = 0; i < SB_Globals.PACK_CODES.GetLength(0); i++)
            {
                // Grab PackID and Code
                string packID = SB_Globals.PACK_CODES[i, 0];
                // Column 0 holds the pack ID as text, which int.Parse converts; column 1 holds the
                // code.
                string code = SB_Globals.PACK_CODES[i, 1].ToUpper();

                // Check against existing unlocked global pack array
                bool packUnlocked = SB_UserProfileManager.instance.PackIsUnlocked(int.Parse(packID));

                // "RESET" is checked inside the loop, so it runs on the first row, after that
                // row's unlock lookup, and clears all packs through ResetPacks before any code is
                // compared.
                if (tempString == "RESET")
                {
                    SB_UserProfileManager.instance.ResetPacks();
                    ShowStatusMessage("Packs reset");

                    return;
                }

                // Check code against input user code
                if (tempString == code)
                {
                    // Alert and do appropriate actions if needed
                    if (packUnlocked)
                    {
                        warn("CORRECT! PACK ALREADY UNLOCKED!");
                        ShowStatusMessage(_codeUsedTxt);
                    }
                    else
                    {
                        warn("CORRECT! UNLOCKING PACK");

                        // The event name is "CodeUnlock" followed by the upper-cased code.
                        SB_Analytics.instance.SceneEvent("CodeUnlock" + code);

                        // Unlock pack
                        SB_UserProfileManager.instance.UnlockPack(int.Parse(packID));

                        // Log pack unlock event
                        LogPackUnlockedEvent(int.Parse(packID));

                        // Display Success message
                        ShowStatusMessage(_codeCorrectTxt);

                        // Hide Keyboard
                        _keyboard.HideKeyboard();

                        // Change image in the unlocked content
                        tk2dBaseSprite image = transform.Find("unlocked_content/image").gameObject.GetComponent<tk2dBaseSprite>();
                        // The sprite name is built from the pack ID, so each pack in PACK_CODES
                        // needs a matching "unlock_image_" sprite.
                        image.SetSprite("unlock_image_" + packID);

                        // Show unlock panel content
                        transform.Find("unlocked_content").gameObject.SetActive(true);

                    }
                    // Stops at the first matching row, so reaching the code below means no row
                    // matched.
                    return;
                }
            }
            
            // Incorrect
            warn("INCORRECT");
            // Blank out string
            _keyboard.SetString(string.Empty);
            _codeInputText.text = string.Empty;
            // Display incorrect message
            ShowStatusMessage(_codeIncorrectTxt);
        }

        /// <summary>
        /// Hides the input text and shows msg in its place; HideStatusMessage does the reverse.
        /// </summary>
        private void ShowStatusMessage(string msg)
        {
            _textInputGameObj.SetActive(false);
            _statusMsgGameObj.SetActive(true);
            _statusMsgText.text = msg;
        }

        private void HideStatusMessage()
        {
            _textInputGameObj.SetActive(true);
            _statusMsgGameObj.SetActive(false);
            _statusMsgText.text = string.Empty;
        }


        protected override void OnDestroy()
        {
            _titleText = null;
            _codeInputText = null;
            _okButton = null;

            // The keyboard component is destroyed here; the text fields and the OK button are only
            // dereferenced.
            if (_keyboard != null)
            {
                Destroy(_keyboard);
                _keyboard = null;
            }

            base.OnDestroy();
        }
    }
}
