/*
 * Runs a sticker-building scene: the player drags enabled stickers from a carousel at the bottom
 * onto a scrolling background, rearranges them, then saves and views the build or photographs it.
 * Start sizes and positions the carousel, camera button and background. IntroComplete then calls
 * StartGame, whose CAROUSELON phase slides the carousel up until StartBuild switches to IDLE.
 * Update runs a state machine over _gameState: IDLE turns presses into taps, carousel drags and
 * item pick-ups, and DRAGGING moves and scales the held item until PlaceItem keeps it or returns
 * it. PARKVIEW lowers the UI until the background pan ends, and GAMEOVER cycles idle prompts. Each
 * skill level's build is stored as a pipe-separated string by SaveGameData and rebuilt by
 * LoadGameData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using ValnoNor.Data;
using ValnoNor.Stickers;
using ValnoNor.Scenes;
using ValnoNor.Controls;
using ValnoNor.Utils;
using ValnoNor.Cam;
using ValnoNor.Popups;
using ValnoNor.Sound;

using ValnoNor.Base;

namespace ValnoNor.Games.Dreaming
{
/// <summary>
/// Holds all scene state in fields shared by Update and the button, popup and screenshot callbacks;
/// the GSTATE_ constants are the values _gameState takes.
/// </summary>
public class DreamingGame : SB_GameScene {
	private const int GSTATE_INTRO = 0;
	private const int GSTATE_IDLE = 1;
	private const int GSTATE_DRAGGING = 2;
	private const int GSTATE_GAMEOVER = 3;
	private const int GSTATE_PARKVIEW = 4;
	private const int GSTATE_CAROUSELON = 5;
	private const int GSTATE_INTROREADY = 6;
	private const int GSTATE_DIFFICULTYSELECT = 7;

	/// <summary>
	/// Current game phase; the button handlers for camera and tick act only while it is
	/// GSTATE_IDLE.
	/// </summary>
	private int _gameState;
	
	private SB_BaseCarousel _carousel;
	private DreamingBackground _background;
	private GameObject _stickerPrefab;
	private bool _dragging = false;

	/// <summary>
	/// Y that BackgroundUp raises the background to while building; it is also added into
	/// _groundLevel.
	/// </summary>
	private float PARK_BASE = 80;

	private bool _mouseDown = false;
	private bool _lastMouseDown = false;
	/// <summary>
	/// Whether the pointer was over the carousel on the previous Update; a held press that has just
	/// left the carousel is detected by comparing against this.
	/// </summary>
	private bool _inCarousel = false;
	
	private GameObject _dragItem;
	/// <summary>
	/// Pointer minus item position at pick-up, subtracted on each dragging frame so a lifted
	/// background item stays under the same point of the finger; zero for new stickers pulled from
	/// the carousel.
	/// </summary>
	private Vector2 _dragOffset;

	
	/// <summary>
	/// Seconds a press has been held over one background item; beyond _selectTime the item is
	/// lifted, and a release before that counts as a tap that plays its animation.
	/// </summary>
	private float _selectCount = 0;
	private float _selectTime = .05f;
	/// <summary>
	/// Vertical band, as the height fraction computed in PositionItem, over which stickers scale
	/// between _minScale and _maxScale; both positions zero marks a floating scene.
	/// </summary>
	private float _minScalePos = 0;
	private float _maxScalePos = 0;
	private float _minScale = 0;
	private float _maxScale = 1;
	
	private GameObject _screenshotHolderQuad;
	private GameObject _photoHolder;
	private GameObject _photo;
	private GameObject _photoFrame;
	
	private int _photoDefaultWidth;
	private int _photoDefaultHeight;
	
	private SB_Button _cameraButton;
	private SB_Button _tickButton;
	private float _scrollMin;
	private float _scrollMax;
	
	/// <summary>
	/// Fraction of the screen width at each side where a dragged item scrolls the background.
	/// </summary>
	private float _scrollEdge = .3f;

	/// <summary>
	/// A dropped item must sit above this y to be kept; lower drops go back to the carousel.
	/// </summary>
	private float _carouselTop;
	private float _groundLevel;
	
	private SB_Button _backButton;
	private SB_Button _replayButton;
	private SB_Button _menuButton;

	private int _endChoice;

	private float _screenWidth;
	private float _screenHeight;
	
	private float _carouselHeight;
	private float _carouselWidth;
	
	private float _carouselSpeed = 500;
	
	/// <summary>
	/// Number of placements between encouragement lines, counted in _encourageCounter.
	/// </summary>
	private int _encourageSpeed = 8;
	
	private float _encourageCounter = 0;
	
	private int _encourageNum = 1;
	private int _encourageMax = 9;
	
	private bool _collectPlayed;
	private bool _camVO;
	
	/// <summary>
	/// Seconds until the next idle prompt; Update counts it down and resetIdle sets it back to
	/// _idleMax.
	/// </summary>
	private float _idleCounter = 2;
	private float _idleMax = 18;
	private int _idleNum = 1;
	
	/// <summary>
	/// Set when the background has no scale region; every sticker created is then treated as
	/// flying.
	/// </summary>
	private bool _floatingScene;
	
	private int _idleVONum;
	
	/// <summary>
	/// Takes skill level and game id from a pending user config object, clearing it so it applies
	/// only once, then lays out the scene in world units before the intro runs.
	/// </summary>
	protected override void Start () {
		if(GameConfig.USER_SCENE_CONFIG_OBJECT != null){
			SCENE_CONFIG_OBJECT = GameConfig.USER_SCENE_CONFIG_OBJECT;
			GameConfig.USER_SCENE_CONFIG_OBJECT = null;
		}
		
		if(SCENE_CONFIG_OBJECT != null){
			if(SCENE_CONFIG_OBJECT.GetValue("skillLevel") != null) _skillLevel = (int)SCENE_CONFIG_OBJECT.GetValue("skillLevel");
			if(SCENE_CONFIG_OBJECT.GetValue("gameId") != null) _gameId = (int)SCENE_CONFIG_OBJECT.GetValue("gameId");
		}
		_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game","id",GameConfig.GAME_ID.ToString());

		_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP,GameConfig.HELP_POPUP_RESOURCE_NAME);
		
		// Width is converted to the default zoom, while height is taken as it is.
		_screenWidth = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.x);
		_screenHeight = tk2dCamera.Instance.ScreenExtents.size.y;
		
		base.Start ();	
		
		float widthMod = (float)Screen.width/tk2dCamera.Instance.nativeResolutionWidth;
		warn("SCREEN SIZES " + Screen.width + " " + _screenWidth + " " + (_screenWidth*widthMod) + " "+tk2dCamera.Instance.ZoomFactor);
		
		_animationStates = new List<string>(new string[]{"Intro", "Game", "Outro","GameOutro", "GameIntro","Screenshot", "EndIntro", "EndOutro", "End","GameReplay"});
		_animationController.animationStates = _animationStates;
		_background = transform.Find("Background").gameObject.GetComponent<DreamingBackground>();
		// SetupLevelData needs _background and the screen size set above, and SetupCarousel
		// assigns _carousel, which the layout below moves.
		SetupLevelData();
		SetupCarousel();
		
		_stickerPrefab =transform.Find("StickerHolder").gameObject;
		
		tk2dBaseSprite carouselBackground = transform.Find("Carousel/CarouselBackground").gameObject.GetComponent<tk2dBaseSprite>();
		_carouselWidth = carouselBackground.GetBounds().size.x;
		_carouselHeight =  carouselBackground.GetBounds().size.y/(SB_GameCamera.defaultZoom/tk2dCamera.Instance.ZoomFactor);
		float backGroundHeight = _screenHeight-_carouselHeight;
		// The background is given the area above the carousel, centred half a carousel height up.
		_background.SetBounds(new Bounds(new Vector3(0,_carouselHeight/2),new Vector3(_screenWidth, backGroundHeight)));
		
		warn("DIMS "+_carouselWidth+" "+_screenWidth);
		
		// Shifts the wider carousel art so its left edge meets the screen's: a width of 1200 on a
		// 1024 screen puts the centre at 88, spanning -512 to 688.
		float carouselXOffset = 0 + (_carouselWidth - _screenWidth)/2;
		float carouselYOffset = 0 + (_carouselHeight - _screenHeight)/2;
		
		_carousel.transform.position = new Vector3(_carousel.transform.position.x,carouselYOffset,_carousel.transform.position.z);
		transform.Find("Carousel/CarouselBackground").transform.position = new Vector3(carouselXOffset, carouselBackground.transform.position.y, carouselBackground.transform.position.z);	
		
		GameObject cameraButton = transform.Find("CameraButton").gameObject;
		tk2dBaseSprite camerabkg = transform.Find("CameraButton/CameraBackground").gameObject.GetComponent<tk2dBaseSprite>();
		const float BUTTON_WIDTH = 105;
		// Centres a 105-wide button against the left edge: on a 1024 screen the centre is -459.5,
		// spanning -512 to -407.
		float cameraXOffset = 0 + (BUTTON_WIDTH - _screenWidth)/2;
		float cameraYOffset= 0 + (camerabkg.GetBounds().size.y - _screenHeight)/2;
        cameraButton.transform.position = new Vector3(cameraXOffset, carouselYOffset, cameraButton.transform.position.z);	
		// Screen bottom plus the carousel height, in zoomed units; PlaceItem compares drop heights
		// against it.
		_carouselTop = 0-ZoomPoint(_screenHeight)/2+_carouselHeight;
		
		_photoHolder =  transform.Find("PhotoHolder").gameObject;
		_photo = _photoHolder.transform.Find("Photo").gameObject;
		_photoFrame = _photoHolder.transform.Find("PhotoFrame").gameObject;
		
		_screenshotHolderQuad = GameObject.Find("ScreenshotHolderQuad");
		
		_photoDefaultWidth =(int) _photo.transform.localScale.x;
		_photoDefaultHeight =(int) _photo.transform.localScale.y;
		_cameraButton = transform.Find("CameraButton").GetComponent<SB_Button>();		
		_tickButton = transform.Find("TickButton").GetComponent<SB_Button>();
		_backButton = transform.Find("GameEndPopup/BackButton").GetComponent<SB_Button>();
		_menuButton = transform.Find("GameEndPopup/MenuButton").GetComponent<SB_Button>();
		_replayButton = transform.Find("GameEndPopup/ReplayButton").GetComponent<SB_Button>();
		
		// With _scrollEdge at .3 and a width of 1024, edge scrolling starts below 307.2 and above
		// 716.8.
		_scrollMin = _scrollEdge*_screenWidth;
		_scrollMax = _screenWidth-_scrollMin;
		
		// Parks the carousel disabled at point 3, 50 units below where StartGame puts it, along
		// with the camera button.
		_carousel.PlaceAtPoint(3);
		_carousel.Disable();
		_carousel.transform.position = new Vector3(_carousel.transform.position.x, -50-_screenHeight/2+_carouselTop/2, _carousel.transform.position.z);	
		_cameraButton.transform.position = new Vector3(_cameraButton.transform.position.x, -50-_screenHeight/2+_carouselTop/2, _cameraButton.transform.position.z);	

		// Clears leftover voice lines, then plays the intro line and music for the skill level;
		// levels 2 to 4 share one track, and three help lines are queued after it.
		SB_SoundManager.instance.ClearVOQueue();
		if(_skillLevel==0){
			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dream_in_beach");
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/Dreaming/MusicDream1",0.4f);
		} else if (_skillLevel==1){
			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dream_in_paisley");
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/Dreaming/MusicDream2",0.4f);
		} else if (_skillLevel==2){
			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dream_in_hotel");
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/Dreaming/MusicDream3",0.4f);
		} else if (_skillLevel==3){
			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dream_in_scarf");
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/Dreaming/MusicDream3",0.4f);
		} else if (_skillLevel==4){
			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dream_in_strawberry");
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/Dreaming/MusicDream3",0.4f);
		}
		SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dream_help_dragdrop");
		SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dream_help_move");
		SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dream_help_dragthem");
	}
	/// <summary>
	/// Converts a size to the default zoom: with a default zoom of 1 and a current zoom of 2, 100
	/// becomes 50.
	/// </summary>
	private float ZoomPoint(float pt){
		return pt*(SB_GameCamera.defaultZoom/tk2dCamera.Instance.ZoomFactor);
	}
	private void resetIdle(){
		_idleCounter = _idleMax;
	}
	/// <summary>
	/// Chooses an idle prompt for the current phase and restarts the countdown. After game over it
	/// cycles four lines, pulsing the back, replay and menu buttons in turn. While the tick is
	/// shown it cycles the move help, the tap line with a tick pulse, and the camera prompt;
	/// otherwise it repeats the drag help.
	/// </summary>
	public void PlayIdle(){
		if(_gameState==GSTATE_GAMEOVER){
			if(_idleVONum==0){
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_donow");

			} else if(_idleVONum==1){
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_anothergo");
				_backButton.gameObject.GetComponent<Animator>().Play("Pulse");
		
			}	else if(_idleVONum==2){
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_playagain");
				_replayButton.gameObject.GetComponent<Animator>().Play("Pulse");
		
			}	else if(_idleVONum==3){
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_backtomenu");
				_menuButton.gameObject.GetComponent<Animator>().Play("Pulse");
			}
			// Wraps 3 back to 0 so the four end prompts repeat.
			_idleVONum = (_idleVONum + 1) % 4;
		} else if(_tickButton.gameObject.activeSelf){
			if(_idleNum == 1){
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dream_help_move");
			}	else if(_idleNum == 2){
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dream_over_tap");
				Animator anim = _tickButton.GetComponent<Animator>();
		 		anim.Play("Pulse");
		
			}	else {
				PlayCameraVO();
			}
		
			
			_idleNum++;
			if(_idleNum > 3) _idleNum = 1;
		}
		else {
		SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dream_help_dragdrop");
		
		}
		resetIdle();
	}
	
	/// <summary>
	/// Counts placements and, on every _encourageSpeed-th one, plays the next of nine praise lines
	/// unless a voice is already playing. The line index advances even when the tick is hidden and
	/// nothing plays.
	/// </summary>
	private void PlayEncourage(){
		_encourageCounter++;
		if(_encourageCounter >= _encourageSpeed){
			_encourageCounter = 0;
			if(_tickButton.gameObject.activeSelf){
				if(_encourageNum == 1){
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dream_in_interesting");
				}else if(_encourageNum == 2){
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_dream_in_ooooh_01");
				}else if(_encourageNum == 3){
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dream_in_funny");
				}else if(_encourageNum == 4){
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_dream_in_beautiful_01");
				}else if(_encourageNum == 5){
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dream_in__amazing");
				}else if(_encourageNum == 6){
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_dream_in_beautiful_01");
				}else if(_encourageNum == 7){
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dream_in_strange");
				}else if(_encourageNum == 8){
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Sarah/vo_dream_in_dreamy_01");
				}else if(_encourageNum == 9){
					SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_dream_in_wonderful");
				}
			}
			// Wraps from 9 back to 1.
			_encourageNum++;
			if(_encourageNum>_encourageMax){
				_encourageNum = 1;
			}
		}
	}
	
	/// <summary>
	/// InitGame and StartGame run before LoadGameData, so stored items are placed into an active
	/// background.
	/// </summary>
	public override void IntroComplete ()
	{
		base.IntroComplete ();	
		InitGame();
		StartGame();
		LoadGameData();
	}
	
	/// <summary>
	/// Hides and disables the carousel and background, and hides both buttons.
	/// </summary>
	private void HideGame(){
		_carousel.gameObject.SetActive(false);
		_carousel.Disable();
		_background.gameObject.SetActive(false);
		_background.Disable();
		_cameraButton.gameObject.SetActive(false);
		_tickButton.gameObject.SetActive(false);
	}


	/// <summary>
	/// Starts the timed analytics event and resets the carousel to point 3. It places the carousel
	/// and camera button at the start height from which the CAROUSELON branch of Update slides them
	/// until StartBuild.
	/// </summary>
	private void StartGame(){
		SB_Analytics.instance.StartTimedEvent("DreamTime");
		_carousel.PlaceAtPoint(3);
		_carousel.Disable();
		_carousel.transform.position = new Vector3(_carousel.transform.position.x, 0-_screenHeight/2+_carouselTop/2, _carousel.transform.position.z);	
		_cameraButton.transform.position = new Vector3(_cameraButton.transform.position.x, 0-_screenHeight/2+_carouselTop/2, _cameraButton.transform.position.z);	
		
		_carousel.gameObject.SetActive(true);
		_background.gameObject.SetActive(true);
		_cameraButton.gameObject.SetActive(true);
		_gameState = GSTATE_CAROUSELON;
		_animationController.PlayAnimation("Game");
	}
	
	/// <summary>
	/// Enters IDLE once the carousel is in place. The integer Random.Range(0,8) excludes 8, so the
	/// first encouragement line is 1 to 8. The tick shows only if the background already holds
	/// items, such as ones loaded from a save.
	/// </summary>
	private void StartBuild(){
		_encourageNum = 1+UnityEngine.Random.Range(0,_encourageMax-1);
		_carousel.gameObject.SetActive(true);
		_carousel.Enable();
		_carousel.ScrollToPoint(2,.7f);
		_background.Enable();
		if(_background.ItemCount()>0){
			ShowTickButton();
		} else {
			_tickButton.gameObject.SetActive(false);
		}
		_carousel.SetupBounds();
		// Cleared so that a press made during the slide-in is not treated as held.
		_mouseDown = false;
		_gameState = GSTATE_IDLE;
	}
	
	/// <summary>
	/// Applies the same tick rule as StartBuild, used after a screenshot restores the UI.
	/// </summary>
	private void ReshowTick(){
		if(_background.ItemCount()>0){
			ShowTickButton();
		} else {
			_tickButton.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Locks input, hides the tick and starts the background pan; Update shows the game-over screen
	/// once the pan ends.
	/// </summary>
	private void ViewPark(){
		_carousel.Disable();
		_background.Disable();
		_gameState = GSTATE_PARKVIEW;
		_tickButton.gameObject.SetActive(false);
		_background.StartPan();
	}
	
	/// <summary>
	/// When the tick first appears it pulsates and queues the tap line; if it is already visible it
	/// is returned to its Idle animation.
	/// </summary>
	private void ShowTick(){
		if(!_tickButton.gameObject.activeSelf){
			_tickButton.hasRollover = false;
			ShowTickButton();
			Animator anim = _tickButton.GetComponent<Animator>();
		 		anim.Play("Pulsate");
		 		
			SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dream_over_tap");
		} else {
			Animator anim = _tickButton.GetComponent<Animator>();
		 		anim.Play("Idle");
		}
	}
	
	
	
	/// <summary>
	/// Queues the take-a-picture line and pulses the camera button.
	/// </summary>
	private void PlayCameraVO(){
		SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_gen_takeapicture");
		Animator anim = _cameraButton.GetComponent<Animator>();
	 		anim.Play("Pulse");
		_camVO=true;
	}
	
	private void ShowTickButton(){
		_tickButton.gameObject.SetActive(true);
}
	
	/// <summary>
	/// Loads the background for the skill level and copies its scale region and scale range; a
	/// region of 0 to 0 marks the scene as floating.
	/// </summary>
	private void SetupLevelData(){
		print ("******************************************************");
		BackgroundDataVO background = StickerManager.instance.GetBackground(_skillLevel);
		_background.SetBackground(background.name);
		_minScalePos = background.regionTop;
		_maxScalePos = background.regionBottom;
		_minScale = background.scaleMin;
		_maxScale = background.scaleMax;
		
		if(_minScalePos==0 && _maxScalePos == 0){
			_floatingScene = true;
		}
		warn("backgroundDataVO: "+background);
		
		_groundLevel = PARK_BASE + _minScalePos*ZoomPoint(_screenHeight) - ZoomPoint(_screenHeight)/2;
		_groundLevel = PARK_BASE + 384*_minScalePos - 384/2;
		// Starts the background at y 0; CAROUSELON later raises it to PARK_BASE.
		BackgroundDown();
	}
	
	/// <summary>
	/// Builds one carousel entry per enabled sticker by cloning the CarouselItem2 template, storing
	/// the sticker name and id for CreateObject.
	/// </summary>
	private void SetupCarousel(){
		_carousel = transform.Find("Carousel").gameObject.GetComponent<SB_BaseCarousel>();
		
		int i;
		List<GameObject> carouselItems = new List<GameObject>();
		GameObject carouselItem = transform.Find("CarouselItem2").gameObject;
		warn("-----StickerManager.instance.GetAllStickers().Length: "+StickerManager.instance.GetAllStickers().Length);
		for (i = 0; i<StickerManager.instance.GetAllStickers().Length; i++){
			StickerDataVO stickerDataVO = StickerManager.instance.GetAllStickers()[i];
			if(stickerDataVO.enabled){
				print("stickerDataVO: "+stickerDataVO.ToString());
				GameObject item = (GameObject)Instantiate(carouselItem);
				SB_CarouselDataItem dataItem = item.GetComponent<SB_CarouselDataItem>();
				dataItem.objectRef = stickerDataVO.name;
				dataItem.objectId = stickerDataVO.id;
				tk2dBaseSprite baseSprite = item.GetComponent<tk2dBaseSprite>();
				string name = stickerDataVO.name;
				
				Debug.LogError("STICKER "+name);
				// Shows the first frame of the sticker's sprite set.
				baseSprite.SetSprite(name + "_00");
				// Uncollected stickers stay listed, but faded to 30% alpha and marked locked.
				if(stickerDataVO.collected==false){
					baseSprite.color = new Color(baseSprite.color.r,baseSprite.color.g,baseSprite.color.b,.3f);
					dataItem.locked = true;
				}
				carouselItems.Add(item);
			}
		}
		
		_carousel.SetupItems(carouselItems);
		_carousel.LockItemsToBottom(65);
	}
	
	/// <summary>
	/// Creates the scene sticker for a carousel entry from the id stored on it.
	/// </summary>
	private GameObject AddObject(GameObject g, Vector3 pos){
		SB_CarouselDataItem dataItem = g.GetComponent<SB_CarouselDataItem>();
		return CreateObject(dataItem.objectId,pos);
	}


	/// <summary>
	/// Clones the StickerHolder template at z 100 and sets up its DreamObject from the sticker
	/// data; PositionItem sets the real depth and scale afterwards.
	/// </summary>
	private GameObject CreateObject(int objectId, Vector3 pos){
		GameObject obj = (GameObject)Instantiate(_stickerPrefab,new Vector3(pos.x, pos.y, 100), Quaternion.identity);
		DreamObject dobj = obj.transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
		StickerDataVO data = StickerManager.instance.GetSticker(objectId);
		dobj.objectId = objectId;
		dobj.SetAnimName(data.anim);
		dobj.objectType = data.type;
		if(_floatingScene) dobj.objectType = DreamObject.TYPE_FLYING;
		return obj;
	}
	
	/// <summary>
	/// Maps a height fraction to a scale: above _minScalePos gives _minScale, below _maxScalePos
	/// gives _maxScale, and in between it interpolates linearly. With positions .6 and .2 and
	/// scales .5 and 1, a fraction of .4 gives amt .5 and a scale of .75.
	/// </summary>
	private float GetObjectScale(float ypercent){
		
		
		
		if(ypercent>_minScalePos){
			return _minScale;
		} else if (ypercent<_maxScalePos){
			return _maxScale;
		} else {
			float amt = 1-((ypercent-_maxScalePos)/(_minScalePos-_maxScalePos));
			return amt*(_maxScale-_minScale)+_minScale;
		}
	}
	
	/// <summary>
	/// Needs _dragItem set beforehand; turns off carousel and background input while the item is
	/// held.
	/// </summary>
	private void StartDrag(){
		_gameState = GSTATE_DRAGGING;

		_carousel.Disable();
		_background.Disable();
		
		DreamObject dobj = _dragItem.transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
		dobj.PickUp();
		SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndSwitch2",0.5f);
	}
	
	/// <summary>
	/// Returns to IDLE and turns carousel and background input back on.
	/// </summary>
	private void StopDrag(){
		_gameState = GSTATE_IDLE;
		
		_carousel.Enable();
		_background.Enable();
	}
	
	private void PlayCollectStickers(){
		if(!_collectPlayed && !SB_SoundManager.instance.VoicePlaying()){
			_collectPlayed = true;
		}
	}
	
	private void BackgroundUp(){
		// Raised position used while building, leaving room for the carousel.
		_background.transform.position = new Vector3(_background.transform.position.x, 0+PARK_BASE, _background.transform.position.z);
	}
	
	private void BackgroundDown(){
		_background.transform.position = new Vector3(_background.transform.position.x, 0, _background.transform.position.z);
	}
	
	/// <summary>
	/// Tested while a press is held so that pressing the tick never lifts a sticker lying under it.
	/// </summary>
	private bool IsInTickBounds(Vector3 pos){
		BoxCollider2D tickcollider = _tickButton.gameObject.GetComponent<BoxCollider2D>();
		if(tickcollider.OverlapPoint(new Vector2(pos.x,pos.y))){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Advances one step of the current phase; nothing moves while the game is paused or a popup is
	/// open.
	/// </summary>
	protected override void Update ()
	{
		base.Update ();
		if(_userPausedGame || _popupManager.CurrentPopupObject != null){
			return;
		}
		if(_state == STATE_PAUSED){
			return;
		}
		if(_gameState ==GSTATE_GAMEOVER){
			_idleCounter-=Time.deltaTime;
			if(_idleCounter<=0) PlayIdle();
			
			

		} else if(_gameState ==GSTATE_IDLE){
			_idleCounter-=Time.deltaTime;
			if(_idleCounter<=0) PlayIdle();
			
			
			
			
			
			// Pointer in world coordinates, used for every hit test this frame.
			Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if(Input.GetMouseButtonDown(0)){
				_mouseDown = true;
				resetIdle();
			}
			
			// A release outside the carousel either places the selected carousel sticker at the
			// pointer or, with none selected, plays the animation of a background item held for
			// less than _selectTime.
			if(Input.GetMouseButtonUp(0)){
				_mouseDown = false;
				resetIdle();
				// see if we are in the carousel
				if(!_carousel.IsInCarousel(mousePos)){
					
					SB_CarouselDataItem item = _carousel.GetSelected();
					if(item!=null){
						_dragItem = AddObject(item.item, mousePos);
						PositionItem(mousePos,_dragItem);
						PlaceItem(mousePos,_dragItem);
					} else {
						GameObject gobj = _background.GetItemAtPosition(mousePos);
						if(gobj != null && _selectCount<_selectTime){
							DreamObject dobj =gobj.transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
							dobj.PlayAnim();
						}
					}
				}
				// Reset on every release so the next press measures its hold time from zero.
				_selectCount = 0;
			}
			
			// While held: leaving the carousel with a sticker selected creates it and starts a
			// drag, pressing the tick blocks pick-up, and holding over a background item for
			// longer than _selectTime lifts it out of the background into a drag.
			if(_mouseDown){
				resetIdle();
				if(_inCarousel && !_carousel.IsInCarousel(mousePos)){
					SB_CarouselDataItem item = _carousel.GetSelected();
					if(item!=null){
						_dragItem = AddObject(item.item, mousePos);
						StartDrag();
						_dragOffset = new Vector2(0,0);
					} else {
						PlayCollectStickers();
					}
				} else if(!_carousel.IsInCarousel(mousePos)){
					if(IsInTickBounds(mousePos)){
						_selectCount = 0;
					} else {
						GameObject item = _background.GetItemAtPosition(mousePos);
						if(item != null){
							
							_selectCount+=Time.deltaTime;
							// Time builds up only while the pointer stays over an item; pressing
							// over empty background resets it.
							if(_selectCount>_selectTime){
								_background.RemoveItem(item);
								_dragItem = item;
								StartDrag();
					
								// Keeps the grab point under the pointer; it is set right after
								// StartDrag and used from the next frame on.
								_dragOffset = new Vector2(mousePos.x-item.transform.position.x,mousePos.y-item.transform.position.y);
								_selectCount = 0;
							}
						} else {
							_selectCount = 0;
						}
					}
				} else {
					_selectCount = 0;
				}
			}
			// Stored after the checks above, so on the next frame they compare against this one.
			_inCarousel = _carousel.IsInCarousel(mousePos);
			
		} else if(_gameState ==GSTATE_DRAGGING){
			
			if(_dragItem != null){
				Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Subtracts the grab offset so the item does not jump to centre itself on the pointer.
			mousePos = new Vector3(mousePos.x - _dragOffset.x, mousePos.y - _dragOffset.y, mousePos.z);
				PositionItem(mousePos,_dragItem);
				// STOP ON THE GROUND
				DreamObject dreamObj = _dragItem.transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
				if(dreamObj.objectType == DreamObject.TYPE_GROUND){
					// Ground stickers cannot go above _groundLevel minus their scaled height; the
					// pointer is clamped there and the item repositioned.
					if(mousePos.y > _groundLevel-dreamObj.GetHeight()*_dragItem.transform.localScale.y){
						mousePos = new Vector3(mousePos.x, _groundLevel-dreamObj.GetHeight()*_dragItem.transform.localScale.y, mousePos.z);
						PositionItem(mousePos,_dragItem);
					}
				}
				

				// A release drops the item; otherwise, while the item is within the background's
				// height, dragging near a side scrolls it.
				if(Input.GetMouseButtonUp(0)){
					_mouseDown = false;
					PlaceItem(mousePos,_dragItem);
					StopDrag();
				} else if(mousePos.y>_background.bounds.min.y){
					if(mousePos.y<_background.bounds.max.y){
						float scrollAmt = 0;
						// Converts centred world x to a range of 0 to screen width. With a width
						// of 1024, x -412 becomes 100, giving (100-307.2)/307.2 = -0.67; the right
						// edge gives 1.0.
						Vector3 scrollMousePos = new Vector3(mousePos.x + _screenWidth/2, mousePos.y, mousePos.z);
						if(scrollMousePos.x<_scrollMin){
							scrollAmt = (scrollMousePos.x-_scrollMin)/_scrollMin;
						} else if(scrollMousePos.x>_scrollMax){
							scrollAmt = (scrollMousePos.x-_scrollMax)/_scrollMin;
						}
						_background.DragScroll(scrollAmt);
					}
				}
			} else {
				// With nothing held, falls back to IDLE.
				_gameState = GSTATE_IDLE;
			}
		} else if(_gameState==GSTATE_PARKVIEW){
			// Slides the carousel and camera button down toward the bottom plus _carouselTop, and
			// lowers the background to 0, moving _carouselSpeed units per second.
			if(_carousel.transform.position.y>0-_screenHeight/2+_carouselTop){
				_carousel.transform.position = new Vector3(_carousel.transform.position.x, _carousel.transform.position.y-_carouselSpeed*Time.deltaTime, _carousel.transform.position.z);
				_cameraButton.transform.position = new Vector3(_cameraButton.transform.position.x, _cameraButton.transform.position.y-_carouselSpeed*Time.deltaTime, _cameraButton.transform.position.z);
			}
			if(_background.transform.position.y-_carouselSpeed*Time.deltaTime>0){
				_background.transform.position = new Vector3(_background.transform.position.x,_background.transform.position.y-_carouselSpeed*Time.deltaTime,_background.transform.position.z);
			} else {
				BackgroundDown();
			}
			
			// Game over waits until the pan started by ViewPark has finished.
			if(!_background.panning){
				ShowGameOver();
			}
		} else if(_gameState==GSTATE_CAROUSELON){
			// Raises the background toward PARK_BASE once the carousel passes -205. It slides the
			// carousel up until one more step would pass its build height, then snaps both there
			// and starts building.
			warn(_carousel.transform.position.y);
			if(_carousel.transform.position.y+_carouselSpeed*Time.deltaTime>-205){
				
				if(_background.transform.position.y+_carouselSpeed*Time.deltaTime<PARK_BASE){
					_background.transform.position = new Vector3(_background.transform.position.x,_background.transform.position.y+_carouselSpeed*Time.deltaTime,_background.transform.position.z);
				} else {
					BackgroundUp();
				}
			}
			if(_carousel.transform.position.y+_carouselSpeed*Time.deltaTime<0-_screenHeight/2-_carouselTop/2){
				_carousel.transform.position = new Vector3(_carousel.transform.position.x, _carousel.transform.position.y+_carouselSpeed*Time.deltaTime, _carousel.transform.position.z);
				_cameraButton.transform.position = new Vector3(_cameraButton.transform.position.x, _cameraButton.transform.position.y+_carouselSpeed*Time.deltaTime, _cameraButton.transform.position.z);
			} else {
				_carousel.transform.position = new Vector3(_carousel.transform.position.x, 0-_screenHeight/2-_carouselTop/2, _carousel.transform.position.z);	
					_cameraButton.transform.position = new Vector3(_cameraButton.transform.position.x, 0-_screenHeight/2-_carouselTop/2, _cameraButton.transform.position.z);	
				BackgroundUp();
				StartBuild();
			}
		}
		
		
		_lastMouseDown = _mouseDown;
	}
	
	/// <summary>
	/// Closes the timed analytics event, enters GAMEOVER and subscribes the three end buttons to
	/// HandleOnRelease. The countdown is set to .5 so the first end prompt comes almost at once.
	/// </summary>
	private void ShowGameOver(){
		SB_Analytics.instance.CompleteTimedEvent("DreamTime");
		SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId],"GameEnd");
		
		_gameState = GSTATE_GAMEOVER;
		_animationController.PlayAnimation("GameOver");
		_replayButton.OnRelease += HandleOnRelease;
		_backButton.OnRelease += HandleOnRelease;
		_menuButton.OnRelease += HandleOnRelease;
		
		_idleCounter = .5f;
	}
	
	/// <summary>
	/// Unsubscribes the end buttons from HandleOnRelease, matching the subscriptions made by
	/// ShowGameOver.
	/// </summary>
	private void CloseGameOver(){
		_gameState = GSTATE_GAMEOVER;
		_animationController.PlayAnimation("GameOver");
		_replayButton.OnRelease -= HandleOnRelease;
		_backButton.OnRelease -= HandleOnRelease;
		_menuButton.OnRelease -= HandleOnRelease;
	}
	
	/// <summary>
	/// Acts on the choice stored by HandleOnRelease: 1 unsubscribes the end buttons and replays the
	/// carousel slide-in, 0 loads the intro scene, and 2 stops all voice and loads MainMenu.
	/// </summary>
	public void GameOverClosed(){
		switch(_endChoice){
			case 1:
				CloseGameOver();
				StartGame();
				break;
			case 0:
				ReturnToIntro();
				break;
			case 2:
				SB_SoundManager.instance.ClearVOQueue();
				SB_SoundManager.instance.StopAllVO();
				LoadScene("MainMenu");
				break;
		}
	}
	
	/// <summary>
	/// Loads this game's intro scene, found by _gameId in GAME_ORDER, passing the game id and the
	/// skill level as "selection".
	/// </summary>
	protected virtual void ReturnToIntro(){
		SB_SoundManager.instance.ClearVOQueue();
		SB_SoundManager.instance.StopAllVO();
		KeyValueObject options = new KeyValueObject();
		options.SetKeyValue("gameId", _gameId);
		options.SetKeyValue("selection", _skillLevel);
		Debug.LogError("LOADING "+SB_Globals.GAME_ORDER[_gameId]+"Intro");
		LoadScene(SB_Globals.GAME_ORDER[_gameId]+"Intro", options);
	}
	
	/// <summary>
	/// Handles only a MouseUp on CameraButton or TickButton here, and each of them acts only in
	/// IDLE.
	/// </summary>
	protected override void OnBtnHandler(SB_Button btn, string eventType){
		base.OnBtnHandler(btn, eventType);
		if(_userPausedGame || _popupManager.CurrentPopupObject != null){
			return;
		}
		if (eventType == "MouseUp"){
			warn("btn.name: "+btn.name);
			SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1");
			switch (btn.name){
				case "CameraButton":
					LogButtonEvent("camera");
					TakeScreenShot();
				break;
				case "TickButton":
					LogButtonEvent("tick");
					TickPress();
				break;
			}
		}
	}
	
	/// <summary>
	/// Plays the GameOutro animation and records a choice by button name: ReplayButton sets 0,
	/// BackButton 1 and MenuButton 2, which GameOverClosed then acts on.
	/// </summary>
	private void HandleOnRelease (SB_Button btn, string eventType)
	{
		if(_userPausedGame || _popupManager.CurrentPopupObject != null){
			return;
		}
		
		
		_animationController.PlayAnimation("GameOutro");
		SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1");
		
		switch(btn.name){
			case "ReplayButton":
				SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId],"GameReplay");
				LogButtonEvent("playagain");
				_endChoice = 0;
				break;
			case "BackButton":
				LogButtonEvent("back");
				_endChoice = 1;
				break;
			case "MenuButton":
				LogButtonEvent("menu");
				_endChoice = 2;
				break;
		}
	}
	
	/// <summary>
	/// Keeps an item dropped above _carouselTop, or any loaded item when firsttime is set: it is
	/// positioned, added to the background and given the ground level, and a player drop also gets
	/// praise and a sound. Any other drop is handed back to the carousel and destroyed. The tick
	/// then follows the item count, and flying items are re-layered.
	/// </summary>
	private void PlaceItem(Vector3 mousepos, GameObject dobj, bool firsttime = false){
		if(dobj.transform.position.y > _carouselTop || firsttime){
			PositionItem(mousepos, dobj, firsttime);
			_background.AddItem(dobj);
			_carousel.UnselectItem();
			DreamObject dreamObj = dobj.transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
			dreamObj.Placed(_groundLevel);
			
			if(!firsttime){
				PlayEncourage();
			}
			
					if(!firsttime){
				SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndSwitch1",0.5f);
			}
		} else {
			DreamObject dreamObj = dobj.transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
			_carousel.ReturnItem(dreamObj.objectId);
			Destroy(dobj);
		}
		
			
		if(_background.ItemCount() > 0) {
			if(firsttime){
				ShowTickButton();
			} else {
				ShowTick();
			}
		} else {
			_tickButton.gameObject.SetActive(false);
		}
		ResortFloaters();
	}
	
	/// <summary>
	/// Repositions every background item where it already lies, reapplying depth and scale.
	/// </summary>
	private void SortItems(){
		for(int i = 0; i<_background.ItemCount();i++){
			GameObject item = _background.GetItemAt(i);
			PositionItem(item.transform.position,item);
		}
	}
	
	/// <summary>
	/// Gives flying items depths by list order, so index 0 gets 4 and index 3 gets 3.97; later
	/// items sit at smaller z, all below 5, the smallest standing depth.
	/// </summary>
	private void ResortFloaters(){
		for(int i = 0; i<_background.ItemCount();i++){
			GameObject item = _background.GetItemAt(i);
			DreamObject dreamObj = item.transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
			
			if(dreamObj.objectType == DreamObject.TYPE_FLYING){
				float zpos = 4 - i*.01f;
				item.transform.position = new Vector3(item.transform.position.x,item.transform.position.y,zpos);
			}
		}
	}
	
	/// <summary>
	/// Sets depth and scale from the item's type and height. The fraction is measured from the
	/// screen bottom, less the background's raise: height 768, background at 80 and y 0 give
	/// (0+384-80)/768 = .396. Over the carousel (unless loading): depth 5, full scale. Standing:
	/// depth 5 plus the fraction, region scale. Flying: depth 1, full scale. Ground: depth 10,
	/// region scale.
	/// </summary>
	private void PositionItem(Vector3 mousepos, GameObject dobj, bool firsttime = false){
		float zpos = 5;
		float backgroundY = _background.transform.position.y;
		float ypercent = (mousepos.y + _screenHeight/2 - backgroundY)/_screenHeight;
		

		float scale = 1;
		DreamObject dreamObj = dobj.transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
		
		if(_carousel.IsInCarousel(mousepos) && !firsttime){
			zpos = 5;
			scale = _maxScale;
		} else if(dreamObj.objectType== DreamObject.TYPE_STANDING){
			zpos = 5 + ypercent*1;
			scale=GetObjectScale(ypercent);
		} else if(dreamObj.objectType== DreamObject.TYPE_FLYING){
			zpos = 1;
			scale = _maxScale;
		} else if(dreamObj.objectType== DreamObject.TYPE_GROUND){
			zpos =10;
			scale=GetObjectScale(ypercent);
		}
		
		dobj.transform.position = new Vector3(mousepos.x,mousepos.y,zpos);
		dobj.transform.localScale = new Vector3(scale,scale,1);
		warn("POSITIONING ITEM "+mousepos.y+" "+zpos);
	}
	
	/// <summary>
	/// Rebuilds the stored build for this skill level; items pass firsttime, so each is kept
	/// wherever it lies and triggers no sound or praise.
	/// </summary>
	private void LoadGameData(){
		_background.RemoveAllItems();	//remove all current items
		GC.Collect();	//and clean up the memory
		if(_gameDataVO.userContent.GetValue("park_"+_skillLevel)!= null){
		string parkBuild = _gameDataVO.userContent.GetValue("park_"+_skillLevel) as string;
			
		string[] items = parkBuild.Split(new Char[] {'|'});
		
		// Index 0 holds the background name written by SaveGameData, so items start at 1. Each
		// item is "id,x,y,z,sx,sy,sz".
		for(int i = 1; i<items.Length;i++){
			string[] itemAttr = items[i].Split(new Char[] {','});
			int objectId = int.Parse(itemAttr[0]);
			float xpos = float.Parse(itemAttr[1], CultureInfo.InvariantCulture);
			float ypos = float.Parse(itemAttr[2], CultureInfo.InvariantCulture);
			float zpos = float.Parse(itemAttr[3], CultureInfo.InvariantCulture);
			float xscale = float.Parse(itemAttr[4], CultureInfo.InvariantCulture);
			float yscale = float.Parse(itemAttr[5], CultureInfo.InvariantCulture);
			float zscale = float.Parse(itemAttr[6], CultureInfo.InvariantCulture);
			GameObject g = CreateObject(objectId, new Vector3(xpos,ypos,100));
			PlaceItem(new Vector3(xpos,ypos,zpos), g, true);
			_idleCounter = 2;
			
			warn("ADDED "+i);
		}
		}
	}
	
	/// <summary>
	/// Stores the background name followed by "|" and each item's DataString under park_ plus the
	/// skill level, then calls UpdateGameDataVO.
	/// </summary>
	private void SaveGameData(){
		string saveData = _background.GetName();
		
		for (int i = 0; i<_background.ItemCount();i++){
			DreamObject dobj = _background.GetItemAt(i).transform.Find("Sticker").gameObject.GetComponent<DreamObject>();
			saveData+="|"+dobj.DataString();

				
		}
		
		_gameDataVO.userContent.SetKeyValue("park_"+_skillLevel,saveData);
		
		UpdateGameDataVO();
	}
	/// <summary>
	/// In IDLE only: clears queued voice, saves the build, starts the park view and queues the look
	/// line.
	/// </summary>
	public void TickPress(){
		if(_gameState == GSTATE_IDLE){
			SB_SoundManager.instance.ClearVOQueue();
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/Dreaming/SndDream1",1);
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndSwitch2",1);
			SaveGameData();
			ViewPark();
			SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dream_over_look");
		}
	}
	
	/// <summary>
	/// In IDLE only: hides the carousel, buttons and UI, lowers the background, and starts copying
	/// the screen into the holder quad; HandleOnPixelsAppliedToTexture and ScreenshotSaved finish
	/// the sequence.
	/// </summary>
	public void TakeScreenShot(){
		if(_gameState == GSTATE_IDLE){
			SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId],"DreamScreenshot");
			
			SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndCamera",1);
			warn("TAKE PHOTO");

			_cameraButton.gameObject.SetActive(false);
			
			_tickButton.gameObject.SetActive(false);
			
			_carousel.gameObject.SetActive(false);
			_carousel.Disable();
			_background.Disable();
			_uiControls.HideButtons();
			BackgroundDown();


			Rect rect = new Rect(0, 0, Screen.width, Screen.height);
			// Subscribed before the coroutine starts, so the handler is in place when the copy
			// raises the event.
			ScreenGrab.OnPixelsCopied += HandleOnPixelsAppliedToTexture;
			StartCoroutine(ScreenGrab.CopyPixelsIntoMesh(rect, _screenshotHolderQuad, 0, 0, TextureFormat.RGB24, false));
			// Photo and frame widths follow the screen's aspect ratio: 2048 by 1536 gives 1.33, so
			// a default height of 300 makes the photo 400 wide.
			float ratio = (float)Screen.width/(float)Screen.height;
			_photo.transform.localScale = new Vector3(_photoDefaultHeight*ratio,_photo.transform.localScale.y,_photo.transform.localScale.z);
			tk2dSlicedSprite _frame = _photoFrame.GetComponent<tk2dSlicedSprite>();
			_frame.dimensions = new Vector2(_frame.dimensions.y*ratio, _frame.dimensions.y);
			
			
			// World units per screen pixel, so the quad is scaled to cover the whole screen.
			float camXScale = tk2dCamera.Instance.ScreenExtents.width/(float)Screen.width;
			float camYScale = tk2dCamera.Instance.ScreenExtents.height/(float)Screen.height;
			
			
			Vector3 scale = new Vector3(rect.width*camXScale,rect.height*camYScale, _screenshotHolderQuad.transform.localScale.z);
			_screenshotHolderQuad.transform.localScale = scale;
			
			_screenshotHolderQuad.renderer.sortingLayerID = 1;
			_screenshotHolderQuad.renderer.sortingOrder = 10;
		}
	}

	/// <summary>
	/// Unsubscribes itself so a later screenshot does not call it twice, then starts the save and
	/// waits for ScreenshotSaved.
	/// </summary>
	private void HandleOnPixelsAppliedToTexture(Texture2D texture){
		ScreenGrab.OnPixelsCopied -= HandleOnPixelsAppliedToTexture;
		ScreenshotManager.ScreenshotFinishedSaving += ScreenshotSaved;
		StartCoroutine(ScreenshotManager.Save("ParkBuilderImage", "SarahDuck2", true));
	}

	
	/// <summary>
	/// Restores the building UI and raises the background again. It moves the captured quad into
	/// the photo holder, where a clone takes the old photo's position, scale, rotation and name,
	/// and the old photo is destroyed.
	/// </summary>
	private void ScreenshotSaved(string path){
		UnityEngine.Debug.LogWarning("screenshot finished saving to " + path);
		ScreenshotManager.ScreenshotFinishedSaving -= ScreenshotSaved;

		_cameraButton.gameObject.SetActive(true);
			
			_carousel.gameObject.SetActive(true);
			
		
		ReshowTick();
		BackgroundUp();
		_carousel.Enable();
		_background.Enable();
		_uiControls.ShowButtons(_uiButtons);
		
		_photoHolder.SetActive(true);
		 _photo.renderer.sortingLayerName = "UI";
    	_photo.renderer.sortingOrder = 10;
			GameObject ssClone = (GameObject)Instantiate(_screenshotHolderQuad, _photo.transform.position, _photo.transform.rotation);
			ssClone.transform.parent = _photoHolder.transform;
			ssClone.transform.localScale = _photo.transform.localScale ;
			ssClone.transform.position = _photo.transform.position;
			
			ssClone.transform.rotation = _photo.transform.rotation;
			Destroy(_photo);
			ssClone.name = "Photo";
			_photo = ssClone;
	}
	
	
	/// <summary>
	/// Blocks background and carousel input while paused and turns it back on when unpaused.
	/// </summary>
	public override void Pause(bool val){
		base.Pause(val);
		if(val){
			print("Disabling background and carousel");
			_background.Disable();
			_carousel.Disable();
		} else {
			print("Enabling background and carousel");
			_background.Enable();
			_carousel.Enable();
		}
	}
	
	/// <summary>
	/// Stops input, removes all placed items and destroys the background component, then drops
	/// references and forces a garbage collection after the base teardown.
	/// </summary>
	protected override void OnDestroy(){
		
		_carousel.Disable();
		_background.Disable();
		_gameState = GSTATE_PARKVIEW;
		warn("DESTROYING ITEMS");
		_background.RemoveAllItems();
		Destroy(_background);
		_background = null;
		_stickerPrefab = null;
			_carousel = null;
	_background = null;
	_stickerPrefab = null;
	_dragItem = null;
	_screenshotHolderQuad = null;
	_photoHolder = null;
	_photo = null;
	_photoFrame = null;
	_replayButton = null;
	_backButton = null;
	_menuButton = null;
	_cameraButton = null;
	_tickButton = null;
	_replayButton = null;
	_backButton = null;
	_menuButton = null;
		base.OnDestroy();
		GC.Collect();
	}
}
}
