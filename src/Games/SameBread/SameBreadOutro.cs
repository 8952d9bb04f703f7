/*
 * Shows the SameBread game-over scene. Start sets up the game id, config node and help popup like
 * the intro, runs the base setup, then plays one of three congratulation lines at random. Public
 * hooks find a named child's OutroChar and make it celebrate, with a laugh for Sarah and a sound
 * for the flamingo.
 */
using UnityEngine;
using System;

using ValnoNor.Scenes;
using ValnoNor.Sound;
using ValnoNor.Popups;

namespace ValnoNor.Games.SameBread
{
	public class SameBreadOutro : GameOverScene
	{
		public SameBreadOutro(){
		}
		
		private void Start() {
			_gameId  = GameConfig.GAME_ID;
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game","id",GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);
			
			base.Start();

			// The integer overload of Random.Range excludes its maximum, so outrovo is 0, 1 or 2
			// and exactly one branch plays.
			int outrovo = UnityEngine.Random.Range(0,3);
			
			if(outrovo == 0){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_same_over_great");
			}else if(outrovo == 1){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_same_over_good");
			}else if(outrovo == 2){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_same_over_wellplayed");
			}
		}
		
		protected override void UpdateIntroComplete(){
			base.UpdateIntroComplete();
		}
		
		public void  SarahCelebrate(){
			SB_SoundManager.instance.PlaySound("Localised/VO/Sarah/vo_gen_laugh1_01");
			OutroChar outro_sarah =transform.Find("Sarah").gameObject.GetComponent<OutroChar>();
			outro_sarah.Celebrate();
		}

		public void  JonCelebrate(){
			OutroChar outro_jon =transform.Find("Jon").gameObject.GetComponent<OutroChar>();
			outro_jon.Celebrate();
		}

		public void  FlamingoCelebrate(){
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/Samebread/SndFlamingoAngry_01");
			OutroChar outro_flamingo =transform.Find("Flamingo").gameObject.GetComponent<OutroChar>();
			outro_flamingo.Celebrate();
		}
		
		protected override void OnDestroy(){
			base.OnDestroy();
		}
	}
}
