using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using ValnoNor;
using ValnoNor.Base;
using ValnoNor.Data;
using ValnoNor.Controls;
using ValnoNor.Popups;
using ValnoNor.Sound;
using ValnoNor.Games.Common;
using ValnoNor.Games.Common.VO;
using ValnoNor.User;

namespace ValnoNor.Scenes
{
    public class SB_GameScene : SB_BaseScene
        {
                
        public const string STATE_GAME_OVER = "stateGameOver";
        
        protected List<string> _uiButtons = new List<string>(new string[]{"ui_menu_btn", "ui_pause_btn"});
        
        protected int _skillLevel;        
        protected int _gameScore;        
        protected string _gameName = string.Empty;
        
        protected SB_PopupVO _gameHelpPopupVO;
        
        protected GameObject _difficultySelect;
        protected DifficultySelect _difficultySelectScript;
     
        protected GameObject _skipButtonGameObject;
       
        protected XmlNode _gameXML;
        protected int _gameId;
        protected bool _levelslocked;
        protected int[] _stickerIDs;
        
        protected GameDataVO _gameDataVO;
        protected float _gameTimePlayed;
        
        protected bool _isGameEndScreen;
        
        protected float _idleCount = 10;
        protected float _maxIdle = 10;
        
		protected int _voiceIdleCount;
		protected int _maxVoiceIdleCount;
		
        protected override void Start()
        {    	
            base.Start();
            
            _uiControls.ShowButtons(_uiButtons);
            ParseGameXML();
            
            _gameDataVO = GetGameDataVO();
            
            _skipButtonGameObject = GameObject.Find("btn_skip");
            if(_skipButtonGameObject != null)
            {
                SB_Button skipButton = _skipButtonGameObject.GetComponent<SB_Button>();
                skipButton.isActive = true;
                _buttons.Add(skipButton);
            }
            else
            {
                warn("btn_skip not found in this scene!");
            }

            if(_gameDataVO == null)
            {
                error("_gameDataVO is null!!!!");
            }
            else
            {
                _gameDataVO.hasBeenPlayed = true;
            }

            warn("_isGameEndScreen: " + _isGameEndScreen);

        }

#if !UNITY_EDITOR || UNITY_IPHONE
    void OnApplicationPause(bool val)
    {
         error("OnApplicationPause " + val);
        if(val && State() != STATE_PAUSED)
        {
            ShowPausePopup();
        }
    }
#endif
    
        protected void ParseGameXML()
        {
            if(_gameXML == null) throw new System.NullReferenceException("SB_GameScene.ParseGameXML() :: Error - game xml is null!");
            
            _gameId = int.Parse(_gameXML.Attributes.GetNamedItem("id").Value);
            _gameName = _gameXML.Attributes.GetNamedItem("name").Value;
            _levelslocked = bool.Parse(_gameXML.Attributes.GetNamedItem("levelslocked").Value);
            string stickers = _gameXML.Attributes.GetNamedItem("stickers").Value;

            string[] stickerList = stickers.Split(',');
            _stickerIDs = new int[stickerList.Length];
            if(stickers.Length > 0)
            { 
                int count = 0;
                foreach(string s in stickerList)
                {
                    _stickerIDs[count] = int.Parse(s);
                    warn("STICKER " + _stickerIDs[count]);
                    count++;
                }
            }

            warn("----------------------");
            warn("_gameId: " + _gameId);
            warn("_gameName: " + _gameName);
            warn("_levelslocked: " + _levelslocked);
            warn("_stickerIDs: " + stickers);
            warn("----------------------");
        }
        
        protected GameDataVO GetGameDataVO(int gameId = -1)
        {
            if(gameId == -1) gameId = _gameId;
            
            SB_ProfileVO profile = SB_UserProfileManager.instance.CurrentProfile;
            foreach(GameDataVO vo in profile.gameData)
            {
                if(vo.id == gameId)
                {
                    return vo;
                }
            }
            
            return null;
        }
        
