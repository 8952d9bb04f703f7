/*
 * Main menu scene. It pulses the game buttons one at a time, starting at the first unplayed game.
 * After a period with no input it plays a spoken hint. A click on a button's polygon hit area
 * opens that game's intro. Clock hands are driven from system time, with a tick sound each second.
 * Start trims scene history and finds the clock hands. IntroComplete counts the buttons and picks
 * where pulsing starts. UpdateReady runs the idle timer, the pulses and click testing every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ValnoNor.Controls;
using ValnoNor.History;
using ValnoNor.Base;
using ValnoNor.Games.Common.VO;
using ValnoNor.Sound;
using ValnoNor.User;
using ValnoNor.Popups;

namespace ValnoNor.Scenes{
	public class SB_MainMenuScene : SB_BaseScene
	{
		private int _idleNum = 0;
		/// <summary>
		/// Seconds left before the idle hint; it is refilled from _idleMax on any input.
		/// </summary>
		private float _idleCounter = 15;
		private float _idleMax = 15;
		/// <summary>
		/// The default is replaced by the child count of "Buttons" in IntroComplete and serves as
		/// the wrap for the pulse index.
		/// </summary>
		private int _maxOptions = 6;
		private float _pulseIntervalFast = 0.5f;
		private float _pulseIntervalSlow = 3;
		/// <summary>
		/// The first pulse comes 1 second after UpdateReady starts ticking.
		/// </summary>
		private float _pulseTimer = 1;
		
		private GameObject _secondHand;
		private GameObject _minuteHand;
		private GameObject _hourHand;
		
		private int _lastSecond = -1;
		
		/// <summary>
		/// Fast pulses still to play. It is set to the button count, so the first full round is
		/// fast.
		/// </summary>
		private int _initialPulses;
		
		private int _currentPulse;
		
		private bool _firstTime;
		
		protected override void Start()
		{
			if (SCENE_CONFIG_OBJECT != null){
				// Any non-null "firstTime" value counts as first time, whatever its content.
				if (SCENE_CONFIG_OBJECT.GetValue("firstTime") != null) {
					_firstTime = true;
				}
			}
			
			// This pops entries until this scene is on top of history. For example, [Title, Menu,
			// GameX] with current scene Menu loses GameX. If this scene is not in history at all,
			// nothing is removed.
			while (SB_SceneHistory.instance.ContainsScene(Application.loadedLevelName) && SB_SceneHistory.instance.GetCurrentItem(false) != Application.loadedLevelName){
				SB_SceneHistory.instance.RemoveLastItem();
			}
			
			warn ("MENU START");
			_idleCounter = _idleMax;
			base.Start();
			
			_uiControls.ShowButtons(new List<string>(
					new string[] {
				"ui_back_btn",
				"SB_SoundToggleControls",
				"ui_parents_area_btn"
			})
			);
				
			_secondHand = transform.Find("ClockFace/Seconds").gameObject;
			_minuteHand = transform.Find("ClockFace/Minutes").gameObject;
			_hourHand = transform.Find("ClockFace/Hours").gameObject;
			
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/MenuMusic", 0.7f);
		}
		
		protected override void Init (){
			// First visits queue two greeting lines; later visits play a single one.
			if (_firstTime) {
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_menu_play", 1.0f);
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_menu_whatfirst", 1.0f);
			} else {
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_menu_whatnow", 1.0f);
			}
		}
		
		public override void IntroComplete()
		{
			base.IntroComplete();
			
			GameObject _buttonHolder = transform.Find ("Buttons").gameObject;
			// The button count sets both the pulse wrap and the number of fast initial pulses.
			_maxOptions = _buttonHolder.transform.childCount;		
			
			_initialPulses = _maxOptions;
			SetFirstUnplayedGame();
		}
		
		private void SetFirstUnplayedGame()
		{
			_currentPulse = 0;
			
			GameDataVO[] gd = SB_UserProfileManager.instance.CurrentProfile.gameData;
			
			// Games are checked in GAME_ORDER_IDS order, and the first one whose profile entry is
			// unplayed wins. Setting i to Length after the break ends the outer loop too. If every
			// game has been played, pulsing starts at 0. The index i is used as a child index of
			// "Buttons", so the button order must match this order.
			for (int i=0;i < SB_Globals.GAME_ORDER_IDS.Length;i++)
			{
				foreach (GameDataVO g in gd)
				{
					if (g.id == SB_Globals.GAME_ORDER_IDS[i] && !g.hasBeenPlayed)
					{
						Debug.LogError ("*** Found unplayed game: "+g.name);
						_currentPulse = i;
						i = SB_Globals.GAME_ORDER_IDS.Length;
						break;
					}
				}
			}
		}
		
		private void OnUnplayedBtnHandler(SB_Button btn, string eventType)
		{
			if (eventType == "MouseOut")
			{
				btn.PlayAnimation("Pulsate");
			}
		}
		
		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			// The base handler runs first, and any button event resets the idle timer.
			base.OnBtnHandler(btn, eventType);
			resetIdle();
			
			if (eventType == "MouseUp"){
				
				SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1", 1f);
				
				switch (btn.name){
				case "ui_back_btn":
					SB_SceneHistory.instance.Reset();
					PlayOutroAndLoad("ProfileSelection", "Outro", null);
					break;
				case "ui_parents_area_btn":
					ShowPopup(SB_PopupType.PARENTS_GATE);
					break;
				}
			}
		}
		
		private void resetIdle(){
			_idleCounter = _idleMax;
		}
		
		
		protected override void Update()
		{
			DisplayTime();
			
			base.Update ();
		}
		
		protected override void UpdateReady()
		{
			base.UpdateReady();
			
			_idleCounter -= Time.deltaTime;
			// After firing, the counter is refilled, so the hint repeats every 15 seconds while
			// there is no input.
			if (_idleCounter <= 0)
			{
				resetIdle();
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_menu_tapclock", 1.0f);
			}
			
			_pulseTimer -= Time.deltaTime;
			if (_pulseTimer <= 0)
			{
				GameObject _buttonHolder = transform.Find ("Buttons").gameObject;
				GameObject _button = _buttonHolder.transform.GetChild(_currentPulse).gameObject;
				Animator _buttonAnimator = _button.GetComponent<Animator>();
				// Layer -1 with time 0 restarts "Pulse" from its start even if it is already
				// playing.
				_buttonAnimator.Play("Pulse", -1, 0);
				
				_currentPulse = (_currentPulse + 1) % _maxOptions;
				
				// With 6 buttons, pulses 1 to 5 are each followed by a 0.5 s wait. The 6th brings
				// _initialPulses to 0 and switches to the 3 s interval for every later pulse.
				if (_initialPulses >0)
				{
					_initialPulses--;
					if (_initialPulses == 0)
					{
						_pulseTimer = _pulseIntervalSlow;
					}
					else
					{
						_pulseTimer = _pulseIntervalFast;	
					}
				}
				else
				{
					_pulseTimer = _pulseIntervalSlow;	
				}
			}
			
			// Clicks are ignored while a popup is showing, so taps on the popup do not reach
			// buttons behind it.
			if (Input.GetMouseButtonUp(0) && !_popupManager.PopupIsShowing){
				Vector3 _mPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				MenuPress(_mPos);
				resetIdle();
			}
		}
		
		private void MenuPress(Vector3 mpos){
			GameObject _buttonHolder = transform.Find ("Buttons").gameObject;
			int _buttonCount = _buttonHolder.transform.childCount;
			for (int i=0; i < _buttonCount; i ++ ){
				GameObject _button = _buttonHolder.transform.GetChild(i).gameObject;
				PolygonCollider2D _hitArea = _button.transform.Find("Back").gameObject.GetComponent<PolygonCollider2D>();
				// The z value is matched to the hit area, but OverlapPoint only tests x and y.
				// Child i maps to GAME_ORDER[i], and that name plus "Intro" is the scene loaded.
				mpos.z = _hitArea.transform.position.z;
				if( _hitArea.OverlapPoint(new Vector2(mpos.x, mpos.y)) ) {
					SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1", 1f);
					PlayOutroAndLoad(SB_Globals.GAME_ORDER[i]+"Intro", "Outro", null);
				}
			}
		}
		
		private void DisplayTime()
		{
			float seconds = DateTime.Now.Second;
			// Subtracting from 360 turns the z rotation clockwise. For example, 15 seconds gives
			// 270 degrees, pointing the hand at 3 o'clock.
			float secondsAngle = 360.0f - (seconds / 60.0f) * 360.0f;
			_secondHand.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, secondsAngle));
			
			// _lastSecond starts at -1, so the first frame ticks. After that, one tick plays per
			// change of the second.
			if (_lastSecond != seconds)
			{
				SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton2", 0.3f);
				_lastSecond = (int)seconds;
			}
			
			float minutes = DateTime.Now.Minute;
			float minutesAngle = 360.0f - (minutes / 60.0f) * 360.0f;
			_minuteHand.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, minutesAngle));
			
			float hours = DateTime.Now.Hour;
			// The hour hand moves 30 degrees per hour plus a share for minutes. At 15:30 that is
			// 450 + 15 = 465, so the angle is -105, the same pose as 255 degrees for 3:30.
			float hoursAngle = 360.0f - ((hours / 12.0f) * 360.0f + (minutes / 60.0f) * 30.0f);
			_hourHand.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, hoursAngle));
		}
		
		protected override void HandleOnPopupEvent (SB_BasePopup popup, string eventType)
		{
			base.HandleOnPopupEvent (popup, eventType);
			switch (eventType) {
			case "gatingSuccess":
				LoadScene("ParentsArea");
				break;
			}
		}
		
		protected override void StartLoadingNextScene()
		{
			// Queued voice is cleared and the "Loader" child is shown before the base starts
			// loading.
			SB_SoundManager.instance.ClearVOQueue();
			GameObject _loader = transform.Find("Loader").gameObject;
			_loader.SetActive(true);
			base.StartLoadingNextScene();
		}
		protected override void OnDestroy ()
		{
			// The "Loader" child is destroyed along with the scene.
			Destroy(transform.Find("Loader").gameObject);
			base.OnDestroy ();
		}
	}
}
