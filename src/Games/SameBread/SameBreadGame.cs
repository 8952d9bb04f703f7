/*
 * Runs a two-sided card-matching round: each player's side is dealt a random card in turn, and a
 * tap while the two newest cards match scores a point. The game then plays an animation, clears
 * the cards and deals again until one side reaches the target score. Start reads the settings
 * passed in from the previous scene and sets the difficulty before the first deal, which
 * UpdateIntroComplete starts. After that, UpdateReady moves a small state value between dealing,
 * playing and scoring on each frame. In single-player mode a computer flamingo can take a match
 * the player misses, and it scores on player index 1.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using ValnoNor.Base;
using ValnoNor.Scenes;
using ValnoNor.Sound;
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.Popups;
using ValnoNor.Games.SameBread;
using ValnoNor.Cam;
using ValnoNor.Utils;

namespace ValnoNor.Games.SameBread
{
	public class SameBreadGame : SB_GameScene
	{
		/// <summary>
		/// Values for _gameState; UpdateReady only acts on DEALING, PLAYING and SCORING, and INTRO
		/// is the default of zero.
		/// </summary>
		private const int GSTATE_INTRO      = 0;
		private const int GSTATE_DEALING    = 1;
		private const int GSTATE_PLAYING    = 2;
		private const int GSTATE_SCORING    = 3;

		/// <summary>
		/// Seconds a side is locked out of scoring after tapping when there is no match.
		/// </summary>
		private const float SPAM_GAP        = 4;


		private int _gameState;

		/// <summary>
		/// Index of the next idle line in PlayIdleVO; it starts at a random value so that sessions
		/// open on different lines.
		/// </summary>
		protected int _idleNum2;
		/// <summary>
		/// Seconds left until an idle prompt plays; it is reset to _maxIdle2 on any tap or voice
		/// line.
		/// </summary>
		private float _idleCount2 = 5;
		private float _maxIdle2 = 5;
		private int _idles = 6;
		private bool _mouseDown;
		private bool lowMem;

		/// <summary>
		/// Upper bound for the random roll in PlayMatchVO; only rolls 0 to 4 play a line, so a
		/// larger value makes the match callout rarer.
		/// </summary>
		private int _matchVOMax = 5;
		private int _maxCards = 5;
		private int _maxPlayers = 2;

		private float _screenWidth;
		private float _screenHeight;
		
		private int _currentPlayer;
		private int _currentCard;
		private Animator _cardAnim;
		private bool _match;
		private float _nextDeal;
		private ArrayList _cards = new ArrayList();

		/// <summary>
		/// The card index last dealt to each player; a match is when both entries are equal, so
		/// they start as -1 and -2, which never equal each other or any real card from 0 to 9.
		/// </summary>
		private int[] _cardNums = new int[2];
		private int _cardTypes = 10;

		private bool _multiPlayer;
		private float _dealSpeed = 1f;
		/// <summary>
		/// Deals left before PlayCard forces a match; _nextMatchCount keeps the value it is reset
		/// to.
		/// </summary>
		private int _nextMatch = 5;
		private int _nextMatchCount = 5;
		/// <summary>
		/// Per-side lockout timers in seconds; index 1 is the left or single player and index 2 is
		/// the right player.
		/// </summary>
		private float _spamStop1;
		private float _spamStop2;

		/// <summary>
		/// Percent chance, compared against Random.Range(0, 100), that the flamingo takes a pending
		/// match in single-player mode.
		/// </summary>
		private float _flamingoChance = 75f;
		private int[] _scores = new int[2];
		/// <summary>
		/// Seconds to wait after the score animation before the next round can start.
		/// </summary>
		private float _scoreTime = .1f;
		private float _scoreTimeMax = .1f;
		private int _maxScore = 5;

		private float _screenUIY;
		private float _screenUIX;
		private int _lastSort = 30;

		protected override void Start ()
		{
			// Settings handed over through GameConfig are moved into the scene config and cleared,
			// so they are used only once.
			if(GameConfig.USER_SCENE_CONFIG_OBJECT != null)
			{
				SB_BaseScene.SCENE_CONFIG_OBJECT = GameConfig.USER_SCENE_CONFIG_OBJECT;
				GameConfig.USER_SCENE_CONFIG_OBJECT = null;
			}
			
			if(SB_BaseScene.SCENE_CONFIG_OBJECT != null)
			{
				if(SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel") != null)
				{
					_skillLevel = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel");
				}

				if(SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId") != null)
				{
					_gameId = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId");
				}

				// Only the presence of the "multi" key is checked, so any stored value turns on
				// two-player mode.
				if(SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("multi") != null)
				{

					_multiPlayer = true;
				}
			}

			_idleNum2 = UnityEngine.Random.Range(0, _idles);
			
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME
			                                  , string.Empty, string.Empty);

			_screenWidth 	= ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.x);
			_screenHeight 	= ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.y);
			
			// Half-extents of the screen inset by 70 units; InBounds uses them to reject taps in
			// the top corners.
			_screenUIX 		= _screenWidth/2 - 70;
			_screenUIY 		= _screenHeight/2 - 70;
			
			base.Start();

			SetDifficulty();
			InitScene();
			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_same_help_pictures", 1f);
			if(_multiPlayer)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_help_tapyourside", 1f);
			}
			else
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_help_tapscreen", 1f);
			}
		}

		/// <summary>
		/// Skill levels other than 0, 1 and 2 keep the field defaults (deal speed 1, five deals to
		/// a forced match, match callout bound 5). In two-player mode the skill level is ignored,
		/// and the match callout bound of 40 makes it play on one roll in eight.
		/// </summary>
		private void SetDifficulty()
		{

			if (!_multiPlayer) 
			{
				if (_skillLevel == 0) {
					_dealSpeed = 1.5f;
					_nextMatch = 5;
					_matchVOMax = 5;
				} else if (_skillLevel == 1) {
					_dealSpeed = 1.2f;
					_nextMatch = 7;
					_matchVOMax = 12;
				} else if (_skillLevel == 2) {
					_dealSpeed = 1f;
					_nextMatch = 8;
					_matchVOMax = 20;
				}

				transform.Find ("Game/Multiplayer").gameObject.SetActive (false);

			} 
			else 
			{
				_dealSpeed = 1f;
				_nextMatch = 8;
				_matchVOMax = 40;
				tk2dBaseSprite scoreBox = transform.Find("Game/Scores/Score1").gameObject.GetComponent<tk2dBaseSprite>();
				scoreBox.SetSprite ("counter_box_orange");
			}
			// This must run after _nextMatch is set, because PlayCard restores _nextMatch from
			// this value after each match.
			_nextMatchCount = _nextMatch;
		}

		/// <summary>
		/// Makes one card list per player, then sets non-matching card values and zero scores. It
		/// is called only once, since a second call would add more lists to _cards.
		/// </summary>
		private void InitScene()
		{
			for (int i=0;i<_maxPlayers;i++) {
				ArrayList pCards = new ArrayList ();
				_cards.Add (pCards);
			}
			_cardNums [0] = -1;
			_cardNums [1] = -2;

			_scores [0] = 0;
			_scores [1] = 0;	
		}

		/// <summary>
		/// Converts a size at the current camera zoom to the default zoom; for example, with
		/// defaultZoom 1 and ZoomFactor 2, a size of 1024 becomes 512.
		/// </summary>
		private float ZoomPoint(float pt)
		{
			return pt * (SB_GameCamera.defaultZoom/tk2dCamera.Instance.ZoomFactor);
		}

		private void ResetIdle()
		{
			_idleCount2 = _maxIdle2;
		}

		protected virtual void PlayIdleVO()
		{
			// Steps through the six idle lines in order from the random start index and wraps with
			// the modulo, so each line plays before any repeats.
			ResetIdle();
			if(_idleNum2 == 0)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_whatcard", 1.0f);
			}
			else if(_idleNum2 == 1)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_here", 1.0f);
			}
			else if(_idleNum2 == 2)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_get", 1.0f);
			}
			else if(_idleNum2 == 3)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_watch", 1.0f);
			}
			else if(_idleNum2 == 4)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_nice", 1.0f);
			}
			else if(_idleNum2 == 5)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_next", 1.0f);
			}

			_idleNum2 = (_idleNum2+1)%_idles;
		}

		protected virtual void PlayMatchVO()
		{
			ResetIdle();
			// With a bound of 5 (skill 0) every match gets a callout; with 20 (skill 2) only a
			// quarter of them do.
			int rnd = UnityEngine.Random.Range(0, _matchVOMax);
			if(rnd == 0)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_those", 1.0f);
			}
			else if(rnd == 1)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_thats", 1.0f);
			}
			else if(rnd == 2)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_same", 1.0f);
			}
			else if(rnd == 3)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_samebread", 1.0f);
			}
			else if(rnd == 4)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Mira/vo_same_in_match_01", 1.0f);
			}

		}

		/// <summary>
		/// Queues a random praise line. When duck is true, outcomes 4 to 7 play quack effects
		/// instead of the voice lines; the right-hand player's wins pass true.
		/// </summary>
		protected void PlaySuccessVO(bool duck = false)
		{
			ResetIdle();
			int rnd = UnityEngine.Random.Range(0, 8);
			if(rnd == 0)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_in_good", 1f);
			}
			else if(rnd == 1)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_in_great", 1f);
			}
			else if(rnd == 2)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_in_well", 1f);
			}
			else if(rnd == 3)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_in_yougot", 1f);
			}
			else if(rnd == 4)
			{
				if (duck)
				{
					SB_SoundManager.instance.PlayVoiceQueued("Audio/SFX/DuckFX/SndQuack1", 1f);

				}
				else
				{
					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Mira/vo_same_in_good_01", 1f);
				}
				
			}
			else if(rnd == 5)
			{
				if (duck)
				{
					SB_SoundManager.instance.PlayVoiceQueued("Audio/SFX/DuckFX/SndQuack2", 1f);

				}
				else
				{

					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Mira/vo_same_in_great_01", 1f);
				}
				
			}
			else if(rnd == 6)
			{
				if (duck)
				{
					SB_SoundManager.instance.PlayVoiceQueued("Audio/SFX/DuckFX/SndQuack3", 1f);

				}
				else
				{
					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Mira/vo_same_in_same_01", 1f);
				}
			}
			else if(rnd == 7)
			{
				if (duck)
				{
					SB_SoundManager.instance.PlayVoiceQueued("Audio/SFX/DuckFX/SndQuack4", 1f);

				}
				else
				{
					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Mira/vo_same_in_good_01", 1f);
				}
			}
		}
		
		protected void PlayLoseVO()
		{
			ResetIdle();
			int rnd = UnityEngine.Random.Range(0, 7);
			if(rnd == 0)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_in_tryagain", 1f);
			}
			else if(rnd == 1)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_in_oh", 1f);
			}
			else if(rnd == 2)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_in_flamingois", 1f);
			}
			else if(rnd == 3)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_same_in_welldoneflamingo", 1f);
			}
			else if(rnd == 4)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Mira/vo_same_in_hey_01", 1f);
			}
			else if(rnd == 5)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Mira/vo_same_intro_mmmm_01", 1f);
			}
		}

		/// <summary>
		/// Rolls 0 to 6 and plays a line only for rolls 0 to 4, so a wrong tap is answered five
		/// times in seven.
		/// </summary>
		protected void PlayWrongVO()
		{
			ResetIdle();
			int rnd = UnityEngine.Random.Range(0, 7);
			if(rnd == 0)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_notquite", 1.0f);
			}
			else if(rnd == 1)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_thosedont", 1.0f);
			}
			else if(rnd == 2)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_notthose", 1.0f);
			}
			else if(rnd == 3)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_tryagain", 1.0f);
			}
			else if(rnd == 4)
			{
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_in_keep", 1.0f);
			}

		}
		
		protected override void UpdateIntroComplete ()
		{
			base.UpdateIntroComplete();
			// The first card is dealt only once the intro has finished.
			PlayCard();		
		}

		/// <summary>
		/// Starts a new round after scoring. The card values are reset to -1 and -2 so the first
		/// deal cannot count as a match before both sides have a new card, and dealing starts again
		/// from player 0.
		/// </summary>
		private void Restart()
		{
			_spamStop1 = 0;
			_spamStop2 = 0;
			_cardNums [0] = -1;
			_cardNums [1] = -2;

			_currentPlayer = 0;
			PlayCard ();
		}

		/// <summary>
		/// Deals one card to _currentPlayer, then hands the turn to the other player and sets
		/// _match from the two newest cards. UpdateReady calls this again each time the _dealSpeed
		/// timer runs out.
		/// </summary>
		private void PlayCard()
		{		
			PlayWoosh();
			Animator flamController = transform.Find ("Game/FlamingoController").gameObject.GetComponent<Animator> ();
			// The flamingo is hidden on every deal; it is shown again only when it wins a match.
			flamController.Play ("Off");

			_cardNums [_currentPlayer] = UnityEngine.Random.Range (0, _cardTypes);
			
			_nextMatch--;
			
			// Once the countdown hits zero, this card copies the other player's card, so a match
			// is forced: with _nextMatch at 5 and no chance match, the fifth deal always matches.
			if (_nextMatch <= 0) {
				_cardNums[_currentPlayer] = _cardNums[(_currentPlayer+1)%_maxPlayers];
			} 
			
			GameObject card = (GameObject)GameObject.Instantiate (transform.Find ("Game/Card").gameObject);
			card.transform.parent = transform.Find ("Game/PlayArea/CardHolder").gameObject.transform;
			
			// The copy from the template is moved 50 units right for player 0 and 50 units left
			// for player 1.
			float offset = 50;
			if (_currentPlayer == 1)
				offset = -offset;
			
			card.transform.position = new Vector2 (card.transform.position.x + offset, card.transform.position.y); 
			
			tk2dBaseSprite cardSprite = card.transform.Find ("Card").gameObject.GetComponent<tk2dBaseSprite> ();
			// Sprite names use a two-digit number: card 0 gives "card_01", and card 9 gives
			// "card_10" through the branch below.
			string spriteName = "card_0" + (_cardNums[_currentPlayer]+1); 
			if (_cardNums[_currentPlayer] >= 9)
				spriteName = "card_" + (_cardNums[_currentPlayer]+1); 
			
			cardSprite.SetSprite (spriteName);
			
			_cardAnim = card.GetComponent<Animator> ();
			// The deal animation state is chosen by player and slot, for example "1_Deal_3" for
			// player 1's third card.
			_cardAnim.Play (_currentPlayer + "_Deal_" + (_currentCard + 1));
			
			ArrayList pCards =(ArrayList) _cards [_currentPlayer];
			
			// Every card already on the table moves down one sort step and the new card is set to
			// 35, so the newest card is always drawn on top.
			for (int c=0;c<_cards.Count;c++) {
				ArrayList cds = (ArrayList)_cards[c];
				for (int n=0;n<cds.Count;n++) {
					GameObject cd = (GameObject)cds[n];
					tk2dBaseSprite dealtSprite = cd.transform.Find ("Card").gameObject.GetComponent<tk2dBaseSprite> ();
					dealtSprite.SortingOrder = dealtSprite.SortingOrder - 1;
				}
			}
			cardSprite.SortingOrder = 35;
			
			pCards.Add (card);
			
			_currentPlayer = (_currentPlayer + 1) % _maxPlayers;
			
			// The slot index only moves on after both players have been dealt, and it wraps at
			// _maxCards.
			if (_currentPlayer == 0) 
			{
				_currentCard = (_currentCard + 1) % _maxCards;
			}
			
			_gameState = GSTATE_DEALING;
			_nextDeal = _dealSpeed;
			
			// After the turn has moved on, the two entries compared are the two players' newest
			// cards. A match from chance also resets the forced-match countdown.
			if(_cardNums[_currentPlayer] == _cardNums[(_currentPlayer+1)%_maxPlayers]) 
			{
				_nextMatch = _nextMatchCount;
				_match = true;
				PlayMatchVO();
			}
			else 
			{
				_match = false; 
			}
		}

		private void PlayFlamingoSound()
		{
			int ran = UnityEngine.Random.Range (0, 3);
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/Samebread/SndFlamingoExcited_0" + (ran+1));
		}

		private void PlaySnap()
		{
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/General/SndWoosh");
		}
		
		private void PlayWoosh()
		{
			int ran = 1 + UnityEngine.Random.Range(0, 4);
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/SameBread/SndCardDeal"+ran);
		}

		/// <summary>
		/// Rejects only taps in the two top corners. Anything below _screenUIY, or between
		/// -_screenUIX and _screenUIX across, counts; with a half-width of 512, a tap high up at x
		/// = 480 is rejected because 480 is beyond the inset limit of 442.
		/// </summary>
		private bool InBounds(Vector3 pos)
		{
			if (pos.y < _screenUIY)
				return true;

			if (pos.x < _screenUIX && pos.x > -_screenUIX)
				return true;

			return false;
		}
		
		protected override void UpdateReady ()
		{
			if (Input.GetMouseButtonDown (0)) 
			{
				_mouseDown = true;
			} 
			else if (Input.GetMouseButtonUp (0)) 
			{
				_mouseDown = false;
			}

			// Game logic is frozen while paused or while a popup is open, but the idle timer at
			// the end still runs.
			if (!_userPausedGame && _popupManager.CurrentPopupObject == null) 
			{
				if (_gameState == GSTATE_SCORING) 
				{

					Animator gameAnim = transform.Find ("Game/PlayArea").gameObject.GetComponent<Animator> ();
					// Nothing moves on until the win animation has played once through. The cards
					// are then cleared, and the next round waits for the score delay and for any
					// queued voice line to finish.
					if (gameAnim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) 
					{
						gameAnim.Play ("Idle");
						RemoveCards ();
						if (_scoreTime <= 0 && !SB_SoundManager.instance.VoicePlaying ()) {
							
							if (GameComplete ()) {
								//game complete
								EndGame ();
							} else {
								Restart ();
							}
						} 
						_scoreTime -= Time.deltaTime;
					}
				}
				else
				{
					if (_spamStop1 > 0)
						_spamStop1 -= Time.deltaTime;

					if (_spamStop2 > 0)
						_spamStop2 -= Time.deltaTime;

					if (_gameState == GSTATE_DEALING) 
					{
						
						// Once the deal animation ends, each player's oldest cards are destroyed
						// until at most _maxCards remain, and taps are then judged in the playing
						// state.
						if (_cardAnim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) 
						{
							
							for (int c=0;c<_cards.Count;c++) 
							{
								ArrayList cds = (ArrayList)_cards[c];
								
								while (cds.Count > _maxCards) 
								{
									GameObject rem = (GameObject) cds[0];
									cds.RemoveAt (0);
									GameObject.Destroy (rem);
								}
							}
							_gameState = GSTATE_PLAYING;
						}
						
					}

					if (_gameState == GSTATE_PLAYING) 
					{
						_nextDeal -= Time.deltaTime;
						if (_nextDeal <= 0) 
						{
							bool nextCard = true;

							// A single-player match that is not tapped before the deal timer runs
							// out goes to the flamingo with a 75 percent chance. Otherwise the
							// deal just continues, and in two-player mode an unclaimed match is
							// always passed over.
							if (_match && !_multiPlayer && UnityEngine.Random.Range (0, 100) < _flamingoChance) 
							{

								nextCard = false;
								_scores [1] = _scores [1] + 1;

								Animator gameAnim = transform.Find ("Game/PlayArea").gameObject.GetComponent<Animator> ();
								Animator flamController = transform.Find ("Game/FlamingoController").gameObject.GetComponent<Animator> ();
								flamController.Play ("On");
								gameAnim.Play ("FlamingoWin");

								PlayFlamingoSound();

								ShowScore ();
								PlayLoseVO();
								PlaySnap();
							} 
							if (nextCard)
								PlayCard ();
						}
					}

					// The pointer is converted to world space, so pos.x > 0 means the right half
					// of the screen in two-player mode.
					Vector3 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);

					if (Input.GetMouseButtonDown(0) && InBounds(pos))
					{
						if (_gameState == GSTATE_PLAYING || _gameState == GSTATE_DEALING) 
						{
							// A scoring tap calls ShowScore, which switches to the scoring state,
							// so only the first valid tap on a match counts.
							if (_match) 
							{
								Animator gameAnim = transform.Find ("Game/PlayArea").gameObject.GetComponent<Animator> ();
								if (_multiPlayer) 
								{
									if (pos.x > 0) 
									{
										if (_spamStop2 <= 0) {
											_scores [1] = _scores [1] + 1;
											gameAnim.Play ("Player2Win");
											RightPlayerAnim ();
											ShowScore ();
											PlaySuccessVO (true);
											PlaySnap();
										}
									} else {
										if (_spamStop1 <= 0) {
											_scores [0] = _scores [0] + 1;
											gameAnim.Play ("Player1Win");
											LeftPlayerAnim ();
											ShowScore ();
											PlaySuccessVO (false);
											PlaySnap();
										}
									}
								} 
								else 
								{
									if (_spamStop1 <= 0) 
									{
										_scores [0] = _scores [0] + 1;
										gameAnim.Play ("Player1Win");
										LeftPlayerAnim ();
										ShowScore ();
										PlaySuccessVO (false);
										PlaySnap();
									}
								}
							} 
							else 
							{
								// spam prevention - it is nice for actual players
								PlayWrongVO();

								if (_multiPlayer) 
								{
									if (pos.x > 0) 
									{
										_spamStop2 = SPAM_GAP;
									} 
									else 
									{
										_spamStop1 = SPAM_GAP;
									}
								} 
								else
								{
									_spamStop1 = SPAM_GAP;
								}
							}
						}
					}
				}
			}
			
			// Holding the button down keeps postponing the idle prompt; otherwise a prompt plays
			// after _maxIdle2 seconds without any input or voice line.
			if (_mouseDown)
				ResetIdle();
			
			_idleCount2 -= Time.deltaTime;
			if (_idleCount2 <= 0) 
			{
				_idleCount2 = _maxIdle2;
				PlayIdleVO();
			}
		}


		private void LeftPlayerAnim()
		{
			Animator leftPlayerAnim = transform.Find("Game/LeftArmController").gameObject.GetComponent<Animator>();
			// Layer -1 and time 0 restart the snap from its start even if it is already playing.
			leftPlayerAnim.Play ("Snap",-1,0f);
		}

		private void RightPlayerAnim()
		{
			Animator rightPlayerAnim = transform.Find("Game/RightArmController").gameObject.GetComponent<Animator>();
			rightPlayerAnim.Play ("Snap",-1,0f);
		}

		/// <summary>
		/// Destroys every dealt card but keeps the per-player lists, so dealing can start again at
		/// once; OnDestroy uses it too.
		/// </summary>
		private void RemoveCards()
		{
			for (int c=0;c<_cards.Count;c++) 
			{
				ArrayList cds = (ArrayList)_cards[c];
				
				while (cds.Count > 0) 
				{
					GameObject rem = (GameObject) cds[0];
					cds.RemoveAt (0);
					GameObject.Destroy (rem);
				}
			}
		}

		private void ShowScore()
		{
			for (int s=0;s<_maxPlayers;s++) 
			{
				// The score labels are found by index, as Score0 and Score1, matching the entries
				// in _scores.
				Text scoreText = transform.Find ("Game/Scores/Score"+s+"/Text").gameObject.GetComponent<Text> ();
				scoreText.text = string.Empty + _scores [s];
			}

			_gameState = GSTATE_SCORING;
			_scoreTime = _scoreTimeMax;
		}

		/// <summary>
		/// The game ends as soon as either side reaches _maxScore; the flamingo's points count for
		/// player index 1.
		/// </summary>
		private bool GameComplete()
		{
			for (int s=0;s<_maxPlayers;s++) 
			{
				if (_scores [s] >= _maxScore)
					return true;
			}
			return false;
		}
		
		protected override void OnBtnHandler ( SB_Button btn, string eventType )
		{
			base.OnBtnHandler(btn, eventType);
			
			if (eventType == "MouseUp") 
			{
			}
		}
		
		/// <summary>
		/// Packs the current settings with the same keys that Start reads; "multi" is only added in
		/// two-player mode, because Start checks only whether the key is present.
		/// </summary>
		private KeyValueObject GetKeyValueObject()
		{
			KeyValueObject kvo = new KeyValueObject();
			kvo.SetKeyValue("skillLevel", _skillLevel);
			kvo.SetKeyValue("gameId", _gameId);
			if(_multiPlayer) kvo.SetKeyValue("multi", true);
			
			return kvo;
		}
		
		protected override void HandleOnPopupEvent ( SB_BasePopup popup, string eventType )
		{
			switch(eventType)
			{
				case "gatingSuccess":
				// Stores the settings so that the next Start can read them and then clear them.
				GameConfig.USER_SCENE_CONFIG_OBJECT = GetKeyValueObject();
				break;
			}
			
			base.HandleOnPopupEvent(popup, eventType);
		}
		
		
		private void EndGame()
		{
			// The two-player game is not a level, so winning it opens none.
			if(_multiPlayer) _levelslocked = false;
			GameOver();
			
			SB_SoundManager.instance.ClearVOQueue();
			SB_SoundManager.instance.StopAllVO();
			
			KeyValueObject skillKVO = new KeyValueObject();
			skillKVO.SetKeyValue("gameId", _gameId);
			skillKVO.SetKeyValue("skillLevel", _skillLevel);
			
			// The outro scene name is built from the game's entry in GAME_ORDER followed by
			// "Outro", and it receives the game id and skill level.
			PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId] + "Outro", "Outro", skillKVO);
		}		

		protected override void OnDestroy()
		{
			// Cards are destroyed before the base cleanup runs.
			RemoveCards ();
			base.OnDestroy ();
		}
		
	}
}
