/*
 * Ends a game: once the intro finishes or is skipped, it awards a sticker if one is left, shows a
 * replay, next and menu panel, and loads the scene the player picks. The integer _sceneState is
 * set by ShowSticker, StartMenu, MenuChoice and LoadNextScene. UpdateReady polls it each frame and
 * waits for the matching Animator clip to finish before advancing. While the panel waits, an idle
 * timer cycles narrator prompts.
 */
using System;
using UnityEngine;

using ValnoNor;
using ValnoNor.Utils;
using ValnoNor.Base;
using ValnoNor.Scenes;
using ValnoNor.Controls;
using ValnoNor.Sound;
using ValnoNor.User;
using ValnoNor.Data;
using ValnoNor.Stickers;

public class GameOverScene : SB_GameScene
{
    /// <summary>
    /// Values of _sceneState; UpdateReady acts only on ANIM_ON, ANIM_OFF and STICKER, so any other
    /// value leaves it waiting.
    /// </summary>
    protected const int   SCENE_INTRO     = 0;
    protected const int   SCENE_ANIM_ON   = 1;
    protected const int   SCENE_MENU      = 2;
    protected const int   SCENE_ANIM_OFF  = 3;
    protected const int   SCENE_OUTRO     = 4;
    protected const int   SCENE_STICKER   = 5;
    
    protected const int   BTN_REPLAY  = 0;
    protected const int   BTN_NEXT    = 1;
    protected const int   BTN_MENU    = 2;
    
    protected int   _sceneState;
    
    protected int   _menuChoice         = -1;
    protected int   _stickerId          = -1;
    
    private SB_Button           _skipBtn;
    
    private GameObject          _menu;
    
    /// <summary>
    /// True from a left-button press until its release, which may come frames later; while set, the
    /// idle timer is held full so no prompt plays during a long press.
    /// </summary>
    private bool                _mouseDown;

    private SB_Button           _replayBtn;
	private SB_Button           _nextBtn;
    private SB_Button           _menuBtn;
        
    private int                 _idleVONum;
    
    protected StickerDataVO     _stickerDataVO;
    
