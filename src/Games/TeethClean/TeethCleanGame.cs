/*
 * Runs the teeth-cleaning mini game as a state machine driven from UpdateReady. InitScene picks
 * the character pool and the difficulty. BringPlayerOn then walks one character in and scatters
 * crumbs over its collider. The player drags a brush, or a cloth for the last two characters, over
 * the crumbs until each one breaks off and falls away. The character then zooms out and walks off,
 * and the next one comes on until the pool is empty. The scene then ends and loads the outro.
 * _gameState, _pauseCount and the crumb list are shared across all these steps.
 */
using ValnoNor.Base;
using ValnoNor.Utils;
using ValnoNor.Sound;
using UnityEngine;
using ValnoNor.Data;
using System.Collections;
using ValnoNor.Controls;
using ValnoNor.Popups;
using ValnoNor.Cam;
using ValnoNor.Scenes;

namespace ValnoNor.Games.TeethClean
{

	public class TeethCleanGame : SB_GameScene 
	{
		/// <summary>
		/// Values for _gameState; UpdateReady steps through PLAYER_ON, ZOOM_IN, BRUSH_ON, CLEANING,
		/// BRUSH_OFF, ZOOM_OUT and PLAYER_OFF, then back to PLAYER_ON, so the numbers do not follow
		/// run order.
		/// </summary>
		const int GSTATE_INTRO = 0;
		const int GSTATE_PLAYER_ON = 1;
		const int GSTATE_ZOOM_IN = 2;
		const int GSTATE_CLEANING = 3;
		const int GSTATE_ZOOM_OUT = 4;
		const int GSTATE_PLAYER_OFF = 5;
		const int GSTATE_BRUSH_ON = 6;
		const int GSTATE_BRUSH_OFF = 7;
		/// <summary>
		/// Seconds counted down in _pauseCount: after the walk-in before zooming in, and after the
		/// brush leaves before walking out.
		/// </summary>
		const float PLAYER_ON_PAUSE = 2.0f;
		const float PLAYER_OFF_PAUSE = 2.0f;
		
		int _gameState = GSTATE_INTRO;
		protected int _idleNum2;
		/// <summary>
		/// Seconds until the help voice plays; brushing over the character, holding the mouse and
		/// the help voice itself refill it from _maxIdle2.
		/// </summary>
		float _idleCount2 = 10;
		float _maxIdle2 = 10;
		bool _mouseDown;
		ArrayList _players = new ArrayList();
		ArrayList _playersLeft = new ArrayList();

		/// <summary>
		/// One countdown shared by PLAYER_ON and ZOOM_OUT; each state sets it before use, so the
		/// starting 1.0 is replaced when BringPlayerOn sets it.
		/// </summary>
		float _pauseCount = 1.0f;
		int _maxCrumbs = 50;
		/// <summary>
		/// Copied into each new crumb's crumbLife, and InitScene overwrites it by skill level.
		/// </summary>
		float _teethToughness = 1.0f; // how many seconds it takes to crumb
		private bool lowMem;
		private float _screenWidth;
		private float _screenHeight;
		GameObject _currentPlayer;
		const int CRUMB_TYPES = 5;
		/// <summary>
		/// Live crumb clones for the current character; fallen crumbs are removed and destroyed,
		/// and an empty list ends the cleaning state.
		/// </summary>
		ArrayList _crumbs = new ArrayList();
		/// <summary>
		/// Added to sampled crumb positions and subtracted again for collider tests; nonzero only
		/// for characters 3 and 4.
		/// </summary>
		Vector2 _crumbOffset = new Vector2();
		bool _crumbsPlaced = false;
		GameObject _brush;
		/// <summary>
		/// Highest Y the brush may reach while cleaning, set in Start.
		/// </summary>
		float _screenMaxY;
		int _maxPlayers = 3;
		int _currentPlayerNum = 0;
		float _fxCounter;
		 /// <summary>
		 /// Not reset between characters, so the first encouragement comes after 5 seconds of
		 /// brushing in total, then every _encourageGap seconds.
		 /// </summary>
		 float _encourageCounter = 5;
	 float _encourageGap = 8;
		float _fxGap = 3;
		/// <summary>
		/// True while the cloth is shown instead of the brush; picks the wipe sound over the
		/// toothbrush sound.
		/// </summary>
		bool _cloth = false;
		public TeethCleanGame() 
		{
		}
		
