/*
 * Runs a timed tapping round on a dance mat. After the intro, a random set of pads lights up, and
 * each touch that lands on a lit pad clears it with a beam and a cheer. Clearing every lit pad
 * makes the characters react and lights a fresh set. Skill level, read from the scene config, sets
 * how many pads can light at once, and idle prompts play after ten quiet seconds. When the
 * 29-second timer runs out, the round stops, music and characters wind down, and the scene hands
 * gameId and skillLevel to its outro scene, while UpdateOutro fires beams on random pads until
 * StopBeams is called.
 */
using System.Collections;
using ValnoNor.Base;
using ValnoNor.Cam;
using ValnoNor.Controls;
using ValnoNor.Games.Common.Sprites;
using ValnoNor.Scenes;
using ValnoNor.Sound;
using UnityEngine;
using ValnoNor.Popups;

namespace ValnoNor.Games.DanceMat
{
	public class DanceMatGame : SB_GameScene
	{
		/// <summary>
		/// Seconds left before the next idle prompt; holding the mouse button or a successful tap
		/// restores it to _maxIdle2.
		/// </summary>
		private float _idleCount2 = 10;
		private float _maxIdle2 = 10;
		protected int _idleNum2;
		/// <summary>
		/// Number of idle prompts that PlayIdleVO cycles through; _idleNum2 wraps at this count.
		/// </summary>
		private int _idles = 3;

		private const int GSTATE_INTRO = 0;
		private const int GSTATE_PLAYING = 1;
		private const int GSTATE_COMPLETE = 2;

		/// <summary>
		/// Starts at GSTATE_INTRO (0); only GSTATE_PLAYING lets touches hit pads and the round
		/// timer run.
		/// </summary>
		private int _gameState;

		/// <summary>
		/// Pad objects in the child order of the Lights node; a pad's index here is the int stored
		/// in _lights and _lastLights.
		/// </summary>
		private ArrayList _pads = new ArrayList();
		/// <summary>
		/// Boxed pad indices lit this round and not yet tapped.
		/// </summary>
		private ArrayList _lights = new ArrayList();
		/// <summary>
		/// Pad indices lit in the previous round, kept out of the next round's choice.
		/// </summary>
		private ArrayList _lastLights = new ArrayList();
		private ArrayList _chars = new ArrayList();

		private bool _mouseDown;
		/// <summary>
		/// Seconds of play left; counted down only while playing and not paused.
		/// </summary>
		private float _gameTime = 29f;

		/// <summary>
		/// Most pads lit in one round: 1 by default, 2 for skill level 1, 3 for skill level 2.
		/// </summary>
		private int _maxLights = 1;
		private bool lowMem = false;

		/// <summary>
		/// Seconds between random beams while _beaming is true during the outro.
		/// </summary>
		private float _endGap = 0.2f;
		private bool _beaming = true;

		float _screenWidth;
		float _screenHeight;

		int _score;
		float _endCount;

		bool _fingerVO;

		/// <summary>
		/// Last roll that played a success clip, so the same roll is skipped next time; -1 means
		/// none yet.
		/// </summary>
		int _lastSuccessVO = -1;

		override protected void Start()
		{
			// A config left by a gating success replaces the scene config once and is then
			// cleared, so only the next start of this scene uses it.
			if (GameConfig.USER_SCENE_CONFIG_OBJECT != null)
			{
				SB_BaseScene.SCENE_CONFIG_OBJECT = GameConfig.USER_SCENE_CONFIG_OBJECT;
				GameConfig.USER_SCENE_CONFIG_OBJECT = null;
			}

			if (SB_BaseScene.SCENE_CONFIG_OBJECT != null)
			{
				if (SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel") != null)
				{
					_skillLevel = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel");
				}
				if (SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId") != null)
				{
					_gameId = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId");
				}
			}

			if (_skillLevel == 1)
			{
				_maxLights = 2;
			}
			else if (_skillLevel == 2)
			{
				_maxLights = 3;
			}

			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);

			// Screen extents converted to the camera's default zoom by ZoomPoint.
			_screenWidth = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.x);
			_screenHeight = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.y);

			base.Start();

