/*
 * Runs the Star Symphony play scene. Start restores any pending config, reads skillLevel and
 * gameId, and runs the base setup. InitScene then collects the StarSymphonyPlayer children and the
 * donkey sprite. On each ready frame, taps on a player's collider play it, and the average player
 * volume sets both the star spawn chance and the donkey's alpha. Finished stars are destroyed, and
 * an idle timer cycles hint lines. The tick button ends the game and loads the outro scene.
 */
using UnityEngine;
using System;
using System.Collections;

using ValnoNor.Scenes;
using ValnoNor.Cam;
using ValnoNor.Popups;
using ValnoNor.Controls;
using ValnoNor.Sound;
using ValnoNor.Data;
using ValnoNor.Games.Common.Sprites;

using ValnoNor.Base;

namespace ValnoNor.Games.StarSymphony
{
	public class StarSymphonyGame : SB_GameScene 
	{
		private const int GSTATE_INTRO = 0;
		private const int GSTATE_PLAYING = 1;
		private int _gameState = GSTATE_INTRO;

		private float _screenWidth;
		private float _screenHeight;
		
		private tk2dBaseSprite _donkey;

		private bool _mouseDown = false;

		private bool lowMem = false;

		private float _idleCount2 = 10.0f;
		private float _maxIdle2 = 10.0f;
		
		protected int _idleNum2 = 1;
		
		private ArrayList _players = new ArrayList();
		private ArrayList _stars = new ArrayList();

		private float _starTimer = 1.0f;
		private float _starInterval = 0.5f;

		protected override void Start(){
			// A config saved on gatingSuccess replaces the incoming scene config and is cleared,
			// so it applies to one Start only.
			if(GameConfig.USER_SCENE_CONFIG_OBJECT != null){
				SB_BaseScene.SCENE_CONFIG_OBJECT = GameConfig.USER_SCENE_CONFIG_OBJECT;
				GameConfig.USER_SCENE_CONFIG_OBJECT = null;
			}
			
			if(SB_BaseScene.SCENE_CONFIG_OBJECT != null){
				// Each key is read only when present; otherwise the inherited value is kept.
				if (SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel") != null) {
					_skillLevel = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("skillLevel");
				}
				if (SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId") != null) {
					_gameId = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("gameId");
				}
			}
			
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game","id",GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);
			
			// ZoomPoint scales by defaultZoom / ZoomFactor; with defaultZoom 1 and zoom 2, an
			// extent of 1024 becomes 512.
			_screenWidth = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.x);
			_screenHeight = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.y);
			
			base.Start();
			
			InitScene();
			
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/StarGazing/StarGazingBacking",0.6f);
			
			SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_help_tap");
		}
		
		private void InitScene(){
			
			GameObject starPlayers = transform.Find("Game/Players").gameObject;
			
			// Players are stored in child order; VolumePercent and tap checks walk them in that
			// order.
			for(int i=0;i<starPlayers.transform.childCount;i++){
				StarSymphonyPlayer starPlayer = starPlayers.transform.GetChild(i).gameObject.GetComponent<StarSymphonyPlayer>();
				
				_players.Add(starPlayer);
			}
			
			_donkey = transform.Find("Game/Donkey").gameObject.GetComponent<tk2dBaseSprite>();
			
			// Sets the donkey's alpha once before the first ready frame.
			DonkeyColour();
		}
		
		private float ZoomPoint(float pt){
			return pt * (SB_GameCamera.defaultZoom/tk2dCamera.Instance.ZoomFactor);
		}
		
		private void ResetIdle(){
			_idleCount2 = _maxIdle2;
		}
		
		/// <summary>
		/// Resets the idle countdown, plays the current hint and advances modulo _idles (4).
		/// Starting at 1, the hints run 1, 2, 3, 0, and hint 3 also pulses the tick button.
		/// </summary>
		protected virtual void PlayIdleVO(){
			ResetIdle();
			
			if(_idleNum2 == 0){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_help_tap");
			}else if(_idleNum2 == 1){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_tapagain");
			}else if(_idleNum2 == 2){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_keep");
			}else if(_idleNum2 == 3){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_taptick");
				
				Animator animator = transform.Find("TickBtn").gameObject.GetComponent<Animator>();
				animator.Play("Pulse");
			}
			_idleNum2 = (_idleNum2+1)%_idles;
		}

		protected override void UpdateIntroComplete(){
			base.UpdateIntroComplete();	
			
			// Taps and star spawning are handled only once the intro has completed.
			_gameState = GSTATE_PLAYING;
		}

		private int _idles = 4;
		
		protected override void UpdateReady(){
			// Tracks whether the button is held; this is read even while paused, so holding it
			// keeps resetting the idle timer.
			if(Input.GetMouseButtonDown(0)){
				_mouseDown = true;
			}else if(Input.GetMouseButtonUp(0)){
				_mouseDown = false;
			}

			// While paused or while a popup is open, taps, spawning and star cleanup are all
			// skipped, but the idle timer keeps running.
			if (!_userPausedGame && _popupManager.CurrentPopupObject == null) {
				if(_gameState == GSTATE_PLAYING){
					if(Input.GetMouseButtonUp(0)){
						Vector3 clickedPt = Camera.main.ScreenToWorldPoint(Input.mousePosition);

						// Every player whose collider contains the tap point is played, so
						// overlapping colliders trigger several at once.
						for(int i=0;i<_players.Count;i++){
							StarSymphonyPlayer starPlayer = (StarSymphonyPlayer)_players[i];
							
							BoxCollider2D bounds = starPlayer.gameObject.GetComponent<BoxCollider2D>();

							if(bounds.OverlapPoint(new UnityEngine.Vector2(clickedPt.x,clickedPt.y))){
								starPlayer.TapPlay();
							}

						}
					}
					
					_starTimer -= Time.deltaTime;
					
					// Every _starInterval (0.5 s) it rolls for a star. At 40% average volume the
					// chance is 40%, at 0% none spawn.
					if(_starTimer <= 0){
						_starTimer = _starInterval;
						
						if(UnityEngine.Random.Range(0f,100f) < 100 * VolumePercent()){
							AddStar();
						}
					
					}
				}
				
				CheckStars();
			}

			if(_mouseDown){
				ResetIdle();
			}
			
			_idleCount2 -= Time.deltaTime;
			
			// The countdown resets here and again inside PlayIdleVO.
			if(_idleCount2 <= 0){
				_idleCount2 = _maxIdle2;
				PlayIdleVO();
				
			}

			DonkeyColour();
		}

		/// <summary>
		/// Alpha is the average volume plus 0.5, capped at 1: average 0 gives 0.5, 0.3 gives 0.8,
		/// and 0.7 gives 1. Only the alpha channel changes.
		/// </summary>
		private void DonkeyColour(){
			float alpha = VolumePercent()+0.5f;

			if(alpha > 1){
				alpha = 1;
			}

			_donkey.color = new UnityEngine.Color(_donkey.color.r,_donkey.color.g,_donkey.color.b,alpha); 
		}
		
		/// <summary>
		/// Returns the mean of each player's GetVolumePercent; spawning multiplies it by 100 and
		/// the donkey adds 0.5 to it.
		/// </summary>
		private float VolumePercent(){
			float vol = 0;
			
			for(int i=0;i<_players.Count;i++){
				StarSymphonyPlayer starPlayer = (StarSymphonyPlayer)_players[i];
				
				vol += starPlayer.GetVolumePercent();
				
			}
			
			vol = vol/_players.Count;
			
			return vol;
		}
		
		/// <summary>
		/// Clones the StarController template, leaving the template in place, at a random x in
		/// [-350, 150] and y 0.
		/// </summary>
		private void AddStar(){
			GameObject star = (GameObject)UnityEngine.Object.Instantiate(transform.Find("Game/StarController").gameObject);
			
			star.transform.position = new Vector2(UnityEngine.Random.Range(-350f,150f),0);
			
			_stars.Add(star);
		}
		
		/// <summary>
		/// A star is removed once layer 0 of its animator reaches normalizedTime 1, one full play;
		/// i is decremented so the element shifted into slot i is checked too.
		/// </summary>
		private void CheckStars(){
			for(int i=0;i<_stars.Count;i++){
				GameObject star = (GameObject)_stars[i];

				Animator animator = star.GetComponent<Animator>();

				if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1){
					_stars.RemoveAt(i);
					i--;
					
					UnityEngine.Object.Destroy(star);
				}
			}
		}
		
		protected override void OnBtnHandler(SB_Button btn,string eventType){
			base.OnBtnHandler(btn, eventType);

			// The tick button is looked up again on every button event.
			if(eventType == "MouseUp" && btn == transform.Find("TickBtn").gameObject.GetComponent<SB_Button>()){
				EndGame();
			}
		}

		private KeyValueObject GetKeyValueObject(){
			KeyValueObject keyValueObject = new KeyValueObject();
			keyValueObject.SetKeyValue("skillLevel",_skillLevel);
			keyValueObject.SetKeyValue("gameId",_gameId);

			return keyValueObject;
		}
		
		/// <summary>
		/// On gatingSuccess, skill level and game id are saved so the next Start restores them; the
		/// base then handles the event as usual.
		/// </summary>
		protected override void HandleOnPopupEvent(SB_BasePopup popup,string eventType){
			switch(eventType){
			case "gatingSuccess":
				GameConfig.USER_SCENE_CONFIG_OBJECT = GetKeyValueObject();
				break;
			}
			
			base.HandleOnPopupEvent(popup,eventType);
		}
		
		/// <summary>
		/// Calls GameOver, stops all voice lines, then loads the scene named by the GAME_ORDER
		/// entry plus "Outro", passing gameId and skillLevel.
		/// </summary>
		private void EndGame(){
			GameOver();
			
			SB_SoundManager.instance.ClearVOQueue();
			
			SB_SoundManager.instance.StopAllVO();
			
			KeyValueObject keyValueObject = new KeyValueObject();
			keyValueObject.SetKeyValue("gameId",_gameId);
			keyValueObject.SetKeyValue("skillLevel",_skillLevel);
			PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId]+"Outro","Outro",keyValueObject);
		}
		
		/// <summary>
		/// Destroys every remaining star clone before the base teardown.
		/// </summary>
		protected override void OnDestroy(){
			while(_stars.Count > 0){
				GameObject star = (GameObject)_stars[0];
				_stars.RemoveAt(0);
				UnityEngine.Object.Destroy(star);
			}
			
			base.OnDestroy();
		}
	}
}
