/*
 * Runs a game's intro scene and difficulty menu, then starts the chosen level. Start reads the
 * game id and collects the level buttons, and Init skips straight to the menu when the player is
 * coming back from this game. UpdateIntroComplete sets the buttons' lock state and opens the menu.
 * UpdateReady then steps _introState forward as each menu animation finishes. A menu choice plays
 * the menu-off animation, and LoadNextScene then passes the game id and the chosen level to the
 * game scene.
 */
using UnityEngine;
using System.Collections;
using ValnoNor;
using ValnoNor.Base;
using ValnoNor.Scenes;
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.Sound;
using ValnoNor.Animation;
using ValnoNor.History;
using ValnoNor.Utils;

public class IntroScene : SB_GameScene
{
	protected const int INTRO_INTRO = 0;
	protected const int INTRO_ANIM_ON = 1;
	protected const int INTRO_MENU = 2;
	protected const int INTRO_ANIM_OFF = 3;
	protected const int INTRO_OUTRO = 4;

	/// <summary>
	/// Current step of the menu flow. It starts at INTRO_INTRO (0), moves to INTRO_ANIM_ON when the
	/// menu opens, then through INTRO_MENU and INTRO_ANIM_OFF, and ends at INTRO_OUTRO.
	/// </summary>
	protected int _introState;

	private SB_Button _skipBtn;
	protected GameObject _menu;
	private ArrayList _btns = new ArrayList();

	/// <summary>
	/// Zero-based index of the level button picked, and -1 until a choice is made.
	/// </summary>
	protected int _menuChoice = -1;
	private bool _mouseDown = false;

	private bool _doUnlock = false;

	// ###########
	// INIT METHODS
	// ###########

	protected override void Start()
	{
		// The game id comes from the config object passed in by the previous scene, when one is
		// there, and is set before base.Start runs.
		if (null != SB_BaseScene.SCENE_CONFIG_OBJECT && null != SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId")) _gameId = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId");
		
		base.Start();
		
		_skipBtn = transform.Find("SkipBtn").gameObject.GetComponent<SB_Button>();
		_skipBtn.isActive = true;


		_menu = transform.Find("LevelSelect").gameObject;
		GameObject btnParent = transform.Find("LevelSelect/Panel/Buttons").gameObject;


		// The order of the child objects decides the order of the levels, so child index i is
		// level i.
		for (int i = 0; i < btnParent.transform.childCount; i++)
		{
			GameObject g = btnParent.transform.GetChild(i).gameObject;
			
			_btns.Add(g);
		}
		Debug.LogError("IntroScene - gameid: "+_gameId);
	}



	protected override void Init()
	{
		base.Init();
		// Returning from this game's Game or Outro scene skips the intro and opens the menu at
		// once.
		if (SB_SceneHistory.instance.GetPreviousItem() == SB_Globals.GAME_ORDER[_gameId] + "Game" || SB_SceneHistory.instance.GetPreviousItem() == SB_Globals.GAME_ORDER[_gameId] + "Outro") {
			UpdateIntroComplete();
		}

	}


	// #######
	// UPDATE METHODS
	// #######

	private void SetupLevelButtons()
	{
		// Example: with skillLevel 2, unlockRequired set and four buttons, _doUnlock is true,
		// maxLevel drops to 1 and buttons 0 and 1 start unlocked. PlayUnlock later opens button 2.
		int maxLevel = _gameDataVO.skillLevel;
		// Winning the last level asks for a level past the last button: there is none to unlock.
		_doUnlock = _gameDataVO.unlockRequired && maxLevel < _btns.Count;

		// The flag is cleared here, so the unlock animation plays only on the first menu visit
		// after it was set.
		_gameDataVO.unlockRequired = false;

		if (_doUnlock == true)
		{
			maxLevel--;
		}

		for (int i = 0; i < _btns.Count; i++)
		{
			Animator anim = (_btns[i] as GameObject).GetComponent<Animator>();
			SB_Button btn = (_btns[i] as GameObject).transform.Find("Btn").gameObject.GetComponent<SB_Button>();

			if (i <= maxLevel) {
				btn.isActive = true;
				anim.Play("Unlocked");
			}else
			{
				btn.isActive = false;
				anim.Play("Locked");
			}

		}

	}


