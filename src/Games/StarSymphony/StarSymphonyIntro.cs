/*
 * Plays the Star Symphony intro, which has no level menu. Start sets up the config and music.
 * Public hooks play voice lines in a fixed order, trigger Sarah, the duck and the moon through
 * child paths, and switch between the Scene1 and Scene2 groups. When the intro completes, a
 * GameStart analytics event is logged and the game scene is loaded directly.
 */
using UnityEngine;

using ValnoNor.Scenes;
using ValnoNor.Sound;
using ValnoNor.Data;
using ValnoNor.Popups;

namespace ValnoNor.Games.StarSymphony
{
	public class StarSymphonyIntro : IntroScene
	{
		/// <summary>
		/// Index of the next intro line; PlayVO covers 0 to 6, and later calls play nothing.
		/// </summary>
		private int vonum = 0;
		
		public StarSymphonyIntro(){
		}
		
		private void Start() {
			_gameId  = GameConfig.GAME_ID;
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game","id",GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);
			
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/StarGazing/StarGazingMusic",0.5f);
			
			base.Start();
		}

		public void  PlayVO(){
			if(vonum == 0){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_intro_havea");
			}else if(vonum == 1){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_star_intro_mhmmm_01");
			}else if(vonum == 2){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_intro_iwonder");
			}else if(vonum == 3){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_intro_moon");
			}else if(vonum == 4){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_star_intro_hellomoon_01");
			}else if(vonum == 5){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_intro_ithink");
			}else if(vonum == 6){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_star_intro_dont");
			}
			
			vonum ++;
		}

		public void  DuckQuack(){
			SB_SoundManager.instance.PlaySound("Audio/SFX/DuckFX/SndQuack5");
		}
		
		/// <summary>
		/// base.UpdateIntroComplete is not called; instead the outro state is set, voice lines are
		/// stopped, and the GAME_ORDER entry plus "Game" is loaded with gameId and the menu choice
		/// as skillLevel.
		/// </summary>
		protected override void UpdateIntroComplete(){			
			SB_Analytics.instance.GameEvent(SB_AnalyticEventList.GAMEIDS[_gameId],"GameStart");

			_introState = INTRO_OUTRO;
			
			SB_SoundManager.instance.ClearVOQueue();
			
			SB_SoundManager.instance.StopAllVO();

			KeyValueObject keyValueObject = new KeyValueObject();
			keyValueObject.SetKeyValue("gameId",_gameId);
			keyValueObject.SetKeyValue("skillLevel",_menuChoice);
			LoadScene(SB_Globals.GAME_ORDER[_gameId]+"Game",keyValueObject,true);
		}
		
		public void SarahLookIn(){
			IntroSarah intro_sarah = transform.Find("Scene1/Sarah").gameObject.GetComponent<IntroSarah>();
			
			intro_sarah.LookIn();
		}
		
		public void SarahLookUp(){
			IntroSarah intro_sarah = transform.Find("Scene1/Sarah").gameObject.GetComponent<IntroSarah>();
			
			intro_sarah.LookUp();
		}
		
		public void DuckReact(){
			IntroDuck intro_duck = transform.Find("Scene1/Duck").gameObject.GetComponent<IntroDuck>();
			
			intro_duck.DuckReact();
		}

		public void MoonWave(){
			// The moon component sits on the Arm child under Scene2/Moon.
			IntroMoon intro_moon = transform.Find("Scene2/Moon/Arm").gameObject.GetComponent<IntroMoon>();
			
			intro_moon.MoonWave();
		}

		/// <summary>
		/// Scene1 and Scene2 each show one group and hide the other.
		/// </summary>
		public void Scene1(){
			transform.Find("Scene1").gameObject.SetActive(true);
			transform.Find("Scene2").gameObject.SetActive(false);
		}

		public void Scene2(){
			transform.Find("Scene1").gameObject.SetActive(false);
			transform.Find("Scene2").gameObject.SetActive(true);
		}
		
		protected override void OnDestroy(){
			base.OnDestroy();
		}
	}
}