        protected virtual void InitGame()
        {   
			warn("InitGame");
			if(!_isGameEndScreen)
			{
				SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId], "GameStart");
				_gameTimePlayed = 0;
				_gameDataVO.sessionSecsPlayed = 0;
				_gameDataVO.numberOfPlays ++;
			}
        }
        
        protected virtual void ShowDifficultySelect(string resourceName, string animationClipName)
        {
           _difficultySelect = CreatePrefabGameObject(resourceName);
           _difficultySelectScript = _difficultySelect.GetComponent<DifficultySelect>();
           AddViewDelegates(_difficultySelectScript);
           
           if(_levelslocked)
           {
               _difficultySelectScript.LockButtons(_gameDataVO.skillLevel, _gameDataVO.unlockRequired);
               _gameDataVO.unlockRequired = false;
           }
       
           _animationController.PlayAnimation(animationClipName, -1);
        }
		
		protected virtual void UpdateGameDataVO()
		{
		    if(_isGameEndScreen) return;
            SB_ProfileVO profile = SB_UserProfileManager.instance.CurrentProfile;
            int idx = 0; 
            foreach(GameDataVO vo in profile.gameData)
            {
                if(vo.id == _gameId)
                {
                    _gameDataVO.totalSecsPlayed += (int)_gameTimePlayed;
                    warn("UPDATING GAME DATA VO " + _gameDataVO);
                    profile.gameData[idx] = _gameDataVO;
                    SB_UserProfileManager.instance.SaveProfileData(profile);
                    return;
                }
                
                idx ++;
            }
            
            return;
		}
        
        public override void ShowPopup(int popupType, SB_PopupVO popupVO = null)
        {
            base.ShowPopup(popupType, popupVO);
            
            if(_difficultySelectScript != null)
            {
                _difficultySelectScript.ButtonsEnabled(false);
            }
        }
        
        protected override void PopupClosed()
        {
            base.PopupClosed();
            
            if(!_popupManager.PopupIsShowing && _difficultySelectScript != null)
            {
                _difficultySelectScript.ButtonsEnabled(true);
            }
        }

        protected override void OnBtnHandler(SB_Button btn, string eventType)
        {
            base.OnBtnHandler(btn, eventType);
            
            if(eventType == "MouseUp")
            {
                SB_SoundManager.instance.PlaySound("Audio/SFX/Games/General/SndButton", 1f, -1);

                switch(btn.name)
                {
                    case "ui_menu_btn":
                        LogButtonEvent("menu");
                        ShowPopup(SB_PopupType.CONFIRM_QUIT);
                        break;
                        
                    case "ui_pause_btn":
                        LogButtonEvent("pause");
                        _userPausedGame = true;
                        ShowPopup(SB_PopupType.PAUSE);
                        break;

                    case "ui_parents_area_btn":
                        LogButtonEvent("parents");
                        ShowPopup(SB_PopupType.PARENTS_GATE);
                    break;

                    case "btn_skip":
                        LogButtonEvent("skipintro");
                        IntroComplete();
                        break;
                        
                    case "btn_back":
                        LogButtonEvent("backpress");
                        ReturnToMenu();
                        break;
                        
                    case "btn_next":
                        LogButtonEvent("nextgame");
                        MoveToNextGame();
                        break;
                        
                }
                
               
            }            
        }
        
        public override void IntroComplete()
        {
            base.IntroComplete();
            if(_skipButtonGameObject != null)
            {
                _skipButtonGameObject.SetActive(false);
            }
        }

 
        protected virtual void ReturnToMenu()
        {
            LoadScene("MainMenu");
        }
        
        protected virtual void MoveToNextGame()
        {
            LoadScene(GetNextGame());
        }

        private string GetNextGame()
        {
            int startValue = 0;
            int len = Application.loadedLevelName.IndexOf("Game");
            if(len < 0)
            {
                len = Application.loadedLevelName.Length - 1;
            }

            int lastGameIndex = SB_Globals.GAME_ORDER.Length - 1;
            for(int i = 0; i < lastGameIndex; i++)
            {    
                string gameNameSubStr = Application.loadedLevelName.Substring(startValue, len);
                log("SB_Globals.GAME_ORDER["+i+"]: "+SB_Globals.GAME_ORDER[i]+", Application.loadedLevelName: "+Application.loadedLevelName+", gameNameSubStr: "+gameNameSubStr);

                if(SB_Globals.GAME_ORDER[i].IndexOf(gameNameSubStr) > -1)
                {
                    return SB_Globals.GAME_ORDER[i+1];
                }
            }
            return Application.loadedLevelName;
        }
           
        protected virtual void OnViewButton(SB_BaseView view, SB_Button btn, string eventType)
        {
            if(eventType == "MouseUp")
            {
                if(view == _difficultySelectScript)
                {
                    switch(btn.name)
                    {
                        case "level1_btn":
                            _skillLevel = 0;
                            break;
                            
                        case "level2_btn":
                            _skillLevel = 1;
                            break;
                            
                        case "level3_btn":
                            _skillLevel = 2;
                            break;
                            
                        case "level4_btn":
                            _skillLevel = 3;
                            break;
                            
                        case "level5_btn":
                            _skillLevel = 4;
                            break;
                            
                        case "level6_btn":
                            _skillLevel = 5;
                            break;
                            
                        case "level7_btn":
                            _skillLevel = 6;
                            break;
                            
                        case "level8_btn":
                            _skillLevel = 7;
                            break;
                            
                        case "level9_btn":
                            _skillLevel = 8;
                            break;
                            
                        case "level10_btn":
                            _skillLevel = 9;
                            break;
                    }
                }
                
                LogButtonEvent("skilllevel_" + _skillLevel);
            }
        }
        
        protected virtual void OnViewStateChanged(SB_BaseView view, string state)
        {
            switch(state)
            {
                case STATE_OUTRO_COMPLETE:                  
                    // a view has finished its outro, remove the references to it.
                    RemoveViewDelegates(view);
                    Destroy(view.gameObject);
                    break;
            }
        }
        
        protected void AddViewDelegates(SB_BaseView view)
        {
            if(view != null)
            {
                view.OnButton += OnViewButton;
                view.OnStateChanged += OnViewStateChanged;
            }
        }
        
        protected void RemoveViewDelegates(SB_BaseView view)
        {
            if(view != null)
            {
                view.OnButton -= OnViewButton;
                view.OnStateChanged -= OnViewStateChanged;
                
                if(_difficultySelectScript != null && view == _difficultySelectScript) OnDifficultyViewDestroyed();
            }
        }
        
        protected virtual void OnDifficultyViewDestroyed()
        {
            _difficultySelect = null;
            _difficultySelectScript = null;
        }
        
        protected virtual void QuitGame()
        {
            LoadScene("MainMenu");
        }

        protected override void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
        {
           base.HandleOnPopupEvent(popup,eventType);

            Debug.LogError("GAME - OnPopupHandler - eventType: " + eventType);
           int type = _popupManager.CurrentPopupType;

           switch (eventType) {
           case "optionOk":
               if(type == SB_PopupType.CONFIRM_QUIT){
                   SB_Analytics.instance.SceneEvent("ExitBtn");
                   QuitGame();
               }
               break;

           case "optionClose":

               if(type == SB_PopupType.PARENTS_GATE || type == SB_PopupType.GAME_HELP){
                   if(_userPausedGame){
                       ShowPopup(SB_PopupType.PAUSE);
                   }
               } else if(type == SB_PopupType.PAUSE){
                   _userPausedGame = false;
               }
               log("A popup was closed.. _userPausedGame: " + _userPausedGame);
               break;

            case "optionParentsArea":
                SB_Analytics.instance.SceneEvent("PauseScreen","ParentBtn");
                ShowPopup(SB_PopupType.PARENTS_GATE);
                break;

            case "optionHowToPlay":
                SB_Analytics.instance.SceneEvent("HelpBtn");
                ShowPopup(SB_PopupType.GAME_HELP, _gameHelpPopupVO);
                break;

            case "optionMenu":
                SB_Analytics.instance.SceneEvent("ExitBtn");
                PlayOutroAndLoad("MainMenu", "Outro", null);
                break;

           
           case "gatingSuccess":
               _popupManager.CurrentPopupScript.PlayOutro("Outro");
               LoadParentsArea();
               break;
            
            }
        }
        
        protected virtual void LoadParentsArea()
        {
            LoadScene("ParentsArea");
        }
        
        protected virtual GameObject CreatePrefabGameObject(string prefabName)
        {
            GameObject resource = (GameObject)Resources.Load(prefabName, typeof(GameObject));
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(resource);
            return go;
        }
        
        protected virtual SB_PopupVO GameHelpPopupVO
        {
            get{ return _gameHelpPopupVO; }
        }

        protected override void Update()
        {
            base.Update();
            
            if(!_isGameEndScreen)
            {
                _gameTimePlayed += Time.deltaTime;
                _gameDataVO.sessionSecsPlayed = (int)_gameTimePlayed;
            }
        }

        protected bool GameObjectIsActive(string name)
        {
            if(this.transform.Find(name) != null && this.transform.Find(name).gameObject.activeSelf)
            {
            return true;
            }
            return false;
                
        }
        

    protected void UpdateVoiceIdle()
    {  
        _idleCount -= Time.deltaTime;
        if(_idleCount <= 0)
        {
            _idleCount = _maxIdle;
            PlayIdleVO();
        }
    }

    protected virtual void PlayIdleVO(int startFrom = 0)
    {
        _maxVoiceIdleCount = startFrom;
        bool backActive = GameObjectIsActive("btn_back");
        bool nextActive = GameObjectIsActive("btn_next");
        if(backActive)
        {
            _maxVoiceIdleCount++;
            transform.Find("btn_back").GetComponent<SB_Button>().PlayAnimation("Idle", -1);
        }

        if(nextActive)
        {       
            _maxVoiceIdleCount++;
            transform.Find("btn_next").GetComponent<SB_Button>().PlayAnimation("Idle", -1);
        }

        if(_voiceIdleCount == 0 && backActive)
        {
            SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Charlie/vo_gen_menu", 1f);
            transform.Find("btn_back").GetComponent<SB_Button>().PlayAnimation("Pulsate", -1);
        }
        else if(_voiceIdleCount == 1 && nextActive)
        {
            SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Charlie/vo_gen_nextactivity", 1f);
            transform.Find("btn_next").GetComponent<SB_Button>().PlayAnimation("Pulsate", -1);
        }

        _voiceIdleCount++;
        if(_voiceIdleCount > _maxVoiceIdleCount)
        {
            _voiceIdleCount = 0;
        }
    }
    
        protected virtual void GameOver()
        {
            log("GAME OVER!!!!!!!");
            SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId], "GameEnd");
            SetState(STATE_GAME_OVER);
            log("_levelslocked: " + _levelslocked + ", _gameDataVO.skillLevel: " + _gameDataVO.skillLevel + ", _skillLevel: "+_skillLevel);
            if(_levelslocked && _skillLevel+1 > _gameDataVO.skillLevel)
            {
                warn("*** User has unlocked a new level!");
                _gameDataVO.unlockRequired = true;
                _gameDataVO.skillLevel = _skillLevel + 1;
            }
        }
                            
        protected override void OnDestroy()
        {            
            UpdateGameDataVO();
            
            _gameHelpPopupVO = null;
            
            _skipButtonGameObject = null;
            _difficultySelectScript = null;
            
            if(_difficultySelect != null)
            {
                Destroy(_difficultySelect);
                _difficultySelect = null;
            }
            
            _uiButtons = null;
            _gameXML = null;
            _gameDataVO = null;
            
            base.OnDestroy();
        }    
    }
}
