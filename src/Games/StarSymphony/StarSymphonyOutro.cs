/*
 * Runs the Star Symphony game-over scene. On start it sets the game id, config node and help
 * popup, and starts the music before handing over to the base scene. Each frame it spawns clones
 * of the Zoom/StarController child at random intervals and destroys each clone once its animation
 * has played through. PlayVO steps through three sets of voice lines on successive calls.
 * LoadNextScene cuts all voice-over and picks the next scene from the player's menu choice.
 */
using UnityEngine;
using System.Collections;
using ValnoNor.Sound;

namespace ValnoNor.Games.StarSymphony{
	
	public class StarSymphonyOutro : GameOverScene{

		/// <summary>
		/// Counts PlayVO calls and picks which set of lines plays; it keeps rising after the third
		/// call, and from then on no line plays.
		/// </summary>
		private int vonum;
		private ArrayList _stars = new ArrayList();
		/// <summary>
		/// Seconds until the next star; it starts at 1, so the first star appears one second in.
		/// </summary>
		private float _starTimer = 1f;
		/// <summary>
		/// Base gap between stars; Update adds 0 to 1.5 s, so gaps run from 0.5 s to 2 s.
		/// </summary>
		private float _starInterval = 0.5f;

		private void Start (){

			// These fields are assigned before base.Start() so they are already set while it runs.
			_gameId = GameConfig.GAME_ID;
			
			_gameXML = SB_Globals.CONFIG_XML.GetNode( "config/games/game", "id", GameConfig.GAME_ID.ToString() );
			
			_gameHelpPopupVO = new Popups.SB_PopupVO( Popups.SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty ); 

			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/StarGazing/StarGazingMusic", 0.6f);

			base.Start ();

			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/StarSymphony/SndTwinkle", 1f, -1);
		}

		public void PlayVO(){

			int voRand = 0;

			// Call 0 and call 1 play narrator lines, and call 2 plays a Sarah line plus the
			// twinkle effect. Random.Range(0,3) on ints yields 0, 1 or 2, so each branch picks one
			// of its three lines.
			if(vonum == 0){
				voRand = Random.Range(0,3);
				if(voRand == 0)
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_over_fun", 1.0f);
				else if(voRand == 1)
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_over_beautiful", 1.0f);
				else if(voRand == 2)
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_over_great", 1.0f);

			} else if(vonum == 2){

				voRand = Random.Range(0,3);
				if(voRand == 0)
					SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_star_in_stars_01", 1.0f);
				else if(voRand == 1)
					SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_star_in_oooh_01", 1.0f);
				else if(voRand == 2)
					SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_star_in_wow_01", 1.0f);

				SB_SoundManager.instance.PlaySound("Audio/SFX/Games/StarSymphony/SndTwinkle", 1f, -1);

			} else if(vonum == 1){

				voRand = Random.Range(0,3);
				if(voRand == 0)
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_over_dozing", 1.0f);
				else if(voRand == 1)
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_over_enjoyed", 1.0f);
				else if(voRand == 2)
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_over_stars", 1.0f);

			}

			vonum++;


		}
		
		protected override void UpdateIntroComplete (){
			
			
			base.UpdateIntroComplete ();
			
			
		}


		protected override void Update (){
			
			_starTimer-=Time.deltaTime;
			
			if(_starTimer <= 0){
				// Example: a roll of 0.8 schedules the next star 1.3 s later.
				_starTimer = _starInterval + Random.Range(0f, 1.5f);
				AddStar();
			}
			
			CheckStars();
			
			base.Update ();
			
			
		}


		private void AddStar(){

			// The clone is created without a parent, so it sits at the scene root; it is tracked
			// in _stars so CheckStars or OnDestroy can destroy it.
			GameObject starObj = Instantiate (this.transform.Find ("Zoom/StarController").gameObject) as GameObject;
			
			// x is drawn from -350 to 150 at a fixed height of 20; assigning a Vector2 sets z to
			// 0.
			starObj.transform.position = new Vector2(Random.Range(-350f, 150f), 20f);
			
			_stars.Add (starObj);

		}


		private void CheckStars(){

			for (int i = 0; i < _stars.Count; i++){

				GameObject starObj = (GameObject)_stars[i];
				
				Animator starAnimator = starObj.GetComponent<Animator>();
				
				// A star is finished once the current state on animator layer 0 has played through
				// once, that is, its normalizedTime reaches 1.
				if(starAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1){
					
					_stars.RemoveAt(i);
					// Stepping i back after RemoveAt stops the next star, which has shifted into
					// slot i, from being skipped.
					i--;
					Destroy(starObj);
				
				}
			}
			
			
		}


		protected override void LoadNextScene (){
			
			_sceneState = SCENE_OUTRO;
			
			// Queued and playing voice-over are both cut so none carries into the next scene.
			SB_SoundManager.instance.ClearVOQueue ();
			
			SB_SoundManager.instance.StopAllVO ();
			
			// Replay and Next pass gameId and the chosen button to the loaded scene; Menu passes
			// null.
			Data.KeyValueObject newObj = new Data.KeyValueObject();
			
			newObj.SetKeyValue( "gameId", _gameId );
			
			newObj.SetKeyValue( "selection", _menuChoice );
			
			// Menu goes home, replay replays this game, next opens the intro of the next entry in
			// GAME_ORDER.
			if(_menuChoice == BTN_MENU)
				PlayOutroAndLoad( "MainMenu", "Outro", null );
			
			else if(_menuChoice == BTN_REPLAY)
				PlayOutroAndLoad( SB_Globals.GAME_ORDER[_gameId] + "Game", "Outro", newObj);
			
			else if(_menuChoice == BTN_NEXT)
				PlayOutroAndLoad( SB_Globals.GAME_ORDER[_gameId+1] + "Intro", "Outro", newObj);
			
		}

		protected override void OnDestroy (){
			
			// Every tracked clone is removed and destroyed, since clones at the scene root would
			// otherwise outlive this object.
			while (_stars.Count > 0){
				GameObject starObj = (GameObject)_stars[0];
				_stars.RemoveAt(0);
				Destroy(starObj);
			}

			base.OnDestroy ();
			
		}
		
	}
}