		// Use this for initialization
		protected override void Start() 
		{					
			// A config left by a "gatingSuccess" popup event takes priority, and it is cleared so
			// it is used once only.
			if (GameConfig.USER_SCENE_CONFIG_OBJECT != null)
			{
				SCENE_CONFIG_OBJECT = GameConfig.USER_SCENE_CONFIG_OBJECT;
				GameConfig.USER_SCENE_CONFIG_OBJECT = null;
			}
			
			if (SCENE_CONFIG_OBJECT != null)
			{
				// The stored values must be boxed ints, as the casts unbox them directly.
				if (SCENE_CONFIG_OBJECT.GetValue("skillLevel") != null)
				{
					_skillLevel = (int)SCENE_CONFIG_OBJECT.GetValue("skillLevel");
				}
				
				if (SCENE_CONFIG_OBJECT.GetValue("gameId") != null)
				{
					_gameId = (int)SCENE_CONFIG_OBJECT.GetValue("gameId");
				}
			}

			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME);
			// Screen extents converted to the default zoom scale via ZoomPoint.
			_screenWidth = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.x);
			_screenHeight = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.y);
			// Example: a height of 768 gives 768/2 - 70 = 314.
			_screenMaxY = _screenHeight/2 - 70;

			base.Start();
			InitScene();
		}
		
		void InitScene()
		{              
			// Skill 0 gives 20 crumbs at 0.5 s and 3 characters, 1 gives 40 at 0.75 s and 4, and
			// any other value gives 50 at 1.0 s and 5.
			if (_skillLevel == 0)
			{
				_maxCrumbs = 20;
				_teethToughness = 0.5f;
				_maxPlayers = 3;
			}
			else if (_skillLevel == 1)
			{
				_maxCrumbs = 40;
				_teethToughness = 0.75f;
				_maxPlayers = 4;				
			}
			else
			{
				_maxCrumbs = 50;
				_teethToughness = 1.0f;
				_maxPlayers = 5;				
			}
			
			GameObject _nodePlayers = transform.Find("Game/Players").gameObject;
			
			// Every child under Game/Players is stored hidden, and its index is added to the pool
			// _playersLeft.
			for (int i = 0; i < _nodePlayers.transform.childCount; i++) 
			{			
				GameObject _player = _nodePlayers.transform.GetChild(i).gameObject;
				_players.Add(_player);
				_playersLeft.Add(i);
				_player.SetActive(false);
			}
			
			// Removes random indices until the pool holds _maxPlayers; e.g. 5 children at skill 0
			// removes 2. With fewer children than _maxPlayers the loop does not run.
			for (int i = 0; i < (_players.Count-_maxPlayers); i++)
			{
				_playersLeft.RemoveAt(UnityEngine.Random.Range(0, _playersLeft.Count));
			}
			
			_brush = transform.Find("Game/BrushHolder").gameObject;
			
		}
		
		float ZoomPoint(float pt)
		{
			// Scales by defaultZoom over the current zoom; e.g. defaultZoom 1 at ZoomFactor 2
			// halves the value.
			return pt * (SB_GameCamera.defaultZoom/tk2dCamera.Instance.ZoomFactor);
		}
		
		void ResetIdle()
		{
			_idleCount2 = _maxIdle2;
		}
		
			
		protected void PlayEncourageVO()
		{
			// The int Range excludes 9, giving 0..8; 7 and 8 both reach the final branch.
			int num = UnityEngine.Random.Range(0, 9);
			
			if (num == 0)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_teeth_in_getrid");
			}
			else if (num == 1)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_teeth_in_notquite");
			}
			else if (num == 2)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_teeth_in_keep");
			}
			else if (num == 3)
			{
				// Characters above index 2 use the cloth, so they get a different line here and in
				// case 5.
				if (_currentPlayerNum > 2)
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_teeth_in_getrid");
				}
				else
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_teeth_in_open");
				}
			}
			else if (num == 4)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_teeth_in_missed");
			}
			else if (num == 5)
			{
				if (_currentPlayerNum > 2)
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_teeth_in_shiny_01");
				}
				else
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_teeth_in_scrub");
				}
			}
			else if (num == 6)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_teeth_in_dontforget");
			}
			else
			{
				// Reached for 7 and 8, so this branch is twice as likely as any other.
				if (_currentPlayerNum == 0)
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_teeth_in_mmmff_01");
				}
				else
				{
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_teeth_in_shiny_01");
				}
			}
		}			
		
		protected virtual void PlayIdleVO()
		{
			// Refills the idle timer so the help line does not repeat every frame.
			ResetIdle();
			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_help_rub");
		}	
				 
			
		
		protected override void UpdateIntroComplete ()
		{
			base.UpdateIntroComplete();
			
			// Starts the first character as soon as the base intro finishes.
			BringPlayerOn();
		}
		
		
		void BringPlayerOn()
		{
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/General/SndWoosh", 0.4f);	
			// Tells UpdateReady to run PlaceCrumbs on the next PLAYER_ON frame, once the character
			// is active.
			_crumbsPlaced = false;
			
			// Picks a random index from the pool; the entry is removed further down so no
			// character comes twice.
			int ran = UnityEngine.Random.Range(0, _playersLeft.Count);
			_currentPlayerNum = (int)_playersLeft[ran];
			
			_currentPlayer = (GameObject)_players[_currentPlayerNum];
			
			// Characters 3 and 4 swap the brush for the cloth and close their eyes while cleaned.
			if (_currentPlayerNum > 2)
			{
				_brush.transform.Find("Brush/Brush").gameObject.SetActive(false);
				_brush.transform.Find("Brush/Cloth").gameObject.SetActive(true);				
				_cloth = true;
			}
			else
			{
				_brush.transform.Find("Brush/Brush").gameObject.SetActive(true);
				_brush.transform.Find("Brush/Cloth").gameObject.SetActive(false);	
				_cloth = false;
			}
			
			// Zero makes the cleaning sound play on the first frame the brush is over the
			// character.
			_fxCounter = 0;
			
			if (_currentPlayerNum == 3)
			{
				_crumbOffset = new Vector2(500, -228);
			}
			else if (_currentPlayerNum == 4)
			{
				_crumbOffset = new Vector2(595, -400);
			}
			else 
			{
				_crumbOffset = new Vector2(0, 0);				
			}
			
			_playersLeft.RemoveAt(ran);
			
			if (_currentPlayerNum == 0)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_sarah");
			}
			else if (_currentPlayerNum == 1)
			{				
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_scooter");
			}
			else if (_currentPlayerNum == 2)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_Jon");
			}
			else if (_currentPlayerNum == 3)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_flamingo");
			}
			else if (_currentPlayerNum == 4)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_duck");
			}
			
			// Bounding box of the collider's points, used as the range for random crumb positions.
			PolygonCollider2D col = _currentPlayer.GetComponent<PolygonCollider2D>();
			var minX = 10000f;
			var maxX = -10000f;
			var minY = 10000f;
			var maxY = -10000f;
			
			for (int i = 0; i < col.points.Length; i++)
			{
				Vector2 pt = col.points[i];
				
				if (pt.x < minX)
				{
					minX = pt.x;
				}
				
				if (pt.x > maxX)
				{
					maxX = pt.x;
				}
				
				if (pt.y < minY)
				{
					minY = pt.y;
				}
				
				if (pt.y > maxY)
				{
					maxY = pt.y;
				}
			}
			
			// Each crumb is a clone of Game/Crumb with a random sprite from Crumb_1 to Crumb_5,
			// since the int Range returns 0..4.
			for (int i = 0; i < _maxCrumbs; i++)
			{
				GameObject _crumbClone = (GameObject)Instantiate(transform.Find("Game/Crumb").gameObject);
				
				tk2dBaseSprite _crumbSprite = _crumbClone.GetComponent<tk2dBaseSprite>();
				_crumbSprite.SetSprite("Crumb_"+ (UnityEngine.Random.Range(0, CRUMB_TYPES)+1));
				
				_crumbClone.transform.position = new Vector2(UnityEngine.Random.Range(minX, maxX)+_crumbOffset.x, UnityEngine.Random.Range(minY, maxY)+_crumbOffset.y);
				// Parented after positioning, so the position set above is the one kept.
				_crumbClone.transform.parent = _currentPlayer.transform.Find("PlayArea").gameObject.transform;
				_crumbs.Add(_crumbClone);
				
				Crumb _crumb = _crumbClone.GetComponent<Crumb>();
				_crumb.velocity = new Vector2(0,0);
				// Starting at zero velocity; the crumb stays put until its life is used up.
				_crumb.crumbLife = _teethToughness;
			}
			
			_currentPlayer.SetActive(true);
			
			Animator anim = _currentPlayer.GetComponent<Animator>();
			anim.Play ("WalkIn");
			
			// The pause runs while WalkIn plays, then UpdateReady starts ZoomIn.
			_gameState = GSTATE_PLAYER_ON;
			_pauseCount = PLAYER_ON_PAUSE;
			
		}
		
		/// <summary>
		/// Moves each crumb until it lies inside the character's collider; crumbs from
		/// BringPlayerOn only lie inside its bounding box.
		/// </summary>
		void PlaceCrumbs()
		{
			PolygonCollider2D col = _currentPlayer.GetComponent<PolygonCollider2D>();
			var minX = 10000f;
			var maxX = -10000f;
			var minY = 10000f;
			var maxY = -10000f;
			
			for (int i = 0; i < col.points.Length; i++)
			{
				Vector2 pt = col.points[i];
				
				if (pt.x < minX)
				{
					minX = pt.x;
				}
				
				if (pt.x > maxX)
				{
					maxX = pt.x;
				}
				
				if (pt.y < minY)
				{
					minY = pt.y;
				}
				
				if (pt.y > maxY)
				{
					maxY = pt.y;
				}
			}
			
			
			for (int i = 0; i < _crumbs.Count; i++)
			{
				GameObject _crumbClone = (GameObject)_crumbs[i];
				
				var crumbScreenPos = new Vector2(_crumbClone.transform.position.x-_crumbOffset.x, _crumbClone.transform.position.y-_crumbOffset.y);
				
				// Keeps resampling in the bounding box, minus the offset, until the collider
				// contains the point.
				while(!col.OverlapPoint(crumbScreenPos))
				{
					_crumbClone.transform.position = new Vector2(UnityEngine.Random.Range(minX, maxX)+_crumbOffset.x, UnityEngine.Random.Range(minY, maxY)+_crumbOffset.y);
					
					crumbScreenPos = new Vector2(_crumbClone.transform.position.x-_crumbOffset.x, _crumbClone.transform.position.y-_crumbOffset.y);
				}
			}
			
			// Marks placement done so it runs once per character.
			_crumbsPlaced = true;
		}
		
		
		protected override void UpdateReady()
		{		
			// Tracks the held button only for the idle timer below.
			if(Input.GetMouseButtonDown(0))
			{
				_mouseDown = true;
			}
			else if(Input.GetMouseButtonUp(0))
			{
				_mouseDown = false;
			}
			
			// No state or idle timer advances while the game is paused or a popup is open.
			if (!_userPausedGame && _popupManager.CurrentPopupObject == null)
			{
				if (_gameState == GSTATE_PLAYER_ON)
				{
					if (!_crumbsPlaced)
					{
						PlaceCrumbs();
					}
					
					_pauseCount-= Time.deltaTime;
					if (_pauseCount <= 0)
					{
						Animator anim = _currentPlayer.GetComponent<Animator>();
						anim.Play ("ZoomIn");
						
						_gameState = GSTATE_ZOOM_IN;
					}
				}
				else if (_gameState == GSTATE_ZOOM_IN)
				{
					Animator anim = _currentPlayer.GetComponent<Animator>();
					AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
					
					// normalizedTime reaches 1 when the current animation has played through once.
					if (stateInfo.normalizedTime >= 1)
					{				
						// The brush appears under the pointer so it does not jump when cleaning
						// starts.
						Vector3 pt = Camera.main.ScreenToWorldPoint (Input.mousePosition);
						_brush.transform.position = new Vector2(pt.x, pt.y);
						Animator a = _brush.GetComponent<Animator>();
						a.Play("BrushOn");
						
						_gameState = GSTATE_BRUSH_ON;				
					}
				}
				else if (_gameState == GSTATE_ZOOM_OUT)
				{
					_pauseCount-= Time.deltaTime;
					if (_pauseCount <= 0)
					{
						Animator anim = _currentPlayer.GetComponent<Animator>();
						anim.Play ("WalkOut");
						
						_gameState = GSTATE_PLAYER_OFF;
					}
				}
				else if (_gameState == GSTATE_PLAYER_OFF)
				{
					Animator anim = _currentPlayer.GetComponent<Animator>();
					AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
					
					if (stateInfo.normalizedTime >= 1)
					{
						if (_playersLeft.Count > 0)
						{
							BringPlayerOn();
						}
						else
						{
							GameComplete();
						}
					}
				}
				else if (_gameState == GSTATE_BRUSH_OFF)
				{
					Animator anim = _brush.GetComponent<Animator>();
					AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
					
					if (stateInfo.normalizedTime >= 1)
					{
						Animator anim2 = _currentPlayer.GetComponent<Animator>();
						anim2.Play ("ZoomOut");
						_gameState = GSTATE_ZOOM_OUT;
						// Starts the 2 s wait before WalkOut.
						_pauseCount = PLAYER_OFF_PAUSE;
					}
				}
				else if (_gameState == GSTATE_BRUSH_ON)
				{
					Animator anim = _brush.GetComponent<Animator>();
					AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
					
					if (stateInfo.normalizedTime >= 1)
					{
						_gameState = GSTATE_CLEANING;
					}
				}
				else if (_gameState == GSTATE_CLEANING)
				{
					// The brush follows the pointer while cleaning.
					Vector3 pt = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					
					float brushY = pt.y;
					
					// Clamps only the brush position; the hit tests below still use the unclamped
					// point.
					if (pt.y > _screenMaxY)
					{
						brushY = _screenMaxY;
					}
					
					_brush.transform.position = new Vector2(pt.x, brushY);		
					
					
					tk2dSpriteAnimator _brushAnimator = _brush.transform.Find("Brush/Brush").gameObject.GetComponent<tk2dSpriteAnimator>();
					
					PolygonCollider2D col = _currentPlayer.GetComponent<PolygonCollider2D>();
				
					if (col.OverlapPoint(new Vector2(pt.x, pt.y)))
					{
						_brushAnimator.Play ("Brush/Brushing");
						if (_currentPlayerNum > 2)
						{
							TeethCleanEye _eye1 = _currentPlayer.transform.Find("PlayArea/Eye1").gameObject.GetComponent<TeethCleanEye>();
							_eye1.CloseEyes ();
							TeethCleanEye _eye2 = _currentPlayer.transform.Find("PlayArea/Eye2").gameObject.GetComponent<TeethCleanEye>();
							_eye2.CloseEyes ();
						}		
						
						// Scrubbing counts as activity, so the help voice stays quiet.
						ResetIdle();					
			
						_encourageCounter-= Time.deltaTime;
						if (_encourageCounter <= 0)
						{
							_encourageCounter = _encourageGap;
							
							PlayEncourageVO();
						}
						
						// A cleaning sound plays at most every _fxGap seconds (3) while scrubbing.
						_fxCounter-= Time.deltaTime;
						if (_fxCounter <= 0)
						{
							_fxCounter = _fxGap;
							
							if (_cloth)
							{
								SB_SoundManager.instance.PlaySound("Audio/SFX/Games/TeethClean/SndWipe", 0.6f);
							}
							else
							{
								SB_SoundManager.instance.PlaySound("Audio/SFX/Games/TeethClean/SndToothBrush", 0.6f);
							}
						}
					}
					else
					{
						_brushAnimator.Play ("Brush/Idle");
						
						if (_currentPlayerNum > 2)
						{
							TeethCleanEye _eye1 = _currentPlayer.transform.Find("PlayArea/Eye1").gameObject.GetComponent<TeethCleanEye>();
							_eye1.OpenEyes ();
							TeethCleanEye _eye2 = _currentPlayer.transform.Find("PlayArea/Eye2").gameObject.GetComponent<TeethCleanEye>();
							_eye2.OpenEyes ();
						}					
					}
					
					// A crumb breaks off after crumbLife seconds under the brush's box collider,
					// then falls until removed.
					BoxCollider2D _brushCollider = _brush.GetComponent<BoxCollider2D>();
					for (int i = 0; i < _crumbs.Count; i++)
					{
						GameObject _crumbClone = (GameObject)_crumbs[i];
						Crumb _crumb = _crumbClone.GetComponent<Crumb>();
						
						if (_crumb.crumbLife > 0)
						{						
							if (_brushCollider.OverlapPoint(_crumb.gameObject.transform.position))
							{
								// Time only runs down while the crumb is under the brush; moving
								// away keeps the remaining life.
								_crumb.crumbLife-= Time.deltaTime;
								if (_crumb.crumbLife <= 0)
								{
									// Launch speed: up to 50 sideways and 100 to 150 up per
									// second.
									float dx = UnityEngine.Random.Range(-50f, 50f);
									float dy = UnityEngine.Random.Range(100f, 150f);
									_crumb.velocity = new Vector2(dx, dy);
								}
							}
						}
						else
						{						
							// Gravity of 300 per second squared; e.g. dy 150 rises for 0.5 s
							// before falling.
							_crumb.velocity = new Vector2(_crumb.velocity.x, _crumb.velocity.y-(Time.deltaTime*300));
							_crumb.gameObject.transform.position = new Vector2(_crumb.gameObject.transform.position.x+(Time.deltaTime*_crumb.velocity.x), _crumb.gameObject.transform.position.y+(Time.deltaTime*_crumb.velocity.y));
							
							if (_crumb.gameObject.transform.position.y < -400)
							{
								// Stepping i back keeps the next crumb from being skipped after
								// the removal.
								_crumbs.RemoveAt(i);
								i--;
								Destroy(_crumbClone);
							}
						}
					}
					
					// The character is done only when every crumb has fallen below -400 and been
					// destroyed.
					if (_crumbs.Count <= 0)
					{
						//Play anim						
						tk2dSpriteAnimator _sparkle = _currentPlayer.transform.Find("PlayArea/Sparkle").gameObject.GetComponent<tk2dSpriteAnimator>();
						_sparkle.Play("Sparkle/Play");
						
 						// Range(0, 2) gives 0 or 1, so SndTing1 or SndTing2 plays.
 						SB_SoundManager.instance.PlaySound("Audio/SFX/Games/TeethClean/SndTing" + (1+UnityEngine.Random.Range(0, 2)), 0.8f);						
						
						_brushAnimator.Play("Brush/Idle");
						
						Animator anim = _brush.GetComponent<Animator>();
						anim.Play("BrushOff");
						_gameState = GSTATE_BRUSH_OFF;
						
						if (_currentPlayerNum > 2)
						{
							TeethCleanEye _eye1 = _currentPlayer.transform.Find("PlayArea/Eye1").gameObject.GetComponent<TeethCleanEye>();
							_eye1.OpenEyes ();
							TeethCleanEye _eye2 = _currentPlayer.transform.Find("PlayArea/Eye2").gameObject.GetComponent<TeethCleanEye>();
							_eye2.OpenEyes ();
						}
						
						PlayCompleteVO();
					}
				}
			
				// Holding the mouse anywhere also keeps the help voice quiet.
				if(_mouseDown)
				{
					ResetIdle();
				}
				
				_idleCount2 -= Time.deltaTime;
				if (_idleCount2 <= 0)
				{
					_idleCount2 = _maxIdle2;
				
					PlayIdleVO();
				}
			}
			
		}
		
		void PlayCompleteVO()
		{
			if (_currentPlayerNum == 0)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_whatclean", 1.0f);
			}
			else if (_currentPlayerNum == 1)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_allclean", 1.0f);
			}
			else if (_currentPlayerNum == 2)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_alldone", 1.0f);
			}
			else if (_currentPlayerNum == 3)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_beak", 1.0f);
			}
			else if (_currentPlayerNum == 4)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_in_smile", 1.0f);
			}
			
		}
		
		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
		}
		
		/// <summary>
		/// Packs the skill level and game id in the form Start reads back.
		/// </summary>
		KeyValueObject GetKeyValueObject()
		{
			KeyValueObject kvo = new KeyValueObject();
			kvo.SetKeyValue("skillLevel", _skillLevel);
			kvo.SetKeyValue("gameId", _gameId);
			
			return kvo;
		}
		
		protected override void HandleOnPopupEvent (SB_BasePopup popup, string eventType)
		{
			switch (eventType) {
			// After a successful gate, the current settings are saved so the next Start uses them.
			case "gatingSuccess":
			
				GameConfig.USER_SCENE_CONFIG_OBJECT = GetKeyValueObject();
				
				break;
			}
			
			base.HandleOnPopupEvent (popup, eventType);
		}
		
		void GameComplete()
		{
			EndGame();
		}
		
		/// <summary>
		/// Stops all queued and playing voice lines before loading the outro.
		/// </summary>
		void EndGame()
		{
			GameOver();
			
			SB_SoundManager.instance.ClearVOQueue();
			SB_SoundManager.instance.StopAllVO();
			
			KeyValueObject kvo = new KeyValueObject();
			kvo.SetKeyValue("gameId", _gameId);
			kvo.SetKeyValue("skillLevel", _skillLevel);
			
			// The outro scene name is the GAME_ORDER entry for this game id plus "Outro".
			PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId]+"Outro", "Outro", kvo);
		}
		
		protected override void OnDestroy() 
		{		
			base.OnDestroy();
		}
	}
}