	/// <summary>
	/// Runs once, when the menu-on animation ends, and unlocks the button at skillLevel with its
	/// animation, lock animation and sound.
	/// </summary>
	private void PlayUnlock()
	{
		if (_doUnlock == true)
		{
			// This is the one button that SetupLevelButtons left locked.
			Animator anim = (_btns[_gameDataVO.skillLevel] as GameObject).GetComponent<Animator>();
			SB_Button btn = (_btns[_gameDataVO.skillLevel] as GameObject).transform.Find("Btn").gameObject.GetComponent<SB_Button>();
			tk2dSpriteAnimator lock_anim = (_btns[_gameDataVO.skillLevel] as GameObject).transform.Find("Lock").gameObject.GetComponent<tk2dSpriteAnimator>();
			
			btn.isActive = true;
			anim.Play("Unlock");
			lock_anim.Play("Lock/Unlock");

			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/TeethClean/SndTing1");
		}
	}



	protected override void UpdateIntro()
	{
		// do this in your own scene
		base.UpdateIntro();
	}
	
	protected override void UpdateIntroComplete()
	{
		// Also reached from the skip button, so the skip button is hidden before the menu is set
		// up.
		_skipBtn.gameObject.SetActive(false);
		SetupLevelButtons();
		base.UpdateIntroComplete();

		StartMenu();
	}


	virtual protected void StartMenu()
	{
		gameObject.GetComponent<Animator>().Play("Menu");
		_menu.GetComponent<Animator>().Play("AnimOn");
		_introState = INTRO_ANIM_ON;
	}


	protected override void UpdateReady()
	{
		if(Input.GetMouseButtonDown(0))
		{
			_mouseDown = true;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			_mouseDown = false;
		}

		// While the game is paused or a popup is open, no state advances, but the mouse still
		// resets the idle timer below.
		if (_userPausedGame || _popupManager.CurrentPopupObject != null)
		{

		}
		else if (_introState == INTRO_ANIM_ON)
		{
			Animator anim = _menu.GetComponent<Animator>();
			
			// A normalizedTime of 1 or more on layer 0 means the current animation has played once
			// through.
			if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				_introState = INTRO_MENU;
				if (_doUnlock == true)
				{
					PlayUnlock();
				}
				PlayLevelVO();
			}
		}
		else if (_introState == INTRO_ANIM_OFF)
		{
			Animator anim = _menu.GetComponent<Animator>();
			
			if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				LoadNextScene();
			}
		}
		else if (_introState == INTRO_MENU)
		{
			// While the menu waits for a choice, the narrator prompt repeats after every _maxIdle
			// seconds without input.
			_idleCount -= Time.deltaTime;
			if (_idleCount <= 0)
			{
				_idleCount = _maxIdle;
				PlayIdleVO();
			}
		}

		if (_mouseDown == true)
		{
			_idleCount = _maxIdle;

		}
	}

	protected virtual void PlayLevelVO()
	{
		Animator anim = _menu.GetComponent<Animator>();
		// Restarts the Pulse animation from its first frame on whatever layer holds it.
		anim.Play("Pulse", -1, 0f);

		SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_menu_choose");
	}


	protected virtual void PlayIdleVO()
	{
		Animator anim = _menu.GetComponent<Animator>();
		anim.Play("Pulse", -1, 0f);

		SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_menu_choose");
	}


	protected override void OnBtnHandler(SB_Button btn, string eventType)
	{
		base.OnBtnHandler(btn, eventType);
		
		if (eventType == "MouseUp")
		{
			SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1");

			if (btn == _skipBtn)
			{
				UpdateIntroComplete();
			}else if (_introState == INTRO_MENU)
			{
				// Only active buttons respond, and only in the INTRO_MENU state, so taps during
				// the menu animations are ignored.
				for (int i = 0; i < _btns.Count; i++)
				{
					SB_Button gameBtn = (_btns[i] as GameObject).transform.Find("Btn").gameObject.GetComponent<SB_Button>();

					if (btn == gameBtn && gameBtn.isActive)
					{
						MenuChoice(i);
					}
				}
			}
		}
	}



	protected void MenuChoice(int choice)
	{
		
		// The difficulty event counts from 1 (button 0 sends "Difficulty1") and is sent only when
		// there is more than one level to pick from.
		if (_btns.Count > 1)
				SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId], "Difficulty"+(choice+1));
		SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId], "GameStart");
		_menuChoice = choice;

		_menu.GetComponent<Animator>().Play("AnimOff");
		_introState = INTRO_ANIM_OFF;
	}

	virtual protected void LoadNextScene()
	{
		SB_SoundManager.instance.ClearVOQueue();
		_introState = INTRO_OUTRO;

		SB_SoundManager.instance.ClearVOQueue();
		SB_SoundManager.instance.StopAllVO();

		KeyValueObject config = new KeyValueObject();
		config.SetKeyValue("gameId", _gameId);
		// skillLevel is the zero-based index of the chosen button.
		config.SetKeyValue("skillLevel", _menuChoice);

		// The scene name is the game's entry in GAME_ORDER with "Game" added, the same pattern
		// Init checks for.
		PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId]+"Game", "Outro", config);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
