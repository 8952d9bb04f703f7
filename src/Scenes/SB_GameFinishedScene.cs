/*
 * Shows the end-of-game screen: the score counting up, a sticker reward, and buttons to go to the
 * menu or the next game. Start reads the score from the scene config, picks the first enabled
 * sticker the profile hasn't collected, and records it as collected at once. IntroComplete shows
 * the sticker and switches to the score-count state. Update then raises the displayed score in
 * steps every 0.2 seconds, and it also plays a narrator prompt each time the idle timer runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using ValnoNor.Base;
using ValnoNor.Data;
using ValnoNor.Scenes;
using ValnoNor.Controls;
using ValnoNor.User;
using ValnoNor.Stickers;
using ValnoNor.Animation;
using ValnoNor.Sound;
using ValnoNor.Utils;



namespace ValnoNor.Scenes
{
	public class SB_GameFinishedScene : SB_GameScene
	{

		/// <summary>
		/// Name of the state in which Update raises the displayed score.
		/// </summary>
		public const string STATE_SCORE_COUNT = "stateScoreCount";

		protected bool _showScoreCount = true;

		protected int _score;
		protected float _scoreCount;

		protected int _scoreInt;

		protected tk2dSprite _stickerSprite;
		protected GameObject _stickerHolder;
		protected StickerDataVO _stickerDataVO;

		protected int _stickerId = -1;

		protected int _scoreDisplaySecs = 2;
		protected float _scoreIncrementAmount = 1f;

		/// <summary>
		/// The idle timer starts at 7 seconds, so the first prompt comes sooner. After each reset
		/// it runs for _idleMax, 14 seconds.
		/// </summary>
		protected float _idleCounter = 7;
		protected float _idleMax = 14;




		protected override void Start()
		{
			// This screen is left out of the scene history.
			_addSceneToHistory = false;
			_isGameEndScreen = true;
			base.Start();

			if(null!=SB_BaseScene.SCENE_CONFIG_OBJECT) {
				// The score count is switched off only by an explicit false; a missing key leaves
				// it on.
				if(null!=SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("showScoreCount") && (bool)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("showScoreCount")==false) {
					_showScoreCount = false;
				}

				if(null!=SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("score")) {
					_score = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("score");
				}
			}



			_stickerId = GetNextSticker();

				_stickerHolder = transform.Find("Panel/StickerHolder").gameObject;

				if(null!=_stickerHolder) {
					_stickerHolder.SetActive(false);

					if (_stickerId > -1)
					{
						tk2dSprite _stickerBGSprite = _stickerHolder.transform.Find("star").gameObject.GetComponent<tk2dSprite>();
						_stickerSprite = _stickerHolder.transform.Find("sticker").gameObject.GetComponent<tk2dSprite>();

						StickerManager sm = StickerManager.instance;
						_stickerDataVO = sm.GetSticker(_stickerId);

						if (_stickerDataVO.enabled == true)
						{
							warn("User has won sticker: " + _stickerDataVO.name);
							// The sticker is recorded as collected when the screen starts, before
							// it appears on screen in IntroComplete.
							sm.CollectSticker(_stickerId);

							_stickerSprite.SetSprite(_stickerDataVO.name);

							Vector2 iconSize = _stickerSprite.GetUntrimmedBounds().size;
							Vector2 bgSize = _stickerBGSprite.GetUntrimmedBounds().size;

							// The sticker is fitted to 70% of the star background's size. The
							// result is used as the local scale only when its x is 1 or less.
							bgSize.x *= 0.7f;
							bgSize.y *= 0.7f;

							Vector2 newIconSize = SB_Utils.Resize(iconSize, bgSize);

							if (newIconSize.x <= 1)
							{
								_stickerSprite.transform.localScale = newIconSize;
							}

						}
					}
				}

			_animationStates = new List<string> {
				"Intro",
				"Outro"
			};

			string[] list = { "ui_menu_btn", "ui_pause_btn" };
			_uiControls.ShowButtons(new List<string>(list));
		}

		protected void resetIdle()
		{
			_idleCounter = _idleMax;
			warn("RESET DONE");
		}

		/// <summary>
		/// Checks _stickerIDs in order and returns the first enabled id that is not in the
		/// profile's comma-separated collected list, or -1 when there is none.
		/// </summary>
		private int GetNextSticker()
		{
			StickerManager sm = StickerManager.instance;

			var collectedStickers = SB_UserProfileManager.instance.CurrentProfile.collectedStickers;

			char[] delimiterChars = {','};
			string[] stickerStrings = collectedStickers.Split(delimiterChars);

			for(int i=0; i<_stickerIDs.Length; i++) {
				int id = _stickerIDs[i];
				var sticker = sm.GetSticker(id);
				if(sticker.enabled == true) {

					bool found = false;

					for(int j=0; j<stickerStrings.Length; j++) {
						int collectedId = int.Parse(stickerStrings[j]);
						if(collectedId==id) {
							found = true;
							break;
						}
					}

					if(found==false) {
						return id;
					}
				}
			}

			return -1;
		}

		public override void IntroComplete()
		{
			base.IntroComplete();
			SetState(STATE_SCORE_COUNT);

			// _stickerSprite is set only when a sticker id was found, and the enabled check
			// repeats the one made in Start.
			if (_stickerSprite != null && _stickerDataVO.enabled == true)
			{
				_stickerHolder.SetActive(true);
				_stickerHolder.GetComponent<Animator>().Play("Intro");

				// Random.Range with ints excludes the upper bound, so rand is 1 or 2 and each
				// voice line has an even chance.
				int rand = 1 + UnityEngine.Random.Range(0, 2);

				if (rand == 1)
				{
					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_sticker");
				}
				if (rand == 2)
				{
					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_wonbuilder");
				}
			}
		}

		protected override void Init() {
			if(_showScoreCount==true) {
				// Example: a score of 45 over 2 seconds in 0.2-second steps is 2/0.2 = 10 steps,
				// so each step adds 4.5.
				_scoreIncrementAmount = _score/(_scoreDisplaySecs/updateInterval);

				timeleft = updateInterval;
			}
		}

		private float updateInterval = 0.2f;

		float accum = 0; // FPS accumulated over the interval
		int frames = 0; // Frames drawn over the interval
		float timeleft; // Left time for current interval



		protected override void OnBtnHandler(SB_Button btn, string eventType) {
			base.OnBtnHandler(btn, eventType);

			if (eventType == "MouseUp") {
				// Any button release restarts the idle prompt timer.
				resetIdle();

				switch (btn.name) {
					case "menu_btn":
					{
						LogButtonEvent("menu");
						PlayOutroAndLoad ("MainMenu", "Outro");
						break;
					}

					case "playagain_btn":
					{
						LogButtonEvent("playagain");
						// Here the replay button only sends analytics.
						SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId], "GameReplay");
						break;
					}

					case "nextgame_btn":
					{
						LogButtonEvent("nextgame");
						SB_Analytics.instance.SceneEvent("NextGame");
						PlayOutroAndLoad(GetNextGame(), "Outro");
						break;
					}

				}
			}
		}

		/// <summary>
		/// Example: for a scene named "XGame" the prefix "X" is matched against GAME_ORDER, and the
		/// next entry is returned. The loop stops before the last entry, so for the last game, or
		/// when nothing matches, the current scene name is returned.
		/// </summary>
		private string GetNextGame()
		{
			int startPos = 0;
			int len = Application.loadedLevelName.IndexOf("Game");
			if( len < 0) {
				// Without "Game" in the name, the whole name except its last character is matched.
				len = Application.loadedLevelName.Length -1;
			}

			int lastGameIndex = SB_Globals.GAME_ORDER.Length-1;
			for (int i=0; i<lastGameIndex; i++) {
				string gameNameSubStr = Application.loadedLevelName.Substring (startPos,len);
				log("SB_Globals.GAME_ORDER["+i+"]: "+SB_Globals.GAME_ORDER[i]+", Application.loadedLevelName: "+Application.loadedLevelName+", gameNameSubStr: "+gameNameSubStr);
				if(SB_Globals.GAME_ORDER[i].IndexOf(gameNameSubStr)>-1) {
					return SB_Globals.GAME_ORDER[i+1];
				}
			}

			return Application.loadedLevelName;
		}



		protected virtual void PlayIdle()
		{
			SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_donow");

			resetIdle();
		}

		protected override void Update()
		{
			base.Update();
			
			_idleCounter -= Time.deltaTime;
			// PlayIdle resets the timer, so the prompt repeats every _idleMax seconds.
			if (_idleCounter <= 0)
			{
				PlayIdle();
			}

			switch (_state)
			{
				case STATE_SCORE_COUNT:
				{
					UpdateScoreCount();
					break;
				}
			}
		}
		

		
		protected virtual void UpdateScoreCount()
		{
			timeleft -= Time.deltaTime;
			accum += Time.timeScale/Time.deltaTime;
			++frames;
		
			// Interval ended - update the score count and start new interval
			if (timeleft <= 0.0)
			{
				if (_scoreCount < _score)
				{
					// Each step adds the increment and clamps the total at _score. _scoreInt is
					// the whole-number value that is shown.
					_scoreCount += _scoreIncrementAmount;

					if (_scoreCount > _score)
					{
						_scoreCount = _score;
					}

					_scoreInt = (int)(_scoreCount);
				}

				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;
			}
		}

		protected override void OnDestroy()
		{
			_stickerSprite = null;
			base.OnDestroy ();
		}
	}

}
