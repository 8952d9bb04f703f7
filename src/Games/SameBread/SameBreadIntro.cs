/*
 * Runs the SameBread intro and level-select scene on top of IntroScene. Start fills in the game
 * id, the config XML node and the help popup from GameConfig, starts the music, and only then
 * switches the multi-player button off. While the intro plays, Update watches Jon for a placed
 * card and cues the flamingo once. Public hooks play the intro voice lines in order and trigger
 * each character's snap. When the intro completes, the characters go to their menu poses and the
 * multi-player button is enabled; pressing it picks menu choice 4, which LoadNextScene forwards as
 * a multi-player game.
 */
using UnityEngine;

using ValnoNor.Scenes;
using ValnoNor.Data;
using ValnoNor.Sound;
using ValnoNor.Popups;
using ValnoNor.Controls;

namespace ValnoNor.Games.SameBread
{
	public class SameBreadIntro : IntroScene
	{
		/// <summary>
		/// Latches once true, so the flamingo's CardPlace runs a single time even though Jon's flag
		/// is read every frame.
		/// </summary>
		private bool _cardPlaced = false;
		private SB_Button _multiBtn;

		/// <summary>
		/// Index of the next intro voice line; PlayVO advances it on every call.
		/// </summary>
		private int vonum = 0;
		
		
		public SameBreadIntro(){
		}
		
		private void Start() {
			_gameId  = GameConfig.GAME_ID;
			// Selects the config/games/game node whose id attribute equals GAME_ID written as a
			// string.
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game","id",GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);
			
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/SameBread/SameBreadMusic",0.7f);
			
			base.Start();
			
			// The multi-player button is looked up after base.Start so the base scene is set up
			// first. It stays off until the intro is complete.
			_multiBtn = transform.Find("LevelSelect/MultiBtn").gameObject.GetComponent<SB_Button>();
			_multiBtn.isActive = false;
		}

		/// <summary>
		/// Each call plays the next line of a fixed sequence 0 to 4 and then increments vonum; a
		/// sixth or later call plays nothing but still increments.
		/// </summary>
		public void PlayVO(){
			if(vonum == 0){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_same_intro_every");
			}else if(vonum == 1){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_same_intro_match");
			}else if(vonum == 2){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_same_intro_flamingo");
			}else if(vonum == 3){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_same_intro_mmmm_01");
			}else if(vonum == 4){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_same_intro_haveago");
			}
			
			vonum ++;
		}

		
		/// <summary>
		/// Whatever the base left in the inherited _idleCount after the level voice line is
		/// overwritten with 3.0.
		/// </summary>
		protected override void PlayLevelVO(){
			base.PlayLevelVO();
			
			_idleCount = 3.0f;
		}

		/// <summary>
		/// Toggles 0, 1, 0, 1 so the two idle prompts alternate.
		/// </summary>
		private int idleNum = 0;
		
		/// <summary>
		/// On 0 the play-with-a-friend prompt plays and the multi button pulses; on 1 the menu's
		/// Pulse restarts from time 0 and the choose prompt plays. Neither voice starts if one is
		/// already playing.
		/// </summary>
		protected override void PlayIdleVO(){
			if(idleNum == 1){
				Animator animator = _menu.GetComponent<Animator>();
				animator.Play("Pulse",-1,0.0f);
				
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_menu_choose");

			}else if(idleNum == 0){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_same_intro_playfriend");
				
				Animator animator = _multiBtn.gameObject.GetComponent<Animator>();
				animator.Play("Pulse");

			}
			idleNum = (idleNum+1)%2;

		}	
		
		/// <summary>
		/// Jon is looked up every frame; once his _cardPlaced reads true it is copied here, the
		/// flamingo is told to place its card, and later frames skip the check. base.Update always
		/// runs afterwards.
		/// </summary>
		protected override void Update(){
			IntroJon intro_jon = transform.Find("Jon").gameObject.GetComponent<IntroJon>();
			
			if(!_cardPlaced){
				_cardPlaced = intro_jon._cardPlaced;
				
				if(_cardPlaced){
					IntroFlamingo intro_flamingo = transform.Find("Flamingo").gameObject.GetComponent<IntroFlamingo>();
					
					intro_flamingo.CardPlace();
				}
			}
			
			base.Update();
		}
		
		/// <summary>
		/// Sarah and the flamingo switch to their menu states before the base completes the intro,
		/// and the multi button becomes usable only after that.
		/// </summary>
		protected override void UpdateIntroComplete(){
			IntroSarah intro_sarah = transform.Find("Sarah").gameObject.GetComponent<IntroSarah>();
			intro_sarah.MenuState();

			IntroFlamingo intro_flamingo = transform.Find("Flamingo").gameObject.GetComponent<IntroFlamingo>();
			intro_flamingo.MenuState();
			
			base.UpdateIntroComplete();

			_multiBtn.isActive = true;
		}
		
		/// <summary>
		/// Plays Sarah's voice line before her snap animation starts; SnapFlamingo plays its sound
		/// after the snap instead.
		/// </summary>
		public void  SnapSarah(){
			SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_same_intro_aaahhh_01");

			IntroSarah intro_sarah = transform.Find("Sarah").gameObject.GetComponent<IntroSarah>();
			
			intro_sarah.DoSnap();
		}
		
		public void  SnapFlamingo(){
			IntroFlamingo intro_flamingo = transform.Find("Flamingo").gameObject.GetComponent<IntroFlamingo>();
			
			intro_flamingo.DoSnap();
			
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/Samebread/SndFlamingoExcited_01");
		}
		
		public void  SnapJon(){
			IntroJon intro_jon = transform.Find("Jon").gameObject.GetComponent<IntroJon>();
			
			intro_jon.DoSnap();
		}
		
		public void  SnapDuck(){
			IntroDuck intro_duck = transform.Find("Duck").gameObject.GetComponent<IntroDuck>();
			
			intro_duck.DoSnap();
		}
		
		public void  SnapScooter(){
			IntroScooter intro_scooter = transform.Find("ScooterBoy").gameObject.GetComponent<IntroScooter>();
			
			intro_scooter.DoSnap();
		}
		
		
		/// <summary>
		/// The base handler runs first; a MouseUp on the multi button then selects menu choice 4.
		/// </summary>
		protected override void OnBtnHandler(SB_Button btn,string eventType){
			base.OnBtnHandler(btn,eventType);
			
			if(eventType == "MouseUp" && btn == _multiBtn){
				MenuChoice(4);		
			}
		}
		
		/// <summary>
		/// Sets the outro state, clears and stops all voice lines, then passes gameId and
		/// skillLevel (the menu choice) to the scene named by the GAME_ORDER entry plus "Game".
		/// Choice 4 also adds multi = true.
		/// </summary>
		protected override void LoadNextScene(){
			SB_SoundManager.instance.ClearVOQueue();
			
			_introState = INTRO_OUTRO;//load scene
			
			SB_SoundManager.instance.ClearVOQueue();
			
			SB_SoundManager.instance.StopAllVO();
			
			KeyValueObject keyValueObject = new KeyValueObject();
			keyValueObject.SetKeyValue("gameId",_gameId);
			keyValueObject.SetKeyValue("skillLevel",_menuChoice);
			if(_menuChoice == 4){
				keyValueObject.SetKeyValue("multi",true);
			}
			PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId]+"Game","Outro",keyValueObject);
		}
		
		protected override void OnDestroy(){
			base.OnDestroy();
		}
	}
}