    protected override void Start()
    {
        if (SB_BaseScene.SCENE_CONFIG_OBJECT != null && SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId") != null)
            _gameId = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId");

        base.Start();

        // Picked here from the profile as it stands but only collected in UpdateIntroComplete, so
        // finishing or skipping the intro awards the same sticker.
        _stickerId = GetNextSticker();
        
        _skipBtn = transform.Find("SkipBtn").gameObject.GetComponent<SB_Button>();
        _skipBtn.isActive = true;
        
        _menu = transform.Find("ReplayPanel").gameObject;
        
        _replayBtn = _menu.transform.Find("Panel/Buttons/ReplayBtn").gameObject.GetComponent<SB_Button>();
        _menuBtn = _menu.transform.Find("Panel/Buttons/MenuBtn").gameObject.GetComponent<SB_Button>();
        _nextBtn = _menu.transform.Find("Panel/Buttons/NextBtn").gameObject.GetComponent<SB_Button>();

        _maxIdle = 8f;
	}

    /// <summary>
    /// Walks _stickerIDs in order and returns the first id whose sticker is enabled and absent from
    /// the profile's comma-separated collectedStickers list, or -1 if none qualifies. Example: ids
    /// {3, 7, 9} with "3,9" collected returns 7 when sticker 7 is enabled.
    /// </summary>
    private int GetNextSticker()
    {
        // find next sticker
        StickerManager sm = StickerManager.instance;
        char[] c1 = {','};
        string[] stickerStrings = SB_UserProfileManager.instance.CurrentProfile.collectedStickers.Split(c1);
        
        for(int i = 0; i < _stickerIDs.Length; i++)
        {
            int stickerId = _stickerIDs[i];
            StickerDataVO sticker = sm.GetSticker(stickerId);

            if(sticker.enabled)
            {
                bool collected = false;

                for(int j = 0; j < stickerStrings.Length; j++)
                {
                    int collectedId = int.Parse(stickerStrings[j]);
                    
                    if(collectedId == stickerId)
                    {
                        collected = true;
                        break;
                    }
                }

                if(!collected)
                {
                    return stickerId;
                }
            }
        }

        return -1;
    }

    protected override void Init()
    {
        base.Init();
    }
    
    protected override void UpdateIntro()
    {
        base.UpdateIntro();
    }
    
    /// <summary>
    /// Reached from the base intro flow or straight from the skip button; the sticker branch runs
    /// only when Start found one, and the panel then waits for the sticker animation.
    /// </summary>
    protected override void UpdateIntroComplete()
    {
        GetComponent<Animator>().Play("Menu");
        _skipBtn.gameObject.SetActive(false);
        
        base.UpdateIntroComplete();

        var foundSticker = false;
        // check for new sticker
        if(_stickerId > -1)
        {
            var sm = StickerManager.instance;
            _stickerDataVO = sm.GetSticker(_stickerId);

            if(_stickerDataVO.enabled)
            {
                warn("User has won sticker: " + _stickerDataVO.name);

                sm.CollectSticker(_stickerId);

                var stickerSprite = _menu.transform.Find("StickerHolder/StickerCloud/Sticker").gameObject.GetComponent<tk2dBaseSprite>();
                stickerSprite.SetSprite(_stickerDataVO.name);

                foundSticker = true;
            }
        }

        if(foundSticker)
        {
            ShowSticker();
        }
        else
        {
            StartMenu();
        }
    }

    /// <summary>
    /// Hands control to UpdateReady's STICKER branch, which opens the panel once the holder's
    /// AnimOn clip has played through.
    /// </summary>
    protected void ShowSticker()
    {
        var stickerHolder = _menu.transform.Find("StickerHolder").gameObject;
        stickerHolder.GetComponent<Animator>().Play("AnimOn");

        _sceneState = SCENE_STICKER;

        SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_dreams");
        SB_SoundManager.instance.PlaySound("Audio/SFX/Games/StarSymphony/SndTwinkle");
    }

    protected virtual void StartMenu()
    {
        _menu.GetComponent<Animator>().Play("AnimOn");
        _sceneState = SCENE_ANIM_ON;

        _replayBtn.isActive = true;
        _menuBtn.isActive = true;
        _nextBtn.isActive = true;

        // Starting at 1 second rather than _maxIdle brings the first prompt about a second after
        // the panel appears.
        _idleCount = 1f;
    }
    
    /// <summary>
    /// Tracks the mouse and advances the state machine unless the game is paused or a popup is
    /// open. It then runs the idle timer, which keeps counting even while paused. A normalizedTime
    /// of 1 means the current clip has played through once.
    /// </summary>
    protected override void UpdateReady()
    {
        if(Input.GetMouseButtonDown(0))
        {
            _mouseDown = true;
        }
        else if(Input.GetMouseButtonUp(0))
        {
            _mouseDown = false;
        }
        
        if(_userPausedGame || _popupManager.CurrentPopupObject != null)
        {
        }
        else if(_sceneState == SCENE_ANIM_ON)
        {
            var animator = _menu.GetComponent<Animator>();
            
            if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                _sceneState = SCENE_MENU;
            }
        }
        else if(_sceneState == SCENE_ANIM_OFF)
        {
            var animator = _menu.GetComponent<Animator>();
            
            // As for the sticker below, the name check stops the finished AnimOn from loading
            // the next scene before AnimOff has played.
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("AnimOff") && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                LoadNextScene();
            }
        }
        else if(_sceneState == SCENE_STICKER)
        {
            var animator = _menu.transform.Find("StickerHolder").gameObject.GetComponent<Animator>();

            // Without the name check, the normalizedTime of whatever state was playing before
            // AnimOn could open the panel early.
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("AnimOn"))
            {
                if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    StartMenu();
                }
            }
        }

        if(_mouseDown)
        {
            _idleCount = _maxIdle;
        }

        _idleCount -= Time.deltaTime;

        // With _maxIdle at 8, an untouched panel hears a prompt every 8 seconds, and each of the
        // four prompts recurs every 32 seconds.
        if(_idleCount <= 0)
        {
            _idleCount = _maxIdle;
            PlayIdleVO();
        }
    }

    /// <summary>
    /// Plays prompt _idleVONum and, for prompts 1 to 3, pulses the button it names: replay, next,
    /// then menu; prompt 0 pulses nothing.
    /// </summary>
    protected virtual void PlayIdleVO()
    {
        if(_idleVONum == 0)
        {
            SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_donow");
        }
        else if(_idleVONum == 1)
        {
            SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_anothergo");
            _replayBtn.GetComponent<Animator>().Play("Pulse");
        }
        else if(_idleVONum == 2)
        {
            SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_nextactivity");
            _nextBtn.GetComponent<Animator>().Play("Pulse");
        }
        else if(_idleVONum == 3)
        {
            SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_backtomenu");
            _menuBtn.GetComponent<Animator>().Play("Pulse");
        }

        _idleVONum = (_idleVONum+1) % 4;
    }
    
    protected override void OnBtnHandler(SB_Button btn, string eventType)
    {
        // Only MOUSE_UP acts here, and every release plays the click sound before the button is
        // matched.
        base.OnBtnHandler(btn, eventType);
        
        if(eventType == SB_Button.MOUSE_UP)
        {
			SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1");

            if(btn == _skipBtn)
            {
                // Skip voice and anim to menu
                SB_SoundManager.instance.ClearVOQueue();
                UpdateIntroComplete();
            }
            else if(btn == _replayBtn)
            {
                SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId], "GameReplay");
                
                MenuChoice(BTN_REPLAY);
            }
            else if(btn == _nextBtn)
            {
                SB_Analytics.instance.SceneEvent("NextGame");
                
                MenuChoice(BTN_NEXT);
            }
			else if(btn == _menuBtn)
			{
				MenuChoice(BTN_MENU);
			}
        }
    }
    
    /// <summary>
    /// Stores the choice and plays the panel's AnimOff; UpdateReady calls LoadNextScene once that
    /// clip ends.
    /// </summary>
    private void MenuChoice(int choice)
    {
        _menuChoice = choice;
        _menu.GetComponent<Animator>().Play("AnimOff");
        _sceneState = SCENE_ANIM_OFF;
    }
    
    protected virtual void LoadNextScene()
    {
        // Leaving SCENE_ANIM_OFF at once stops UpdateReady from calling this again on later frames
        // while the outro plays.
        _sceneState = SCENE_OUTRO;
        SB_SoundManager.instance.ClearVOQueue();
        SB_SoundManager.instance.StopAllVO();
        
        var kvo = new KeyValueObject();
        kvo.SetKeyValue("gameId", _gameId);
        kvo.SetKeyValue("selection", _menuChoice);

        if (_menuChoice == BTN_MENU)
        {
            PlayOutroAndLoad("MainMenu", "Outro", null);
        }
        else if (_menuChoice == BTN_REPLAY)
        {
            // Replay reloads this game's intro from SB_Globals.GAME_ORDER and next uses the
            // following entry, so _gameId 2 loads GAME_ORDER[3] + "Intro". Both pass the game id
            // and selection, while the main menu gets no data.
            PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId] + "Intro", "Outro", kvo);
        }
        else if(_menuChoice == BTN_NEXT)
        {
            PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId+1] + "Intro", "Outro", kvo);
        }
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