			InitScene();


			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dance_help_tap", 1f);
		}
		private void InitScene()
		{
			GameObject lights = transform.Find("Game/DanceMat/Lights").gameObject;

			// Every child of the Lights node counts as a pad, and each needs a Light child with a
			// BoxCollider2D plus Beam/Beam and Beam/Sparkle children for the later lookups.
			for (int i = 0; i < lights.transform.childCount; i++)
			{
				GameObject pad = lights.transform.GetChild(i).gameObject;
				_pads.Add(pad);
			}

			_chars.Add(transform.Find("Game/Sarah").gameObject.GetComponent<DanceMatAnimatedChars>());
			_chars.Add(transform.Find("Game/Duck").gameObject.GetComponent<DanceMatAnimatedChars>());
			_chars.Add(transform.Find("Game/Jon").gameObject.GetComponent<DanceMatAnimatedChars>());

			// All lights stay off until play begins.
			LightsOff();
		}
		private float ZoomPoint(float pt)
		{
			// Scales a size measured at the current zoom to default zoom; with defaultZoom 1 and
			// ZoomFactor 2, 100 becomes 50.
			return pt * (SB_GameCamera.defaultZoom / tk2dCamera.Instance.ZoomFactor);
		}
		private void ResetIdle()
		{
			_idleCount2 = _maxIdle2;
		}
		protected virtual void PlayIdleVO()
		{
			ResetIdle();
			if (_idleNum2 == 0)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dance_in_tap", 1f);
			}
			else if (_idleNum2 == 1)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dance_in_put", 1f);
			}
			else if (_idleNum2 == 2)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dance_in_dance", 1f);
			}
			// Cycles 0, 1, 2, 0 with _idles at 3.
			_idleNum2 = (_idleNum2 + 1) % _idles;
		}
		protected void PlaySuccessVO()
		{
			// Any success delays the next idle prompt, even when the roll below plays nothing.
			ResetIdle();

			// Rolls 0 to 44; a repeat of the last played roll is dropped, and only rolls below 18
			// play a clip, so most successes stay silent.
			int vo = UnityEngine.Random.Range(0, 45);

			if (vo == _lastSuccessVO)
			{
				return;
			}

			if (vo < 18)
			{
				// Only played rolls are remembered, so a silent roll never blocks a later one.
				_lastSuccessVO = vo;
				if (vo == 0) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dance_in_moves", 1f);
				}
				else if (vo == 1) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dance_in_wonderful", 1f);
				}
				else if (vo == 2) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dance_in_amazing", 1f);
				}
				else if (vo == 3) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dance_in_keepdancing", 1f);
				}
				else if (vo == 4) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dance_in_keepgoing", 1f);
				}
				else if (vo == 5) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_dance_in_wow_03", 1f);
				}
				else if (vo == 6) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_dance_in_ooooh_02", 1f);
				}
				else if (vo == 7) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_gen_laugh1_02", 1f);
				}
				else if (vo == 8) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_gen_woo_01", 1f);
				}
				else if (vo == 9) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_gen_woohoo_01", 1f);
				}
				else if (vo == 10) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_gen_yay_03", 1f);
				}
				else if (vo == 11) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndCelebrate", 1f);
				}
				else if (vo == 12) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndMutter1", 1f);
				}
				else if (vo == 13) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack1", 1f);
				}
				else if (vo == 14) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack2", 1f);
				}
				else if (vo == 15) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack3", 1f);
				}
				else if (vo == 16) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack4", 1f);
				}
				else if (vo == 17) 
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Audio/SFX/DuckFX/SndQuack5", 1f);
				}
			}
		}

		override protected void UpdateIntroComplete()
		{
			base.UpdateIntroComplete();

			StartPlaying();
		}
		private void StartPlaying()
		{
			SetLights();

			_gameState = GSTATE_PLAYING;

			DanceMatAnimatedFlamingo fl = transform.Find("Game/Flamingo").gameObject.GetComponent<DanceMatAnimatedFlamingo>();
			fl.StartPlaying();
			SB_SoundManager.instance.PlayMusic("Audio/Music/Games/DanceMat/DanceMatInGame", 1f);
		}

		private void SetLights()
		{
			// Random.Range with ints excludes the upper bound, so this gives 1 to _maxLights.
			int lightCount = Random.Range(0, _maxLights) + 1;

			_lights.Clear();

			// Candidates are every pad not lit last round, so no pad lights twice in a row; with 4
			// pads, last round {1} and a count of 2, two of {0, 2, 3} are kept at random.
			for (int i = 0; i < _pads.Count; i++)
			{
				if (!_lastLights.Contains(i))
				{
					_lights.Add(i);
				}
			}

			// If fewer candidates remain than the count, all of them light and the round has fewer
			// pads.
			while (_lights.Count > lightCount)
			{
				_lights.RemoveAt(Random.Range(0, _lights.Count));
			}

			// Remembers this round's picks for the exclusion above.
			_lastLights.Clear();

			for (int i = 0; i < _lights.Count; i++)
			{
				_lastLights.Add((int)_lights[i]);
			}

			for (int i = 0; i < _pads.Count; i++)
			{
				GameObject pad = (GameObject)_pads[i];

				if (_lights.Contains(i))
				{
					pad.transform.Find("Light").gameObject.SetActive(true);
				}
				else
				{
					pad.transform.Find("Light").gameObject.SetActive(false);
				}
			}

			// The hint to use more fingers plays once per scene, on the first multi-pad round that
			// starts with no voice playing; if a voice is playing, it waits for a later round.
			if (_lights.Count > 1)
			{
				if (!_fingerVO && !SB_SoundManager.instance.VoicePlaying())
				{
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dance_help_finger", 1f);
					_fingerVO = true;
				}
			}
		}
		private void LightsOff()
		{
			for (int i = 0; i < _pads.Count; i++)
			{
				GameObject pad = (GameObject)_pads[i];

				pad.transform.Find("Light").gameObject.SetActive(false);
			}
		}

		private void PlayBeam(GameObject pad)
		{
			AnimatedSprite beam = pad.transform.Find("Beam/Beam").GetComponent<AnimatedSprite>();
			beam.PlayAnimation("Beam/Play");
			AnimatedSprite sparkle = pad.transform.Find("Beam/Sparkle").GetComponent<AnimatedSprite>(); 
		}

		/// <summary>
		/// Tests one touch point against every lit pad; hits are cleared, and the round refills
		/// when none remain.
		/// </summary>
		private void TestLights(Vector3 tpos)
		{
			for (int i = 0; i < _lights.Count; i++)
			{
				int padIndex = (int)_lights[i];
				GameObject pad = (GameObject)_pads[padIndex];

				BoxCollider2D lightCollider = pad.transform.Find("Light").GetComponent<BoxCollider2D>();

				// Copies the collider's depth into the point so only x and y decide whether it
				// falls in the bounds.
				tpos.z = lightCollider.transform.position.z;
				if (lightCollider.bounds.Contains(tpos))
				{
					// Removing the hit and stepping i back keeps the loop on the entry that slid
					// into this slot.
					_lights.RemoveAt(i);
					pad.transform.Find("Light").gameObject.SetActive(false);
					i--;
					PlayBeam(pad);
					PlaySuccessVO();

					// Gives 1 or 2, picking one of two beep clips.
					int snum = 1 + Random.Range(0, 2);

					SB_SoundManager.instance.PlaySound("Audio/SFX/Games/DanceMat/SndDanceMatBeep" + snum);
				}
				else
				{
					// Lit pads the touch missed flash their sparkle.
					AnimatedSprite sparkle = pad.transform.Find("Beam/Sparkle").GetComponent<AnimatedSprite>();
					sparkle.PlayAnimation("Sparkles/Play");
				}
			}

			// Clearing the last lit pad triggers character reactions and a new round in the same
			// call.
			if (_lights.Count <= 0)
			{
				Reactions();
				SetLights();
			}
		}
		private void Reactions()
		{
			for (int i = 0; i < _chars.Count; i++)
			{
				DanceMatAnimatedChars ch = (DanceMatAnimatedChars)_chars[i];
				float rnd = Random.Range(0f, 100f);

				// Each character dances with a 70 percent chance; otherwise it stops.
				if (rnd < 70)
				{
					ch.PlayDance();
				}
				else
				{
					ch.StopDance();
				}
			}
		}
		public void StopBeams()
		{
			// Ends the outro's random beams; _beaming starts true.
			_beaming = false;
		}
		override protected void UpdateOutro()
		{
			// While paused or a popup is open, the beam timer holds and the base outro update is
			// skipped too.
			if (_userPausedGame || _popupManager.CurrentPopupObject != null)
			{
				return;
			}

			if (_beaming)
			{
				_endCount -= Time.deltaTime;
				// _endCount starts at 0, so the first beam fires on the first outro frame, then
				// one every _endGap seconds.
				if (_endCount <= 0)
				{
					_endCount = _endGap;

					int padIndex = Random.Range(0, _pads.Count);
					GameObject pad = (GameObject)_pads[padIndex];

					PlayBeam(pad);
				}
			}

			base.UpdateOutro();
		}

		override protected void UpdateReady()
		{
			// The button state is tracked before the pause check so a press or release made while
			// paused is not missed.
			if (Input.GetMouseButtonDown(0))
			{
				_mouseDown = true;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				_mouseDown = false;
			}

			if (_userPausedGame || _popupManager.CurrentPopupObject != null)
			{
				return;
			}

			if (_gameState == GSTATE_PLAYING)
			{
				// Every touch that began this frame is a new press, whichever finger made it.
				for (int i = 0; i < Input.touchCount; i++)
				{
					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{
						Vector3 tpos = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);

						TestLights(tpos);
					}
				}

				_gameTime -= Time.deltaTime;
				// GameComplete sets the state to complete, so this check triggers once.
				if (_gameTime <= 0)
				{
					GameComplete();
				}
			}


			// Holding the mouse button keeps the idle prompt from firing.
			if (_mouseDown)
			{
				ResetIdle();
			}

			// Unlike the round timer, the idle countdown also runs in the intro and complete
			// states, but not while paused.
			_idleCount2 -= Time.deltaTime;
			if (_idleCount2 <= 0)
			{
				_idleCount2 = _maxIdle2;
				PlayIdleVO();
			}
		}

		private void ShowScore()
		{
		}

		/// <summary>
		/// Ends the round: music switches, lights go out, every character stops and the flamingo
		/// stops before the outro scene is requested.
		/// </summary>
		private void GameComplete()
		{
			SB_SoundManager.instance.PlayMusic("Audio/Music/Games/DanceMat/DanceMatMusic", 0.7f);
			LightsOff();
			for (int i = 0; i < _chars.Count; i++)
			{
				DanceMatAnimatedChars ch = (DanceMatAnimatedChars)_chars[i];
				float rnd = Random.Range(0f, 100f);
				ch.StopDance();
			}

			// Leaving GSTATE_PLAYING stops touch tests and the timer in UpdateReady.
			_gameState = GSTATE_COMPLETE;

			DanceMatAnimatedFlamingo fl = transform.Find("Game/Flamingo").gameObject.GetComponent<DanceMatAnimatedFlamingo>();
			fl.StopPlaying();

			EndGame();

			// The closing line is queued after EndGame, whose two queue clears would otherwise
			// drop it.
			int rand = Random.Range(0, 3);

			if (rand == 0)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dance_over_best", 1f);
			}
			else if (rand == 1)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dance_over_Excellentdancing", 1f);
			}
			else if (rand == 2)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dance_over_natural", 1f);
			}
		}

		override protected void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			if (eventType == "MouseUp")
			{
			}
		}

		private ValnoNor.Data.KeyValueObject GetKeyValueObject()
		{
			ValnoNor.Data.KeyValueObject btkObject = new ValnoNor.Data.KeyValueObject();
			btkObject.SetKeyValue("skillLevel", _skillLevel);
			btkObject.SetKeyValue("gameId", _gameId);
			return btkObject;
		}

		override protected void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
		{
			switch (eventType)
			{
				// Stores the current skill and game id so the next Start of this scene reuses
				// them.
				case "gatingSuccess":

					GameConfig.USER_SCENE_CONFIG_OBJECT = GetKeyValueObject();
					break;
			}

			base.HandleOnPopupEvent(popup, eventType);
		}
		private void EndGame()
		{
			GameOver();
			// Drops narration still playing or waiting before the outro loads.
			SB_SoundManager.instance.ClearVOQueue();
			SB_SoundManager.instance.StopAllVO();

			ValnoNor.Data.KeyValueObject config = new ValnoNor.Data.KeyValueObject();
			config.SetKeyValue("gameId", _gameId);
			config.SetKeyValue("skillLevel", _skillLevel);

			// The outro scene name is this game's GAME_ORDER entry plus "Outro"; gameId and
			// skillLevel travel in the config.
			PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId] + "Outro", "Outro", config);

			SB_SoundManager.instance.ClearVOQueue();
		}

		override protected void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
