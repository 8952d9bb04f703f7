/*
 * Runs the Toy Tidy game-over scene. Start silences all queued and playing voice, then fills the
 * inherited game fields before the base start. PlayVO steps through three voice beats, and two of
 * those beats pick randomly among alternative lines. The duck handlers forward to the GameOverDuck
 * on the child "Duck".
 */
using System;
using UnityEngine;
using ValnoNor.Sound;
using ValnoNor.Popups;
namespace ValnoNor.Games.ToyTidy
{
	public class ToyTidyOutro : GameOverScene
	{
		private int vonum = 0;

		protected void Start()
		{
			// The queue is cleared before stopping, so no queued line starts after the stop.
			SB_SoundManager.instance.ClearVOQueue();
			SB_SoundManager.instance.StopAllVO();
			
			_gameId = GameConfig.GAME_ID;
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);
			
			base.Start();
		}
		
		public void PlayVO (){
			int ranNum;
			if(vonum == 0){
			//NARRATOR vo_toy_over_great || vo_toy_over_good || vo_toy_over_what
			//SARAH vo_toy_over_phew_01
			
				ranNum = UnityEngine.Random.Range(0, 3);
				// Random.Range with int arguments excludes the upper bound, so ranNum is 0, 1 or 2
				// and exactly one branch plays.
				if (ranNum == 0){
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_over_great", 1f);
				}else if (ranNum == 1){
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_over_good", 1f);
				}else if (ranNum == 2){
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_over_what", 1f);
				}
				
			}else if(vonum == 1){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_toy_over_phew_01", 1f);
			}else if(vonum == 2){
				// Here the range gives 0 or 1, choosing between two lines.
				ranNum = UnityEngine.Random.Range(0, 2);
				if (ranNum == 0){
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_over_looks", 1f);
				}else if (ranNum == 1){
					SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_over_everyone", 1f);
				}
			}
			// From 3 onward, calls play nothing and only count up.
			vonum++;
		}
		
		public void DuckQuack()
		{
			SB_SoundManager.instance.PlaySound("Audio/SFX/DuckFX/SndQuack5", 1f);
		}
		
		protected override void UpdateIntroComplete()
		{
			GameOverDuck _Duck = transform.Find("Duck").gameObject.GetComponent<GameOverDuck>();
			_Duck.MenuState();
			
			base.UpdateIntroComplete();
		}
		public void DuckFall(){
			GameOverDuck _Duck = transform.Find("Duck").gameObject.GetComponent<GameOverDuck>();
			_Duck.DuckFall();
		}
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}
}
